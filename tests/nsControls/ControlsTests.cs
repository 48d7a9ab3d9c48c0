/*
 * Tests the ns_Controls WinForms wrappers: a list that shows a DataTable, combo boxes, date and
 * time pickers, number boxes, a tool strip, a cancel button and the CONFIRM message box. Each test
 * shows its controls through Host.show inside a using block, so that handles exist while the
 * asserts run and the form is disposed afterwards. Small subclasses expose the protected handlers,
 * letting a test raise the column clicks and drop-downs a user would make. The sample tables use
 * the ns_Util extensions to hide a column, mark a grouping column and store a null date.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ns_Controls;
using ns_Util;
using Xunit;

namespace Tests.nsControls
{
    /// <summary>
    /// xUnit never runs tests in the same collection in parallel, so these forms do not run
    /// alongside other tests in the "WinForms" collection.
    /// </summary>
    [Collection( "WinForms" )]
    public class ControlsTests
    {
        // raises the clicks and the drop-down that a user makes
        class List : _ListTable { public void click( int nColumn ) { OnColumnClick( new ColumnClickEventArgs( nColumn ) ); } }
        class Combo : _ComboBox { public void drop() { OnDropDown( EventArgs.Empty ); } }

        /// <summary>
        /// Three clients in two cities; row ID 2 has Activ false and a null start date, to check
        /// how empty values are shown.
        /// </summary>
        static DataTable clienti()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add( "ID", typeof( int ) );
            dataTable.Columns.Add( "Nume" );
            dataTable.Columns.Add( "Nota" );
            dataTable.Columns.Add( "Oras" );
            dataTable.Columns.Add( "Activ", typeof( bool ) );
            dataTable.Columns.Add( "Inceput", typeof( DateTime ) );
            dataTable.Rows.Add( 1, "Ana", "n1", "Cluj", true, new DateTime( 2023, 5, 2 ) );
            dataTable.Rows.Add( 2, "Ion", "n2", "Iasi", false, DateTime_Extensions.Null );
            dataTable.Rows.Add( 3, "Dan", "n3", "Cluj", true, new DateTime( 2024, 1, 9 ) );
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

        [Fact]
        public void ListTable_fills_without_ID_and_hidden_columns_selects_by_ID_updates_and_groups_by_a_click()
        {
            List list = new List();
            using ( Host.show( list ) )
            {
                // The second argument is the ID of the row to select after filling.
                list.fill( clienti(), 2 );

                // The ID column and the hidden Nota are not shown.
                Assert.Equal( new[] { "Nume", "Oras", "Activ", "Inceput" }, list.Columns.Cast<ColumnHeader>().Select( c => c.Text ) );
                // A true bool is shown as "x" and a date as yyyy/MM/dd.
                Assert.Equal( new[] { "Ana", "Cluj", "x", "2023/05/02" }, Enumerable.Range( 0, 4 ).Select( n => list.Items[0].SubItems[n].Text ) );
                // A false bool and a null date are both shown as empty text.
                Assert.Equal( new[] { "", "" }, new[] { list.Items[1].SubItems[2].Text, list.Items[1].SubItems[3].Text } );
                // Item data is the row ID: the selected row is ID 2, and the item at index 2 is ID
                // 3.
                Assert.Equal( 2, list.get_selected_item_data() );
                Assert.Equal( 3, list.get_item_data( 2 ) );
                // the header's widths come from the header control that the handle's SendMessage made
                Assert.InRange( (int)list.Columns["Activ"].Tag, 1, 1000 );
                Assert.InRange( list.Columns["Activ"].Width, (int)list.Columns["Activ"].Tag, 1000 );

                // After the two removals only the row with ID 3, renamed, is left to update item 2
                // from.
                DataTable dataTable = clienti();
                dataTable.Rows[2]["Nume"] = "Dan Pop";
                dataTable.Rows.RemoveAt( 0 );
                dataTable.Rows.RemoveAt( 0 );
                list.update_item( 2, dataTable );
                Assert.Equal( "Dan Pop", list.Items[2].Text );

                // Clicking Nume does not group; clicking Oras, the grouping column, makes one
                // group per city, and a second click removes the groups.
                list.click( 0 );
                Assert.Empty( list.Groups );
                list.click( 1 );
                Assert.Equal( new[] { "Cluj", "Iasi" }, list.Groups.Cast<ListViewGroup>().Select( g => g.Header ) );
                Assert.Equal( "Cluj", list.Items[2].Group.Header );
                list.click( 1 );
                Assert.Empty( list.Groups );
            }
        }

        [Fact]
        public void ListTable_puts_the_values_under_their_columns_past_a_hidden_column()
        {
            List list = new List();
            using ( Host.show( list ) )
            {
                DataTable dataTable = clienti();
                // Tara is the table's seventh column, but with ID and Nota left out it is shown as
                // column 4.
                dataTable.Columns.Add( "Tara", typeof( string ), "'RO'" );   // after the hidden Nota
                list.fill( dataTable );
                Assert.Equal( "Tara", list.Columns[4].Text );
                Assert.Equal( "RO", list.Items[0].SubItems[4].Text );
            }
        }

        [Fact]
        public void ComboBox_placeholder_goes_on_drop_down_unless_kept_refresh_keeps_the_selection_and_ComboList_takes_any_text()
        {
            // The plain combo gets false and comboKept gets true, a choice that decides whether
            // the placeholder survives the drop-down.
            Combo combo = new Combo(), comboKept = new Combo();
            _ComboList comboList = new _ComboList();
            using ( Host.show( combo, comboKept, comboList ) )
            {
                combo.fill( orase(), false );
                comboKept.fill( orase(), true );
                Assert.Equal( 0, combo.ID );
                // Three cities plus the placeholder make four items, and ID 0 is the placeholder.
                Assert.Equal( 4, combo.Items.Count );

                combo.ID = 3;
                // The refill keeps the selection by ID, so ID 3 still shows Iasi.
                combo.refresh( orase() );
                Assert.Equal( 3, combo.ID );
                Assert.Equal( "Iasi", combo.Text );

                combo.drop();
                comboKept.drop();
                // Dropping down removes the placeholder only from the combo that was filled with
                // false.
                Assert.Equal( 3, combo.Items.Count );
                Assert.Equal( 4, comboKept.Items.Count );

                DataTable produse = new DataTable();
                produse.Columns.Add( "Produs" );
                produse.Rows.Add( "Mere" );
                produse.Rows.Add( "Pere" );
                comboList.fill( produse );
                // Setting value selects the matching row, and text that is not in the list is
                // still returned as the value.
                comboList.value = "Pere";
                Assert.Equal( 1, comboList.SelectedIndex );
                comboList.Text = "Prune";
                Assert.Equal( "Prune", comboList.value );
            }
        }

        [Fact]
        public void ComboBox_refresh_keeps_the_display_column_given_to_fill()
        {
            Combo combo = new Combo();
            using ( Host.show( combo ) )
            {
                // Cod is computed as "C" + ID, giving "C3" for ID 3.
                Func<DataTable> coduri = () => { DataTable dataTable = orase(); dataTable.Columns.Add( "Cod", typeof( string ), "'C' + ID" ); return dataTable; };
                // The third argument names the display column, which refresh must keep instead of
                // falling back to another column.
                combo.fill( coduri(), false, "Cod" );
                combo.ID = 3;
                Assert.Equal( "C3", combo.Text );
                combo.refresh( coduri() );
                Assert.Equal( "C3", combo.Text );
            }
        }

        [Fact]
        public void Pickers_and_number_box_round_trip_their_values()
        {
            _DatePicker datePicker = new _DatePicker { ShowCheckBox = true };
            // Mono's DateTimePicker parses the Text that _TimePicker sets on creation with CustomFormat
            _TimePicker timePicker = new _TimePicker { ShowCheckBox = true, CustomFormat = "HH:mm" };
            _NumberTextBox numberTextBox = new _NumberTextBox(), decimals = new _NumberTextBox();
            using ( Host.show( datePicker, timePicker, numberTextBox, decimals ) )
            {
                datePicker.Value = new DateTime( 2024, 3, 15, 10, 30, 0 );
                // The time of day is dropped and only the date is kept.
                Assert.Equal( new DateTime( 2024, 3, 15 ), datePicker.Value );
                // A null date unchecks the picker and reads back as null.
                datePicker.Value = DateTime_Extensions.Null;
                Assert.False( datePicker.Checked );
                Assert.Equal( DateTime_Extensions.Null, datePicker.Value );

                timePicker.Checked = true;   // Windows ticks the box when Value is set, Mono does not
                timePicker.time = 570;
                Assert.Equal( 570, timePicker.time );
                Assert.Equal( "HH:mm", timePicker.CustomFormat );
                // Setting -1 blanks the display by changing CustomFormat to a single space, and
                // reads back as -1.
                timePicker.time = -1;
                Assert.Equal( -1, timePicker.time );
                Assert.Equal( " ", timePicker.CustomFormat );

                numberTextBox.nValue = 4711;
                Assert.Equal( 4711, numberTextBox.nValue );
                // An empty box reads as 0.
                numberTextBox.Text = "";
                Assert.Equal( 0, numberTextBox.nValue );
                decimals.precision( 3, 2 );
                decimals.fValue = 123.45f;
                Assert.Equal( 123.45f, decimals.fValue );
            }
        }

        [Fact]
        public void Pickers_keep_the_values_set_before_they_are_created()
        {
            _DatePicker datePicker = new _DatePicker { ShowCheckBox = true };
            _TimePicker timePicker = new _TimePicker { ShowCheckBox = true, CustomFormat = "HH:mm" };
            // These values are set before the controls have handles and must still be there once
            // shown.
            datePicker.Value = new DateTime( 2024, 3, 15 );
            timePicker.time = 570;
            using ( Host.show( datePicker, timePicker ) )
            {
                Assert.Equal( new DateTime( 2024, 3, 15 ), datePicker.Value );
                Assert.Equal( 570, timePicker.time );
            }
        }

        [Fact]
        public void ToolStrip_renderer_bevels_the_buttons_and_move_last_inserts_before_the_last()
        {
            _ToolStrip toolStrip = new _ToolStrip();
            toolStrip.Items.Add( "Unu" );
            toolStrip.Items.Add( "Doi" );
            // move_last inserts before the current last item, so Trei lands between Unu and Doi.
            toolStrip.move_last( new ToolStripButton( "Trei" ) );
            toolStrip.custom_renderer();
            using ( Host.show( toolStrip ) )
            {
                Assert.Equal( new[] { "Unu", "Trei", "Doi" }, toolStrip.Items.Cast<ToolStripItem>().Select( i => i.Text ) );

                // The first button's top-left pixel is the lightest system color and its
                // bottom-right the darkest, which is the raised bevel drawn by custom_renderer.
                Bitmap bitmap = new Bitmap( toolStrip.Width, toolStrip.Height );
                toolStrip.DrawToBitmap( bitmap, new Rectangle( Point.Empty, toolStrip.Size ) );
                Rectangle bounds = toolStrip.Items[0].Bounds;
                Assert.Equal( SystemColors.ControlLightLight.ToArgb(), bitmap.GetPixel( bounds.Left, bounds.Top ).ToArgb() );
                Assert.Equal( SystemColors.ControlDarkDark.ToArgb(), bitmap.GetPixel( bounds.Right - 1, bounds.Bottom - 1 ).ToArgb() );
            }
        }

        [Fact]
        public void ButtonCancel_cancels_its_form_and_CONFIRM_is_true_only_for_Yes()
        {
            _ButtonCancel buttonCancel = new _ButtonCancel();
            using ( Form form = Host.show( buttonCancel ) )
            {
                // Clicking sets the host form's DialogResult to Cancel.
                buttonCancel.PerformClick();
                Assert.Equal( DialogResult.Cancel, form.DialogResult );
            }

            // Host.click answers the CONFIRM box: Yes gives true, and the test expects false when
            // no button is named.
            using ( Host.click( "CONFIRM", "Yes" ) )
                Assert.True( MSG.CONFIRM( "?" ) );
            using ( Host.click( "CONFIRM", null ) )
                Assert.False( MSG.CONFIRM( "?" ) );
        }
    }
}
