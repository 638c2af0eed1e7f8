/*
 * xUnit tests that open the player on projects from the Data folder and check the rules its jobs
 * depend on. They cover which port drops are accepted, rejection of bad property values, the save
 * prompts of close, new and load, and imports that fail. They also cover tree refresh timing and
 * demo file copying. Each test holds a Player in a using block, so teardown runs even when an
 * assertion fails. Dialog-raising calls are wrapped in Player.Answer to click the expected
 * buttons. Non-public CommandFactory methods are reached through reflection on its current
 * Instance.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Veos.Components.SimulationControl.Entities;
using torneTec.Veos.Components.VeosPlayer.Gui;
using Xunit;

namespace torneTec.Veos.Components.VeosPlayer.Tests
{
    /// <summary>
    /// The rules, branches and error paths the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Outgoing tree paths start at the project node "Demo", incoming ones at the VPU node,
        /// joined by backslashes.
        /// </summary>
        private const string PlantOut = "Demo\\Plant\\Outgoing VPU Ports\\";
        private const string ControllerOut = "Demo\\Controller\\Outgoing VPU Ports\\";
        private const string PlantIn = "Plant\\Incoming VPU Ports\\";
        private const string ControllerIn = "Controller\\Incoming VPU Ports\\";

        [Fact]
        public void DropsThatCannotConnectAndEditsWhileRunningAreRefused()
        {
            using (Player player = new Player("Demo.osa"))
            {
                // Accepted: an outgoing port onto the other VPU's incoming port, and one array
                // element onto one element of another array.
                Assert.Equal(DragDropEffects.Copy, JobTests.Drop(player, ControllerOut + "Throttle", PlantIn + "Throttle", false));
                Assert.Equal(DragDropEffects.Copy, JobTests.Drop(player, PlantOut + "Wheels(4)\\[1]", ControllerIn + "Gears(3)\\[2]", false));
                // Refused, in order: onto the same VPU, onto an outgoing port, scalar onto array,
                // array onto scalar, a 4-element array onto a 3-element one, and a whole array
                // onto one element.
                Assert.Equal(DragDropEffects.None, JobTests.Drop(player, PlantOut + "Speed", PlantIn + "Throttle", false));
                Assert.Equal(DragDropEffects.None, JobTests.Drop(player, ControllerOut + "Throttle", PlantOut + "Speed", false));
                Assert.Equal(DragDropEffects.None, JobTests.Drop(player, PlantOut + "Speed", ControllerIn + "Wheels(4)", false));
                Assert.Equal(DragDropEffects.None, JobTests.Drop(player, PlantOut + "Wheels(4)", ControllerIn + "Brake", false));
                Assert.Equal(DragDropEffects.None, JobTests.Drop(player, PlantOut + "Wheels(4)", ControllerIn + "Gears(3)", false));
                Assert.Equal(DragDropEffects.None, JobTests.Drop(player, PlantOut + "Wheels(4)", ControllerIn + "Gears(3)\\[2]", false));
                // Refused where the tree already shows a "Speed (VPU: Controller)" node under
                // Plant's Speed; that connection node is refused as a source too.
                Assert.Equal(DragDropEffects.None, JobTests.Drop(player, PlantOut + "Speed", ControllerIn + "Speed", false));
                Assert.Equal(DragDropEffects.None, JobTests.Drop(player, PlantOut + "Speed\\Speed (VPU: Controller)", ControllerIn + "Brake", false));

                // Download comes before Start; while running, both the drop and removing Plant are
                // expected to have no effect.
                player.Controller.Download();
                player.Controller.Start();
                Assert.Equal(DragDropEffects.None, JobTests.Drop(player, ControllerOut + "Throttle", PlantIn + "Throttle", true));
                player.OutTree.SelectedNode = Player.Node(player.OutTree, "Demo\\Plant");
                player.Form.editorController.RemoveSelected();
                player.Controller.Stop();

                // Checked after Stop: both VPUs remain and Plant's Throttle has no connection
                // node, so none of the drops onto it left a connection.
                Assert.Equal(2, player.Controller.CurrentProject.Vpus.Count);
                Assert.Empty(Player.Node(player.InTree, PlantIn + "Throttle").Nodes);
            }
        }

        [Fact]
        public void PropertyChecksPutBackBadValuesAndKeepGoodOnes()
        {
            // Each row gives the tree node, the grid label, the property name, a bad value, a good
            // value and the message code. The casts in the first row make the bad and good slots
            // object in every row, so uint and double values share one array.
            var cases = new[]
            {
                ("Demo\\Plant", "COM port ID", "ComPortId", (object)100u, (object)99u, "1016"),
                ("Demo\\Plant", "Timer drift", "TimerDrift", -0.5, 0.5, "1017"),
                ("Demo\\Plant", "Timer offset", "TimerOffset", -0.5, 0.5, "1018"),
                ("Demo\\Configuration", "Break time", "BreakTime", -1.0, 2.0, "1014"),
                ("Demo\\Configuration", "Stop time", "StopTime", -1.0, 20.0, "1012"),
                ("Demo\\Configuration", "Single step time", "SingleStepTime", double.PositiveInfinity, 0.5, "1013"),
                ("Demo\\Configuration", "Real time acc. fact.", "RealTimeAccFact", double.NaN, 2.0, "1015"),
            };
            using (Player player = new Player("Demo.osa"))
            {
                foreach (var (node, label, property, bad, good, code) in cases)
                {
                    player.OutTree.SelectedNode = Player.Node(player.OutTree, node);
                    object entity = player.OutTree.SelectedNode.Tag;
                    object old = JobTests.Get(entity, property);

                    JobTests.Edit(player, label, bad);
                    // A bad value is put back and logged once under "99.1." plus the row's code.
                    Assert.Equal(old, JobTests.Get(entity, property));
                    Assert.Single(player.Messages, line => line.Contains("99.1." + code));

                    // The good value is kept, and the count staying at one shows it logged nothing
                    // new; each code differs, so rows do not count each other's lines.
                    JobTests.Edit(player, label, good);
                    Assert.Equal(good, JobTests.Get(entity, property));
                    Assert.Single(player.Messages, line => line.Contains("99.1." + code));
                }
            }
        }

        [Fact]
        public void CloseAnswersSaveNoAndCancelAndLoadAndNewStopOnCancel()
        {
            using (Player player = new Player())
            {
                string file = player.Copy("Demo.osa");
                player.Controller.Load(file);
                // With nothing changed, DialogClose reports No; setting StopTime then gives an
                // unsaved change.
                Assert.Equal(Common.Libraries.VeosTypes.DialogResultCode.No, player.Controller.DialogClose());
                JobTests.Set(player.Controller.CurrentProject.ProjectConfiguration, "StopTime", 5.0);

                // Cancel stops Close, New and Load alike, so "Demo" is still open afterwards.
                using (Player.Answer("Cancel"))
                {
                    Assert.False(player.Controller.Close(false));
                }
                using (Player.Answer("Cancel"))
                {
                    player.Controller.New();
                }
                using (Player.Answer("Cancel"))
                {
                    player.Controller.Load(Path.Combine(Player.Data, "Import.osa"));
                }
                Assert.Equal("Demo", player.OutTree.Nodes[0].Text);

                // Saving writes the change to the copy and leaves the tree empty.
                using (Player.Answer("Save"))
                {
                    Assert.True(player.Controller.Close(false));
                }
                Assert.Contains("StopTime=\"5\"", File.ReadAllText(file));
                Assert.Empty(player.OutTree.Nodes);

                player.Controller.Load(file);
                JobTests.Set(player.Controller.CurrentProject.ProjectConfiguration, "StopTime", 7.0);
                // "No" discards the change to 7, so the file still holds 5 and New opens
                // "Untitled".
                using (Player.Answer("No"))
                {
                    player.Controller.New();
                }
                Assert.Contains("StopTime=\"5\"", File.ReadAllText(file));
                Assert.Equal("Untitled", player.OutTree.Nodes[0].Text);

                JobTests.Set(player.Controller.CurrentProject.ProjectConfiguration, "StopTime", 7.0);
                // Two dialogs are answered, the save prompt and a second one that is cancelled;
                // Close then fails and "Untitled" stays open.
                using (Player.Answer("Save", "Cancel"))
                {
                    Assert.False(player.Controller.Close(false));
                }
                Assert.Equal(2, Player.Dialogs.Count);
                Assert.Equal("Untitled", player.OutTree.Nodes[0].Text);
            }
        }

        [Fact]
        public void AFailedImportShowsTheImportErrorAndKeepsWhatWasImported()
        {
            using (Player player = new Player("Demo.osa"))
            {
                // Two OK answers cover the dialogs this import raises.
                using (Player.Answer("OK", "OK"))
                {
                    player.Controller.Import(Path.Combine(Player.Data, "Twins.osa"), player.OutTree, player.InTree);
                }

                // The log names Logger with code 1019, yet exactly one Logger VPU stays in the
                // project.
                Assert.Contains(player.Messages, line => line.Contains("99.1.1019") && line.Contains("Logger"));
                Assert.Single(player.Controller.CurrentProject.Vpus, vpu => vpu.Name == "Logger");
                // The incoming tree shows Logger only after pumping, so the check waits for it.
                Assert.True(Player.WaitFor(() => player.InTree.Nodes.Cast<TreeNode>().Any(node => node.Text == "Logger")));
            }
        }

        [Fact]
        public void TreeRefreshesAreGatedAndKeepExpandedAndSelectedNodes()
        {
            using (Player player = new Player("Demo.osa"))
            {
                Player.Node(player.OutTree, "Demo\\Plant").Expand();
                player.OutTree.SelectedNode = Player.Node(player.OutTree, PlantOut + "Speed");
                IProject project = player.Controller.CurrentProject;
                IVpuPortEntity wheels = project.Vpus[0].VpuPorts.Single(port => port.Name == "Wheels");
                IVpuPortEntity gears = project.Vpus[1].VpuPorts.Single(port => port.Name == "Gears");

                // Connects through the entities, not the UI, so only the tree's own refresh can
                // show it.
                wheels.AddVpuPortConnection(0, gears.DataElements[0]);

                // The first change shows at once and keeps Plant expanded, Controller collapsed
                // and Speed selected.
                Assert.NotNull(Player.Node(player.OutTree, PlantOut + "Wheels(4)\\[0]\\Gears[0] (VPU: Controller)"));
                Assert.True(Player.Node(player.OutTree, "Demo\\Plant").IsExpanded);
                Assert.False(Player.Node(player.OutTree, "Demo\\Controller").IsExpanded);
                Assert.Equal(PlantOut + "Speed", player.OutTree.SelectedNode.FullPath);

                // A second change right after is not shown yet but appears once messages are
                // pumped, so refreshes soon after one another are held back.
                wheels.AddVpuPortConnection(1, gears.DataElements[1]);

                Assert.DoesNotContain(Player.Nodes(player.OutTree), node => node.Text == "Gears[1] (VPU: Controller)");
                Assert.True(Player.WaitFor(() => Player.Nodes(player.OutTree).Any(node => node.Text == "Gears[1] (VPU: Controller)")));
            }
        }

        [Fact]
        public void CopyingDemosTakesTopLevelZipFilesOnlyAndWarnsOnFailure()
        {
            using (Player player = new Player())
            {
                string source = Path.Combine(player.UserData, "source");
                string destination = Path.Combine(player.UserData, "destination");
                Directory.CreateDirectory(Path.Combine(source, "sub"));
                Directory.CreateDirectory(destination);
                // Source holds a lower-case and an upper-case zip, a text file and a zip in a
                // subfolder; destination holds an older a.zip and a file of its own.
                foreach (string file in new[] { "a.zip", "b.txt", "D.ZIP", Path.Combine("sub", "c.zip") })
                {
                    File.WriteAllText(Path.Combine(source, file), file);
                }
                File.WriteAllText(Path.Combine(destination, "a.zip"), "old");
                File.WriteAllText(Path.Combine(destination, "own.osa"), "own");

                Invoke("CopyDirectory", source, destination);

                // Only a.zip was copied: the text file, the upper-case "D.ZIP" and the nested zip
                // were skipped, and own.osa stayed.
                Assert.Equal(new[] { "a.zip", "own.osa" }, Directory.GetFiles(destination).Select(Path.GetFileName).OrderBy(name => name));
                // The old a.zip was overwritten with the source's content.
                Assert.Equal("a.zip", File.ReadAllText(Path.Combine(destination, "a.zip")));
                Assert.Empty(Directory.GetDirectories(destination));

                // Given a file path, the demo copy logs a warning with code 1010.
                Invoke("CopyDemoFilesRun", Path.Combine(destination, "a.zip"));
                Assert.Contains(player.Messages, line => line.Contains("Warning") && line.Contains("99.1.1010"));
            }
        }

        private static void Invoke(string method, params object[] arguments)
        {
            // Looks up a non-public instance method by name only and passes the arguments as
            // given.
            typeof(CommandFactory).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(CommandFactory.Instance, arguments);
        }
    }
}
