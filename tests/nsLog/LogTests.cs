/*
 * Tests ns_Log's daily HTML log files: the rows written for exceptions and messages, the text
 * Log.log returns, a NoLogException that is only returned, and log_IoT merging device rows,
 * including under parallel calls. day_file rebuilds the path where each file is expected.
 */
using System;
using System.IO;
using ns_Log;
using Xunit;

namespace Tests.nsLog
{
    public class LogTests
    {
        /// <summary>
        /// The path is Log.directory, then the date as yyyy_MM_dd, an optional suffix and .html.
        /// </summary>
        static string day_file( string strSuffix = "" )
        {
            return Log.directory + DateTime.Now.ToString( "yyyy_MM_dd" ) + strSuffix + ".html";
        }

        [Fact]
        public void log_writes_a_row_in_the_days_html_file()
        {
            string strMark = Guid.NewGuid().ToString( "N" );

            string strReturn = Log.log( new InvalidOperationException( "boom " + strMark ) );
            Log.log( "note " + strMark );

            // The returned text is "[EROARE]: ", the exception type, a newline and the message.
            Assert.Equal( "[EROARE]: System.InvalidOperationException\nboom " + strMark, strReturn );
            string strFile = FILE.read_text( day_file() );
            Assert.StartsWith( "<HTML><BODY>", strFile );
            Assert.EndsWith( "</TABLE>\r\n</BODY></HTML>", strFile );
            Assert.Contains( "<TD style=\"color:Red;\">boom " + strMark, strFile );
            Assert.Contains( "USER MESSAGE</TD>\r\n<TD style=\"color:Blue;\">note " + strMark, strFile );
            // New rows go inside the page, so the file holds a single closing </BODY></HTML>.
            Assert.Equal( 1, strFile.Split( new[] { "</BODY></HTML>" }, StringSplitOptions.None ).Length - 1 );
        }

        [Fact]
        public void a_NoLogException_only_returns_its_text()
        {
            string strMark = Guid.NewGuid().ToString( "N" );

            string strReturn = Log.log( new NoLogException( new Exception( "quiet " + strMark, new Exception( "inner" ) ) ) );

            // The text joins the wrapped exception's message and its inner one with a newline.
            Assert.Equal( "[EROARE]: quiet " + strMark + "\ninner", strReturn );
            Assert.True( !File.Exists( day_file() ) || !FILE.read_text( day_file() ).Contains( strMark ) );
        }

        [Fact]
        public void log_IoT_merges_the_device_rows_leaving_out_those_already_there()
        {
            string strApp = "iot" + Guid.NewGuid().ToString( "N" );
            string strRowA = "<TR>\r\n<TD>a</TD>\r\n</TR>\r\n";
            string strRowB = "<TR>\r\n<TD>b</TD>\r\n</TR>\r\n";

            Log.log_IoT( strApp, "dev1", strRowA + strRowB, "" );
            string strFirst = FILE.read_text( day_file( "_" + strApp ) );
            // The second call is given the existing rows without their device cell, so rows a and
            // b count as already present and are not added again.
            Log.log_IoT( strApp, "dev1", strRowA + strRowB, strFirst.Replace( "<TD>dev1</TD>\r\n", "" ) );

            string strFile = FILE.read_text( day_file( "_" + strApp ) );
            Assert.Contains( "[ " + strApp + " ]  log file", strFile );
            Assert.Equal( 1, strFile.Split( new[] { "<TR>\r\n<TD>dev1</TD>\r\n<TD>a</TD>" }, StringSplitOptions.None ).Length - 1 );
            Assert.Equal( 1, strFile.Split( new[] { "<TR>\r\n<TD>dev1</TD>\r\n<TD>b</TD>" }, StringSplitOptions.None ).Length - 1 );
            Assert.EndsWith( "</TABLE>\r\n</BODY></HTML>", strFile );

            // All 40 parallel calls must land in the file, with none lost.
            System.Threading.Tasks.Parallel.For( 0, 40, n => Log.log_IoT( strApp, "dev2", "<TR>\r\n<TD>" + n + "</TD>\r\n</TR>\r\n", "" ) );
            Assert.Equal( 40, FILE.read_text( day_file( "_" + strApp ) ).Split( new[] { "<TD>dev2</TD>" }, StringSplitOptions.None ).Length - 1 );
        }
    }
}
