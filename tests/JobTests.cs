/*
 * Drives the player's main window end to end, one xUnit fact per job. Each fact builds a Player
 * inside a using block and works it through menu clicks, raised key, mouse and drag events,
 * property grid edits and answers to the dialogs it raises. It then checks the two port trees, the
 * title, the status text, the logged messages and the files written. The simulation control behind
 * the window is the stub component, so expected states, times and file contents follow from its
 * code, such as the status ControlState builds and the attributes OsaFile writes. The helpers at
 * the end set entity properties through TypeDescriptor, walk the property grid's items and raise
 * the tree and text box events the facts need.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using torneTec.Veos.Components.SimulationControl.Entities;
using torneTec.Veos.Components.VeosPlayer.Gui;
using Xunit;

namespace torneTec.Veos.Components.VeosPlayer.Tests
{
    /// <summary>
    /// One test a job of the player, run through its window as a user runs it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Path of Plant's Speed output port in the outgoing tree. Its child "Speed (VPU:
        /// Controller)" is the only connection Demo.osa holds: the Ctrl+Del fact shows that
        /// removing it leaves no "(VPU: " node in either tree.
        /// </summary>
        private const string PlantSpeedOut = "Demo\\Plant\\Outgoing VPU Ports\\Speed";

        [Fact]
        public void StartOpensTheWindowWithTheProjectGiven()
        {
            using (Player player = new Player("Demo.osa"))
            {
                // The menu bar is the one MenuStrip among all controls, and its four top items
                // must come in this order.
                Assert.Equal(new[] { "File", "Edit", "Simulation", "Help" }, Player.All(player.Form).OfType<MenuStrip>().Single().Items.Cast<ToolStripItem>().Select(item => item.Text));
                // Counts only the docked tool strips: those inside a ToolStripPanel that are
                // neither the menu nor the status strip.
                Assert.Equal(3, Player.All(player.Form).OfType<ToolStrip>().Count(strip => strip.Parent is ToolStripPanel && !(strip is MenuStrip) && !(strip is StatusStrip)));
                Assert.Equal("Demo", player.OutTree.Nodes[0].Text);
                // The outgoing tree's root is the project, while the incoming tree lists the units
                // at top level.
                Assert.Equal(new[] { "Plant", "Controller" }, player.InTree.Nodes.Cast<TreeNode>().Select(node => node.Text));
                // A message with code 99.1.1005 is expected among those logged at start-up; the
                // log file fact looks for the same code in the file.
                Assert.Contains(player.Messages, line => line.Contains("99.1.1005"));
                // OsaFile.Read clears IsDirty, so State picks ProjectPresentState, and opening
                // leaves the simulator Unloaded. ControlState joins the two, and the status text
                // adds the full stop.
                Assert.Equal("Project present, simulator Unloaded.", player.Status);
                // EndsWith is used because the title carries the project file's path ahead of the
                // name, as the Save fact shows with a full path.
                Assert.EndsWith("Demo.osa - VEOS Player", player.Form.Text);
            }
        }

        [Fact]
        public void NewShowsAnUntitledProject()
        {
            using (Player player = new Player())
            {
                player.Menu("File", "New").PerformClick();

                // The project New makes has no units, so its tree holds only the root and its
                // Configuration node. Having no file yet, the title uses the project name.
                Assert.Equal(new[] { "Untitled", "Untitled\\Configuration" }, Player.Nodes(player.OutTree).Select(node => node.FullPath));
                Assert.Equal("Untitled - VEOS Player", player.Form.Text);
            }
        }

        [Fact]
        public void DroppingAProjectFileOnTheWindowOpensIt()
        {
            using (Player player = new Player())
            {
                // A FileDrop data object with one full path, the shape a file drop from the shell
                // delivers.
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { Path.Combine(Player.Data, "Demo.osa") });
                // The form's handler is called directly rather than through a real drag: key state
                // 0, point (0, 0), Copy allowed and no effect chosen yet.
                player.Form.editorController.mainForm_DragDrop(player.Form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None));

                // Wheels(4) shows its array size and has one child per element; [3] is the last of
                // the four.
                Assert.NotNull(Player.Node(player.OutTree, "Demo\\Plant\\Outgoing VPU Ports\\Wheels(4)\\[3]"));
                // Each connection shows twice: under the source port in the outgoing tree and
                // under the target port in the incoming tree, each end naming the other unit.
                Assert.NotNull(Player.Node(player.OutTree, PlantSpeedOut + "\\Speed (VPU: Controller)"));
                Assert.NotNull(Player.Node(player.InTree, "Controller\\Incoming VPU Ports\\Speed\\Speed (VPU: Plant)"));
                Assert.NotNull(Player.Node(player.OutTree, "Demo\\Buses\\CAN1"));
            }
        }

        [Fact]
        public void SaveWritesTheProjectAndItsVariableDescription()
        {
            using (Player player = new Player())
            {
                // Works on a copy so that saving leaves the shared Demo.osa unchanged for the
                // other facts.
                string file = player.Copy("Demo.osa");
                player.Controller.Load(file);
                player.Menu("Edit", "Export Variable Description File after Save").PerformClick();
                // A freshly loaded project is clean, and only ProjectPresentChangedState makes
                // IsSaveAvailable true.
                Assert.False(player.Menu("File", "Save").Enabled);
                // Setting a property through its descriptor must mark the project dirty, as the
                // next assertion shows Save enabling.
                Set(player.Controller.CurrentProject.ProjectConfiguration, "StopTime", 5.0);
                Assert.True(player.Menu("File", "Save").Enabled);

                player.Menu("File", "Save").PerformClick();

                // OsaFile.Write stores the double through XAttribute, which formats 5.0 as "5".
                Assert.Contains("StopTime=\"5\"", File.ReadAllText(file));
                // WriteVariableDescription writes one tab-joined line per element: unit, port,
                // index and direction. This line is element 3 of Plant's Wheels output.
                Assert.Contains("Plant\tWheels\t3\tOut", File.ReadAllLines(Path.ChangeExtension(file, ".vdf")));
                // After saving, SystemFile is the copy's full path, and the title now shows it.
                Assert.Equal(file + " - VEOS Player", player.Form.Text);
                // Save clears IsDirty, so the state goes back to "Project present".
                Assert.Equal("Project present, simulator Unloaded.", player.Status);
            }
        }

        [Fact]
        public void CloseWithChangesAsksSavesAnUntitledProjectUnderANameAndClearsTheTrees()
        {
            using (Player player = new Player())
            {
                SaveAChangedUntitledProjectOn(player, "Close");

                Assert.Empty(player.OutTree.Nodes);
                Assert.Empty(player.InTree.Nodes);
                Assert.Equal("VEOS Player", player.Form.Text);
                Assert.Null(player.Controller.CurrentProject);

                // Nothing of a closed project stays selected, shown or deletable
                player.Controller.Load(Path.Combine(Player.Data, "Demo.osa"));
                // A node of the project is left selected while it closes, so the checks below show
                // that closing lets go of it.
                player.OutTree.SelectedNode = Player.Node(player.OutTree, "Demo\\Plant");
                player.Menu("File", "Close").PerformClick();
                // Ctrl+Delete with no project open must do nothing; an exception here would fail
                // the fact.
                Player.Raise(player.OutTree, "OnKeyUp", new KeyEventArgs(Keys.Control | Keys.Delete));
                Assert.Null(Player.All(player.Form).OfType<PropertyGrid>().Single().SelectedObject);
            }
        }

        [Fact]
        public void ImportListsTheUnitsAndAddsTheCheckedOnes()
        {
            using (Player player = new Player("Demo.osa"))
            {
                string[] listed = null;
                bool buses = false;
                // The callback reads the import dialog before OK closes it. It takes each listed
                // unit, marked " +" when checked and " -" when not, and the state of the chkBuses
                // box.
                using (Player.Answer(new[] { "OK" }, dialog =>
                {
                    // The check states come from the control named checkedVpuList inside the
                    // dialog's first control, while the items come from the one CheckedListBox
                    // found, so both must be the same list.
                    listed = Player.All(dialog).OfType<CheckedListBox>().Single().Items.Cast<object>()
                        .Select((item, index) => item + (((CheckedListBox)dialog.Controls[0].Controls["checkedVpuList"]).GetItemChecked(index) ? " +" : " -")).ToArray();
                    buses = ((CheckBox)Player.All(dialog).Single(control => control.Name == "chkBuses")).Checked;
                }))
                {
                    player.Controller.Import(Path.Combine(Player.Data, "Import.osa"), player.OutTree, player.InTree);
                }

                // Units already in the project are listed unchecked with a note, and only Logger
                // is checked for adding.
                Assert.Equal(new[] { "Plant (VPU is already present) -", "Monitor Id: 2 (VPU is already present) -", "Logger +" }, listed);
                Assert.True(buses);
                // The new unit is waited for because the outgoing tree need not show it when
                // Import returns.
                Assert.True(Player.WaitFor(() => Player.Nodes(player.OutTree).Any(node => node.FullPath == "Demo\\Logger")));
                Assert.NotNull(Player.Node(player.InTree, "Logger\\Incoming VPU Ports\\Speed"));
                // The buses box was checked, so the bus CAN2 is expected under Buses as well.
                Assert.NotNull(Player.Node(player.OutTree, "Demo\\Buses\\CAN2"));
            }
        }

        [Fact]
        public void DraggingAPortOntoAnotherUnitsPortConnectsThem()
        {
            using (Player player = new Player("Demo.osa"))
            {
                // Both drops must be answered with Copy: an output onto another unit's input of
                // the same name, first a single-element port, then the four-element Wheels(4).
                Assert.Equal(DragDropEffects.Copy, Drop(player, "Demo\\Controller\\Outgoing VPU Ports\\Throttle", "Plant\\Incoming VPU Ports\\Throttle", true));
                Assert.Equal(DragDropEffects.Copy, Drop(player, "Demo\\Plant\\Outgoing VPU Ports\\Wheels(4)", "Controller\\Incoming VPU Ports\\Wheels(4)", true));

                Assert.NotNull(Player.Node(player.InTree, "Plant\\Incoming VPU Ports\\Throttle\\Throttle (VPU: Controller)"));
                Assert.NotNull(Player.Node(player.OutTree, "Demo\\Controller\\Outgoing VPU Ports\\Throttle\\Throttle (VPU: Plant)"));
                // Dropping the whole array connects it element by element, each source shown under
                // its own index node.
                Assert.NotNull(Player.Node(player.InTree, "Controller\\Incoming VPU Ports\\Wheels(4)\\[2]\\Wheels[2] (VPU: Plant)"));
                IVpuEntity controller = player.Controller.CurrentProject.Vpus.Single(vpu => vpu.Name == "Controller");
                IVpuPortEntity wheels = controller.VpuPorts.Single(port => port.Name == "Wheels");
                Assert.All(wheels.DataElements, element => Assert.Equal("Plant", element.ReceivedFrom.VpuName));
                Assert.Equal("Controller", player.Controller.CurrentProject.Vpus.Single(vpu => vpu.Name == "Plant").VpuPorts.Single(port => port.Name == "Throttle").DataElements[0].ReceivedFrom.VpuName);
            }
        }

        [Fact]
        public void ConnectVpuPortsConnectsInputsToOutputsOfTheSameName()
        {
            using (Player player = new Player("Demo.osa"))
            {
                // The expected result matches ConnectUnconnectedPortsByName. Each input element
                // that receives nothing is joined to the same index of the first other unit's
                // output with the same name and size; elements already connected, such as Speed,
                // are skipped.
                player.Menu("Edit", "Connect VPU Ports").PerformClick();

                Assert.True(Player.WaitFor(() => Player.Nodes(player.InTree).Any(node => node.FullPath == "Controller\\Incoming VPU Ports\\Wheels(4)\\[3]\\Wheels[3] (VPU: Plant)")));
                Assert.NotNull(Player.Node(player.InTree, "Plant\\Incoming VPU Ports\\Throttle\\Throttle (VPU: Controller)"));
                // Brake stays unconnected, so no other unit has an output named Brake of Brake's
                // size.
                Assert.Empty(Player.Node(player.InTree, "Controller\\Incoming VPU Ports\\Brake").Nodes);
            }
        }

        [Fact]
        public void CtrlDelRemovesTheSelectedUnitOrConnection()
        {
            using (Player player = new Player("Demo.osa"))
            {
                player.OutTree.SelectedNode = Player.Node(player.OutTree, PlantSpeedOut + "\\Speed (VPU: Controller)");
                Player.Raise(player.OutTree, "OnKeyUp", new KeyEventArgs(Keys.Control | Keys.Delete));

                // Removing the connection from the outgoing tree also removes its twin in the
                // incoming tree, and it clears ReceivedFrom on Controller's Speed element 0.
                Assert.DoesNotContain(Player.Nodes(player.OutTree), node => node.Text.Contains("(VPU: "));
                Assert.DoesNotContain(Player.Nodes(player.InTree), node => node.Text.Contains("(VPU: "));
                Assert.Null(player.Controller.CurrentProject.Vpus.Single(vpu => vpu.Name == "Controller").VpuPorts.Single(port => port.Name == "Speed").DataElements[0].ReceivedFrom);

                // With a unit's node selected, Ctrl+Delete removes the unit from the project and
                // from both trees.
                player.OutTree.SelectedNode = Player.Node(player.OutTree, "Demo\\Plant");
                Player.Raise(player.OutTree, "OnKeyUp", new KeyEventArgs(Keys.Control | Keys.Delete));

                Assert.Equal(new[] { "Controller" }, player.Controller.CurrentProject.Vpus.Select(vpu => vpu.Name));
                // The outgoing tree is waited for, while the incoming one below is checked at
                // once.
                Assert.True(Player.WaitFor(() => !Player.Nodes(player.OutTree).Any(node => node.Text == "Plant")));
                Assert.Equal(new[] { "Controller" }, player.InTree.Nodes.Cast<TreeNode>().Select(node => node.Text));

                // A unit that is not the incoming tree's first goes from it at once too
                using (Player.Answer("No"))
                {
                    // Loading Import.osa over an open project raises a question, answered No here.
                    // The project it opens is named Parts.
                    player.Controller.Load(Path.Combine(Player.Data, "Import.osa"));
                }
                player.OutTree.SelectedNode = Player.Node(player.OutTree, "Parts\\Logger");
                Player.Raise(player.OutTree, "OnKeyUp", new KeyEventArgs(Keys.Control | Keys.Delete));

                Assert.Equal(new[] { "Plant", "Monitor" }, player.InTree.Nodes.Cast<TreeNode>().Select(node => node.Text));
            }
        }

        [Fact]
        public void ClickingAConnectionHighlightsItAndItsTwin()
        {
            using (Player player = new Player("Demo.osa"))
            {
                TreeNode connection = Player.Node(player.OutTree, PlantSpeedOut + "\\Speed (VPU: Controller)");
                connection.EnsureVisible();
                // Raises the tree's mouse-up handler with a left click two pixels inside the
                // node's bounds, which EnsureVisible has just put on screen.
                player.Form.TreeViewMouseUp(player.OutTree, new MouseEventArgs(MouseButtons.Left, 1, connection.Bounds.X + 2, connection.Bounds.Y + 2, 0));

                TreeNode twin = Player.Node(player.InTree, "Controller\\Incoming VPU Ports\\Speed\\Speed (VPU: Plant)");
                // A click on one end of a connection selects its other end in the other tree.
                Assert.Same(twin, player.InTree.SelectedNode);
                // Colours are compared as ARGB values because Color equality also compares names,
                // and a pixel read from a bitmap never equals the named LightSkyBlue.
                Assert.Equal(Color.LightSkyBlue.ToArgb(), Painted(player.OutTree, connection).ToArgb());
                Assert.Equal(Color.LightSkyBlue.ToArgb(), Painted(player.InTree, twin).ToArgb());
                // The port above the connection keeps the tree's own background, so only the two
                // ends are highlighted.
                Assert.Equal(player.OutTree.BackColor.ToArgb(), Painted(player.OutTree, Player.Node(player.OutTree, PlantSpeedOut)).ToArgb());
            }
        }

        [Fact]
        public void FilterKeepsMatchingPortsAndAnEmptyFilterRestoresThem()
        {
            using (Player player = new Player("Demo.osa"))
            {
                // Each box filters its own tree: "Whe" keeps Wheels(4) among Plant's outputs, and
                // "Br" keeps Brake among Controller's inputs.
                Filter(player.Form.textBoxOutPortsFilter, "Whe");
                Filter(player.Form.textBoxInPortsFilter, "Br");

                Assert.Equal(new[] { "Wheels(4)" }, Player.Node(player.OutTree, "Demo\\Plant\\Outgoing VPU Ports").Nodes.Cast<TreeNode>().Select(node => node.Text));
                Assert.Equal(new[] { "Brake" }, Player.Node(player.InTree, "Controller\\Incoming VPU Ports").Nodes.Cast<TreeNode>().Select(node => node.Text));

                // "Sp" finds Speed, which "Whe" had hidden, so each filter works on every port
                // rather than on what the last filter left.
                Filter(player.Form.textBoxOutPortsFilter, "Sp");
                Assert.Equal(new[] { "Speed" }, Player.Node(player.OutTree, "Demo\\Plant\\Outgoing VPU Ports").Nodes.Cast<TreeNode>().Select(node => node.Text));

                Filter(player.Form.textBoxOutPortsFilter, string.Empty);
                Filter(player.Form.textBoxInPortsFilter, string.Empty);

                // An empty filter restores every port in its original order.
                Assert.Equal(new[] { "Speed", "Wheels(4)" }, Player.Node(player.OutTree, "Demo\\Plant\\Outgoing VPU Ports").Nodes.Cast<TreeNode>().Select(node => node.Text));
                Assert.Equal(new[] { "Speed", "Wheels(4)", "Gears(3)", "Brake" }, Player.Node(player.InTree, "Controller\\Incoming VPU Ports").Nodes.Cast<TreeNode>().Select(node => node.Text));

                // A filter still set when the project closes brings none of its trees back
                Filter(player.Form.textBoxOutPortsFilter, "Whe");
                Filter(player.Form.textBoxInPortsFilter, "Br");
                player.Menu("File", "Close").PerformClick();
                Filter(player.Form.textBoxOutPortsFilter, string.Empty);
                Filter(player.Form.textBoxInPortsFilter, "Sp");

                Assert.Empty(player.OutTree.Nodes);
                Assert.Empty(player.InTree.Nodes);
            }
        }

        [Fact]
        public void ExpandAllAndCollapseAll()
        {
            using (Player player = new Player("Demo.osa"))
            {
                player.Menu("Edit", "Expand All").PerformClick();
                // Checks every node that has children in both trees, not only the roots.
                Assert.All(Player.Nodes(player.OutTree).Concat(Player.Nodes(player.InTree)).Where(node => node.Nodes.Count > 0), node => Assert.True(node.IsExpanded));

                player.Menu("Edit", "Collapse All").PerformClick();
                // After Collapse All only the top-level nodes are checked, since collapsed roots
                // hide the rest.
                Assert.All(player.OutTree.Nodes.Cast<TreeNode>().Concat(player.InTree.Nodes.Cast<TreeNode>()), node => Assert.False(node.IsExpanded));
            }
        }

        [Fact]
        public void PropertyGridPutsBackABadSettingAndRenamesTheProject()
        {
            using (Player player = new Player("Demo.osa"))
            {
                player.OutTree.SelectedNode = Player.Node(player.OutTree, "Demo\\Configuration");
                // A negative stop time is refused: the value goes back to Demo.osa's 10, and code
                // 99.1.1012 is logged.
                Edit(player, "Stop time", -1.0);

                Assert.Equal(10.0, Get(player.Controller.CurrentProject.ProjectConfiguration, "StopTime"));
                Assert.Contains(player.Messages, line => line.Contains("99.1.1012"));

                player.OutTree.SelectedNode = player.OutTree.Nodes[0];
                Edit(player, "Name", "Renamed");

                Assert.Equal("Renamed", player.OutTree.Nodes[0].Text);
                // Renaming the root entity through the grid changes both the root node's Text and
                // its Name.
                Assert.Equal("Renamed", player.OutTree.Nodes[0].Name);
            }
        }

        [Fact]
        public void OnlyConfigurableHidesTheBusListAndWhatCannotBeChanged()
        {
            using (Player player = new Player("Demo.osa"))
            {
                // Plant is selected so that the grid shows it while the setting is switched.
                player.OutTree.SelectedNode = Player.Node(player.OutTree, "Demo\\Plant");
                player.Menu("File", "Only Configurable").PerformClick();

                // The project root loses its Buses node, while the ports stay.
                Assert.DoesNotContain(player.OutTree.Nodes[0].Nodes.Cast<TreeNode>(), node => node.Text == "Buses");
                Assert.NotNull(Player.Node(player.OutTree, PlantSpeedOut));
                player.OutTree.SelectedNode = Player.Node(player.OutTree, "Demo\\Plant");
                // Only the three settings a user can change remain, shown under their display
                // labels.
                Assert.Equal(new[] { "COM port ID", "Timer drift", "Timer offset" }, GridLabels(player));

                player.Menu("File", "Only Configurable").PerformClick();
                player.OutTree.SelectedNode = Player.Node(player.OutTree, "Demo\\Plant");
                // Switched back, the grid again shows raw property names such as Id and VpuPorts.
                Assert.Contains("Id", GridLabels(player));
                Assert.Contains("VpuPorts", GridLabels(player));
            }
        }

        [Fact]
        public void SimulationRunsThroughItsStates()
        {
            using (Player player = new Player("Demo.osa"))
            {
                // A long stop time keeps Advance from ending the run by itself before the fact
                // pauses it. The change also makes the project dirty, hence "Project changed" in
                // every status below.
                Set(player.Controller.CurrentProject.ProjectConfiguration, "StopTime", 1000.0);
                // Opening leaves the simulator Unloaded, and IsStartAvailable holds only for
                // Stopped or Standby.
                Assert.False(player.Menu("Simulation", "Start").Enabled);

                // Download sets the time to 0 and the state to Stopped.
                player.Menu("Simulation", "Download").PerformClick();
                Assert.Equal("Project changed, simulator Stopped.", player.Status);
                Assert.True(Player.WaitFor(() => player.Time == "Simulation time (s): 0.000"));

                player.Menu("Simulation", "Start").PerformClick();
                // Start from Stopped runs Begin, sets Running and leaves the stepping to a
                // background Run thread, so the fact waits for the time to pass 0.05 s.
                Assert.True(Player.WaitFor(() => player.Status == "Project changed, simulator Running." && player.Controller.SimulationTime > 0.05));
                Assert.False(player.Menu("Simulation", "Start").Enabled);

                // Pause sets Standby, and the Run loop ends at its next check of the state.
                player.Menu("Simulation", "Pause").PerformClick();
                Assert.True(Player.WaitFor(() => player.Status == "Project changed, simulator Standby."));
                double paused = player.Controller.SimulationTime;

                player.Menu("Simulation", "Single Step").PerformClick();
                // The expected growth is one Advance from Standby, adding one Single step time,
                // 0.01 here. Comparing to 6 decimal places absorbs binary rounding in the summed
                // times.
                Assert.Equal(paused + 0.01, player.Controller.SimulationTime, 6);

                // Stop from Standby sets Stopped and raises SimulationCompleted; the time line
                // then reports both simulated and elapsed real time.
                player.Menu("Simulation", "Stop").PerformClick();
                Assert.True(Player.WaitFor(() => player.Status == "Project changed, simulator Stopped." && player.Time.StartsWith("Simulated time (s): ") && player.Time.Contains("Elapsed real time (s): ")));
            }
        }

        [Fact]
        public void DownloadWithoutUnitsShowsTheDownloadError()
        {
            using (Player player = new Player())
            {
                player.Menu("File", "New").PerformClick();
                using (Player.Answer("OK"))
                {
                    // The new project has no units, so Download throws InvalidOperationException.
                    // The player must report this as an error with code 99.1.1003 rather than
                    // fail.
                    player.Menu("Simulation", "Download").PerformClick();
                }

                Assert.Contains(player.Messages, line => line.Contains("Error") && line.Contains("99.1.1003"));
                // The throw comes before SetSimulatorState, so the simulator stays Unloaded.
                Assert.Equal("Project present, simulator Unloaded.", player.Status);
            }
        }

        [Fact]
        public void ShowLogFileOpensTheLogOrWarnsWithItsPath()
        {
            using (Player player = new Player())
            {
                string log = OffSimApplicationComponent.MessageBrowserPanel.LogFilePath;
                player.Menu("File", "Show Log File...").PerformClick();

                // The start-up message with code 99.1.1005 must have reached the log file.
                Assert.Contains("99.1.1005", File.ReadAllText(log));
                string warning = player.Messages.LastOrDefault(line => line.Contains("99.1.1004"));
                // Passes either way: either no 99.1.1004 message was logged, or that message is a
                // warning naming the log's path.
                Assert.True(warning == null || (warning.Contains("Warning") && warning.Contains(log)));
            }
        }

        [Fact]
        public void FirstLaunchAndCopyDemoFilesCopyTheDemos()
        {
            string documents = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VeosPlayer", "VeosPlayer", "1.0");
            try
            {
                // No project is given, and the answers Yes and OK go to the dialogs raised at
                // start. Demo.zip must then be in the folder, and code 99.1.1009 names that
                // folder.
                using (Player player = new Player(null, "Yes", "OK"))
                {
                    Assert.True(File.Exists(Path.Combine(documents, "Demo.zip")));
                    Assert.Contains(player.Messages, line => line.Contains("99.1.1009") && line.Contains(documents));

                    File.Delete(Path.Combine(documents, "Demo.zip"));
                    using (Player.Answer("Yes", "OK"))
                    {
                        player.Menu("File", "Copy Demo Files").PerformClick();
                    }
                    Assert.True(File.Exists(Path.Combine(documents, "Demo.zip")));
                }
            }
            finally
            {
                // Removes the whole folder under Documents even when an assertion fails, so each
                // run starts with no demos copied.
                Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VeosPlayer"), true);
            }
        }

        [Fact]
        public void HelpShowsAboutAndReportsAMissingHelpFile()
        {
            using (Player player = new Player())
            {
                string about = null;
                // The callback joins the text of every label in the About dialog with spaces
                // before OK closes it.
                using (Player.Answer(new[] { "OK" }, dialog => about = string.Join(" ", Player.All(dialog).OfType<Label>().Select(label => label.Text))))
                {
                    player.Menu("Help", "About...").PerformClick();
                }
                Assert.Equal("VEOS Player Version 1.0 (1.0)", about);

                string help = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "Online", "torneTecHelpDesk.chm");
                // Moves the help file away so Search cannot find it. The finally block moves it
                // back even when the click throws, so later runs still have the file.
                File.Move(help, help + ".away");
                try
                {
                    using (Player.Answer("OK"))
                    {
                        player.Menu("Help", "Search").PerformClick();
                    }
                }
                finally
                {
                    File.Move(help + ".away", help);
                }
                Assert.Contains(player.Messages, line => line.Contains("99.1.1004") && line.Contains("torneTecHelpDesk.chm"));
            }
        }

        [Fact]
        public void ExitAsksToSaveThenShutsDown()
        {
            using (Player player = new Player())
            {
                // Exit asks about the changed project just as Close does and, after saving,
                // disposes the window.
                SaveAChangedUntitledProjectOn(player, "Exit");

                Assert.True(player.Form.IsDisposed);
                Assert.Null(player.Controller.CurrentProject);
                // SimulatorState is the enum value's name, so an unloaded simulator reads
                // "Unloaded".
                Assert.Equal("Unloaded", player.Controller.SimulatorState);
            }
        }

        /// <summary>
        /// Changes a new project, clicks the File menu's item and answers Save, then a file name;
        /// the question asked and the file written are checked.
        /// </summary>
        private static void SaveAChangedUntitledProjectOn(Player player, string item)
        {
            // The target file sits in the player's user data folder and is named after the menu
            // item.
            string file = Path.Combine(player.UserData, item + ".osa");
            player.Menu("File", "New").PerformClick();
            // Makes the new project dirty, so leaving it raises the question first.
            Set(player.Controller.CurrentProject.ProjectConfiguration, "StopTime", 5.0);

            // An untitled project has no SystemFile, so the save must ask for a name, as
            // Close(false) does with its SaveFileDialog.
            using (Player.SaveAs(file, "Save"))
            {
                player.Menu("File", item).PerformClick();
            }

            // Dialogs[0] holds the buttons of the first dialog shown: the question offers Save, No
            // and Cancel.
            Assert.Equal(new[] { "Save", "No", "Cancel" }, Player.Dialogs[0]);
            Assert.Contains("StopTime=\"5\"", File.ReadAllText(file));
        }

        internal static void Set(object entity, string property, object value)
        {
            // Goes through the component model, as the property grid does. An unknown name gives a
            // null descriptor, and so a NullReferenceException.
            TypeDescriptor.GetProperties(entity)[property].SetValue(entity, value);
        }

        internal static object Get(object entity, string property)
        {
            return TypeDescriptor.GetProperties(entity)[property].GetValue(entity);
        }

        /// <summary>
        /// Changes a property in the property grid as a user does, by its shown label: its row is
        /// selected first unless the grid has it selected already.
        /// </summary>
        internal static void Edit(Player player, string label, object value)
        {
            // The form must hold exactly one PropertyGrid; Single throws otherwise.
            PropertyGrid grid = Player.All(player.Form).OfType<PropertyGrid>().Single();
            GridItem item = GridItems(grid).Single(candidate => candidate.Label == label);
            if (grid.SelectedGridItem.Label != label)
            {
                grid.SelectedGridItem = item;
            }
            // Sets the value through the grid item's descriptor on the shown object. The grid's
            // protected change event is then raised as a user edit raises it, so the form's
            // handler can check or refuse the value.
            item.PropertyDescriptor.SetValue(grid.SelectedObject, value);
            Player.Raise(grid, "OnPropertyValueChanged", new PropertyValueChangedEventArgs(item, value));
        }

        /// <summary>
        /// The colour the tree paints at the right end of the node, where its text has ended.
        /// </summary>
        private static Color Painted(TreeView tree, TreeNode node)
        {
            using (Bitmap bitmap = new Bitmap(tree.Width, tree.Height))
            {
                tree.DrawToBitmap(bitmap, new Rectangle(0, 0, tree.Width, tree.Height));
                // Reads one pixel just inside the node's right and top edges, on the label's
                // background rather than its text.
                return bitmap.GetPixel(node.Bounds.Right - 1, node.Bounds.Top + 1);
            }
        }

        private static string[] GridLabels(Player player)
        {
            // Keeps only Property rows and drops category headers.
            return GridItems(Player.All(player.Form).OfType<PropertyGrid>().Single()).Where(item => item.GridItemType == GridItemType.Property).Select(item => item.Label).ToArray();
        }

        /// <summary>
        /// Drags a node of the outgoing tree onto a node of a tree (the incoming one, unless the
        /// path starts with the project) and returns the effect the player answers.
        /// </summary>
        internal static DragDropEffects Drop(Player player, string source, string target, bool dropped)
        {
            // Paths starting with Demo belong to the outgoing tree, whose root is the project; the
            // others start with a unit and belong to the incoming tree.
            TreeView targetTree = target.StartsWith("Demo\\") ? player.OutTree : player.InTree;
            TreeNode targetNode = Player.Node(targetTree, target);
            targetNode.EnsureVisible();
            // Pumped after EnsureVisible may have scrolled the tree, before Bounds is read.
            Player.Pump();
            // DragEventArgs carries screen coordinates, so the point two pixels inside the node is
            // converted from the tree's client area.
            Point point = targetTree.PointToScreen(new Point(targetNode.Bounds.X + 2, targetNode.Bounds.Y + 2));
            // The data is the source TreeNode itself. All effects are allowed and None is the
            // starting effect, so the value returned is whatever the handler set.
            DragEventArgs e = new DragEventArgs(new DataObject(Player.Node(player.OutTree, source)), 0, point.X, point.Y, DragDropEffects.All, DragDropEffects.None);
            // dropped chooses between the drop itself and only the drag-over query.
            Player.Raise(targetTree, dropped ? "OnDragDrop" : "OnDragOver", e);
            return e.Effect;
        }

        private static void Filter(TextBox box, string text)
        {
            box.Text = text;
            // Filtering happens when Return is released, not when Text is set.
            Player.Raise(box, "OnKeyUp", new KeyEventArgs(Keys.Return));
        }

        private static System.Collections.Generic.IEnumerable<GridItem> GridItems(PropertyGrid grid)
        {
            // Climbs from the selected item to the root so that every item is found whichever row
            // is selected; a grid with nothing selected throws here.
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            return Items(root);
        }

        private static System.Collections.Generic.IEnumerable<GridItem> Items(GridItem item)
        {
            // Depth first: each child comes before its own descendants, so a category precedes its
            // properties.
            return item.GridItems.Cast<GridItem>().SelectMany(child => new[] { child }.Concat(Items(child)));
        }
    }
}
