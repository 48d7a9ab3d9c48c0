/*
 * Tests the property-grid helpers: the converters for enum lists, bools and expandable types, the
 * min_max clamp, the folder-default type, and the folder, form, drop-down and date editors. Each
 * editor test calls EditValue in one of two ways. Either EditorService's delegates play the grid's
 * dialog or drop-down, or Host.click's timer presses a button on a real dialog while that dialog
 * runs modally.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ns_Property;
using ns_PropertyCustom;
using Xunit;

namespace Tests.nsControls
{
    /// <summary>
    /// Joining the WinForms collection keeps these tests from running alongside the DBView tests,
    /// so no other test's window is open when Host.click looks a dialog up by its title.
    /// </summary>
    [Collection( "WinForms" )]
    public class PropertyTests
    {
        /// <summary>
        /// The test below expects the -1 member to show as the blank first entry of the list, and
        /// the underscore in Transfer_bancar to come out as a space.
        /// </summary>
        public enum Plata { Nimic = -1, Numerar = 0, Card = 1, Transfer_bancar = 2 }

        public class Export : FolderDefaultEdit<Export>
        {
            /// <summary>
            /// While folder_default is true, the string cast returns this default folder, trailing
            /// backslash included.
            /// </summary>
            public Export() { m_strFolderDefault = "/date\\"; }
        }

        public class ExportConverter : ExpandableConverter2<Export>
        {
            /// <summary>
            /// For the empty string the converter test expects an ArgumentException naming the text
            /// and the type, not an Export.
            /// </summary>
            protected override Export convert( string str ) { Export export = new Export(); export.folder_default = false; export.folder = str; return export; }
        }

        public class Setari
        {
            [TypeConverter( typeof( ExportConverter ) )]
            public Export export { get; set; } = new Export();
            /// <summary>
            /// BoolConverter maps true and false to BoolConverter.TRUE and BoolConverter.FALSE and
            /// back, as the first test checks.
            /// </summary>
            [Editor( typeof( BoolEditor ), typeof( UITypeEditor ) ), TypeConverter( typeof( BoolConverter ) )]
            public bool arhiva { get; set; }
            [TypeConverter( typeof( ListEnum<Plata> ) )]
            public string plata { get; set; }
            public DateTimeEdit data { get; set; } = new DateTimeEdit();
        }

        /// <summary>
        /// Property_Load puts the value into the form's text before the dialog is shown, and
        /// Property_Update reads it back; the FormEditor test expects the read-back only on OK.
        /// </summary>
        class TextEditor : FormEditor<Form>
        {
            public override void Property_Load( Form form, string strValue ) { form.Text = strValue; }
            public override void Property_Update( Form form, out string strValue ) { strValue = form.Text; }
        }

        class BoxEditor : ControlEditor<TextBox>
        {
            /// <summary>
            /// Hooking event_handler to TextChanged is what closes the drop-down: the test changes
            /// the text inside DropDownControl and expects exactly one CloseDropDown call.
            /// </summary>
            public override void Property_Load( TextBox textBox, string strValue ) { textBox.Text = strValue; textBox.TextChanged += event_handler; }
            /// <summary>
            /// Upper-casing makes it visible that the result came through Property_Update: typing
            /// "nou" yields "NOU".
            /// </summary>
            public override void Property_Update( TextBox textBox, out string strValue ) { strValue = textBox.Text.ToUpper(); }
        }

        [Fact]
        public void Grid_converters_list_enums_blank_first_mark_bools_and_wrap_conversion_errors()
        {
            // The descriptors are read from an instance, so each property's own TypeConverter and
            // Editor attributes decide its converter.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( new Setari() );

            TypeConverter plata = properties["plata"].Converter;
            // Exclusive means only the listed values can be picked, not typed text.
            Assert.True( plata.GetStandardValuesExclusive() );
            Assert.Equal( new[] { "", "Numerar", "Card", "Transfer bancar" }, plata.GetStandardValues().Cast<string>() );

            TypeConverter arhiva = properties["arhiva"].Converter;
            Assert.Equal( BoolConverter.TRUE, arhiva.ConvertToString( true ) );
            Assert.Equal( false, arhiva.ConvertFromString( BoolConverter.FALSE ) );

            ArgumentException ex = Assert.Throws<ArgumentException>( () => properties["export"].Converter.ConvertFromString( "" ) );
            Assert.Equal( "Can not convert '' to type Export", ex.Message );
        }

        [Fact]
        public void min_max_clamps_low_bound_first_and_warns()
        {
            Assert.Equal( 0, ( -5 ).min_max( 0, 100, false ) );
            Assert.Equal( 50, 50.min_max( 0, 100, false ) );
            // 3 is below the low bound 5, so it becomes 5, and the high bound 1 is not applied
            // afterwards.
            Assert.Equal( 5, 3.min_max( 5, 1, false ) );
            // Clamping without the false argument shows a box titled WARNING; the timer presses
            // its OK button, and it stops only once it has found that box.
            using ( Timer timer = Host.click( "WARNING", "OK" ) )
            {
                Assert.Equal( 100, 150.min_max( 0, 100 ) );
                Assert.False( timer.Enabled );
            }
        }

        [Fact]
        public void FolderDefaultEdit_default_flag_switches_the_folder_read_only_and_shows_default()
        {
            PropertyDescriptor folder = TypeDescriptor.GetProperties( typeof( Export ) )["folder"];
            Export export = new Export();

            export.folder_default = true;
            // While the default flag is set, the assigned folder does not change what the cast
            // returns.
            export.folder = "/alt";
            Assert.Equal( "/date\\", (string)export );
            Assert.Equal( "<default>", export.ToString() );
            Assert.True( Property.get_read_only( folder ) );

            export.folder_default = false;
            export.folder = "/alt";
            // The folder gets a trailing backslash: "/alt" reads back as "/alt\\".
            Assert.Equal( "/alt\\", export.ToString() );
            Assert.False( Property.get_read_only( folder ) );
            // Property.get_read_only tracks the flag, while the descriptor's own IsReadOnly stays
            // false.
            Assert.False( folder.IsReadOnly );
        }

        [Fact]
        public void FolderEditor_opens_the_folder_dialog_on_the_folder_and_writes_it_back_on_OK_only()
        {
            // A newly created folder, so the dialog opens on a folder that exists.
            string strFolder = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "folder_" + Guid.NewGuid().ToString( "N" ) ) ).FullName;
            FolderEditor editor = (FolderEditor)TypeDescriptor.GetProperties( typeof( Export ) )["folder"].GetEditor( typeof( UITypeEditor ) );

            using ( Timer timer = Host.click( "Browse For Folder", "OK" ) )
            {
                Assert.Equal( strFolder, editor.EditValue( null, new EditorService(), strFolder ) );
                Assert.False( timer.Enabled );   // the dialog was open
            }
            // On Cancel the passed value comes back unchanged, even though that folder does not
            // exist.
            using ( Host.click( "Browse For Folder", "Cancel" ) )
                Assert.Equal( "/old", editor.EditValue( null, new EditorService(), "/old" ) );
        }

        [Fact]
        public void FormEditor_shows_the_loaded_form_through_the_service_and_updates_on_OK_only()
        {
            EditorService service = new EditorService();
            string strShown = null;
            // The delegate records the text the form was loaded with, then edits it the way a user
            // would.
            service.m_dialog = form => { strShown = form.Text; form.Text = "nou"; return DialogResult.OK; };
            Assert.Equal( "nou", new TextEditor().EditValue( null, service, "vechi" ) );
            Assert.Equal( "vechi", strShown );

            service.m_dialog = form => { form.Text = "nou"; return DialogResult.Cancel; };
            Assert.Equal( "vechi", new TextEditor().EditValue( null, service, "vechi" ) );
        }

        [Fact]
        public void ControlEditor_drops_down_the_loaded_control_closes_on_its_event_and_updates()
        {
            EditorService service = new EditorService();
            // The delegate runs in place of the grid's drop-down; its text change fires
            // TextChanged, and that closes it.
            service.m_dropDown = control => { Assert.Equal( "vechi", control.Text ); control.Text = "nou"; };
            Assert.Equal( "NOU", new BoxEditor().EditValue( null, service, "vechi" ) );
            Assert.Equal( 1, service.m_nClosed );
        }

        [Fact]
        public void DateTimeEdit_row_reads_its_date_and_its_picker_opens_on_it_and_gives_back_the_picked_date()
        {
            Setari setari = new Setari { data = new DateTimeEdit { m_DateTime = new DateTime( 2024, 3, 15 ) } };
            PropertyDescriptor data = TypeDescriptor.GetProperties( setari )["data"];
            // The converter writes the date as year/month/day with slashes, the same format the
            // picker is expected to use.
            Assert.Equal( "2024/03/15", data.Converter.ConvertToString( setari.data ) );

            UITypeEditor editor = (UITypeEditor)data.GetEditor( typeof( UITypeEditor ) );
            Assert.Equal( UITypeEditorEditStyle.DropDown, editor.GetEditStyle( null ) );
            // The one service serves as both the row context and the provider, with the descriptor
            // and instance a grid row would carry.
            EditorService service = new EditorService { PropertyDescriptor = data, Instance = setari };
            service.m_dropDown = control =>
            {
                DateTimePicker picker = (DateTimePicker)control;
                Assert.Equal( "yyyy/MM/dd", picker.CustomFormat );
                Assert.Equal( new DateTime( 2024, 3, 15 ), picker.Value.Date );
                picker.Value = new DateTime( 2024, 4, 2 );
            };
            DateTimeEdit picked = (DateTimeEdit)editor.EditValue( service, service, setari.data );
            Assert.Equal( new DateTime( 2024, 4, 2 ), picked.m_DateTime.Date );
            // The picker's change closed the drop-down exactly once.
            Assert.Equal( 1, service.m_nClosed );
        }
    }
}
