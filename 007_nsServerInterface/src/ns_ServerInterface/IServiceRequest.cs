/*
 * Carries one inbound request: the HTTP wrapper, an optional DataSet, an XML payload and raw
 * bytes, plus query-string helpers. parameters returns null when the URL has no query, so
 * parameter and parameters_query both treat that case as no parameters. WorkingFolder is shared by
 * all instances and starts as the application directory.
 */
using System.Data;
using System.Collections.Specialized;

namespace ns_ServerInterface
{
    public class IServiceRequest
    {
        public NameValueCollection   parameters
        {
            get
            {
                if ( m_html.m_httpRequest.Url.Query.Length > 0 )
                    return m_html.m_httpRequest.QueryString;
                else return null;
            }
        }
        
        public string   parameter( string strParameter )
        {
            NameValueCollection parameters = this.parameters;
            
            if ( parameters != null ) 
                return parameters[ strParameter ];
            else return null;
        }
        
        /// <summary>
        /// Rebuilds a query string with URL-encoded values. For example, a=1 and b="x y" give
        /// "?a=1&amp;b=x+y"; a null collection gives an empty string.
        /// </summary>
        public static string    parameters_query( NameValueCollection parameters )
        {
            string  strParameters = "";

            if ( parameters != null )
            {
                strParameters = "?";

                foreach ( string strParameter in parameters )
                {
                    if ( strParameters != "?" )
                        strParameters += "&";

                    strParameters += strParameter + "=" + System.Net.WebUtility.UrlEncode( parameters[ strParameter ] );
                }
            }
            
            return strParameters;
        }
        
        public DataSet          m_dataset = null;
        public ServiceXml       m_xml = new ServiceXml();
        public byte[]           m_bytes = null;
        public HtmlRequest      m_html = new HtmlRequest();
        public static string    WorkingFolder = UTIL.AppDirectory;
    }
}
