/*
 * Main window of the player, built on the layout from InitializeComponent. It shows two port trees
 * (outgoing and incoming), a property grid for the selected node, a message browser and a status
 * bar. It also reacts to the OffSimController's project and state events by rebuilding or clearing
 * the trees and refreshing the grid. Selection in either tree drives the grid, and the grid's
 * edits are range-checked here and reverted when invalid. Each tree can be filtered from its text
 * box: a snapshot of the full tree is kept in a hidden TreeView, and every new filter starts again
 * from that snapshot.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Veos.Components.SimulationControl.Entities;
using torneTec.Veos.Components.SimulationControl.States;
using torneTec.Veos.Components.VeosPlayer.Controller;
using torneTec.Veos.Components.VeosPlayer.Messages;
using torneTec.Veos.Components.VeosPlayer.Properties;
using torneTec.Veos.Components.VeosPlayer.TreeNodes;
using torneTec.Veos.Components.VeosPlayer.Utilities;

namespace torneTec.Veos.Components.VeosPlayer.Gui
{
    internal partial class MainForm : Form
    {
        /// <summary>
        /// Hidden snapshots of the full trees, filled when a filter is first applied and used to
        /// restore the unfiltered tree or to re-filter from scratch.
        /// </summary>
        private TreeView clone_IncomingPorts = new TreeView();
        private TreeView clone_OutgoingPorts = new TreeView();
        /// <summary>
        /// Last known project availability; OnControllerStateChanged updates it and SetTime reads
        /// it to decide whether to show a time at all.
        /// </summary>
        private bool projectPresent;
        /// <summary>
        /// Value of the grid row as it was when selected or last changed;
        /// propertyGrid_PropertyValueChanged uses it as the old value when reverting an invalid
        /// edit.
        /// </summary>
        private object selectedGridItemValue;

        /// <summary>
        /// Display labels of the grid rows that are range-checked; the switch in
        /// propertyGrid_PropertyValueChanged compares them to GridItem.Label, so they must match
        /// the shown labels character for character.
        /// </summary>
        private const string StopTime = "Stop time";
        private const string SingleStepTime = "Single step time";
        private const string BreakTime = "Break time";
        private const string RealTimeAccFact = "Real time acc. fact.";
        private const string ComPortId = "COM port ID";
        private const string TimerDrift = "Timer drift";
        private const string TimerOffset = "Timer offset";
 
        /// <summary>
        /// Set by the parameterless constructor, so it refers to the most recently constructed
        /// form.
        /// </summary>
        public static MainForm Instance { get; private set; }

        /// <summary>
        /// Created with this form as its argument before Instance is set and before any controller
        /// events are connected.
        /// </summary>
        public readonly EditorController editorController;
        /// <summary>
        /// True while the matching tree shows a filtered result and its clone field holds the full
        /// tree; cleared when the filter text is emptied or the project closes.
        /// </summary>
        public bool filter_IncomingPorts = false;
        public bool filter_OutgoingPorts = false;


        /// <summary>
        /// Set toolStripStatusLabel with the state
        /// </summary>
        /// <param name="state">State</param>
        public void SetState(IState state)
        {
            // Runs on the UI thread, so this can be called from controller threads.
            UglyInvoke(new Action(() =>
                                      {
                                          toolStripStatusLabelState.Text = state.State;

                                          // Normalises the status text to end with a period, e.g.
                                          // "Running" becomes "Running." while "Stopped." stays
                                          // unchanged.
                                          if (toolStripStatusLabelState.Text.EndsWith(".") == false)
                                          {
                                              toolStripStatusLabelState.Text += '.';
                                          }

                                          // Non-static states show the wait cursor until a static
                                          // state arrives.
                                          if (state.IsStatic == true)
                                          {
                                              Cursor = Cursors.Default;
                                          }
                                          else
                                          {
                                              Cursor = Cursors.WaitCursor;
                                          }

                                      }));
        }

        public void SetTime(string infostring)
        {
           // The flag is read on the calling thread when the call is made, not when the label is
           // actually updated.
           if (projectPresent == true)
           {
               UglyInvoke(new Action(() => toolStripStatusLabelSimulationTime2.Text = infostring));
           }
           else
           {
               UglyInvoke(new Action(() => toolStripStatusLabelSimulationTime2.Text = string.Empty));
           }
        }

        /// <summary>
        /// Off the UI thread the action is queued with BeginInvoke and runs later without waiting;
        /// on the UI thread it runs immediately and synchronously.
        /// </summary>
        public void UglyInvoke(Action action)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { action(); });
            }
            else
            {
                action();
            }
        }



        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // The controller may refuse to close, for example to keep unsaved changes; only a
            // successful close resets it, otherwise the form stays open.
            if (OffSimController.Instance.Close(discardChanges: false))
            {
                OffSimController.Instance.Reset();
            }
            else
            {
                e.Cancel = true; // stay
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MainForm"/> class.
        /// </summary>
        /// <param name="file">Osa to load</param>
        public MainForm(string file)
            : this()
        {            
            // The extension check is case-insensitive, so "Demo.OSA" loads too; files with any
            // other extension are ignored without a message. Because this() runs first, the
            // ProjectLoaded handler is already connected and builds the trees.
            if (file.ToLower().EndsWith(".osa"))
            {
                OffSimController.Instance.Load(file);
            }
        }

        
        /// <summary>
        /// Initializes a new instance of the <see cref="MainForm"/> class.
        /// </summary>
        public MainForm()
        {
            // Controls must exist before anything below touches them.
            InitializeComponent();
            toolStripStatusLabel2.Text = string.Empty;
            // Instance is assigned only after the controller exists, and InternalInitialize then
            // adds the message browser, menus and event handlers; SetState follows so the status
            // bar shows the controller's current state from the start.
            editorController = new EditorController(this);
            Instance = this;
            InternalInitialize();
            SetState(OffSimController.Instance.State);
            // The controller decides whether the window is shown at all.
            Instance.Visible = OffSimController.Instance.VisibleGui;
            OffSimApplicationComponent.MessageBrowserPanel.Submit(
                new LaunchMessage(
                    OffSimHelper.ApplicationMaintenanceVersion(),
                    OffSimHelper.VersionLabel()));
        }

        

        private void OnControllerProjectSaved(object sender, EventArgs e)
        {
            CommandFactory.Instance.UpdateButtonStates();
        }

        private void OnControllerStateChanged(IControlState newState)
        {

            // Trees are rebuilt only when availability flips; state changes that keep it unchanged
            // do nothing here.
            bool newProjectPresent = newState.ProjectState.IsProjectAvailable;
            if (projectPresent != newProjectPresent)
            {
                // Chooses by the runtime type name of the new project state: these three names
                // leave the trees alone, and any other state type rebuilds the trees and refreshes
                // the grid from the outgoing tree.
                switch (newState.ProjectState.GetType().Name)
                {
                    case nameof(NoProjectState):
                    case nameof(ProjectPresentChangedState):
                    case nameof(ProjectPresentState):
                        break;
                    default:
                        this.InitializeTree();
                        this.UpdatePropertyGridViewOutgoingPorts();
                        break;
                }

            }
            // Stored after the comparison so that the next call compares against this state.
            projectPresent = newProjectPresent;
        }

        private void OnControllerProjectChanged(object simulationObject, System.ComponentModel.PropertyChangedEventArgs eventArguments)
        {
            CommandFactory.Instance.UpdateButtonStates();
            // A rename of the project only has to update the root node text; other property
            // changes just refresh the button states.
            if (eventArguments.PropertyName == "Name") // Rename Project
            {
                UpdateTreeViewNodeProjectName(simulationObject);
            }   
        }

        /// <summary>
        /// Gives the project's node in the outgoing tree the project's new name, as text and key.
        /// </summary>
        private void UpdateTreeViewNodeProjectName(object project)
        {
            // The first root node of the outgoing tree is taken as the project node; an empty tree
            // is left as it is.
            if (projectTreeView_OutgoingPorts.Nodes.Count > 0)
            {
                TreeNode projectNode = projectTreeView_OutgoingPorts.Nodes[0];
                projectNode.Name = projectNode.Text = ((IEntity)project).Name;
            }
        }

        private void OnControllerProjectClosed(object sender)
        {
            // The filters' snapshots hold the closed project's trees, so no filter stays active
            filter_IncomingPorts = filter_OutgoingPorts = false;
            // Clears both trees, then refreshes the grid, which with no selection leaves the grid
            // empty.
            ClearTree();
            UpdatePropertyGridViewOutgoingPorts();
        }

        private void OnControllerReset(object sender, EventArgs e)
        {
            // Closing goes through OnFormClosing, which asks the controller to close again.
            Close();
        }

        private void OnControllerProjectLoaded(object sender, EventArgs e)
        {
            InitializeTree();
            this.UpdatePropertyGridViewOutgoingPorts();
        }
        /// <summary>
        /// Expands the whole tree view.
        /// </summary>
        private void ExpandTreeView(TreeView treeView)
        {
            // Empty trees are skipped; otherwise BeginUpdate and EndUpdate wrap ExpandAll so the
            // tree repaints once.
            if (treeView.Nodes.Count == 0)
            {
                return;
            }

            treeView.BeginUpdate();
            treeView.ExpandAll();
            treeView.EndUpdate();
        }



        /// <summary>
        /// Called when [tree view mouse up].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Windows mouse event arguments.</param>
        public void TreeViewMouseUp(object sender, MouseEventArgs e)
        {
            // Other buttons, such as the middle button, are ignored.
            if ((e.Button == MouseButtons.Right) || (e.Button == MouseButtons.Left))
            {
                TreeView treeview = sender as TreeView;

                if (treeview != null)
                {
                    // A click outside any node does nothing and keeps the current selection.
                    TreeNode node = treeview.GetNodeAt(e.X, e.Y);
                    if (node == null)
                    {
                        return;
                    }
                    // Selecting an already selected node raises no AfterSelect, so when the names
                    // match the selection is cleared first; reselecting then refreshes the
                    // property grid through the AfterSelect handlers.
                    if ((treeview.SelectedNode != null) && (treeview.SelectedNode.Name == node.Name))
                    {
                        treeview.SelectedNode = null;
                    }
                    treeview.SelectedNode = node;

                    switch (e.Button)
                    {
                        case MouseButtons.Right:
                        // The context menu is offered only for entity nodes or connection nodes,
                        // and it is disabled while the simulation runs so nothing is deleted then.
                        if ((node.Tag is IVpuEntity) || (treeview.SelectedNode is OsimConnectionTreeNode))
                        {
                            contextMenuStrip1.Enabled = !editorController.IsSimulationRunning();
                            var screenLocation = treeview.PointToScreen(e.Location);
                            contextMenuStrip1.Show(screenLocation.X, screenLocation.Y);
                        }
                        break;
                        case MouseButtons.Left:
                        // Left clicks only recolour; the grid was already refreshed by AfterSelect
                        // during the selection above.
                        ColorizeTreeNode(treeview, node);
                        break;
                    }
                }
            }
        }

        private void ColorizeTreeNode(TreeView treeView, TreeNode contextNode, bool updatePropertyGridView = false)
        {
            // Connection nodes carry the string tag "IVpuPortConnection" and are highlighted
            // through the editor controller; any other node removes the highlight instead.
            if (contextNode.Tag is string && ((string)contextNode.Tag == "IVpuPortConnection"))
            {
                editorController.ColorizeTreeNode(treeView.SelectedNode);
                return;

            }
            editorController.UnColorizeTreeNode(treeView.SelectedNode);
            // Only keyboard navigation passes true, since arrow keys move the selection and the
            // grid is refreshed per tree name.
            if (updatePropertyGridView == true) 
            {
                switch (treeView.Name)
                {
                    case "projectTreeView_OutgoingPorts":
                        UpdatePropertyGridViewOutgoingPorts();
                        break;

                    case "projectTreeView_IncomingPorts":
                        UpdatePropertyGridViewIncomingPorts();
                        break;

                }
            }
        }

        private void UpdatePropertyGridView(TreeView treeView)
        {
            // Nodes without a selection or with a string tag leave this null.
            object selectedObject = null;

            if (treeView.SelectedNode != null &&
                !(treeView.SelectedNode.Tag is string))
            {
                selectedObject = treeView.SelectedNode.Tag;
            }

            IVpuPortEntity port = selectedObject as IVpuPortEntity;
            if (port != null)
            {
                // Ports become editable only in the incoming tree and only while the simulation is
                // not running; both operands are always evaluated because of the non-short-circuit
                // operator.
                bool isEnabled = treeView.Name == "projectTreeView_IncomingPorts" & !editorController.IsSimulationRunning();

                port.SetBrowsableAttribute(isEnabled);
            }

            // Data elements follow the same rule as ports.
            IVpuPortDataElementEntity dataElement = selectedObject as IVpuPortDataElementEntity;
            if (dataElement != null)
            {
                bool isEnabled = treeView.Name == "projectTreeView_IncomingPorts" & !editorController.IsSimulationRunning();

                dataElement.SetBrowsableAttribute(isEnabled);
            }

            // A null object clears the grid, which happens when nothing is selected or the node
            // carries a string tag. Mono ignores the object already shown, where .NET Framework
            // reads its rows anew (browsable and Only Configurable change them): it is cleared first.
            propertyGrid.SelectedObject = null;
            // Shown object may be a port, a data element or any other tag object; only ports and
            // data elements have their browsable state changed first.
            propertyGrid.SelectedObject = selectedObject;
        }

        /// <summary>
        /// Update properties for seletced items in ProjectTreeViewIncomingPorts
        /// </summary>
        private void UpdatePropertyGridViewIncomingPorts()
        {
                // Reads the incoming tree's selection into the grid.
                UpdatePropertyGridView(projectTreeView_IncomingPorts);
        }

        /// <summary>
        /// Update properties for seletced items in ProjectTree view OutgoingPorts
        /// </summary>
        private void UpdatePropertyGridViewOutgoingPorts()
        {
                // Reads the outgoing tree's selection into the grid.
                UpdatePropertyGridView(projectTreeView_OutgoingPorts);
        }

        private void InitializeTree()
        {
            // Tree construction is delegated to the command factory, which fills both trees.
            CommandFactory.Instance.CreateTrees(true);
        }

        private void ClearTree()
        {
            // Outgoing and incoming trees are cleared through separate factory calls.
            CommandFactory.Instance.ClearOutTree(projectTreeView_OutgoingPorts);
            CommandFactory.Instance.ClearInTree(projectTreeView_IncomingPorts);
        }

        private void ConnectEvents()
        {
            // Controller events drive tree rebuilds, clearing, button states and closing the form.
            OffSimController.Instance.StateChanged += OnControllerStateChanged;
            OffSimController.Instance.ProjectLoaded += OnControllerProjectLoaded;
            OffSimController.Instance.ProjectSaved += OnControllerProjectSaved;
            OffSimController.Instance.ProjectClosed += OnControllerProjectClosed;
            OffSimController.Instance.ProjectChanged += OnControllerProjectChanged;
            OffSimController.Instance.ControllerReset += OnControllerReset;

            // Menu Command Events
            CommandFactory.Instance.ExpandAllMenuClicked += OnExcpandAllMenuItemClicked;
            // Collapse and connect menu items are routed to handlers on this form.
            CommandFactory.Instance.CollapseAllMenuClicked += OnCollapseAllMenuItemClicked;
            CommandFactory.Instance.ConnectMenuClicked += OnConnectMenuItemClicked;
            // Both trees share the mouse and key handlers; the handlers tell the trees apart by
            // sender or by control name.
            projectTreeView_OutgoingPorts.MouseUp += TreeViewMouseUp;
            projectTreeView_IncomingPorts.MouseUp += TreeViewMouseUp;
            projectTreeView_IncomingPorts.KeyUp += MainForm_KeyUp;
            projectTreeView_OutgoingPorts.KeyUp += MainForm_KeyUp;
            // Mono paints the selected node of an unfocused tree in the tree's colours, so a
            // highlighted connection's twin vanished; under Mono the trees draw the nodes' text
            // themselves, as .NET Framework does.
            if (Type.GetType("Mono.Runtime") != null)
            {
                projectTreeView_OutgoingPorts.DrawMode = projectTreeView_IncomingPorts.DrawMode = TreeViewDrawMode.OwnerDrawText;
                projectTreeView_OutgoingPorts.DrawNode += TreeViewDrawNode;
                projectTreeView_IncomingPorts.DrawNode += TreeViewDrawNode;
            }
            // Tracks the value of each newly selected grid row, or null when no row is selected.
            propertyGrid.SelectedGridItemChanged += (sender, e) => selectedGridItemValue = e.NewSelection == null ? null : e.NewSelection.Value;
            // Mono selects the first row of a newly selected object without reporting it.
            propertyGrid.SelectedObjectsChanged += (sender, e) => selectedGridItemValue = propertyGrid.SelectedGridItem == null ? null : propertyGrid.SelectedGridItem.Value;
        }


        /// <summary>
        /// Draws a node's text in the node's own colours, or highlighted while it is the selected
        /// node of the focused tree.
        /// </summary>
        private static void TreeViewDrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            TreeView treeView = (TreeView)sender;
            bool highlighted = treeView.Focused && e.Node.IsSelected;
            // Nodes with an empty colour fall back to the tree's colour; the highlight colours
            // apply only to the selected node of the focused tree.
            Color back = highlighted ? SystemColors.Highlight : e.Node.BackColor.IsEmpty ? treeView.BackColor : e.Node.BackColor;
            Color fore = highlighted ? SystemColors.HighlightText : e.Node.ForeColor.IsEmpty ? treeView.ForeColor : e.Node.ForeColor;
            using (Brush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            // Nodes without their own font use the tree's font.
            TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont ?? treeView.Font, e.Bounds, fore, TextFormatFlags.VerticalCenter);
        }

        private void OnCollapseAllMenuItemClicked(object sender, EventArgs eventArgs)
        {
            // Both trees are collapsed; an empty tree is skipped in CollapseTreeView.
            CollapseTreeView(projectTreeView_IncomingPorts);
            CollapseTreeView(projectTreeView_OutgoingPorts);
        }

        private void CollapseTreeView(TreeView treeView)
        {
            // Same guard and single repaint as in ExpandTreeView.
            if (treeView.Nodes.Count == 0)
            {
                return;
            }

            treeView.BeginUpdate();
            treeView.CollapseAll();
            treeView.EndUpdate();
        }

        private void OnConnectMenuItemClicked(object sender, EventArgs eventArgs)
        {
            // Connection of all ports is done entirely by the command factory.
            CommandFactory.Instance.ConnectAllPorts();
        }

        private void OnExcpandAllMenuItemClicked(object sender, EventArgs eventArgs)
        {
            // Outgoing tree is expanded first, then the incoming tree.
            ExpandTreeView(projectTreeView_OutgoingPorts);
            ExpandTreeView(projectTreeView_IncomingPorts);
        }

        private void InitializeMessageBrowser()
        {
            // Message browser fills the lower panel of the horizontal split, below the trees and
            // the grid.
            Control control = OffSimApplicationComponent.MessageBrowserPanel.CreateMessageBrowserControl();
            control.Dock = DockStyle.Fill;
            splitContainerHorizontal.Panel2.Controls.Add(control);
        }

        private void InternalInitialize()
        {
            // Window title comes from the resources, replacing the designer's "MainForm".
            Text = Resources.ApplicationReadableName;
            InitializeMessageBrowser();
            InitializeMenus();
            ConnectEvents();
        }

        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+Delete removes the current selection from any control using this handler,
            // including the filter text boxes.
            if (e.Control && e.KeyCode == Keys.Delete)
            {
                editorController.RemoveSelected();
                return;
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Return filters only when pressed in one of the filter boxes; in a tree view it
                // falls through to the default case and does nothing.
                switch (((Control)sender).Name)
                {
                    case "textBoxOutPortsFilter":
                        filterOutPorts(sender);
                        break;

                    case "textBoxInPortsFilter":
                        filterInPorts(sender);
                        break;
                    default: return;
                }
            }
            else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
             
                // KeyUp arrives after the arrow key has moved the selection, so SelectedNode is
                // already the new node; in text boxes the cast yields null and nothing happens.
                TreeView treeView = sender as TreeView;
                if (treeView != null && treeView.SelectedNode != null)
                {
                    ColorizeTreeNode(treeView, treeView.SelectedNode, true);
                }
            }

        }

        private void filterOutPorts(object sender)
        {
            // Empty text restores the full tree from the snapshot when a filter is active; an
            // empty text with no active filter changes nothing.
            String text = ((Control)sender).Text;
            if (text.Length == 0)
            {
                if (filter_OutgoingPorts == true)
                {
                    projectTreeView_OutgoingPorts.BeginUpdate();
                    cloneTreeview(clone_OutgoingPorts, projectTreeView_OutgoingPorts);
                    projectTreeView_OutgoingPorts.EndUpdate();
                    projectTreeView_OutgoingPorts.ExpandAll();
                    filter_OutgoingPorts = false;
                }
                return;
            }
            projectTreeView_OutgoingPorts.BeginUpdate();
            // The first filter saves the full tree, and later filters restore it before filtering.
            // For example, filtering by "a" and then by "ab" applies "ab" to the whole tree, not
            // to the result of "a".
            if (filter_OutgoingPorts == false)
            {
                filter_OutgoingPorts = true;
                cloneTreeview(projectTreeView_OutgoingPorts, clone_OutgoingPorts);
            }
            else
            {
                cloneTreeview(clone_OutgoingPorts, projectTreeView_OutgoingPorts);
            }

            // Filtering works on the tree in place, between BeginUpdate and EndUpdate, and the
            // result is then fully expanded.
            editorController.FilterOutPorts(projectTreeView_OutgoingPorts, text);
            projectTreeView_OutgoingPorts.EndUpdate();
            projectTreeView_OutgoingPorts.ExpandAll();
        }
        private void filterInPorts(object sender)
        {
            // Same steps as filterOutPorts, applied to the incoming tree and its snapshot.
            String text = ((Control)sender).Text;
            if (text.Length == 0)
            {
                if (filter_IncomingPorts == true)
                {
                    projectTreeView_IncomingPorts.BeginUpdate();
                    cloneTreeview(clone_IncomingPorts, projectTreeView_IncomingPorts);
                    projectTreeView_IncomingPorts.EndUpdate();
                    projectTreeView_IncomingPorts.ExpandAll();
                    filter_IncomingPorts = false;
                }
                return;
            }
            projectTreeView_IncomingPorts.BeginUpdate();
            // Snapshot is taken only when no filter is active yet, so it always holds the
            // unfiltered tree.
            if (filter_IncomingPorts == false)
            {
                filter_IncomingPorts = true;
                cloneTreeview(projectTreeView_IncomingPorts, clone_IncomingPorts);
            }
            else
            {
                cloneTreeview(clone_IncomingPorts, projectTreeView_IncomingPorts);
            }

            editorController.FilterInPorts(projectTreeView_IncomingPorts, text);
            projectTreeView_IncomingPorts.EndUpdate();
            projectTreeView_IncomingPorts.ExpandAll();
        }

        private void cloneTreeview(TreeView source, TreeView target)
        {
            // Target is cleared first and gets clones of every root node, so the source keeps its
            // own nodes and can be restored from again.
            target.Nodes.Clear ();
            foreach (TreeNode node in source.Nodes)
            {
                target.Nodes.Add((TreeNode)node.Clone());
            }
        }

        private void InitializeMenus()
        {
            // Toolbar strips go into the top panel before the menu strip; the first strip's height
            // is used below for the panel's minimum size, so at least one strip is expected.
            var barButtonStrips = CommandFactory.Instance.CreateToolBarButtonStrips();
            foreach (var buttonStrip in barButtonStrips)
            {
                toolStripContainer.TopToolStripPanel.Controls.Add(buttonStrip);
            }
            // add mainmenu
            var menuBarItems = CommandFactory.Instance.CreateMenuStrips();
            {
                // All menu bar items are collected into a single MenuStrip.
                var menuStrip = new MenuStrip();
                foreach (var item in menuBarItems)
                {
                    menuStrip.Items.Add(item);
                }

                toolStripContainer.TopToolStripPanel.Controls.Add(menuStrip);
                // Mono keeps the tool strip panel one row high and, once the window shows, moves
                // the tool strips onto each other: the rows' height is made the panel's minimum,
                // and the window is laid out again when it first idles.
                toolStripContainer.TopToolStripPanel.MinimumSize = new System.Drawing.Size(0, barButtonStrips[0].Height + menuStrip.Height);
                // Runs once, at the first idle after the window is set up.
                Application.Idle += OnFirstIdle;
                // Buttons get their initial enabled state once the strips exist.
                CommandFactory.Instance.UpdateButtonStates();
            }
        }

        private void OnFirstIdle(object sender, EventArgs e)
        {
            // The handler unsubscribes itself first so it runs only once.
            Application.Idle -= OnFirstIdle;
            // Growing and shrinking by one pixel forces a new layout while the final width is
            // unchanged.
            Width++;
            Width--;
        }

        private void projectTreeView_OutgoingPorts_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Any selection change in the outgoing tree refreshes the grid, read-only for ports
            // and data elements.
            UpdatePropertyGridViewOutgoingPorts();
        }

        private void projectTreeView_IncomingPorts_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Incoming tree selections may make ports and data elements editable, depending on the
            // run state.
            UpdatePropertyGridViewIncomingPorts();
        }

        private void contextMenuStrip1_Click(object sender, EventArgs e)
        {
            // Clicking anywhere on the context menu removes the selection; the menu holds only the
            // Delete item.
            editorController.RemoveSelected();
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Validate Input When Range Checking
            if (e.ChangedItem == null)
            {
                return;
            }
            // Mono hands the new value as OldValue; the old one is the value the row had when it
            // was selected (a row Mono selects with a new object included) or last changed.
            e = new PropertyValueChangedEventArgs(e.ChangedItem, selectedGridItemValue);

            // Only the labelled rows are checked; other rows pass through, and only their old
            // value is recorded.
            switch (e.ChangedItem.Label)
            {
                case StopTime:
                    if (!IsStopTimeValid(e.ChangedItem.Value))
                    {
                        // An invalid value is reverted by writing the old value back through the
                        // row's descriptor onto the selected object, and a message is shown. For
                        // example, a Stop time of -1 is replaced by the value the row held before.
                        e.ChangedItem.PropertyDescriptor.SetValue(this.propertyGrid.SelectedObject, e.OldValue);

                        OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(new StopTimeNotValidMessage());
                    }
                    break;

                case SingleStepTime:
                    if (!IsSingleStepTimeValid(e.ChangedItem.Value))
                    {
                        e.ChangedItem.PropertyDescriptor.SetValue(this.propertyGrid.SelectedObject, e.OldValue);

                        OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(new SingleStepTimeNotValidMessage());
                    }
                    break;

                case BreakTime:
                    if (!IsBreakTimeValid(e.ChangedItem.Value))
                    {
                        e.ChangedItem.PropertyDescriptor.SetValue(this.propertyGrid.SelectedObject, e.OldValue);

                        OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(new BreakTimeNotValidMessage());
                    }
                    break;

                case RealTimeAccFact:
                    if (!IsRealTimeAccFactValid(e.ChangedItem.Value))
                    {
                        e.ChangedItem.PropertyDescriptor.SetValue(this.propertyGrid.SelectedObject, e.OldValue);

                        OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(new RealTimeAccFactNotValidMessage());
                    }
                    break;

                case ComPortId:
                    if (!IsComPortIdValid(e.ChangedItem.Value))
                    {
                        e.ChangedItem.PropertyDescriptor.SetValue(this.propertyGrid.SelectedObject, e.OldValue);

                        OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(new ComPortIdNotValidMessage());
                    }
                    break;

                case TimerDrift:
                    if (!IsTimerDriftValid(e.ChangedItem.Value))
                    {
                        e.ChangedItem.PropertyDescriptor.SetValue(this.propertyGrid.SelectedObject, e.OldValue);

                        OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(new TimerDriftNotValidMessage());
                    }
                    break;

                case TimerOffset:
                    if (!IsTimerOffsetValid(e.ChangedItem.Value))
                    {
                        e.ChangedItem.PropertyDescriptor.SetValue(this.propertyGrid.SelectedObject, e.OldValue);

                        OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(new TimerOffsetNotValidMessage());
                    }
                    break;
            }
            // Records the row's current value as the old value for the next edit of this row.
            selectedGridItemValue = e.ChangedItem.Value;

        }

        private static bool IsStopTimeValid(object value)
        {
            // Unboxed as double, so the row's value must be a boxed double. Negative numbers and
            // NaN are rejected, while 0 and positive infinity pass.
            double val = (double)value;
            return !(val < 0.0) &&
                   !double.IsNaN(val);
        }

        private static bool IsSingleStepTimeValid(object value)
        {
            // Only finite non-negative values pass; for example 0.001 is accepted, while -0.001,
            // infinity and NaN are not.
            double val = (double)value;
            return !(val < 0.0) &&
                   !double.IsInfinity(val) &&
                   !double.IsNaN(val);
        }

        private static bool IsBreakTimeValid(object value)
        {
            // Only negative numbers are rejected; NaN passes because every comparison with NaN is
            // false, and infinity passes too.
            double val = (double)value;
            return !(val < 0.0);
        }

        private static bool IsRealTimeAccFactValid(object value)
        {
            // Same rule as the single step time: a finite value of at least 0.
            double val = (double)value;
            return !(val < 0.0) &&
                   !double.IsInfinity(val) &&
                   !double.IsNaN(val);
        }

        private static bool IsComPortIdValid(object value)
        {
            // Unboxed as uint, so the row's value must be a boxed uint. Values from 0 to 99 pass,
            // and 100 or more are rejected.
            uint val = (uint)value;
            return !(val < 0) &&
                   !(val > 99);
        }

        private static bool IsTimerDriftValid(object value)
        {
            // As with the break time, only negative values fail, so NaN and infinity are accepted.
            double val = (double)value;
            return !(val < 0.0);
        }

        private static bool IsTimerOffsetValid(object value)
        {
            // Same check as the timer drift: everything except negative values passes.
            double val = (double)value;
            return !(val < 0.0);
        }

    }
}
