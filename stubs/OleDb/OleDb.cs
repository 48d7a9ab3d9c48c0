// Stand-in for the Access (Jet/ACE) OLE DB provider (System.Data.OleDb), backed by SQLite.
// It has only the members that 003_nsTable (src/ns_Db/Db.cs) calls. "Data Source" names a SQLite file
// (created when missing); the Jet SQL that 003 writes (SELECT TOP n, SELECT @@IDENTITY, [name], ? in order)
// and Jet's CREATE TABLE (COUNTER / AUTOINCREMENT, TEXT(n), YESNO, DATETIME...) are turned into SQLite, and
// values come back typed as Jet types them (by the declared column type: Int32, DateTime, Boolean, Double...).
// Errors are OleDbException. Statements run through SQLitePCL on the connection's SQLite handle.

using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace System.Data.OleDb
{
	//=================
	// OleDbSchemaGuid
	//=================
	public static class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid( "c8b52229-5cf3-11ce-ade5-00aa0044773d" ); // DBSCHEMA_TABLES
	}

	//=================
	// OleDbConnection
	//=================
	public sealed class OleDbConnection
	{
		static OleDbConnection() { Batteries_V2.Init(); }

		private readonly string m_strPath;
		internal SqliteConnection m_sqlite;       // null while closed
		internal OleDbTransaction m_transaction;  // the pending transaction, if any

		public OleDbConnection( string connectionString )
		{
			// Only Data Source counts; Provider, passwords, Extended Properties... are ignored.
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
			object value;
			string path = builder.TryGetValue( "Data Source", out value ) ? Convert.ToString( value ).Trim() : "";
			m_strPath = IO.Path.DirectorySeparatorChar == '/' ? path.Replace( '\\', '/' ) : path;
		}

		internal sqlite3 Handle { get { return m_sqlite.Handle; } }
		internal bool IsOpen { get { return m_sqlite != null; } }

		public void Open()
		{
			if ( m_sqlite != null )
				throw new InvalidOperationException( "The connection was not closed. The connection's current state is open." );

			var conn = new SqliteConnection( new SqliteConnectionStringBuilder { DataSource = m_strPath, Pooling = false }.ToString() );
			try
			{
				conn.Open();
				raw.sqlite3_busy_timeout( conn.Handle, 15000 );
				if ( raw.sqlite3_exec( conn.Handle, "SELECT COUNT(*) FROM sqlite_master" ) != raw.SQLITE_OK ) // not a SQLite file
					throw Sql.Error( conn.Handle );
			}
			catch ( SqliteException ex )
			{
				conn.Dispose();
				throw new OleDbException( Regex.Replace( ex.Message, @"^SQLite Error \d+: '(.*)'\.$", "$1", RegexOptions.Singleline ) );
			}
			catch
			{
				conn.Dispose();
				throw;
			}
			m_sqlite = conn;
		}

		public void Close()
		{
			if ( m_sqlite == null )
				return;
			try
			{
				if ( m_transaction != null )
					m_transaction.Rollback();
			}
			finally
			{
				m_transaction = null;
				m_sqlite.Dispose();
				m_sqlite = null;
			}
		}

		public OleDbTransaction BeginTransaction()
		{
			if ( m_sqlite == null )
				throw new InvalidOperationException( "BeginTransaction requires an open and available Connection. The connection's current state is closed." );
			if ( m_transaction != null )
				throw new InvalidOperationException( "OleDbConnection does not support parallel transactions." );
			Sql.Exec( this, "BEGIN" );
			return m_transaction = new OleDbTransaction( this );
		}

		public DataTable GetOleDbSchemaTable( Guid schema, object[] restrictions )
		{
			if ( m_sqlite == null )
				throw new InvalidOperationException( "GetOleDbSchemaTable requires an open and available Connection. The connection's current state is closed." );
			if ( schema != OleDbSchemaGuid.Tables || restrictions != null )
				throw new NotSupportedException( "The OleDb stand-in knows only OleDbSchemaGuid.Tables without restrictions." );

			// Only four of the provider's Tables schema columns are built. TABLE_GUID,
			// DESCRIPTION, TABLE_PROPID, DATE_CREATED and DATE_MODIFIED are absent, so reading one
			// of them from a row throws ArgumentException.
			var table = new DataTable( "Tables" );
			table.Columns.Add( "TABLE_CATALOG", typeof( string ) );
			table.Columns.Add( "TABLE_SCHEMA", typeof( string ) );
			table.Columns.Add( "TABLE_NAME", typeof( string ) );
			table.Columns.Add( "TABLE_TYPE", typeof( string ) );

			var result = Sql.Run( this, "SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view') ORDER BY name", null, CommandBehavior.Default );
			foreach ( object[] row in result.Rows )
			{
				string name = (string)row[0];
				string type = name.StartsWith( "sqlite_", StringComparison.OrdinalIgnoreCase ) ? "SYSTEM TABLE" : ( (string)row[1] ).ToUpperInvariant();
				table.Rows.Add( DBNull.Value, DBNull.Value, name, type );
			}
			table.AcceptChanges();
			return table;
		}
	}

	//==================
	// OleDbTransaction
	//==================
	public sealed class OleDbTransaction
	{
		internal OleDbTransaction( OleDbConnection connection ) { Connection = connection; }

		// null once committed or rolled back, as in the real provider
		public OleDbConnection Connection { get; private set; }

		public void Commit() { End( "COMMIT" ); }
		public void Rollback() { End( "ROLLBACK" ); }

		private void End( string strSQL )
		{
			OleDbConnection conn = Connection;
			if ( conn == null || conn.m_transaction != this )
				throw new InvalidOperationException( "This OleDbTransaction has completed; it is no longer usable." );

			// SQLite may have rolled back by itself after some errors: nothing is left to end then.
			if ( raw.sqlite3_get_autocommit( conn.Handle ) == 0 )
				Sql.Exec( conn, strSQL );
			conn.m_transaction = null;
			Connection = null;
		}
	}

	//==============
	// OleDbCommand
	//==============
	public sealed class OleDbCommand
	{
		private readonly OleDbParameterCollection m_parameters = new OleDbParameterCollection();

		public OleDbConnection Connection { get; set; }
		public OleDbTransaction Transaction { get; set; }
		public string CommandText { get; set; }
		public OleDbParameterCollection Parameters { get { return m_parameters; } }

		public int ExecuteNonQuery()
		{
			return Run( "ExecuteNonQuery", CommandBehavior.Default ).Changes;
		}

		public object ExecuteScalar()
		{
			Sql.Result result = Run( "ExecuteScalar", CommandBehavior.Default );
			return result.Rows.Count > 0 && result.Names.Length > 0 ? result.Rows[0][0] : null;
		}

		public OleDbDataReader ExecuteReader( CommandBehavior behavior )
		{
			return new OleDbDataReader( Run( "ExecuteReader", behavior ) );
		}

		internal Sql.Result Run( string strMethod, CommandBehavior behavior )
		{
			if ( Connection == null )
				throw new InvalidOperationException( strMethod + ": Connection property has not been initialized." );
			if ( ! Connection.IsOpen )
				throw new InvalidOperationException( strMethod + " requires an open and available Connection. The connection's current state is closed." );
			if ( Transaction == null && Connection.m_transaction != null )
				throw new InvalidOperationException( strMethod + " requires the command to have a transaction when the connection assigned to the command is in a pending local transaction.  The Transaction property of the command has not been initialized." );
			if ( Transaction != null && Transaction != Connection.m_transaction )
				throw new InvalidOperationException( "The transaction is either not associated with the current connection or has been completed." );
			if ( string.IsNullOrWhiteSpace( CommandText ) )
				throw new InvalidOperationException( strMethod + ": CommandText property has not been initialized" );

			return Sql.Run( Connection, JetSql.Translate( CommandText ), m_parameters.m_list, behavior );
		}
	}

	//==========================
	// OleDbParameterCollection
	//==========================
	public sealed class OleDbParameterCollection : IEnumerable
	{
		internal readonly List<OleDbParameter> m_list = new List<OleDbParameter>();

		public int Count { get { return m_list.Count; } }

		public bool Contains( string value ) { return IndexOf( value ) >= 0; }

		public OleDbParameter this[ string parameterName ]
		{
			get
			{
				int n = IndexOf( parameterName );
				if ( n < 0 )
					throw new IndexOutOfRangeException( "An OleDbParameter with ParameterName '" + parameterName + "' is not contained by this OleDbParameterCollection." );
				return m_list[n];
			}
		}

		public OleDbParameter AddWithValue( string parameterName, object value )
		{
			var parameter = new OleDbParameter { ParameterName = parameterName, Value = value };
			m_list.Add( parameter );
			return parameter;
		}

		/// <summary>
		/// Unlike the provider's collection, this adds a null parameter, or one already held by
		/// another collection, without complaint; the provider refuses both with an exception.
		/// </summary>
		public OleDbParameter Add( OleDbParameter value ) { m_list.Add( value ); return value; }

		/// <summary>
		/// A parameter that is not in the list is passed over silently here, where the provider's
		/// collection throws ArgumentException.
		/// </summary>
		public void Remove( object value ) { m_list.Remove( (OleDbParameter)value ); }

		public void Clear() { m_list.Clear(); }

		public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }

		// the exact name first, then ignoring case, as the framework's collections look names up
		private int IndexOf( string name )
		{
			int n = m_list.FindIndex( p => p.ParameterName == name );
			return n >= 0 ? n : m_list.FindIndex( p => string.Equals( p.ParameterName, name, StringComparison.OrdinalIgnoreCase ) );
		}
	}

	//================
	// OleDbParameter
	//================
	public sealed class OleDbParameter
	{
		private string m_strName = "";

		public string ParameterName { get { return m_strName; } set { m_strName = value ?? ""; } }
		public object Value { get; set; }
	}

	//=================
	// OleDbDataReader
	//=================
	// The rows are read when the command runs; the reader only answers about them.
	public sealed class OleDbDataReader
	{
		private readonly Sql.Result m_result;
		private bool m_bClosed;

		internal OleDbDataReader( Sql.Result result ) { m_result = result; }

		public bool HasRows { get { return m_result.Rows.Count > 0; } }

		/// <summary>
		/// This only marks the reader closed. A reader run with CommandBehavior.CloseConnection
		/// does not close its connection here, as the provider's reader does.
		/// </summary>
		public void Close() { m_bClosed = true; }

		public DataTable GetSchemaTable()
		{
			if ( m_bClosed )
				throw new InvalidOperationException( "Invalid attempt to call GetSchemaTable when reader is closed." );

			// Ten schema columns are built. The provider's NumericPrecision, NumericScale,
			// ProviderType, IsUnique, IsReadOnly, IsRowVersion, BaseSchemaName and BaseCatalogName
			// are absent.
			var table = new DataTable( "SchemaTable" );
			table.Columns.Add( "ColumnName", typeof( string ) );
			table.Columns.Add( "ColumnOrdinal", typeof( int ) );
			table.Columns.Add( "ColumnSize", typeof( int ) );
			table.Columns.Add( "DataType", typeof( Type ) );
			table.Columns.Add( "IsLong", typeof( bool ) );
			table.Columns.Add( "AllowDBNull", typeof( bool ) );
			table.Columns.Add( "IsKey", typeof( bool ) );
			table.Columns.Add( "IsAutoIncrement", typeof( bool ) );
			table.Columns.Add( "BaseTableName", typeof( string ) );
			table.Columns.Add( "BaseColumnName", typeof( string ) );

			Sql.Result r = m_result;
			for ( int i = 0; i < r.Names.Length; ++i )
			{
				int nSize = JetTypes.Size( r.Decl[i], r.Types[i] );
				table.Rows.Add( r.Names[i], i, nSize, r.Types[i], nSize >= 65536, ! r.NotNull[i], r.Key[i], r.AutoInc[i],
				                (object)r.BaseTable[i] ?? DBNull.Value, (object)r.BaseColumn[i] ?? DBNull.Value );
			}
			table.AcceptChanges();
			return table;
		}
	}

	//==================
	// OleDbDataAdapter
	//==================
	public sealed class OleDbDataAdapter
	{
		private readonly OleDbCommand m_cmd;

		public OleDbDataAdapter( OleDbCommand selectCommand ) { m_cmd = selectCommand; }

		// Like DbDataAdapter.Fill: opens and closes a closed connection, adds the table and the missing
		// columns (typed), adds the rows as unchanged and returns how many.
		public int Fill( DataSet dataSet, string srcTable )
		{
			if ( m_cmd == null || m_cmd.Connection == null )
				throw new InvalidOperationException( "Fill: SelectCommand.Connection property has not been initialized." );

			OleDbConnection conn = m_cmd.Connection;
			bool bOpened = ! conn.IsOpen;
			if ( bOpened )
				conn.Open();
			try
			{
				Sql.Result r = m_cmd.Run( "Fill", CommandBehavior.Default );
				if ( r.Names.Length == 0 )
					return 0;

				DataTable table = dataSet.Tables.Contains( srcTable ) ? dataSet.Tables[ srcTable ] : dataSet.Tables.Add( srcTable );
				var columns = new DataColumn[ r.Names.Length ];
				var names = new HashSet<string>( StringComparer.OrdinalIgnoreCase );
				for ( int i = 0; i < columns.Length; ++i )
				{
					string name = r.Names[i];
					for ( int k = 1; ! names.Add( name ); ++k )
						name = r.Names[i] + k;
					columns[i] = table.Columns.Contains( name ) ? table.Columns[ name ] : table.Columns.Add( name, r.Types[i] );
				}

				foreach ( object[] values in r.Rows )
				{
					DataRow row = table.NewRow();
					for ( int i = 0; i < columns.Length; ++i )
						row[ columns[i] ] = values[i];
					table.Rows.Add( row );
					row.AcceptChanges();
				}
				return r.Rows.Count;
			}
			finally
			{
				if ( bOpened )
					conn.Close();
			}
		}
	}

	//================
	// OleDbException
	//================
	public sealed class OleDbException : DbException
	{
		private readonly OleDbErrorCollection m_errors;

		/// <summary>
		/// ErrorCode stays the generic E_FAIL that the base class sets, and the single error holds
		/// only the text. The provider gives the HRESULT, and each of its errors also carries
		/// NativeError, Source and SQLState.
		/// </summary>
		internal OleDbException( string message ) : base( message )
		{
			m_errors = new OleDbErrorCollection( new OleDbError( message ) );
		}

		public OleDbErrorCollection Errors { get { return m_errors; } }
	}

	public sealed class OleDbErrorCollection
	{
		private readonly OleDbError[] m_errors;

		internal OleDbErrorCollection( params OleDbError[] errors ) { m_errors = errors; }

		public int Count { get { return m_errors.Length; } }
		public OleDbError this[ int index ] { get { return m_errors[ index ]; } }
	}

	public sealed class OleDbError
	{
		internal OleDbError( string message ) { Message = message; }

		public string Message { get; private set; }
	}

	//=============================================================================
	// Sql: runs one statement on the connection's SQLite handle and reads it all
	//=============================================================================
	internal static class Sql
	{
		internal sealed class Result
		{
			public string[] Names, Decl, BaseTable, BaseColumn;
			public Type[] Types;
			public bool[] NotNull, Key, AutoInc;
			public readonly List<object[]> Rows = new List<object[]>();
			public int Changes = -1;
		}

		internal static OleDbException Error( sqlite3 db )
		{
			// The text is SQLite's wording, not Jet's, so a check made against the Access
			// provider's messages or error numbers does not match here.
			return new OleDbException( raw.sqlite3_errmsg( db ).utf8_to_string() );
		}

		internal static void Exec( OleDbConnection conn, string strSQL )
		{
			if ( raw.sqlite3_exec( conn.Handle, strSQL ) != raw.SQLITE_OK )
				throw Error( conn.Handle );
		}

		internal static Result Run( OleDbConnection conn, string strSQL, List<OleDbParameter> parameters, CommandBehavior behavior )
		{
			sqlite3 db = conn.Handle;
			sqlite3_stmt stmt;
			string strTail;
			if ( raw.sqlite3_prepare_v2( db, strSQL, out stmt, out strTail ) != raw.SQLITE_OK )
			{
				stmt?.Dispose();
				throw Error( db );
			}

			using ( stmt )
			{
				if ( stmt.IsInvalid )
					throw new OleDbException( "Command text was not set for the command object." );
				if ( ( strTail ?? "" ).Trim( ' ', '\t', '\r', '\n', ';' ).Length > 0 )
					throw new OleDbException( "Characters found after end of SQL statement." );

				var r = new Result();
				int nCols = raw.sqlite3_column_count( stmt );
				r.Names = new string[ nCols ]; r.Decl = new string[ nCols ];
				r.BaseTable = new string[ nCols ]; r.BaseColumn = new string[ nCols ];
				r.Types = new Type[ nCols ];
				r.NotNull = new bool[ nCols ]; r.Key = new bool[ nCols ]; r.AutoInc = new bool[ nCols ];
				for ( int i = 0; i < nCols; ++i )
				{
					r.Names[i] = raw.sqlite3_column_name( stmt, i ).utf8_to_string();
					r.Decl[i] = raw.sqlite3_column_decltype( stmt, i ).utf8_to_string();
					r.BaseTable[i] = raw.sqlite3_column_table_name( stmt, i ).utf8_to_string();
					r.BaseColumn[i] = raw.sqlite3_column_origin_name( stmt, i ).utf8_to_string();
					if ( r.BaseTable[i] != null && r.BaseColumn[i] != null )
					{
						string strType, strColl;
						int nNotNull, nKey, nAutoInc;
						if ( raw.sqlite3_table_column_metadata( db, raw.sqlite3_column_database_name( stmt, i ).utf8_to_string(), r.BaseTable[i], r.BaseColumn[i],
						                                        out strType, out strColl, out nNotNull, out nKey, out nAutoInc ) == raw.SQLITE_OK )
						{
							r.NotNull[i] = nNotNull != 0 || nKey != 0;
							r.Key[i] = nKey != 0;
							r.AutoInc[i] = nAutoInc != 0;
						}
					}
				}

				if ( ( behavior & CommandBehavior.SchemaOnly ) != 0 )
				{
					for ( int i = 0; i < nCols; ++i )
						r.Types[i] = JetTypes.Of( r.Decl[i] ) ?? typeof( object );
					return r;
				}

				Bind( stmt, parameters );

				long nBefore = raw.sqlite3_total_changes( db );
				int rc;
				while ( ( rc = raw.sqlite3_step( stmt ) ) == raw.SQLITE_ROW )
				{
					var values = new object[ nCols ];
					for ( int i = 0; i < nCols; ++i )
						values[i] = Value( stmt, i );
					if ( nCols > 0 )
						r.Rows.Add( values );
					if ( ( behavior & CommandBehavior.SingleRow ) != 0 && r.Rows.Count > 0 )
						break;
				}
				if ( rc != raw.SQLITE_ROW && rc != raw.SQLITE_DONE )
					throw Error( db );
				if ( raw.sqlite3_stmt_readonly( stmt ) == 0 )
					r.Changes = (int)( raw.sqlite3_total_changes( db ) - nBefore );

				for ( int i = 0; i < nCols; ++i )
				{
					r.Types[i] = JetTypes.Of( r.Decl[i] ) ?? JetTypes.OfValues( r.Rows, i );
					foreach ( object[] values in r.Rows )
						values[i] = JetTypes.Convert( values[i], r.Types[i] );
				}
				return r;
			}
		}

		// the ? in order take the parameters in order; names are only labels
		private static void Bind( sqlite3_stmt stmt, List<OleDbParameter> parameters )
		{
			int nCount = raw.sqlite3_bind_parameter_count( stmt );
			if ( ( parameters == null ? 0 : parameters.Count ) < nCount )
				throw new OleDbException( "No value given for one or more required parameters." );

			for ( int n = 1; n <= nCount; ++n )
			{
				// A true bool is bound as 1 rather than Jet's -1, so SQL that compares a YESNO
				// column with -1 finds nothing here; reading back, any non-zero value still gives
				// true. A decimal goes through double, so large CURRENCY values lose the exactness
				// Jet keeps.
				object value = parameters[ n - 1 ].Value;
				int rc;
				if ( value == null )
					throw new OleDbException( "Parameter ?_" + n + " has no default value." );
				else if ( value is DBNull )
					rc = raw.sqlite3_bind_null( stmt, n );
				else if ( value is bool )
					rc = raw.sqlite3_bind_int64( stmt, n, (bool)value ? 1 : 0 );
				else if ( value is DateTime )
					rc = raw.sqlite3_bind_text( stmt, n, JetTypes.Stamp( (DateTime)value ) );
				else if ( value is string || value is char || value is Guid )
					rc = raw.sqlite3_bind_text( stmt, n, value.ToString() );
				else if ( value is byte[] )
					rc = raw.sqlite3_bind_blob( stmt, n, (byte[])value );
				else if ( value is float || value is double || value is decimal )
					rc = raw.sqlite3_bind_double( stmt, n, System.Convert.ToDouble( value, CultureInfo.InvariantCulture ) );
				else if ( value is Enum || value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint || value is long )
					rc = raw.sqlite3_bind_int64( stmt, n, System.Convert.ToInt64( value, CultureInfo.InvariantCulture ) );
				else
					rc = raw.sqlite3_bind_text( stmt, n, System.Convert.ToString( value, CultureInfo.InvariantCulture ) );
				if ( rc != raw.SQLITE_OK )
					throw new OleDbException( "Parameter ?_" + n + ": " + raw.sqlite3_errstr( rc ).utf8_to_string() );
			}
		}

		private static object Value( sqlite3_stmt stmt, int i )
		{
			switch ( raw.sqlite3_column_type( stmt, i ) )
			{
				case raw.SQLITE_INTEGER: return raw.sqlite3_column_int64( stmt, i );
				case raw.SQLITE_FLOAT:   return raw.sqlite3_column_double( stmt, i );
				case raw.SQLITE_TEXT:    return raw.sqlite3_column_text( stmt, i ).utf8_to_string();
				case raw.SQLITE_BLOB:    return raw.sqlite3_column_blob( stmt, i ).ToArray();
				default:                 return DBNull.Value;
			}
		}
	}

	//=====================================================
	// JetTypes: the .NET type Jet gives a declared type
	//=====================================================
	internal static class JetTypes
	{
		// how DateTime is stored (text; what Microsoft.Data.Sqlite writes too)
		private static readonly Regex s_stamp = new Regex( @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d{1,7})?$" );

		internal static string Stamp( DateTime value )
		{
			return value.ToString( "yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture );
		}

		private static string Word( string decl )
		{
			string s = decl.Trim().ToUpperInvariant();
			int n = s.IndexOfAny( new[] { '(', ' ' } );
			return n >= 0 ? s.Substring( 0, n ) : s;
		}

		internal static bool IsText( string word )
		{
			switch ( word )
			{
				case "TEXT": case "VARCHAR": case "CHAR": case "CHARACTER": case "STRING": case "ALPHANUMERIC":
				case "NCHAR": case "NVARCHAR": case "NTEXT": case "MEMO": case "LONGTEXT": case "LONGCHAR": case "NOTE":
					return true;
			}
			return false;
		}

		// null: no declared type (an expression), or one that says nothing; then the values decide
		internal static Type Of( string decl )
		{
			if ( string.IsNullOrWhiteSpace( decl ) )
				return null;

			string word = Word( decl );
			if ( IsText( word ) )
				return typeof( string );
			switch ( word )
			{
				case "COUNTER": case "AUTOINCREMENT": case "IDENTITY": case "INTEGER": case "INT": case "LONG": case "INTEGER4": case "INT4":
					return typeof( int );
				case "SHORT": case "SMALLINT": case "INTEGER2": case "INT2":
					return typeof( short );
				case "BYTE": case "TINYINT": case "INTEGER1":
					return typeof( byte );
				case "BIT": case "YESNO": case "BOOLEAN": case "BOOL": case "LOGICAL": case "LOGICAL1":
					return typeof( bool );
				case "DOUBLE": case "FLOAT": case "FLOAT8": case "NUMBER": case "IEEEDOUBLE":
					return typeof( double );
				case "REAL": case "SINGLE": case "FLOAT4": case "IEEESINGLE":
					return typeof( float );
				case "CURRENCY": case "MONEY": case "DECIMAL": case "NUMERIC": case "DEC":
					return typeof( decimal );
				case "DATETIME": case "DATE": case "TIME": case "TIMESTAMP":
					return typeof( DateTime );
				case "GUID": case "UNIQUEIDENTIFIER":
					return typeof( Guid );
				case "BINARY": case "VARBINARY": case "LONGBINARY": case "OLEOBJECT": case "GENERAL": case "IMAGE": case "BLOB":
					return typeof( byte[] );
			}

			// SQLite's own rules for a name it does not know
			string s = decl.ToUpperInvariant();
			if ( s.Contains( "INT" ) ) return typeof( int );
			if ( s.Contains( "CHAR" ) || s.Contains( "CLOB" ) || s.Contains( "TEXT" ) ) return typeof( string );
			if ( s.Contains( "BLOB" ) ) return typeof( byte[] );
			if ( s.Contains( "REAL" ) || s.Contains( "FLOA" ) || s.Contains( "DOUB" ) ) return typeof( double );
			return null;
		}

		// an expression's type from its values: integers as Int32, our DateTime text as DateTime
		internal static Type OfValues( List<object[]> rows, int i )
		{
			Type type = null;
			foreach ( object[] values in rows )
			{
				object v = values[i];
				Type t;
				if ( v is DBNull ) continue;
				else if ( v is long ) t = (long)v >= int.MinValue && (long)v <= int.MaxValue ? typeof( int ) : typeof( long );
				else if ( v is double ) t = typeof( double );
				else if ( v is string ) t = s_stamp.IsMatch( (string)v ) ? typeof( DateTime ) : typeof( string );
				else t = typeof( byte[] );

				if ( type == null || type == t ) type = t;
				else if ( ( type == typeof( int ) || type == typeof( long ) || type == typeof( double ) ) && ( t == typeof( int ) || t == typeof( long ) || t == typeof( double ) ) )
					type = type == typeof( double ) || t == typeof( double ) ? typeof( double ) : typeof( long );
				else return typeof( object );
			}
			return type ?? typeof( object );
		}

		// a SQLite value (long, double, string, byte[], DBNull) as the Jet type
		internal static object Convert( object v, Type type )
		{
			if ( v is DBNull || type == typeof( object ) || v.GetType() == type )
				return v;
			try
			{
				if ( type == typeof( DateTime ) )
					return v is string ? DateTime.Parse( (string)v, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces )
					                   : DateTime.FromOADate( System.Convert.ToDouble( v, CultureInfo.InvariantCulture ) ); // Jet's number of a date
				if ( type == typeof( bool ) )
					return v is string && ! Regex.IsMatch( (string)v, @"^\s*[-+]?[\d.]+\s*$" ) ? bool.Parse( ( (string)v ).Trim() )
					                                                                         : System.Convert.ToDouble( v, CultureInfo.InvariantCulture ) != 0;
				if ( type == typeof( Guid ) )
					return v is byte[] ? new Guid( (byte[])v ) : new Guid( v.ToString() );
				if ( type == typeof( byte[] ) )
					return Encoding.UTF8.GetBytes( System.Convert.ToString( v, CultureInfo.InvariantCulture ) );
				if ( v is byte[] )
					return type == typeof( string ) ? (object)Encoding.UTF8.GetString( (byte[])v ) : throw new InvalidCastException( "binary data" );
				return System.Convert.ChangeType( v, type, CultureInfo.InvariantCulture );
			}
			catch ( Exception ex ) when ( ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException )
			{
				throw new OleDbException( "Data type mismatch: '" + v + "' is not a " + type.Name + " (" + ex.Message + ")" );
			}
		}

		// Jet's ColumnSize
		internal static int Size( string decl, Type type )
		{
			if ( type == typeof( string ) || type == typeof( byte[] ) )
			{
				// The size is only reported, not enforced. SQLite stores a longer string in a
				// TEXT(50) column, where Jet refuses a value that does not fit.
				Match m = Regex.Match( decl ?? "", @"\(\s*(\d+)" );
				if ( m.Success ) return int.Parse( m.Groups[1].Value, CultureInfo.InvariantCulture );
				string word = decl == null ? "" : Word( decl );
				if ( type == typeof( byte[] ) ) return word == "BINARY" || word == "VARBINARY" ? 510 : 1073741823;
				return word == "MEMO" || word == "LONGTEXT" || word == "LONGCHAR" || word == "NOTE" || word == "NTEXT" ? 536870910 : 255;
			}
			if ( type == typeof( int ) || type == typeof( float ) ) return 4;
			if ( type == typeof( short ) || type == typeof( bool ) ) return 2;
			if ( type == typeof( byte ) ) return 1;
			if ( type == typeof( double ) || type == typeof( DateTime ) || type == typeof( long ) ) return 8;
			if ( type == typeof( decimal ) ) return decl != null && Word( decl ) == "CURRENCY" ? 8 : 16;
			if ( type == typeof( Guid ) ) return 16;
			return -1;
		}
	}

	//=====================================================
	// JetSql: the Jet SQL that 003 writes, in SQLite's
	//=====================================================
	internal static class JetSql
	{
		private enum Kind { Space, Word, Quoted, Punct }

		private sealed class Token
		{
			public Kind Kind;
			public string Text;
			public bool Is( string word ) { return Kind == Kind.Word && string.Equals( Text, word, StringComparison.OrdinalIgnoreCase ); }
			public bool IsPunct( char c ) { return Kind == Kind.Punct && Text.Length > 0 && Text[0] == c; }
		}

		private static List<Token> Lex( string sql )
		{
			var tokens = new List<Token>();
			int i = 0;
			while ( i < sql.Length )
			{
				int start = i;
				char c = sql[i];
				Kind kind;
				if ( char.IsWhiteSpace( c ) )
				{
					kind = Kind.Space;
					while ( i < sql.Length && char.IsWhiteSpace( sql[i] ) ) ++i;
				}
				else if ( char.IsLetterOrDigit( c ) || c == '_' || c == '@' )
				{
					kind = Kind.Word;
					while ( i < sql.Length && ( char.IsLetterOrDigit( sql[i] ) || sql[i] == '_' || sql[i] == '@' ) ) ++i;
				}
				else if ( c == '\'' || c == '"' || c == '[' || c == '`' )
				{
					kind = Kind.Quoted;
					char close = c == '[' ? ']' : c;
					for ( ++i; i < sql.Length; ++i )
					{
						if ( sql[i] != close ) continue;
						if ( close != ']' && i + 1 < sql.Length && sql[ i + 1 ] == close ) { ++i; continue; } // '' inside '...'
						++i;
						break;
					}
				}
				else
				{
					kind = Kind.Punct;
					++i;
				}
				tokens.Add( new Token { Kind = kind, Text = sql.Substring( start, i - start ) } );
			}
			return tokens;
		}

		private static int Next( List<Token> tokens, int i )
		{
			for ( ++i; i < tokens.Count && tokens[i].Kind == Kind.Space; ++i ) { }
			return i;
		}

		private static bool At( List<Token> tokens, int i, string word ) { return i < tokens.Count && tokens[i].Is( word ); }

		private static string Name( Token token )
		{
			string s = token.Text;
			if ( token.Kind == Kind.Quoted && s.Length >= 2 ) s = s.Substring( 1, s.Length - 2 );
			return s.ToLowerInvariant();
		}

		internal static string Translate( string sql )
		{
			List<Token> tokens = Lex( sql );
			var after = new Dictionary<int, string>(); // text to put after token n

			for ( int i = 0; i < tokens.Count; ++i )
			{
				if ( tokens[i].Is( "@@IDENTITY" ) )
					tokens[i].Text = "last_insert_rowid()";

				// SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n, at the end of that SELECT
				if ( ! tokens[i].Is( "SELECT" ) )
					continue;
				int nTop = Next( tokens, i );
				if ( At( tokens, nTop, "DISTINCT" ) || At( tokens, nTop, "ALL" ) )
					nTop = Next( tokens, nTop );
				int nCount = Next( tokens, nTop );
				int nLimit;
				// TOP n PERCENT is left as written, and SQLite then rejects it as a syntax error,
				// where Jet returns that share of the rows.
				if ( ! At( tokens, nTop, "TOP" ) || nCount >= tokens.Count || tokens[ nCount ].Kind != Kind.Word
				     || ! int.TryParse( tokens[ nCount ].Text, NumberStyles.None, CultureInfo.InvariantCulture, out nLimit ) || At( tokens, Next( tokens, nCount ), "PERCENT" ) )
					continue;
				for ( int k = nTop; k <= nCount; ++k )
					tokens[k].Text = "";

				int nEnd = i, nDepth = 0;
				for ( int k = i + 1; k < tokens.Count; ++k )
				{
					if ( tokens[k].IsPunct( '(' ) ) ++nDepth;
					else if ( tokens[k].IsPunct( ')' ) && --nDepth < 0 ) break;
					else if ( tokens[k].IsPunct( ';' ) && nDepth == 0 ) break;
					if ( tokens[k].Kind != Kind.Space ) nEnd = k;
				}
				// LIMIT stops at exactly n rows, while Jet's TOP n with ORDER BY also returns
				// every row tied with the last one. For example, TOP 2 over prices 5, 7, 7 gives
				// three rows in Jet and two here.
				after[ nEnd ] = ( after.ContainsKey( nEnd ) ? after[ nEnd ] : "" ) + " LIMIT " + nLimit;
			}

			int nTable = Next( tokens, -1 );
			if ( At( tokens, nTable, "CREATE" ) && At( tokens, Next( tokens, nTable ), "TABLE" ) )
				CreateTable( tokens, after );

			// Only TOP, @@IDENTITY and CREATE TABLE are rewritten. Jet's & concatenation reaches
			// SQLite as its bitwise AND, and #date# literals are passed on unchanged.
			var sb = new StringBuilder();
			for ( int i = 0; i < tokens.Count; ++i )
			{
				sb.Append( tokens[i].Text );
				string s;
				if ( after.TryGetValue( i, out s ) ) sb.Append( s );
			}
			return sb.ToString();
		}

		// CREATE TABLE: COUNTER / AUTOINCREMENT columns become INTEGER PRIMARY KEY AUTOINCREMENT (SQLite then
		// numbers them), text columns compare ignoring case as in Jet (COLLATE NOCASE); other types keep their name.
		private static void CreateTable( List<Token> tokens, Dictionary<int, string> after )
		{
			int nOpen = tokens.FindIndex( t => t.IsPunct( '(' ) );
			if ( nOpen < 0 )
				return;

			// the definitions between the outer parentheses, each as the indexes of its tokens (no spaces)
			var defs = new List<List<int>>();
			var commas = new List<int>();  // the comma before each definition (-1 for the first)
			var def = new List<int>();
			int nDepth = 0;
			commas.Add( -1 );
			for ( int k = nOpen + 1; k < tokens.Count; ++k )
			{
				Token t = tokens[k];
				if ( t.IsPunct( '(' ) ) ++nDepth;
				else if ( t.IsPunct( ')' ) && --nDepth < 0 ) break;
				if ( nDepth == 0 && t.IsPunct( ',' ) ) { defs.Add( def ); def = new List<int>(); commas.Add( k ); continue; }
				if ( t.Kind != Kind.Space ) def.Add( k );
			}
			defs.Add( def );

			string strCounter = null;
			foreach ( List<int> d in defs )
			{
				if ( d.Count < 2 || tokens[ d[0] ].Is( "CONSTRAINT" ) || tokens[ d[0] ].Is( "PRIMARY" ) || tokens[ d[0] ].Is( "UNIQUE" )
				     || tokens[ d[0] ].Is( "FOREIGN" ) || tokens[ d[0] ].Is( "CHECK" ) )
					continue;

				Token type = tokens[ d[1] ];
				if ( type.Is( "COUNTER" ) || type.Is( "AUTOINCREMENT" ) || type.Is( "IDENTITY" ) )
				{
					strCounter = Name( tokens[ d[0] ] );
					type.Text = "INTEGER PRIMARY KEY AUTOINCREMENT";
					int n = 2;
					// The seed and increment are dropped, and SQLite numbers from 1 in steps of 1.
					// So COUNTER(100, 10) gives 1, 2, 3 here instead of Jet's 100, 110, 120.
					if ( n < d.Count && tokens[ d[n] ].IsPunct( '(' ) ) // COUNTER(seed, increment)
					{
						while ( n < d.Count && ! tokens[ d[n] ].IsPunct( ')' ) ) tokens[ d[ n++ ] ].Text = "";
						if ( n < d.Count ) tokens[ d[ n++ ] ].Text = "";
					}
					for ( ; n < d.Count; ++n ) // its own [CONSTRAINT name] PRIMARY KEY goes: it is said above
					{
						if ( tokens[ d[n] ].Is( "CONSTRAINT" ) && n + 2 < d.Count && tokens[ d[ n + 2 ] ].Is( "PRIMARY" ) )
							tokens[ d[n] ].Text = tokens[ d[ n + 1 ] ].Text = "";
						else if ( tokens[ d[n] ].Is( "PRIMARY" ) && n + 1 < d.Count && tokens[ d[ n + 1 ] ].Is( "KEY" ) )
							tokens[ d[n] ].Text = tokens[ d[ n + 1 ] ].Text = "";
					}
				}
				else if ( type.Kind == Kind.Word && JetTypes.IsText( type.Text.ToUpperInvariant() ) && ! d.Exists( n => tokens[n].Is( "COLLATE" ) ) )
				{
					// NOCASE folds only the ASCII letters A to Z, so É and é still compare unequal
					// here, unlike in Jet.
					after[ d[ d.Count - 1 ] ] = ( after.ContainsKey( d[ d.Count - 1 ] ) ? after[ d[ d.Count - 1 ] ] : "" ) + " COLLATE NOCASE";
				}
			}

			// a table constraint PRIMARY KEY (counter) would make a second primary key: drop it
			if ( strCounter == null )
				return;
			for ( int n = 0; n < defs.Count; ++n )
			{
				List<int> d = defs[n];
				int p = d.FindIndex( k => tokens[k].Is( "PRIMARY" ) );
				if ( p < 0 || ! ( p == 0 || tokens[ d[0] ].Is( "CONSTRAINT" ) ) || d.Count != p + 5
				     || ! tokens[ d[ p + 2 ] ].IsPunct( '(' ) || Name( tokens[ d[ p + 3 ] ] ) != strCounter )
					continue;
				foreach ( int k in d ) tokens[k].Text = "";
				if ( commas[n] >= 0 ) tokens[ commas[n] ].Text = "";
				else if ( n + 1 < commas.Count ) tokens[ commas[ n + 1 ] ].Text = "";
			}
		}
	}
}
