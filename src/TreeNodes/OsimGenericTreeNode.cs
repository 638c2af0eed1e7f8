/*
 * Wraps any IEntity in a WinForms tree node. Name and Text both take the entity's name, and Tag
 * holds the entity; the parameterless constructor leaves an empty node.
 */
using System.Windows.Forms;
using torneTec.Veos.Components.SimulationControl.Entities;
namespace torneTec.Veos.Components.VeosPlayer.TreeNodes
{

    internal abstract class OsimGenericTreeNode : TreeNode
    {

        internal class GenericTreeNode<T> : OsimGenericTreeNode where T : IEntity
        {
            internal GenericTreeNode(T entity)
                : this()
            {
                // TreeNodeCollection lookups such as Find match on Name, so two entities with the
                // same name collide.
                this.Name = entity.Name; // key for referencing
                this.Text = entity.Name;
                this.Tag = entity;
            }
            public GenericTreeNode() : base() { }
        }
    }
}
