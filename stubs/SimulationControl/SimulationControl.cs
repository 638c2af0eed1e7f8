// Stand-in for the simulation control component and the simulator behind it: it holds the open
// project, reads and writes its files, and runs a simulated clock in place of the simulator.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;
using torneTec.Veos.Common.Libraries.VeosTypes;
using torneTec.Veos.Common.Libraries.WcfTypes;
using torneTec.Veos.Components.SimulationControl.Entities;
using torneTec.Veos.Components.SimulationControl.States;
using SimState = torneTec.Veos.Common.Libraries.VeosTypes.SimulatorState;

namespace torneTec.Veos.Components.SimulationControl
{
    public delegate void StateChangedHandler(IControlState newState);

    public delegate string SubmitMessageHandler(IOffSimRawMessage message, OffSimMessageType messageType);

    public interface ISimulationControl
    {
        event EntityPropertyChangedEventHandler ProjectChanged;
        event SubmitMessageHandler SubmitMessage;
        event StateChangedHandler StateChanged;
        event Action SimulationCompleted;
        event Action SimulationPaused;
        event Action SimulationResumedFromPause;
        event Action SimulationStarted;
        event Action ConnectionStateChanged;
        event Action ConnectionLost;
        event Action<object> FirstRunDetected;
        event Action<object> ProjectClosed;
        event Action<object> ProjectOpened;
        event Action<object> ProjectSaved;
        event Action<object> SimulationEntering;

        bool Visible { get; set; }
        bool HideReadonlyProperties { get; set; }
        bool ExportVariableDescriptionFilesAfterSaving { get; set; }
        bool IsBatchModeActive { get; set; }
        bool FirstLaunchFlag { get; set; }
        double SimulationTime { get; }
        IProject CurrentProject { get; }
        IControlState State { get; }
        string SimulatorState { get; }
        bool IsDirty { get; }

        void New();
        void Open(string file);
        bool Save(string file);
        bool Close(bool discardChanges);
        IList<IVpuEntity> GetVpusFromOsa(string file);
        int ConnectUnconnectedPortsByName();
        bool Download();
        bool Start();
        bool Pause();
        bool Step();
        bool Stop();
        void ShutDown();
    }

    [MultiPortProvider(typeof(ISimulationControl))]
    public class SimulationControlComponent : ComponentBase
    {
        protected internal override void CreateParts()
        {
            CreateIncludedComponentPart<SimulationControl>();
        }
    }

