/*
 * Builds database requests as small DataTables and sends them to the server through HttpClient. A
 * ClientTable collects parameters, and each operation method wraps a Request holding the table
 * name or SQL text plus an operation keyword. execute packs the Database connection table (unless
 * the Database only names a plugin), the Request table and the Parameters table into one DataSet.
 * It then keeps the reply DataSet in datasetResponse and returns the server's result. Parameters
 * stay set between calls until parameters_clear resets them.
 */
using System;
using System.Data;

using ns_Util;

using ns_Table;
using ns_Persist;
using ns_HttpClient;

namespace ns_DbClient
{

    public abstract class TableRequest
    {
        private DataTableX m_tableX;
        protected TableRequest(string strName) { m_tableX = new DataTableX(); m_tableX.TableName = strName; m_tableX.new_row(-1); }
        public DataTableX table { get { return m_tableX; } }
    }

    public class Database : TableRequest
    {
        public enum TYPE   : int { MDB=0, ACCDB, MYSQL, SQLSERVER, EXCEL, ORACLE }
        public enum LOCATION : int { APP, CUSTOM, PLUGIN}
        private string m_strPlugin;
        private bool m_bNull;
 
        /// <summary>
        /// Full connection form: type, location, name and credentials are written into the table,
        /// which execute copies into every request.
        /// </summary>
        public Database(TYPE eType, string strLocation, string strName, string strUser, string strPwd)
            : base("DATABASE") { table.set_row("TYPE", eType.ToString()); table.set_row("LOCATION", strLocation); table.set_row("NAME", strName); table.set_row("USER", strUser); table.set_row("PASSWORD", strPwd); }
        /// <summary>
        /// Plugin-only form: no connection table is sent, and the plugin name routes the request;
        /// is_null reports this form.
        /// </summary>
        public Database(string strPlugin) 
            : base("DATABASE") { m_strPlugin = strPlugin; m_bNull = true; }

        public string plugin{get{return m_strPlugin;}}
        /// <summary>
        /// Prefixes a marker character by kind, for example location("data", LOCATION.APP) gives
        /// ".data" and LOCATION.CUSTOM gives "\data"; an undefined enum value returns the string
        /// unchanged.
        /// </summary>
        public static string location(string strLocation, Database.LOCATION eLOCATION)
        {
            switch (eLOCATION)
            {
                case LOCATION.APP: strLocation = '.' + strLocation; break;
                case LOCATION.CUSTOM: strLocation = '\\' + strLocation; break;
                case LOCATION.PLUGIN: strLocation = '-' + strLocation; break; 
            }
            return strLocation;
        }

        public bool is_null() { return m_bNull; }
    }


    /// <summary>
    /// A second row is added only when operation info is given, and the info goes into that row's
    /// OPERATION column.
    /// </summary>
    class Request : TableRequest { public Request( string strService, string strOperation, string strOperationInfo = null) : base("REQUEST") { table.set_row("SERVICE", strService); table.set_row("OPERATION", strOperation); if( strOperationInfo != null) { if (table.Rows.Count < 2) table.Rows.Add(table.NewRow()); table.Rows[1][ "OPERATION"] = strOperationInfo; }  }  }
    class Parameters : TableRequest { public Parameters() : base("PARAMETERS") { } }




    public class ClientTable : ITable<Database>
    {
        private string m_strPlugin;
        /// <summary>
        /// Values set through parameter() are sent with every later request until parameters_clear.
        /// </summary>
        private Parameters m_Parameters = new Parameters();

        protected ClientTable(Database database, string strTableName = null, string strFieldUnique = null) : base(database, strTableName, strFieldUnique) { }
        protected string plugin { set { m_strPlugin = value; } }


