using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace torneTec.Veos.Components.VeosPlayer.Tests
{
    /// <summary>
    /// One test a job of the player, run through its window as a user runs it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartOpensTheWindowWithTheProjectGiven()
        {
            using (Player player = new Player("Demo.osa"))
            {
                Assert.Equal(new[] { "File", "Edit", "Simulation", "Help" }, Player.All(player.Form).OfType<MenuStrip>().Single().Items.Cast<ToolStripItem>().Select(item => item.Text));
                Assert.Equal(3, Player.All(player.Form).OfType<ToolStrip>().Count(strip => strip.Parent is ToolStripPanel && !(strip is MenuStrip) && !(strip is StatusStrip)));
                Assert.Equal("Demo", player.OutTree.Nodes[0].Text);
                Assert.Equal(new[] { "Plant", "Controller" }, player.InTree.Nodes.Cast<TreeNode>().Select(node => node.Text));
                Assert.Contains(player.Messages, line => line.Contains("99.1.1005"));
                Assert.Equal("Project present, simulator Unloaded.", player.Status);
                Assert.EndsWith("Demo.osa - VEOS Player", player.Form.Text);
            }
        }
    }
}
