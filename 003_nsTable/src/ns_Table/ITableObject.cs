/*
 * Declares the common contract for record editors: load, add, modify and remove by integer ID,
 * fill fields from a DataRow, list the table and report errors.
 */
namespace ns_Table
{
    using System.Data;

    public abstract class ITableObject
    {
        public ITableObject()
        {
        }

        public abstract FieldEdit[] Edit();
        public abstract bool add(out int nID);
        public abstract string error_text();
        public abstract bool get(int nID);
        public abstract bool is_validation_error();
        public abstract bool modify(int nID);
        public abstract bool remove(int nID);
        public abstract void set_fields(DataRow row);
        public abstract string table_name();
        /// <summary>
        /// It is non-abstract with an empty body, so implementers need not override it.
        /// </summary>
        public virtual void upgrade()
        {
        }

        public abstract string validation_field();
        public abstract DataTable view();
    }
}
