/*
 * Sends an object, DataTable or DataSet to the server as an XML request and returns the decoded
 * reply. XmlPersist and XmlPersistData use send to save and load named files, with OPERATION set
 * to OBJECT or DATASET and a FILE and optional FOLDER parameter. Loading sends null and reads the
 * object or DataSet back from the reply.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using ns_HttpClient;
using ns_ServerInterface;
using ns_Persist;

namespace ns_XmlClient
{
    public class XmlClient
    {
        private string m_strPlugIn;
        public string PlugIn { set { m_strPlugIn = value; } }

        public IServiceResponse send( object o, NameValueCollection parameters = null )
        {
            HttpClient httpClient = new HttpClient(m_strPlugIn);
            // The runtime type picks the request slot and, with it, the content type HttpClient
            // sends; anything else, null included, goes to the object slot.
            if (o is DataSet) httpClient.m_request.m_dataset = o as DataSet;
            else if (o is DataTable) httpClient.m_request.m_xml.m_table = o as DataTable;
            else
            {
                httpClient.m_request.m_xml.m_Object = o;
                if (o is ns_Persist.IXmlArray) httpClient.m_request.m_xml.m_extraTypes = (o as ns_Persist.IXmlArray).extraTypes();
            }
            httpClient.request("XML", parameters);
            return httpClient.m_response;
        }
    }


    public class XmlPersist : XmlClient
    {
        /// <summary>
        /// Used only by load, to deserialize objects containing types beyond T.
        /// </summary>
        public Type[] m_extraTypes;

        public void save( object o, string strFile, string strFolder = null)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters["OPERATION"] = "OBJECT";
            parameters["FILE"] = strFile;
            if (strFolder != null) parameters["FOLDER"] = strFolder;
            send(o, parameters);
        }

        public T load<T>(string strFile, string strFolder = null) where T:new()
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters["OPERATION"] = "OBJECT";
            parameters["FILE"] = strFile;
            if (strFolder != null) parameters["FOLDER"] = strFolder;
            IServiceResponse response = send(null,parameters);
            // When set, these replace the response's extra types before deserializing.
            if( m_extraTypes != null) response.m_xml.m_extraTypes = m_extraTypes;
            return response.m_xml.get_object<T>();
        }
    }


    public class XmlPersistData : XmlClient
    {
        public void save(DataSet dataset, string strFile, string strFolder = null)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters["OPERATION"] = "DATASET";
            parameters["FILE"] = strFile;
            if (strFolder != null) parameters["FOLDER"] = strFolder;
            send(dataset, parameters);
        }

        public DataSet load(string strFile, string strFolder = null )
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters["OPERATION"] = "DATASET";
            parameters["FILE"] = strFile;
            if (strFolder != null) parameters["FOLDER"] = strFolder;
            IServiceResponse response = send(null, parameters);
            // Filled only when the server answers with text/xml/data.
            return response.m_dataset;
        }
    }
}
