/*
 * Tests the Access ODBC layer against .mdb files that DBView.create_mdb builds: the date range and
 * column reads, a filtered read that adds an index, the empty answers after error boxes, and a
 * write followed by a board-alarm read. The reads take the file path on each call. dbWrite and
 * dbReadBoardAlarms act on the file given to bInitialize, which the last test opens and then
 * closes with bDBClose in finally.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.Linq;
using System.Threading;
using nsAccessODBC;
using Xunit;

namespace Tests.nsDBView
{
    [Collection( "WinForms" )]
    public class AccessODBCTests
    {
        /// <summary>
        /// The first row's time; the later rows follow one minute apart.
        /// </summary>
        static readonly DateTime dtStart = new DateTime( 2020, 1, 1, 8, 0, 0 );

        /// <summary>
        /// Four rows where row k (1..4) has A = k, B = 10k and C = 100k.
        /// </summary>
        static string process_mdb()
        {
            return DBView.create_mdb(
                new object[] { "CREATE TABLE Process (dtDateTime DATETIME, A DOUBLE, B DOUBLE, C DOUBLE)" },
                new object[] { "INSERT INTO Process VALUES (?, 1, 10, 100)", dtStart },
                new object[] { "INSERT INTO Process VALUES (?, 2, 20, 200)", dtStart.AddMinutes( 1 ) },
                new object[] { "INSERT INTO Process VALUES (?, 3, 30, 300)", dtStart.AddMinutes( 2 ) },
                new object[] { "INSERT INTO Process VALUES (?, 4, 40, 400)", dtStart.AddMinutes( 3 ) } );
        }

        [Fact]
        public void the_range_the_columns_and_the_chosen_series_between_two_dates_with_an_index()
        {
            string strFile = process_mdb();

            Assert.Equal( dtStart, cAccessODBC.dtGetMinDateTimeInDB( strFile, "Process", "dtDateTime" ) );
            Assert.Equal( dtStart.AddMinutes( 3 ), cAccessODBC.dtGetMaxDateTimeInDB( strFile, "Process", "dtDateTime" ) );
            // The date column is listed too, in table order.
            Assert.Equal( new[] { "dtDateTime", "A", "B", "C" }, cAccessODBC.dbGetColumns( strFile, "Process", "dtDateTime" ) );

            // The names and flags go in pairs; an empty name or a false flag drops the entry, so
            // only A is read.
            DataSet ds = cAccessODBC.dbReadTable( strFile, "Process", "dtDateTime", dtStart, dtStart.AddMinutes( 2 ),
                new[] { "A", "", "C", "" }, new[] { true, true, false, true } );

            DataTable dt = ds.Tables[0];
            // Index comes first, then the date column, then the chosen series.
            Assert.Equal( new[] { "Index", "dtDateTime", "A" }, dt.Columns.Cast<DataColumn>().Select( c => c.ColumnName ) );
            Assert.Equal( typeof( DateTime ), dt.Columns["dtDateTime"].DataType );
            // Index is an int that counts the returned rows from 0.
            Assert.Equal( new object[] { 0, 1 }, dt.Rows.Cast<DataRow>().Select( r => r["Index"] ) );
            // A = 2 and 3 means the row at dtStart itself is left out and the row at the end time
            // is kept.
            Assert.Equal( new[] { 2.0, 3.0 }, dt.Rows.Cast<DataRow>().Select( r => Convert.ToDouble( r["A"] ) ) );
        }

        [Fact]
        public void an_unknown_table_or_file_gives_empty_answers_after_the_error_box()
        {
            string strFile = process_mdb();
            DataSet ds = null;
            string[] sColumns = null, sTables = null;
            DataTable dtSchema = null;
            DateTime dtMin = DateTime.MinValue;

            // Each failing call shows a box; closing_dialogs closes it, and the call then returns
            // an empty answer rather than throwing.
            var captions = DBView.closing_dialogs( () =>
            {
                ds = cAccessODBC.dbReadTable( strFile, "Nope", "dtDateTime", dtStart, dtStart.AddDays( 1 ), new[] { "A" }, new[] { true } );
                sColumns = cAccessODBC.dbGetColumns( strFile, "Nope", "dtDateTime" );
                sTables = cAccessODBC.dbGetTables( strFile );
                dtSchema = cAccessODBC.dbGetSchemaTables( strFile );
                dtMin = cAccessODBC.dtGetMinDateTimeInDB( strFile + ".missing", "Process", "dtDateTime" );
            } );

            Assert.Empty( ds.Tables );
            Assert.Empty( sColumns );
            Assert.Empty( sTables );                // Mono's OdbcConnection.GetSchema throws
            Assert.Equal( 0, dtSchema.Rows.Count );
            // For a missing file the minimum comes back as about the current time, not
            // DateTime.MinValue.
            Assert.True( DateTime.Now - dtMin < TimeSpan.FromMinutes( 1 ) );
            // Five failing calls but only four captions: one of them gives its empty answer
            // without a box.
            Assert.Equal( new[] { "Error", "Error", "Error", "Error" }, captions );
            Assert.False( cAccessODBC.bInitialize( strFile + ".missing" ) );
            Assert.True( cAccessODBC.bInitialize( strFile ) );
        }

        [Fact]
        public void dbWrite_stores_the_averages_and_alarms_that_dbReadBoardAlarms_finds()
        {
            string strFile = DBView.create_mdb( new object[] { "CREATE TABLE Board (Board_ID INTEGER, Save_Date DATETIME, S1 DOUBLE, S2 DOUBLE, S3 DOUBLE, " +
                "S4 DOUBLE, S5 DOUBLE, S6 DOUBLE, S7 DOUBLE, S8 DOUBLE, Alarms TEXT, Board_COM TEXT)" } );
            // The first index picks Low (0) or High (1), the second the board, the third one of
            // the eight sensors; [0,1,2] and [1,1,7] show up as the third Low and the eighth High
            // of board 1.
            bool[,,] bAlarms = new bool[2, 3, 8];
            bAlarms[0, 1, 2] = true;
            bAlarms[1, 1, 7] = true;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // the date goes as a date, not as the culture's text (day first here), so the reads find it
            Thread.CurrentThread.CurrentCulture = new CultureInfo( "ro-RO" );
            try
            {
                cAccessODBC.bInitialize( strFile );
                // Board 1, then a count of 4 that divides each sum: S1 is stored as 10 / 4 = 2.5.
                cAccessODBC.dbWrite( 1, 4, 10, 20, 30, 40, 50, 60, 70, 81, bAlarms, "True" );
                // dbWrite stamps the current time, so a window of a minute on either side of now
                // finds the row.
                DataSet ds = cAccessODBC.dbReadBoardAlarms( 1, DateTime.Now.AddMinutes( -1 ), DateTime.Now.AddMinutes( 1 ) );
                DataSet dsOther = cAccessODBC.dbReadBoardAlarms( 2, DateTime.Now.AddMinutes( -1 ), DateTime.Now.AddMinutes( 1 ) );

                Assert.Equal( "Low:False,False,True,False,False,False,False,False; High:False,False,False,False,False,False,False,True;",
                    ds.Tables[0].Rows.Cast<DataRow>().Single()["Alarms"] );
                // The read filters by board, so board 2 has no rows.
                Assert.Empty( dsOther.Tables[0].Rows );
                // A separate connection reads the stored values directly.
                using( OdbcCommand command = new OdbcCommand( "SELECT S1, S8 FROM Board", new OdbcConnection( "Driver={Microsoft Access Driver (*.mdb)};DBQ=" + strFile ) ) )
                {
                    command.Connection.Open();
                    using( OdbcDataReader reader = command.ExecuteReader() )
                    {
                        Assert.True( reader.Read() );
                        Assert.Equal( 2.5, Convert.ToDouble( reader[0] ) );
                        Assert.Equal( 20.3, Convert.ToDouble( reader[1] ) );   // 81 / 4 written with one decimal
                    }
                }
            }
            finally
            {
                // The culture and the connection are restored even when an assertion fails.
                Thread.CurrentThread.CurrentCulture = culture;
                cAccessODBC.bDBClose();
            }
        }
    }
}
