/*
 * Exercises ns_Table's typed layer over the Persoane table. PERSOANA declares the columns as
 * fields whose attributes drive validation, uppercase conversion and the editor list. Persoane
 * binds it to a DbTable whose Cod must be unique. Tests fill Fields, call add, get, modify and
 * remove, and read the outcome from Fields, error_text and view(). The last two tests drive
 * DbTable directly through its parameter, XML and query methods.
 */
using System;
using System.Data;
using System.Linq;
using ns_Db;
using ns_Table;
using Xunit;

namespace Tests.nsTable
{
    /// <summary>
    /// Each public field maps to a column of the same name; only the three with Editor appear in
    /// Edit(), and Nascut starts as the null date that is stored as DBNull.
    /// </summary>
    public class PERSOANA : _FIELDS
    {
        /// <summary>
        /// Cod must not be blank, is stored in uppercase and holds at most 10 characters;
        /// ForceValidation cuts a longer value to 10.
        /// </summary>
        [NotEmpty, Uppercase, MaxLen( 10 ), Editor]
        public string Cod = "";
        [MaxLen( 20 ), Editor]
        public string Nume = "";
        [Number( 3 ), Editor( EditorAttribute.EDITOR.number )]
        public int Varsta;
        public DateTime Nascut = DateTime_Extensions.Null;
        public bool Activ;
    }

    public class Persoane : DbTableObject<PERSOANA>
    {
        /// <summary>
        /// The third argument names Cod as the field whose value must be unique across rows.
        /// </summary>
        public Persoane( Database database ) : base( new DbTable( database, "Persoane", "Cod" ) )
        {
        }
    }

    public class TableTests
    {
        static int add( Persoane persoane, string strCod, string strNume, int nVarsta = 0 )
        {
            persoane.Fields.Cod = strCod;
            persoane.Fields.Nume = strNume;
            persoane.Fields.Varsta = nVarsta;
            // error_text() becomes the assertion message, so a failed add reports why.
            Assert.True( persoane.add( out int nID ), persoane.error_text() );
            return nID;
        }

        [Fact]
        public void TableObject_adds_gets_modifies_views_and_removes_rows()
        {
            Persoane persoane = new Persoane( TestDb.create() );

            int nID = add( persoane, "b2", "Ana", 30 );
            // A1 is added after b2, yet view() lists A1 first; b2 is stored as B2.
            add( persoane, "A1", "Ion", 40 );
            Assert.True( persoane.get( nID ) );
            persoane.Fields.Nume = "Maria";
            persoane.Fields.Activ = true;
            persoane.Fields.Nascut = new DateTime( 2021, 1, 2 );
            Assert.True( persoane.modify( nID ) );
            // A new Fields object makes the following get read every value from the table.
            persoane.Fields = new PERSOANA();
            Assert.True( persoane.get( nID ) );

            Assert.Equal( new object[] { "B2", "Maria", 30, true, new DateTime( 2021, 1, 2 ) },
                          new object[] { persoane.Fields.Cod, persoane.Fields.Nume, persoane.Fields.Varsta, persoane.Fields.Activ, persoane.Fields.Nascut } );
            Assert.Equal( new object[] { "A1", "B2" }, persoane.view().Rows.Cast<DataRow>().Select( row => row["Cod"] ) );
            Assert.True( persoane.remove( nID ) );
            Assert.False( persoane.get( nID ) );
            Assert.Equal( "Persoane", persoane.table_name() );
        }

        [Fact]
        public void an_empty_date_is_stored_as_null_and_read_back_as_the_null_date()
        {
            Persoane persoane = new Persoane( TestDb.create() );
            int nID = add( persoane, "C", "Nedatat" );

            // Fields is set before get, so the check shows get overwrites it with the null date
            // read from DBNull.
            persoane.Fields.Nascut = DateTime.Now;
            Assert.True( persoane.get( nID ) );

            Assert.Equal( DateTime_Extensions.Null, persoane.Fields.Nascut );
            Assert.Equal( DBNull.Value, persoane.view().Rows[0]["Nascut"] );
        }

        [Fact]
        public void validation_refuses_empty_and_too_long_fields_unless_forced()
        {
            Persoane persoane = new Persoane( TestDb.create() );

            // Whitespace alone counts as empty for NotEmpty; validation_field names the failing
            // field.
            persoane.Fields.Cod = "  ";
            Assert.False( persoane.add( out int nID ) );
            Assert.True( persoane.is_validation_error() );
            Assert.Equal( "Introduceti Cod", persoane.error_text() );
            Assert.Equal( "Cod", persoane.validation_field() );

            persoane.Fields.Cod = "abcdefghijkl";
            Assert.False( persoane.add( out nID ) );
            Assert.Equal( "Introduceti maximum 10 caractere pentru Cod", persoane.error_text() );

            // With ForceValidation the too-long Cod is cut to 10 characters and uppercased instead
            // of refused, and no validation error remains afterwards.
            persoane.ForceValidation = true;
            Assert.True( persoane.add( out nID ) );
            Assert.True( persoane.get( nID ) );
            Assert.Equal( "ABCDEFGHIJ", persoane.Fields.Cod );
            Assert.False( persoane.is_validation_error() );
        }

