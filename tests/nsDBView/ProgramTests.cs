/*
 * Tests the viewer program's helpers through what they visibly do: a DataSet exported as an HTML
 * file, with the dialog captions shown while exporting, the busy form's bar moving while messages
 * are pumped, wet-bulb temperatures inside and outside the searched range, text logs beside the
 * program, and the numeric-type check. The DBView helpers supply new folders, the program folder
 * and the captions.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using nsDBView.nsProgressBar;
using nsExportHTML;
using nsFileSystem;
using nsUtil;
using nsWetBulb;
using Xunit;

namespace Tests.nsDBView
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these never overlap other
    /// WinForms tests.
    /// </summary>
    [Collection( "WinForms" )]
    public class ProgramTests
    {
        [Fact]
        public void export_writes_the_loaded_table_as_an_html_file_and_reports_a_failure()
        {
            string strFolder = Path.Combine( DBView.new_folder(), "Export" ) + Path.DirectorySeparatorChar;
            DataSet ds = new DataSet();
            DataTable dt = ds.Tables.Add();
            dt.Columns.Add( "Index", typeof( int ) );
            dt.Columns.Add( "A", typeof( double ) );
            dt.Rows.Add( 0, 1.5 );
            ProgressBar progressBar = new ProgressBar();

            // The export runs inside closing_dialogs, and the captions it returns are checked
            // below: "Done." on success.
            var captions = DBView.closing_dialogs( () => cExportHTML.vExportToHTML( ds, strFolder, progressBar ) );

            string strFile = Directory.GetFiles( strFolder, "DataExport - *.html" ).Single();
            // The first row holds the column names and the next holds the values, so the double
            // 1.5 appears as "1.5".
            Assert.Contains( "<tr ><td >Index</td><td >A</td></tr><tr ><td >0</td><td >1.5</td></tr></table>", File.ReadAllText( strFile ) );
            Assert.Equal( progressBar.Maximum, progressBar.Value );
            Assert.Equal( new[] { "Done." }, captions );

            // A DataSet with no table gives the "Error" caption and writes no second file, so the
            // folder still holds exactly one.
            captions = DBView.closing_dialogs( () => cExportHTML.vExportToHTML( new DataSet(), strFolder, progressBar ) );
            Assert.Equal( new[] { "Error" }, captions );
            Assert.Single( Directory.GetFiles( strFolder ) );
        }

        [Fact]
        public void the_busy_dialog_moves_its_bar()
        {
            FormProgressBar form = new FormProgressBar();
            ProgressBar bar = form.Controls.OfType<ProgressBar>().Single();
            int nMoved = 0;
            // Polls at most 200 times with 25 ms sleeps, about 5 seconds. Messages are pumped each
            // time so the form can move its bar, and the loop stops at the first nonzero value.
            for( int i = 0; i < 200 && nMoved == 0; i++ )
            {
                Application.DoEvents();
                Thread.Sleep( 25 );
                nMoved = bar.Value;
            }
            form.Close();
            Assert.NotEqual( 0, nMoved );
        }

        [Fact]
        public void wet_bulb_temperature_in_and_out_of_the_searched_range()
        {
            Assert.InRange( cWetBulb.dGetWetBulbTemperature( 20, 100 ), 19.9, 20.05 );
            Assert.InRange( cWetBulb.dGetWetBulbTemperature( 30, 50 ), 21.5, 22.5 );
            // An air temperature of -5 or a humidity of 101 lies outside the searched range and
            // gives 0.
            Assert.Equal( 0, cWetBulb.dGetWetBulbTemperature( -5, 50 ) );
            Assert.Equal( 0, cWetBulb.dGetWetBulbTemperature( 20, 101 ) );
        }

        [Fact]
        public void a_log_message_goes_to_a_txt_file_under_log_beside_the_program()
        {
            Assert.NotNull( DBView.program_folder );
            // A fresh GUID in "N" form marks this message, so the search below can pick out its
            // file among the others.
            string strMark = Guid.NewGuid().ToString( "N" );

            LogTxt.vLogMessage( "< INFO >", strMark );

                        string strLog = Path.Combine( DBView.program_folder, "log" );
            string strFile = Directory.GetFiles( strLog, "*.txt" ).Single( f => File.ReadAllText( f ).Contains( strMark ) );
            Assert.StartsWith( "---- START LOG ----", File.ReadAllText( strFile ) );
            // A line is the level, a space, the message, a space and CRLF.
            Assert.Contains( "< INFO > " + strMark + " \r\n", File.ReadAllText( strFile ) );
        }

        [Fact]
        public void a_new_log_file_in_the_same_minute_keeps_the_messages_before_it()
        {
            // Waits until second 45 or earlier, so the roughly 2000 messages below fall within one
            // minute, which is the case under test.
            while( DateTime.Now.Second > 45 )
                Thread.Sleep( 1000 );
            string strMark = Guid.NewGuid().ToString( "N" );
            for( int i = 0; i < 1000; i++ )     // 1000 messages a file: a new one starts
                LogTxt.vLogMessage( "< INFO >", "one of many" );
            LogTxt.vLogMessage( "< INFO >", strMark );
            for( int i = 0; i < 1000; i++ )     // and another, of the same minute
                LogTxt.vLogMessage( "< INFO >", "one of many" );

            string[] strFiles = Directory.GetFiles( Path.Combine( DBView.program_folder, "log" ), "*.txt" );
            // The marked message sits in the first rolled-over file and must still be found after
            // a later file of the same minute has started.
            Assert.Contains( strFiles, f => File.ReadAllText( f ).Contains( strMark ) );
        }

        [Fact]
        public void numeric_types()
        {
            Assert.True( Util.IsNumericType( 1 ) );
            Assert.True( Util.IsNumericType( 1.5f ) );
            Assert.True( Util.IsNumericType( 2m ) );
            Assert.False( Util.IsNumericType( "1" ) );
            Assert.False( Util.IsNumericType( DateTime.Now ) );
        }
    }
}
