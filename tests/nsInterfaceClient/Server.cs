using System;
using System.IO;
using System.Net;
using System.Text;
using ERPServer;
using ns_HttpClient;
using ns_IHtmlServer;
using ns_ServerInterface;
using Xunit;

namespace Tests.nsInterfaceClient
{
    // One ERP server stand-in for all the tests here (its port is fixed): a host in this process over a new folder,
    // whose pages are Pages. The tests that use it are in one collection, so they run one after another.
    public class Server
    {
        public Server()
        {
            new PagesHost( Path.Combine( Path.GetTempPath(), "erp_" + Guid.NewGuid().ToString( "N" ) ) ).start();
            HttpClient.server = "127.0.0.1";
        }

        // runs the action against an address of this machine where no server listens
        public static void without_server( Action action )
        {
            HttpClient.server = "127.0.0.2";
            try { action(); }
            finally { HttpClient.server = "127.0.0.1"; }
        }

        // a browser's request
        public static HttpWebResponse browse( string strPath, string strAccept = null, CookieContainer cookies = null, string strForm = null )
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create( Host.PREFIX + strPath );
            request.AllowAutoRedirect = false;
            request.Accept = strAccept;
            request.CookieContainer = cookies;
            if ( strForm != null )
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.ASCII.GetBytes( strForm );
                using ( Stream stream = request.GetRequestStream() ) stream.Write( bytes, 0, bytes.Length );
            }
            return (HttpWebResponse)request.GetResponse();
        }

        public static string text( HttpWebResponse response )
        {
            using ( response )
            using ( StreamReader reader = new StreamReader( response.GetResponseStream() ) )
                return reader.ReadToEnd();
        }
    }

    [CollectionDefinition( "ERPServer" )]
    public class ServerCollection : ICollectionFixture<Server>
    {
    }

    class PagesHost : Host
    {
        public PagesHost( string strFolder ) : base( strFolder ) { }

        protected override IHtmlServer html_server( IServiceRequest request ) { return new Pages(); }
    }

    // a page: .../go redirects to default; a posted "nume" is greeted; each answer counts the visits in a cookie
    class Pages : IHtmlServer
    {
        protected override string response()
        {
            if ( relative_url == "go" )
            {
                redirect( "default" );
                return null;
            }
            set_cookie( "visits", ( Convert.ToInt32( get_cookie( "visits" ) ) + 1 ).ToString() );
            return content( "nume" ) == null ? null : "salut " + content( "nume" );
        }
    }
}
