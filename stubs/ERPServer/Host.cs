// Stand-in for the ERP server host: the program that 005_nsInterfaceClient and 009_nsWebDataClient talk to and
// that hands 007_nsServerInterface's classes their requests. It listens at http://127.0.0.1:1234/ERPServer/ (the
// clients' port and path) for the method ERP and answers one request at a time, by the REQUEST header:
//   DATABASE  - the request DataSet to the project's IDbServer; the RETURN header and the response DataSet. A
//               request without a DATABASE table comes from a plug-in: its database is DB\PLUGINS\<plug-in>.mdb.
//   XML       - OPERATION OBJECT / DATASET saves the content as FOLDER\FILE, or answers that file when there is no
//               content; ECHO answers the content; the WebData plug-in's DataSet is kept as WebData\<its name>.xml.
//   FILE      - OPERATION UPLOAD stores the bytes as FOLDER\<file name>, DOWNLOAD answers them.
//   INTERFACE - METHOD is called on ServerInterface, this host's ns_ServerInterface.Interface; the answer is the XML
//               of the return value, none for void.
//   other     - IHtmlServer (files under WEB).
// Folders are under the working folder (IServiceRequest.WorkingFolder). Errors are answered as text/plain.
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using ns_ServerInterface;
using ns_IDbServer;
using ns_IHtmlServer;

namespace ERPServer
{
    public class Host
    {
        public const string PREFIX = "http://127.0.0.1:1234/ERPServer/";
        readonly HttpListener m_listener = new HttpListener();
        readonly ServerInterface m_interface = new ServerInterface();

        public Host( string strWorkingFolder )
        {
            IServiceRequest.WorkingFolder = Path.GetFullPath( strWorkingFolder ).TrimEnd( Path.DirectorySeparatorChar ) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory( folder( "DB", "PLUGINS" ) );
            Directory.CreateDirectory( folder( "WEB" ) );
            m_listener.Prefixes.Add( PREFIX );
        }

        public static string folder( params string[] names )
        {
            return Path.Combine( IServiceRequest.WorkingFolder, Path.Combine( names ) ) + Path.DirectorySeparatorChar;
        }

        public void start()
        {
            m_listener.Start();
            new Thread( serve ) { IsBackground = true }.Start();
        }

        void serve()
        {
            while ( true )
            {
                HttpListenerContext context = m_listener.GetContext();
                try { handle( context ); }
                catch ( Exception ex ) { Console.WriteLine( "  " + ex.Message ); }
            }
        }

        protected virtual IHtmlServer html_server( IServiceRequest request )
        {
            return new IHtmlServer();
        }

        void handle( HttpListenerContext context )
        {
            IServiceRequest request = new IServiceRequest();
            IServiceResponse response = new IServiceResponse();
            request.m_html.m_httpRequest = context.Request;
            request.m_html.m_httpResponse = context.Response;
            string strType = context.Request.Headers[ REQUEST_HEADERS.REQUEST_TYPE ];
            string strPlugin = context.Request.Headers[ REQUEST_HEADERS.REQUEST_PLUGIN ];
            string strLog = DateTime.Now.ToString( "HH:mm:ss" ) + " " + context.Request.HttpMethod + " " + strType + " " + strPlugin + " " + context.Request.Url.PathAndQuery;
            try
            {
                read( context.Request, request );
                switch ( strType )
                {
                    case REQUEST_HEADERS.REQUEST_TYPE_VALUE.DATABASE: database( request, response, strPlugin ); break;
                    case REQUEST_HEADERS.REQUEST_TYPE_VALUE.XML: xml( request, response, strPlugin ); break;
                    case REQUEST_HEADERS.REQUEST_TYPE_VALUE.FILE: file( request, response ); break;
                    case REQUEST_HEADERS.REQUEST_TYPE_VALUE.INTERFACE: call( request, response ); break;
                    default: html_server( request ).process_request( request, response ); break;
                }
                write( context.Response, response );
                Console.WriteLine( strLog + " -> " + context.Response.StatusCode + " " + context.Response.ContentType + " " + response.m_results[ RETURN_HEADERS.RETURN ] );
            }
            catch ( Exception ex )
            {
                if ( ex is TargetInvocationException ) ex = ex.InnerException;
                body( context.Response, "text/plain", Encoding.UTF8.GetBytes( ex.Message ) );
                Console.WriteLine( strLog + " -> error: " + ex.Message );
            }
            context.Response.Close();
        }