        [Fact]
        public void the_unique_field_refuses_a_second_row_and_a_missing_row_fails_to_update()
        {
            Persoane persoane = new Persoane( TestDb.create() );
            int nAna = add( persoane, "X", "Ana" );
            int nIon = add( persoane, "Y", "Ion" );

            // X is Ana's Cod: adding it again or giving it to Ion's row is refused, while writing
            // it back to Ana's own row is allowed.
            persoane.Fields.Cod = "X";
            Assert.False( persoane.add( out int nID ) );
            Assert.Equal( "Eroare Valoare UNICA", persoane.error_text() );
            Assert.False( persoane.modify( nIon ) );
            Assert.Equal( "Eroare Valoare UNICA", persoane.error_text() );
            Assert.True( persoane.modify( nAna ) );
            persoane.Fields.Cod = "Z";
            // No row has ID 999, so the update fails with its own error, not a validation error.
            Assert.False( persoane.modify( 999 ) );
            Assert.Equal( "Eroare UPDATE", persoane.error_text() );
            Assert.False( persoane.is_validation_error() );
        }

        [Fact]
        public void Edit_describes_the_editable_fields()
        {
            FieldEdit[] edits = new Persoane( TestDb.create() ).Edit();

            // Only fields marked Editor appear, named from the editor kind plus the field; Nascut
            // and Activ are left out.
            Assert.Equal( new[] { "textCod", "textNume", "numberVarsta" }, edits.Select( edit => edit.strFieldName ) );
            Assert.Equal( 10, edits[0].nMaxLen );
            Assert.True( edits[0].bUppercase );
            Assert.False( edits[1].bUppercase );
            Assert.Null( edits[1].number );
            // Number(3) yields a number descriptor with 3 digits; fields without Number have none.
            Assert.Equal( 3, edits[2].number.nCifre );
        }

        [Fact]
        public void TableObjects_maps_the_rows_by_ID()
        {
            Persoane persoane = new Persoane( TestDb.create() );
            int nAna = add( persoane, "X", "Ana" );
            int nIon = add( persoane, "Y", "Ion" );

            // Builds one PERSOANA per row of the view, indexed by ID; an unknown ID gives null,
            // and a DBNull date comes back as the null date.
            TableObjects<PERSOANA> objects = new TableObjects<PERSOANA>( persoane.view() );

            Assert.Equal( "Ion", objects[nIon].Nume );
            Assert.Equal( DateTime_Extensions.Null, objects[nAna].Nascut );
            Assert.Null( objects[nIon + 10] );
            Assert.Equal( 2, objects.objects.Count );
        }

        [Fact]
        public void ITable_takes_parameters_from_a_table_or_its_XML_and_answers_in_XML()
        {
            Database database = TestDb.create();
            DbTable table = new DbTable( database, "Persoane", "Cod" );
            // The parameter table names the columns to write, Cod and Varsta, with their values in
            // its one row.
            DataTable parameters = new DataTable( "P" );
            parameters.Columns.Add( "Cod" );
            parameters.Columns.Add( "Varsta", typeof( int ) );
            parameters.Rows.Add( "T1", 21 );
            DataSet dataset = new DataSet();
            dataset.Tables.Add( parameters );
            System.IO.StringWriter writer = new System.IO.StringWriter();
            dataset.WriteXml( writer, XmlWriteMode.WriteSchema );

            table.parametersTable( parameters );
            Assert.Equal( 1, table.insert() );
            table.parameters_clear();
            // The same table serialised with its schema, with T1 replaced by X1, sets the
            // parameters a second way after parameters_clear.
            table.parametersXML( writer.ToString().Replace( "T1", "X1" ) );
            Assert.Equal( 2, table.insert() );
            // Inserting X1 again repeats the unique Cod and returns -1.
            Assert.Equal( -1, table.insert() );

            Assert.Equal( 2, table.select() );
            DataSet response = new DataSet();
            // tableResponseXML holds the selected rows with their schema, so ReadSchema restores
            // typed columns and Varsta compares as an int.
            response.ReadXml( new System.IO.StringReader( table.tableResponseXML ), XmlReadMode.ReadSchema );
            Assert.Equal( new object[] { "T1", "X1" }, response.Tables[0].Rows.Cast<DataRow>().Select( row => row["Cod"] ) );
            Assert.Equal( 21, response.Tables[0].Rows[1]["Varsta"] );
            // fieldResponse reads the field from the first response row.
            Assert.Equal( "T1", table.fieldResponse( "Cod" ) );
        }

        [Fact]
        public void ITable_counts_queries_runs_commands_and_reads_the_schema()
        {
            Database database = TestDb.create();
            Persoane persoane = new Persoane( database );
            add( persoane, "A", "Ana", 30 );
            add( persoane, "B", "Ion", 40 );
            DbTable table = new DbTable( database, "Persoane" );

            Assert.Equal( 2, table.count() );
            table.parameter( "Nume", "Ion" );
            // find matches rows by the parameters set, here only Ion's.
            Assert.Equal( 1, table.find() );
            table.parameters_clear();
            table.parameter( "Varsta", 35 );
            Assert.Equal( 1, table.query( "SELECT * FROM Persoane WHERE Varsta > ?" ) );
            Assert.Equal( "Ion", table.fieldResponse( "Nume" ) );
            table.parameters_clear();
            // Index 1 rather than a name; the single ? in the UPDATE takes 50, and command returns
            // the two rows changed.
            table.parameter( 1, 50 );
            Assert.Equal( 2, table.command( "UPDATE Persoane SET Varsta = ?" ) );
            Assert.Equal( 6, new DbTable( database, "Persoane" ).schema() );
            // schema() returns the column count, 6, and -1 for a missing table instead of
            // throwing.
            Assert.Equal( -1, new DbTable( database, "Lipsa" ).schema() );
        }
    }
}
