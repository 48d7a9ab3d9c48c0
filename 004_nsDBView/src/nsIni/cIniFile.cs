/*
 * Reads and writes string values in one INI file by section and key, through the Windows
 * private-profile functions in kernel32. The constructor stores the file path, and both value
 * methods use that stored path. The existence check takes its own path argument and does not use
 * the stored one.
 */
using System.Runtime.InteropServices;
using System.Reflection; //for assembly product name access
using System.IO;
using System.Text;


namespace nsIni
{
    public class cIniFile
    {
        #region Constants and Variables
        public string path;
        #endregion Constants and constructors

        #region Public Enums, Structures.
        public enum INI_FILE { EXISTS, IS_MISSING };
        #endregion Public Enums, Structures      
        
        #region DLL Imports
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        #endregion DLL Imports

        #region Constructors
        public cIniFile(string INIPath)
        {
            path = INIPath;
        }
        #endregion Constructors

        #region Public Methods

        //Function to check if INI File exists
        public INI_FILE vFileCheck(string INIPath)
        {
            // Checks the path passed in, which may differ from the path given to the constructor.
            if (File.Exists(INIPath))
                return INI_FILE.EXISTS;
            else
                return INI_FILE.IS_MISSING;
        }

        public void vWriteValue(string Section, string Key, string Value)
        {
            // Section=Display, Key=Settings
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// The value is read into a 255-character buffer, so longer values come back cut short. A
        /// missing section or key returns the empty default string.
        /// </summary>
        public string vReadValue (string Section, string Key)
        {
            //mapping returning stored variable
            StringBuilder Value = new StringBuilder(255);   //adjust size here if needed

            // Section=Display, Key=Settings
            GetPrivateProfileString(Section, Key, "", Value, 255, this.path);
            return Value.ToString();
        }
        #endregion Public Methods

    }
}