        // the content, by the type HttpClient gives it
        static void read( HttpListenerRequest httpRequest, IServiceRequest request )
        {
            MemoryStream stream = new MemoryStream();
            httpRequest.InputStream.CopyTo( stream );
            stream.Position = 0;
            switch ( httpRequest.ContentType )
            {
                case "text/xml/data": request.m_dataset = new DataSet(); request.m_dataset.ReadXml( stream, XmlReadMode.ReadSchema ); break;
                case "text/xml/table": request.m_xml.m_table = new DataTable(); request.m_xml.m_table.ReadXml( stream ); break;
                case "text/xml": request.m_xml.m_String = new StreamReader( stream ).ReadToEnd(); break;
                case "application/octet-stream": request.m_bytes = stream.ToArray(); break;
                default: if ( stream.Length > 0 ) request.m_html.m_strContent = new StreamReader( stream ).ReadToEnd(); break;
            }
        }

        // the answer, in the content types HttpClient reads
        static void write( HttpListenerResponse httpResponse, IServiceResponse response )
        {
            foreach ( string strKey in response.m_results )
                httpResponse.Headers[ strKey ] = response.m_results[ strKey ];

            MemoryStream stream = new MemoryStream();
            if ( response.m_dataset.Tables.Count > 0 )
            {
                response.m_dataset.WriteXml( stream, XmlWriteMode.WriteSchema );
                body( httpResponse, "text/xml/data", stream.ToArray() );
            }
            else if ( response.m_xml.m_table != null )
            {
                response.m_xml.m_table.WriteXml( stream, XmlWriteMode.WriteSchema );
                body( httpResponse, "text/xml/table", stream.ToArray() );
            }
            else if ( response.m_xml.m_String != null )
                body( httpResponse, "text/xml", Encoding.UTF8.GetBytes( response.m_xml.m_String ) );
            else if ( response.m_bytes != null )
                body( httpResponse, response.m_strContentType ?? "application/octet-stream", response.m_bytes );
            else if ( response.m_strHtml != null )
                body( httpResponse, response.m_strContentType ?? "text/html", Encoding.UTF8.GetBytes( response.m_strHtml ) );
        }

        static void body( HttpListenerResponse httpResponse, string strContentType, byte[] bytes )
        {
            httpResponse.ContentType = strContentType;
            httpResponse.ContentLength64 = bytes.Length;
            httpResponse.OutputStream.Write( bytes, 0, bytes.Length );
        }

        static void database( IServiceRequest request, IServiceResponse response, string strPlugin )
        {
            if ( request.m_dataset.Tables[ DB_REQUEST.TABLE_DATABASE ] == null )
            {
                DataTable table = request.m_dataset.Tables.Add( DB_REQUEST.TABLE_DATABASE );
                foreach ( string strColumn in new string[] { DB_REQUEST.DATABASE_COL.DB_TYPE, DB_REQUEST.DATABASE_COL.LOCATION, DB_REQUEST.DATABASE_COL.NAME, DB_REQUEST.DATABASE_COL.USER, DB_REQUEST.DATABASE_COL.PWD } )
                    table.Columns.Add( strColumn );
                table.Rows.Add( "MDB", DB_REQUEST.DATABASE_LOCATION.PLUGIN.ToString(), strPlugin.Split( '-' )[ 0 ] + ".mdb", "", "" );
            }
            response.result = new DbServer( request.m_dataset ).process_request( response.m_dataset );
        }

        // FOLDER\FILE under the working folder
        static string path( IServiceRequest request, string strFile )
        {
            string strFolder = request.parameter( FOLDER_REQUEST.FOLDER ) == null ? IServiceRequest.WorkingFolder : folder( request.parameter( FOLDER_REQUEST.FOLDER ) );
            Directory.CreateDirectory( strFolder );
            return strFolder + strFile;
        }

