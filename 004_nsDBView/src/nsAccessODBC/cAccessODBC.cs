using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;

using nsFileSystem;
using System.Globalization;

namespace nsAccessODBC
{
    public class cAccessODBC
    {
        //odbcCurrentConnection static class memeber to hold current connection
        private static OdbcConnection odbcCurrentConnection = null;

        //full access path of ODBC driver source .mdb file database
        private static string sCurrentDBFullPath;

        //open ODBC connection to access database located at DBfullpath
        public static bool bInitialize(string sDBFullPath)
        {
            //close current open connection
            bDBClose();

            //save full path for access database file
            sCurrentDBFullPath = sDBFullPath;

            //connect to database
            return bDBConnect(0);
        }


        //function to open connection to Access ODBC datasource
        private static bool bDBConnect(uint uReadOnly)
        {
            //try connect and open ODBC datasource  
            try
            {
                odbcCurrentConnection = new OdbcConnection();

                odbcCurrentConnection.ConnectionString = "Driver={Microsoft Access Driver (*.mdb)};DBQ=" +
                         sCurrentDBFullPath + "; ReadOnly=" + uReadOnly.ToString("D1");

                //open connection to Access ODBC Datasource
                odbcCurrentConnection.Open();
            }

            // connection failed catch exception and log to txt file
            catch (Exception sqlConnect)
            {
                //log message
                LogTxt.vLogMessage(" < ERROR > ", "Error while reading DB.\r\n" + sqlConnect.ToString() + "\r\n");

                //no connection was opened
                odbcCurrentConnection = null;
            }

            //connection succeden 
            return (odbcCurrentConnection != null) ? true : false;

        }

        //Closes a connection (to an Access Data Source)
        public static bool bDBClose()
        {
            //try closing connection
            try
            {
                //close connection
                if (odbcCurrentConnection != null)
                {
                    odbcCurrentConnection.Close();
                }
            }
            //closing connection failed catch exception and log to txt file
            catch (Exception sqlConnect)
            {
                //log message
                LogTxt.vLogMessage(" < INFO > ", "Error while closing DB or allready closed.\r\n" + sqlConnect.ToString() + "\r\n");
            }

            //connection is closed 
            return (odbcCurrentConnection == null || odbcCurrentConnection.State == ConnectionState.Closed) ? true : false;

        }


        //enclose a table or column name in brackets for use in a query
        private static string sQuoteName(string sName)
        {
            if (sName == null || sName.IndexOf(']') >= 0)
            {
                throw new ArgumentException("Invalid table or column name: " + sName);
            }
            return "[" + sName + "]";
        }


        //function to get Minimum time in odbc datasource
        public static DateTime dtGetMinDateTimeInDB(string sDBFile, string sTableName, string sDateTimeColumnName)
        {

            DateTime dtMindatetime = DateTime.Now;

            //declare and init dataset
            DataSet mydataset = new DataSet();

            //try to reade sql table using odbc
            try
            {
                //declare and init sql querry string
                string sql = "SELECT MIN(" + sQuoteName(sDateTimeColumnName) + ") ";
                sql += " FROM ";
                sql += sQuoteName(sTableName);

                //read database using odbc settings
                bInitialize(sDBFile);

                //create dataadapter with sql table data
                OdbcDataAdapter myAdapter = new OdbcDataAdapter(sql, odbcCurrentConnection);

                //fill data set using dataAdapter
                myAdapter.Fill(mydataset);

                //get datetime from database
                Object objSQLFieldValue = mydataset.Tables[0].Rows[0][0];

                //assign db date to datetime minimum
                dtMindatetime = Convert.ToDateTime(objSQLFieldValue);

                //close DB
                bDBClose();
            }

            // reading failed catch exception and log to txt file
            catch (Exception sqlExeption)
            {
                LogTxt.vLogMessage("< ERROR >", "DB ERROR SELECT MIN \r\n" + sqlExeption.ToString());
            }

            //no more data 
            return dtMindatetime;
        }


