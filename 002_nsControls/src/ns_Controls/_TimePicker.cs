/*
 * Up-down time picker holding minutes since midnight, with -1 meaning no time. Its check box
 * switches between an HH:mm format and a blank one. Unchecking resets Value to one second past
 * midnight today. A mouse-down handler reruns that update when the check state has changed since
 * it last looked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ns_Controls {
    public class _TimePicker : DateTimePicker {
        private System.ComponentModel.IContainer components = null;

        public _TimePicker() : base() {
            this.InitializeComponent();

            this.Format = DateTimePickerFormat.Custom;
            this.ShowUpDown = true;
            ValueChanged += _ValueChanged;
            MouseDown += _MouseDown;
        }

        /// <summary>
        /// Last value given to time; OnCreateControl reads it to decide the initial value and check
        /// state.
        /// </summary>
        int m_time = -1;

        private void custom_format() {
            CustomFormat = Checked ? "HH:mm" : " ";
        }

        protected override void OnCreateControl() {
            base.OnCreateControl();

            Text = "00:00";
            Value = m_time >= 0 ? DateTime.Today.AddMinutes(m_time) : DateTime.Today.AddSeconds(1);
            Checked = m_time >= 0;
            custom_format();

            m_bChecked = true;
        }

        /// <summary>
        /// Check state last seen by _MouseDown, used to detect when the check box was toggled.
        /// </summary>
        bool m_bChecked;

        private void _MouseDown(object sender, MouseEventArgs e) {
            if(m_bChecked != Checked) {
                m_bChecked = Checked;

                _ValueChanged(this, null);
            }
        }

        private void _ValueChanged(object sender, EventArgs e) {
            if (ShowCheckBox && !Checked) {
                Value = DateTime.Today.AddSeconds(1);
                Checked = false;
            }

            custom_format();
        }

        public int time { 
            get {
                // Example: 09:30 gives 9 * 60 + 30 = 570; unchecked gives -1.
                return Checked ? Value.Hour * 60 + Value.Minute : -1;
            } 
            set {
                if(value < 0) {
                    Value = DateTime.Today.AddSeconds(1);
                    Checked = false;
                } else {
                    // 570 becomes today plus 570 minutes, which is 09:30.
                    Value = DateTime.Today.AddMinutes(value);
                    Checked = true;
                }

                m_time = value;
                custom_format();
            } 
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
