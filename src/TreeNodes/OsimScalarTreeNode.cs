/*
 * Restricted to port entities: Name and Text take the entity's name and Tag holds the entity. A
 * null entity throws at entity.Name.
 */
using System.Windows.Forms;
using torneTec.Veos.Components.SimulationControl.Entities;

namespace torneTec.Veos.Components.VeosPlayer.TreeNodes
{
    internal abstract class OsimScalarTreeNode : TreeNode
    {

        internal class ScalarTreeNode<T> : OsimScalarTreeNode where T : IVpuPortEntity
        {
            internal ScalarTreeNode(T entity)
                : this()
            {
                this.Name = entity.Name;
                this.Text = entity.Name;
                this.Tag = entity;
            }
            public ScalarTreeNode() : base() { }
        }

    }
}
