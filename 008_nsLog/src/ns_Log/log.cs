/*
 * Writes exceptions and plain messages as table rows into a per-day HTML file in a log folder
 * beside the executable, and merges rows from another log into a per-app daily file. Each write
 * reads the whole file, cuts off the closing tags, appends the new rows and rewrites the file, so
 * between writes the file is a complete HTML page. One static lock serializes these
 * read-modify-write cycles within the process. In the log overloads, a failure while logging is
 * caught and returned as error text instead of being rethrown.
 */
namespace ns_Log
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    public class NoLogException : Exception
    {
        /// <summary>
        /// Keeps the wrapped exception's message and its inner exception, not the wrapped exception
        /// itself, so its own type and stack trace are dropped. log only formats instances of this
        /// type and writes nothing.
        /// </summary>
        public NoLogException(Exception ex) : base(ex.Message, ex.InnerException)
        {
        }
    }

    public static class Log
    {
        /// <summary>
        /// These markers are matched verbatim when a file is reopened and when rows are extracted,
        /// so changing HTML_END, ROW_BEGIN or ROW_END breaks appending to files written earlier.
        /// </summary>
        private const string HEADER_BEGIN = "<HTML><BODY>\r\n<p>";
        private const string HEADER_END = "</p>\r\n<TABLE BORDER CELLSPACING=0>";
        private const string HTML_END = "</TABLE>\r\n</BODY></HTML>";
        private const string ROW_BEGIN = "<TR>\r\n";
        private const string ROW_END = "</TR>\r\n";
        private const string ITEM_BEGIN = "<TD>";
        private const string ITEM_BEGIN_COLOR_red = "<TD style=\"color:Red;\">";
        private const string ITEM_BEGIN_COLOR_blue = "<TD style=\"color:Blue;\">";
        private const string ITEM_END = "</TD>\r\n";
        private const string NEW_LINE = "\r\n";

        /// <summary>
        /// Shared by both log overloads and log_IoT, so only one thread at a time reads or rewrites
        /// a log file.
        /// </summary>
        private static object lockThread = new object();

        /// <summary>
        /// AppDirectory already ends with a separator, so this is the app folder plus "log_" plus
        /// the process name, again ending with a separator so a file name can be appended directly.
        /// </summary>
        private static string m_strDirectory = UTIL.AppDirectory + "log_" + UTIL.AppName + Path.DirectorySeparatorChar;

        /// <summary>
        /// Marks text passed to log(string), so _log writes "USER MESSAGE" as the type and colors
        /// the message cell blue.
        /// </summary>
        internal class UserMessage : Exception
        {
            public UserMessage(string strMessage) : base(strMessage)
            {
            }
        }

        public static string log(Exception ex)
        {
            if (ex is NoLogException)
            {
                string str_error = "[EROARE]: " + ex.Message;
                if (ex.InnerException != null)
                {
                    str_error += "\n" + ex.InnerException.Message;
                }

                return str_error;
            }

            lock (lockThread)
            {
                try
                {
                    return _log(ex);
                }
                catch (Exception log_ex)
                {
                    // The logging failure, not the original exception, goes to debug output and
                    // into the returned text.
                    debug_output(log_ex);
                    return error_msg(log_ex);
                }
            }
        }

        public static string log(string strMessage)
        {
            lock (lockThread)
            {
                try
                {
                    return _log(new UserMessage(strMessage));
                }
                catch (Exception log_ex)
                {
                    debug_output(log_ex);
                    return error_msg(log_ex);
                }
            }
        }

        public static string directory
        {
            get { return m_strDirectory; }
        }

        /// <summary>
        /// dtNow is read once, so the file name and the row timestamp agree; entries made after
        /// midnight go to the next day's file.
        /// </summary>
        private static string _log(Exception ex)
        {
            debug_output(ex);
            DateTime dtNow = DateTime.Now;
            if (!Directory.Exists(m_strDirectory))
            {
                Directory.CreateDirectory(m_strDirectory);
            }

            string strLogFile = m_strDirectory + string.Format("{0}.html", dtNow.ToString("yyyy_MM_dd"));
            string strFileContent;

            // OpenOrCreate makes an empty file on first use, and FileShare.ReadWrite lets the read
            // succeed while another process has the file open.
            using (FileStream fileStream = new FileStream(strLogFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fileStream))
            {
                strFileContent = reader.ReadToEnd();
            }

            // An empty file gets the page header and the opening table tag; otherwise everything
            // from the first HTML_END onward is cut off, so new rows land inside the table.
            if (strFileContent.Length == 0)
            {
                strFileContent = HEADER_BEGIN;
                strFileContent += "[ ";
                strFileContent += UTIL.AppName;
                strFileContent += " ]  log file";
                strFileContent += HEADER_END;
            }
            else
            {
                int nHtmlEndIndex = strFileContent.IndexOf(HTML_END);
                if (nHtmlEndIndex >= 0)
                {
                    strFileContent = strFileContent.Remove(nHtmlEndIndex);
                }
            }

            strFileContent += ROW_BEGIN;
            string strCurrentItem = "";
            // Emits four cells in order: timestamp, type, message and filtered stack trace. Only
            // the message cell (i == 2) is colored, blue for user messages and red for exceptions.
            for (int i = 0; i < 4; i++)
            {
                strFileContent += (i == 2) ? (ex is UserMessage ? ITEM_BEGIN_COLOR_blue : ITEM_BEGIN_COLOR_red) : ITEM_BEGIN;
                switch (i)
                {
                    case 0:
                        strCurrentItem = dtNow.ToString("yyyy/MM/dd HH:mm:ss");
                        break;

                    case 1:
                        strCurrentItem = (ex is UserMessage) ? "USER MESSAGE" : ex.GetType().ToString();
                        break;

                    case 2:
                        strCurrentItem = ex.Message;
                        if (ex.InnerException != null)
                        {
                            strCurrentItem += "\n" + ex.InnerException.Message;
                        }

                        break;

                    case 3:
                        strCurrentItem = stack_trace(ex.StackTrace);
                        break;
                }

                // Newlines become br tags so multi-line text keeps its breaks in a browser; angle
                // brackets inside messages are written unchanged.
                strCurrentItem = strCurrentItem.Replace("\n", "<br>");
                strFileContent += strCurrentItem;
                strFileContent += ITEM_END;
            }

            strFileContent += ROW_END;
            strFileContent += HTML_END;
            using (StreamWriter sw = new StreamWriter(strLogFile))
            {
                sw.Write(strFileContent);
                sw.Flush();
            }

            return error_msg(ex);
        }

        private static string error_msg(Exception ex)
        {
            return "[EROARE]: " + ex.GetType() + "\n" + ex.Message;
        }

        private static void debug_output(Exception ex)
        {
            Debug.WriteLine("EXCEPTION >>>>>>>>>>>>");
            Debug.WriteLine("\tType = " + ex.GetType());
            Debug.WriteLine("\tMessage = " + ex.Message);
            Debug.WriteLine("\tStack = " + ex.StackTrace);
            Debug.WriteLine("EXCEPTION <<<<<<<<<<<<");
        }

        private static string stack_trace(string strStackTrace)
        {
            if (strStackTrace == null)
            {
                return "";
            }

            string strFilteredStackTrace = "";
            string[] asStackTrace = strStackTrace.Split('\n');
            foreach (var strStackTraceLine in asStackTrace)
            {
                if (strStackTraceLine.Contains(":line "))
                {
                    strFilteredStackTrace += strStackTraceLine + "\n";
                }
            }

            return strFilteredStackTrace;
        }

        /// <summary>
        /// Appends the rows found in strRows to a file named like date_appName.html, with the
        /// strIoT cell as each row's first column. There is no catch here, so I/O errors reach the
        /// caller.
        /// </summary>
        public static void log_IoT(string strAppName, string strIoT, string strRows, string strExclude)
        {
            lock (lockThread)
            {
                if (!Directory.Exists(m_strDirectory))
                {
                    Directory.CreateDirectory(m_strDirectory);
                }

                string strLogFile = m_strDirectory + string.Format("{0}_{1}.html", DateTime.Now.ToString("yyyy_MM_dd"), strAppName);
                string strFileContent;

                using (FileStream fileStream = new FileStream(strLogFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(fileStream))
                {
                    strFileContent = reader.ReadToEnd();
                }

                if (strFileContent.Length == 0)
                {
                    strFileContent = HEADER_BEGIN;
                    strFileContent += "[ ";
                    strFileContent += strAppName;
                    strFileContent += " ]  log file";
                    strFileContent += HEADER_END;
                }
                else
                {
                    int nHtmlEndIndex = strFileContent.IndexOf(HTML_END);
                    if (nHtmlEndIndex >= 0)
                    {
                        strFileContent = strFileContent.Remove(nHtmlEndIndex);
                    }
                }

                strFileContent += rows(strRows, strExclude, strIoT);
                strFileContent += HTML_END;
                using (StreamWriter sw = new StreamWriter(strLogFile))
                {
                    sw.Write(strFileContent);
                    sw.Flush();
                }
            }
        }

        /// <summary>
        /// Repeatedly cuts the first ROW_BEGIN..ROW_END block out of strContent, keeps it unless
        /// that exact text occurs anywhere in strExclude, and inserts the strIoT cell right after
        /// ROW_BEGIN. The loop ends when no complete block remains or when the first ROW_END comes
        /// before the first ROW_BEGIN. Example: for two rows, where only the second appears in
        /// strExclude, the result is the first row alone.
        /// </summary>
        private static string rows(string strContent, string strExclude, string strIoT)
        {
            strIoT = strIoT.Insert(0, ITEM_BEGIN);
            strIoT += ITEM_END;
            string strRows = "";
            while (true)
            {
                int nRowIndex = strContent.IndexOf(ROW_BEGIN);
                int nRowEndIndex = strContent.IndexOf(ROW_END);
                if (nRowIndex >= 0 && nRowEndIndex >= 0 && nRowIndex < nRowEndIndex)
                {
                    string strRow = strContent.Substring(nRowIndex, nRowEndIndex + ROW_END.Length - nRowIndex);
                    if (!strExclude.Contains(strRow))
                    {
                        strRow = strRow.Insert(ROW_BEGIN.Length, strIoT);
                        strRows += strRow;
                    }

                    strContent = strContent.Remove(nRowIndex, nRowEndIndex + ROW_END.Length - nRowIndex);
                }
                else
                {
                    break;
                }
            }

            return strRows;
        }
    }
}
