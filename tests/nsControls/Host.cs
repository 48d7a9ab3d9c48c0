using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace Tests.nsControls
{
    // the WinForms tests (controls and DBView) run one after the other, each on a form of its own
    [CollectionDefinition( "WinForms" )]
    public class WinForms { }

    static class Host
    {
        // the controls on a shown form, as a program's window holds them
        public static Form show( params Control[] controls )
        {
            Form form = new Form();
            form.Controls.AddRange( controls );
            form.Show();
            Application.DoEvents();
            return form;
        }

        // once a form titled strTitle is open (a modal loop keeps the timer going), clicks its button strButton,
        // or the focused one (a message box's default) when strButton is null
        public static Timer click( string strTitle, string strButton )
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += ( s, e ) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault( f => f.Text == strTitle );
                if ( form == null )
                    return;
                timer.Stop();
                Button button = strButton == null ? (Button)form.ActiveControl : form.Controls.OfType<Button>().First( b => b.Text.Replace( "&", "" ) == strButton );
                button.PerformClick();
            };
            timer.Start();
            return timer;
        }
    }

    // the property grid's editor service and row context, standing in for the grid in the editor tests
    class EditorService : ITypeDescriptorContext, IWindowsFormsEditorService
    {
        public PropertyDescriptor PropertyDescriptor { get; set; }
        public object Instance { get; set; }
        public IContainer Container { get { return null; } }
        public bool OnComponentChanging() { return true; }
        public void OnComponentChanged() { }

        public Func<Form, DialogResult> m_dialog;
        public Action<Control> m_dropDown;
        public int m_nClosed;

        public object GetService( Type type ) { return type == typeof( IWindowsFormsEditorService ) ? this : null; }
        public DialogResult ShowDialog( Form form ) { return m_dialog( form ); }
        public void DropDownControl( Control control ) { m_dropDown( control ); }
        public void CloseDropDown() { m_nClosed++; }
    }
}
