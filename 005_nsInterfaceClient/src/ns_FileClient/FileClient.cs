/*
 * Moves file contents to and from the server as raw bytes through HttpClient. It sends a FILE
 * request with OPERATION, FILE and an optional FOLDER query parameter, and the value set through
 * PlugIn becomes the PLUGIN header.
 */
using System.Collections.Specialized;
using ns_HttpClient;

namespace ns_FileClient
{
    public class FileClient
    {
        private string m_strPlugIn;
        public string PlugIn { set { m_strPlugIn = value; } }

        public void upload(string strFile, string strFolder = null)
        {
            HttpClient httpClient = new HttpClient(m_strPlugIn);
            // The whole file is read into memory and sent as the octet-stream body.
            httpClient.m_request.m_bytes = FILE.read(strFile);
            NameValueCollection parameters = new NameValueCollection();
            parameters["OPERATION"] = "UPLOAD";
            parameters["FILE"] = strFile;
            if (strFolder != null) parameters["FOLDER"] = strFolder;
            httpClient.request("FILE",parameters );
        }


        public void download_file(string strFileDestination, string strFileSource, string strFolderSource = null)
        {
            FILE.write( strFileDestination, download(strFileSource, strFolderSource) );
        }


        /// <summary>
        /// Only an application/octet-stream reply fills m_response.m_bytes, which is returned
        /// as-is.
        /// </summary>
        public byte[] download(string strFile, string strFolder = null)
        {
            HttpClient httpClient = new HttpClient(m_strPlugIn);
            NameValueCollection parameters = new NameValueCollection();
            parameters["OPERATION"] = "DOWNLOAD";
            parameters["FILE"] = strFile;
            if (strFolder != null) parameters["FOLDER"] = strFolder;
            httpClient.request("FILE", parameters);
            return httpClient.m_response.m_bytes;
        }

   }
}
