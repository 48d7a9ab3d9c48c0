/*
 * A _ListReport that fills itself from a DataTable. On first use, columns are made from the
 * table's columns, skipping "ID" and hidden ones, registering group columns and centering bool
 * columns. Each row becomes an item whose ID goes into the item Tag, and each other visible value
 * goes to the on_row hook or, when the hook declines, to do_default. m_nItemIndex and m_nColIndex
 * hold the current cell, exposed as index_item and index_col, so overrides of on_row know where to
 * write.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ns_Util;
using static ns_Util.DataTable_Extensions;

namespace ns_Controls
{
    /// <summary>
    /// Select¸¸ ÇöÀ°
    /// Ãß°¡ ¼öÁ¤ »èÁ¦´Â ½ÇÁ¦ 
    /// </summary>
    public class _ListTable : _ListReport
    {
        private int m_nItemIndex;
        private int m_nColIndex;        

        public void fill(DataTable dataTable, int nSelectID = 0) 
        {
            // delete_items clears rows and groups but keeps columns, so later fills reuse the
            // column set.
            delete_items();

            BeginUpdate();
            try
            {
                append(dataTable, nSelectID);
            }
            finally { EndUpdate(); }

            size();
        }

        public void append(DataTable dataTable, int nSelectID = 0)
        {
            // Columns are built only once; later tables must use names already present, or the
            // Columns lookup by name finds nothing.
            if (Columns.Count == 0)
            {
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    switch (dataColumn.ColumnName)
                    {
                        case "ID": break;                                       /// ID´Â ¹«½Ã
                        default:
                            if (dataTable.is_column_hide(dataColumn.Ordinal)) continue;
                            if (dataTable.is_column_group(dataColumn.Ordinal))
                                group(dataColumn.ColumnName);
                            if(dataColumn.DataType == typeof(bool))
                                column_add(dataColumn.ColumnName, HorizontalAlignment.Center);
                            else 
                                column_add(dataColumn.ColumnName, HorizontalAlignment.Left);
                            break;
                    }
                }
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
                m_nItemIndex = new_item();
                bool bIDGet = false;

                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    // DataRow gives DBNull, not null, for empty fields, so those reach do_default,
                    // where DBNull's ToString gives "".
                    if (dataRow[dataColumn] == null) continue;

                    switch (dataColumn.ColumnName)
                    {
                        case "ID":
                            bIDGet = true;
                            // The ID goes into the item Tag, and the row is selected when it
                            // equals nSelectID; the default 0 selects a row whose ID is 0.
                            int nID = Convert.ToInt32(dataRow[dataColumn]);
                            set_item_data(nID);
                            if (nSelectID == nID)
                                select(m_nItemIndex);
                            break;
                        default:
                            if (dataTable.is_column_hide(dataColumn.Ordinal)) continue;
                            m_nColIndex = Columns[dataColumn.ColumnName].Index;
                            // on_row returns true when it has written the cell itself, using
                            // index_item, index_col and set_item.
                            if (!on_row(dataRow[dataColumn], dataColumn.ColumnName))
                                do_default(dataRow[dataColumn]);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first row of the table is used, so an empty table throws. ID is skipped, so the
        /// item's Tag keeps its value.
        /// </summary>
        public void update_item(int nIndex, DataTable dataTable) 
        {
            DataRow dataRow = dataTable.Rows[0];
            update_item(nIndex);            
            foreach(DataColumn dataColumn in dataTable.Columns)
            {
                if (dataRow[dataColumn] == null) continue;

                switch (dataColumn.ColumnName)
                {
                    case "ID": break;                   /// ID´Â ¹«½Ã;
                    default:
                        if (dataTable.is_column_hide(dataColumn.Ordinal)) continue;
                        m_nColIndex = Columns[dataColumn.ColumnName].Index;
                        if (!on_row(dataRow[dataColumn], dataColumn.ColumnName))
                            do_default(dataRow[dataColumn]);
                        break;
                }
            }
            size();
        }

        public int index_item
        {
            get { return m_nItemIndex; }
        }

        public int index_col
        {
            get { return m_nColIndex; }
        }

        /// <summary>
        /// Writes into the current column of the current item. A bool becomes "x" or "", and a
        /// DateTime becomes yyyy/MM/dd, or "" when is_null reports it; anything else uses ToString.
        /// </summary>
        public ListViewItem.ListViewSubItem do_default(object o)
        {
            if (o.GetType() == typeof(bool))
                return set_item(m_nColIndex, (bool)o ? "x" : "");
            else if (o.GetType() == typeof(DateTime))
                return set_item(m_nColIndex, Convert.ToDateTime(o).is_null() ? "" : Convert.ToDateTime(o).ToString("yyyy/MM/dd"));
            else
                return set_item(m_nColIndex, o.ToString());
        }

        /// <summary>
        /// Ãß°¡ÀûÀÎ ÄÃ·³ÅÇÀ» ÇÒÁö ¸¦ ÆÄ¾ÇÇÏ´Â row
        /// </summary>
        protected virtual bool on_row(object o, string strColName) { return false; }
    }
}
