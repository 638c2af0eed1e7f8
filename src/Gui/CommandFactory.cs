using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Veos.Common.Components.MessageBrowserPanel;
using torneTec.Veos.Common.Libraries.VeosTypes;
using torneTec.Veos.Components.SimulationControl.Entities;
using torneTec.Veos.Components.SimulationControl.States;
using torneTec.Veos.Components.VeosPlayer.Controller;
using torneTec.Veos.Components.VeosPlayer.Messages;
using torneTec.Veos.Components.VeosPlayer.Properties;
using torneTec.Veos.Components.VeosPlayer.TreeNodes;
using torneTec.Veos.Components.VeosPlayer.Utilities;
using torneTec.Veos.Libraries.EnvironmentManager;

namespace torneTec.Veos.Components.VeosPlayer.Gui
{
    /// <summary>
    /// This class creates toolstrip menus
    /// </summary>
    internal class CommandFactory : IDisposable
    {
        /// <summary>
        /// Connects the items.
        /// </summary>
        private static ToolStripMenuItem connectItem;
        /// <summary>
        /// Closes the items.
        /// </summary>
        private static ToolStripMenuItem closeItem;
        /// <summary>
        /// Variable download Button
        /// </summary>
        private static ToolStripButton downloadButton;
        /// <summary>
        /// Variable download MenuItem
        /// </summary>
        private static ToolStripMenuItem downloadItem;
        /// <summary>
        /// Toolstrip NewButton
        /// </summary>
        private static ToolStripButton newButton;

        /// <summary>
        /// The open button
        /// </summary>
        private static ToolStripButton openButton;

        /// <summary>
        /// Toolstrip NewMenuItem
        /// </summary>
        private static ToolStripMenuItem newItem;

        /// <summary>
        /// Toolstrip Import vpu
        /// </summary>
        private static ToolStripMenuItem importItem;

        /// <summary>
        /// Toolstrip OpenMenuItem
        /// </summary>
        private static ToolStripMenuItem openItem;

        /// <summary>
        /// The pause button
        /// </summary>
        private static ToolStripButton pauseButton;

        /// <summary>
        /// Toolstrip Pause Menu Item
        /// </summary>
        private static ToolStripMenuItem pauseItem;
        /// <summary>
        /// Toolstrip SaveAsMenuItem
        /// </summary>
        private static ToolStripMenuItem saveAsItem;
        /// <summary>
        /// Toolstrip SaveButton
        /// </summary>
        private static ToolStripButton saveButton;
        /// <summary>
        /// Toolstrip SaveMenuItem
        /// </summary>
        private static ToolStripMenuItem saveItem;
        /// <summary>
        /// The expand all button
        /// </summary>
        private static ToolStripButton expandAllButton;
        /// <summary>
        /// The collapse all button
        /// </summary>
        private static ToolStripButton collapseAllButton;
        /// <summary>
        /// Toolstrip StartButton 
        /// </summary>
        private static ToolStripButton startButton;
        /// <summary>
        /// Toolstrip StartMenuItem
        /// </summary>
        private static ToolStripMenuItem startItem;
        /// <summary>
        /// Toolstrip StepButton
        /// </summary>
        private static ToolStripButton stepButton;
        /// <summary>
        /// Toolstrip StepMenuItem
        /// </summary>
        private static ToolStripMenuItem stepItem;
        /// <summary>
        /// Toolstrip StopButton
        /// </summary>
        private static ToolStripButton stopButton;
        /// <summary>
        /// Toolstrip StopMenuItem
        /// </summary>
        private static ToolStripMenuItem stopItem;
        /// <summary>
        /// Variable Show Only Configurable MenuItem
        /// </summary>
        private static ToolStripMenuItem showOnlyConfigurableItem;

        /// <summary>
        /// Variable Export Variable Description Files After Saving
        /// </summary>
        private static ToolStripMenuItem exportVariableDescriptionFilesAfterSaving;

        /// <summary>
        /// The expand all item
        /// </summary>
        private static ToolStripMenuItem expandAllItem;
        /// <summary>
        /// Toolstrip CollapseAll Menu Item
        /// </summary>
        private static ToolStripMenuItem collapseAllItem;

        /// <summary>
        /// At least 2 seconds
        /// </summary>
        private DateTime? refreshNoExecuted = null;             // Trigger
        private DateTime? refreshExecuted = null;

        private Int32 refreshExecutedLastCount = 0;
        private Int32 refreshExecutedCount = 0;

        private System.Windows.Forms.Timer RefreshTimer;

        public TreeView treeViewIncomingPorts;
        public TreeView treeViewOutgoingPorts;

        public List<TreeNode> treeViewIncomingPortsOriginal;
        public List<TreeNode> treeViewOutgoingPortsOriginal;

        private static CommandFactory factoryInstance;

        /// <summary>
        /// Called when the connect menu item is clicked.
        /// </summary>
        public Action<object, EventArgs> ConnectMenuClicked;

        /// <summary>
        /// Called when the expand all menu item is clicked.
        /// </summary>
        public Action<object, EventArgs> ExpandAllMenuClicked;

        /// <summary>
        /// Called when the collapse all menu item is clicked.
        /// </summary>
        public Action<object, EventArgs> CollapseAllMenuClicked;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandFactory"/> class.
        /// </summary>
        private CommandFactory()
        {
            this.ConnectEvents();

            // The first-launch flag is cleared once the factory has subscribed to
            // FirstLaunchDetected.
            if (OffSimController.Instance.IsFirstLaunch)
            {
                OffSimController.Instance.IsFirstLaunch = false;
            }
        }

