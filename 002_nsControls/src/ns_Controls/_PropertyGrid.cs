/*
 * Property grid that toggles boolean rows drawn as check boxes on a click and expands collapsed
 * rows on a click. It can open at a set splitter position or show its object read-only. On
 * creation it moves the splitter and hooks MouseClick on the internal grid view, found by type
 * name. The handler reads the selected row and acts through internal child controls.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;

namespace ns_Controls {
    public class _PropertyGrid : PropertyGrid {
        /// <summary>
        /// Splitter position as a percentage of client width; 40 on a 500 pixel grid puts it at
        /// 200, and zero keeps the default.
        /// </summary>
        public int splitter = 0;
        bool m_bReadOnly = false;
 
        private System.ComponentModel.IContainer components = null;

        public _PropertyGrid() : base() {
            this.InitializeComponent();

            PropertySort = PropertySort.Categorized;
            ToolbarVisible = false;
            UseCompatibleTextRendering = true;
        }

        protected override void OnCreateControl() {
            if (splitter > 0)
                move_splitter();

            foreach (Control c in Controls) {
                if (c.ToString().Contains("PropertyGridView")) {
                    c.MouseClick += ControlMouseClick;
                    break;
                }
            }
        }

        private void ControlMouseClick(object sender, MouseEventArgs e) {
            GridItem gridItem = SelectedGridItem;
            if (gridItem == null)
                return;

            PropertyDescriptor pd = gridItem.PropertyDescriptor;

            if (pd != null && pd.PropertyType == typeof(bool)) {
                Control gridView = sender as Control;
                foreach (Control c in gridView.Controls) {
                    if (c.GetType().ToString().Contains("PropertyGridView+GridViewEdit")) {
                        // Toggles when the click lies less than BoolEditor.WIDTH + 8 pixels left
                        // of the edit box: with the box at 120 and WIDTH 22, clicks past 90 count.
                        // Writing the opposite marker string lets BoolConverter parse the new
                        // value.
                        if (!m_bReadOnly && c.Bounds.X - e.X < ns_Property.BoolEditor.WIDTH + 8) {
                            c.Text = (bool)gridItem.Value ? ns_Property.BoolConverter.FALSE : ns_Property.BoolConverter.TRUE;
                            Refresh();
                        }
                    } else if (c.GetType().ToString().Contains("DropDownButton")) {
                        // Hides the drop-down arrow so only the check box shows.
                        c.Visible = false;
                    }
                }
            } else if (gridItem.Expandable && !gridItem.Expanded) {
                if (e.X > 18) {
                    gridItem.Expanded = true;
                }
            }
        }

        private void move_splitter() {
            // Both members are non-public framework internals reached by reflection.
            MethodInfo mi = typeof(PropertyGrid).GetMethod("GetPropertyGridView", BindingFlags.Instance | BindingFlags.NonPublic);
            object view = mi.Invoke(this, new object[] { });
            mi = view.GetType().GetMethod("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic);
            mi.Invoke(view, new object[] { this.ClientSize.Width * splitter / 100 });
        }

        public bool read_only { set { m_bReadOnly = value; } }

        protected override void OnSelectedObjectsChanged(EventArgs e) {
            // Checked only when the selection changes, so read_only has to be set before
            // SelectedObject.
            if (m_bReadOnly) {
                if (SelectedObject != null) {
                    TypeDescriptor.AddAttributes(SelectedObject, new Attribute[] { new ReadOnlyAttribute(true) });
                    Refresh();
                }
            }

            base.OnSelectedObjectsChanged(e);
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
