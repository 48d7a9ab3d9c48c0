/*
 * Sends one request to the ERP server over HTTP with a custom ERP method and decodes the reply
 * into m_response. Server, domain and timeout are static and shared by every instance: server and
 * domain are read when a client is constructed, and timeout when a request runs. Callers fill one
 * body slot of m_request, call request with a request type and optional query parameters, then
 * read m_response. The reply's content type selects how its body is parsed. A text/plain reply
 * becomes an exception, and connection failures are wrapped in HttpClientException.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Data;

using ns_ServerInterface;
using ns_Log;


namespace ns_HttpClient
{
    public class HttpClient
    {
        /// <summary>
        /// Path segment after the port; setting domain affects only clients constructed afterwards.
        /// </summary>
        static string m_strDomain = "ERPServer";
        public static string domain { set { m_strDomain = value;  } }
        public static string server{ get; set; }
        /// <summary>
        /// Zero or less keeps the web request's default timeout.
        /// </summary>
        static int m_nTimeout = 0;
        public static int timeout { set { m_nTimeout = value; } }

        private readonly string m_strServer;
        private readonly string m_strPlugin;
        /// <summary>
        /// One-shot flag: request sends the CRITICAL header once and then resets it.
        /// </summary>
        private bool m_bCriticalOperation = false;
        public bool critical_operation{ set { m_bCriticalOperation = value; } }

        public IServiceRequest m_request = new IServiceRequest();
        public IServiceResponse m_response = new IServiceResponse();

        public HttpClient( string strPlugin)
        {
            m_strServer = "http://" + server + ":1234/" + m_strDomain + "/";
            m_strPlugin = strPlugin;
        }
 

        public void request(string strRequestType, NameValueCollection parameters = null )
        {
            // The WaitCursor spans the whole round trip and is disposed when the block exits, also
            // when an exception propagates.
            using (WaitCursor waitCursor = new WaitCursor())
                {
                    // The query string is appended straight after the base URL.
                    string strParameters = IServiceRequest.parameters_query( parameters );
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(m_strServer + strParameters);
                    if (m_nTimeout > 0) httpWebRequest.Timeout = m_nTimeout;
                    httpWebRequest.Method = "ERP";
                    httpWebRequest.Headers["REQUEST"] = strRequestType;
                    if (m_strPlugin != null) httpWebRequest.Headers["PLUGIN"] = m_strPlugin;
                    if (m_bCriticalOperation)
                    {
                        m_bCriticalOperation = false;
                        httpWebRequest.Headers["CRITICAL"] = "CRITICAL";
                    }

                    // Only the first non-null body is sent, in this order: dataset, DataTable,
                    // serialized object, string, bytes. With none, ContentLength 0 is sent. The
                    // custom text/xml/data and text/xml/table types are the same ones the reply
                    // parsing below checks for.
                    try
                    {
                    //*** CONTENT ***/
                    if (m_request.m_dataset != null)
                    {
                        httpWebRequest.ContentType = "text/xml/data";
                        using (Stream stream = httpWebRequest.GetRequestStream())
                            m_request.m_dataset.WriteXml(stream, XmlWriteMode.WriteSchema);
                    }
                    else if (m_request.m_xml.m_table != null)
                    {
                        httpWebRequest.ContentType = "text/xml/table";
                        using (Stream stream = httpWebRequest.GetRequestStream())
                            m_request.m_xml.m_table.WriteXml(stream, XmlWriteMode.WriteSchema);
                    }
                    else if (m_request.m_xml.m_Object != null)
                    {
                        httpWebRequest.ContentType = "text/xml";
                        using (Stream stream = httpWebRequest.GetRequestStream())
                        {
                            // Extra types are passed when the caller supplied them, so the
                            // serializer can handle types not reachable from the object's own
                            // type.
                            XmlSerializer serializer = m_request.m_xml.m_extraTypes == null ?
                                new XmlSerializer(m_request.m_xml.m_Object.GetType()) :
                                new XmlSerializer(m_request.m_xml.m_Object.GetType(), m_request.m_xml.m_extraTypes);
                            
                            serializer.Serialize(stream, m_request.m_xml.m_Object);
                        }
                    }
                    else if (m_request.m_xml.m_String != null)
                    {
                        byte[] content = Encoding.UTF8.GetBytes(m_request.m_xml.m_String);
                        httpWebRequest.ContentLength = content.Length;
                        httpWebRequest.ContentType = "text/xml";
                        using (Stream stream = httpWebRequest.GetRequestStream())
                            stream.Write(content, 0, content.Length);
                    }
                    else if (m_request.m_bytes != null)
                    {
                        httpWebRequest.ContentLength = m_request.m_bytes.Length;
                        httpWebRequest.ContentType = "application/octet-stream";
                        using (Stream stream = httpWebRequest.GetRequestStream())
                            stream.Write(m_request.m_bytes, 0, m_request.m_bytes.Length);
                    }
                    else httpWebRequest.ContentLength = 0;

                        using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                        {
                            // Every reply header is copied into m_results, overwriting earlier
                            // values under the same key.
                            foreach (string strKey in httpWebResponse.Headers)
                                m_response.m_results[strKey] = httpWebResponse.Headers[strKey];
                            using (Stream stream = httpWebResponse.GetResponseStream())
                            {
                                // The body is parsed only on an exact content type match; any
                                // other type leaves the response slots untouched.
                                if (httpWebResponse.ContentType == "text/xml/data")
                                    using (StreamReader streamReader = new StreamReader(stream))
                                    {
                                        m_response.m_dataset = new DataSet(); m_response.m_dataset.ReadXml(streamReader, XmlReadMode.ReadSchema);
                                    }
                                if (httpWebResponse.ContentType == "text/xml/table")
                                    using (StreamReader streamReader = new StreamReader(stream))
                                    {
                                        m_response.m_xml.m_table = new DataTable(); m_response.m_xml.m_table.ReadXml(streamReader);
                                    }
                                if (httpWebResponse.ContentType == "text/xml")
                                    using (StreamReader streamReader = new StreamReader(stream))
                                        m_response.m_xml.m_String = streamReader.ReadToEnd();
                                if (httpWebResponse.ContentType == "application/octet-stream")
                                    using (BinaryReader binaryReader = new BinaryReader(stream, Encoding.Default))
                                    {
                                        // Reads exactly the length announced in the reply.
                                        m_response.m_bytes = binaryReader.ReadBytes(Convert.ToInt32(httpWebResponse.ContentLength));
                                    }
                                if (httpWebResponse.ContentType == "text/plain")
                                    using (StreamReader streamReader = new StreamReader(stream))
                                    {
                                        // A text/plain body is treated as an error message and
                                        // raised as a plain Exception.
                                        string strError = streamReader.ReadToEnd();
                                        throw new Exception(strError);
                                    }
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        // Only a connection failure is wrapped; other errors, including the
                        // text/plain one above, propagate unchanged.
                        if (Ex is WebException && (Ex as WebException).Status == WebExceptionStatus.ConnectFailure)
                            throw new HttpClientException(Ex);
                        throw;
                    } 
                }
        }
    }

    /// <summary>
    /// Wraps the connection failure in a NoLogException subtype.
    /// </summary>
    public class HttpClientException : NoLogException { public HttpClientException( Exception ex ) : base(ex) { } }
}
