/*
 * Calls a server-side interface method by name. The arguments are serialized as the XML body, and
 * the method name travels as the METHOD query parameter. The reply comes back as a DataSet if it
 * has tables, else as a DataTable, else as an object of the method's return type read from the
 * XML.
 */
using System;
using System.Reflection;
using System.Collections.Specialized;
using ns_Persist;
using ns_HttpClient;


namespace ns_InterfaceClient
{
    public class InterfaceClient
    {
        /// <summary>
        /// Reused for every call: METHOD is overwritten each time, and any other entries are sent
        /// again too.
        /// </summary>
        public NameValueCollection m_parameters = new NameValueCollection();
        public NameValueCollection m_results = new NameValueCollection();

        private readonly string m_strPlugIn;
        public InterfaceClient(string strPlugIn)
        {
            m_strPlugIn = strPlugIn;
        }

        public object invoke( MethodBase method, params object[] aParams)
        {
            // No arguments send no object, one is sent as itself, and two or more are wrapped in
            // an XmlArray.
            if (aParams == null || aParams.Length == 0) return invoke_(method, null);
            if (aParams.Length == 1) return invoke_(method, aParams[0]);
            XmlArray xmlArray = new XmlArray();
            xmlArray.m_aObjects = aParams;
            return invoke_(method, xmlArray);
        }


        private object invoke_( MethodBase method, object o )
        {
            Type type = method.DeclaringType;
            // Plugin "P" with declaring type Calc sends PLUGIN "P-Calc"; a null plugin sends no
            // PLUGIN header.
            HttpClient httpClient = new HttpClient( m_strPlugIn == null ? null : m_strPlugIn + "-" + type.Name);
            httpClient.m_request.m_xml.m_Object = o;
            if (o is ns_Persist.IXmlArray) httpClient.m_request.m_xml.m_extraTypes = ( o as ns_Persist.IXmlArray).extraTypes();

            m_parameters["METHOD"] = method.Name;
            
            httpClient.request("INTERFACE", m_parameters );
            m_results = httpClient.m_response.m_results;
            
            if( httpClient.m_response.m_dataset.Tables.Count > 0 )
                return httpClient.m_response.m_dataset;

            if( httpClient.m_response.m_xml.m_table != null )
                return httpClient.m_response.m_xml.m_table;

            // The return type is looked up by name, so an overloaded method name makes GetMethod
            // throw AmbiguousMatchException.
            return httpClient.m_response.m_xml.get_object(type.GetMethod(method.Name).ReturnType);
        }
    }
 
}
