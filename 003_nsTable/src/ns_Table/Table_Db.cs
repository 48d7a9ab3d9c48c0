/*
 * Carries out the ITable operations against a Database. Values set with parameter() are kept in a
 * Hashtable, and each operation creates a fresh command object that owns its own connection,
 * copies the stored values into it and runs one statement. Reads land in the inherited
 * datasetResponse, and when a unique field is configured, insert and update first check for a
 * clashing row and return -1 instead of writing.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace ns_Db
{
    using ns_Table;

    //====================
    // TABLE																												<-- TABLE
    //====================
    public class DbTable : ITable<Database>
    {
        /// <summary>
        /// Keyed by field name, or by the number as text for the int overload (2 becomes "2");
        /// setting a key again overwrites its value.
        /// </summary>
        private readonly Hashtable m_parameters = new Hashtable();

        //-----------
        // DbTable
        //-----------
        public DbTable( Database database, string strTableName = null, string strFieldUnique = null) : base( database, strTableName, strFieldUnique)
        {
        }

        //-----------
        // parameter
        //-----------
        public override void parameter( string strParamName, object o )
        {
            if ( m_parameters.Contains( strParamName ) )
                m_parameters[ strParamName ] = o;
            else	
                m_parameters.Add( strParamName, o );
        }
        
        //-----------
        // parameter
        //-----------
        public override void parameter( int nParam, object o )
        {
            if ( m_parameters.Contains( nParam.ToString() ) )
                m_parameters[ nParam.ToString() ] = o;
            else	
                m_parameters.Add( nParam.ToString(), o );
        }
        
        //------------------
        // parameters_clear
        //------------------
        public override void parameters_clear()
        {
            m_parameters.Clear();
        }
        
        //----------
        // parameters
        //----------
        void parameters( DbCommand dbCommand )
        {
            // Entries are copied in Hashtable enumeration order, not in the order parameter() was
            // called; generated SQL follows that same order, and ? markers in SQL passed to query
            // or command are bound in it too.
            foreach ( DictionaryEntry de in m_parameters )
            {
                dbCommand.parameter( de.Key.ToString(), de.Value );
            }
        }

        //-----
        // insert 						un INSERT: daca avem unique-ul nu inserez si intorc -1
        //-----
        public override int insert()
        {
            if ( fieldunique != null )
            {
                TableLookup lookup = new TableLookup( database, tablename );
                // Any existing row holding the stored unique value makes insert return -1 without
                // writing; otherwise the result is the new row's identity from TableWrite.insert.
                lookup.parameter( fieldunique, m_parameters[ fieldunique ] );
                if ( lookup.exist_record() )
                    return -1;
            }

            TableWrite write = new TableWrite( database, tablename );
            parameters( write );
            return write.insert();
        }

        //-----
        // update 						un UPDATE: daca avem unique-ul nu updatez si intorc -1
        //-----
        public override int update( int nID )
        {
            if ( fieldunique != null )
            {
                TableLookup lookup = new TableLookup( database, tablename );
                // Parameters are added in the order of the explicit clause's markers, unique value
                // first and then ID, so only a different row than nID counts as a clash.
                lookup.parameter( fieldunique, m_parameters[ fieldunique ] );
                lookup.parameter( "ID", nID );
                if ( lookup.exist_record( "( " + fieldunique + " = ? ) AND ( ID <> ? )" ) )
                    return -1;
            }
            
            TableWrite write = new TableWrite( database, tablename );
            parameters( write );
            return write.update( nID );
        }
        
        //-----
        // delete
        //-----
        public override int delete( int nID )
        {
            TableWrite tableWrite = new TableWrite( database, tablename );
            return tableWrite.delete( nID );
        }
        
        //------
        // get 						un SELECT daca ID=*ID
        //------
        public override bool get( int nID )
        {
            // datasetResponse is cleared and refilled; the result is true when a row with that ID
            // was found.
            DbReader reader = new DbReader( database, datasetResponse );
            return reader.read_record( tablename, nID ) > 0;
        }
        
        //------
        // find 						un SELECT daca campurile sunt egale si in AND
        //------
        public override int find()
        {
            DbReader reader = new DbReader( database, datasetResponse );
            parameters( reader );
            return reader.read_record( tablename );
        }
        
        //-------
        // exist 						un SELECT daca campurile sunt egale, in AND sau OR
        //------
        public override bool exist( bool bAND = true )
        {
            TableLookup lookup = new TableLookup( database, tablename );
            parameters( lookup );
            return lookup.exist_record( bAND ? TableLookup.WHERE_OPERATOR.AND : TableLookup.WHERE_OPERATOR.OR );
        }
        
        //-------
        // select
        //-------
        public override int select( string strFieldOrder = null )
        {
            DbReader reader = new DbReader( database, datasetResponse );
            // When a unique field is configured it decides the sort order and strFieldOrder is
            // ignored.
            return reader.read_table( tablename, fieldunique != null ? fieldunique : strFieldOrder );
        }
        
        //--------
        // count 						un COUNT simplu
        //--------
        public override int count()
        {
            DbCommand count = new DbCommand( database );
            parameters( count );
            // execute_scalar casts the COUNT result to int; any stored parameters are attached to
            // the command as well.
            return count.execute_scalar( "SELECT COUNT( ID ) FROM " + tablename );
        }
        
        //------
        // query  						un SELECT cu SQL-ul primit
        //------
        public override int query( string strSQL )
        {
            DbReader query = new DbReader( database, datasetResponse );
            parameters( query );
            return query.read( strSQL );
        }
        
        //------
        // command  					o comanda oarecare cu parametri daca vor fi
        //------
        public override int command( string strCommand )
        {
            DbCommand command = new DbCommand( database );
            parameters( command );
            return command.execute_write( strCommand );
        }

        //------
        // schema 						scot toate campurile unei tabele ( numele campurilor;tipul datelor...etc )
        //------
        public override int schema()
        {
            DbSchema dbSchema = new DbSchema( database );
            if ( dbSchema.table_exist( tablename ) )
            {
                TableSchema schema = new TableSchema( database, tablename );
                // Adds the column-metadata table to datasetResponse and returns its row count, one
                // row per column; -1 means the table is not in the database's table list.
                datasetResponse.Tables.Add( schema.tableSchema );
                return schema.tableSchema.Rows.Count;
            }
            return -1;
        }
    }
}//ns_Db