    public class SimulationControl : ISimulationControl
    {
        private static string FirstLaunchMarker
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "torneTec", "VeosPlayer", "FirstLaunchDone"); }
        }

        private readonly object sync = new object();
        private Project project;
        private volatile SimState simulatorState = SimState.Unloaded;
        private int runs;
        private double simulationTime;
        private bool breakDone;
        private bool hideReadonlyProperties;

        public event EntityPropertyChangedEventHandler ProjectChanged;
        public event SubmitMessageHandler SubmitMessage;
        public event StateChangedHandler StateChanged;
        public event Action SimulationCompleted;
        public event Action SimulationPaused;
        public event Action SimulationResumedFromPause;
        public event Action SimulationStarted;
        public event Action ConnectionStateChanged;
        public event Action ConnectionLost;
        public event Action<object> FirstRunDetected;
        public event Action<object> ProjectClosed;
        public event Action<object> ProjectOpened;
        public event Action<object> ProjectSaved;
        public event Action<object> SimulationEntering;

        public bool Visible { get; set; }
        public bool ExportVariableDescriptionFilesAfterSaving { get; set; }
        public bool IsBatchModeActive { get; set; }

        /// <summary>
        /// Kept by the open project and handed to each project opened.
        /// </summary>
        public bool HideReadonlyProperties
        {
            get { return hideReadonlyProperties; }
            set
            {
                hideReadonlyProperties = value;
                if (project != null)
                {
                    project.HideReadonlyProperties = value;
                }
            }
        }

        /// <summary>
        /// True until this user has run the program once; clearing it writes the marker and tells
        /// of the first run.
        /// </summary>
        public bool FirstLaunchFlag
        {
            get { return !File.Exists(FirstLaunchMarker); }
            set
            {
                if (FirstLaunchFlag && !value)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FirstLaunchMarker));
                    File.WriteAllText(FirstLaunchMarker, DateTime.Now.ToString("s"));
                    FirstRunDetected?.Invoke(this);
                }
            }
        }

        public double SimulationTime
        {
            get { lock (sync) { return simulationTime; } }
        }

        public IProject CurrentProject { get { return project; } }

        public bool IsDirty { get { return project != null && project.IsDirty; } }

        public string SimulatorState { get { return simulatorState.ToString(); } }

        public IControlState State
        {
            get
            {
                IProjectState projectState = project == null ? new NoProjectState()
                    : project.IsDirty ? new ProjectPresentChangedState() : (IProjectState)new ProjectPresentState();
                return new ControlState(projectState, new SimulatorStatus(simulatorState, project != null));
            }
        }

        public void New()
        {
            Opened(new Project("Untitled"));
        }

        public void Open(string file)
        {
            try
            {
                Opened(OsaFile.Read(file));
            }
            catch (Exception e)
            {
                Fail(file, e);
            }
        }

        public bool Save(string file)
        {
            try
            {
                OsaFile.Write(project, file);
                if (ExportVariableDescriptionFilesAfterSaving)
                {
                    OsaFile.WriteVariableDescription(project, file);
                }
            }
            catch (Exception e)
            {
                Fail(file, e);
                return false;
            }
            project.SystemFile = file;
            project.IsDirty = false;
            ProjectSaved?.Invoke(project);
            RaiseStateChanged();
            return true;
        }

        /// <summary>
        /// Without discarding, the project is saved to its file first, one asked for when it has
        /// none yet; when that is cancelled or the save fails it stays open and false is returned.
        /// </summary>
        public bool Close(bool discardChanges)
        {
            if (project == null)
            {
                return true;
            }
            if (!discardChanges)
            {
                string file = project.SystemFile;
                if (string.IsNullOrEmpty(file))
                {
                    using (SaveFileDialog dialog = new SaveFileDialog { Filter = "OSA files (*.osa)|*.osa" })
                    {
                        file = dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
                    }
                }
                if (file == null || !Save(file))
                {
                    return false;
                }
            }
            Project closed = project;
            Unload();
            project = null;
            ProjectClosed?.Invoke(closed);
            RaiseStateChanged();
            return true;
        }

        public IList<IVpuEntity> GetVpusFromOsa(string file)
        {
            try
            {
                return OsaFile.Read(file).Vpus.ToList();
            }
            catch (Exception e)
            {
                Fail(file, e);
                return null;
            }
        }

        /// <summary>
        /// Connects each input element that receives nothing to the element of the same index of
        /// another unit's output with the same port name and size.
        /// </summary>
        public int ConnectUnconnectedPortsByName()
        {
            project.InitVpuConnections();
            int connections = 0;
            foreach (Vpu vpu in project.Vpus)
            {
                foreach (IVpuPortEntity input in vpu.VpuPorts.Where(port => port.Direction == "In"))
                {
                    IVpuPortEntity output = project.Vpus.Where(other => other != vpu).SelectMany(other => other.VpuPorts)
                        .FirstOrDefault(port => port.Direction == "Out" && port.Name == input.Name && port.PortArraySize == input.PortArraySize);
                    foreach (IVpuPortDataElementEntity element in input.DataElements.Where(element => output != null && element.ReceivedFrom == null))
                    {
                        output.AddVpuPortConnection(element.ElementIndex, element);
                        connections++;
                    }
                }
            }
            return connections;
        }

        public bool Download()
        {
            if (project == null || project.Vpus.Count == 0)
            {
                throw new InvalidOperationException("There is no VPU to download.");
            }
            lock (sync)
            {
                simulationTime = 0;
            }
            SetSimulatorState(SimState.Stopped);
            SimulationEntering?.Invoke(project);
            return true;
        }

        public bool Start()
        {
            bool paused = simulatorState == SimState.Standby;
            if (!paused && !Begin())
            {
                return false;
            }
            SetSimulatorState(SimState.Running);
            if (paused)
            {
                SimulationResumedFromPause?.Invoke();
            }
            else
            {
                SimulationStarted?.Invoke();
            }
            new Thread(Run) { IsBackground = true }.Start();
            return true;
        }

        public bool Pause()
        {
            if (simulatorState != SimState.Running)
            {
                return false;
            }
            SetSimulatorState(SimState.Standby);
            SimulationPaused?.Invoke();
            return true;
        }

        /// <summary>
        /// Advances one step; from a downloaded simulation a new run begins and stands by.
        /// </summary>
        public bool Step()
        {
            if (simulatorState != SimState.Standby)
            {
                if (!Begin())
                {
                    return false;
                }
                SetSimulatorState(SimState.Standby);
                SimulationStarted?.Invoke();
            }
            Advance();
            return true;
        }

        public bool Stop()
        {
            if (simulatorState != SimState.Running && simulatorState != SimState.Standby)
            {
                return false;
            }
            SetSimulatorState(SimState.Stopped);
            SimulationCompleted?.Invoke();
            return true;
        }

        public void ShutDown()
        {
            Unload();
        }

        private void Opened(Project opened)
        {
            Unload();
            project = opened;
            project.HideReadonlyProperties = hideReadonlyProperties;
            project.Changed += OnProjectChanged;
            ProjectOpened?.Invoke(project);
            RaiseStateChanged();
        }

        /// <summary>
        /// Ends a run that is going on, then unloads the simulation.
        /// </summary>
        private void Unload()
        {
            Stop();
            SetSimulatorState(SimState.Unloaded);
        }

        private void OnProjectChanged(object entity, string property)
        {
            if (property == null)
            {
                ConnectionStateChanged?.Invoke();
            }
            else
            {
                ProjectChanged?.Invoke(entity, new PropertyChangedEventArgs(property));
            }
            RaiseStateChanged();
        }

        private void Fail(string file, Exception e)
        {
            OffSimRawMessage message = new OffSimRawMessage(Severity.Error)
            {
                ModuleName = "SimulationControl",
                MainModuleNumber = 20,
                SubModuleNumber = 1,
                MessageCode = 1,
                DialogFormat = DialogFormat.Log
            };
            message.AddParameter(file);
            message.AddParameter(e.Message);
            SubmitMessage?.Invoke(message, OffSimMessageType.Error);
        }

        /// <summary>
        /// Starts a new run of a downloaded simulation at time 0.
        /// </summary>
        private bool Begin()
        {
            if (simulatorState != SimState.Stopped)
            {
                return false;
            }
            lock (sync)
            {
                simulationTime = 0;
            }
            breakDone = false;
            return true;
        }

        /// <summary>
        /// The clock: steps of Single step time, each waited for so that simulated time runs Real
        /// time acc. fact. times as fast as real time.
        /// </summary>
        private void Run()
        {
            ProjectConfiguration configuration = project.Configuration;
            Stopwatch watch = Stopwatch.StartNew();
            double startTime = SimulationTime;
            int run = Interlocked.Increment(ref runs);
            while (simulatorState == SimState.Running && run == runs)
            {
                if (configuration.RealTimeAccFact > 0)
                {
                    double due = (SimulationTime + configuration.SingleStepTime - startTime) / configuration.RealTimeAccFact * 1000;
                    Thread.Sleep(Math.Max(0, (int)(due - watch.ElapsedMilliseconds)));
                }
                if (simulatorState == SimState.Running && run == runs)
                {
                    Advance();
                }
            }
        }

        /// <summary>
        /// One step: completes at Stop time, and pauses once at Break time when that is set.
        /// </summary>
        private void Advance()
        {
            ProjectConfiguration configuration = project.Configuration;
            double time;
            lock (sync)
            {
                time = simulationTime = Math.Min(simulationTime + configuration.SingleStepTime, configuration.StopTime);
            }
            if (time >= configuration.StopTime)
            {
                Stop();
            }
            else if (configuration.BreakTime > 0 && !breakDone && time >= configuration.BreakTime)
            {
                breakDone = true;
                Pause();
            }
        }

        private void SetSimulatorState(SimState state)
        {
            if (simulatorState != state)
            {
                simulatorState = state;
                RaiseStateChanged();
            }
        }

        private void RaiseStateChanged()
        {
            StateChanged?.Invoke(State);
        }
    }
}
