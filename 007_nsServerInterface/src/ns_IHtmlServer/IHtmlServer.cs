/*
 * Serves one HTTP request for a page class. process_request stores the request and parses its form
 * body, then either redirects, returns a static file from files_directory, or produces the page
 * text. URLs are split at segment index 4: the first four Url.Segments entries form base_url and
 * the rest form relative_url, matching HtmlRequest.uri_segment(0). Subclasses override response to
 * produce the page, and inside it may call redirect, content and the cookie helpers. These helpers
 * read m_request, which process_request assigns before anything else.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Specialized;
using ns_Html;

namespace ns_IHtmlServer
{
    public class IHtmlServer
    {
        /// <summary>
        /// Returning null makes process_request render m_htmlPage instead; the base returns an
        /// empty string, which is sent as the page.
        /// </summary>
        protected virtual string    response()
        {
            return "";
        }
        
        protected virtual string    files_directory()
        {
            return ns_ServerInterface.IServiceRequest.WorkingFolder + "WEB";
        }
        
        /// <summary>
        /// Reads a field from the request body parsed as a query string; returns null when the
        /// request had no body content.
        /// </summary>
        protected string    content( string strParameterName )
        {
            if ( m_content != null )
                return m_content[ strParameterName ];
            else
                return null;
        }
        
        /// <summary>
        /// Only records the target, prefixed with base_url. process_request performs the redirect
        /// after response() returns, and a redirect takes priority over any returned text.
        /// </summary>
        public    void    redirect( string strUrl )
        {
            m_strRedirect = base_url + strUrl;
        }

        /// <summary>
        /// Joins the first four URL segments and makes sure the result ends with a slash. Example:
        /// "/app/x/y/page" has segments "/", "app/", "x/", "y/", "page", giving "/app/x/y/". A
        /// shorter URL such as "/app/x" gives "/app/x/".
        /// </summary>
        protected string    base_url
        {
            get
            {
                string   [] segments = m_request.m_html.m_httpRequest.Url.Segments;
                string      strBaseUrl = "";

                for ( int i = 0; i < 4 && segments.Length > i; i++ )
                {
                    strBaseUrl += segments[ i ];
                }

                if ( strBaseUrl.Length > 0 && strBaseUrl[ strBaseUrl.Length - 1 ] != '/' )
                {
                    strBaseUrl += '/';
                }

                return strBaseUrl;
            }
        }

        /// <summary>
        /// Joins every segment from index 4 onward, with no leading slash. For "/app/x/y/img/a.png"
        /// this is "img/a.png"; it is empty when the URL has four or fewer segments.
        /// </summary>
        protected string    relative_url
        {
            get
            {
                string[]    segments = m_request.m_html.m_httpRequest.Url.Segments;
                string      strRelativeUrl = "";

                for ( int i = 4; true; i++ )
                {
                    if ( segments.Length > i )
                        strRelativeUrl += segments[ i ];
                    else
                        break;
                }
                
                return strRelativeUrl;
            }
        }

        protected string    get_cookie( string strName )
        {
            Cookie  cookie = m_request.m_html.m_httpRequest.Cookies[ strName ];
            
            if ( cookie != null ) 
                return cookie.Value;
            else
                return null;
        }
            
        protected void      set_cookie( string strName, string strValue )
        {
            m_request.m_html.m_httpResponse.Cookies.Add( new Cookie( strName, strValue ) );
        }
        
        public void     process_request( ns_ServerInterface.IServiceRequest request, ns_ServerInterface.IServiceResponse response, bool bServer = false )
        {
            m_request = request;
            m_content = m_request.m_html.parse_content();
            
            if ( bServer )
            {
                // uri_segment(-2) and uri_segment(-1) read segment indexes 2 and 3, and
                // uri_segment(-3) reads index 1, counted from the start of the URL. In server mode
                // only this check runs, and file serving is skipped.
                if ( request.m_html.uri_segment( -2 ) == "server" && request.m_html.uri_segment( -1 ) == "default" )
                {
                    m_request.m_html.m_httpResponse.Redirect( "/" + request.m_html.uri_segment( -3 ) + "/server/default" );
                    return;
                }
            }
            else
            {
                // An empty first relative segment redirects to base_url + "default", keeping the
                // original query string.
                if ( request.m_html.uri_segment( 0 ) == "" )
                {
                    m_request.m_html.m_httpResponse.Redirect( base_url + "default" + ns_ServerInterface.IServiceRequest.parameters_query( request.parameters ) );
                    return;
                }
                
                string      strRelativeUrl = relative_url;
                
                // A dot anywhere in the relative URL marks a file request, but only when an Accept
                // header is present; otherwise the page path below is used.
                if ( strRelativeUrl.Contains( "." )  )
                {
                    string      strAccept = m_request.m_html.m_httpRequest.Headers[ "Accept" ];
                    
                    if ( strAccept != null )
                    {
                        string      strFilesDirectory = files_directory();
                        // The relative URL is unescaped before joining. A path that resolves
                        // outside the files folder returns with nothing written to the response.
                        string      strFilespec = strFilesDirectory + "\\" + Uri.UnescapeDataString( strRelativeUrl );
                        string[]    acceptTypes = strAccept.Split(',');
                        
                        if ( !is_within_folder( strFilesDirectory, strFilespec ) )
                            return;
                        
                        response.m_strContentType = acceptTypes[ 0 ];
                        
                        if ( acceptTypes[ 0 ].IndexOf( "text" ) == 0 )
                        {
                            response.m_strHtml = FILE.read_text( strFilespec );
                        }
                        else
                        {
                             response.m_bytes = FILE.read( strFilespec );
                        }
                        return;
                    }
                }
            }
            
            string  strResponse = this.response();
            
            if ( m_strRedirect != null )
            {
                m_request.m_html.m_httpResponse.Redirect( m_strRedirect );
            }
            else if ( strResponse != null )
            {
                response.m_strHtml = strResponse;
            }
            else
            {
                response.m_strHtml = m_htmlPage.html();
            }
        }
        
        /// <summary>
        /// Resolves both paths with Path.GetFullPath, so ".." segments are applied, then compares
        /// them case-insensitively with a trailing separator on the folder. Example: folder
        /// C:\w\WEB and file C:\w\WEB\..\x.txt resolve to C:\w\x.txt, which does not start with
        /// C:\w\WEB\, so the result is false. The trailing separator also keeps C:\w\WEB2\f from
        /// matching.
        /// </summary>
        private static bool     is_within_folder( string strFolder, string strFilespec )
        {
            string  strBase = Path.GetFullPath( strFolder ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
            string  strFull = Path.GetFullPath( strFilespec );
            
            return strFull.StartsWith( strBase, StringComparison.OrdinalIgnoreCase );
        }
        
        protected _HtmlPage                 m_htmlPage = new _HtmlPage();
        NameValueCollection                 m_content = null;
        string                              m_strRedirect = null;
        protected ns_ServerInterface.IServiceRequest  m_request = null;
    }
}
