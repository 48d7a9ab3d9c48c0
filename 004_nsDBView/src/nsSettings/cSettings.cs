/*
 * Holds the application's settings in a static struct and mirrors them to an INI file through
 * cIniFile. vInitialize must run first: it fills in defaults and creates the ini handle that every
 * other read or write uses. It then either writes the defaults to a new file or reads an existing
 * file over them. Chart display setups are stored separately, one INI section per setup index, and
 * each is read back on top of a default setup. Read failures fall back to defaults, and errors
 * during initialization and settings reads are logged rather than thrown.
 */
using System;

namespace nsSettings
{
    using nsChart;
    using System.IO;
    using System.Reflection;
    using Excel = Microsoft.Office.Interop.Excel;
    using nsFileSystem;
    using nsIni;

    /// <summary>
    /// Settings class
    /// </summary>
    public class cSettings
    {
        // Basic INI file structure
        /// <summary>
        /// Application settings structure
        /// </summary>
        public struct strSettings
        {
            public string sDBFolderName;
            public string sDBName;
            public string sDBTableName;
            public string sDBDateTimeColumnName;

            /// <summary>
            /// dONValue and dOFFValue are set only by the defaults; this class neither saves nor
            /// reads them.
            /// </summary>
            public double dONValue;
            public double dOFFValue;
            public bool bAutoLoadOnSelect;
            public bool bAutoLoadLatestOnStart;
            public int iSampleProcessing;
            public bool bIsAverageSize;
        }
        /// <summary> 
        /// Global application settings
        /// </summary>
        public static strSettings xSettings;
        /// <summary>
        /// Global class instance to access ini file
        /// </summary>
        private static cIniFile iniFile;

        /// <summary>
        /// Puts the database folder in "Process" beside the running executable and creates it, so
        /// there is a folder to use even before the INI file exists.
        /// </summary>
        private static void vLoadDefaultValues()
        {
            xSettings.sDBFolderName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Process";
            vCreateFolder(xSettings.sDBFolderName);

            xSettings.sDBTableName = "Process";
            xSettings.sDBDateTimeColumnName = "dtDateTime";
            xSettings.sDBName = "0000_00_00_00_00_00_ExempluProcess";


            xSettings.dONValue = 10;
            xSettings.dOFFValue = 0;
            xSettings.bAutoLoadOnSelect = false;
            xSettings.bAutoLoadLatestOnStart = false;
            xSettings.iSampleProcessing = 1000;
            xSettings.bIsAverageSize = false;
        }