        /// <summary>
        /// Gets the command factory instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        internal static CommandFactory Instance
        {
            // Created lazily on first access. The constructor subscribes to controller events, so
            // the first access must come after OffSimController is usable.
            get
            {
                if (factoryInstance == null)
                {
                    factoryInstance = new CommandFactory();
                }
                return factoryInstance;
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            OffSimController.Instance.StateChanged -= OnControllerStateChanged;
            OffSimController.Instance.FirstLaunchDetected -= this.OnFirstLaunch;

            this.RefreshTimer.Tick -= RefreshTimerEvent;
            this.RefreshTimer.Dispose();
        }


        /// <summary>
        /// Creates this menu strip.
        /// </summary>
        /// <returns></returns>
        internal IList<ToolStripMenuItem> CreateMenuStrips()
        {
            // The file and edit menus are built before the simulation menu because building the
            // simulation menu applies the current state to items they create.
            List<ToolStripMenuItem> menus = new List<ToolStripMenuItem>
                                                {
                                                    this.CreateFileMenu(),
                                                    this.CreateEditMenu(),
                                                    this.CreateSimulationMenu(),
                                                    CreateHelpMenu()
                                                };

            return menus;
        }

        /// <summary>
        /// Creates the Toolbar buttons.
        /// </summary>
        /// <returns></returns>
        internal IList<ToolStrip> CreateToolBarButtonStrips()
        {
            List<ToolStrip> strips = new List<ToolStrip>();

            ToolStrip stripFile = new ToolStrip();
            stripFile.Items.AddRange(this.CreateFileButtons().ToArray());

            ToolStrip stripTreeView = new ToolStrip();
            stripTreeView.Items.AddRange(this.CreateTreeViewButtons().ToArray());

            ToolStrip stripSim = new ToolStrip();
            stripSim.Items.AddRange(this.CreateSimulationButtons().ToArray());

            // The strips are returned as simulation, tree view, then file, which is the reverse of
            // the order in which they are built.
            strips.Add(stripSim);
            strips.Add(stripTreeView);
            strips.Add(stripFile);

            return strips;
        }

        /// <summary>
        /// Creates the VPU.
        /// </summary>
        /// <param name="targetNode">The target node.</param>
        /// <param name="sourceNode">The source node.</param>
        internal void CreateVpuPortConnectionNodes(TreeNode targetNode, TreeNode sourceNode)
        {
            TreeNodeFactory.CreateVpuPortConnectionNodes(targetNode, sourceNode);
        }

        /// <summary>
        /// Imports the specified vpu.
        /// </summary>
        /// <param name="vpus">The VPUs.</param>
        /// <param name="importConnectedBuses">if set to <c>true</c> [import connected buses].</param>
        public void ImportVpus(IList<IVpuEntity> vpus, bool importConnectedBuses)
        {
            OffSimController.Instance.ImportVpus(vpus, importConnectedBuses);
        }

        /// <summary>
        /// Removes the specified vpu.
        /// </summary>
        /// <param name="vpu">The vpu.</param>
        public void RemoveVpu(IVpuEntity vpu)
        {
            // The state handler is detached during removal so that state changes raised by
            // RemoveVpu do not update the buttons halfway through. It is attached again
            // afterwards.
            OffSimController.Instance.StateChanged -= OnControllerStateChanged;
            OffSimController.Instance.RemoveVpu(vpu);
            OffSimController.Instance.StateChanged += OnControllerStateChanged;
        }

        /// <summary>
        /// Connects all ports.
        /// </summary>
        public void ConnectAllPorts()
        {
            OffSimController.Instance.ConnectAllPorts();
        }

        /// <summary>
        /// Creates the trees.
        /// </summary>
        internal void CreateTrees(bool osaLoad)
        {
            TreeNode selectedNodeIn = null;
            TreeNode selectedNodeOut = null;

            List<TreeNode> expandedNodes = null;

            MainForm.Instance.filter_IncomingPorts = false; // Only to inactivate event while setting text
            MainForm.Instance.filter_OutgoingPorts = false;
            // Both filter flags are cleared first so that emptying the filter boxes does not start
            // a filtering pass while the trees are being rebuilt.
            MainForm.Instance.textBoxInPortsFilter.Text = string.Empty;
            MainForm.Instance.textBoxOutPortsFilter.Text = string.Empty;

            MainForm.Instance.projectTreeView_OutgoingPorts.BeginUpdate();

            // Selection and expansion are captured before the rebuild replaces every node, and
            // restored by name afterwards. An .osa load skips this and starts from the fresh tree
            // state.
            if (osaLoad == false)
            {
                // Save expanded nodes before clear
                if (MainForm.Instance.projectTreeView_OutgoingPorts.SelectedNode != null)
                {
                    selectedNodeOut = MainForm.Instance.projectTreeView_OutgoingPorts.SelectedNode;
                }

                // Expanded nodes are collected from the old tree, before CreateOutTree clears it.
                expandedNodes = this.FindExpandedNodes(MainForm.Instance.projectTreeView_OutgoingPorts);
            }

            this.CreateOutTree(OffSimController.Instance.CurrentProject, MainForm.Instance.projectTreeView_OutgoingPorts, true);

            if (osaLoad == false)
            {
                this.ExpandNodes(MainForm.Instance.projectTreeView_OutgoingPorts, expandedNodes);

                MainForm.Instance.projectTreeView_OutgoingPorts.SelectedNode = SelectedNodeNew(MainForm.Instance.projectTreeView_OutgoingPorts, selectedNodeOut);
            }

            MainForm.Instance.projectTreeView_IncomingPorts.BeginUpdate();

            if (osaLoad == false)
            {
                // Save expanded nodes before clear
                if (MainForm.Instance.projectTreeView_IncomingPorts.SelectedNode != null)
                {
                    selectedNodeIn = MainForm.Instance.projectTreeView_IncomingPorts.SelectedNode;
                }

                expandedNodes = this.FindExpandedNodes(MainForm.Instance.projectTreeView_IncomingPorts);
            }

            this.CreateInTree(OffSimController.Instance.CurrentProject, MainForm.Instance.projectTreeView_IncomingPorts, true);

            if (osaLoad == false)
            {
                this.ExpandNodes(MainForm.Instance.projectTreeView_IncomingPorts, expandedNodes);

                MainForm.Instance.projectTreeView_IncomingPorts.SelectedNode = SelectedNodeNew(MainForm.Instance.projectTreeView_IncomingPorts, selectedNodeIn);
            }

            // EndUpdate is called for both trees only after both have been rebuilt, so each
            // redraws once.
            MainForm.Instance.projectTreeView_OutgoingPorts.EndUpdate();
            MainForm.Instance.projectTreeView_IncomingPorts.EndUpdate();

            MainForm.Instance.projectTreeView_OutgoingPorts.ImageList = TreeNodeFactory.CreateImageList();
            MainForm.Instance.projectTreeView_IncomingPorts.ImageList = TreeNodeFactory.CreateImageList();

            // EnsureVisible runs after EndUpdate and the expand restore, so scrolling uses the
            // final layout.
            if (MainForm.Instance.projectTreeView_IncomingPorts.SelectedNode != null)
            {
                MainForm.Instance.projectTreeView_IncomingPorts.SelectedNode.EnsureVisible();
            }

            if (MainForm.Instance.projectTreeView_OutgoingPorts.SelectedNode != null)
            {
                MainForm.Instance.projectTreeView_OutgoingPorts.SelectedNode.EnsureVisible();
            }
        }

        internal void RefreshTrees()
        {
            if (this.RefreshOk() == true)
            {
                this.refreshExecuted = DateTime.Now;         // Start refresh
                refreshExecutedCount++;

                // A refresh without a loaded project only updates the refresh bookkeeping.
                if (OffSimController.Instance.CurrentProject != null)
                {
                    OffSimController.Instance.CurrentProject.InitVpuConnections();
                    this.CreateTrees(false);
                }
            }
        }

        /// <summary>
        /// Debounce gate for tree refreshes. Only the very first call ever returns true. Every
        /// later call just records the request time and leaves the rebuild to the timer.
        /// </summary>
        internal bool RefreshOk()
        {
            if (this.refreshExecuted == null)
            {
                // Start timer to see if there is any trigger after 2 seconds
                RefreshTimer.Start();

                return true;
            }
            else
            {
                // This timestamp is overwritten on every request, so a burst of requests leads to
                // a single rebuild once the burst has been quiet for more than 2 seconds.
                this.refreshNoExecuted = DateTime.Now;        // Trigger for refresh by time event
            }

            return false;
        }

        /// <summary>
        /// Runs on the UI thread every 1500 ms. It rebuilds once a pending request is older than
        /// 2000 ms. For example, a request at t=0.0 s is not yet due at the 1.5 s tick and is
        /// carried out at the 3.0 s tick, so the delay falls between 2 and 3.5 seconds.
        /// </summary>
        private void RefreshTimerEvent(object myObject, EventArgs myEventArgs)
        {
            if (this.refreshNoExecuted != null)
            {
                DateTime end = DateTime.Now;
                DateTime trigger = this.refreshNoExecuted.Value.AddMilliseconds(2000);

                if (end > trigger)
                {
                    // The request is cleared before the rebuild, so a request made during it waits
                    // for a later tick.
                    this.refreshNoExecuted = null;               // No Trigger
                    this.refreshExecuted = DateTime.Now;         // Start refresh
                    refreshExecutedCount++;

                    if (OffSimController.Instance.CurrentProject != null)
                    {
                        OffSimController.Instance.CurrentProject.InitVpuConnections();
                        this.CreateTrees(false);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the out tree.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="treeView">The tree view.</param>
        /// <param name="clearImagelist">if set to <c>true</c> [clear imagelist].</param>
        internal void CreateOutTree(IProject project, TreeView treeView, bool clearImagelist)
        {
            TreeNodeFactory.CreateOutTree(project, treeView, OffSimController.Instance.HideReadonlyProperties, clearImagelist);

            this.treeViewOutgoingPorts = treeView;
        }

        /// <summary>
        /// Creates the input tree.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="treeView">The tree view.</param>
        /// <param name="clearImagelist">if set to <c>true</c> [clear imagelist].</param>
        internal void CreateInTree(IProject project, TreeView treeView, bool clearImagelist)
        {
            TreeNodeFactory.CreateInTree(project, treeView, OffSimController.Instance.HideReadonlyProperties, clearImagelist);

            this.treeViewIncomingPorts = treeView;
        }

        internal void ClearInTree(TreeView treeView)
        {
            TreeNodeFactory.ClearTree(treeView);

            this.treeViewIncomingPorts = treeView;
        }

        internal void ClearOutTree(TreeView treeView)
        {
            TreeNodeFactory.ClearTree(treeView);

            this.treeViewOutgoingPorts = treeView;
        }

        /// <summary>
        /// Updates the button states.
        /// </summary>
        internal void UpdateButtonStates()
        {
            OnControllerStateChanged(OffSimController.Instance.State);
        }

        /// <summary>
        /// Creates the helpItem.
        /// </summary>
        /// <returns></returns>
        private static ToolStripMenuItem CreateHelpMenu()
        {
            ToolStripMenuItem menu = new ToolStripMenuItem { Text = MenuItemResources.MenuItemHelp };

            ToolStripMenuItem contentsMenuItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemContents };
            contentsMenuItem.Click += OnHelpContentItemClick;

            ToolStripMenuItem searchMenuItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemSearch };
            searchMenuItem.Click += OnHelpSearchItemClick;

            ToolStripMenuItem usingMenuItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemUsing };
            usingMenuItem.Click += OnHelpUsingItemClick;

            ToolStripMenuItem aboutMenuItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemAbout };
            aboutMenuItem.Click += OnAboutItemClick;

            menu.DropDownItems.Add(contentsMenuItem);
            menu.DropDownItems.Add(searchMenuItem);
            menu.DropDownItems.Add(usingMenuItem);
            menu.DropDownItems.Add(aboutMenuItem);

            return menu;
        }

        /// <summary>
        /// Called when [help content item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private static void OnHelpContentItemClick(object sender, EventArgs e)
        {
            HelpManager.ShowContents();
        }

        /// <summary>
        /// Called when [help search item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private static void OnHelpSearchItemClick(object sender, EventArgs e)
        {
            HelpManager.ShowSearch();
        }

        /// <summary>
        /// Called when [help using item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private static void OnHelpUsingItemClick(object sender, EventArgs e)
        {
            HelpManager.ShowUsing();
        }

        /// <summary>
        /// Called when [about item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private static void OnAboutItemClick(object sender, EventArgs e)
        {
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
            aboutForm.Dispose();
        }

        /// <summary>
        /// Creates file buttons
        /// </summary>
        /// <returns>The tstrips</returns>
        private List<ToolStripButton> CreateFileButtons()
        {
            List<ToolStripButton> tstrips = new List<ToolStripButton>();
            newButton = new ToolStripButton { Image = Resources.IconProject, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipNew };
            newButton.Click += this.OnNewItemClick;

            openButton = new ToolStripButton { Image = Resources.IconLoad, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipLoad };
            openButton.Click += this.OnOpenItemClick;

            saveButton = new ToolStripButton { Image = Resources.IconSave, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipSave };
            saveButton.Click += this.OnSaveItemClick;

            tstrips.Add(newButton);
            tstrips.Add(openButton);
            tstrips.Add(saveButton);

            return tstrips;
        }

        private List<ToolStripButton> CreateTreeViewButtons()
        {
            List<ToolStripButton> tstrips = new List<ToolStripButton>();

            // ExpandAll
            expandAllButton = new ToolStripButton { Image = Resources.IconExpandAll, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipExpandAll };
            expandAllButton.Click += this.OnExpandAllItemClick;

            // CollapseAll
            collapseAllButton = new ToolStripButton { Image = Resources.IconCollapseAll, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipCollapseAll };
            collapseAllButton.Click += this.OnCollapseItemClick;

            tstrips.Add(expandAllButton);
            tstrips.Add(collapseAllButton);

            return tstrips;
        }


        /// <summary>
        /// Creates file menu
        /// </summary>
        /// <returns>ef menu toolstrip</returns>
        private ToolStripMenuItem CreateFileMenu()
        {
            ToolStripMenuItem fileMenuItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemFile };

            newItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemNew, Image = Resources.IconProject, ImageTransparentColor = Color.Magenta, ShortcutKeys = Keys.Control | Keys.N };
            newItem.Click += this.OnNewItemClick;

            openItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemLoad, Image = Resources.IconLoad, ImageTransparentColor = Color.Magenta, ShortcutKeys = Keys.Control | Keys.O };
            openItem.Click += this.OnOpenItemClick;

            saveItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemSave, Image = Resources.IconSave, ImageTransparentColor = Color.Magenta, ShortcutKeys = Keys.Control | Keys.S };
            saveItem.Click += this.OnSaveItemClick;

            saveAsItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemSaveAs, ShortcutKeys = Keys.Control | Keys.Shift | Keys.S };
            saveAsItem.Click += this.OnSaveAsItemClick;

            closeItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemClose };
            closeItem.Click += this.OnCloseItemClick;

            importItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemImportVpu, Image = Resources.IconVpu, ImageTransparentColor = Color.Magenta, ShortcutKeys = Keys.Control | Keys.I };
            importItem.Click += this.OnImportItemClick;

            ToolStripMenuItem showLogFile = new ToolStripMenuItem { Text = MenuItemResources.MenuItemShowLogFile };
            showLogFile.Click += this.OnShowLogFile;

            showOnlyConfigurableItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemOnlyConfigurable, CheckOnClick = true, Checked = OffSimController.Instance.HideReadonlyProperties };
            showOnlyConfigurableItem.CheckedChanged += this.OnShowOnlyConfigurableItemCheckedChanged;

            ToolStripMenuItem copyDemoFiles = new ToolStripMenuItem { Text = MenuItemResources.MenuItemCopyDemoFiles };
            copyDemoFiles.Click += this.OnCopyDemoFilesClick;

            ToolStripMenuItem exitMenuItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemExit, Image = Resources.IconExit };
            exitMenuItem.Click += this.OnExitMenuClick;

            fileMenuItem.DropDownItems.Add(newItem);
            fileMenuItem.DropDownItems.Add(openItem);
            fileMenuItem.DropDownItems.Add(saveItem);
            fileMenuItem.DropDownItems.Add(saveAsItem);
            fileMenuItem.DropDownItems.Add(closeItem);
            fileMenuItem.DropDownItems.Add(new ToolStripSeparator());
            fileMenuItem.DropDownItems.Add(importItem);
            fileMenuItem.DropDownItems.Add(new ToolStripSeparator());
            fileMenuItem.DropDownItems.Add(showLogFile);
            fileMenuItem.DropDownItems.Add(showOnlyConfigurableItem);
            fileMenuItem.DropDownItems.Add(new ToolStripSeparator());
            fileMenuItem.DropDownItems.Add(copyDemoFiles);
            fileMenuItem.DropDownItems.Add(new ToolStripSeparator());
            fileMenuItem.DropDownItems.Add(exitMenuItem);
            return fileMenuItem;
        }

        /// <summary>
        /// Create edit menu
        /// </summary>
        /// <returns>the edit menu strip</returns>
        private ToolStripMenuItem CreateEditMenu()
        {
            ToolStripMenuItem editMenuItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemEdit };

            connectItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemConnectPorts, ShortcutKeys = Keys.Control | Keys.A };
            connectItem.Click += this.OnConnectItemClick;

            // ExpandAll
            expandAllItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemExpandAll, Image = Resources.IconExpandAll };
            expandAllItem.Click += this.OnExpandAllItemClick;

            // CollapseAll
            collapseAllItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemCollapseAll, Image = Resources.IconCollapseAll };
            collapseAllItem.Click += this.OnCollapseItemClick;

            exportVariableDescriptionFilesAfterSaving = new ToolStripMenuItem { Text = MenuItemResources.MenuItemExportVariableDescriptionFilesAfterSaving, CheckOnClick = true, Checked = OffSimController.Instance.ExportVariableDescriptionFilesAfterSaving, ShortcutKeys = Keys.Control | Keys.E };
            exportVariableDescriptionFilesAfterSaving.CheckedChanged += this.OnExportVariableDescriptionFilesAfterSaving;

            editMenuItem.DropDownItems.Add(exportVariableDescriptionFilesAfterSaving);
            editMenuItem.DropDownItems.Add(connectItem);
            editMenuItem.DropDownItems.Add(new ToolStripSeparator());
            editMenuItem.DropDownItems.Add(expandAllItem);
            editMenuItem.DropDownItems.Add(collapseAllItem);

            return editMenuItem;
        }

        /// <summary>
        /// Called when [collapse item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnCollapseItemClick(object sender, EventArgs e)
        {
            // CollapseAllMenuClicked must be assigned before the item is clicked. It is invoked
            // without a null check.
            CollapseAllMenuClicked(sender, e);
        }

        /// <summary>
        /// Called when [expand all item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnExpandAllItemClick(object sender, EventArgs e)
        {
            // ExpandAllMenuClicked must be assigned before the item is clicked. It is invoked
            // without a null check.
            ExpandAllMenuClicked(sender, e);
        }

        /// <summary>
        /// Called when [connect item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnConnectItemClick(object sender, EventArgs e)
        {
            // ConnectMenuClicked must be assigned before the item is clicked. It is invoked
            // without a null check.
            ConnectMenuClicked(sender, e);
        }

        /// <summary>
        /// Creates the control buttons
        /// </summary>
        /// <returns>Toolstrips</returns>
        private List<ToolStripButton> CreateSimulationButtons()
        {
            List<ToolStripButton> tstrips = new List<ToolStripButton>();
            downloadButton = new ToolStripButton { Image = Resources.IconDownload, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipDownload };
            downloadButton.Click += this.OnDownload;

            startButton = new ToolStripButton { Image = Resources.IconStart, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipStart };
            startButton.Click += this.OnStart;

            stepButton = new ToolStripButton { Image = Resources.IconStep, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipStep };
            stepButton.Click += this.OnStep;

            pauseButton = new ToolStripButton { Image = Resources.IconPause, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipPause };
            pauseButton.Click += this.OnPause;

            stopButton = new ToolStripButton { Image = Resources.IconStop, ImageTransparentColor = Color.Magenta, ToolTipText = MenuItemResources.ToolTipStop };
            stopButton.Click += this.OnStop;

            tstrips.Add(downloadButton);
            tstrips.Add(startButton);
            tstrips.Add(pauseButton);
            tstrips.Add(stepButton);
            tstrips.Add(stopButton);
            return tstrips;
        }

        /// <summary>
        /// Creates the simulation menu.
        /// </summary>
        /// <returns></returns>
        private ToolStripMenuItem CreateSimulationMenu()
        {
            ToolStripMenuItem simulationMenuItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemSimulation };

            downloadItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemDownload, Image = Resources.IconDownload, ImageTransparentColor = Color.Magenta, ShortcutKeys = Keys.Control | Keys.D };
            downloadItem.Click += this.OnDownload;

            startItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemStart, Image = Resources.IconStart, ImageTransparentColor = Color.Magenta, ShortcutKeys = Keys.Control | Keys.T };
            startItem.Click += this.OnStart;

            stepItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemStep, Image = Resources.IconStep, ImageTransparentColor = Color.Magenta };
            stepItem.Click += this.OnStep;

            pauseItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemPause, Image = Resources.IconPause, ImageTransparentColor = Color.Magenta };
            pauseItem.Click += this.OnPause;

            stopItem = new ToolStripMenuItem { Text = MenuItemResources.MenuItemStop, Image = Resources.IconStop, ImageTransparentColor = Color.Magenta, ShortcutKeys = Keys.Control | Keys.P };
            stopItem.Click += this.OnStop;

            simulationMenuItem.DropDownItems.Add(downloadItem);
            simulationMenuItem.DropDownItems.Add(startItem);
            simulationMenuItem.DropDownItems.Add(pauseItem);
            simulationMenuItem.DropDownItems.Add(stepItem);
            simulationMenuItem.DropDownItems.Add(stopItem);
            // This touches every static item, including the toolbar buttons and the edit menu
            // items, so the toolbar strips must be created before the menu strips.
            this.UpdateButtonStates();

            return simulationMenuItem;
        }

        /// <summary>
        /// Called when [close].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnCloseItemClick(object sender, EventArgs e)
        {
            OffSimController.Instance.Close(false);
        }

        /// <summary>
        /// Controllers the state changed.
        /// </summary>
        /// <param name="newState">The new state.</param>
        private static void OnControllerStateChanged(IControlState newState)
        {
            ISimulatorState simulatorState = newState.SimulatorState;
            IProjectState projectState = newState.ProjectState;

            // The enable flags are set inside UglyInvoke because StateChanged may not be raised on
            // the UI thread. SetState below is called outside that block.
            MainForm.Instance.UglyInvoke(delegate
            {
                saveItem.Enabled = projectState.IsSaveAvailable;
                saveButton.Enabled = projectState.IsSaveAvailable;
                expandAllButton.Enabled = projectState.IsProjectAvailable;
                expandAllItem.Enabled = projectState.IsProjectAvailable;
                collapseAllButton.Enabled = projectState.IsProjectAvailable;
                collapseAllItem.Enabled = projectState.IsProjectAvailable;

                downloadItem.Enabled = simulatorState.IsDownloadAvailable;
                downloadButton.Enabled = simulatorState.IsDownloadAvailable;
                startButton.Enabled = simulatorState.IsStartAvailable;
                startItem.Enabled = simulatorState.IsStartAvailable;
                stepButton.Enabled = simulatorState.IsStepAvailable;
                stepItem.Enabled = simulatorState.IsStepAvailable;
                pauseButton.Enabled = simulatorState.IsPauseAvailable;
                pauseItem.Enabled = simulatorState.IsPauseAvailable;
                stopButton.Enabled = simulatorState.IsStopAvailable;
                stopItem.Enabled = simulatorState.IsStopAvailable;

                saveAsItem.Enabled = projectState.IsSaveAsAvailable;
                importItem.Enabled = projectState.IsImportAvailable;
                closeItem.Enabled = projectState.IsCloseAvailable;

                showOnlyConfigurableItem.Enabled = projectState.IsProjectAvailable;
                // Setting Checked raises CheckedChanged only when the value actually changes. When
                // it does, the port trees are rebuilt through
                // OnShowOnlyConfigurableItemCheckedChanged.
                showOnlyConfigurableItem.Checked = OffSimController.Instance.HideReadonlyProperties;

                exportVariableDescriptionFilesAfterSaving.Checked = OffSimController.Instance.ExportVariableDescriptionFilesAfterSaving;

                connectItem.Enabled = projectState.IsConnectAllPortsAvailable;

                // An active simulation overrides the project state, so importing and connecting
                // stay disabled even when the project would allow them.
                if (simulatorState.IsSimulationActive)
                {
                    importItem.Enabled = false;
                    connectItem.Enabled = false;
                }
            });

            MainForm.Instance.SetState(newState);
        }

        /// <summary>
        /// Called when [download].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnDownload(object sender, EventArgs e)
        {
            OffSimController.Instance.Download();
        }

        /// <summary>
        /// Called when [exit clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event object</param>
        private void OnExitMenuClick(object sender, EventArgs e)
        {
            // The form that owns the clicked item is closed when one can be found. Otherwise, with
            // a single open form, that form is closed. With several forms open, the project is
            // closed first, and only when Close(false) returns true is the controller reset and
            // the first open form closed.
            if (sender is ToolStripItem)
            {
                ToolStripItem toolStripItem = (ToolStripItem) sender;
                var parentStrip = toolStripItem.GetCurrentParent();

                if (parentStrip != null)
                {
                    Form parentForm = parentStrip.FindForm();

                    if (parentForm != null)
                    {
                        parentForm.Close();

                        return;
                    }
                }
            }

            if (Application.OpenForms.Count == 1)
            {
                Application.OpenForms[0].Close();
            }
            else if (OffSimController.Instance.Close(false))
            {
                OffSimController.Instance.Reset();
                Application.OpenForms[0].Close();
            }
        }


        /// <summary>
        /// Called when [new item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnNewItemClick(object sender, EventArgs e)
        {
            OffSimController.Instance.New();
        }

        /// <summary>
        /// Called when [open item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnOpenItemClick(object sender, EventArgs e)
        {
            OffSimController.Instance.Load();
        }

        /// <summary>
        /// Called when [import item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnImportItemClick(object sender, EventArgs e)
        {
            // The controller receives the trees last built or cleared through this factory. They
            // are null before the first build.
            OffSimController.Instance.Import(this.treeViewOutgoingPorts, this.treeViewIncomingPorts);
        }

        /// <summary>
        /// Called when [pause].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnPause(object sender, EventArgs e)
        {
            OffSimController.Instance.Pause();
        }

        /// <summary>
        /// Called when [save as item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSaveAsItemClick(object sender, EventArgs e)
        {
            // Save As always asks for a path and limits the choice to .osa files. Cancelling saves
            // nothing.
            SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "OSA files (*.osa)|*.osa" };
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                OffSimController.Instance.Save(saveFileDialog.FileName);
            }
            saveFileDialog.Dispose();
        }

        /// <summary>
        /// Called when [save item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSaveItemClick(object sender, EventArgs e)
        {
            OffSimController.Instance.ExecuteSave();
        }

        /// <summary>
        /// Called when [copy demo files item click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event object</param>
        private void OnCopyDemoFilesClick(object sender, EventArgs e)
        {
            this.CopyDemoFiles();
        }

        /// <summary>
        /// Called when [show log file].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event object</param>
        private void OnShowLogFile(object sender, EventArgs e)
        {
            try
            {
                // Opens the log file with the program associated with its type. If that fails, a
                // warning is posted that carries a link to the path.
                Process.Start(OffSimApplicationComponent.MessageBrowserPanel.LogFilePath);
            }
            catch (Exception)
            {
                OffSimApplicationComponent.MessageBrowserPanel.Submit(new FileOpenFailedMessage(OffSimApplicationComponent.MessageBrowserPanel.LogFilePath, OffSimApplicationComponent.MessageBrowserPanel.EncodeParameterLinkInfo("url", OffSimApplicationComponent.MessageBrowserPanel.LogFilePath)), OffSimMessageType.Warning);
            }
        }

        /// <summary>
        /// Called when [start].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnStart(object sender, EventArgs e)
        {
            OffSimController.Instance.Start();
        }

        /// <summary>
        /// Called when [step].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnStep(object sender, EventArgs e)
        {
            OffSimController.Instance.Step();
        }

        /// <summary>
        /// Called when [stop].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnStop(object sender, EventArgs e)
        {
            OffSimController.Instance.Stop();
        }

        /// <summary>
        /// Called when [show only configurable item checked changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnShowOnlyConfigurableItemCheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                // The controller property is set before the rebuild because CreateOutTree and
                // CreateInTree read HideReadonlyProperties.
                OffSimController.Instance.HideReadonlyProperties = menuItem.Checked;

                // Only trees that have already been built or cleared once are rebuilt. Before
                // that, the fields are null.
                if (this.treeViewOutgoingPorts != null)
                {
                    MainForm.Instance.projectTreeView_OutgoingPorts.BeginUpdate();

                    this.CreateOutTree(OffSimController.Instance.CurrentProject, treeViewOutgoingPorts, true);

                    MainForm.Instance.projectTreeView_OutgoingPorts.EndUpdate();
                }

                if (this.treeViewIncomingPorts != null)
                {
                    MainForm.Instance.projectTreeView_IncomingPorts.BeginUpdate();

                    this.CreateInTree(OffSimController.Instance.CurrentProject, treeViewIncomingPorts, true);

                    MainForm.Instance.projectTreeView_IncomingPorts.EndUpdate();
                }

                MainForm.Instance.projectTreeView_OutgoingPorts.ImageList = TreeNodeFactory.CreateImageList();
                MainForm.Instance.projectTreeView_IncomingPorts.ImageList = TreeNodeFactory.CreateImageList();
            }
        }

        /// <summary>
        /// Called when [export variable description files after saving].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnExportVariableDescriptionFilesAfterSaving(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                OffSimController.Instance.ExportVariableDescriptionFilesAfterSaving = menuItem.Checked;
            }
        }

        /// <summary>
        /// Connects the events.
        /// </summary>
        private void ConnectEvents()
        {
            OffSimController.Instance.FirstLaunchDetected += this.OnFirstLaunch;
            OffSimController.Instance.StateChanged += OnControllerStateChanged;

            // The timer starts enabled here, so it is already ticking before the first RefreshOk
            // call.
            RefreshTimer = new System.Windows.Forms.Timer { Interval = 1500, Enabled = true };    // Event every 1.5 seconds
            RefreshTimer.Tick += RefreshTimerEvent;
        }


        /// <summary>
        /// Called when [first launch].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnFirstLaunch(object obj)
        {
            string destinationPath = this.CreateDestinationDir();

            string message = Resources.ApplicationReadableName + ' ' + OffSimHelper.ApplicationVersion();
            FirstLaunchMessage firstLaunchMessage = new FirstLaunchMessage(message, destinationPath);

            // The demo files are copied only when the user answers Yes. Any other answer does
            // nothing.
            DialogResultCode dialogResult = OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(firstLaunchMessage);
            switch (dialogResult)
            {
                case DialogResultCode.Yes:
                    this.CopyDemoFilesRun(destinationPath);
                    break;
            }
        }

        /// <summary>
        /// Copies the demo files.
        /// </summary>
        private void CopyDemoFiles()
        {
            string destinationPath = this.CreateDestinationDir();

            CopyDemoFilesMessage copyDemoFilesMessage = new CopyDemoFilesMessage(destinationPath);

            DialogResultCode dialogResult = OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(copyDemoFilesMessage);
            switch (dialogResult)
            {
                case DialogResultCode.Yes:
                    this.CopyDemoFilesRun(destinationPath);
                    break;
            }
        }

        /// <summary>
        /// Copies the demo files run.
        /// </summary>
        /// <param name="destinationDir">The destination dir.</param>
        private void CopyDemoFilesRun(string destinationDir)
        {
            // Demo files are read from the Demos folder under the application root. Any exception
            // during the copy is reported as a warning rather than thrown.
            string sourceDir = Path.Combine(EnvironmentManager.Instance.ApplicationEnvironment.ApplicationRootDirectory, "Demos");
            try
            {
                this.CopyDirectory(sourceDir, destinationDir);

                OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(new FilesCopied(destinationDir, OffSimApplicationComponent.MessageBrowserPanel.EncodeParameterLinkInfo("url", destinationDir)));
            }
            catch (Exception ex)
            {
                OffSimApplicationComponent.MessageBrowserPanel.Submit(new FileCoppyError(ex.Message, ex.Message), OffSimMessageType.Warning);
            }
        }

        /// <summary>
        /// Creates the destination dir.
        /// </summary>
        /// <returns></returns>
        private string CreateDestinationDir()
        {
            string company = string.Empty;
            string product = string.Empty;
            string version = string.Empty;
            var customAttributes = this.GetType().Assembly.GetCustomAttributes(false);
            foreach (object attribute in customAttributes.Where(attribute => attribute is AssemblyCompanyAttribute))
            {
                company = ((AssemblyCompanyAttribute)attribute).Company;
                break;
            }

            foreach (
                object attribute in customAttributes.Where(attribute => attribute is AssemblyProductAttribute))
            {
                product = ((AssemblyProductAttribute)attribute).Product;
                break;
            }

            foreach (object attribute in customAttributes.Where(attribute => attribute is AssemblyFileVersionAttribute))
            {
                version = ((AssemblyFileVersionAttribute)attribute).Version.Substring(0, 3);
                break;
            }

            string mydocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The result has the form Documents\company\product\version. Only the first company,
            // product and file version attribute found is used.
            string destinationPath = Path.Combine(mydocumentsPath, company, product, version);

            return destinationPath;
        }

        /// <summary>
        /// Copies the directory.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="destPath">The dest path.</param>
        private void CopyDirectory(string sourcePath, string destPath)
        {
            // In an existing destination the earlier copies of the archives are overwritten, so a
            // repeated copy succeeds; the user's own files and subfolders are kept.
            if (!Directory.Exists(destPath))
            {
                Directory.CreateDirectory(destPath);
            }

            foreach (string fileSourcePath in Directory.GetFiles(sourcePath))
            {
                // Only top-level .zip files are copied. Subfolders are not searched, and the match
                // is case-sensitive, so ".ZIP" is skipped.
                if (fileSourcePath.EndsWith(".zip"))
                {
                    string fileDestPath = Path.Combine(destPath, Path.GetFileName(fileSourcePath));
                    File.Copy(fileSourcePath, fileDestPath, true);
                }
            }
        }

        /// <summary>
        /// Selected Node in view tree
        /// </summary>
        /// <param name="treeView"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private static TreeNode SelectedNodeNew(TreeView treeView, TreeNode node)
        {
            // The old node belongs to the cleared tree, so a match in the rebuilt tree is looked
            // up by Name. The first match anywhere in the tree is used. If there is none, the
            // parent's name is tried, and otherwise null is returned, which leaves nothing
            // selected.
            if (node != null)
            {
                TreeNode[] nodeArray = treeView.Nodes.Find(node.Name, true);

                if (nodeArray.Any())
                {
                    return nodeArray[0];
                }
                else
                {
                    if (node.Parent != null)
                    {
                        nodeArray = treeView.Nodes.Find(node.Parent.Name, true);

                        if (nodeArray.Any())
                        {
                            return nodeArray[0];
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the expanded nodes in the tree, when expand information shall be restored after clearing the tree
        /// </summary>
        /// <param name="treeView"></param>
        /// <returns></returns>
        private List<TreeNode> FindExpandedNodes(TreeView treeView)
        {
            List<TreeNode> expandedNodes = new List<TreeNode>();

            return this.ExpandedNodes(treeView.Nodes, expandedNodes);
        }

        /// <summary>
        /// Recursive search for expanded nodes 
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="expandedNodes"></param>
        /// <returns></returns>
        private List<TreeNode> ExpandedNodes(TreeNodeCollection nodes, List<TreeNode> expandedNodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.IsExpanded)
                {
                    expandedNodes.Add(node);        // Add all expanded node to the returned List

                    // Recursion only goes into expanded nodes, so a node that is expanded under a
                    // collapsed parent is not recorded and will come back collapsed.
                    expandedNodes = this.ExpandedNodes(node.Nodes, expandedNodes);      // Called recursive
                }
            }

            return expandedNodes;
        }

        /// <summary>
        /// Set expand information to the port tree
        /// </summary>
        /// <param name="projectTreeView"></param>
        /// <param name="expandedNodes"></param>
        private void ExpandNodes(TreeView projectTreeView, List<TreeNode> expandedNodes)
        {
            TreeNode[] nodeArray;

            foreach (TreeNode node in expandedNodes)
            {
                // Lookup is by Name across the whole rebuilt tree, including nested nodes.
                nodeArray = projectTreeView.Nodes.Find(node.Name, true);

                if (nodeArray != null && nodeArray.Count() > 0)
                {
                    foreach (TreeNode nodeFound in nodeArray)
                    {
                        // Node names are not unique across the tree, so when several matches
                        // exist, the parent name decides which ones to expand. At root level both
                        // nodes must be parentless and have the same name.
                        if (nodeArray.Count() > 1)  // Other nodes with the same name exist
                        {
                            // Expand only the nodes whose parent matches the parent of the expanded node
                            if ((nodeFound.Parent == null && node.Parent == null && nodeFound.Name == node.Name) || (nodeFound.Parent != null && node.Parent != null && nodeFound.Parent.Name == node.Parent.Name))
                            {
                                nodeFound.Expand();
                            }
                        }
                        else    // Only one nodeFound was found 
                        {
                            nodeFound.Expand();
                        }
                    }
                }
            }
        }
    }
}
