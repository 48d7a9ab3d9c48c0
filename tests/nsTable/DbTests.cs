/*
 * Exercises the ns_Db layer against fresh databases from TestDb.create. TableWrite inserts,
 * updates and deletes rows of Persoane, and DbReader reads them into a DataSet. TableLookup tests
 * for existing records, DbSchema and TableSchema inspect tables, and DbCommand runs SQL directly.
 * Parameters are set by name before the call that uses them. Each test expects an empty table,
 * which is why the first inserted IDs are 1 and 2.
 */
using System;
using System.Data;
using System.IO;
using ns_Db;
using Xunit;

namespace Tests.nsTable
{
    public class DbTests
    {
        /// <summary>
        /// The tests expect insert() to return the new row's ID, counting from 1 in a new database.
        /// </summary>
        static int insert( Database database, string strNume, int nVarsta )
        {
            TableWrite write = new TableWrite( database, "Persoane" );
            write.parameter( "Nume", strNume );
            write.parameter( "Varsta", nVarsta );
            return write.insert();
        }

        [Fact]
        public void TableWrite_inserts_updates_and_deletes_and_DbReader_reads_back()
        {
            Database database = TestDb.create();

            int nAna = insert( database, "Ana", 30 );
            int nIon = insert( database, "Ion", 40 );
            TableWrite update = new TableWrite( database, "Persoane" );
            update.parameter( "Nume", "Maria" );
            update.parameter( "Nascut", new DateTime( 1990, 2, 3, 4, 5, 6 ) );
            // update and delete return the rows affected, 1 here; only Nume and Nascut are set,
            // and Varsta keeps 30 afterwards.
            int nUpdated = update.update( nAna );
            int nDeleted = new TableWrite( database, "Persoane" ).delete( nIon );
            DataSet dataset = new DataSet();
            // Fills a Persoane table in the DataSet with the row of that ID and returns the number
            // of rows read.
            int nRead = new DbReader( database, dataset ).read_record( "Persoane", nAna );

            Assert.Equal( new[] { 1, 2, 1, 1, 1 }, new[] { nAna, nIon, nUpdated, nDeleted, nRead } );
            DataRow row = dataset.Tables["Persoane"].Rows[0];
            Assert.Equal( "Maria", row["Nume"] );
            Assert.Equal( 30, row["Varsta"] );
            Assert.Equal( new DateTime( 1990, 2, 3, 4, 5, 6 ), row["Nascut"] );
            // After the delete only Ana's row is left, so COUNT gives 1.
            Assert.Equal( 1, new DbCommand( database ).execute_scalar( "SELECT COUNT( ID ) FROM Persoane" ) );
        }

        [Fact]
        public void the_same_TableWrite_updates_and_DbReader_reads_one_record_after_another()
        {
            Database database = TestDb.create();
            int nAna = insert( database, "Ana", 30 );
            int nIon = insert( database, "Ion", 40 );

            TableWrite update = new TableWrite( database, "Persoane" );
            update.parameter( "Nume", "Maria" );
            update.update( nAna );
            // Setting Nume again on the same TableWrite must replace the earlier value, since the
            // second update writes Dan to Ion's row.
            update.parameter( "Nume", "Dan" );
            Assert.Equal( 1, update.update( nIon ) );
            DataSet dataset = new DataSet();
            DbReader reader = new DbReader( database, dataset );
            reader.read_record( "Persoane", nAna );
            Assert.Equal( "Maria", dataset.Tables["Persoane"].Rows[0]["Nume"] );
            // Reading another record with the same reader leaves that record as row 0.
            reader.read_record( "Persoane", nIon );
            Assert.Equal( "Dan", dataset.Tables["Persoane"].Rows[0]["Nume"] );
        }

