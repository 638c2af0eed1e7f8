using torneTec.Veos.Common.Libraries.VeosTypes;
using torneTec.Veos.Components.VeosPlayer.Messages;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using torneTec.Veos.Libraries.EnvironmentManager;

namespace torneTec.Veos.Components.VeosPlayer.Utilities
{
    /// <summary>
    /// Opens product help either through the help desk program or through the WinForms help viewer.
    /// </summary>
    static class HelpManager
    {
        private const string Helpfilename = "VEOS.chm";
        private const string HelpDeskFilename = "torneTecHelpDesk.chm";
        private static Form helpParent;

        internal static void ShowContents()
        {
            String rootPath = "";
            // Rebuild the help file path without its "Online" segments, joined with the system's
            // separator so that the working directory below also exists under Mono
            String[] paths = EnvironmentManager.Instance.ApplicationEnvironment.GetHelpFilePath().Split('\\');
            foreach (String elem in paths)
            {
                if (elem != "Online" )
                {
                    rootPath += elem + Path.DirectorySeparatorChar;
                }
            }
            string helpDeskPath = Path.Combine(rootPath, "torneTecHelpDesk.exe");
            var helpdeskStartInfo = new ProcessStartInfo
            {
                FileName = helpDeskPath,
                Arguments = Helpfilename,
                ErrorDialog = true,
                UseShellExecute = false,
                WorkingDirectory = rootPath
            };
            // A launch failure is written to the console and shown as a FileOpenFailed message
            // with the help desk's path.
            try
            {
                Process.Start(helpdeskStartInfo);
            }
            catch(Exception exp)
            {
                Console.WriteLine(exp.Message + helpdeskStartInfo.FileName);
                OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(new FileOpenFailedMessage(helpDeskPath, OffSimApplicationComponent.MessageBrowserPanel.EncodeParameterLinkInfo("url", helpDeskPath)));
            }
        }

        internal static void ShowSearch()
        {
            ShowHelp(Path.Combine(EnvironmentManager.Instance.ApplicationEnvironment.GetHelpFilePath(), HelpDeskFilename), HelpNavigator.Find);
        }
        internal static void ShowUsing()
        {
            ShowHelp(Path.Combine(EnvironmentManager.Instance.ApplicationEnvironment.GetHelpFilePath(), HelpDeskFilename), HelpNavigator.TableOfContents);
        }

        private static void ShowHelp(string helpFile, HelpNavigator helpNavigator)
        {
            // A missing file is reported in the message browser with a link to the path, not
            // thrown.
            if (string.IsNullOrEmpty(helpFile))
            {
                return;
            }
            if (!File.Exists(helpFile))
            {
                IOffSimRawMessage fileOpenFailedMessage = new FileOpenFailedMessage(helpFile, OffSimApplicationComponent.MessageBrowserPanel.EncodeParameterLinkInfo("url", helpFile));
                OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(fileOpenFailedMessage);
            }
            else
            {
                // One unshown form with a created handle, made on the first call, serves as the
                // parent that every help call needs.
                if (helpParent == null)
                {
                    helpParent = new Form();
                    helpParent.CreateControl();
                }
                Help.ShowHelp(helpParent, helpFile, helpNavigator, "");
            }
        }
    }
}
