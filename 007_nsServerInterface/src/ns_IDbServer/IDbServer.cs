/*
 * Turns a request DataSet into one database operation. The constructor reads the DATABASE, REQUEST
 * and PARAMETERS tables into the protected request object. process_request then dispatches on the
 * operation string to TableWrite, TableLookup, DbReader, DbCommand or DbSchema. Connection
 * settings come from row 0 of DATABASE, the service and operation come from row 0 of REQUEST, and
 * an optional row 1 of REQUEST supplies extra operation info. Row 0 of PARAMETERS feeds the
 * operations that take values, through parameters and parameter_ID. Subclasses can override
 * location, which handles the '-' location prefix, and process_request itself.
 */
using System;
using System.Data;
using ns_Db;

namespace ns_IDbServer
{
    public class IDbServer
    {
        /// <summary>
        /// Holds the parsed request. m_database stays null when the DATABASE table is absent, and
        /// m_strOperationInfo stays null unless REQUEST has a second row.
        /// </summary>
        protected    class request
        {
            /// <summary>
            /// Passed to the TableWrite, TableLookup and TableSchema constructors, and to the
            /// DbReader, DbCommand and DbSchema calls in process_request.
            /// </summary>
            public string		m_strService;
            public DataTable	m_tablePARAMS;
			public string		m_strOperation;
            public Database     m_database = null;
            /// <summary>
            /// Comes from the OPERATION column of REQUEST row 1. For the _UNIC operations it names
            /// the parameter column that must be unique, and for SELECT it is the second argument
            /// of read_table.
            /// </summary>
            public string       m_strOperationInfo = null;
        }
        
        protected request   m_request = new request();

        public IDbServer( DataSet datasetRequest )
        {
            // The DATABASE table is optional; DataTableCollection returns null for an unknown
            // name, and then no Database is built.
            DataTable   tableDATABASE = datasetRequest.Tables[ ns_ServerInterface.DB_REQUEST.TABLE_DATABASE ];

            if ( tableDATABASE != null )
            {
                DataRow     rowDATABASE = tableDATABASE.Rows[ 0 ];

                //TIPO
                string      strDBType = rowDATABASE[ tableDATABASE.Columns[ ns_ServerInterface.DB_REQUEST.DATABASE_COL.DB_TYPE ] ].ToString();
                // Any TYPE value other than exactly "ACCDB", including an empty one, selects
                // SQLITE.
                Database.TYPE  eDBType = Database.TYPE.SQLITE;

                if ( strDBType == "ACCDB" )
                {
                    eDBType = Database.TYPE.ACCDB;
                }

                //LOCALIZACAO
                string      strLocation = rowDATABASE[ tableDATABASE.Columns[ ns_ServerInterface.DB_REQUEST.DATABASE_COL.LOCATION ] ].ToString();
                
                // The first character of LOCATION picks the folder. An empty value uses
                // WorkingFolder plus the DB\ folder, and '.' uses the application directory plus
                // DB\. '\' drops that character and keeps the rest as the path, '-' asks
                // location() with the database name, and any other value is used unchanged.
                // Example: "\D:\data\" becomes "D:\data\".
                if ( strLocation == string.Empty )
                {
                    strLocation = ns_ServerInterface.IServiceRequest.WorkingFolder + "DB\\";
                }
				else
                {
					if ( strLocation[ 0 ] == ns_ServerInterface.DB_REQUEST.DATABASE_LOCATION.APP )
					{
						strLocation = UTIL.AppDirectory + "DB\\";
					}
					else if ( strLocation[ 0 ] == ns_ServerInterface.DB_REQUEST.DATABASE_LOCATION.CUSTOM )
					{
						strLocation = strLocation.Remove( 0, 1 );
					}
					else if ( strLocation[ 0 ] == ns_ServerInterface.DB_REQUEST.DATABASE_LOCATION.PLUGIN )
					{
						// In the base class location() returns an empty string, so a '-' location
						// ends up empty unless a subclass overrides it.
						strLocation = location( rowDATABASE[ tableDATABASE.Columns[ ns_ServerInterface.DB_REQUEST.DATABASE_COL.NAME ] ].ToString() );
					}
				}
                
                m_request.m_database = new Database(    eDBType,
                                                        strLocation,
                                                        rowDATABASE[ tableDATABASE.Columns[ ns_ServerInterface.DB_REQUEST.DATABASE_COL.NAME ] ].ToString(),
                                                        rowDATABASE[ tableDATABASE.Columns[ ns_ServerInterface.DB_REQUEST.DATABASE_COL.USER ] ].ToString(),
                                                        rowDATABASE[ tableDATABASE.Columns[ ns_ServerInterface.DB_REQUEST.DATABASE_COL.PWD ] ].ToString()
                                                    );
            }
            
            //SERVICO
            DataTable   tableREQUEST = datasetRequest.Tables[ns_ServerInterface.DB_REQUEST.TABLE_REQUEST];
            // REQUEST must be present with at least one row, because row 0 is read without a
            // check.
            DataRow     rowREQUEST = tableREQUEST.Rows[ 0 ];
            
            m_request.m_strService = rowREQUEST[ tableREQUEST.Columns[ ns_ServerInterface.DB_REQUEST.REQUEST_COL.SERVICE ] ].ToString();
            m_request.m_strOperation = rowREQUEST[ tableREQUEST.Columns[ ns_ServerInterface.DB_REQUEST.REQUEST_COL.OPERATION ] ].ToString();
            
            // Only a second REQUEST row is read, and only its OPERATION column is used; any
            // further rows are ignored.
            if ( tableREQUEST.Rows.Count > 1 )
            {
                DataRow     rowREQUEST_INFO = tableREQUEST.Rows[ 1 ];
                
                m_request.m_strOperationInfo = rowREQUEST_INFO[ tableREQUEST.Columns[ ns_ServerInterface.DB_REQUEST.REQUEST_COL.OPERATION ] ].ToString();
            }
            
            
            //PARAMETROS
            m_request.m_tablePARAMS = datasetRequest.Tables[ ns_ServerInterface.DB_REQUEST.TABLE_PARAMS ];
        }
        
