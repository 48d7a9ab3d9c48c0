/*
 * Implements the record contract over a table object T and a field set F. Writes reset m_nError,
 * validate Fields, ask the can_save or can_remove hook, then fill the table's shared parameter
 * list from Fields and call insert, update or delete. Reads copy the table's response row back
 * into Fields by column name. Failures stay in m_nError until error_text turns them into a
 * message.
 */
namespace ns_Table
{
    using System;
    using System.Data;
    using System.Reflection;

    public abstract class TableObject<_Database, T, F> : ITableObject where T: ITable<_Database> where F: _FIELDS, new()
    {
        public T m_table;
        protected int m_nError;
        private bool m_bForceValidation;
        public F Fields;

        public TableObject(T table)
        {
            this.Fields = Activator.CreateInstance<F>();
            this.m_table = table;
        }

        public override bool is_validation_error()
        {
            return (this.m_nError == (int)ERROR.VALIDATION);
        }

        public override string validation_field()
        {
            return this.Fields.field_name();
        }

        public override FieldEdit[] Edit()
        {
            return this.Fields.Edit<F>();
        }

        public override void set_fields(DataRow row)
        {
            this.Fields.set<F>(row);
        }

        /// <summary>
        /// Maps the last recorded code to text; codes without a case, such as OK (0) or CUSTOM (4),
        /// fall through to "eroare " plus the number, e.g. "eroare 4".
        /// </summary>
        public override string error_text()
        {
            switch (this.m_nError)
            {
                case (int)ERROR.VALIDATION:
                    return this.Fields.error_text();

                case (int)ERROR.UPDATE:
                    return "Eroare UPDATE";

                case (int)ERROR.FIELD_UNIQUE:
                    return "Eroare Valoare UNICA";
            }
            return ("eroare " + this.m_nError);
        }

        public virtual void upgrade()
        {
        }

        public bool ForceValidation
        {
            set
            {
                this.m_bForceValidation = value;
            }
        }

        public override bool add(out int nID)
        {
            this.m_nError = (int)ERROR.OK;
            nID = 0;
            if (!this.Fields.validate<F>(this.m_bForceValidation))
            {
                this.m_nError = (int)ERROR.VALIDATION;
                return false;
            }
            // Cleared before the hook so a can_save override that calls exist starts from an empty
            // parameter list.
            this.m_table.parameters_clear();
            if (this.can_save(0))
            {
                // Cleared again so parameters set by can_save do not reach the insert.
                this.m_table.parameters_clear();
                this.m_table.parameters(this.Fields, false);
                int nNewID = this.m_table.insert();
                // Any non-positive result from insert, including zero, is reported as a uniqueness
                // error.
                if (nNewID > 0)
                {
                    nID = nNewID;
                    return true;
                }
                this.m_nError = (int)ERROR.FIELD_UNIQUE;
            }
            return false;
        }

        public override bool modify(int nID)
        {
            this.m_nError = (int)ERROR.OK;
            if (!this.Fields.validate<F>(this.m_bForceValidation))
            {
                this.m_nError = (int)ERROR.VALIDATION;
                return false;
            }
            this.m_table.parameters_clear();
            if (this.can_save(nID))
            {
                this.m_table.parameters_clear();
                this.m_table.parameters(this.Fields, false);
                int nRecords = this.m_table.update(nID);
                if (nRecords > 0)
                {
                    return true;
                }
                // A negative count means FIELD_UNIQUE and zero means no row was updated (UPDATE);
                // e.g. -1 gives FIELD_UNIQUE.
                this.m_nError = (nRecords < 0) ? (int)ERROR.FIELD_UNIQUE : (int)ERROR.UPDATE;
            }
            return false;
        }

        public override bool remove(int nID)
        {
            this.m_nError = (int)ERROR.OK;
            // Short-circuits: delete runs only when can_remove approves, and success needs at
            // least one deleted row.
            return (this.can_remove(nID) && (this.m_table.delete(nID) > 0));
        }

        public override bool get(int nID)
        {
            if (this.m_table.get(nID))
            {
                // Only public instance fields whose names match a response column are overwritten;
                // the others keep their previous values, and only the first response row is read.
                FieldInfo[] fields = this.Fields.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
                DataRow row = this.m_table.tableResponse.Rows[0];
                foreach (FieldInfo field in fields)
                {
                    if (this.m_table.tableResponse.Columns.Contains(field.Name))
                    {
                        DataColumn column = this.m_table.tableResponse.Columns[field.Name];
                        // Null and DBNull become _FIELDS.default_value for the field's type
                        // instead of being assigned directly.
                        field.SetValue(this.Fields, ((row[column] == null) || (row[column] is DBNull)) ? _FIELDS.default_value(field.FieldType) : row[column]);
                    }
                }
                return true;
            }
            return false;
        }

        public override DataTable view()
        {
            this.m_table.select(null);
            return this.m_table.tableResponse;
        }

        /// <summary>
        /// nID is 0 for add and the record ID for modify; returning false stops the save.
        /// </summary>
        protected virtual bool can_save(int nID = 0)
        {
            return true;
        }

        protected virtual bool can_remove(int nID)
        {
            return true;
        }

        /// <summary>
        /// Adds an ID parameter only when nID is nonzero; it does not clear the list, so add and
        /// modify clear it before calling can_save.
        /// </summary>
        protected bool exist(int nID = 0)
        {
            if (nID != 0)
            {
                this.m_table.parameter("ID", nID);
            }
            return this.m_table.exist(true);
        }

        public override string table_name()
        {
            return this.m_table.tablename;
        }

        protected enum ERROR
        {
            OK,
            VALIDATION,
            UPDATE,
            FIELD_UNIQUE,
            CUSTOM
        }
    }
}