        static void xml( IServiceRequest request, IServiceResponse response, string strPlugin )
        {
            string strOperation = request.parameter( XML_REQUEST.OPERATION );
            if ( strPlugin == "WebData" )
            {
                Directory.CreateDirectory( folder( "WebData" ) );
                request.m_dataset.WriteXml( folder( "WebData" ) + request.m_dataset.DataSetName + ".xml", XmlWriteMode.WriteSchema );
            }
            else if ( strOperation == XML_REQUEST.OPERATION_VALUE.ECHO )
            {
                response.m_dataset = request.m_dataset ?? response.m_dataset;
                response.m_xml.m_table = request.m_xml.m_table;
                response.m_xml.m_String = request.m_xml.m_String;
            }
            else if ( strOperation == XML_REQUEST.OPERATION_VALUE.OBJECT )
            {
                string strFile = path( request, request.parameter( FOLDER_REQUEST.FILE ) );
                if ( request.m_xml.m_String != null )
                    File.WriteAllText( strFile, request.m_xml.m_String );
                else if ( File.Exists( strFile ) )
                    response.m_xml.m_String = File.ReadAllText( strFile );
            }
            else if ( strOperation == XML_REQUEST.OPERATION_VALUE.DATASET )
            {
                string strFile = path( request, request.parameter( FOLDER_REQUEST.FILE ) );
                if ( request.m_dataset != null )
                    request.m_dataset.WriteXml( strFile, XmlWriteMode.WriteSchema );
                else if ( File.Exists( strFile ) )
                    response.m_dataset.ReadXml( strFile, XmlReadMode.ReadSchema );
            }
            else
                throw new Exception( "XML: unknown OPERATION " + strOperation );
        }

        static void file( IServiceRequest request, IServiceResponse response )
        {
            string strOperation = request.parameter( FILE_REQUEST.OPERATION );
            string strFile = request.parameter( FOLDER_REQUEST.FILE );
            if ( strOperation == FILE_REQUEST.OPERATION_VALUE.UPLOAD )
                FILE.write( path( request, Path.GetFileName( strFile.Replace( '\\', '/' ) ) ), request.m_bytes );
            else if ( strOperation == FILE_REQUEST.OPERATION_VALUE.DOWNLOAD )
                response.m_bytes = FILE.read( path( request, strFile ) );
            else
                throw new Exception( "FILE: unknown OPERATION " + strOperation );
        }

        void call( IServiceRequest request, IServiceResponse response )
        {
            string strMethod = request.parameter( INTERFACE_REQUEST.METHOD );
            MethodInfo method = typeof( Interface ).GetMethod( strMethod ?? "" );
            if ( method == null )
                throw new Exception( "INTERFACE: no method " + strMethod );

            object o = method.Invoke( m_interface, null );
            if ( method.ReturnType != typeof( void ) )
            {
                MemoryStream stream = new MemoryStream();
                new XmlSerializer( method.ReturnType ).Serialize( stream, o );
                response.m_xml.m_String = Encoding.UTF8.GetString( stream.ToArray() );
            }
        }
    }

    // the database of a request without one is its plug-in's
    class DbServer : IDbServer
    {
        public DbServer( DataSet datasetRequest ) : base( datasetRequest ) { }

        protected override string location( string strDbName )
        {
            return Host.folder( "DB", "PLUGINS" );
        }
    }

    // this host's own implementation of the remote interface
    public class ServerInterface : Interface
    {
        public void test()
        {
        }

        // copies the DB folder to BACKUP\<date and time>
        public bool backup()
        {
            copy( Host.folder( "DB" ), Host.folder( "BACKUP", DateTime.Now.ToString( "yyyyMMdd_HHmmss_fff" ) ) );
            return true;
        }

        static void copy( string strFrom, string strTo )
        {
            Directory.CreateDirectory( strTo );
            foreach ( string strFile in Directory.GetFiles( strFrom ) )
                File.Copy( strFile, Path.Combine( strTo, Path.GetFileName( strFile ) ), true );
            foreach ( string strFolder in Directory.GetDirectories( strFrom ) )
                copy( strFolder, Path.Combine( strTo, Path.GetFileName( strFolder ) ) );
        }
    }
}
