/*
 * Binds a DataTable to a drop-down-only list headed by a placeholder row with key 0 and blank
 * text. fill adds that row and binds the columns. The DropDown handler removes the row again when
 * empty choices are off. refresh rebinds a new table and restores the previous selection.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace ns_Controls {
    public class _ComboBox : ComboBox {
        /// <summary>
        /// Decides whether the placeholder survives opening the list; fill sets it and refresh
        /// reuses it.
        /// </summary>
        bool m_bAddEmpty = false;
        /// <summary>
        /// Display column given to fill; refresh reuses it.
        /// </summary>
        string m_strColName = null;

        private System.ComponentModel.IContainer components = null;

        public _ComboBox() : base() {
            this.InitializeComponent();

            DropDownStyle = ComboBoxStyle.DropDownList;

            DropDown += _DropDown;
        }

        public void fill(DataTable dataTable, bool bAddEmpty, string strColName = null) {
            m_bAddEmpty = bAddEmpty;
            m_strColName = strColName;

            // Column 0 must accept 0 and column 1 must accept an empty string; the row goes into
            // the caller's own table.
            DataRow row = dataTable.NewRow();
            row[0] = 0;
            row[1] = "";
            dataTable.Rows.InsertAt(row, 0);
            SelectedValue = 0;

            DataSource = dataTable;
            ValueMember = dataTable.Columns[0].ColumnName;
            DisplayMember = strColName == null ? dataTable.Columns[1].ColumnName : dataTable.Columns[strColName].ColumnName;
        }

        void _DropDown(object sender, EventArgs e) { 
            if(!m_bAddEmpty) {
                DataTable dataTable = DataSource as DataTable;
                // Removes the first row whenever its key is 0, so the placeholder shows only until
                // the list is first opened.
                if((dataTable.Rows.Count > 0) && (Convert.ToInt32(dataTable.Rows[0][0]) == 0))
                    dataTable.Rows.RemoveAt(0);
            }
        }

        public string empty { set { (DataSource as DataTable).Rows[0][1] = value; } }

        public void refresh(DataTable dataTable) {
            object objValue = SelectedIndex >= 0 ? SelectedValue : null;

            fill(dataTable, m_bAddEmpty, m_strColName);

            if (objValue != null)
                SelectedValue = objValue;
        }

        public int ID { get { return SelectedIndex >= 0 ? (int)SelectedValue : 0; } set { SelectedValue = value; } }

        public void _SelectionChangeCommitted() {
            OnSelectionChangeCommitted(EventArgs.Empty);
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }

        #endregion

    }
}
