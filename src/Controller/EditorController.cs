/*
 * Connects the main form's two port tree views to editing of the loaded project. Dropping a file
 * ending in ".osa" on the form or on either tree loads it through OffSimController. Dragging a
 * port node from the outgoing tree onto a port or element node creates a model connection and its
 * tree nodes, once a chain of checks on kind, size, direction and occupancy has passed. Other
 * methods remove the selected unit or connection, highlight a node's counterpart in the other tree
 * and cut leaf nodes by a text filter. Which tree counts as "current" depends on whether the
 * incoming tree has focus, and no connection edit is made while the simulator is in Standby or
 * Running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.Veos.Common.Libraries.VeosObjectModel;
using torneTec.Veos.Common.Libraries.VeosTypes;
using torneTec.Veos.Components.SimulationControl.Entities;
using torneTec.Veos.Components.VeosPlayer.Gui;
using torneTec.Veos.Components.VeosPlayer.TreeNodes;

namespace torneTec.Veos.Components.VeosPlayer.Controller
{
    /// <summary>
    /// Holds no state but the form reference, so every method reads the trees and selection live
    /// from the form at call time.
    /// </summary>
    class EditorController
    {
        /// <summary>
        /// May be null: the constructor then wires no events, but the other methods use this field
        /// without a null check.
        /// </summary>
        public MainForm mainForm;

        #region constructor

        /// <summary>
        /// Registers all drag and drop handlers; with a null form nothing is registered and the
        /// controller reacts to no drag event.
        /// </summary>
        public EditorController(MainForm mainForm)
        {
            this.mainForm = mainForm;

            if (mainForm != null)
            {
                // ItemDrag is wired on the outgoing tree only, so connection drags can start only
                // there, while both trees accept DragOver and DragDrop.
                mainForm.projectTreeView_OutgoingPorts.ItemDrag +=
                    new System.Windows.Forms.ItemDragEventHandler(this.treeView1_ItemDrag);
                mainForm.projectTreeView_IncomingPorts.DragOver += new DragEventHandler(this.treeView1_DragOver);
                mainForm.projectTreeView_OutgoingPorts.DragOver += new DragEventHandler(this.treeView1_DragOver);
                mainForm.projectTreeView_IncomingPorts.DragDrop += new DragEventHandler(this.treeView1_DragDrop);
                mainForm.projectTreeView_OutgoingPorts.DragDrop += new DragEventHandler(this.treeView1_DragDrop);

                // Form-level handlers cover drops outside the two trees, which only load .osa
                // files.
                mainForm.DragOver += new DragEventHandler(mainForm_DragOver);
                mainForm.DragDrop += new DragEventHandler(mainForm_DragDrop);
            }
        }

        #endregion

        #region osa file drop handling

        /// <summary>
        /// Runs the same checks as a drop with dropped set to false, so the cursor shows Copy
        /// exactly when a real drop would load a file.
        /// </summary>
        public void mainForm_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropMainForm(sender, e, false).Effect;
        }

        public void mainForm_DragDrop(object sender, DragEventArgs e)
        {
            DragDropMainForm(sender, e, true);
        }

        /// <summary>
        /// Shared by hover and drop; hover only sets the effect, and drop also loads the file.
        /// </summary>
        private DragEventArgs DragDropMainForm(object sender, DragEventArgs e, bool dropped)
        {
            // Reset first so that any data without a matching file name ends as None.
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var fileNames = e.Data.GetData(DataFormats.FileDrop) as string[];

                if (fileNames != null && fileNames.Any())
                {
                    foreach (var fileName in fileNames)
                    {
                        // EndsWith is case-sensitive here, so "a.osa" is accepted and "A.OSA" is
                        // not.
                        if (fileName.EndsWith(".osa"))
                        {
                            if (dropped)
                            {
                                // Load runs only on the actual drop, never while hovering.
                                OffSimController.Instance.Load(fileName);
                            }

                            e.Effect = DragDropEffects.Copy;
                            // Stops at the first match, so of the files "x.txt", "a.osa" and
                            // "b.osa" only "a.osa" is loaded.
                            break;
                        }
                    }
                }
            }

            // Returns the same DragEventArgs instance it was given, so callers reading .Effect get
            // the value just set on e.
            return e;
        }

        #endregion

        #region port drop handling

        private void treeView1_DragDrop(object sender, DragEventArgs e)
        {
            e.Effect = DragDropTreeNode(sender, e, true).Effect;
        }

        /// <summary>
        /// Starts a drag of the dragged item (a TreeNode) with every effect allowed; the item is
        /// read back from the data object in DragDropTreeNode.
        /// </summary>
        private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            mainForm.DoDragDrop(e.Item, DragDropEffects.All);
        }

        private void treeView1_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropTreeNode(sender, e, false).Effect;
        }

        private DragEventArgs DragDropTreeNode(object sender, DragEventArgs e, bool dropped)
        {
            // A dragged file carries "FileNameW", so a file dropped on a tree is handled as a
            // project load rather than as a node drag.
            if (e.Data.GetDataPresent("FileNameW"))
            {
                return DragDropMainForm(sender, e, dropped);
            }

            string[] formats = e.Data.GetFormats();
            var sourceTreeNode = default(TreeNode);
            
            // The dragged TreeNode is read from the last data format: .NET Framework holds it
            // under the second of two formats, Mono under a single one.
            if (formats.Length > 0)
            {
                sourceTreeNode = e.Data.GetData(formats[formats.Length - 1]) as TreeNode;
            }


            // Blocks connecting while the simulator is in Standby or Running, whatever is being
            // dragged.
            if (IsSimulationRunning())
            {
                e.Effect = DragDropEffects.None;
                return e;
            }
            else
            {
                // When no TreeNode was found in the data, the checks below are skipped and
                // e.Effect is returned as it came in.
                if (sourceTreeNode != null)
                {
                    // Connection nodes can't be used as the source of a new connection.
                    if (sourceTreeNode is OsimConnectionTreeNode)
                    {
                        e.Effect = DragDropEffects.None;
                        return e;
                    }
                    // checking first if the element that take place in the dragDrop operation is 
                    // a Port in this case, we check only if the sourceNode is a VPU port, because the target node has alredy been checked in the previous operation
                    else if ((sourceTreeNode.Tag is IVpuPortEntity) || (sourceTreeNode.Tag is IVpuPortDataElementEntity))
                    {
                        TreeView destination = sender as TreeView;                   

                        // Copy is the starting verdict; each failed check below sets None and
                        // returns at once.
                        e.Effect = DragDropEffects.Copy;
                        if (destination != null)
                        {
                            // detect if the droped point is on a treeNode
                            TreeNode targetTreeNode = destination.GetNodeAt(destination.PointToClient(new System.Drawing.Point(e.X, e.Y)));

                            // check whether the Target node is in the tree view.
                            if (targetTreeNode == null)
                            {
                                e.Effect = DragDropEffects.None;
                                return e;
                            }
                            // Dropping a node on itself is refused.
                            if (targetTreeNode == sourceTreeNode)
                            {
                                e.Effect = DragDropEffects.None;
                                return e;
                            }

                            // check the right direction
                            var targetNamePreElements = targetTreeNode.FullPath.Split('\\');
                            var sourceNameElements = sourceTreeNode.FullPath.Split('\\');

                            // The target's root node text is compared with the second element of
                            // the source path. Example: source path "Project\U1\Out1" and target
                            // path "U1\In1" give U1 == U1, so the drop is refused; with units at
                            // the incoming root and under the project node in the outgoing tree,
                            // both paths then name the same unit.
                            if (targetNamePreElements.Count() > 1 && sourceNameElements.Any() && targetNamePreElements[0] == sourceNameElements[1])
                            {
                                e.Effect = DragDropEffects.None;
                                return e;
                            }

                            // check if the target node is a port and if s&t direction is equal
                            if ((targetTreeNode.Tag is IVpuPortEntity) || (targetTreeNode.Tag is IVpuPortDataElementEntity))
                            {
                                // An element node resolves to its parent port, so the size and
                                // direction checks below always compare whole ports.
                                IVpuPortEntity targetPort = PortParent(targetTreeNode);
                                IVpuPortEntity sourcePort = PortParent(sourceTreeNode);

                                // These flags stay false for element nodes, so the two
                                // scalar/vector checks below apply only when the source node is a
                                // whole port.
                                bool sourceVectorPort = false;
                                bool sourceScalarPort = false;
                                bool targetVectorPort = false;
                                bool targetScalarPort = false;

                                if(sourceTreeNode.Tag is IVpuPortEntity)
                                {
                                    sourceVectorPort = ((IVpuPortEntity) sourceTreeNode.Tag).IsVectorPort;
                                    sourceScalarPort = ((IVpuPortEntity) sourceTreeNode.Tag).IsScalarPort;
                                }

                                if (targetTreeNode.Tag is IVpuPortEntity)
                                {
                                    targetVectorPort = ((IVpuPortEntity)targetTreeNode.Tag).IsVectorPort;
                                    targetScalarPort = ((IVpuPortEntity)targetTreeNode.Tag).IsScalarPort;
                                }

                                // check if scalar port connection
                                if ((sourceTreeNode.Tag is IVpuPortEntity) )
                                {
                                    // A whole scalar port can't be dropped on a whole vector port,
                                    // and the next block refuses the reverse.
                                    if (sourceScalarPort && targetTreeNode.Tag is IVpuPortEntity)
                                    {
                                        if(targetVectorPort)
                                        {
                                            e.Effect = DragDropEffects.None;
                                            return e;
                                        }
                                    }
                                }

                                if (sourceTreeNode.Tag is IVpuPortEntity)
                                {
                                    if (sourceVectorPort && targetTreeNode.Tag is IVpuPortEntity)
                                    {
                                        if(targetScalarPort)
                                        {
                                            e.Effect = DragDropEffects.None;
                                            return e;
                                        }
                                    }
                                }
                                
  
                                // If both owning ports are vectors, two whole ports must have the
                                // same PortArraySize, and a mix (whole port with element) is
                                // refused; only element to element or port to port of equal size
                                // passes.
                                if (((sourcePort.IsVectorPort == true) && (targetPort.IsVectorPort == true)))
                                {
                                    if ((sourceTreeNode.Tag is IVpuPortEntity) && (targetTreeNode.Tag is IVpuPortEntity))
                                    {
                                        if (targetPort.PortArraySize != sourcePort.PortArraySize)
                                        {
                                            e.Effect = DragDropEffects.None;
                                            return e;
                                        }
                                    }
                                    else if (!(sourceTreeNode.Tag is IVpuPortDataElementEntity) || !(targetTreeNode.Tag is IVpuPortDataElementEntity))
                                    {
                                        e.Effect = DragDropEffects.None;
                                        return e;
                                    }
                                }

                                // Direction is compared as text against the enum names: the source
                                // must be Out or OutIn and the target In or OutIn.
                                if (!((sourcePort.Direction == VpuPortDirection.Out.ToString()) || (sourcePort.Direction == VpuPortDirection.OutIn.ToString())))
                                {
                                    e.Effect = DragDropEffects.None;
                                    return e;
                                }

                                if (!((targetPort.Direction == VpuPortDirection.In.ToString()) || (targetPort.Direction == VpuPortDirection.OutIn.ToString())))
                                {
                                    e.Effect = DragDropEffects.None;
                                    return e;
                                }

                                // check if the target node is vector
                                if ((targetTreeNode.Tag is IVpuPortEntity)
                                    && (((IVpuPortEntity)targetTreeNode.Tag).IsVectorPort))
                                {

                                    // A whole vector port is refused as target if any of its
                                    // element nodes already has child nodes.
                                    for (int i = 1; i <= targetTreeNode.Nodes.Count; i++)
                                    {
                                        if (targetTreeNode.Nodes[i - 1].Nodes.Count > 0)
                                        {
                                            e.Effect = DragDropEffects.None;
                                            return e;
                                        }
                                    }
                                }
                                // check if the target node is scalar
                                else if (targetTreeNode.Tag is IVpuPortEntity
                                         && (((IVpuPortEntity)targetTreeNode.Tag).IsScalarPort))
                                {
                                    // A scalar port target must have no child nodes yet.
                                    if (targetTreeNode.Nodes.Count > 0)
                                    {
                                        e.Effect = DragDropEffects.None;
                                        return e;
                                    }
                                }
                                // check if the target node is a vector subnode
                                else if (targetTreeNode.Tag is IVpuPortDataElementEntity
                                    && ((IVpuPortEntity)targetTreeNode.Parent.Tag).IsVectorPort)
                                {
                                    // A single vector element target must have no child nodes yet;
                                    // its parent's Tag is cast to a port, so an element node's
                                    // parent must carry a port.
                                    if (targetTreeNode.Nodes.Count > 0)
                                    {
                                        e.Effect = DragDropEffects.None;
                                        return e;
                                    }
                                }

                                if (targetTreeNode is OsimConnectionTreeNode)
                                {
                                    e.Effect = DragDropEffects.None;
                                    return e;
                                }

                                // Hover stops here with Copy; only a real drop changes the model
                                // and trees.
                                if (dropped)
                                {
                                    bool portsConnected = false;
                                    // Selecting the pair lets both trees show the nodes that are
                                    // being connected.
                                    destination.SelectedNode = targetTreeNode;

                                    sourceTreeNode.TreeView.SelectedNode = sourceTreeNode;

                                    // special case for restoring source connections need a sourceSignalIndex--> the source node is the complete VectorPort because we do DragAndDrop
                                    // see uc save and restore test: CON-01-20_P
                                    if(sourceTreeNode.Tag is IVpuPortEntity)
                                    {
                                        // A whole vector port dropped on a vector port of equal
                                        // size is connected element by element instead of as one
                                        // connection.
                                        if(((IVpuPortEntity)sourceTreeNode.Tag).IsVectorPort)
                                        {
                                            OffSimController.Instance.RefreshTreesOff();
                                            for (int i = 1; i <= sourceTreeNode.Nodes.Count; i++)
                                            {
                                                // The i-th source element node is paired with the
                                                // i-th target element node by position; with four
                                                // elements each, indices 0..3 pair 0 to 0, 1 to 1
                                                // and so on, and one connection node pair is created
                                                // per element.
                                                sourcePort.AddVpuPortConnection(
                                                    ((IVpuPortDataElementEntity)sourceTreeNode.Nodes[i - 1].Tag).ElementIndex, 
                                                    (IVpuPortDataElementEntity) targetTreeNode.Nodes[i-1].Tag);

                                                CommandFactory.Instance.CreateVpuPortConnectionNodes(targetTreeNode.Nodes[i - 1], sourceTreeNode.Nodes[i - 1]);
                                            }
                                            // update all portIndices
                                            OffSimController.Instance.CurrentProject.InitVpuConnections();
                                            // refresh all tree views
                                            OffSimController.Instance.RefreshTreesOn();
                                            portsConnected = true;
                                        }
                                    }

                                    // Single connections: the four branches below cover scalar or
                                    // element source against element or scalar target.
                                    if (!portsConnected)
                                    {
                                        OffSimController.Instance.RefreshTreesOff();
                                        // For a scalar source the overload without an index is
                                        // used; for an element source its ElementIndex selects the
                                        // source slot.
                                        if (targetTreeNode.Tag is IVpuPortDataElementEntity)
                                        {
                                            if (sourceTreeNode.Tag is IVpuPortEntity)
                                            {
                                                // connect scalar to vectorElement
                                                sourcePort.AddVpuPortConnection((IVpuPortDataElementEntity)targetTreeNode.Tag);
                                            }
                                            else
                                            {
                                                // connect vectorElement to vectorElement
                                                sourcePort.AddVpuPortConnection(
                                                    ((IVpuPortDataElementEntity)sourceTreeNode.Tag).ElementIndex, 
                                                    (IVpuPortDataElementEntity) targetTreeNode.Tag);
                                            }
                                            
                                            // update all portIndices
                                            OffSimController.Instance.CurrentProject.InitVpuConnections();
                                        }
                                        else if (targetTreeNode.Tag is IVpuPortEntity)
                                        {
                                            // A scalar target is addressed through its first data
                                            // element, since a scalar port is connected as one
                                            // element.
                                            if (sourceTreeNode.Tag is IVpuPortDataElementEntity)
                                            {
                                                // connect vectorElement to Scalar
                                                sourcePort.AddVpuPortConnection(
                                                    ((IVpuPortDataElementEntity)sourceTreeNode.Tag).ElementIndex, 
                                                    targetPort.DataElements.ElementAt(0));
                                            }
                                            else
                                            {
                                                // connect scalar to Scalar
                                                sourcePort.AddVpuPortConnection(targetPort.DataElements.ElementAt(0));
                                            }

                                            // update all portIndices
                                            OffSimController.Instance.CurrentProject.InitVpuConnections();

                                        }
                                        // refresh all tree views
                                        OffSimController.Instance.RefreshTreesOn();

                                        // Tree nodes are created after RefreshTreesOn, once for
                                        // the dropped pair, unlike the vector branch, which
                                        // creates them inside its loop.
                                        CommandFactory.Instance.CreateVpuPortConnectionNodes(targetTreeNode, sourceTreeNode);
                                    }
                                }
                            }
                            else
                            {
                                e.Effect = DragDropEffects.None;
                                return e;
                            }
                        }
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                        return e;
                    }
                }
            }

            return e;
        }


        /// <summary>
        /// Returns the port that owns the node: the parent's port for an element node, the node's
        /// own port otherwise, and null if the Tag (or the parent Tag) isn't a port.
        /// </summary>
        private IVpuPortEntity PortParent(TreeNode targetTreeNode)
        {
            if (targetTreeNode.Tag is IVpuPortDataElementEntity)
            {
                return targetTreeNode.Parent.Tag as IVpuPortEntity;
            }
            else
            {
                return targetTreeNode.Tag as IVpuPortEntity;
            }

        }

        #endregion

        #region Port treenode color handling

        /// <summary>
        /// Removes color hightlighting.
        /// </summary>
        /// <param name="treeNodes"></param>
        private void UnColorizeTreeNode(IEnumerable<TreeNode> treeNodes)
        {
            // Restores the tree's default colors and assigns only where a node differs, so nodes
            // that aren't highlighted keep their values untouched.
            foreach(TreeNode treeNode in treeNodes)
            {
                if (treeNode.ForeColor != treeNode.TreeView.ForeColor)
                {
                    treeNode.ForeColor = treeNode.TreeView.ForeColor;
                }
                if(treeNode.BackColor != treeNode.TreeView.BackColor)
                {
                    treeNode.BackColor = treeNode.TreeView.BackColor;
                }
            }
        }

        /// <summary>
        /// Removes color hightlighting.
        /// </summary>
        /// <param name="node"></param>
        public void UnColorizeTreeNode(TreeNode node)
        {
            // If the incoming tree has no focus, the outgoing tree is taken as current, even when
            // neither tree has focus.
            TreeView treeViewCurrent = null;
            TreeView treeViewCorresponding = null;

            if (mainForm.projectTreeView_IncomingPorts.Focused)
            {
                treeViewCurrent = mainForm.projectTreeView_IncomingPorts;
                treeViewCorresponding = mainForm.projectTreeView_OutgoingPorts;
            }
            else
            {
                treeViewCurrent = mainForm.projectTreeView_OutgoingPorts;
                treeViewCorresponding = mainForm.projectTreeView_IncomingPorts;
            }
  
            // GetAllSubNodes is lazy, so its nodes are only walked once UnColorizeTreeNode runs
            // inside the BeginUpdate/EndUpdate bracket below.
            var treeNodes = GetAllSubNodes(treeViewCurrent.Nodes);

            // BeginUpdate/EndUpdate on both trees holds repainting until all colors are reset, so
            // the trees are redrawn once rather than per node.
            treeViewCurrent.BeginUpdate();
            treeViewCorresponding.BeginUpdate();
            UnColorizeTreeNode(treeNodes);

            treeNodes = GetAllSubNodes(treeViewCorresponding.Nodes);
            UnColorizeTreeNode(treeNodes);

            treeViewCurrent.EndUpdate();
            treeViewCorresponding.EndUpdate();
        }

        /// <summary>
        /// Select all port nodes of the connections of the selected node and mark them.
        /// </summary>
        /// <param name="node">The selected node.</param>
        public void ColorizeTreeNode(TreeNode node)
        {
            TreeView treeViewCurrent = null;
            TreeView treeViewCorresponding = null;

            if (mainForm.projectTreeView_IncomingPorts.Focused)
            {
                treeViewCurrent = mainForm.projectTreeView_IncomingPorts;
                treeViewCorresponding = mainForm.projectTreeView_OutgoingPorts;
            }
            else
            {
                treeViewCurrent = mainForm.projectTreeView_OutgoingPorts;
                treeViewCorresponding = mainForm.projectTreeView_IncomingPorts;
            }
            
            treeViewCurrent.BeginUpdate();
            treeViewCorresponding.BeginUpdate();

            var treeNodes = GetAllSubNodes(treeViewCurrent.Nodes);
            UnColorizeTreeNode(treeNodes);

            treeNodes = GetAllSubNodes(treeViewCorresponding.Nodes);
            UnColorizeTreeNode(treeNodes);
            // Every node in both trees is reset first, so only the given node and its counterpart
            // stay highlighted.
            node.ForeColor = Color.White;
            node.BackColor = Color.LightSkyBlue;

            // The counterpart is found by the node's Name key, and only unit or connection nodes
            // in the other tree are accepted as a match.
            TreeNode correspondingNode = CorrespondingNode(treeViewCorresponding, node.Name);

            if (correspondingNode != null)
            {
                correspondingNode.ForeColor = Color.White;
                correspondingNode.BackColor = Color.LightSkyBlue;
                treeViewCorresponding.SelectedNode = correspondingNode;

                // Selecting the counterpart doesn't scroll it into view, so EnsureVisible is
                // called when it is off screen.
                if (!treeViewCorresponding.SelectedNode.IsVisible)
                {
                    treeViewCorresponding.SelectedNode.EnsureVisible();
                }
            }

            treeViewCurrent.EndUpdate();
            treeViewCorresponding.EndUpdate();
        }

        /// <summary>
        /// Find element in treeView.
        /// </summary>
        /// <param name="treeViewCorresponding">TreeView to search.</param>
        /// <param name="connectionNode">Node to search for.</param>
        /// <returns>Corresponding TreeNode or null.</returns>
        public TreeNode CorrespondingConnectionNode(TreeView treeViewCorresponding, TreeNode connectionNode)
        {
            return CorrespondingNode(treeViewCorresponding, connectionNode.Name);
        }


        /// <summary>
        /// All SubNodes from specified treeNodes
        /// </summary>
        /// <param name="treeNodeCollection">Collection of node to search.</param>
        /// <returns>All subnodes.</returns>
        private IEnumerable<TreeNode> GetAllSubNodes(TreeNodeCollection treeNodeCollection)
        {
            // Depth-first, each parent before its children: for A with children B (child C) and D
            // it yields A, B, C, D.
            foreach (TreeNode treeNode in treeNodeCollection)
            {
                yield return treeNode;
                if (treeNode.Nodes.Count > 0)
                {
                    foreach(var subTreeNodes in GetAllSubNodes(treeNode.Nodes))
                    {
                       yield return subTreeNodes;
                    }
                }
            }
        }

        /// <summary>
        /// Filters the outgoing tree, whose fourth level (root, unit, port, then entries) is cut;
        /// an empty filter leaves the tree as is.
        /// </summary>
        internal void FilterOutPorts(TreeView treeview, string filter)
        {
            if (filter != string.Empty)
            {
                foreach (TreeNode treeNode in treeview.Nodes)
                {
                    foreach (TreeNode vpuSubNode in treeNode.Nodes)
                    {
                        foreach (TreeNode portSubNode in vpuSubNode.Nodes)
                        {
                            // Only tree nodes are removed, and no model call is made, so the
                            // filtered nodes stay in the project.
                            for (int i = 0; i < portSubNode.Nodes.Count; ++i)
                            {
                                if (!portSubNode.Nodes[i].Text.Contains(filter))
                                {
                                    // After RemoveAt the next node moves into index i, so i is
                                    // stepped back; for "a1", "b2", "a3" with filter "a" the loop
                                    // removes "b2" and still checks "a3".
                                    portSubNode.Nodes.RemoveAt(i);
                                    --i;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same filter for the incoming tree, one level shallower (root, port, then entries);
        /// Contains compares case-sensitively.
        /// </summary>
        internal void FilterInPorts(TreeView treeview, string filter)
        {
            if (filter != string.Empty)
            {
                foreach (TreeNode treeNode in treeview.Nodes)
                {

                    foreach (TreeNode portSubNode in treeNode.Nodes)
                    {
                        for (int i = 0; i < portSubNode.Nodes.Count; ++i)
                        {
                            if (!portSubNode.Nodes[i].Text.Contains(filter))
                            {
                                portSubNode.Nodes.RemoveAt(i);
                                --i;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region remove ports and connections

        /// <summary>
        /// Deletes the selected node of the current tree and its counterpart in the other tree.
        /// Only unit and connection nodes are handled, and nothing happens while the simulator is
        /// in Standby or Running.
        /// </summary>
        internal void RemoveSelected()
        {
            // Check if simulation is running
            if (IsSimulationRunning()) return;

            TreeNode currentTreeNode = null;
            TreeNode correspondingTreeNode = null;
            TreeNode[] correspongingVpuNodes = null;
            TreeView currentTreeView = null;
            TreeView correspondingTreeView = null;
            bool shallRemoveVpu = false;

            if (mainForm.projectTreeView_IncomingPorts.Focused)
            {
                currentTreeView = mainForm.projectTreeView_IncomingPorts;
                correspondingTreeView = mainForm.projectTreeView_OutgoingPorts;
            }
            else
            {
                currentTreeView = mainForm.projectTreeView_OutgoingPorts;
                correspondingTreeView = mainForm.projectTreeView_IncomingPorts;
            }

            // get the selected Node of the focused treeView
            currentTreeNode = currentTreeView.SelectedNode;

            // Nodes without a Tag carry no model object and are ignored.
            if (currentTreeNode == null || currentTreeNode.Tag == null) return;
            

            // check if selectedTreeNode to delete is a connection

            if(currentTreeNode.Tag is IVpuEntity)
            {
                // The unit goes from the model through CommandFactory before its tree nodes are
                // taken off below.
                RemoveVpu(currentTreeNode.Tag as IVpuEntity);
                shallRemoveVpu = true;
                // Looked up by the same Name key, since the unit appears in both trees.
                correspongingVpuNodes = CorrespondingVpuNode(correspondingTreeView, currentTreeNode.Name);
            }
            else if(currentTreeNode is OsimConnectionTreeNode)
            {
                // find the corresponding node in the treeView by name key, because it is the same element looking from another angle
                correspondingTreeNode = CorrespondingNode(correspondingTreeView, currentTreeNode.Name);

                // Without a counterpart nothing is removed, neither from the model nor from the
                // trees.
                if (correspondingTreeNode == null) return;

                // The model connection is removed inside the RefreshTreesOff/RefreshTreesOn
                // bracket, before the tree nodes are removed.
                OffSimController.Instance.RefreshTreesOff();
                // remove connection from model
                RemoveVpuPortConnection(correspondingTreeNode, currentTreeView, currentTreeNode);
                OffSimController.Instance.RefreshTreesOn();
            } 
            else
            {
                // Port and element nodes can't be deleted this way.
                return;
            }

            // remove connection node from the current treeView (TreeNode.Remove also takes a node
            // below the root off under Mono, where TreeNodeCollection.Remove only takes its own)
            currentTreeNode.Remove();

            // remove connection node from the other treeView 
            if (shallRemoveVpu)
            {
                if (correspongingVpuNodes != null && correspongingVpuNodes.Any())
                {
                    // Only the first unit node found in the other tree is removed.
                    correspongingVpuNodes[0].Remove();
                }
            }
            else
            {
                if (correspondingTreeNode != null)
                {
                    correspondingTreeNode.Remove();
                }
            }

            
        }

        private static TreeNode CorrespondingNode(TreeView treeViewCorresponding, string findName)
        {
            if(treeViewCorresponding != null)
            {
                // Find with searchAllChildren true matches the Name key at every depth.
                var correspondingNodes = treeViewCorresponding.Nodes.Find(findName, true);

                if (!correspondingNodes.Any())
                {
                    return null;
                }

                if(correspondingNodes[0] == null)
                {
                    return null;
                }

                // Nodes with the same key that are neither units nor connections are skipped, and
                // null is returned if none is left.
                var correspondingNode = correspondingNodes.Where(node => (node.Tag is IVpuEntity) || (node is OsimConnectionTreeNode)).FirstOrDefault();

                return correspondingNode;
            }

            return null;
        }

        /// <summary>
        /// Also returns null for a null tree; for a tree with nodes it returns an array, which may
        /// be empty.
        /// </summary>
        private static TreeNode[] CorrespondingVpuNode(TreeView treeViewCorresponding, string findName)
        {
            if (treeViewCorresponding != null)
            {
                if (treeViewCorresponding.Nodes.Count > 0)
                {
                    // Searches all levels, where only unit nodes count, so that units at the root
                    // (incoming tree) and below the project node (outgoing tree) are both found;
                    // returns null when the tree is empty.
                    TreeNode[] correspondingNode = treeViewCorresponding.Nodes.Find(findName, true).Where(node => node.Tag is IVpuEntity).ToArray();

                    return correspondingNode;
                }
            }

            return null;
        }

        private void RemoveVpu(IVpuEntity toRemove)
        {
            CommandFactory.Instance.RemoveVpu(toRemove);
        }

        /// <summary>
        /// Works out source port, target element and both element indices from where the two
        /// connection nodes sit, then removes the connection from the source port.
        /// </summary>
        private void RemoveVpuPortConnection(TreeNode correspondingNode, TreeView treeView, TreeNode selectedNode)
        {
            if (correspondingNode != null)
            {
                // delete connection on project model
                TreeNode sourceNode = null;
                IVpuPortDataElementEntity targetNode = null;
                uint sourceNodePortElementIndex = 0;
                uint targetNodePortElementIndex = 0;
                bool isTargetVectorPort = false;

                // The tree's Name decides which of the two nodes lies under the source and which
                // under the target, since each connection node sits below its source port in the
                // outgoing tree and below its target in the incoming tree.
                switch (treeView.Name)
                {
                    case "projectTreeView_OutgoingPorts":

                        // A connection under a port comes from a scalar and keeps index 0; under
                        // an element node the port is the grandparent and the element gives the
                        // index.
                        if (selectedNode.Parent.Tag is IVpuPortEntity)
                        {
                            sourceNode = selectedNode.Parent;
                        }
                        else
                        {
                            sourceNode = selectedNode.Parent.Parent;
                            sourceNodePortElementIndex = ((IVpuPortDataElementEntity) selectedNode.Parent.Tag).ElementIndex;
                        }

                        // A vector element target is removed by both indices; a scalar target is
                        // its port's first data element with index 0.
                        if (correspondingNode.Parent.Tag is IVpuPortDataElementEntity)
                        {
                            targetNode = correspondingNode.Parent.Tag as IVpuPortDataElementEntity;
                            targetNodePortElementIndex = ((IVpuPortDataElementEntity) correspondingNode.Parent.Tag).ElementIndex;
                            isTargetVectorPort = true;
                        }
                        else
                        {
                            targetNode = ((IVpuPortEntity) correspondingNode.Parent.Tag).DataElements.ElementAt(0);
                            targetNodePortElementIndex = 0;
                        }
                        break;
                    case "projectTreeView_IncomingPorts":

                        // Same rules as above with the roles of selected and corresponding node
                        // swapped.
                        if (correspondingNode.Parent.Tag is IVpuPortEntity)
                        {
                            sourceNode = correspondingNode.Parent;
                        }
                        else
                        {
                            sourceNode = correspondingNode.Parent.Parent;
                            sourceNodePortElementIndex = ((IVpuPortDataElementEntity) correspondingNode.Parent.Tag).ElementIndex;
                        }

                        if (selectedNode.Parent.Tag is IVpuPortDataElementEntity)
                        {
                            targetNode = selectedNode.Parent.Tag as IVpuPortDataElementEntity;
                            targetNodePortElementIndex = ((IVpuPortDataElementEntity) selectedNode.Parent.Tag).ElementIndex;
                            isTargetVectorPort = true;
                        }
                        else
                        {
                            targetNode = ((IVpuPortEntity) selectedNode.Parent.Tag).DataElements.ElementAt(0);
                            targetNodePortElementIndex = 0;
                        }
                        break;
                    default:
                        // Any other tree name leaves the model unchanged.
                        return;
                }

                RemoveVpuPortConnection(isTargetVectorPort, sourceNode.Tag as IVpuPortEntity, targetNode, sourceNodePortElementIndex, targetNodePortElementIndex);
            }
        }

        /// <summary>
        /// Vector element targets need both indices to pick the connection; scalar targets are
        /// removed by the target element alone.
        /// </summary>
        private void RemoveVpuPortConnection(bool isTargetVectorPort, IVpuPortEntity toRemoveSource, IVpuPortDataElementEntity toRemoveTarget, uint sourceNodePortElementIndex, uint targetNodePortElementIndex)
        {
            if (isTargetVectorPort)
            {      
                toRemoveSource.RemoveVpuPortConnection(toRemoveTarget, sourceNodePortElementIndex, targetNodePortElementIndex);
            }
            else
            {
                toRemoveSource.RemoveVpuPortConnection(toRemoveTarget);
            }
        }

        #endregion

        #region TreeView binding
        public bool IsSimulationRunning()
        {
            // The simulator state is compared as a string with the enum names, so every state
            // other than Standby and Running counts as not running and allows editing.
            return OffSimController.Instance.SimulatorState == SimulatorState.Standby.ToString() ||
                              OffSimController.Instance.SimulatorState == SimulatorState.Running.ToString();
        }
        #endregion
    }
}
