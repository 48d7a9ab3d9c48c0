// The WinForms controls in use on one window: a tool strip with the custom renderer, a list filled from a
// DataTable (ID, hidden and group columns), combo boxes filled from tables, date, time and number boxes,
// a property grid with a folder, a date, a bool, a list and a bounded number, a Cancel button and MSG on an error.
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using ns_Controls;
using ns_Property;
using ns_PropertyCustom;
using ns_Util;

namespace ControlsExample
{
    /// <summary>
    /// Nimic is -1 and the other members start at 0; the grid's plata property below holds text,
    /// not a value of this enum.
    /// </summary>
    public enum Plata { Nimic = -1, Numerar = 0, Card = 1, Transfer_bancar = 2 }

    /// <summary>
    /// The folder starts as the system temp path, marked as the default; ExportConverter builds
    /// instances whose folder is the text typed in the grid.
    /// </summary>
    public class Export : FolderDefaultEdit<Export>
    {
        public Export() { m_strFolderDefault = Path.GetTempPath(); folder_default = true; }
    }

    public class ExportConverter : ExpandableConverter2<Export>
    {
        /// <summary>
        /// Text typed in the grid becomes a new Export with folder_default cleared and folder set
        /// to the text as given.
        /// </summary>
        protected override Export convert( string str ) { Export export = new Export(); export.folder_default = false; export.folder = str; return export; }
    }

    public class Setari
    {
        [Category( "Export" ), TypeConverter( typeof( ExportConverter ) )]
        public Export export { get; set; } = new Export();
        [Category( "Export" )]
        public DateTimeEdit data { get; set; } = new DateTimeEdit { m_DateTime = new DateTime( 2024, 3, 15 ) };
        [Category( "Export" ), Editor( typeof( BoolEditor ), typeof( UITypeEditor ) ), TypeConverter( typeof( BoolConverter ) )]
        public bool arhiva { get; set; } = true;
        /// <summary>
        /// The default "Transfer bancar" has a space where the member name Transfer_bancar has an
        /// underscore.
        /// </summary>
        [Category( "Plata" ), TypeConverter( typeof( ListEnum<Plata> ) )]
        public string plata { get; set; } = "Transfer bancar";
        int m_nZile = 30;
        /// <summary>
        /// Each assignment goes through min_max with 1 and 90, the bounds the Description shows in
        /// the grid; the backing field starts at 30.
        /// </summary>
        [Category( "Plata" ), Description( "1 .. 90" )]
        public int zile { get { return m_nZile; } set { m_nZile = value.min_max( 1, 90 ); } }
    }

    public class FormControls : Form
    {
        /// <summary>
        /// Layout: the list and the property grid sit under the tool strip at y 50, and the five
        /// edit controls run down at x 110, 40 pixels apart from y 330.
        /// </summary>
        _ToolStrip toolStrip = new _ToolStrip();
        _ListTable listTable = new _ListTable { Bounds = new Rectangle( 10, 50, 560, 260 ) };
        _ComboBox comboBox = new _ComboBox { Bounds = new Rectangle( 110, 330, 200, 24 ) };
        _ComboList comboList = new _ComboList { Bounds = new Rectangle( 110, 370, 200, 24 ) };
        _DatePicker datePicker = new _DatePicker { Bounds = new Rectangle( 110, 410, 200, 24 ), ShowCheckBox = true };
        // Mono's DateTimePicker parses Text (which _TimePicker sets on creation) with CustomFormat, so it needs one from the start
        _TimePicker timePicker = new _TimePicker { Bounds = new Rectangle( 110, 450, 200, 24 ), ShowCheckBox = true, CustomFormat = "HH:mm" };
        _NumberTextBox numberTextBox = new _NumberTextBox { Bounds = new Rectangle( 110, 490, 200, 24 ) };
        _PropertyGrid propertyGrid = new _PropertyGrid { Bounds = new Rectangle( 590, 50, 380, 520 ) };
        _ButtonCancel buttonCancel = new _ButtonCancel { Bounds = new Rectangle( 870, 590, 100, 40 ) };

