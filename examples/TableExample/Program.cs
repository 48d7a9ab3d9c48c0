// The data layer in use: a new database file, a table made through DbTable.command, rows added, modified,
// read, listed and removed through a DbTableObject, one validation error and one unique-field refusal.
using System;
using System.Data;
using System.IO;
using ns_Db;
using ns_Table;

namespace TableExample
{
    public class PRODUS : _FIELDS
    {
        [NotEmpty, Uppercase, MaxLen( 8 ), Editor]
        public string Cod = "";
        [MaxLen( 40 ), Editor]
        public string Denumire = "";
        public double Pret;
    }

    public class Produse : DbTableObject<PRODUS>
    {
        public Produse( Database database ) : base( new DbTable( database, "Produse", "Cod" ) )
        {
        }
    }

    static class Program
    {
        static void Main( string[] args )
        {
            // The folder gets a trailing separator because it is concatenated with the file name
            // for File.Delete and passed to Database separately from that name.
            string strFolder = Path.GetFullPath( args.Length > 0 ? args[0] : "." ) + Path.DirectorySeparatorChar;
            // File.Delete does nothing when the file is missing, so each run starts from a new
            // database file.
            File.Delete( strFolder + "example.mdb" );
            Database database = new Database( Database.TYPE.MDB, strFolder, "example.mdb", "", "" );

            // A DbTable without a table name is used here only to run the CREATE TABLE.
            new DbTable( database ).command( "CREATE TABLE Produse ( ID COUNTER PRIMARY KEY, Cod TEXT(8), Denumire TEXT(40), Pret DOUBLE )" );
            Produse produse = new Produse( database );

            int nMere = add( produse, "mere", "Mere ionatan", 4.5 );
            int nPere = add( produse, "pere", "Pere", 6 );
            // Empty Cod: the add meant to be refused, with the reason printed from error_text.
            add( produse, "", "Fara cod", 1 );
            add( produse, "MERE", "Mere din nou", 5 );

            // get fills Fields from the row before Pret is changed, and get runs again after
            // modify to show what was stored.
            produse.get( nMere );
            produse.Fields.Pret = 5.25;
            Console.WriteLine( "modify " + nMere + ": " + produse.modify( nMere ) );
            produse.get( nMere );
            Console.WriteLine( "get " + nMere + ": " + produse.Fields.Cod + " / " + produse.Fields.Denumire + " / " + produse.Fields.Pret );

            list( produse );
            Console.WriteLine( "remove " + nPere + ": " + produse.remove( nPere ) );
            list( produse );
        }

        static int add( Produse produse, string strCod, string strDenumire, double fPret )
        {
            produse.Fields = new PRODUS { Cod = strCod, Denumire = strDenumire, Pret = fPret };
            if ( produse.add( out int nID ) )
                Console.WriteLine( "add " + strCod + ": ID " + nID );
            else
                Console.WriteLine( "add '" + strCod + "' refused: " + produse.error_text() );
            // nID is returned even for a refused add; only the first two results are kept.
            return nID;
        }

        static void list( Produse produse )
        {
            Console.WriteLine( "rows:" );
            // view() gives a table whose rows carry the ID, Cod, Denumire and Pret columns read
            // here.
            foreach ( DataRow row in produse.view().Rows )
                Console.WriteLine( "  " + row["ID"] + "  " + row["Cod"] + "  " + row["Denumire"] + "  " + row["Pret"] );
        }
    }
}
