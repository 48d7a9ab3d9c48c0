/*
 * Button preset as a form's Cancel button, labelled Cancel and 40 pixels tall. Its DialogResult
 * makes a click close a modal form with Cancel. The bottom-right anchor keeps it in that corner as
 * the form resizes.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ns_Controls {
    public class _ButtonCancel : Button {
        private System.ComponentModel.IContainer components = null;

        public _ButtonCancel() : base() {
            this.InitializeComponent();

            this.DialogResult = DialogResult.Cancel;
            Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Height = 40;

            this.Name = "buttonCancel";
            Text = "Cancel";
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
