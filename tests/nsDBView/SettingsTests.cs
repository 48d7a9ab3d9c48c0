/*
 * Tests cSettings against a new ini file in each test: defaults written when the file is missing,
 * values read back after edits through cIniFile, saving and resetting, the fall-back to every
 * default when one value cannot be read, and display setups kept in numbered DISPLAY_CONFIG
 * sections. Each test first calls vInitialize with its own file, and the later saves and reads in
 * that test go to that file.
 */
using System;
using System.Drawing;
using System.IO;
using nsChart;
using nsIni;
using nsSettings;
using Xunit;

namespace Tests.nsDBView
{
    [Collection( "WinForms" )]
    public class SettingsTests
    {
        [Fact]
        public void the_ini_is_written_with_the_defaults_when_missing_then_read_saved_and_reset()
        {
            string strIni = Path.Combine( DBView.new_folder(), "nsDBView.ini" );

            // The file is missing here, so initializing writes it with the defaults.
            cSettings.vInitialize( strIni );
            string strText = File.ReadAllText( strIni );
            Assert.Contains( "[DB]", strText );
            Assert.Contains( "sDBName=0000_00_00_00_00_00_ExempluProcess", strText );
            Assert.Contains( "iIsAverageSize=False", strText );

            cIniFile ini = new cIniFile( strIni );
            ini.vWriteValue( "DB", "sDBTableName", "Altul" );
            ini.vWriteValue( "APP", "bAutoLoadOnSelect", "True" );
            ini.vWriteValue( "APP", "iSampleProcessing", "-5" );
            // Initializing again reads the values just written straight into the file.
            cSettings.vInitialize( strIni );
            Assert.Equal( "Altul", cSettings.xSettings.sDBTableName );
            Assert.True( cSettings.xSettings.bAutoLoadOnSelect );
            // A stored -5 for iSampleProcessing is read as 1.
            Assert.Equal( 1, cSettings.xSettings.iSampleProcessing );

            cSettings.xSettings.sDBDateTimeColumnName = "Data";
            cSettings.vSaveSettings();
            Assert.Equal( "Data", ini.vReadValue( "DB", "sDBDateTimeColumnName" ) );

            // Resetting also writes the defaults back to the file: "Process" and "False".
            cSettings.vResetToDefault();
            Assert.Equal( "Process", ini.vReadValue( "DB", "sDBTableName" ) );
            Assert.Equal( "False", ini.vReadValue( "APP", "bAutoLoadOnSelect" ) );
        }

        [Fact]
        public void one_unreadable_value_restores_every_default_and_leaves_the_file()
        {
            string strIni = Path.Combine( DBView.new_folder(), "nsDBView.ini" );
            // Only iSampleProcessing, "abc", fails to parse as a number; the other two values are
            // valid.
            File.WriteAllText( strIni, "[DB]\r\nsDBTableName=Altul\r\n[APP]\r\nbAutoLoadOnSelect=True\r\niSampleProcessing=abc\r\n" );

            cSettings.vInitialize( strIni );

            // Even the readable values fall back: the table name returns to "Process" and
            // iSampleProcessing to its default of 1000.
            Assert.Equal( "Process", cSettings.xSettings.sDBTableName );
            Assert.False( cSettings.xSettings.bAutoLoadOnSelect );
            Assert.Equal( 1000, cSettings.xSettings.iSampleProcessing );
            // The file keeps the bad value, because it is not rewritten.
            Assert.Contains( "iSampleProcessing=abc", File.ReadAllText( strIni ) );
        }

        [Fact]
        public void a_display_setup_is_saved_in_its_section_and_read_back_over_the_defaults()
        {
            string strIni = Path.Combine( DBView.new_folder(), "nsDBView.ini" );
            cSettings.vInitialize( strIni );
            cChart.strDisplaySetup xSetup = cSettings.xDefaultDisplaySetup();
            xSetup.iIndex = 2;
            xSetup.bAutoSize = false;
            xSetup.dYmin = -1.5;
            xSetup.dYmax = 12.346;
            xSetup.sSeriesName[0] = "Temperatura";
            xSetup.bDisplaySeries[1] = false;
            xSetup.cSeriesColor[0] = Color.Red;
            xSetup.cSeriesColor[1] = Color.Blue;

            // Setup 2 goes to the section DISPLAY_CONFIG2, which is the section edited directly
            // below.
            cSettings.vSaveUIConfig( xSetup );
            cChart.strDisplaySetup xRead = cSettings.xGetDisplaySetup( 2 );

            Assert.Equal( 2, xRead.iIndex );
            Assert.False( xRead.bAutoSize );
            Assert.Equal( -1.5, xRead.dYmin );
            // 12.346 comes back as 12.35, rounded to two decimals.
            Assert.Equal( 12.35, xRead.dYmax );
            // There are eight series, and the names left unset read as empty strings.
            Assert.Equal( new[] { "Temperatura", "", "", "", "", "", "", "" }, xRead.sSeriesName );
            Assert.Equal( new[] { true, false, true, true, true, true, true, true }, xRead.bDisplaySeries );
            Assert.Equal( Color.Red.ToArgb(), xRead.cSeriesColor[0].ToArgb() );
            // Colours are stored as ARGB integers: opaque red, 0xFFFF0000, is -65536.
            Assert.Contains( "cSeriesColor0=-65536", File.ReadAllText( strIni ) );

            // a bad colour is only that colour; another bad value stops the reading there
            cIniFile ini = new cIniFile( strIni );
            ini.vWriteValue( "DISPLAY_CONFIG2", "cSeriesColor0", "rosu" );
            ini.vWriteValue( "DISPLAY_CONFIG2", "bDisplaySeries1", "poate" );
            xRead = cSettings.xGetDisplaySetup( 2 );
            // The unreadable colour "rosu" turns black, while the name of the same series
            // survives.
            Assert.Equal( Color.Black, xRead.cSeriesColor[0] );
            Assert.Equal( "Temperatura", xRead.sSeriesName[0] );
            // Series 1 was saved blue but reads black, because the bad bDisplaySeries1 ended the
            // reading before its colour; dYmax had already been read.
            Assert.Equal( Color.Black, xRead.cSeriesColor[1] );
            Assert.Equal( 12.35, xRead.dYmax );

            cChart.strDisplaySetup xMissing = cSettings.xGetDisplaySetup( 5 );
            Assert.Equal( 5, xMissing.iIndex );   // saving it writes [DISPLAY_CONFIG5], not setup 0's section
            Assert.True( xMissing.bAutoSize );
            // With no section, the setup keeps the defaults: automatic sizing and a NaN dYmax.
            Assert.True( double.IsNaN( xMissing.dYmax ) );
        }
    }
}
