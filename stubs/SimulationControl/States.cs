// Stand-in for the simulation control's states: the project state, the simulator state and the
// two together, each with the flags that tell which commands are available.
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Components.SimulationControl.States
{
    public interface IState
    {
        string State { get; }
        bool IsStatic { get; }
    }

    public interface IProjectState : IState
    {
        bool IsProjectAvailable { get; }
        bool IsSaveAvailable { get; }
        bool IsSaveAsAvailable { get; }
        bool IsImportAvailable { get; }
        bool IsCloseAvailable { get; }
        bool IsConnectAllPortsAvailable { get; }
    }

    public interface ISimulatorState : IState
    {
        bool IsDownloadAvailable { get; }
        bool IsStartAvailable { get; }
        bool IsStepAvailable { get; }
        bool IsPauseAvailable { get; }
        bool IsStopAvailable { get; }
        bool IsSimulationActive { get; }
    }

    public interface IControlState : IState
    {
        IProjectState ProjectState { get; }
        ISimulatorState SimulatorState { get; }
    }

    public abstract class ProjectStateBase : IProjectState
    {
        public abstract string State { get; }
        public bool IsStatic { get { return true; } }
        public abstract bool IsProjectAvailable { get; }
        public virtual bool IsSaveAvailable { get { return false; } }
        public bool IsSaveAsAvailable { get { return IsProjectAvailable; } }
        public bool IsImportAvailable { get { return IsProjectAvailable; } }
        public bool IsCloseAvailable { get { return IsProjectAvailable; } }
        public bool IsConnectAllPortsAvailable { get { return IsProjectAvailable; } }
    }

    public class NoProjectState : ProjectStateBase
    {
        public override string State { get { return "No project"; } }
        public override bool IsProjectAvailable { get { return false; } }
    }

    public class ProjectPresentState : ProjectStateBase
    {
        public override string State { get { return "Project present"; } }
        public override bool IsProjectAvailable { get { return true; } }
    }

    /// <summary>
    /// A project with changes since it was opened, made or saved: only then can it be saved.
    /// </summary>
    public class ProjectPresentChangedState : ProjectPresentState
    {
        public override string State { get { return "Project changed"; } }
        public override bool IsSaveAvailable { get { return true; } }
    }

    public class SimulatorStatus : ISimulatorState
    {
        private readonly SimulatorState state;
        private readonly bool projectPresent;

        public SimulatorStatus(SimulatorState state, bool projectPresent)
        {
            this.state = state;
            this.projectPresent = projectPresent;
        }

        public string State { get { return state.ToString(); } }
        public bool IsStatic { get { return true; } }
        public bool IsDownloadAvailable { get { return projectPresent && !IsSimulationActive; } }
        public bool IsStartAvailable { get { return state == SimulatorState.Stopped || state == SimulatorState.Standby; } }
        public bool IsStepAvailable { get { return IsStartAvailable; } }
        public bool IsPauseAvailable { get { return state == SimulatorState.Running; } }
        public bool IsStopAvailable { get { return IsSimulationActive; } }
        public bool IsSimulationActive { get { return state == SimulatorState.Running || state == SimulatorState.Standby; } }
    }

    public class ControlState : IControlState
    {
        public ControlState(IProjectState projectState, ISimulatorState simulatorState)
        {
            ProjectState = projectState;
            SimulatorState = simulatorState;
        }

        public IProjectState ProjectState { get; }
        public ISimulatorState SimulatorState { get; }
        public string State { get { return ProjectState.State + ", simulator " + SimulatorState.State; } }
        public bool IsStatic { get { return true; } }
    }
}
