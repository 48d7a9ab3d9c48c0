// The ERP server's clients in use, against a running server (stubs/ERPServer): a remote table through a
// ClientTableObject (with a unique field), a file uploaded and downloaded, an object and a DataSet saved and loaded,
// the server's interface called, and WebData values sent. The server's address is the first argument (127.0.0.1).
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using ns_DbClient;
using ns_FileClient;
using ns_HttpClient;
using ns_InterfaceClient;
using ns_Table;
using ns_WebDataClient;
using ns_XmlClient;

namespace ServerExample
{
    /// <summary>
    /// The field names match the columns of the CREATE TABLE below, apart from ID.
    /// </summary>
    public class PRODUS : _FIELDS
    {
        [NotEmpty, Uppercase, MaxLen( 8 ), Editor]
        public string Cod = "";
        [MaxLen( 40 ), Editor]
        public string Denumire = "";
        public double Pret;
    }

    public class ProduseTable : ClientTable
    {
        public ProduseTable( Database database ) : base( database, "Produse", "Cod" ) { }
    }

    public class Produse : ClientTableObject<PRODUS>
    {
        public Produse( Database database ) : base( new ProduseTable( database ) ) { }
    }

    public class Setari
    {
        public string Nume;
        public int Perioada;
        public DateTime Pornit;
    }

