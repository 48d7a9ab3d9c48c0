/*
 * Collects a service's outputs: a DataSet named RESPONSE, an XML payload, bytes or HTML text with
 * its content type, and named result headers.
 */
using System;
using System.Data;
using System.Collections.Specialized;

namespace ns_ServerInterface
{
    public class    IServiceResponse
    {
        /// <summary>
        /// Stored as text under the RETURN key. Reading throws when the value is missing or empty,
        /// and Convert.ToInt32 throws for non-numeric text.
        /// </summary>
        public int  result
        {
            get
            {
                string  strResult = m_results[ RETURN_HEADERS.RETURN ];
                
                if ( !strResult.is_null_or_empty() )
                    return Convert.ToInt32( strResult );
                else
                    throw new Exception( "[IServiceResponse]: header not found" );
            }
            set
            {
                m_results[ RETURN_HEADERS.RETURN ] = value.ToString();
            }
        }

        public DataSet          m_dataset = new DataSet( "RESPONSE" );
        public ServiceXml       m_xml = new ServiceXml();
        public byte[]           m_bytes = null;
        public string           m_strHtml = null;
        public string           m_strContentType = null;
        public NameValueCollection  m_results = new NameValueCollection();
    }
}