        /// <summary>
        /// Plugin example: a plugin-only database "P" with table plugin "T" sends "P-T", and with
        /// no table plugin it sends "P". With a full database, only the table plugin (possibly
        /// null) is used.
        /// </summary>
        private int execute(Request request)
        {
            DataSet dataset = new DataSet();
            try
            {
                string strPlugin = m_strPlugin;
                if (database.is_null())
                {
                    if (strPlugin == null) strPlugin = database.plugin;
                    else strPlugin = strPlugin.Insert(0, database.plugin + '-');
                }
                else dataset.Tables.Add(database.table.Copy());
                // The connection table goes in as a copy, but the request and parameters tables go
                // in directly. A DataTable belongs to only one DataSet, so the finally block's
                // Tables.Clear detaches them, which lets m_Parameters.table be added again on the
                // next call.
                dataset.Tables.Add(request.table);
                dataset.Tables.Add(m_Parameters.table);

                HttpClient httpClient = new HttpClient(strPlugin);
                httpClient.m_request.m_dataset = dataset;
                httpClient.request("DATABASE");
                datasetResponse = httpClient.m_response.m_dataset;
                return httpClient.m_response.result;
            }
            finally { dataset.Tables.Clear(); }
        }

        public override void parameter(string strParamName, object o) { m_Parameters.table.set_row(strParamName, o); }
        public override void parameter(int nParam, object o) { m_Parameters.table.set_row(nParam.ToString(), o); }
        /// <summary>
        /// Returns the table to the same single-row empty state the Parameters constructor creates.
        /// </summary>
        public override void parameters_clear() { m_Parameters.table.Rows.Clear(); m_Parameters.table.Columns.Clear(); m_Parameters.table.new_row(-1); }


        /// <summary>
        /// With a unique field set, the _UNIC operation is sent with the field name as operation
        /// info.
        /// </summary>
        public override int insert()
        {
            if (fieldunique != null )
                return execute(new Request(tablename, "INSERT_UNIC", fieldunique ));
            else
                return execute(new Request(tablename, "INSERT"));
        }

        public override int update(int nID)
        {
            // ID stays in the parameters for later calls until parameters_clear.
            parameter("ID", nID);
            if (fieldunique != null)
                return execute(new Request(tablename, "UPDATE_UNIC", fieldunique));
            else
                return execute(new Request(tablename, "UPDATE"));
        }

        public override int delete(int nID)
        {
            parameter("ID", nID);
            return execute(new Request(tablename, "DELETE"));
        }

        /// <summary>
        /// Only a positive result counts as found.
        /// </summary>
        public override bool get(int nID)
        {
            parameter("ID", nID);
            return execute(new Request(tablename, "GET")) > 0;
        }

        public override int find()
        {
            return execute(new Request(tablename, "FIND"));
        }

        /// <summary>
        /// Any nonzero result, negative included, counts as existing.
        /// </summary>
        public override bool exist(bool bAND = true)
        {
            if (execute(new Request(tablename, bAND ? "EXIST_AND" : "EXIST_OR")) != 0)
                return true; 
            else
                return false;
        }

        public override int select(string strFieldOrder = null)
        {
            // A unique field, when set, replaces strFieldOrder as the operation info.
            return execute(new Request(tablename, "SELECT", fieldunique != null ? fieldunique : strFieldOrder));
        }


        public override int count()
        { 
            // The SQL text takes the table name's place, e.g. "SELECT COUNT( ID ) FROM ITEMS" for
            // table ITEMS.
            return execute(new Request("SELECT COUNT( ID ) FROM " + tablename, "SCALAR" ));
        }

        public override int query(string strSQL)
        {
            return execute(new Request(strSQL, "QUERY"));
        }

        public override int command(string strCommand)
        {
            return execute(new Request(strCommand, "COMMAND"));
        }

        public override int schema()
        {
            return execute(new Request(tablename, "SCHEMA"));
        }
    }
     

    public abstract class ClientTableObject<F> : TableObject<Database, ClientTable, F> where F : _FIELDS, new()
    {
        public ClientTableObject(  ClientTable table) : base( table ) { }
    }
}
