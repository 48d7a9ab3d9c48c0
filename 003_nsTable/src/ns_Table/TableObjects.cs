/*
 * Turns every row of a DataTable into a new F whose public instance fields are filled from
 * same-named columns, and indexes the results by the row's ID column. The dictionary is built once
 * in the constructor and exposed directly, not copied.
 */
namespace ns_Table
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;

    public class TableObjects<F> where F: _FIELDS, new()
    {
        private Dictionary<int, F> m_Objects = new Dictionary<int, F>();

        public TableObjects(DataTable table)
        {
            this.get_fields(table);
        }

        private void get_fields(DataTable table)
        {
            FieldInfo[] fields = typeof(F).GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (DataRow row in table.Rows)
            {
                F rowFields = Activator.CreateInstance<F>();
                foreach (FieldInfo field in fields)
                {
                    if (table.Columns.Contains(field.Name))
                    {
                        DataColumn column = table.Columns[field.Name];
                        field.SetValue(rowFields, ((row[column] == null) || (row[column] is DBNull)) ? _FIELDS.default_value(field.FieldType) : row[column]);
                    }
                }
                // A later row with the same ID replaces the earlier one; a missing ID column or a
                // DBNull ID makes this line throw.
                this.m_Objects[Convert.ToInt32(row["ID"])] = rowFields;
            }
        }

        public Dictionary<int, F> ID_objects
        {
            get
            {
                return this.m_Objects;
            }
        }

        public F this[int nID]
        {
            get
            {
                // Unknown IDs yield default(F) instead of throwing.
                return (!this.m_Objects.ContainsKey(nID) ? default(F) : this.m_Objects[nID]);
            }
        }

        public Dictionary<int, F>.ValueCollection objects
        {
            get
            {
                return this.m_Objects.Values;
            }
        }
    }
}
