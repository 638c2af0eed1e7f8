// Stand-in for the help desk program: a window naming the help file it was given and saying
// whether that file is there.
using System;
using System.IO;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        string helpFile = args.Length > 0 ? args[0] : string.Empty;
        string text = "Help file: " + helpFile + Environment.NewLine
            + (File.Exists(helpFile) ? "The help file is there." : "The help file is missing.");
        Form form = new Form { Text = "Help Desk", Width = 480, Height = 160 };
        form.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill });
        Application.Run(form);
    }
}
