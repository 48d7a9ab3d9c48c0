/*
 * Names the tables, columns and values that make up a database request DataSet, plus keys for
 * other request kinds. IDbServer reads TABLE_DATABASE row 0 through DATABASE_COL, TABLE_REQUEST
 * through REQUEST_COL, and row 0 of TABLE_PARAMS. It matches OPERATION values exactly against the
 * REQUEST row's OPERATION column. The remaining classes hold key names and values for folder,
 * file, IoT header and XML requests.
 */
using ns_Db;

namespace ns_ServerInterface
{
    public static class DB_REQUEST
    {
        public const string     TABLE_DATABASE = "DATABASE";
        public const string     TABLE_REQUEST = "REQUEST";
        public const string     TABLE_PARAMS = "PARAMETERS";
   
        public static class DATABASE_COL
        {
            public const string     DB_TYPE = "TYPE";
            public const string     LOCATION = "LOCATION";
            public const string     NAME = "NAME";
            public const string     USER = "USER";
            public const string     PWD = "PASSWORD";
        }
        
        /// <summary>
        /// Compared with the first character of LOCATION: '.' means the application's DB folder,
        /// '\' means the rest of the string is the path, and '-' defers to IDbServer.location().
        /// </summary>
        public static class DATABASE_LOCATION
        {
            public const char   APP              = '.';
            public const char   CUSTOM           = '\\';
            public const char   PLUGIN           = '-';
        }
        
        /// <summary>
        /// The _UNIC variants add a uniqueness check on the column named in REQUEST row 1, and
        /// return -1 on a conflict.
        /// </summary>
        public static class OPERATION
        {
            public const string     INSERT          = "INSERT";
            public const string     INSERT_UNIC     = "INSERT_UNIC";
            public const string     UPDATE          = "UPDATE";
            public const string     UPDATE_UNIC     = "UPDATE_UNIC";
            public const string     DELETE          = "DELETE";
            public const string     GET             = "GET";
            public const string     FIND            = "FIND";
            public const string     EXIST_AND       = "EXIST_AND";
            public const string     EXIST_OR        = "EXIST_OR";
            public const string     SELECT          = "SELECT";
            public const string     QUERY           = "QUERY";
            public const string     SCALAR          = "SCALAR";
            public const string     COMMAND         = "COMMAND";
            public const string     SCHEMA          = "SCHEMA";
        }
        
        public static class REQUEST_COL
        {
            public const string     SERVICE         = "SERVICE";
            /// <summary>
            /// The OPERATION column also carries the operation info in REQUEST row 1.
            /// </summary>
            public const string     OPERATION       = "OPERATION";
        }
    }
    
    public static class FOLDER_REQUEST
    {
        public const string     FILE = "FILE";
        public const string     FOLDER = "FOLDER";
    }

    public static class FILE_REQUEST
    {
        public const string     OPERATION = "OPERATION";

        public static class OPERATION_VALUE
        {
            public const string     UPLOAD = "UPLOAD";
            public const string     DOWNLOAD = "DOWNLOAD";
        }
    }
    
    public static class IoT_HEADERS
    {
        public const string     CLOCK = "CLOCK";
        public const string     ERRORS = "ERRORS";
    }

    //for xml requests
    public static class XML_REQUEST
    {
        public const string OPERATION = "OPERATION";

        public static class OPERATION_VALUE
        {
            public const string     OBJECT = "OBJECT";
            public const string     DATASET = "DATASET";
            public const string     ECHO = "ECHO";
        }
    }    
}
