/*
 * Base UI type editors for property grids. CustomEditor runs an action on the current string
 * inside a modal edit, under a wait cursor, and reports errors through MSG.ERROR. DialogEditor,
 * FormEditor and ControlEditor declare load and update hooks for a common dialog, a form or a
 * drop-down control, each with an overridable factory; their EditValue loads, shows and updates.
 * FolderEditor fills those hooks for a folder dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ns_Property {
    public abstract class CustomEditor : UITypeEditor {
        protected abstract void operation(string strValue);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            IWindowsFormsEditorService iWindowsFormsEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            
            // The property must be a string; any other type fails this cast.
            string strValue = (string)value;

            if(iWindowsFormsEditorService != null) {
                try {
                    using(new WaitCursor()) {
                        operation(strValue);
                    }
                } catch (Exception ex) {
                    MSG.ERROR(ex);
                }
            }

            // Returns the incoming string unchanged, so operation acts only through side effects
            // and the edit leaves the property value as it was.
            return strValue;
        }
    }

    public class FolderEditor : DialogEditor<FolderBrowserDialog> {
        public override void Property_Load(FolderBrowserDialog dialog, string str) {
            dialog.Reset();
            // An empty path starts the dialog in UTIL.AppDirectory.
            dialog.SelectedPath = str != "" ? str : UTIL.AppDirectory;
        }

        public override void Property_Update(FolderBrowserDialog dialog, out string str) {
            str = dialog.SelectedPath;
        }
    }

    public abstract class DialogEditor<T> : UITypeEditor where T : CommonDialog, new() {
        public abstract void Property_Load(T dialog, string strValue);
        public abstract void Property_Update(T dialog, out string strValue);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            using(T dialog = new_dialog()) {
                Property_Load(dialog, value as string);

                if(dialog.ShowDialog() == DialogResult.OK) {
                    string strValue;
                    Property_Update(dialog, out strValue);
                    return strValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Subclasses may override this to configure the new dialog.
        /// </summary>
        protected virtual T new_dialog() {
            return new T();
        }
    }

    public abstract class FormEditor<T> : UITypeEditor where T : Form, new() {
        public abstract void Property_Load(T form, string strValue);
        public abstract void Property_Update(T form, out string strValue);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            IWindowsFormsEditorService iWindowsFormsEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if(iWindowsFormsEditorService != null) {
                using(T form = new_form()) {
                    Property_Load(form, value as string);

                    if(iWindowsFormsEditorService.ShowDialog(form) == DialogResult.OK) {
                        string strValue;
                        Property_Update(form, out strValue);
                        return strValue;
                    }
                }
            }

            return value;
        }

        protected virtual T new_form() {
            return new T();
        }
    }

    public abstract class ControlEditor<T> : UITypeEditor where T : Control, new() {
        public abstract void Property_Load(T control, string strValue);
        public abstract void Property_Update(T control, out string strValue);

        IWindowsFormsEditorService m_svc = null;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            m_svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if(m_svc != null) {
                // The property's converter turns its value into the control's text and back.
                TypeConverter converter = context != null ? context.PropertyDescriptor.Converter : new StringConverter();

                using(T control = new_control()) {
                    Property_Load(control, converter.ConvertToString(context, value));
                    m_svc.DropDownControl(control);

                    string strValue;
                    Property_Update(control, out strValue);
                    return converter.ConvertFromString(context, strValue);
                }
            }

            return value;
        }

        /// <summary>
        /// m_svc must hold the editor service before this runs, or the call throws.
        /// </summary>
        protected void close_control() {
            m_svc.CloseDropDown();
        }

        /// <summary>
        /// Matches the EventHandler signature so subclasses can hook control events to close the
        /// drop-down, as DateTimeEditor does with ValueChanged.
        /// </summary>
        protected void event_handler(object sender, EventArgs e) {
            close_control();
        }

        protected virtual T new_control() {
            return new T();
        }
    }
}
