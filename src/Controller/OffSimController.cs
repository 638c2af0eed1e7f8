namespace torneTec.Veos.Components.VeosPlayer.Controller
{
    using torneTec.Veos.Common.Components.MessageBrowserPanel;
    using torneTec.Veos.Components.SimulationControl;
    using torneTec.Veos.Components.SimulationControl.Entities;
    using torneTec.Veos.Components.SimulationControl.States;
    using torneTec.Veos.Components.VeosPlayer.Gui;
    using torneTec.Veos.Components.VeosPlayer.Messages;
    using torneTec.Veos.Components.VeosPlayer.Properties;
    using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;
    using torneTec.Veos.Common.Libraries.VeosTypes;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Implements VeosPlayer controller singleton interfacing between GUI and SimulationControl component
    /// </summary>
    /// <remarks>This layer implements a barrier between GUI access and logic. GUI calls are still executed by GUI thread due to command architecture but underlying commands now access the component via the singleton instance.</remarks>
    internal class OffSimController
    {
        #region Fields
        private ISimulationControl simulationControl;
        private bool reset = false;
        private bool isBatchModeActive;
        private static OffSimController instance;

        /// <summary>
        /// Indicates whether the port trees are refreshed on connection changes.
        /// </summary>
        private bool refreshTrees = true;

        /// <summary>
        /// Hook to allow unit tests using OffSimController to create a 
        /// simulation control instance.
        /// </summary>
        /// <remarks>
        /// This is only used for unit tests and only the first time the
        /// OffSimController is initialized.
        /// 
        /// The reason for this is that the actual component is created in the
        /// constructor of the singleton, which in unit tests is only done
        /// once, so providing an object here isn't pretty but does the job.
        /// </remarks>
        internal static event CreateOffSimControlFactory CreateOffSimControl;

        /// <summary>
        /// Fired if a new GUI instance has been created for a new osa file.
        /// </summary>
        internal event EventHandler ProjectLoaded;

        /// <summary>
        /// Fired if a GUI instance has closed.
        /// </summary>
        internal event Action<object> ProjectClosed;

        /// <summary>
        /// Fired if a project has been saved.
        /// </summary>
        internal event EventHandler ProjectSaved;

        /// <summary>
        /// Fired if the size values of a component have changed.
        /// </summary>
        internal event EntityPropertyChangedEventHandler ProjectChanged;

        /// <summary>
        /// Fired if, due to inconsistency from synchronization with ControlDesk, the GUI should be reset.
        /// </summary>
        internal event EventHandler ControllerReset;

        /// <summary>
        /// Fired on changes of ControlState.
        /// </summary>
        internal event StateChangedHandler StateChanged;

        /// <summary>
        /// Fired by FirstLaunchDetectedHandler().
        /// </summary>
        internal event Action<object> FirstLaunchDetected;

        #endregion
        #region Constructor

        private OffSimController()
        {
            if (CreateOffSimControl == null)
            {
                // The component is created through the container's life cycle and is shown at
                // once, so VisibleGui reports true for a non-injected controller.
                this.simulationControl = ComponentContainer.Default.InitiateLifeCycleForComponent<ISimulationControl>(null, false);
                this.simulationControl.Visible = true;
            }
            else
            {
                // Use the injected object
                this.simulationControl = CreateOffSimControl();
            }

            // Events are wired only after simulationControl is assigned; every handler below
            // assumes a non-null component.
            this.ConnectEvents();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a local accessor for the singleton instance.
        /// </summary>
        public static OffSimController Instance
        {
            get
            {
                // Lazy creation on first access; after Clear the next access builds a new
                // controller and a new simulation control.
                if (instance == null)
                {
                    instance = new OffSimController();
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets a value indicating whether if veos is link in batch mode.
        /// </summary>
        public bool IsBatchModeActive
        {
            get
            {
                return this.isBatchModeActive;
            }
            set
            {
                this.isBatchModeActive = value;
                // The local flag and the component flag are written together so the getter reports
                // what the component was last given.
                this.simulationControl.IsBatchModeActive = value;
            }
        }

        public double SimulationTime
        {
            get
            {
                return this.simulationControl.SimulationTime;
            }
        }

        public IProject CurrentProject
        {
            get
            {
                return this.simulationControl.CurrentProject;
            }
        }


        public bool HideReadonlyProperties
        {
            get
            {
                return this.simulationControl.HideReadonlyProperties;
            }
            set
            {
                this.simulationControl.HideReadonlyProperties = value;
            }
        }

        public bool ExportVariableDescriptionFilesAfterSaving
        {
            get
            {
                return this.simulationControl.ExportVariableDescriptionFilesAfterSaving;
            }
            set
            {
                this.simulationControl.ExportVariableDescriptionFilesAfterSaving = value;
            }
        }


        /// <summary>
        /// Gets a value indicating whether the GUI is visible.
        /// </summary>
        public bool VisibleGui
        {
            get
            {
                return this.simulationControl.Visible;
            }
        }

        /// <summary>
        /// Gets or sets the flag that indicates that VEOS is launching for first time.
        /// </summary>
        /// <value>A value indicating whether it is VEOS's first launch.</value>
        public bool IsFirstLaunch
        {
            get
            {
                return this.simulationControl.FirstLaunchFlag;
            }

            set
            {
                this.simulationControl.FirstLaunchFlag = value;
            }
        }

        public IControlState State
        {
            get
            {
                return this.simulationControl.State;
            }
        }


        public string SimulatorState
        {
            get
            {
                return this.simulationControl.SimulatorState;
            }
        }

        #endregion
        #region Instanz methods

        /// <summary>
        /// Fires ControllerReset event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        internal void InvokeControllerReset(EventArgs e)
        {
            var eh = ControllerReset;

            if(eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// Fires ProjectClosed event.
        /// </summary>
        /// <param name="obj">The sender.</param>
        private void InvokeProjectClosed(object obj)
        {
            var eh = ProjectClosed;

            if(eh != null)
            {
                eh(obj);
            }
        }

        /// <summary>
        /// Clears the singleton instance.
        /// </summary>
        /// <remarks>To avoid invalid event handling and re-creation use FormClosed event handler to clear instance.</remarks>
        public static void Clear()
        {
            if(instance != null)
            {
                instance.DisconnectEvents();
                // Nulling the field makes the next Instance access build a new controller rather
                // than reuse this disconnected one.
                instance = null;
            }
        }        

        public bool Download()
        {
            bool downloadSuccessful = false;
            try
            {
                WaitCursor();
                // The call runs under the wait cursor; an exception becomes an error message and a
                // false result instead of reaching the caller.
                downloadSuccessful = this.simulationControl.Download();
            }
            catch (Exception)
            {
                Submit(new ErrorSimulationDownloadMessage(), OffSimMessageType.Error);
            }
            finally
            {
                DefaultCursor();
            }

            return downloadSuccessful;
        }

        public void Import(string filename, TreeView treeViewOutgoingPorts, TreeView treeViewIncomingPorts)
        {            
            IList<IVpuEntity> vpus = null;
            try
            {
                WaitCursor();
                // Only names ending in ".osa" are read; any other file leaves vpus null, and the
                // dialog then opens with an empty list.
                if(filename.EndsWith(".osa"))
                {
                    vpus = this.simulationControl.GetVpusFromOsa(filename);
                }
            }
            finally
            {
                DefaultCursor();
            }
            var importVpuDialog = new ImportVpu();
            // Controls are found by fixed position and name in the dialog layout; if either lookup
            // fails the result is null and that part of the setup is skipped.
            var importBusControllerCheckbox = importVpuDialog.Controls[0].Controls[0].Controls["chkBuses"] as CheckBox;
            var checkedListBox = importVpuDialog.Controls[0].Controls["checkedVpuList"] as CheckedListBox;
            CheckedListBox.ObjectCollection items = null;
            if(checkedListBox != null)
            {
                checkedListBox.CheckOnClick = true;
                items = checkedListBox.Items;
            }

            bool importBusControllersEnabled = false;
            if(vpus != null)
            {
                foreach(var vpu in vpus)
                {
                    // A name already present under the first root node of the outgoing port tree
                    // is listed unchecked. The tree must have at least one root node or this
                    // indexer throws.
                    if(treeViewOutgoingPorts.Nodes[0].Nodes.ContainsKey(vpu.Name) && items != null)
                    {
                        items.Add(vpu.Name + " (VPU is already present)", false);
                    }
                    else
                    {
                        // A VPU whose id already exists in the project is listed unchecked under a
                        // suffixed label and does not count toward enabling bus controller import.
                        if(this.simulationControl.CurrentProject.Vpus.Any(x=> x.Id == vpu.Id))
                        {
                            if(items != null)
                            {
                                items.Add(vpu.Name + " Id: " + vpu.Id + " (VPU is already present)", false);
                            }

                            continue;
                        }

                        if(items != null)
                        {
                            // New VPUs start checked; the bus controller option is enabled only if
                            // at least one new VPU has bus controllers.
                            items.Add(vpu.Name, true);
                            if(vpu.BusControllers.Count > 0)
                            {
                                importBusControllersEnabled = true;
                            }
                        }
                    }
                }
            }

            if(importBusControllerCheckbox != null)
            {
                // Checked and Enabled share one value, so the option starts ticked exactly when it
                // can be used.
                importBusControllerCheckbox.Checked = importBusControllersEnabled;
                importBusControllerCheckbox.Enabled = importBusControllersEnabled;
            }

            if(checkedListBox != null)
            {
                checkedListBox.Focus();

                if(importVpuDialog.ShowDialog() == DialogResult.OK)
                {
                    // Checked entries are matched back to VPUs by their displayed text. Suffixed
                    // "already present" labels never equal a VPU name, so they import nothing even
                    // if the user checks them. Two VPUs with the same name would both match.
                    var itemsToImport = from item in checkedListBox.CheckedItems.Cast<object>()
                                        from vpu in vpus
                                        where vpu.Name == item.ToString()
                                        select vpu;
                    try
                    {
                        // ToList runs the query before the import starts, so the import works on a
                        // fixed list.
                        CommandFactory.Instance.ImportVpus(itemsToImport.ToList(), importBusControllerCheckbox != null && importBusControllerCheckbox.Checked);
                    }
                    catch(Exception e)
                    {
                        OffSimApplicationComponent.MessageBrowserPanel.Submit(new ImportVpuError(e.Message), OffSimMessageType.Error);
                    }

                    // Trees are refreshed even when the import failed, so they show any VPUs
                    // imported before the exception.
                    CommandFactory.Instance.RefreshTrees();
                }
            }
            importVpuDialog.Dispose();
        }

        public void Load(string filename)
        {
            // An open project is closed first; if the user cancels the close prompt, nothing is
            // loaded.
            if((Instance.CurrentProject != null) && !this.Close(false))
            {
                return;
            }

            try
            {
                WaitCursor();
                // A name without the ".osa" ending is silently ignored, and the current project
                // has already been closed by then.
                if(filename.EndsWith(".osa"))
                {
                    this.simulationControl.Open(filename);
                }
            }
            finally
            {
                DefaultCursor();
            }
        }

        public void RefreshVeosPlayerTitle(bool osaClose)
        {
            // Without a main form there is no title to set, for example before the window exists.
            if(MainForm.Instance == null)
            {
                return;
            }

            string newTitle;

            // Closing shows only the application name; otherwise "C:\a.osa - <name>", or "Untitled
            // - <name>" for a project with no file.
            if(osaClose)
            {
                newTitle = Resources.ApplicationReadableName;
            }
            else
            {
                if((this.simulationControl.CurrentProject == null) || string.IsNullOrEmpty(this.simulationControl.CurrentProject.SystemFile))
                {
                    newTitle = "Untitled";
                }
                else
                {
                    newTitle = this.simulationControl.CurrentProject.SystemFile;
                }

                newTitle += " - " + Resources.ApplicationReadableName;
            }

            MainForm.Instance.Text = newTitle;
        }

        /// <summary>
        /// Removes a VPU from the simulation.
        /// </summary>
        /// <param name="vpu">The selected VPU.</param>
        public void RemoveVpu(IVpuEntity vpu)
        {
            // Tree refresh and ProjectChanged forwarding are suspended while the VPU is removed,
            // so the many connection changes from the removal do not each refresh the trees; one
            // refresh follows at the end.
            RefreshTreesOff();
            this.simulationControl.ProjectChanged -= this.FireProjectChanged;
            this.simulationControl.CurrentProject.RemoveVpu(vpu);
            RefreshTreesOn();
            // Re-subscribing after RefreshTreesOn restores forwarding. Removing and adding the
            // same handler keeps exactly one subscription, provided one existed before.
            this.simulationControl.ProjectChanged += this.FireProjectChanged;
            CommandFactory.Instance.RefreshTrees();
            CommandFactory.Instance.UpdateButtonStates();
        }

        /// <summary>
        /// Disables refreshing the tree lists after evoking commands that
        /// invoke connectrequests.
        /// </summary>
        public void RefreshTreesOff()
        {
            this.refreshTrees = false;
        }

        /// <summary>
        /// Restrores refreshing of the tree lists.
        /// </summary>
        public void RefreshTreesOn()
        {
            this.refreshTrees = true;
        }

        /// <summary>
        /// Makes connections by calling VEOS Player's connect unconnected ports method. Refreshes the trees, if new connections have been established.
        /// </summary>
        public void ConnectAllPorts()
        {
            // The returned count drives the refresh; zero leaves the trees untouched.
            int unconnectedPorts = this.simulationControl.ConnectUnconnectedPortsByName();

            if(unconnectedPorts > 0)
            {
                CommandFactory.Instance.RefreshTrees();
            }
        }

        /// <summary>
        /// Imports the selected VPU from VEOS.
        /// </summary>
        /// <param name="vpus">The vpus.</param>
        /// <param name="importConnectedBuses">if set to <c>true</c> [import connected buses].</param>
        public void ImportVpus(IList<IVpuEntity> vpus, bool importConnectedBuses)
        {
            foreach(var vpu in vpus)
            {
                // Each VPU is imported in turn; an exception stops the loop and leaves the earlier
                // VPUs imported.
                this.simulationControl.CurrentProject.ImportVpu(vpu, importConnectedBuses);
            }
        }

        public void New()
        {
            // Same close-first rule as Load: a cancelled close leaves the current project open.
            if((Instance.CurrentProject != null) && !this.Close(false))
            {
                return;
            }

            try
            {
                WaitCursor();
                this.simulationControl.New();
            }
            finally
            {
                DefaultCursor();
            }
        }

        /// <summary>
        /// Import handling.
        /// </summary>
        public void Import(TreeView treeViewOutgoingPorts, TreeView treeViewIncomingPorts)
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = "OSA files (*.osa)|*.osa"
            };

            if(dlg.ShowDialog() == DialogResult.OK)
            {
                this.Import(dlg.FileName, treeViewOutgoingPorts, treeViewIncomingPorts);
            }
        }

        public void Load()
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = "OSA files (*.osa)|*.osa"
            };

            if(dlg.ShowDialog() == DialogResult.OK)
            {
                this.Load(dlg.FileName);
            }
        }

        public DialogResultCode DialogClose()
        {
            // A project with no unsaved changes returns No without asking, which Close treats as
            // closing without saving.
            DialogResultCode returnValue = DialogResultCode.No;

            if(this.simulationControl.IsDirty)
            {
                IOffSimRawMessage offsimMessage = new AskCloseWithoutSaveMessage(false);
                returnValue = OffSimApplicationComponent.MessageBrowserPanel.SubmitDisplay(offsimMessage);
                switch(returnValue)
                {
                    // Yes and No both mean the project will close, so the title is reset and the
                    // cyclic timer stopped; any other answer keeps the project open and changes
                    // nothing.
                    case DialogResultCode.Yes:
                        {
                            this.RefreshVeosPlayerTitle(true);
                            CyclicTimer.Stop();
                            break;
                        }

                    case DialogResultCode.No:
                        {
                            this.RefreshVeosPlayerTitle(true);
                            CyclicTimer.Stop();
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }

            return returnValue;
        }

        public bool Close(bool discardChanges)
        {
            WaitCursor();

            bool result = false;

            if(discardChanges)
            {
                result = this.simulationControl.Close(true);
            }
            else
            {
                DialogResultCode dialogResult = DialogClose();

                switch(dialogResult)
                {
                    // Yes passes false, so changes are not discarded; No passes true to discard
                    // them. Any other answer leaves result false, which makes Load and New abort.
                    case DialogResultCode.Yes:
                        {
                            result = this.simulationControl.Close(false);
                            break;
                        }

                    case DialogResultCode.No:
                        {
                            result = this.simulationControl.Close(true);
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }

            DefaultCursor();
            return result;
        }

        public bool ExecuteSave()
        {
            bool result = false;

            // A project without a file name goes through a Save As dialog; cancelling it returns
            // false and saves nothing.
            if(string.IsNullOrEmpty(this.simulationControl.CurrentProject.SystemFile))
            {
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Filter = "OSA files (*.osa)|*.osa"
                };

                if(dialog.ShowDialog() == DialogResult.OK)
                {
                    result = this.Save(dialog.FileName);

                    // Tell VeosPlayer's GUI to update its title
                    if( result == true)
                    {
                        this.RefreshSystemFile(dialog.FileName);
                    }
                }
            }
            else
            {
                result = this.Save(this.simulationControl.CurrentProject.SystemFile);
            }

            return result;
        }

        public bool Pause()
        {
            return this.simulationControl.Pause();
        }

        public bool Save(string filename)
        {
            bool result = false;
            // An empty file name saves nothing and returns false, yet the cursor is still reset
            // below.
            if(!string.IsNullOrEmpty(filename))
            {
                WaitCursor();
                result = this.simulationControl.Save(filename);
            }

            // Tell VeosPlayer's GUI to update its title
            if( result == true)
            {
                // The new name is stored on the project and shown in the title only after a
                // successful save.
                this.RefreshSystemFile(filename);
            }

            DefaultCursor();
            return result;
        }

        public bool Start()
        {
            bool startSuccessful = false;
            try
            {
                WaitCursor();
                startSuccessful = this.simulationControl.Start();
            }
            catch (Exception)
            {
                Submit(new ErrorSimulationStartMessage(), OffSimMessageType.Error);
            }
            finally
            {
                DefaultCursor();
            }

            return startSuccessful;
        }

        public bool Step()
        {
            try
            {
                WaitCursor();
                // An exception from the step is reported with its text and returns false.
                return this.simulationControl.Step();
            }
            catch (Exception e)
            {
                Submit(new ThreadInvocationErrorMessage(e.Message), OffSimMessageType.Error);
            }
            finally
            {
                DefaultCursor();
            }

            return false;
        }

        public bool Stop()
        {
            try
            {
                WaitCursor();
                // As with Step, an exception is reported with its text and returns false.
                return this.simulationControl.Stop();
            }
            catch (Exception e)
            {
                Submit(new ThreadInvocationErrorMessage(e.Message), OffSimMessageType.Error);
            }
            finally
            {
                DefaultCursor();
            }

            return false;
        }

        public void Reset()
        {
            // Reset runs at most once per controller instance; later calls return at once.
            if(this.reset)
            {
                return;
            }

            // The project is closed with changes discarded before shutdown, so no save prompt can
            // appear.
            this.Close(true);

            this.simulationControl.ShutDown();

            this.reset = true;

            // Commands are disposed last, after the component has been shut down.
            Gui.CommandFactory.Instance.Dispose();
        }

        /// <summary>
        /// Calls FirstLaunchDetected event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        internal void InvokeFirstLaunchDetected(object sender)
        {
            var eh = FirstLaunchDetected;

            if(eh != null)
            {
                eh(sender);
            }
        }
        #endregion

        #region Internal Methods

        private static void DefaultCursor()
        {
            Cursor.Current = Cursors.Default;
        }

        private static void WaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Connects all Veos events.
        /// </summary>
        private void ConnectEvents()
        {
            this.simulationControl.ProjectChanged += this.FireProjectChanged;
            this.simulationControl.SubmitMessage += this.Submit;
            this.simulationControl.StateChanged += this.OnSimulationControlStateChanged;
            // Simulation events each get two handlers: one forwards the current state to
            // StateChanged, the other drives the cyclic timer.
            this.simulationControl.SimulationCompleted += this.OnSimulationStateChanged;
            this.simulationControl.SimulationPaused += this.OnSimulationStateChanged;
            this.simulationControl.SimulationResumedFromPause += this.OnSimulationStateChanged;
            this.simulationControl.SimulationStarted += this.OnSimulationStateChanged;
            this.simulationControl.ConnectionStateChanged += this.OnConnectionStateChanged;
            this.simulationControl.SimulationStarted += this.OnSimulationStarted;
            this.simulationControl.SimulationPaused += this.OnSimulationPaused;
            this.simulationControl.SimulationResumedFromPause += this.OnSimulationResumedFromPause;
            this.simulationControl.SimulationCompleted += this.OnSimulationCompleted;
            // The component's first-run event is forwarded as FirstLaunchDetected with the same
            // sender.
            this.simulationControl.FirstRunDetected += this.InvokeFirstLaunchDetected;
            this.simulationControl.ConnectionLost += this.OnConnectionLost;
            this.simulationControl.ProjectClosed += this.OnProjectClosed;
            this.simulationControl.ProjectOpened += this.OnProjectOpened;
            this.simulationControl.ProjectSaved += this.OnProjectSaved;
            this.simulationControl.SimulationEntering += this.OnSimulationEntering;
        }

        /// <summary>
        /// Called by OffSimController to fire ProjectSaved event.
        /// </summary>
        /// <param name="obj">The project.</param>
        private void OnProjectSaved(object obj)
        {
            this.RefreshVeosPlayerTitle(false);

            var eh = ProjectSaved;
            if(eh != null)
            {
                // The sender of ProjectSaved is the current project, not this controller, and the
                // event arguments are null.
                eh(this.CurrentProject, null);
            }
        }

        /// <summary>
        /// Called by OffSimController to fire ProjectLoaded event.
        /// </summary>
        /// <param name="obj">The project.</param>
        private void OnProjectOpened(object obj)
        {
            this.RefreshVeosPlayerTitle(false);

            var eh = ProjectLoaded;

            if(eh != null)
            {
                // Unlike ProjectSaved, the sender here is the controller, and the arguments are
                // null.
                eh(this, null);
            }
        }

        /// <summary>
        /// Called by OffSimController to fire ProjectClosed event.
        /// </summary>
        /// <param name="obj">The project.</param>
        private void OnProjectClosed(object obj)
        {
            this.RefreshVeosPlayerTitle(true);
            // The controller is passed as the argument, not the project the component reported.
            this.InvokeProjectClosed(this);
        }

        /// <summary>
        /// Called by OffSimController to link ConnectionChange event.
        /// </summary>
        private void OnConnectionStateChanged()
        {
            // Skipped while RefreshTreesOff is in effect, for example during RemoveVpu.
            if(this.refreshTrees)
            {
                CommandFactory.Instance.RefreshTrees();
            }
        }

        /// <summary>
        /// Called by OffSimController to link SimulationCompleted event.
        /// </summary>
        private void OnSimulationCompleted()
        {
            CyclicTimer.Stop();
        }

        /// <summary>
        /// Called by OffSimController to link SimulationResumedFromPause event. This stub is needed to avoid deadlock issues.
        /// </summary>
        private void OnSimulationResumedFromPause()
        {
        }

        /// <summary>
        /// Called by OffSimController to link SimulationPaused event. This stub is needed to avoid deadlock issues.
        /// </summary>
        private void OnSimulationPaused()
        {
        }

        /// <summary>
        /// Called by OffSimController to link ConnectionLost event.
        /// </summary>
        private void OnConnectionLost()
        {
            // A lost connection shuts the component down, but it does not set the reset flag.
            this.simulationControl.ShutDown();
        }

        /// <summary>
        /// Called by OffSimController to link SimulationStarted event.
        /// </summary>
        private void OnSimulationStarted()
        {
            // Both starting and entering the simulation start the timer; completion and closing
            // stop it.
            CyclicTimer.Start();
        }

        /// <summary>
        /// Called by OffSimController to link SimulationEntering event.
        /// </summary>
        /// <param name="obj">The project.</param>
        private void OnSimulationEntering(object obj)
        {
            CyclicTimer.Start();
        }

        /// <summary>
        /// Called by commands to fire SimulationStateChanged event.
        /// </summary>
        private void OnSimulationStateChanged()
        {
            // The state is read when the event arrives rather than taken from the event, so
            // listeners always get the component's current state.
            this.OnSimulationControlStateChanged(this.simulationControl.State);
        }

        /// <summary>
        /// Fires SimulationStateChanged event.
        /// </summary>
        /// <param name="newState">The new control state.</param>
        private void OnSimulationControlStateChanged(IControlState newState)
        {
            var eh = this.StateChanged;

            if(eh != null)
            {
                eh(newState);
            }
        }

        private void RefreshSystemFile(string newFileName)
        {
            if(this.simulationControl.CurrentProject != null)
            {
                // With no open project only the title is refreshed; the name is not kept anywhere.
                this.simulationControl.CurrentProject.SystemFile = newFileName;
            }

            this.RefreshVeosPlayerTitle(false);
        }

        /// <summary>
        /// Called by OffsimController. Forwards submit messages from SimulationControl to the VPU's message window.
        /// </summary>
        private string Submit(IOffSimRawMessage offsimMessage, OffSimMessageType messageType)
        {
            if(OffSimApplicationComponent.MessageBrowserPanel != null)
            {
                OffSimApplicationComponent.MessageBrowserPanel.Submit(offsimMessage, messageType);
            }

            // The message panel may be null during start-up or shutdown; messages sent then are
            // dropped. The return value is always empty.
            return string.Empty;
        }

        /// <summary>
        /// Called by OffSimContoller to fire the ProjectChanged event.
        /// </summary>
        /// <param name="simulationObject">The simulation object.</param>
        /// <param name="eventArguments">The event arguments.</param>
        private void FireProjectChanged(object simulationObject, PropertyChangedEventArgs eventArguments)
        {
            if(ProjectChanged != null)
            {
                ProjectChanged(simulationObject, eventArguments);
            }
        }

        /// <summary>
        /// Disconnects all simulation controll events.
        /// </summary>
        private void DisconnectEvents()
        {
            this.simulationControl.ProjectChanged -= this.FireProjectChanged;
            this.simulationControl.SubmitMessage -= this.Submit;
            this.simulationControl.StateChanged -= this.OnSimulationControlStateChanged;
            this.simulationControl.SimulationStarted -= this.OnSimulationStarted;
            this.simulationControl.SimulationPaused -= this.OnSimulationPaused;
            this.simulationControl.SimulationResumedFromPause -= this.OnSimulationResumedFromPause;
            this.simulationControl.SimulationCompleted -= this.OnSimulationCompleted;
            this.simulationControl.SimulationCompleted -= this.OnSimulationStateChanged;
            this.simulationControl.SimulationPaused -= this.OnSimulationStateChanged;
            this.simulationControl.SimulationResumedFromPause -= this.OnSimulationStateChanged;
            this.simulationControl.SimulationStarted -= this.OnSimulationStateChanged;
            this.simulationControl.ConnectionStateChanged -= this.OnConnectionStateChanged;
            this.simulationControl.FirstRunDetected -= this.InvokeFirstLaunchDetected;
            this.simulationControl.ConnectionLost -= this.OnConnectionLost;
            this.simulationControl.ProjectClosed -= this.OnProjectClosed;
            this.simulationControl.ProjectOpened -= this.OnProjectOpened;
            this.simulationControl.ProjectSaved -= this.OnProjectSaved;
            this.simulationControl.SimulationEntering -= this.OnSimulationEntering;
        }

        /// <summary>
        /// Signature of the factory that CreateOffSimControl must match; its result replaces the
        /// container-created component.
        /// </summary>
        internal delegate ISimulationControl CreateOffSimControlFactory();
        #endregion
    }
}