        /// <summary>
        /// Hook for the '-' location prefix: it receives the NAME column value and returns the
        /// folder to use as the database location.
        /// </summary>
        protected virtual string    location( string strDbName )
        {
            return "";
        }
        
        /// <summary>
        /// Returns the underlying call's result for the matched operation, or 1 or 0 for the EXIST
        /// variants. It returns -1 when a _UNIC check finds a conflict, when SCHEMA names a missing
        /// table, or when the operation matches none of the OPERATION constants. Matching is exact
        /// and case-sensitive.
        /// </summary>
        public virtual int process_request( DataSet datasetResponse )
        {
            if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.INSERT || m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.INSERT_UNIC )
            {
                // INSERT_UNIC skips the insert when a row already holds the same value in the
                // column named by m_strOperationInfo, taken from parameter row 0. It relies on
                // REQUEST row 1 being present.
                if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.INSERT_UNIC )
                {
                    TableLookup   lookup = new TableLookup( m_request.m_database, m_request.m_strService );
                    DataRow     rowPARAMS = m_request.m_tablePARAMS.Rows[0];

                    lookup.parameter( m_request.m_strOperationInfo, rowPARAMS[ m_request.m_strOperationInfo ] );
                    
                    if ( lookup.exist_record( TableLookup.WHERE_OPERATOR.AND ) )
                        return -1;
                }
                
                TableWrite   tableWrite = new TableWrite( m_request.m_database, m_request.m_strService );
                
                // Passing false leaves out an ID column, so no ID parameter is added to the
                // insert.
                parameters( tableWrite, false );
                