        //function to get Maximum time in odbc datasource
        public static DateTime dtGetMaxDateTimeInDB(string sDBFile, string sTableName, string sDateTimeColumnName)
        {

            DateTime dtMaxdatetime = DateTime.Now;

            //declare and init dataset
            DataSet mydataset = new DataSet();

            //try to reade sql table using odbc
            try
            {
                //declare and init sql querry string
                string sql = "SELECT MAX(" + sQuoteName(sDateTimeColumnName) + ") ";
                sql += " FROM ";
                sql += sQuoteName(sTableName);
                //read database using odbc settings
                bInitialize(sDBFile);

                //create dataadapter with sql table data
                OdbcDataAdapter myAdapter = new OdbcDataAdapter(sql, odbcCurrentConnection);

                //fill data set using dataAdapter
                myAdapter.Fill(mydataset);

                //get datetime from database
                Object objSQLFieldValue = mydataset.Tables[0].Rows[0][0];

                //assign db date to datetime maximum
                dtMaxdatetime = Convert.ToDateTime(objSQLFieldValue);

                //close DB
                bDBClose();
            }

            // reading failed catch exception and log to txt file
            catch (Exception sqlExeption)
            {
                LogTxt.vLogMessage("< ERROR >", "DB ERROR SELECT MAX \r\n" + sqlExeption.ToString());
            }

            //no more data 
            return dtMaxdatetime;
        }


        //function to get odbc datasource data between dates from
        public static DataSet dbReadTable(string sDBFile,
                                          string sTableName,
                                          string sDateTimeColumnName,
                                          DateTime dtFrom,
                                          DateTime dtTo,
                                          string[] sParameters,
                                          bool[] cDisplaySeries)

