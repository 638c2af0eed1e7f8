using System;
using System.Windows.Forms;
using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;
using torneTec.Veos.Components.VeosPlayer.Gui;

namespace torneTec.Veos.Components.VeosPlayer
{
    static class Program
    {
        /// <summary>
        /// Starts the application component, shows the main window (opening the .osa file given on
        /// the command line) and shuts the component down when the window has closed.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            OffSimApplicationComponent application = ComponentContainer.Default.InitiateLifeCycleForComponent<OffSimApplicationComponent>(null, false);
            Application.Run(args.Length > 0 ? new MainForm(args[0]) : new MainForm());
            application.ShutDown();
        }
    }
}
