/*
 * Test harness that starts the player's main window against a per-instance settings folder and
 * drives it from xUnit tests. The constructor points XDG_CONFIG_HOME at UserData, starts the
 * application component, and builds MainForm while an Answer timer clicks through any modal
 * dialogs. Tests then read the trees, status strip and message list, walk menus, and raise control
 * events, with Pump and WaitFor letting queued window messages run. Answer and the static Dialogs
 * list are shared by all instances, as are the controller and command factory singletons. This is
 * why the assembly turns off parallel tests and Dispose resets that state before the next Player
 * starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;
using torneTec.Veos.Components.VeosPlayer.Controller;
using torneTec.Veos.Components.VeosPlayer.Gui;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.Veos.Components.VeosPlayer.Tests
{
    /// <summary>
    /// Starts the player as Program does, for a user of its own, and ends it as closing the window
    /// does, then clears the singletons the next start builds anew.
    /// </summary>
    internal sealed class Player : IDisposable
    {
        /// <summary>
        /// Folder of test projects beside the test binaries; the constructor and Copy resolve bare
        /// file names against it.
        /// </summary>
        internal static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>
        /// Static, so it holds only the dialogs seen since the latest Answer call, which clears it;
        /// each entry lists one dialog's button texts in reverse control order.
        /// </summary>
        internal static List<string[]> Dialogs = new List<string[]>();

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets a distinct
        /// folder; it is only created when Copy needs it.
        /// </summary>
        internal readonly string UserData = Path.Combine(Path.GetTempPath(), "VeosPlayerTests", Guid.NewGuid().ToString("N"));

        internal readonly MainForm Form;

        private readonly OffSimApplicationComponent application;

        internal Player(string file = null, params string[] firstLaunchAnswers)
        {
            // Set before the component starts, so settings found through this variable land in
            // this instance's folder, not the real user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", UserData);
            application = ComponentContainer.Default.InitiateLifeCycleForComponent<OffSimApplicationComponent>(null, false);
            // The timer must run before MainForm is built, because a first-launch dialog shown
            // modally would otherwise block; with no answers given it clicks "No".
            using (Answer(firstLaunchAnswers.Length > 0 ? firstLaunchAnswers : new[] { "No" }))
            {
                Form = file == null ? new MainForm() : new MainForm(Path.Combine(Data, file));
            }
            // Lets messages queued while the form was built be handled before a test touches it.
            Pump();
        }

        internal OffSimController Controller
        {
            // The static singleton, so it belongs to whichever Player is live; Dispose clears it.
            get { return OffSimController.Instance; }
        }

        /// <summary>
        /// A copy of a test project in this user's folder, to be changed and saved.
        /// </summary>
        internal string Copy(string file)
        {
            Directory.CreateDirectory(UserData);
            string copy = Path.Combine(UserData, file);
            File.Copy(Path.Combine(Data, file), copy, true);
            return copy;
        }

        internal TreeView OutTree
        {
            get { return Form.projectTreeView_OutgoingPorts; }
        }

        internal TreeView InTree
        {
            get { return Form.projectTreeView_IncomingPorts; }
        }

        internal string Status
        {
            // Single throws unless the form has exactly one StatusStrip; item 0 is the status text
            // and item 1 the time.
            get { return All(Form).OfType<StatusStrip>().Single().Items[0].Text; }
        }

        internal string Time
        {
            get { return All(Form).OfType<StatusStrip>().Single().Items[1].Text; }
        }

        internal List<string> Messages
        {
            // Cast throws if the list holds anything but strings.
            get { return All(Form).OfType<ListBox>().Single(list => list.Name == "messageList").Items.Cast<string>().ToList(); }
        }

        internal static IEnumerable<Control> All(Control root)
        {
            // Lazy pre-order walk: each control comes before all of its descendants.
            return root.Controls.Cast<Control>().SelectMany(control => new[] { control }.Concat(All(control)));
        }

        internal static IEnumerable<TreeNode> Nodes(TreeView tree)
        {
            return Nodes(tree.Nodes);
        }

        internal static TreeNode Node(TreeView tree, string fullPath)
        {
            // FullPath joins texts with the tree's PathSeparator, by default a backslash as in the
            // tests' paths; Single throws on no match or on two nodes with the same path.
            return Nodes(tree).Single(node => node.FullPath == fullPath);
        }

        /// <summary>
        /// Presses, in each next modal dialog, the button of the next of the given texts; keeps each
        /// dialog's button texts in Dialogs and lets look see the dialog first.
        /// </summary>
        internal static Timer Answer(string[] buttons, Action<Form> look = null)
        {
            // A Windows Forms timer ticks on the UI thread, including inside a modal dialog's own
            // message loop, which is how it can click while ShowDialog blocks the caller.
            Timer timer = new Timer { Interval = 50 };
            int next = 0;
            // The dialog last clicked, so a dialog that is still visible while closing is not
            // answered twice.
            Form answered = null;
            Dialogs.Clear();
            timer.Tick += (sender, e) =>
            {
                // The last matching open form is the newest modal dialog; the main window is not
                // modal and is skipped.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal && form.Visible && form != answered);
                // If the dialog lacks the expected button, the tick does nothing and the next tick
                // tries again, so answers are used strictly in order.
                Button answer = dialog == null ? null : All(dialog).OfType<Button>().FirstOrDefault(candidate => candidate.Text == buttons[next]);
                if (answer != null)
                {
                    // Stops before the last click so buttons[next] is never read past the end;
                    // with one answer, ++next is 1, 1 < 1 is false, and the timer stops.
                    timer.Enabled = ++next < buttons.Length;
                    answered = dialog;
                    // Read before the click, which may close the dialog.
                    Dialogs.Add(All(dialog).OfType<Button>().Select(candidate => candidate.Text).Reverse().ToArray());
                    // Runs before the click so look can fill in fields the click submits.
                    look?.Invoke(dialog);
                    answer.PerformClick();
                }
            };
            timer.Start();
            // Callers dispose it, which stops it; if fewer dialogs appear than answers, it keeps
            // running until then.
            return timer;
        }

        internal static Timer Answer(params string[] buttons)
        {
            return Answer(buttons, null);
        }

        /// <summary>
        /// Answers the given dialogs, then types the file into the save dialog that follows and saves.
        /// </summary>
        internal static Timer SaveAs(string file, params string[] buttons)
        {
            // "Save" becomes the last answer. look runs for every answered dialog and sets every
            // plain editable ComboBox it finds; the exact type check skips subclasses.
            return Answer(buttons.Concat(new[] { "Save" }).ToArray(), dialog =>
            {
                foreach (ComboBox name in All(dialog).OfType<ComboBox>().Where(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown))
                {
                    name.Text = file;
                }
            });
        }

        internal static void Pump()
        {
            // A fixed five passes, so messages posted after these passes are left for WaitFor.
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Pumps the window's messages until the condition holds, for some seconds at most.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition, int seconds = 5)
        {
            // Tested once more after the loop, so the result reflects the final state; a timeout
            // returns false instead of throwing.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return condition();
        }

        internal ToolStripMenuItem Menu(params string[] path)
        {
            // Each text must match exactly one item at its level; an empty path returns null.
            ToolStripItemCollection items = All(Form).OfType<MenuStrip>().Single().Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(candidate => candidate.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        /// <summary>
        /// Raises a protected On... event method of a control, as the control does on user input.
        /// </summary>
        internal static void Raise(Control control, string method, EventArgs e)
        {
            // The method is looked up by the exact runtime type of e, so e must be the EventArgs
            // subclass the method declares.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        public void Dispose()
        {
            // Closing may ask whether to save; "No" discards changes, and a form a test already
            // closed is left alone.
            using (Answer("No"))
            {
                if (!Form.IsDisposed)
                {
                    Form.Close();
                }
            }
            // Shuts the component down first, then clears the controller, then nulls the factory's
            // private static field through reflection.
            application.ShutDown();
            OffSimController.Clear();
            typeof(CommandFactory).GetField("factoryInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Same pre-order flattening, over tree nodes.
            return nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(Nodes(node.Nodes)));
        }
    }
}