        [Fact]
        public void TableLookup_joins_fields_with_AND_or_OR_and_excludes_the_ID()
        {
            Database database = TestDb.create();
            int nAna = insert( database, "Ana", 30 );
            insert( database, "Ion", 40 );

            // Each lookup asks for Nume Ana plus one other field, and optionally an ID to leave
            // out.
            Func<string, object, object, TableLookup.WHERE_OPERATOR, bool> exist = ( strField, value, id, wo ) =>
            {
                TableLookup lookup = new TableLookup( database, "Persoane" );
                lookup.parameter( "Nume", "Ana" );
                lookup.parameter( strField, value );
                if ( id != null ) lookup.parameter( "ID", id );
                return lookup.exist_record( wo );
            };

            // Ana is 30 and Ion is 40: with AND no row has both Ana and 40; with OR Ion's row
            // matches on 40.
            Assert.False( exist( "Varsta", 40, null, TableLookup.WHERE_OPERATOR.AND ) );
            Assert.True( exist( "Varsta", 40, null, TableLookup.WHERE_OPERATOR.OR ) );
            Assert.True( exist( "Varsta", 30, null, TableLookup.WHERE_OPERATOR.AND ) );
            // An ID parameter excludes that record: Ana's own row no longer counts, while an ID
            // matching no row excludes nothing.
            Assert.False( exist( "Varsta", 30, nAna, TableLookup.WHERE_OPERATOR.AND ) );
            Assert.True( exist( "Varsta", 30, nAna + 100, TableLookup.WHERE_OPERATOR.AND ) );
            // Ana or 99 matches only Ana's row, which the ID excludes, so the exclusion applies
            // under OR as well.
            Assert.False( exist( "Varsta", 99, nAna, TableLookup.WHERE_OPERATOR.OR ) );
        }

        [Fact]
        public void DbReader_reads_tables_ordered_and_queries_with_parameters()
        {
            Database database = TestDb.create();
            insert( database, "Ion", 40 );
            insert( database, "Ana", 30 );
            insert( database, "Dan", 50 );
            DataSet dataset = new DataSet();
            DbReader reader = new DbReader( database, dataset );

            // The second argument orders the rows, so Ana comes first though inserted second.
            Assert.Equal( 3, reader.read_table( "Persoane", "Nume" ) );
            Assert.Equal( "Ana", dataset.Tables["Persoane"].Rows[0]["Nume"] );

            DbReader query = new DbReader( database, new DataSet() );
            query.parameter( "Varsta", 35 );
            // The ? placeholder takes the Varsta parameter: Ion at 40 and Dan at 50 are above 35.
            Assert.Equal( 2, query.read( "SELECT Nume FROM Persoane WHERE Varsta > ? ORDER BY Varsta" ) );

            DbReader find = new DbReader( database, dataset );
            find.parameter( "Nume", "Dan" );
            find.parameter( "Varsta", 50 );
            // Without an ID, read_record finds the row matching the parameters: Dan was inserted
            // third, so ID 3.
            Assert.Equal( 1, find.read_record( "Persoane" ) );
            Assert.Equal( 3, dataset.Tables["Persoane"].Rows[0]["ID"] );
        }

        [Fact]
        public void schemas_tell_which_tables_and_fields_exist()
        {
            Database database = TestDb.create();

            DbSchema schema = new DbSchema( database );
            TableSchema table = new TableSchema( database, "Persoane" );

            // The table name matches regardless of case.
            Assert.True( schema.table_exist( "persoane" ) );
            Assert.False( schema.table_exist( "Lipsa" ) );
            Assert.True( table.field_exist( "Varsta" ) );
            Assert.False( table.field_exist( "Lipsa" ) );
            // One schema row per column: six for Persoane.
            Assert.Equal( 6, table.tableSchema.Rows.Count );
        }

        [Fact]
        public void DbException_carries_the_SQL_and_its_parameters()
        {
            Database database = TestDb.create();
            DbCommand command = new DbCommand( database );
            command.parameter( "Nume", "Ana" );

            DbException ex = Assert.Throws<DbException>( () => command.execute_write( "UPDATE Lipsa SET Nume = ?" ) );

            Assert.IsType<DbInnerException>( ex.InnerException );
            // The inner message lists the SQL, then each parameter as [name] = value followed by a
            // comma and space.
            Assert.Equal( "[SQL]: UPDATE Lipsa SET Nume = ?\n[Parameters]: [Nume] = Ana, ", ex.InnerException.Message );
            Assert.Contains( "Lipsa", ex.Message );
            // Unlike DbTable.schema, which returns -1 for a missing table, the TableSchema
            // constructor throws.
            Assert.Throws<DbException>( () => new TableSchema( database, "Lipsa" ) );
        }

        [Fact]
        public void each_file_database_type_opens_its_own_file()
        {
            foreach ( var type in new[] { Database.TYPE.MDB, Database.TYPE.ACCDB, Database.TYPE.SQLITE } )
            {
                string strFolder = TestDb.new_folder();
                // The file name comes from the enum name, e.g. db.SQLITE, and is joined to
                // strFolder without a separator, so the folder path must end in one.
                Database database = new Database( type, strFolder, "db." + type, "", "pwd" );

                // Creating a table makes the database write its file, which the assert then looks
                // for.
                new DbCommand( database ).execute_write( "CREATE TABLE T ( ID COUNTER PRIMARY KEY )" );
                Assert.True( File.Exists( strFolder + "db." + type ) );
            }
        }
    }
}
