/*
 * Editable combo box that lists column 0 of a DataTable as both value and display text. Reading
 * value returns whatever is typed, which need not be in the list. Writing value goes through
 * SelectedValue to pick the matching row.
 */
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace ns_Controls {
    public class _ComboList : ComboBox {
        private System.ComponentModel.IContainer components = null;

        public _ComboList() : base() {
            this.InitializeComponent();

            DropDownStyle = ComboBoxStyle.DropDown;
        }

        public void fill(DataTable dataTable) {
            DataSource = dataTable;
            ValueMember = dataTable.Columns[0].ColumnName;
            DisplayMember = dataTable.Columns[0].ColumnName;
        }

        public string value { get { return Text; } set { SelectedValue = value; } }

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
