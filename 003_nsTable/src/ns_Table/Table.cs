/*
 * Reflection helpers for record classes, and the abstract table API built on them. A subclass of
 * _FIELDS declares public fields marked with the NotEmpty, Uppercase, MaxLen, Number and Editor
 * attributes; set<T> fills those fields from a DataRow, validate<T> checks and rewrites them, and
 * Edit<T> turns the attributes into FieldEdit descriptions. ITable<_Database> keeps the table
 * name, an optional unique field and the DataSet that receives results, and feeds parameter() from
 * a DataTable row, from XML or from an object's fields, leaving storage and SQL to subclasses.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Data;
using System.Collections.Generic;

namespace ns_Table
{
	//=====================
	// _PROPRIETATI_GET 
	//=====================
	public class _PROPRIETATI_GET
	{
		protected BitArray m_bits;
		
		public _PROPRIETATI_GET( int nPROPRIETATI )
		{
			// A BitArray built from one int has 32 bits, with bit 0 the least significant: 5 sets
			// bits 0 and 2.
			m_bits = new BitArray( new int[1]{ nPROPRIETATI } );
		}
	}
	
	//=====================
	// _PROPRIETATI_SET 
	//=====================
	public class _PROPRIETATI_SET
	{
		protected BitArray m_bits = new BitArray( new int[1] );
		
		public int PROPRIETATI
		{ 
			// Packs the 32 bits back into an int, the reverse of the _PROPRIETATI_GET constructor;
			// all bits start false, so an untouched instance yields 0.
			get { int [] n = new int[ 1 ]; m_bits.CopyTo( n, 0 ); return n[0]; } 
		}
	}
	
	//====================
	// _FIELDS
	//====================
	public abstract class _FIELDS
	{
		protected string m_strError = "";
		protected string m_strField = "";
		
		protected _FIELDS()
		{
		}
		
		//------
		// set 
		//------
		public void set<T>( DataRow row )
		{
			// Fields are read from T but set on this, so T must be this object's type or a type
			// whose fields it has. Only fields with a same-named column are copied, and each
			// value's runtime type must be assignable to the field or SetValue throws.
			FieldInfo[] fields = typeof( T ).GetFields();
			foreach ( FieldInfo field in fields )
			{
				if ( row.Table.Columns.Contains( field.Name ) && row[ field.Name ] != null )
				{
					// A DBNull column sets a DateTime field to DateTime_Extensions.Null; for any
					// other field type DBNull is skipped and the field keeps its current value.
					if ( row[ field.Name ] is DBNull && field.FieldType == typeof(DateTime) )
						field.SetValue( this, DateTime_Extensions.Null );
					else if ( !( row[ field.Name ] is DBNull ) )
						field.SetValue( this, row[ field.Name ] );
				}
			}
		}
		
		//-----------------
		// validate 
		//-----------------
		public virtual bool validate<T>( bool bForceValidation = false )
		{
			// Checks run field by field in the order GetFields returns them and stop at the first
			// failure, recording its message and field name; fields handled before that failure
			// may already have been uppercased or truncated.
			m_strField = m_strError = "";
			
			FieldInfo[] fields = typeof( T ).GetFields();
			foreach ( FieldInfo field in fields )
			{			
				//--not empty-----------
				object[] attributes = field.GetCustomAttributes( typeof( NotEmptyAttribute ), false );
				if ( attributes.Length > 0 )
				{
					// NotEmpty, Uppercase and MaxLen read the value with a string cast, so they
					// fit only string fields.
					string strValue = (string)field.GetValue( this );
					if ( strValue.Trim() == string.Empty )
					{
						m_strError = "Introduceti " + ( m_strField = field.Name );
						return false;
					}
				}

				//--uppercase-----------
				attributes = field.GetCustomAttributes( typeof( UppercaseAttribute ), false );
				if ( attributes.Length > 0 )
				{
					string strValue = (string) field.GetValue( this );
					field.SetValue( this, strValue.ToUpper() );
				}
				
				//--maximum length-----------
				attributes = field.GetCustomAttributes( typeof( MaxLenAttribute ), false );
				if ( attributes.Length > 0 )
				{
					MaxLenAttribute attribute = (MaxLenAttribute)attributes[0];
					int nMaxLen = attribute;
					
					string strValue = (string)field.GetValue( this );
					// Example with MaxLen(5) and "ABCDEFG": with bForceValidation the field
					// becomes "ABCDE" and checking continues; without it the call returns false
					// with the maximum-5 message.
					if ( strValue.Length > nMaxLen )
					{
						if ( bForceValidation )
						{
							field.SetValue( this, strValue.Substring( 0, nMaxLen ) );
						}
						else
						{
							m_strError = "Introduceti maximum " + nMaxLen + " caractere pentru " + ( m_strField = field.Name );
							return false;
						}
					}				
				}
			}
			return true;
		}

		//--------------------
		// error_text - Get 
		//--------------------
		public string error_text()
		{
			return m_strError;
		}

		//--------------------
		// field_name - Get 
		//--------------------
		public string field_name()
		{
			return m_strField;
		}
		
		//--------
		// Edit 
		//--------
		public FieldEdit[] Edit<T>()
		{
			List<FieldEdit> listEdit = new List<FieldEdit>();
			
			FieldInfo[] fields = typeof( T ).GetFields();
			foreach ( FieldInfo field in fields )
			{
				//--Editor-----------
				object[] attributes = field.GetCustomAttributes( typeof( EditorAttribute ), false );
				// Fields without an Editor attribute are left out of the result.
				if ( attributes.Length == 0 )
					continue;
				EditorAttribute attributeEditor = (EditorAttribute)attributes[0];

				var edit = new FieldEdit();
				// The implicit conversion turns the editor kind into its enum name, so a number
				// editor on field Price gives "numberPrice".
				edit.strFieldName = attributeEditor + field.Name;

				//--MaxLen-----------
				attributes = field.GetCustomAttributes( typeof( MaxLenAttribute ), false );
				if ( attributes.Length > 0 )
				{
					MaxLenAttribute attributeMaxLen = (MaxLenAttribute)attributes[0];
					// Uses MaxLenAttribute's implicit int conversion; nMaxLen stays 0 when the
					// field has no MaxLen, and number stays null without a Number attribute.
					edit.nMaxLen = attributeMaxLen;
				}
				
				//--Uppercase-----------
				attributes = field.GetCustomAttributes( typeof( UppercaseAttribute ), false );
				if ( attributes.Length > 0 )
				{
					edit.bUppercase = true;
				}

				//--Number-----------
				attributes = field.GetCustomAttributes( typeof( NumberAttribute ), false );
				if ( attributes.Length > 0 )
				{
					NumberAttribute attributeNumber = (NumberAttribute)attributes[0];
					edit.number = new FieldEdit._number();
					edit.number.nCifre = attributeNumber.nCifre;
					edit.number.nZecimale = attributeNumber.nZecimale;
				}
				
				listEdit.Add( edit );
			}

			return listEdit.ToArray();
		}
		
		//-----------------
		// default_value
		//-----------------
		public static object default_value( Type type )
		{
			// DateTime gets DateTime_Extensions.Null rather than default(DateTime); other value
			// types get their zero value (0, false) and reference types get null.
			if ( type == typeof( DateTime ) )
				return DateTime_Extensions.Null;
				
	        if (type.IsValueType)
	            return Activator.CreateInstance(type);

	        return null;
		}
	}
	
	//================
	// FieldEdit
	//================
	public class FieldEdit
	{
		public string strFieldName = "";
		public int nMaxLen;
		public bool bUppercase;
		public _number number;
		
		public class _number
		{
			public int nCifre;
			public int nZecimale;
		}
	}

	//==========================
	// NotEmptyAttribute
	//==========================
	[AttributeUsage( AttributeTargets.Field )]
	public class NotEmptyAttribute : Attribute
	{
		public NotEmptyAttribute() {}
	}

	//===========
	// MaxLen
	//===========
	[AttributeUsage( AttributeTargets.Field )]
	public class MaxLenAttribute : Attribute
	{
		int m_nMaxLen;
		
		public MaxLenAttribute( int nMaxLen )
		{
			m_nMaxLen = nMaxLen;
		}
		
		public static implicit operator int( MaxLenAttribute attributeMaxLen )
		{
			return attributeMaxLen.m_nMaxLen;
		}
	}

	//============
	// Uppercase
	//============
	[AttributeUsage( AttributeTargets.Field )]
	public class UppercaseAttribute : Attribute
	{
		public UppercaseAttribute() {}
	}

	//-------
	// Number
	//-------
	[AttributeUsage( AttributeTargets.Field )]
	public class NumberAttribute : Attribute
	{
		int m_nCifre;
		int m_nZecimale;
		
		public NumberAttribute( int nCifre = 0, int nZecimale = 0 )
		{
			m_nCifre = nCifre;
			m_nZecimale = nZecimale;
		}
		
		public int nCifre { get { return m_nCifre; } }
		public int nZecimale { get { return m_nZecimale; } }
	}

	//=============
	// Editor
	//=============
	[AttributeUsage( AttributeTargets.Field )]
	public class EditorAttribute : Attribute
	{
		public enum EDITOR { text = 0, number, combo };
		EDITOR m_eEditor;

		public EditorAttribute( EDITOR eEditor  = EDITOR.text )
		{
			m_eEditor = eEditor;
		}

		public static implicit operator string( EditorAttribute editor )
		{
			return editor.m_eEditor.ToString();
		}
	}

	//====================
	// TABLE																												<-- TABLE
	//====================
	public abstract class ITable<_Database>
	{
		private readonly _Database m_database;
		private readonly string m_strTableName;
        private readonly string m_strFieldUnique;

		private DataSet m_dataset = new DataSet();
		
		//---------
		// Table
		//---------
		protected ITable( _Database database, string strTableName = null, string strFieldUnique = null )
		{
			m_database = database;
			// Without an explicit name the table is named after the concrete subclass, so a class
			// Client maps to table Client.
			m_strTableName = ( strTableName != null ? strTableName : this.GetType().Name );
            m_strFieldUnique = strFieldUnique;
		}
		
		//--------------
		// database - Get
		//--------------
		protected _Database database { get { return m_database; } }
		
		//---------------
		// tablename - Get 
		//---------------
		public string tablename { get { return m_strTableName; } }

		//---------------
		// datasetResponse - Get 
		//---------------
		protected DataSet datasetResponse { get { return m_dataset; } set { m_dataset = value; } }

		//---------------
		// tableResponse - Get 
		//---------------
		public DataTable tableResponse
		{
			get 
			{
				// With no result yet, a new detached empty table is returned, so callers can read
				// Rows.Count without a null check.
				if ( datasetResponse.Tables.Count <= 0 ) 
					return new DataTable();

				return datasetResponse.Tables[0];
			}
		}
		
		//---------------------
		// tableResponseXML - Get 
		//---------------------
		public string tableResponseXML
		{
			get 
			{
				System.IO.StringWriter writer = new System.IO.StringWriter();
				
				// The schema is written along with the data, which parametersXML needs in order to
				// read it back with ReadSchema.
				m_dataset.WriteXml( writer, XmlWriteMode.WriteSchema );
								
				return writer.ToString();
			}
		}

		//--------------
		// clear_response 
		//--------------
		public void clear_response()
		{
			// Only the columns of the first table are removed; the DataSet and any other tables
			// stay.
			if ( m_dataset.Tables.Count > 0 )
				tableResponse.Columns.Clear();
		}

		//--------------
		// fieldResponse 
		//--------------
		public object fieldResponse( string strFieldName )
		{
			// Reads row 0 of the first table, so an earlier get, find or query must have returned
			// at least one row.
			return tableResponse.Rows[0][ tableResponse.Columns[ strFieldName ] ];
		}
		
		//--------------
		// fieldunique 
		//--------------
		protected string fieldunique
		{
			get { return m_strFieldUnique; }
		}
		
		//----------
		// abstract 
		//----------
		public abstract void parameter( string strParamName, object o );
		public abstract void parameter( int nParam, object o );
		public abstract void parameters_clear();
		public abstract int insert();
		public abstract int update( int nID );
		public abstract int delete( int nID );
		public abstract bool get( int nID );
		public abstract int find();
		public abstract bool exist( bool bAND = true );
		public abstract int select( string strFieldOrder = null );
		public abstract int count();
		public abstract int query( string strSQL );
		public abstract int command( string strCommand );
		public abstract int schema();
		
		//-----
		// parametersTable 
		//-----
		public void parametersTable( DataTable datatable )
		{
			foreach ( DataColumn datacolumn in datatable.Columns ) 
			{
				// Only the first row is used; each column name becomes a parameter name carrying
				// that row's value.
				parameter( datacolumn.ColumnName, datatable.Rows[0][datacolumn] );
			}
		}
		
		//----------
		// parametersXML
		//----------
		public void parametersXML( string strXML )
		{
			DataSet dataset = new DataSet();
			dataset.ReadXml( new System.IO.StringReader( strXML ), XmlReadMode.ReadSchema );
				
			DataTable datatable = dataset.Tables[0];
			
			parametersTable( datatable );
		}

		//-------------
		// parameters 
		// um.-- o trebuie sa aiba proprietati sau campuri intregi sau strring-uri
		//-------------
		public void parameters( object o, bool bOnlyPublic = false )
		{
			// DeclaredOnly skips fields inherited from base classes; bOnlyPublic drops non-public
			// fields from the set.
			FieldInfo[] fields = o.GetType().GetFields( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | ( bOnlyPublic ? 0 : BindingFlags.NonPublic ) );
			foreach ( FieldInfo field in fields )
			{
				// A DateTime for which is_null() is true is passed as null, which
				// DbCommand.parameter later turns into DBNull.
				if ( field.FieldType == typeof( DateTime ) && ((DateTime)field.GetValue( o )).is_null() )
					parameter( field.Name, null );
				else
					parameter( field.Name, field.GetValue( o ) );
			}
		}
	}
}