        public static void vInitialize(string sIniFilePath)
        {
            // Defaults are loaded before the INI handle is created, so a missing file gets written
            // with them and any key that fails to parse can fall back to them.
            vLoadDefaultValues();
            iniFile = new cIniFile(sIniFilePath);

            try
            {
                // Check existence of the INI file
                if (iniFile.vFileCheck(sIniFilePath) == cIniFile.INI_FILE.IS_MISSING)
                {
                    // A missing file is written from the defaults and then read back, so both
                    // branches leave xSettings matching what the file holds.
                    vSaveSettings();
                    vReadSettings();
                }
                else
                {
                    // Read all settings
                    vReadSettings();
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, and the application continues with whatever xSettings
                // held when the exception occurred.
                LogTxt.vLogMessage(" < ERROR > ", "Error while writing or reading INI file: " + sIniFilePath + "\r\n" + ex.ToString() + "\r\n");
            }

        }
        /// <summary>
        /// Overwrites the file's DB and APP entries with the defaults; iniFile must already have
        /// been created by vInitialize.
        /// </summary>
        public static void vResetToDefault()
        {
            vLoadDefaultValues();
            vSaveSettings();
        }
        public static void vReadSettings()
        {

            // Read all settings
            try
            {
                string sFolderName = iniFile.vReadValue("DB", "sDBFolderName");
                // A folder entry of zero or one character is ignored and the default folder is
                // kept.
                if (sFolderName.Length > 1)
                {
                    xSettings.sDBFolderName = sFolderName;
                }
                xSettings.sDBName = iniFile.vReadValue("DB", "sDBName");
                xSettings.sDBTableName = iniFile.vReadValue("DB", "sDBTableName");
                xSettings.sDBDateTimeColumnName = iniFile.vReadValue("DB", "sDBDateTimeColumnName");

                xSettings.bAutoLoadOnSelect = Convert.ToBoolean(iniFile.vReadValue("APP", "bAutoLoadOnSelect"));
                xSettings.bAutoLoadLatestOnStart = Convert.ToBoolean(iniFile.vReadValue("APP", "bAutoLoadLatestOnStart"));
                // A value below 1 is raised to 1, so "0" and "-5" both become 1.
                xSettings.iSampleProcessing = Convert.ToInt32(iniFile.vReadValue("APP", "iSampleProcessing"));
                if (xSettings.iSampleProcessing < 1)
                {
                    xSettings.iSampleProcessing = 1;
                }
                // bIsAverageSize is stored under the key "iIsAverageSize". vSaveSettings uses the
                // same key, so any rename must change both.
                xSettings.bIsAverageSize = Convert.ToBoolean(iniFile.vReadValue("APP", "iIsAverageSize"));


            }
            catch (Exception ex)
            {
                LogTxt.vLogMessage(" < ERROR > ", "Error while reading file or parameter. Restoring default values" + ex.Message);
                // One unparsable value resets every setting to its default, including values this
                // call already read successfully; the file itself is left unchanged.
                vLoadDefaultValues();
            }
        }
        /// <summary>
        /// There is no exception handling here, so errors from cIniFile reach the caller; iniFile
        /// must already be set by vInitialize.
        /// </summary>
        public static void vSaveSettings()
        {
            iniFile.vWriteValue("DB", "sDBFolderName", xSettings.sDBFolderName);
            iniFile.vWriteValue("DB", "sDBName", xSettings.sDBName);
            iniFile.vWriteValue("DB", "sDBTableName", xSettings.sDBTableName);
            iniFile.vWriteValue("DB", "sDBDateTimeColumnName", xSettings.sDBDateTimeColumnName);

            iniFile.vWriteValue("APP", "bAutoLoadOnSelect", xSettings.bAutoLoadOnSelect.ToString());
            iniFile.vWriteValue("APP", "bAutoLoadLatestOnStart", xSettings.bAutoLoadLatestOnStart.ToString());
            iniFile.vWriteValue("APP", "iSampleProcessing", xSettings.iSampleProcessing.ToString());
            iniFile.vWriteValue("APP", "iIsAverageSize", xSettings.bIsAverageSize.ToString());
        }
        private static void vCreateFolder(string sPath)
        {
            try
            {

                // Creation failures are logged and swallowed, so startup continues even when the
                // folder cannot be made.
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                    LogTxt.vLogMessage("< INFO >", "The directory <" + sPath + "> was created successfully at : " + Directory.GetCreationTime(sPath).ToString());
                }

            }
            catch (Exception ex)
            {
                LogTxt.vLogMessage("< ERROR >", "The directory <" + sPath + "> was NOT created successfully at : " + DateTime.Now.ToString() + "\n" + ex.ToString() + "\n");
            }
        }
        public static void vSaveUIConfig(cChart.strDisplaySetup xDisplaySetup)
        {
            // Each setup gets its own section named from its index, so index 2 writes to
            // "DISPLAY_CONFIG2"; saving again replaces that section's keys.
            iniFile.vWriteValue("DISPLAY_CONFIG" + xDisplaySetup.iIndex.ToString(), "iIndex", xDisplaySetup.iIndex.ToString());
            iniFile.vWriteValue("DISPLAY_CONFIG" + xDisplaySetup.iIndex.ToString(), "bAutoSize", xDisplaySetup.bAutoSize.ToString());
            // Y limits are written with two decimals in the current culture, so 12.346 becomes
            // "12.35"; xGetDisplaySetup parses them back with the same culture.
            iniFile.vWriteValue("DISPLAY_CONFIG" + xDisplaySetup.iIndex.ToString(), "dYmax", xDisplaySetup.dYmax.ToString("F2"));
            iniFile.vWriteValue("DISPLAY_CONFIG" + xDisplaySetup.iIndex.ToString(), "dYmin", xDisplaySetup.dYmin.ToString("F2"));
            // The arrays must hold at least 8 entries and series names must not be null. Colours
            // are stored as signed ARGB integers, so Black becomes -16777216.
            for (int nIndex = 0; nIndex < 8 ; nIndex++)
            {
                iniFile.vWriteValue("DISPLAY_CONFIG" + xDisplaySetup.iIndex.ToString(), "bDisplaySeries"+nIndex.ToString(), xDisplaySetup.bDisplaySeries[nIndex].ToString());
                iniFile.vWriteValue("DISPLAY_CONFIG" + xDisplaySetup.iIndex.ToString(), "cSeriesColor" + nIndex.ToString(), xDisplaySetup.cSeriesColor[nIndex].ToArgb().ToString());
                iniFile.vWriteValue("DISPLAY_CONFIG" + xDisplaySetup.iIndex.ToString(), "sSeries" + nIndex.ToString(), xDisplaySetup.sSeriesName[nIndex].ToString());
            }
        }
        public static cChart.strDisplaySetup xGetDisplaySetup(int iIndex)
        {
            // Starts from the default setup with the requested index, so any key that cannot be
            // read keeps that value, even when the section was never saved.
            cChart.strDisplaySetup xAxis = xDefaultDisplaySetup();
            xAxis.iIndex = iIndex;
            try
            {
                // A stored iIndex entry replaces the argument.
                xAxis.iIndex = Convert.ToInt32(iniFile.vReadValue("DISPLAY_CONFIG" + iIndex.ToString(), "iIndex"));
                xAxis.bAutoSize = Convert.ToBoolean(iniFile.vReadValue("DISPLAY_CONFIG" + iIndex.ToString(), "bAutoSize"));
                xAxis.dYmin = Convert.ToDouble(iniFile.vReadValue("DISPLAY_CONFIG" + iIndex.ToString(), "dYmin"));
                xAxis.dYmax = Convert.ToDouble(iniFile.vReadValue("DISPLAY_CONFIG" + iIndex.ToString(), "dYmax"));
                for (int nIndex = 0; nIndex < 8; nIndex++)
                {
                    xAxis.bDisplaySeries[nIndex] =Convert.ToBoolean( iniFile.vReadValue("DISPLAY_CONFIG" + iIndex.ToString(), "bDisplaySeries"+nIndex.ToString()));
                    // A bad colour entry only resets that one colour to Black, and the loop goes
                    // on to the next series.
                    try
                    {
                        string sColor = iniFile.vReadValue("DISPLAY_CONFIG" + iIndex.ToString(), "cSeriesColor" + nIndex.ToString());
                        int iColor = Convert.ToInt32( sColor);
                        xAxis.cSeriesColor[nIndex] = System.Drawing.Color.FromArgb(iColor);
                    }
                    catch
                    {
                        xAxis.cSeriesColor[nIndex] = System.Drawing.Color.Black;
                         
                    }
                    xAxis.sSeriesName[nIndex] = iniFile.vReadValue("DISPLAY_CONFIG" + iIndex.ToString(), "sSeries" + nIndex.ToString());
                }
            }
            catch
            {
            }
            // A failure outside the colour block stops the reading. Fields read before the failure
            // keep their stored values, and the rest keep their defaults.
            return xAxis;
        }
        /// <summary>
        /// Returns eight visible, unnamed, black series with automatic Y scaling and NaN limits.
        /// New arrays are allocated on every call, so two returned setups never share arrays.
        /// </summary>
        public static cChart.strDisplaySetup xDefaultDisplaySetup()
        {
            cChart.strDisplaySetup xAxis = new cChart.strDisplaySetup();
            xAxis.iIndex = 0;
            xAxis.sSeriesName = new string[8];
            xAxis.bDisplaySeries = new bool[8];
            xAxis.cSeriesColor = new System.Drawing.Color[8];
            for (int nIndex = 0; nIndex < 8; nIndex++)
            {
                xAxis.sSeriesName[nIndex] = "";
                xAxis.bDisplaySeries[nIndex] = true;
                xAxis.cSeriesColor[nIndex] = System.Drawing.Color.Black;
            }
            xAxis.dYmax = double.NaN;
            xAxis.dYmin = double.NaN;
            xAxis.bAutoSize = true;
            return xAxis;
        }
    }
}
