using System;
using System.IO;
using System.Reflection; //for assembly product name access

namespace nsFileSystem
{
    public class LogTxt
    {
        #region Private Constants
        private const uint LOG_FILE_EXPIRATION_DATE_SECONDS = 300;         /* Interval of saving new file */
        private const uint LOG_FILE_EXPIRATION_NUMBER_OF_LOGS = 1000;       /* Maximum number of logs per file */

        enum LogFileStatus { OPENED, CLOSED }
        #endregion  // class private constants

        #region Private Data

        private static LogFileStatus lfs;
        private static uint u32CurrentFileNumberOfLogs;

        private static String sLogDirectoryPath;
        private static String sLogFilePath;         //current file name


        private static System.IO.FileStream fs;


        //log file expiration time
        private static DateTime dtLogFileOpenTime;
        private static DateTime dtLogFileExpirationTime;
        #endregion  // class private members



        #region Private methods




        // function to get the new path to log file
        private static string sGetFilePath(string sDirectory)
        {
            string sLogFileRootPath;

            //get log file full path
            sLogFileRootPath = sLogDirectoryPath
                                             + @"" + dtLogFileOpenTime.Year.ToString("D2")
                                             + @"" + dtLogFileOpenTime.Month.ToString("D2")
                                             + @"" + dtLogFileOpenTime.Day.ToString("D2")
                                             + @"" + dtLogFileOpenTime.Hour.ToString("D2")
                                             + @"" + dtLogFileOpenTime.Minute.ToString("D2")
                                             + @".txt";

            //return value
            return sLogFileRootPath;
        }


        private static void vLogCloseFile(TextWriter w)
        {
            if (w != null)      //if text writer not empty
            {
                w.Close();      //close file
            }
        }

        //function to write log text to file, returns if writting to file or falled
        private static bool bWriteLineToLogFile(string logText)
        {

            //Check if logFile exist , if exists append new line, else create file
            if (System.IO.File.Exists(sLogFilePath))
            {
                // Open the log file and append new text 
                using (StreamWriter sw = System.IO.File.AppendText(sLogFilePath))
                {
                    sw.WriteLine(logText);
                }
            }
            else
            {
                return false;   //file does not exit
            }

            //file writting was successful
            return true;
        }


        // function to write log text to file 
        private static bool bWriteLogToFile(string logInfo, string logMessage)
        {

            //Check if logFile exist , if exists append new line, else create file
            if (System.IO.File.Exists(sLogFilePath))
            {
                // Open the log file and append new text 
                using (StreamWriter sw = System.IO.File.AppendText(sLogFilePath))
                {
                    sw.Write("{0} {1} ", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                    sw.Write("{0} {1} ", logInfo, logMessage);
                    sw.Write("\r\n");
                }
            }
            else
            {
                return false;
            }
            u32CurrentFileNumberOfLogs++;
            return true;
        }


        //function  that shoes how to fetch log from 
        public static void vDumpLog(StreamReader r)
        {
            string line;
            while ((line = r.ReadLine()) != null)
            {
                Console.WriteLine(line);
            }
        }
        #endregion //private Methods


        #region Constructors
        public LogTxt()
        { 
            //initializing log file data and path
            lfs = LogFileStatus.CLOSED;

             //initializing variables
            dtLogFileOpenTime = DateTime.Now;
            dtLogFileExpirationTime = dtLogFileOpenTime;
            u32CurrentFileNumberOfLogs = 0;
        }
        #endregion //constructors
        
        #region Public Methodss

        //overload from original lib vLogMessage
        public static void vLogMessage(string logMessage)
        {
            //call original vLogMessage
            vLogMessage("< No Info >", logMessage);
        }
               

        //function to log message to file
        public static void vLogMessage(string logInfo, string logMessage)
        {
            //check if current file ready to expiry
            if (u32CurrentFileNumberOfLogs >= LOG_FILE_EXPIRATION_NUMBER_OF_LOGS ||
                dtLogFileExpirationTime <= DateTime.Now)
            {
                //closing file , to be re-openend again
                lfs = LogFileStatus.CLOSED;
            }

            //check if log file initialisred , if not create log file and paths
            if (lfs == LogFileStatus.CLOSED)
            {
                try
                {
                    //initializing variables
                    dtLogFileOpenTime = DateTime.Now;
                    dtLogFileExpirationTime = dtLogFileOpenTime.AddSeconds(LOG_FILE_EXPIRATION_DATE_SECONDS);
                    u32CurrentFileNumberOfLogs = 0;


                    //set directory path whene the assembly running from
                    sLogDirectoryPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\log\\";  //using System.reflection; for assembly path

                    
                    //check if catalog exist already
                    Directory.CreateDirectory(sLogDirectoryPath);

                    //get log file path def in sGetFilePath
                    sLogFilePath = sGetFilePath(sLogDirectoryPath);

                    //Check if file already exists. If not, create it; a file of the same minute is appended to.
                    if (!System.IO.File.Exists(sLogFilePath))
                    {
                        //constructor file
                        fs = System.IO.File.Create(sLogFilePath);

                        //close file
                        fs.Close();
                    }



                    /*******Write to file*********/
                    if (!bWriteLineToLogFile("---- START LOG ----"))
                    {
                        lfs = LogFileStatus.CLOSED;
                    }
                    else
                    {
                        lfs = LogFileStatus.OPENED;
                    }

                    //write log text to file
                    if (!bWriteLogToFile(logInfo, logMessage))
                    {
                        lfs = LogFileStatus.CLOSED;
                    }
                    else
                    {
                        lfs = LogFileStatus.OPENED;
                    }
                    /********end write********/


                }

                // log file period failed
                catch
                {
                    //do nothing
                }

            }
            else
            {
                // log file is already set , try to write to the file
                try
                {
                    //write log text to file
                    if (!bWriteLogToFile(logInfo, logMessage))
                    {
                        lfs = LogFileStatus.CLOSED;
                    }
                }

                // log file write failed
                catch
                {
                    //do nothing
                }
            }

        }

        #endregion //public methods
    }
}
