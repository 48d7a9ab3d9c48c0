/*
 * Builds OLE DB connection strings from a database kind and file location, and wraps OleDbCommand
 * so callers set named values and the classes generate the SQL. ConnectionTransaction decides who
 * owns the connection: when built from a Database each call opens and closes its own connection,
 * otherwise it runs on the caller's open connection or transaction. TableWrite, TableLookup,
 * DbReader and TableSchema build statements from the parameters in the order they were added,
 * since OLE DB binds ? markers by position. Every OleDbException is rewrapped as DbException
 * carrying the SQL and parameter values.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;

namespace ns_Db
{
	//===============
	// Database
	//===============
	public class Database
	{
		/// <summary>
		/// Filled once by the constructor from the chosen TYPE; every command class built from this
		/// Database opens its connections with it, and compact parses the file path back out of it.
		/// </summary>
		private readonly string m_strConnection = null;

		public enum TYPE { MDB = 0, ACCDB, MYSQL, SQLSERVER, EXCEL, ORACLE, SQLITE };

		//------------
		// Database
		//------------
		public Database( TYPE eType, string strLocation, string strName, string strUser, string strPwd )
		{
			// Location and name are concatenated as given, so for file databases strLocation must
			// end with a path separator: "C:\data\" plus "app.mdb" gives Data
			// Source=C:\data\app.mdb. For SQLSERVER the location is the server and the name is the
			// catalog.
			switch ( eType )
			{
				case TYPE.MDB :
					m_strConnection = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strLocation + strName +
					                  "; Jet OLEDB:Database Password=" +  strPwd + ";";
					break;
					
				case TYPE.ACCDB :
					m_strConnection = "Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + strLocation + strName +
					                  "; Jet OLEDB:Database Password=" +  strPwd + ";";
					break;
					
				case TYPE.EXCEL :
					// HDR=YES makes the first sheet row supply the column names; user and password
					// are not used for this kind.
					m_strConnection = "Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + strLocation + strName +
					                  "; Extended Properties='Excel 12.0 Xml; HDR=YES; IMEX=1'";
					break;
					
				case TYPE.SQLSERVER :
					m_strConnection = "Provider=sqloledb; Data Source=" + strLocation + "; Initial Catalog=" + strName +
					                  "; User ID=" + strUser + "; Password=" +  strPwd + ";";
					break;

				case TYPE.MYSQL :
					break;

				case TYPE.SQLITE :
					m_strConnection = "Data Source=" + strLocation + strName + ";";
					break;
			}
		}

		//---------
		// compact
		//---------
		public void compact()
		{
			// Compacts an MDB or ACCDB file in place: the late-bound COM engine writes a compacted
			// copy beside the database with a .bak extension, then the original is deleted and the
			// copy is renamed over it. If CompactDatabase throws, the original file is left as it
			// was.
			object jro = Activator.CreateInstance( Type.GetTypeFromProgID("JRO.JetEngine") );

			// 12 is the length of "Data Source="; the path ends where "; Jet OLEDB:" begins, so
			// only the MDB and ACCDB strings, which carry that suffix, can be parsed here.
			// Example: "Data Source=C:\db\app.mdb; Jet OLEDB:..." yields C:\db\app.mdb.
			int nPosDataSource = m_strConnection.IndexOf( "Data Source=" ) + 12; 
			int nPosExtradata  = m_strConnection.IndexOf( "; Jet OLEDB:"  );
			
			string strDatabase = m_strConnection.Substring( nPosDataSource, nPosExtradata - nPosDataSource );
			// For C:\db\app.mdb the target is C:\db\app.bak, and the target connection string is
			// the source string with only the path swapped.
			string strBackup   = Path.ChangeExtension( strDatabase, "bak" );
			string strBackupConnection = m_strConnection.Replace( strDatabase, strBackup );
			
			// Removes any leftover copy so the compaction target does not already exist;
			// File.Delete does nothing when the file is missing.
			File.Delete( strBackup );
			
			// Both strings already end with ';' from the constructor, so the extra setting appends
			// cleanly; the first is the live database and the second the .bak destination.
			object[] compactArguments = new object[] { m_strConnection + " Jet OLEDB:Engine Type=5", strBackupConnection + " Jet OLEDB:Engine Type=5" };
			jro.GetType().InvokeMember( "CompactDatabase", BindingFlags.InvokeMethod, null, jro, compactArguments );
			
			// Only reached after a successful compaction; the delete must come before the move
			// because File.Move fails when the destination exists.
			File.Delete( strDatabase );
			File.Move( strBackup, strDatabase );
		}

		//------------------------
		// connection_string - Get
		//------------------------
		internal string connection_string
		{
			get { return m_strConnection; }
		}
	}
	

	//=================
	// DbSchema
	//=================
	public class DbSchema
	{
		/// <summary>
		/// Snapshot of the provider's table list, taken once in the constructor; tables created
		/// afterwards are not seen by table_exist.
		/// </summary>
		private DataTable m_schema;

		//----------
		// DbSchema
		//----------
		public DbSchema( Database database )
		{
			// Opens a short-lived connection only to read the schema and closes it even if reading
			// fails; the DataTable stays usable afterwards without a connection.
			OleDbConnection conn = new OleDbConnection( database.connection_string );
			
			try
			{
				conn.Open();
				m_schema = conn.GetOleDbSchemaTable( OleDbSchemaGuid.Tables, null );
			}
			finally 
			{
				conn.Close();
			}
		}

		//-------------
		// table_exist
		//-------------
		public bool table_exist( string strTableName )
		{
			// In the OLE DB Tables rowset, column 2 is TABLE_NAME and column 3 is TABLE_TYPE; the
			// match is case-insensitive and only entries of type TABLE count, so views and system
			// tables return false.
			foreach ( DataRow row in m_schema.Rows ) 
			{
				if ( row.ItemArray.GetValue(2).ToString().ToLower() == strTableName.ToLower()
					&& row.ItemArray.GetValue(3).ToString().ToLower() == "table" )
					return true;
			}

			return false;
		}
	}
	

	//===========================
	// ConnectionTransaction
	//===========================
	public class ConnectionTransaction
	{
		/// <summary>
		/// Shared with subclasses, which set CommandText and parameters on it; one command is
		/// reused for every statement an instance runs, so parameters added by earlier calls stay
		/// until removed.
		/// </summary>
		protected OleDbCommand m_cmd;
		
		/// <summary>
		/// Set only by the Database constructor, and open_conn and close_conn act only when it is
		/// set, so only an instance that created its own connection opens and closes it.
		/// </summary>
		private OleDbConnection m_conn;
		private OleDbConnection m_conn_ext;
		private OleDbTransaction m_transaction;

		//-----------------------
		// ConnectionTransaction
		//-----------------------
		protected ConnectionTransaction( Database database )
		{
			m_conn = new OleDbConnection( database.connection_string );

			m_cmd = new OleDbCommand();
			m_cmd.Connection = m_conn;
		}
		
		//-----------------------
		// ConnectionTransaction
		//-----------------------
		protected ConnectionTransaction( OleDbConnection connection )
		{
			// The caller owns this connection and must have it open before any statement runs,
			// because open_conn and close_conn leave it alone.
			m_conn_ext = connection;

			m_cmd = new OleDbCommand();
			m_cmd.Connection = m_conn_ext;
		}
		
		//-----------------------
		// ConnectionTransaction
		//-----------------------
		protected ConnectionTransaction( OleDbTransaction transaction )
		{
			// The command is enlisted in the caller's transaction and uses that transaction's
			// connection; committing, rolling back and closing stay with the caller.
			m_transaction = transaction;

			m_cmd = new OleDbCommand();
			m_cmd.Transaction = transaction;
			m_cmd.Connection = transaction.Connection;
		}

		//-----------------
		// open_conn,
		// close_conn
		//-----------------
		protected void open_conn()
		{
			if ( m_conn != null )
				m_conn.Open();
		}
		
		protected void close_conn()
		{
			if ( m_conn != null )
				m_conn.Close();
		}
	}
	
	//===================
	// DbCommand 
	//===================
	public class DbCommand : ConnectionTransaction
	{
		//------------------
		// DbCommand 
		//------------------
		public DbCommand( Database database ) : base( database )
		{
		}
		
		//------------------
		// DbCommand 
		//------------------
		public DbCommand( OleDbConnection connection ) : base( connection )
		{
		}

		//------------------
		// DbCommand 
		//------------------
		public DbCommand( OleDbTransaction transaction ) : base( transaction )
		{
		}

		//------------------
		// parameter
		//------------------
		public void parameter( string strName, object value )
		{
			// Wraps the name as a bracketed identifier, doubling any ']' inside: "Name" becomes
			// "[Name]" and "a]b" becomes "[a]]b]". Generated SQL writes ParameterName straight
			// into column lists, so the name must already be delimited.
			strName = "[" + strName.Replace( "]", "]]" ) + "]";

			// Setting the same name again replaces the value instead of adding a second parameter;
			// null is stored as DBNull.Value so it reaches the database as NULL.
			if ( m_cmd.Parameters.Contains( strName ) )
				m_cmd.Parameters[ strName ].Value = ( value == null ? DBNull.Value : value );
			else	
				m_cmd.Parameters.AddWithValue( strName, value == null ? DBNull.Value : value );
		}

		//---------------
		// execute_write 
		//---------------
		public int execute_write( string strSQL )
		{
			// The command's current parameters are bound to the ? markers in strSQL by position,
			// in the order they were added.
			m_cmd.CommandText = strSQL;

			try
			{
				open_conn();
				return m_cmd.ExecuteNonQuery();
			} 
			catch( OleDbException ex )
			{
				// The wrapped exception keeps the statement text and parameter values; close_conn
				// still runs in finally.
				throw new DbException( ex, exception_msg() );
			}
			finally 
			{
				close_conn();
			}
		}
		
		//----------------
		// Execute_scalar 
		//----------------
		public int execute_scalar( string strSQL )
		{
			m_cmd.CommandText = strSQL;
			
			try
			{
				open_conn();
				// ExecuteScalar returns the first column of the first row as object, and the cast
				// needs it to be a boxed int.
				return (int)m_cmd.ExecuteScalar();
			} 
			catch( OleDbException ex )
			{
				throw new DbException( ex, exception_msg() );
			}
			finally 
			{
				close_conn();
			}
		}

		//---------------
		// exception_msg
		//---------------
		protected internal string exception_msg()
		{
			// Produces, for example, "[SQL]: DELETE FROM T WHERE ID = ?" then a newline and
			// "[Parameters]: ID = 7, ", with a separator left after the last value.
			string strMsg = "[SQL]: " + m_cmd.CommandText + "\n";
			
			strMsg += "[Parameters]: ";
			
			if ( m_cmd.Parameters.Count == 0 )
			{
				strMsg += "( no parameters )";
			}
			else
			{
				foreach ( OleDbParameter parameter in m_cmd.Parameters )
				{
					strMsg += parameter.ParameterName;
					strMsg += " = ";
					strMsg += parameter.Value;
					strMsg += ", ";
				}
			}
			
			return strMsg;
		}
	}

	//===============
	// TableSchema
	//===============
	public class TableSchema : DbCommand
	{
		/// <summary>
		/// Schema table from the data reader: one row per column of the table, with ColumnName,
		/// type and size details.
		/// </summary>
		private DataTable m_table;
		//--------------
		// TableSchema
		//--------------
		public TableSchema( Database database, string strTableName ) : base( database )
		{
			schema( strTableName );
		}
		
		//--------------
		// TableSchema
		//--------------
		public TableSchema( OleDbConnection connection, string strTableName ) : base( connection )
		{
			schema( strTableName );
		}

		//--------
		// schema
		//--------
		private void schema( string strTableName )
		{
			// TOP 1 with SchemaOnly returns column metadata without fetching rows; the table name
			// goes in unbracketed, so names with spaces must be passed already delimited.
			m_cmd.CommandText = "SELECT TOP 1 * FROM " + strTableName; 

			try
			{
				open_conn();
				
				OleDbDataReader dataReader = m_cmd.ExecuteReader( CommandBehavior.SchemaOnly );
				m_table = dataReader.GetSchemaTable();
				dataReader.Close();
			}
			catch( OleDbException ex )
			{
				throw new DbException( ex, exception_msg() );
			}
			finally
			{
				close_conn();
			}
		}

		//----------------------
		// tableSchema - Get
		//----------------------
		public DataTable tableSchema { get { return m_table; } }

		//-------------
		// field_exist
		//-------------
		public bool field_exist( string strFieldName )
		{
			foreach ( DataRow row in m_table.Rows ) 
			{
				// Unlike table_exist, this comparison is case-sensitive.
				if ( (string)row["ColumnName"] == strFieldName )
					return true;
			}

			return false;
		}
	}

	//================
	// TableWrite
	//================
	public class TableWrite : DbCommand
	{
		string m_strTableName;

		//-----------
		// TableWrite
		//-----------
		public TableWrite( Database database, string strTableName ) : base( database )
		{
			m_strTableName = strTableName;
		}
		
		//-----------
		// TableWrite
		//-----------
		public TableWrite( OleDbConnection connection, string strTableName ) : base( connection )
		{
			m_strTableName = strTableName;
		}
		
		//-----------
		// TableWrite
		//-----------
		public TableWrite( OleDbTransaction transaction, string strTableName ) : base( transaction )
		{
			// Only this constructor brackets the table name; the Database and connection
			// constructors use it exactly as passed.
			m_strTableName = "[" + strTableName + "]";
		}

		//--------
		// insert
		//--------
		public int insert()
		{
			// Columns come from parameter names in insertion order, with one ? each, so values
			// bind to the right columns: parameters [Name] and [Age] give INSERT INTO T ( [Name],
			// [Age] ) VALUES ( ?, ? ).
			string strSQL = "INSERT INTO ";

			strSQL += m_strTableName;
			strSQL += " ( ";
			
			string strValues = " ) VALUES (";
			
			bool bFirst = true;
			foreach ( OleDbParameter parameter in m_cmd.Parameters )
			{
				if ( ! bFirst )
					strSQL += ", ";
						
				strSQL += parameter.ParameterName;
				
				if ( ! bFirst )
					strValues += ",";
				
				strValues += " ?";

				bFirst = false;
			}
			
			strValues += " )";

			strSQL += strValues;

			m_cmd.CommandText = strSQL;
			try
			{
				open_conn();
				m_cmd.ExecuteNonQuery();
				
				// Runs on the same still-open connection before close_conn, since @@IDENTITY
				// reports the last identity generated on that connection; the new row's ID is
				// returned, not the affected-row count.
				m_cmd.CommandText = "SELECT @@IDENTITY";
				return (int)m_cmd.ExecuteScalar();
			}
			catch( OleDbException ex )
			{
				throw new DbException( ex, exception_msg() );
			}
			finally
			{	
				close_conn();
			}
		}

		//--------
		// update
		//--------
		public int update( int nID )
		{
			string strSQL = "UPDATE ";

			strSQL += m_strTableName;
			strSQL += " SET ";
			
			bool bFirst = true;
			foreach ( OleDbParameter parameter in m_cmd.Parameters )
			{
				if ( ! bFirst )
					strSQL += ", ";
						
				strSQL += parameter.ParameterName;
				strSQL += " = ?";

				bFirst = false;
			}
			
			// The WHERE marker comes after all SET markers, so the ID parameter is appended last
			// to bind to it: with [Name] set and nID 7, UPDATE T SET [Name] = ? WHERE ID = ? is
			// bound as (name, 7).
			strSQL += " WHERE ID = ?";
			
			OleDbParameter parameterID = m_cmd.Parameters.AddWithValue( "ID", nID );

			int nRecords = execute_write( strSQL );
			// Removing the ID afterwards lets the field parameters be reused for another update;
			// if execute_write throws, the ID parameter stays on the command.
			m_cmd.Parameters.Remove( parameterID );

			return nRecords;
		}
			
		//--------
		// delete
		//--------
		public int delete( int nID )
		{
			string strSQL = "DELETE FROM ";
			strSQL += m_strTableName;
			strSQL += " WHERE ID = ?";
			
			// DELETE has only the ID marker, so all field parameters are cleared first to keep the
			// single ? bound to nID; they are cleared again afterwards, so this instance's earlier
			// values are gone.
			m_cmd.Parameters.Clear();
			m_cmd.Parameters.AddWithValue( "ID", nID );
			
			int nRecords = execute_write( strSQL );
			m_cmd.Parameters.Clear();

			return nRecords;
		}
	}

	//================
	// TableLookup
	//================
	public class TableLookup : DbCommand
	{
		public enum WHERE_OPERATOR { AND = 0, OR };
		string m_strTableName;

		//-------------
		// TableLookup
		//-------------
		public TableLookup( Database database, string strTableName ) : base( database )
		{
			// Only this constructor brackets the table name; the connection and transaction
			// constructors use it as passed.
			m_strTableName = "[" + strTableName + "]";
		}
		
		//-------------
		// TableLookup
		//-------------
		public TableLookup( OleDbConnection connection, string strTableName ) : base( connection )
		{
			m_strTableName = strTableName;
		}
		
		//-------------
		// TableLookup
		//-------------
		public TableLookup( OleDbTransaction transaction, string strTableName ) : base( transaction )
		{
			m_strTableName = strTableName;
		}

		//---------------
		// exist_record 
		//---------------
		public bool exist_record( WHERE_OPERATOR wo = WHERE_OPERATOR.AND )
		{
			string strSQL = "";
			
			// the ID's placeholder goes last, so that it limits all the fields' terms
			if ( m_cmd.Parameters.Contains( "[ID]" ) )
			{
				// Removing and re-adding moves [ID] to the end of the collection, so its ? is the
				// last one bound.
				OleDbParameter parameterID = m_cmd.Parameters[ "[ID]" ];
				m_cmd.Parameters.Remove( parameterID );
				m_cmd.Parameters.Add( parameterID );
			}

			bool bFirst = true;
			// Example with [Name], [Code] and [ID] under OR: "( [Name] = ? ) OR ( [Code] = ? )" is
			// built first, then the ID step wraps it in parentheses and appends "AND ( ID <> ? )",
			// so the exclusion applies to the whole OR group. With only [ID] the clause is "( ID
			// <> ? )".
			foreach ( OleDbParameter parameter in m_cmd.Parameters )
			{
				if ( parameter.ParameterName == "[ID]" )
				{
					if ( ! bFirst )
						strSQL = "( " + strSQL + " ) AND ";
					
					strSQL += "( ID <> ? )";
				}
				else
				{
					if ( ! bFirst )
						strSQL	+= ( wo == WHERE_OPERATOR.AND ? " AND " : " OR ");
				
					strSQL += "( ";
					strSQL += parameter.ParameterName;
					strSQL += " = ? )";
				}
				
				bFirst = false;
			}
			
			return exist_record( strSQL );
		}
		
		//---------------
		// exist_record 
		//---------------
		public bool exist_record( string strSQLWhereClause )
		{
			// The caller's clause must hold as many ? markers as the command has parameters, in
			// the same order.
			m_cmd.CommandText = "SELECT TOP 1 ID FROM " + m_strTableName + " WHERE " + strSQLWhereClause; 

			try
			{
				open_conn();
				
				OleDbDataReader dataReader = m_cmd.ExecuteReader( CommandBehavior.SingleRow );
				// Only whether any row exists matters, so at most one row is requested and the
				// reader is closed right away.
				bool bFound = dataReader.HasRows;
				dataReader.Close();

				return bFound;
			}
			catch( OleDbException ex )
			{
				throw new DbException( ex, exception_msg() );
			}
			finally
			{
				close_conn();
			}
		}
	}

	//================
	// DbReader
	//================
	public class DbReader : DbCommand
	{
		/// <summary>
		/// Caller-supplied DataSet that receives every result; read clears its rows before each
		/// fill, so it holds only the latest query.
		/// </summary>
		DataSet m_dataset;

		//------------
		// DbReader
		//------------
		public DbReader( Database database, DataSet dataset ) : base( database )
		{
			m_dataset = dataset;
		}
		
		//------------
		// DbReader
		//------------
		public DbReader( OleDbConnection connection, DataSet dataset ) : base( connection )
		{
			m_dataset = dataset;
		}

		//--------------
		// read_record
		//--------------
		public int read_record( string strTable, int nID )
		{
			string strSQL = "SELECT TOP 1 * FROM " + strTable + " WHERE ID = ?";
			
			// The ID is appended after any parameters already on the command and removed
			// afterwards; since the single ? binds to the first parameter, this call expects no
			// other parameters to be present.
			OleDbParameter parameterID = m_cmd.Parameters.AddWithValue( "ID", nID );
			
			int nRecords = read( strSQL );
			m_cmd.Parameters.Remove( parameterID );

			return nRecords;
		}
		
		//--------------
		// read_record
		//--------------
		public int read_record( string strTable )
		{
			// Builds an AND of equality terms, one per parameter in insertion order, for example
			// SELECT TOP 1 * FROM T WHERE ( [Name] = ? ) AND ( [City] = ? ).
			string strSQL = "SELECT TOP 1 * FROM " + strTable + " WHERE ";

			bool bFirst = true;
			foreach ( OleDbParameter parameter in m_cmd.Parameters )
			{
				if ( ! bFirst )
					strSQL += " AND ";
						
				strSQL += "( ";
				strSQL += parameter.ParameterName;
				strSQL += " = ? )";
				
				bFirst = false;
			}
			
			return read( strSQL );
		}
		
		//------------
		// read_table
		//------------
		public int read_table( string strTable, string strOrderBy = null )
		{
			// Without strOrderBy the rows are sorted by ID.
			string strSQL = "SELECT * FROM " + strTable + " ORDER BY " + ( strOrderBy == null ? "ID" : strOrderBy );
			
			return read( strSQL );
		}

		//------
		// read
		//------
		public int read( string strSQLSelect )
		{
			// The DataSet table name is the word after the first FROM, up to the next space: for
			// SELECT * FROM Orders ORDER BY ID it is Orders. When no space follows, "?_table_?" is
			// used.
			int nPosInit = strSQLSelect.IndexOf( "FROM" ) + 5;
			int nPosEnd = strSQLSelect.IndexOf( " ", nPosInit );
			string strTable = nPosInit >= 0 && nPosEnd >= 0 ? strSQLSelect.Substring( nPosInit, nPosEnd - nPosInit ) : "?_table_?";
			
			m_cmd.CommandText = strSQLSelect;
			
			OleDbDataAdapter dataAdapter = new OleDbDataAdapter( m_cmd );
			
			try
			{
				open_conn();
				// Clear removes the rows of every table in the DataSet but keeps the tables, so
				// Fill reloads into an existing table of the same name; the number of rows filled
				// is returned.
				m_dataset.Clear();
				return dataAdapter.Fill( m_dataset, strTable );
			}
			catch ( OleDbException ex )
			{
				throw new DbException( ex, exception_msg() );
			} 
			finally	
			{
				close_conn();
			}
		}
	}

	//====================
	// TEMPLATE Connection
	//====================
	abstract class Connection
	{
		/// <summary>
		/// Owned by the template: execute opens it, hands it to the subclass's connection override
		/// and closes it even when the override throws.
		/// </summary>
		private OleDbConnection m_conn;
		
		//Connection
		protected Connection( Database database )
		{
			m_conn = new OleDbConnection( database.connection_string );
		}
		
		//execute
		public bool execute()
		{
			try
			{
				m_conn.Open();
				return connection( m_conn );
			}
			finally
			{
				m_conn.Close();
			}
		}

		//abstract function--to override
		protected abstract bool connection( OleDbConnection connection );
	}


	//====================
	// TEMPLATE Transaction
	//====================
	abstract class Transaction
	{
		private OleDbConnection m_conn;
		private OleDbTransaction m_transaction;
		
		//Transaction
		protected Transaction( Database database )
		{
			m_conn = new OleDbConnection( database.connection_string );
			m_transaction = null;
		}
		
		//execute
		public bool execute()
		{
			// Commits only when the override returns true; a false result or an exception leaves
			// bResult false, so finally rolls back before closing, and an exception then
			// propagates. If Open fails, no transaction exists and nothing is rolled back.
			bool bResult = false;	
		
			try
			{
				m_conn.Open();
				m_transaction = m_conn.BeginTransaction();
				bResult = transaction( m_transaction );
				if ( bResult )
					m_transaction.Commit();
			}
			finally
			{
				if ( ! bResult && m_transaction != null )
					m_transaction.Rollback();

				m_conn.Close();
			}
			
			return bResult;
		}

		//abstract function--to override
		protected abstract bool transaction( OleDbTransaction transaction );
	}
	

	//=================
	// DbInnerException
	//=================
	public class DbInnerException : Exception
	{
		public DbInnerException( string strMessage ) : base( strMessage )
		{      	
		}
	}

	//===========
	// DbException
	//===========
	public class DbException : Exception
	{
		/// <summary>
		/// Extra provider error messages, from Errors[1] onward, each on its own line; Message
		/// appends them to the base message, while the inner DbInnerException carries the SQL and
		/// parameter text.
		/// </summary>
		private readonly string m_strError = "";

		//-------------
		// DbException
		//-------------
		public DbException( OleDbException ex, string strStatementParameters ) : base( ex.Message, new DbInnerException( strStatementParameters ) )
    	{
			for ( int n = 1; n < ex.Errors.Count; ++n )
				m_strError = m_strError + "\n" + ex.Errors[n].Message;
    	}

		//---------------
		// Message - Get
		//---------------
		public override string Message
		{
			get { return base.Message + m_strError; }
		}
	}
}//namespace ns_Db
