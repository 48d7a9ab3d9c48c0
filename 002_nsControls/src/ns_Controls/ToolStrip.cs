/*
 * Tool strip fixed at 40 pixels tall with auto-size off. custom_renderer switches to a renderer
 * that draws a raised bevel over each button and split button after the system background.
 * move_last inserts an item ahead of the current last one.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ns_Controls {
    [Designer(typeof(ControlDesigner))]
    public class _ToolStrip : ToolStrip {
        private System.ComponentModel.IContainer components = null;

        public _ToolStrip() : base() {
            this.InitializeComponent();

            AutoSize = false;
            Height = 40;
        }

        public void move_last(ToolStripItem item) {
            // Items A, B, C with X inserted give A, B, X, C; on an empty strip the index is -1 and
            // Insert throws.
            Items.Insert(Items.Count - 1, item);
        }

        public void custom_renderer() {
            Renderer = new Renderer();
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

    class Renderer : ToolStripSystemRenderer {
        protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e) {
            base.OnRenderSplitButtonBackground(e);

            border(e);
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e) {
            base.OnRenderButtonBackground(e);

            border(e);
        }

        /// <summary>
        /// Light lines on the top and left edges and dark lines on the bottom and right, in item
        /// coordinates, make the button look raised.
        /// </summary>
        void border(ToolStripItemRenderEventArgs e) { 
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, 0, e.Item.Width - 1, 0);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, 0, 0, e.Item.Height - 1);
            e.Graphics.DrawLine(SystemPens.ControlDarkDark, 0, e.Item.Height - 1, e.Item.Width - 1, e.Item.Height - 1);
            e.Graphics.DrawLine(SystemPens.ControlDarkDark, e.Item.Width - 1, 0, e.Item.Width - 1, e.Item.Height - 1);
        }
    }
}
