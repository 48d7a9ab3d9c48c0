/*
 * Wraps an HttpListener request and response together with the raw body text. It gives positional
 * access to URL segments and parses the form body. Segment numbering skips the first four
 * Url.Segments entries, matching IHtmlServer.base_url.
 */
using System;
using System.Net;
using System.Web;
using System.Collections.Specialized;

namespace ns_ServerInterface
{
    public class HtmlRequest
    {
        const int OFFSET = 5;
        
        public HttpListenerRequest                  m_httpRequest;

        /// <summary>
        /// Returns segment index n+4 with slashes removed, or "" when there are too few segments.
        /// For "/a/b/c/d/e", uri_segment(0) is "d".
        /// </summary>
        public string	uri_segment( int nSegment )
        {
            string[]	segments = m_httpRequest.Url.Segments;

            if ( segments.Length >= nSegment + OFFSET )
                return segments[ nSegment + OFFSET - 1 ].Replace( "/", "" );
            else
                return "";
        }

        public int      uri_segments
        {
            get
            {
                string[]    segments = m_httpRequest.Url.Segments;

                if ( segments.Length > OFFSET )
                    return segments.Length - OFFSET;
                else
                    return 0;
            }
        }

        public NameValueCollection parse_content()
        {
            if ( m_strContent != null )
                return HttpUtility.ParseQueryString( m_strContent );
            else
                return null;
        }

        public string	m_strContent = null;//inbound
        public HttpListenerResponse                 m_httpResponse = null;//outbound
    }
}
