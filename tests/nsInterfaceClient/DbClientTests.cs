/*
 * Tests the table client against the in-process server, using throwaway MDB databases.
 * ClientTableObject adds, reads, changes, lists and removes typed rows, and ClientTable handles
 * finds, counts, parameterised queries, commands and the schema. Each test gets its database from
 * new_database and its Articole table from create, then works through the wrapper or its m_table.
 * Plug-in and custom-location databases come next, and the exceptions of a failing or absent
 * server come last.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using ERPServer;
using ns_DbClient;
using ns_HttpClient;
using ns_Table;
using Xunit;

namespace Tests.nsInterfaceClient
{
    /// <summary>
    /// The row type of Articole. The tests show a lowercase Cod stored in capitals, and Intrat
    /// starts as DateTime_Extensions.Null.
    /// </summary>
    public class ARTICOL : _FIELDS
    {
        [NotEmpty, Uppercase, MaxLen( 8 )]
        public string Cod = "";
        public string Nume = "";
        public int Stoc;
        public DateTime Intrat = DateTime_Extensions.Null;
        public bool Activ;
    }

    public class ArticoleTable : ClientTable
    {
        /// <summary>
        /// Cod, passed along with the table name, is the column whose repeated values add and
        /// modify refuse with "Eroare Valoare UNICA".
        /// </summary>
        public ArticoleTable( Database database ) : base( database, "Articole", "Cod" ) { }
    }

    public class Articole : ClientTableObject<ARTICOL>
    {
        public Articole( Database database ) : base( new ArticoleTable( database ) ) { }
    }

    [Collection( "ERPServer" )]
    public class DbClientTests
    {
        /// <summary>
        /// A GUID file name gives every call an empty database of its own.
        /// </summary>
        static Database new_database()
        {
            return new Database( Database.TYPE.MDB, "", Guid.NewGuid().ToString( "N" ) + ".mdb", "", "" );
        }

        static Articole create( Database database )
        {
            Articole articole = new Articole( database );
            // The table is created through command; ID is an autonumber primary key and Cod holds
            // up to 8 characters.
            articole.m_table.command( "CREATE TABLE Articole ( ID COUNTER PRIMARY KEY, Cod TEXT(8), Nume TEXT(20), Stoc INTEGER, Intrat DATETIME, Activ YESNO )" );
            return articole;
        }

        /// <summary>
        /// Fills Fields with a new row, adds it and returns its new ID. A failed add fails the test
        /// with error_text as the message.
        /// </summary>
        static int add( Articole articole, string strCod, string strNume, int nStoc )
        {
            articole.Fields = new ARTICOL { Cod = strCod, Nume = strNume, Stoc = nStoc };
            Assert.True( articole.add( out int nID ), articole.error_text() );
            return nID;
        }

        [Fact]
        public void ClientTableObject_adds_modifies_gets_views_and_removes_rows_on_the_server()
        {
            Articole articole = create( new_database() );
            int nA = add( articole, "a1", "Surub", 10 );
            int nB = add( articole, "B2", "Piulita", 5 );
            // "A1" repeats the Cod of the first row, which was stored as "A1" from "a1", so this
            // add is refused.
            articole.Fields = new ARTICOL { Cod = "A1" };
            Assert.False( articole.add( out int nNone ) );
            Assert.Equal( "Eroare Valoare UNICA", articole.error_text() );

            Assert.True( articole.get( nA ) );
            // get loads the row into Fields, and modify then writes them back under the same ID.
            articole.Fields.Stoc = 12;
            articole.Fields.Activ = true;
            articole.Fields.Intrat = new DateTime( 2024, 3, 4, 5, 6, 7 );
            Assert.True( articole.modify( nA ) );
            articole.Fields.Cod = "B2";
            Assert.False( articole.modify( nA ) );
            Assert.Equal( "Eroare Valoare UNICA", articole.error_text() );

            // Fields is cleared so the values checked below can only come from get.
            articole.Fields = new ARTICOL();
            Assert.True( articole.get( nA ) );
            Assert.Equal( new object[] { "A1", "Surub", 12, true, new DateTime( 2024, 3, 4, 5, 6, 7 ) },
                          new object[] { articole.Fields.Cod, articole.Fields.Nume, articole.Fields.Stoc, articole.Fields.Activ, articole.Fields.Intrat } );
            Assert.Equal( new object[] { "A1", "B2" }, articole.view().Rows.Cast<DataRow>().Select( row => row["Cod"] ) );
            Assert.True( articole.remove( nB ) );
            Assert.False( articole.get( nB ) );
        }

        [Fact]
        public void ClientTable_finds_tests_existence_counts_queries_commands_and_reads_the_schema()
        {
            Database database = new_database();
            ClientTable table = create( database ).m_table;
            // A database without the table gives -1, and Articole has six columns.
            Assert.Equal( -1, new ArticoleTable( new_database() ).schema() );
            Assert.Equal( 6, table.schema() );
            // command returns the number of rows the statement affected.
            Assert.Equal( 2, table.command( "INSERT INTO Articole ( Cod, Nume, Stoc ) SELECT 'A1', 'Surub', 10 UNION ALL SELECT 'B2', 'Piulita', 5" ) );

            table.parameters_clear();
            table.parameter( "Nume", "Piulita" );
            // find returns the number of rows found, and fieldResponse reads a column of the
            // result.
            Assert.Equal( 1, table.find() );
            Assert.Equal( "B2", table.fieldResponse( "Cod" ) );
            table.parameter( "Cod", "A1" );
            // With Nume and Cod both set, taken from different rows, exist() is false while exist(
            // false ) is true, and count() gives 2.
            Assert.False( table.exist() );
            Assert.True( table.exist( false ) );
            Assert.Equal( 2, table.count() );

            table.parameters_clear();
            // The value 6 is bound to the ? of the statements below.
            table.parameter( "Stoc", 6 );
            Assert.Equal( 1, table.query( "SELECT * FROM Articole WHERE Stoc > ?" ) );
            Assert.Equal( "A1", table.fieldResponse( "Cod" ) );
            // The same parameter serves the command, which deletes A1, the only row with Stoc
            // above 6.
            Assert.Equal( 1, table.command( "DELETE FROM Articole WHERE Stoc > ?" ) );
            Assert.Equal( 1, table.count() );
        }

        // a request without a database is its plug-in's; a custom location is a folder of the server's machine
        [Fact]
        public void The_server_gives_a_plug_in_its_database_and_opens_one_at_a_custom_location()
        {
            add( create( new Database( "Magazie" ) ), "P1", "Cui", 3 );
            // A new Database object with the same name reaches the same plug-in file and sees the
            // row.
            Assert.Equal( 1, new Articole( new Database( "Magazie" ) ).view().Rows.Count );
            Assert.True( File.Exists( Host.folder( "DB", "PLUGINS" ) + "Magazie.mdb" ) );

            // A unique folder that ends in a separator, because the file name is appended to it
            // below.
            string strFolder = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "custom_" + Guid.NewGuid().ToString( "N" ) ) ).FullName + Path.DirectorySeparatorChar;
            add( create( new Database( Database.TYPE.MDB, Database.location( strFolder, Database.LOCATION.CUSTOM ), "custom.mdb", "", "" ) ), "C1", "Cui", 3 );
            Assert.True( File.Exists( strFolder + "custom.mdb" ) );
        }

        // the server's error comes back as the client's exception; no server is HttpClientException
        [Fact]
        public void A_server_error_and_a_missing_server_become_exceptions()
        {
            ClientTable table = create( new_database() ).m_table;
            // create already made Articole, so this second CREATE fails on the server, and its
            // message comes back in a plain Exception.
            Exception ex = Assert.Throws<Exception>( () => table.command( "CREATE TABLE Articole ( ID COUNTER PRIMARY KEY )" ) );
            Assert.Contains( "already exists", ex.Message );

            Server.without_server( () =>
            {
                Assert.Throws<HttpClientException>( () => table.count() );
                // With a server, a missing file loads as a new object; without one, the load
                // throws.
                Assert.Throws<HttpClientException>( () => new ns_XmlClient.XmlPersist().load<ARTICOL>( "none.xml" ) );
            } );
        }
    }
}
