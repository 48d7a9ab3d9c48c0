/*
 * Date picker in yyyy/MM/dd format whose check box stands for an empty date. The hiding Value
 * returns the date part when checked and DateTime_Extensions.Null otherwise. Assigning a value for
 * which is_null is true unchecks the box. Code holding a plain DateTimePicker reference reaches
 * base.Value instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ns_Controls {
    public class _DatePicker : DateTimePicker {
        private System.ComponentModel.IContainer components = null;

        public _DatePicker() : base() {
            this.InitializeComponent();

            this.Format = DateTimePickerFormat.Custom;
            this.CustomFormat = "yyyy/MM/dd";

            CloseUp += _CloseUp;
        }

        protected override void OnCreateControl() {
            base.OnCreateControl();

            base.Value = base.Value.Date;
        }

        public new DateTime Value {
            get {
                return Checked ? base.Value.Date : DateTime_Extensions.Null;
            } 
            set {
                if(value.is_null()) {
                    Checked = false;
                } else { 
                    Checked = true;
                    base.Value = value;
                }
            }
        }

        private void _CloseUp(object sender, EventArgs e) {
            // After the calendar closes, sends Right arrow presses to the focused control, one
            // more when the check box is shown.
            System.Windows.Forms.SendKeys.Send(ShowCheckBox ? "{RIGHT 3}" : "{RIGHT 2}");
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
