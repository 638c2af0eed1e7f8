// Stand-in for the message browser panel component: a list of every submitted message, a log file
// holding the same lines, and a modal dialog for messages that ask the user. There is no message
// catalogue: a row shows the module, its numbers, the code and the parameters.
using System;
using System.IO;
using System.Windows.Forms;
using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;
using torneTec.Veos.Common.Libraries.VeosTypes;
using torneTec.Veos.Common.Libraries.WcfTypes;

namespace torneTec.Veos.Common.Components.MessageBrowserPanel
{
    public interface IMessageBrowserPanel
    {
        string LogFilePath { get; }
        Control CreateMessageBrowserControl();
        void Submit(IOffSimRawMessage message);
        void Submit(IOffSimRawMessage message, OffSimMessageType messageType);
        DialogResultCode SubmitDisplay(IOffSimRawMessage message);
        string EncodeParameterLinkInfo(string kind, string target);
    }

    [MultiPortProvider(typeof(IMessageBrowserPanel))]
    public class MessageBrowserPanelComponent : ComponentBase
    {
        protected internal override void CreateParts()
        {
            CreateIncludedComponentPart<MessageBrowserPanel>();
        }
    }

    public class MessageBrowserPanel : IMessageBrowserPanel
    {
        private readonly ListBox list = new ListBox { Name = "messageList", HorizontalScrollbar = true };

        public string LogFilePath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "torneTec", "VeosPlayer", "Messages.log");

        public Control CreateMessageBrowserControl()
        {
            return list;
        }

        public void Submit(IOffSimRawMessage message)
        {
            Add(message, message.Severity.ToString());
        }

        public void Submit(IOffSimRawMessage message, OffSimMessageType messageType)
        {
            Add(message, messageType.ToString());
        }

        public DialogResultCode SubmitDisplay(IOffSimRawMessage message)
        {
            string line = Add(message, message.Severity.ToString());
            switch (message.DialogFormat)
            {
                case DialogFormat.Log:
                    return DialogResultCode.OK;
                case DialogFormat.OK:
                    return Ask(message, line, "OK");
                case DialogFormat.YesNoCancel:
                    return Ask(message, line, "Yes", "No", "Cancel");
                default:
                    return Ask(message, line, "Save", "No", "Cancel");
            }
        }

        public string EncodeParameterLinkInfo(string kind, string target)
        {
            return "<" + kind + ":" + target + ">";
        }

        private string Add(IOffSimRawMessage message, string severity)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss}  {1}  {2}  {3}.{4}.{5}  {6}", DateTime.Now, severity,
                message.ModuleName, message.MainModuleNumber, message.SubModuleNumber, message.MessageCode,
                string.Join("; ", message.Parameters));
            Action add = () => list.Items.Add(line);
            if (list.InvokeRequired)
            {
                list.BeginInvoke(add);
            }
            else
            {
                add();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
            File.AppendAllText(LogFilePath, line + Environment.NewLine);
            return line;
        }

        /// <summary>
        /// Shows the message with one button an answer; the first answer is Save or Yes where
        /// offered, and is taken as Yes.
        /// </summary>
        private static DialogResultCode Ask(IOffSimRawMessage message, string line, params string[] answers)
        {
            using (Form dialog = new Form { Text = message.ModuleName, Width = 560, Height = 150, StartPosition = FormStartPosition.CenterParent })
            {
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
                DialogResult[] results = { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                for (int i = answers.Length - 1; i >= 0; i--)
                {
                    buttons.Controls.Add(new Button { Text = answers[i], DialogResult = answers.Length == 1 ? DialogResult.OK : results[i] });
                }
                dialog.Controls.Add(new Label { Text = line, Dock = DockStyle.Fill });
                dialog.Controls.Add(buttons);
                switch (dialog.ShowDialog())
                {
                    case DialogResult.Yes:
                        return DialogResultCode.Yes;
                    case DialogResult.No:
                        return DialogResultCode.No;
                    case DialogResult.Cancel:
                        return DialogResultCode.Cancel;
                    default:
                        return DialogResultCode.OK;
                }
            }
        }
    }
}
