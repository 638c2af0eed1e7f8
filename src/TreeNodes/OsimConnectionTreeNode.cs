/*
 * Wraps a port entity in a WinForms tree node by storing the entity in Tag. It sets neither Name
 * nor Text, so the node shows no label until a caller sets one.
 */
using System.Windows.Forms;
using torneTec.Veos.Components.SimulationControl.Entities;

namespace torneTec.Veos.Components.VeosPlayer.TreeNodes
{
    internal abstract class OsimConnectionTreeNode : TreeNode
    {

        internal class ConnectionTreeNode<T> : OsimConnectionTreeNode where T : IVpuPortEntity
        {
            internal ConnectionTreeNode(T entity)
                : this()
            {
                this.Tag = entity;
            }
            public ConnectionTreeNode() : base() { }
        }

    }
}
