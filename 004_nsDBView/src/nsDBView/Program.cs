/*
 * Starts the viewer: the settings from the INI file beside the exe (written with the defaults when it is
 * missing), then the main window.
 */
namespace nsDBView
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using nsSettings;

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            cSettings.vInitialize(Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".ini"));
            Application.Run(new FormMain());
        }
    }
}
