/*
 * Drives the ERP client classes against the in-process server of the ERPServer collection fixture.
 * It covers file upload and download, XML persistence of objects and DataSets, echoed XML
 * requests, the interface server's calls, background sending of device values and the HTML pages
 * the host serves. The fixture's Server constructor starts the host and points HttpClient.server
 * at 127.0.0.1. A test that moves the address elsewhere puts it back in a finally block, so later
 * tests of the collection still reach the host.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using ERPServer;
using ns_FileClient;
using ns_HttpClient;
using ns_InterfaceClient;
using ns_Persist;
using ns_ServerInterface;
using ns_WebDataClient;
using ns_XmlClient;
using Xunit;

namespace Tests.nsInterfaceClient
{
    /// <summary>
    /// A plain class of public fields that XmlPersist writes as XML. The array test names it as an
    /// extra type so it can be read back from inside an XmlArray.
    /// </summary>
    public class Setari
    {
        public string Nume;
        public int Perioada;
        public DateTime Pornit;
    }

    [Collection( "ERPServer" )]
    public class ClientTests
    {
        [Fact]
        public void FileClient_uploads_and_downloads_a_file()
        {
            // Bytes 0, 255, LF and CR check that the transfer keeps binary content unchanged.
            byte[] bytes = { 0, 1, 127, 128, 200, 255, 10, 13 };
            string strLocal = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) + ".bin" );
            File.WriteAllBytes( strLocal, bytes );
            FileClient client = new FileClient();

            // The file is uploaded into FILES and then fetched by its bare name within that
            // folder.
            client.upload( strLocal, "FILES" );
            Assert.Equal( bytes, client.download( Path.GetFileName( strLocal ), "FILES" ) );
            client.download_file( strLocal + ".back", Path.GetFileName( strLocal ), "FILES" );
            Assert.Equal( bytes, File.ReadAllBytes( strLocal + ".back" ) );
        }

        [Fact]
        public void XmlPersist_and_XmlPersistData_save_and_load_an_object_and_a_DataSet()
        {
            Setari setari = new Setari { Nume = "Uscator", Perioada = 30, Pornit = new DateTime( 2024, 5, 6, 7, 8, 9 ) };
            new XmlPersist().save( setari, "setari.xml", "XML" );
            Setari loaded = new XmlPersist().load<Setari>( "setari.xml", "XML" );
            Assert.Equal( new object[] { "Uscator", 30, setari.Pornit }, new object[] { loaded.Nume, loaded.Perioada, loaded.Pornit } );
            // A missing file yields an object with null fields rather than null, since Nume is
            // read from the result.
            Assert.Null( new XmlPersist().load<Setari>( "none.xml", "XML" ).Nume );

            XmlArray array = new XmlArray();
            array.add( setari );
            new XmlPersist().save( array, "array.xml" );
            // Without Setari among the extra types, the XmlSerializer could not read the element
            // held in the array.
            XmlPersist persist = new XmlPersist { m_extraTypes = new[] { typeof( Setari ) } };
            Assert.Equal( "Uscator", ( persist.load<XmlArray>( "array.xml" ).m_aObjects[0] as Setari ).Nume );

            DataSet dataset = new DataSet( "Masuratori" );
            dataset.Tables.Add( "Valori" ).Columns.Add( "Temperatura", typeof( double ) );
            dataset.Tables[0].Rows.Add( 61.5 );
            new XmlPersistData().save( dataset, "masuratori.xml", "XML" );
            DataSet back = new XmlPersistData().load( "masuratori.xml", "XML" );
            Assert.Equal( new object[] { "Valori", 61.5 }, new object[] { back.Tables[0].TableName, back.Tables[0].Rows[0][0] } );
        }

        [Fact]
        public void XmlClient_sends_a_DataTable_and_gets_it_back_as_a_DataTable()
        {
            DataTable table = new DataTable( "Valori" );
            table.Columns.Add( "Nume" );
            table.Rows.Add( "Ana" );
            // The ECHO operation sends the table back, so the response holds the same row.
            IServiceResponse response = new XmlClient().send( table, new System.Collections.Specialized.NameValueCollection { { "OPERATION", "ECHO" } } );
            Assert.Equal( "Ana", response.m_xml.m_table.Rows[0]["Nume"] );
            HttpClient http = new HttpClient( null );
            // A non-ASCII letter checks that the string survives the round trip.
            http.m_request.m_xml.m_String = "<Nume>Ștefan</Nume>";
            http.request( "XML", new System.Collections.Specialized.NameValueCollection { { "OPERATION", "ECHO" } } );
            Assert.Equal( "<Nume>Ștefan</Nume>", http.m_response.m_xml.m_String );
        }

        [Fact]
        public void InterfaceServer_calls_the_server_and_returns_its_value()
        {
            InterfaceServer server = new InterfaceServer();
            server.test();
            Assert.True( server.backup() );
        }

        /// <summary>
        /// send returns true once a background send starts. The helper then polls IsBusy every 10
        /// ms until the send ends and returns the kept exception, which is null on success.
        /// </summary>
        static Exception send( WebDataClient client )
        {
            Assert.True( client.send() );
            while ( client.IsBusy ) Thread.Sleep( 10 );
            client.exception( out Exception ex );
            return ex;
        }

        [Fact]
        public void WebDataClient_sends_its_values_in_the_background_and_keeps_the_exception()
        {
            WebDataClient client = new WebDataClient( "127.0.0.1", "Uscator7" );
            client.set( "Temperatura", "61" );
            client.set( "Umiditate", "12" );
            // Setting Temperatura again replaces its value, so the server keeps two values:
            // Temperatura=62 and Umiditate=12.
            client.set( "Temperatura", "62" );
            Assert.Null( send( client ) );
            DataSet kept = new DataSet();
            // The server stores the values in the WebData folder, in a file named after the
            // client.
            kept.ReadXml( Host.folder( "WebData" ) + "Uscator7.xml" );
            Assert.Equal( new[] { "Temperatura=62", "Umiditate=12" }, kept.Tables[0].Rows.Cast<DataRow>().Select( row => row[0] + "=" + row[1] ) );
            client.set( "Temperatura", "64" );
            Assert.True( client.send() );
            client.set( "Temperatura", "65" );
            // A send made while the previous one is busy returns false, so 65 never reaches the
            // server and the file keeps 64.
            Assert.False( client.send() );
            while ( client.IsBusy ) Thread.Sleep( 10 );
            kept = new DataSet();
            kept.ReadXml( Host.folder( "WebData" ) + "Uscator7.xml" );
            Assert.Equal( "64", kept.Tables[0].Rows[0][1] );

            try
            {
                client = new WebDataClient( "127.0.0.2" );
                client.set( "Temperatura", "63" );
                // No server answers at 127.0.0.2. The failure comes back from exception as an
                // HttpClientException instead of being thrown.
                Assert.IsType<HttpClientException>( send( client ) );
            }
            finally { HttpClient.server = "127.0.0.1"; }
        }

        [Fact]
        public void The_server_pages_serve_WEB_files_only_and_answer_with_redirects_and_cookies()
        {
            File.WriteAllText( Host.folder( "WEB" ) + "style.css", "body {}" );
            File.WriteAllBytes( Host.folder( "WEB" ) + "logo.png", new byte[] { 137, 80 } );
            // secret.txt lies in the working folder, outside WEB, and must not be served.
            File.WriteAllText( IServiceRequest.WorkingFolder + "secret.txt", "secret" );
            HttpWebResponse response = Server.browse( "site/pages/style.css", "text/css,*/*" );
            Assert.Equal( "text/css", response.ContentType );
            Assert.Equal( "body {}", Server.text( response ) );
            using ( response = Server.browse( "site/pages/logo.png", "image/png" ) )
                Assert.Equal( 2, response.ContentLength );
            // The encoded ".." segments climb out of the pages path, and the answer must not
            // contain the secret.
            Assert.DoesNotContain( "secret", Server.text( Server.browse( "site/pages/z/%2E%2E/%2E%2E/secret.txt", "text/plain" ) ) );

            CookieContainer cookies = new CookieContainer();
            // With no posted nume, Pages returns null and the default HTML page is served; this
            // answer sets visits to 1.
            Assert.Equal( new ns_Html._HtmlPage().html(), Server.text( Server.browse( "site/pages/start", null, cookies ) ) );
            Assert.Equal( "salut Ana", Server.text( Server.browse( "site/pages/start", null, cookies, "nume=Ana" ) ) );
            // Two answers give two visits.
            Assert.Equal( "2", cookies.GetCookies( new Uri( Host.PREFIX + "site/pages/start" ) )["visits"].Value );

            // browse turns off automatic redirects, so the Location header can be read: "go"
            // points to default under /ERPServer/site/pages/.
            using ( response = Server.browse( "site/pages/go" ) )
                Assert.Equal( "/ERPServer/site/pages/default", response.Headers["Location"] );
            // An empty page name is also redirected to default, and the query string is kept.
            using ( response = Server.browse( "site/pages/?limba=ro" ) )
                Assert.Equal( "/ERPServer/site/pages/default?limba=ro", response.Headers["Location"] );
        }
    }
}