        public FormControls()
        {
            Text = "nsControls";
            ClientSize = new Size( 980, 640 );

            toolStrip.Items.Add( "Modifica", null, ( s, e ) => modifica() );
            toolStrip.Items.Add( "Eroare", null, ( s, e ) => eroare() );
            // Clicking Orase reloads the combo box with a freshly built table from orase().
            toolStrip.move_last( new ToolStripButton( "Orase", null, ( s, e ) => comboBox.refresh( orase() ) ) );
            toolStrip.custom_renderer();

            Controls.Add( toolStrip );
            Controls.AddRange( new Control[] { listTable, comboBox, comboList, datePicker, timePicker, numberTextBox, propertyGrid, buttonCancel } );
            // Each label sits 3 pixels lower than its control, e.g. n = 2 gives y 413 beside the
            // date picker at 410, so the names must follow the controls' top-to-bottom order.
            string[] labels = { "_ComboBox", "_ComboList", "_DatePicker", "_TimePicker", "_NumberTextBox" };
            for ( int n = 0; n < labels.Length; n++ )
                Controls.Add( new Label { Text = labels[n], Bounds = new Rectangle( 10, 333 + 40 * n, 100, 20 ) } );
            // Pressing Escape on the form clicks this button.
            CancelButton = buttonCancel;
            // before the list has a handle: under Mono a fill after it is shown leaves the header under the items
            listTable.fill( clienti(), 2 );
        }

        // Shown: under Mono the pickers are created after Load
        protected override void OnShown( EventArgs e )
        {
            base.OnShown( e );

            // fill comes before ID so the table is in place when 2, the ID that orase() gives
            // Cluj, is set.
            comboBox.fill( orase(), false );
            comboBox.ID = 2;
            comboList.fill( produse() );
            comboList.value = "Pere";
            datePicker.Value = new DateTime( 2024, 3, 15 );
            timePicker.Checked = true;   // Windows ticks the box when Value is set, Mono does not
            timePicker.time = 570;
            numberTextBox.precision( 3, 2 );
            numberTextBox.fValue = 123.45f;
            // The grid edits a fresh Setari, whose attributes pick the editors and converters
            // above.
            propertyGrid.SelectedObject = new Setari();
        }

        /// <summary>
        /// Six columns and four rows: column_hide is given Nota, whose text is the same in every
        /// row, and column_group is given Oras, where the two Cluj rows share a value.
        /// </summary>
        static DataTable clienti()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add( "ID", typeof( int ) );
            dataTable.Columns.Add( "Nume" );
            dataTable.Columns.Add( "Oras" );
            dataTable.Columns.Add( "Sold", typeof( double ) );
            dataTable.Columns.Add( "Inceput", typeof( DateTime ) );
            dataTable.Columns.Add( "Nota" );
            dataTable.Rows.Add( 1, "Popescu Ion", "Cluj", 1250.5, new DateTime( 2023, 5, 2 ), "ascuns" );
            dataTable.Rows.Add( 2, "Ionescu Maria", "Iasi", 0.0, new DateTime( 2022, 11, 20 ), "ascuns" );
            dataTable.Rows.Add( 3, "Georgescu Ana", "Cluj", 310.75, new DateTime( 2024, 1, 9 ), "ascuns" );
            // The last client has no start date and gets DateTime_Extensions.Null instead of a
            // real date.
            dataTable.Rows.Add( 4, "Dumitru Vasile", "Brasov", 99.0, DateTime_Extensions.Null, "ascuns" );
            dataTable.column_hide( "Nota" );
            dataTable.column_group( "Oras" );
            return dataTable;
        }

        static DataTable orase()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add( "ID", typeof( int ) );
            dataTable.Columns.Add( "Oras" );
            dataTable.Rows.Add( 1, "Brasov" );
            dataTable.Rows.Add( 2, "Cluj" );
            dataTable.Rows.Add( 3, "Iasi" );
            return dataTable;
        }

        static DataTable produse()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add( "Produs" );
            foreach ( string str in new[] { "Mere", "Pere", "Prune" } )
                dataTable.Rows.Add( str );
            return dataTable;
        }

        /// <summary>
        /// Rebuilds the client table instead of editing the shown one, puts the number box value
        /// into the first name, drops the second row and passes the result to update_item with 0.
        /// </summary>
        void modifica()
        {
            DataTable dataTable = clienti();
            // The float is joined with current-culture formatting, e.g. 123.45 gives "Popescu Ion
            // (123.45)" where the decimal separator is a point.
            dataTable.Rows[0]["Nume"] = "Popescu Ion (" + numberTextBox.fValue + ")";
            // Index 1 is Ionescu Maria; the edit to row 0 above stays.
            dataTable.Rows.RemoveAt( 1 );
            listTable.update_item( 0, dataTable );
        }

        void eroare()
        {
            try
            {
                // The path is not expected to exist, so ReadAllText throws FileNotFoundException
                // or DirectoryNotFoundException and the catch passes it to MSG.ERROR.
                File.ReadAllText( "/nu/exista.txt" );
            }
            catch ( Exception ex )
            {
                MSG.ERROR( ex );
            }
        }
    }

    static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment for its COM-based parts, such as the
        /// clipboard and common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Must run before the first control is created, which is why it comes before the form
            // is constructed.
            Application.EnableVisualStyles();
            Application.Run( new FormControls() );
        }
    }
}