                return tableWrite.insert();
                
            }
            else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.UPDATE || m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.UPDATE_UNIC )
            {
                // The ID is read first because the uniqueness check below has to exclude the row
                // being updated.
                int    nID = parameter_ID();
                
                if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.UPDATE_UNIC )
                {
                    TableLookup   lookup = new TableLookup( m_request.m_database, m_request.m_strService );
                    DataRow     rowPARAMS = m_request.m_tablePARAMS.Rows[0];

                    // These two parameters are added in the same order as the two ? placeholders
                    // in the condition below: the unique column first, then ID. Example: with info
                    // "CODE" the condition is ( CODE = ? ) AND ( ID <> ? ). Another row with the
                    // same CODE makes the update return -1, but the row being updated does not.
                    lookup.parameter( m_request.m_strOperationInfo, rowPARAMS[ m_request.m_strOperationInfo ] );
                    lookup.parameter( "ID", nID );
                    
                    if ( lookup.exist_record( "( " + m_request.m_strOperationInfo + " = ? ) AND ( ID <> ? )" ) )
                        return -1;
                }
                
                
                TableWrite  tableWrite = new TableWrite( m_request.m_database, m_request.m_strService );

                // ID is left out of the parameters here too; update receives it through nID
                // instead.
                parameters( tableWrite, false );
                
                return tableWrite.update( nID );
            }
            else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.DELETE )
            {
                TableWrite  tableWrite = new TableWrite( m_request.m_database, m_request.m_strService );
                int         nID = parameter_ID();
                
                return tableWrite.delete( nID );
            }
            else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.GET )
            {
                DbReader    dbReader = new DbReader( m_request.m_database, datasetResponse );
                int         nID = parameter_ID();
                
                return dbReader.read_record( m_request.m_strService, nID );
            }
            else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.FIND )
            {
                DbReader    dbReader = new DbReader( m_request.m_database, datasetResponse );
                
                // FIND keeps the ID column among the parameters, because bID defaults to true,
                // unlike INSERT and UPDATE.
                parameters( dbReader );

                return dbReader.read_record( m_request.m_strService );
            }
            else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.EXIST_AND || m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.EXIST_OR )
            {
                TableLookup   lookup = new TableLookup( m_request.m_database, m_request.m_strService );
                
                parameters( lookup );

                return lookup.exist_record( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.EXIST_AND ? TableLookup.WHERE_OPERATOR.AND : TableLookup.WHERE_OPERATOR.OR ) ? 1 : 0;
            }
            else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.SELECT )
            {
                DbReader    dbReader = new DbReader( m_request.m_database, datasetResponse );
                
                // SELECT adds no parameters; the operation info from REQUEST row 1, or null when
                // that row is absent, goes straight to read_table.
                return dbReader.read_table( m_request.m_strService, m_request.m_strOperationInfo );
            }
            else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.QUERY )
            {
                DbReader    dbReader = new DbReader( m_request.m_database, datasetResponse );
                
                parameters( dbReader );

                return dbReader.read( m_request.m_strService );
            }
            else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.SCALAR )
            {
                DbCommand	dbCommand = new DbCommand( m_request.m_database );

                parameters( dbCommand );

                return dbCommand.execute_scalar( m_request.m_strService );
            }
            else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.COMMAND )
            {
                DbCommand	dbCommand = new DbCommand( m_request.m_database );

                parameters( dbCommand );

                return dbCommand.execute_write( m_request.m_strService );
            }
			else if ( m_request.m_strOperation == ns_ServerInterface.DB_REQUEST.OPERATION.SCHEMA )
			{ 
				DbSchema	dbSchema = new DbSchema( m_request.m_database );

				// When the table exists, its schema table is added to the response DataSet and its
				// row count is returned.
				if ( dbSchema.table_exist( m_request.m_strService ) )
				{
					TableSchema	tableSchema = new TableSchema( m_request.m_database, m_request.m_strService );

					datasetResponse.Tables.Add( tableSchema.tableSchema );

					return tableSchema.tableSchema.Rows.Count;
				}
				else
					return -1;
			}

            return -1;
        }
        
        /// <summary>
        /// Copies each column of parameter row 0 into dbCommand as a parameter named after the
        /// column, in column order. With bID false, a column whose string form is "ID" is skipped.
        /// Nothing is added when PARAMETERS is missing or has no rows. TableWrite, TableLookup and
        /// DbReader are all passed here, so they are assignable to DbCommand.
        /// </summary>
        protected void parameters( DbCommand  dbCommand, bool bID = true )
        {
            if ( m_request.m_tablePARAMS != null && m_request.m_tablePARAMS.Rows.Count > 0 )
            {
                DataRow     rowPARAMS = m_request.m_tablePARAMS.Rows[0];

                foreach ( DataColumn column in m_request.m_tablePARAMS.Columns )
                {
                    if ( !bID && column.ToString() == "ID" )
                    {
                    }
                    else
                        dbCommand.parameter( column.ToString(), rowPARAMS[ column ] );
                }
            }
        }
        
        /// <summary>
        /// Reads the ID column of parameter row 0 as an int. Unlike parameters(), this requires
        /// PARAMETERS to exist with a row and an ID column, and Convert.ToInt32 throws if the value
        /// cannot be converted.
        /// </summary>
        protected int    parameter_ID()
        {
            DataRow     rowPARAMS = m_request.m_tablePARAMS.Rows[0];

            return Convert.ToInt32( rowPARAMS[ m_request.m_tablePARAMS.Columns[ "ID" ] ] );

        }
    }
}