    static class Program
    {
        static void Main( string[] args )
        {
            string strServer = args.Length > 0 ? args[0] : "127.0.0.1";
            // Static setting made before any client below is built; WebDataClient is also given
            // the address directly.
            HttpClient.server = strServer;

            Console.WriteLine( "== ClientTable (database example.mdb on the server)" );
            Produse produse = new Produse( new Database( Database.TYPE.MDB, "", "example.mdb", "", "" ) );
            // A schema() result below 0 is taken as the table being absent, and only then is it
            // created, so later runs keep the table.
            if ( produse.m_table.schema() < 0 )
                produse.m_table.command( "CREATE TABLE Produse ( ID COUNTER PRIMARY KEY, Cod TEXT(8), Denumire TEXT(40), Pret DOUBLE )" );
            // The DELETE's command result is printed as the number of rows removed; in an Access
            // database a COUNTER column keeps counting after deletes, so IDs grow from run to run.
            Console.WriteLine( "schema: " + produse.m_table.schema() + " columns; emptied: " + produse.m_table.command( "DELETE FROM Produse" ) + " rows" );
            int nMere = add( produse, "mere", "Mere ionatan", 4.5 );
            int nPere = add( produse, "pere", "Pere", 6 );
            // Same code as the first row apart from case; the printed result shows whether the
            // table accepts it.
            add( produse, "MERE", "Mere din nou", 5 );
            // get loads row nMere into Fields, so only Pret changes before modify writes the row
            // back.
            produse.get( nMere );
            produse.Fields.Pret = 5.25;
            Console.WriteLine( "modify " + nMere + ": " + produse.modify( nMere ) );
            // Fields still hold row nMere; PERE differs from the second row's code only by case,
            // and error_text is printed whatever modify returns.
            produse.Fields.Cod = "PERE";
            Console.WriteLine( "modify " + nMere + " to PERE: " + produse.modify( nMere ) + " (" + produse.error_text() + ")" );
            // A fresh PRODUS clears what the modify attempt left in Fields, so the values printed
            // next come from get alone.
            produse.Fields = new PRODUS();
            produse.get( nMere );
            Console.WriteLine( "get " + nMere + ": " + produse.Fields.Cod + " / " + produse.Fields.Denumire + " / " + produse.Fields.Pret );
            // Clearing first keeps earlier parameters out of the search on Cod.
            produse.m_table.parameters_clear();
            produse.m_table.parameter( "Cod", "PERE" );
            Console.WriteLine( "find PERE: " + produse.m_table.find() + " row, ID " + produse.m_table.fieldResponse( "ID" ) + "; exist: " + produse.m_table.exist() );
            Console.WriteLine( "count: " + produse.m_table.count() );
            list( produse.view() );
            Console.WriteLine( "remove " + nPere + ": " + produse.remove( nPere ) + "; count: " + produse.m_table.count() );

            Console.WriteLine( "== FileClient" );
            string strLocal = Path.Combine( Path.GetTempPath(), "example_upload.txt" );
            File.WriteAllText( strLocal, "uploaded at " + DateTime.Now );
            FileClient fileClient = new FileClient();
            // Only the local path and the folder are passed; the download below asks for the same
            // file name, example_upload.txt, in UPLOAD.
            fileClient.upload( strLocal, "UPLOAD" );
            // Bytes outside ASCII would print as '?', which the date text can produce under some
            // cultures.
            Console.WriteLine( "download: " + Encoding.ASCII.GetString( fileClient.download( "example_upload.txt", "UPLOAD" ) ) );
            // Written beside the uploaded file with a .back suffix, so the source is not
            // overwritten.
            fileClient.download_file( strLocal + ".back", "example_upload.txt", "UPLOAD" );
            Console.WriteLine( "download_file: " + File.ReadAllText( strLocal + ".back" ) );

            Console.WriteLine( "== XmlPersist, XmlPersistData" );
            new XmlPersist().save( new Setari { Nume = "Uscator 1", Perioada = 30, Pornit = new DateTime( 2024, 5, 6, 7, 8, 9 ) }, "setari.xml", "XML" );
            // Reads back the file just saved, with the same name and folder.
            Setari setari = new XmlPersist().load<Setari>( "setari.xml", "XML" );
            Console.WriteLine( "object: " + setari.Nume + " / " + setari.Perioada + " / " + setari.Pornit );
            DataSet dataset = new DataSet( "Masuratori" );
            dataset.Tables.Add( "Valori" ).Columns.Add( "Temperatura", typeof( double ) );
            dataset.Tables[0].Rows.Add( 61.5 );
            dataset.Tables[0].Rows.Add( 62.25 );
            new XmlPersistData().save( dataset, "masuratori.xml", "XML" );
            list( new XmlPersistData().load( "masuratori.xml", "XML" ).Tables[0] );

            Console.WriteLine( "== InterfaceServer" );
            InterfaceServer server = new InterfaceServer();
            server.test();
            Console.WriteLine( "test: called" );
            Console.WriteLine( "backup: " + server.backup() );

            Console.WriteLine( "== WebDataClient" );
            // Values are sent under the name Uscator1; the server's copy is read back below from
            // Uscator1.xml in the WebData folder.
            WebDataClient webData = new WebDataClient( strServer, "Uscator1" );
            webData.set( "Temperatura", "61.5" );
            webData.set( "Umiditate", "12" );
            // send can return while the client is still busy, so the loop waits on IsBusy before
            // the outcome is read through exception.
            Console.WriteLine( "send: " + webData.send() );
            while ( webData.IsBusy ) Thread.Sleep( 50 );
            webData.exception( out Exception ex );
            Console.WriteLine( "exception: " + ( ex == null ? "none" : ex.Message ) );
            list( new XmlPersistData().load( "Uscator1.xml", "WebData" ).Tables[0] );
        }

        static int add( Produse produse, string strCod, string strDenumire, double fPret )
        {
            produse.Fields = new PRODUS { Cod = strCod, Denumire = strDenumire, Pret = fPret };
            if ( produse.add( out int nID ) )
                Console.WriteLine( "add " + strCod + ": ID " + nID );
            else
                Console.WriteLine( "add " + strCod + " refused: " + produse.error_text() );
            // nID is returned whether or not add succeeded; Main keeps only the results of the
            // first two calls.
            return nID;
        }

        static void list( DataTable table )
        {
            Console.WriteLine( "rows of " + table.TableName + ":" );
            // Each row's values are joined with two spaces, in column order.
            foreach ( DataRow row in table.Rows )
                Console.WriteLine( "  " + string.Join( "  ", row.ItemArray ) );
        }
    }
}