        {
            //declare and init empty dataset
            DataSet myDataSet = new DataSet();

            //try
            try
            {
                //declare and initialise sql query string
                string sDateColumn = sQuoteName(sDateTimeColumnName);
                string sql = "SELECT " + sDateColumn;

                //loop through dataSeries
                for (int i = 0; i < sParameters.Length; i++)
                {
                    if (sParameters[i].Length >= 1 && cDisplaySeries[i] == true)  //if not empty and series visible
                    {
                        sql += ", " + sQuoteName(sParameters[i]);

                    }
                }

                sql += " FROM " + sQuoteName(sTableName);
                sql += " WHERE " + sDateColumn + " > ? AND " + sDateColumn + " <= ?";
                sql += " ORDER BY " + sDateColumn;


                //read database using odbc settings
                bInitialize(sDBFile);

                //create dataadapter with sql table data
                OdbcDataAdapter myAdapter = new OdbcDataAdapter(sql, odbcCurrentConnection);

                /****************** quering between dates using parameters******************************/

                //create parameter with date from
                OdbcParameter myParameterFrom = new OdbcParameter(sDateTimeColumnName, OdbcType.DateTime, 255);

                //assign value to to parameter
                myParameterFrom.Value = dtFrom;

                //add to parameter to query
                myAdapter.SelectCommand.Parameters.Add(myParameterFrom);

                //create parameter with date to
                OdbcParameter myParameterTo = new OdbcParameter(sDateTimeColumnName, OdbcType.DateTime, 255);

                //assign value to to parameter
                myParameterTo.Value = dtTo;

                //add to parameter to query
                myAdapter.SelectCommand.Parameters.Add(myParameterTo);

                /***************end quering between dates using parameters****************************/

                //fill data set using dataAdapter
                myAdapter.Fill(myDataSet);

                /****************************add autoincrement index in front of data set*************************/
                //create index column to enumerate dataSet
                myDataSet.Tables[0].Columns.Add("Index", typeof(Int32));

                //move index column to first position
                myDataSet.Tables[0].Columns["Index"].SetOrdinal(0);         

                //enumerate every row with index 
                for (int Row = 0; Row < myDataSet.Tables[0].Rows.Count; Row++)
                {
                    //store index
                    myDataSet.Tables[0].Rows[Row][0] = Row;
                }
                /****************************end add autoincrement index in front of data set**********************/
            }

            // reading failed catch exception and log to txt file
            catch (Exception dbException)
            {
                MessageBox.Show("Invalid Database or Settings.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                LogTxt.vLogMessage("< ERROR >", "Invalid Database \r\n" + dbException.ToString());

                //try closing Database
                try
                {
                    //close DB
                    bDBClose();
                }

                //closing DB failed
                catch { /*do nothing */ }
            }

            //no more data
            return myDataSet;
        }



        //get name of columns in odbcSource
        public static string[] dbGetColumns(string sDBFile, string sTableName, string sDateTimeColumnName)
        {

            //declare and init empty dataset
            DataSet myDataSet = new DataSet();

            //declare and init odbc columns string array
            string[] sOdbcColumns = new string[0];
            
            //try
            try
            {
                //declare and initialise sql query string
                string sql = "SELECT * FROM " + sQuoteName(sTableName);
               
                //add on column query
                sql += " WHERE 1 = 0";

                //read database using odbc settings
                bInitialize(sDBFile);

                //create dataadapter with sql table data
                OdbcDataAdapter myAdapter = new OdbcDataAdapter(sql, odbcCurrentConnection);

                //fill data set using dataAdapter
                myAdapter.Fill(myDataSet);

                //declare and init string array off column name
                string[] sColumnNames = new string[myDataSet.Tables[0].Columns.Count];

                //find column names and store them in source array
                for (int columnIndex = 0; columnIndex < myDataSet.Tables[0].Columns.Count; columnIndex++)
                {
                    sColumnNames[columnIndex] = myDataSet.Tables[0].Columns[columnIndex].ColumnName;
                }

                //return data value
                return sColumnNames;
            }

            // reading failed catch exception and log to txt file
            catch (Exception dbException)
            {
                DialogResult resultTable = MessageBox.Show("Invalid Database or Settings.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                LogTxt.vLogMessage("< ERROR >", "Invalid Database \r\n" + dbException.ToString());

                //try closing Database
                try
                {
                    //close DB
                    bDBClose();
                }

                //closing DB failed
                catch { /*do nothing */ }
            }

            //no more data
            return sOdbcColumns;
        }



        //get name of tables in odbcSource
        public static string[] dbGetTables(string sDBFile)
        {

            DataTable odbcOpenedTable = new DataTable();
            
            //declare and init odbc tables string array
            string[] sOdbcTables = new string[0];

            //try
            try
            {

                //read database using odbc settings
                bInitialize(sDBFile);

                //find table schemas in odbc datasource
                odbcOpenedTable = odbcCurrentConnection.GetSchema("Tables");

                //declare and init string array off table names
                string[] sTableNames = new string[odbcOpenedTable.Rows.Count];

                //find table names and store them in source array
                for (int tableIndex = 0; tableIndex < sTableNames.Length; tableIndex++)
                { 
                    //store table name in source array
                    sTableNames[tableIndex] = odbcOpenedTable.Rows[tableIndex]["TABLE_NAME"].ToString();
                }

                //return data value
                return sTableNames;
            }

            // reading failed catch exception and log to txt file
            catch (Exception dbException)
            {
                DialogResult resultTable = MessageBox.Show("Invalid Database or Settings.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                LogTxt.vLogMessage("< ERROR >", "Invalid Database \r\n" + dbException.ToString());

                //try closing Database
                try
                {
                    //close DB
                    bDBClose();
                }

                //closing DB failed
                catch { /*do nothing */ }
            }

            //no more data
            return sOdbcTables;
        }



        //get schema tables
        public static DataTable dbGetSchemaTables(string sDBFile)
        {

            //declare and init emtpy datatable
            DataTable odbcSchemaTable = new DataTable();

            //try
            try
            {

                //read database using odbc settings
                bInitialize(sDBFile);

                //find schemas in odbc datasource
                odbcSchemaTable = odbcCurrentConnection.GetSchema("Tables");

                //return schema tables
                return odbcSchemaTable;
            }

            // reading failed catch exception and log to txt file
            catch (Exception dbException)
            {
               
                DialogResult resultTable = MessageBox.Show("Invalid Database or Settings.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                LogTxt.vLogMessage("< ERROR >", "Invalid Database \r\n" + dbException.ToString());

                //try closing Database
                try
                {
                    //close DB
                    bDBClose();
                }

                //closing DB failed
                catch { /*do nothing */ }
            }

            //no more data
            return odbcSchemaTable;
        }





        //function to get odbc datasource data between dates from
        public static DataSet dbReadBoardAlarms(UInt16 u16_LocalBoardIndex,    //local board index = BoardID - 1
                                                DateTime dtFrom, DateTime dtTo)
        {
            //declare and init empty dataset
            DataSet myDataSet = new DataSet();

            string query = "SELECT Alarms FROM Board WHERE Board_ID = " + u16_LocalBoardIndex.ToString() +
                                                  " AND Board_COM = 'True' AND Save_Date > ? AND Save_Date <= ?";
            try
            {
                //read database using odbc settings
                OdbcDataAdapter myAdapter = new OdbcDataAdapter(query, odbcCurrentConnection);

                /****************** quering between dates using parameters******************************/

                //create parameter with date from
                OdbcParameter myParameterFrom = new OdbcParameter("@Save_Date", OdbcType.DateTime, 255);

                //assign value to to parameter
                myParameterFrom.Value = dtFrom;

                //add to parameter to query
                myAdapter.SelectCommand.Parameters.Add(myParameterFrom);

                //create parameter with date to
                OdbcParameter myParameterTo = new OdbcParameter("@Save_Date", OdbcType.DateTime, 255);

                //assign value to to parameter
                myParameterTo.Value = dtTo;

                //add to parameter to query
                myAdapter.SelectCommand.Parameters.Add(myParameterTo);

                /***************end quering between dates using parameters****************************/

                //fill data set using dataAdapter
                myAdapter.Fill(myDataSet);

            }
            catch (Exception dbException)
            {
                MessageBox.Show("DB Connect." + dbException.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            //no more data
            return myDataSet;
        }




        //function to write
        public static void dbWrite(UInt16 u16_BoardID, UInt16 u16_Samples,
                                float f_S1, float f_S2, float f_S3,
                                float f_S4, float f_S5, float f_S6, 
                                float f_S7, float f_S8, bool[,,] bAlarms,  string sBoardCOM)
        {

                        try
                        {
                            //Puting date time each save into DB
                            string SQuery = "INSERT INTO Board (" +
                                                    "Board_ID" +
                                                    ", Save_Date" +
                                                    ", S1" +
                                                    ", S2" +
                                                    ", S3" +
                                                    ", S4" +
                                                    ", S5" +
                                                    ", S6" +
                                                    ", S7" +
                                                    ", S8" +
                                                    ", Alarms" +
                                                    ", Board_COM" +
                                                    ") " +
                                            "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                            //save all required date values into Access DB
                            System.DateTime MyDateTime;
                            MyDateTime = System.DateTime.Now;
                            //calculate average value
                            f_S1 = (f_S1 / (float)u16_Samples);
                            f_S2 = (f_S2 / (float)u16_Samples);
                            f_S3 = (f_S3 / (float)u16_Samples);
                            f_S4 = (f_S4 / (float)u16_Samples);
                            f_S5 = (f_S5 / (float)u16_Samples);
                            f_S6 = (f_S6 / (float)u16_Samples);
                            f_S7 = (f_S7 / (float)u16_Samples);
                            f_S8 = (f_S8 / (float)u16_Samples);

                            // Create odbcCommanf to DB
                            OdbcCommand odbcCmd = new OdbcCommand(SQuery, odbcCurrentConnection);

                            //to db parse decimal as en US !!!
                            NumberFormatInfo en_US =
                                        new CultureInfo("en-US", false).NumberFormat;

                            // Add the necessary parameters.
                            odbcCmd.Parameters.AddWithValue("@Board_ID", u16_BoardID.ToString());
                            odbcCmd.Parameters.AddWithValue("@Save_Date", MyDateTime);
                            odbcCmd.Parameters.AddWithValue("@S1", f_S1.ToString("F1", en_US));
                            odbcCmd.Parameters.AddWithValue("@S2", f_S2.ToString("F1", en_US));
                            odbcCmd.Parameters.AddWithValue("@S3", f_S3.ToString("F1", en_US));
                            odbcCmd.Parameters.AddWithValue("@S4", f_S4.ToString("F1", en_US));
                            odbcCmd.Parameters.AddWithValue("@S5", f_S5.ToString("F1", en_US));
                            odbcCmd.Parameters.AddWithValue("@S6", f_S6.ToString("F1", en_US));
                            odbcCmd.Parameters.AddWithValue("@S7", f_S7.ToString("F1", en_US));
                            odbcCmd.Parameters.AddWithValue("@S8", f_S8.ToString("F1", en_US));
                            odbcCmd.Parameters.AddWithValue("@Alarms", "Low:" +
                                    bAlarms[0, u16_BoardID, 0] + "," +
                                    bAlarms[0, u16_BoardID, 1] + "," +
                                    bAlarms[0, u16_BoardID, 2] + "," +
                                    bAlarms[0, u16_BoardID, 3] + "," +
                                    bAlarms[0, u16_BoardID, 4] + "," +
                                    bAlarms[0, u16_BoardID, 5] + "," +
                                    bAlarms[0, u16_BoardID, 6] + "," +
                                    bAlarms[0, u16_BoardID, 7] + "; " +
                                    "High:" +
                                    bAlarms[1, u16_BoardID, 0] + "," +
                                    bAlarms[1, u16_BoardID, 1] + "," +
                                    bAlarms[1, u16_BoardID, 2] + "," +
                                    bAlarms[1, u16_BoardID, 3] + "," +
                                    bAlarms[1, u16_BoardID, 4] + "," +
                                    bAlarms[1, u16_BoardID, 5] + "," +
                                    bAlarms[1, u16_BoardID, 6] + "," +
                                    bAlarms[1, u16_BoardID, 7] + ";");
                            odbcCmd.Parameters.AddWithValue("@Board_COM", sBoardCOM);

                            //write To DB
                            odbcCmd.ExecuteNonQuery();
                            odbcCmd.Dispose();
                        }
                        catch (Exception dbException)
                        {
                            MessageBox.Show(dbException.ToString());
                        }

        }


        //function to odbc datasource data
        public static DataSet dbRead()
        {
            //declare and init empty dataset
            DataSet myDataSet = new DataSet();


            //try
            try
            {
                //string to build query
                string sQuery = "SELECT Save_Date, S1, S2, S3, S4, S5, S6, S7, S8 FROM Board WHERE Board_ID = 1 AND Board_COM = 1";

                OdbcCommand myCommand = new OdbcCommand(sQuery, odbcCurrentConnection);

                //read database using odbc settings
                OdbcDataAdapter myAdapter = new OdbcDataAdapter(myCommand);

                //fill data set using dataAdapter
                myAdapter.Fill(myDataSet);
                myCommand.Dispose();

     
            }
            catch (Exception dbException)
            {
                MessageBox.Show("DB Connect." + dbException.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            //no more data
            return myDataSet;
        }


    } // end class 



} //end namespace
