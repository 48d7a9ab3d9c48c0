/*
 * Checks the ns_Util extension methods on int minute counts, DateTime and string, using fixed
 * inputs and expected outputs. It also checks the FILE read and write helpers, the DataTable
 * column helpers and the DataTableX row builder.
 */
using System;
using System.Data;
using System.IO;
using ns_Util;
using Xunit;

namespace Tests.nsLog
{
    public class UtilTests
    {
        [Fact]
        public void int_times_format_and_wrap_past_midnight()
        {
            // An int counts minutes: 75 is 1 h 15 min, giving 01:15; the true flag blanks zero,
            // and -1 is not a valid time.
            Assert.Equal( "01:15", 75.to_time() );
            Assert.Equal( "00:00", 0.to_time() );
            Assert.Equal( "", 0.to_time( true ) );
            Assert.Equal( "", ( -1 ).to_time() );
            Assert.False( ( -1 ).is_time_valid() );
            Assert.Equal( 10, 30.time_diff( 20 ) );
            // Receiver minus argument, plus 1440 when negative: 20 − 30 = −10 becomes 1430.
            Assert.Equal( 1430, 20.time_diff( 30 ) );
            Assert.Equal( "", 0.blank_if_zero() );
        }

        [Fact]
        public void datetime_and_string_extensions()
        {
            Assert.True( DateTime_Extensions.Null.is_null() );
            Assert.False( new DateTime( 2020, 5, 1 ).is_null() );
            Assert.True( new DateTime( 2024, 6, 1 ).is_weekend() );
            // The receiver is the current time, so the expected 615 can only come from the
            // argument's time of day, 10 × 60 + 15.
            Assert.Equal( 615, DateTime.Now.total_minutes( new DateTime( 2020, 1, 1, 10, 15, 0 ) ) );
            Assert.Equal( "Ma", DateTime_Extensions.short_day( 2 ) );
            // A day number out of range gives an empty string.
            Assert.Equal( "", DateTime_Extensions.short_day( 8 ) );
            Assert.Equal( "a", "".append( "a" ) );
            // On an empty string append returns the added text alone; otherwise the separator goes
            // between the two parts.
            Assert.Equal( "a;b", "a".append( "b", ";" ) );
            Assert.True( ( (string)null ).is_null_or_empty() );
        }

        [Fact]
        public void FILE_writes_and_reads_text_and_bytes()
        {
            string strFile = Path.GetTempFileName();

            FILE.write_text( strFile, "text ă" );
            Assert.Equal( "text ă", FILE.read_text( strFile ) );
            FILE.write( strFile, new byte[] { 1, 2, 3 } );
            Assert.Equal( new byte[] { 1, 2, 3 }, FILE.read( strFile ) );
        }

        [Fact]
        public void DataTable_extensions_insert_hide_and_group_columns()
        {
            DataTable table = new DataTable();
            table.Columns.Add( "A" );
            table.Columns.Add( "B" );

            // On A, B this puts an int X at index 1; the second call names an existing column, and
            // the asserts show three columns remain, X first and still typed int.
            table.insert_column( 1, "X", typeof( int ) );
            table.insert_column( 0, "X" );
            // The flags are later read by index: in the asserted order A ends at index 2 and B at
            // index 1.
            table.column_hide( "A" );
            table.column_group( "B" );

            Assert.Equal( new[] { "X", "B", "A" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName } );
            Assert.Equal( typeof( int ), table.Columns["X"].DataType );
            Assert.True( table.is_column_hide( 2 ) );
            Assert.False( table.is_column_hide( 0 ) );
            Assert.True( table.is_column_group( 1 ) );
            Assert.False( table.is_column_group( 2 ) );
        }

        [Fact]
        public void DataTableX_adds_columns_and_rows_as_values_are_set()
        {
            DataTableX table = new DataTableX( "T" );

            // new_row starts a row; set_row fills the current row, adding the column on first use,
            // and set_row_<int> makes that column an int.
            table.new_row();
            table.set_row( "Name", "first" );
            table.set_row_<int>( "Qty", 1 );
            table.new_row();
            table.set_row( "Name", "last" );
            // new_row(0) inserts at the top, so the order becomes inserted, first, last, and
            // first's Qty is found at row 1.
            table.new_row( 0 );
            table.set_row( "Name", "inserted" );

            Assert.Equal( 3, table.Rows.Count );
            Assert.Equal( typeof( int ), table.Columns["Qty"].DataType );
            Assert.Equal( new object[] { "inserted", "first", "last" }, new[] { table.Rows[0]["Name"], table.Rows[1]["Name"], table.Rows[2]["Name"] } );
            Assert.Equal( 1, table.Rows[1]["Qty"] );
        }
    }
}
