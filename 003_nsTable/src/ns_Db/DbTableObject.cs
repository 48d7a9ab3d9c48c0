/*
 * Fixes the generic table object to the Database and DbTable types for database-backed records.
 */
namespace ns_Db
{
    using ns_Table;

    public abstract class DbTableObject<F> : TableObject<Database, DbTable, F> where F: _FIELDS, new()
    {
        public DbTableObject(DbTable table) : base(table)
        {
        }
    }
}
