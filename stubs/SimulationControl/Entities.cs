// Stand-in for the simulation control's project model: the project, its configuration, units
// (VPUs) with their ports and port elements, bus controllers, buses and the connections between
// elements. Settings are properties the property grid shows; each change marks the project.
// Images are blank placeholders.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

namespace torneTec.Veos.Components.SimulationControl.Entities
{
    public delegate void EntityPropertyChangedEventHandler(object entity, PropertyChangedEventArgs eventArguments);

    public interface IEntity
    {
        string Name { get; }
        Image Image { get; }
    }

    public interface IEntityList<T> : IList<T> where T : IEntity
    {
    }

    public interface IProject : IEntity
    {
        IEntity ProjectConfiguration { get; }
        IEntityList<IVpuEntity> Vpus { get; }
        IEntityList<IBusEntity> Buses { get; }
        string SystemFile { get; set; }
        void InitVpuConnections();
        void RemoveVpu(IVpuEntity vpu);
        void ImportVpu(IVpuEntity vpu, bool importConnectedBuses);
    }

    public interface IVpuEntity : IEntity
    {
        int Id { get; }
        string VpuKind { get; }
        IEntityList<IVpuPortEntity> VpuPorts { get; }
        IEntityList<IEntity> BusControllers { get; }
    }

    public interface IVpuPortEntity : IEntity
    {
        string Direction { get; }
        bool IsScalarPort { get; }
        bool IsVectorPort { get; }
        uint PortArraySize { get; }
        IList<IVpuPortDataElementEntity> DataElements { get; }
        void AddVpuPortConnection(IVpuPortDataElementEntity target);
        void AddVpuPortConnection(uint sourceIndex, IVpuPortDataElementEntity target);
        void RemoveVpuPortConnection(IVpuPortDataElementEntity target);
        void RemoveVpuPortConnection(IVpuPortDataElementEntity target, uint sourceIndex, uint targetIndex);
        void SetBrowsableAttribute(bool browsable);
    }

    public interface IVpuPortDataElementEntity : IEntity
    {
        uint ElementIndex { get; }
        IList<IVpuPortDataElementEntity> ConnectedTo { get; }
        IVpuPortDataElementEntity ReceivedFrom { get; }
        IVpuPortEntity HostVpuPort { get; }
        string VpuPortName { get; }
        string VpuName { get; }
        void SetBrowsableAttribute(bool browsable);
    }

    public interface IBusEntity : IEntity
    {
    }

    public class EntityList<T> : List<T>, IEntityList<T> where T : IEntity
    {
    }

    /// <summary>
    /// Base of every entity. While not browsable, the property grid finds no property on it; while
    /// its project hides read-only properties, only those that can be changed.
    /// </summary>
    public abstract class Entity : IEntity, ICustomTypeDescriptor
    {
        private static readonly Image BlankImage = new Bitmap(16, 16);
        private bool browsable = true;

        protected Entity(Project project, string name)
        {
            Project = project ?? this as Project;
            Name = name;
        }

        public string Name { get; internal set; }

        [Browsable(false)]
        public Image Image { get { return BlankImage; } }

        internal Project Project { get; }

        public void SetBrowsableAttribute(bool browsable)
        {
            this.browsable = browsable;
        }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string property = null)
        {
            field = value;
            Project.MarkChanged(this, property);
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return null; }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return null; }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return null; }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return EventDescriptorCollection.Empty; }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return EventDescriptorCollection.Empty; }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() { return ((ICustomTypeDescriptor)this).GetProperties(null); }
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = browsable ? TypeDescriptor.GetProperties(this, attributes, true) : PropertyDescriptorCollection.Empty;
            return Project.HideReadonlyProperties ? new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().Where(property => !property.IsReadOnly).ToArray()) : properties;
        }
    }

    public class ProjectConfiguration : Entity
    {
        private double stopTime = 10.0;
        private double singleStepTime = 0.01;
        private double breakTime;
        private double realTimeAccFact = 1.0;

        internal ProjectConfiguration(Project project) : base(project, "Configuration") { }

        [DisplayName("Stop time")]
        public double StopTime { get { return stopTime; } set { Set(ref stopTime, value); } }

        [DisplayName("Single step time")]
        public double SingleStepTime { get { return singleStepTime; } set { Set(ref singleStepTime, value); } }

        /// <summary>
        /// The run pauses once on reaching it; 0 sets no break.
        /// </summary>
        [DisplayName("Break time")]
        public double BreakTime { get { return breakTime; } set { Set(ref breakTime, value); } }

        /// <summary>
        /// Simulated time runs this many times as fast as real time; 0 runs as fast as it can.
        /// </summary>
        [DisplayName("Real time acc. fact.")]
        public double RealTimeAccFact { get { return realTimeAccFact; } set { Set(ref realTimeAccFact, value); } }
    }

    public class Project : Entity, IProject
    {
        public Project(string name) : base(null, name)
        {
            Configuration = new ProjectConfiguration(this);
        }

        internal event Action<object, string> Changed;

        public new string Name { get { return base.Name; } set { base.Name = value; MarkChanged(this, nameof(Name)); } }

        public string SystemFile { get; set; }

        internal bool IsDirty { get; set; }

        internal bool HideReadonlyProperties { get; set; }

        internal ProjectConfiguration Configuration { get; }

        public IEntity ProjectConfiguration { get { return Configuration; } }

        public IEntityList<IVpuEntity> Vpus { get; } = new EntityList<IVpuEntity>();

        public IEntityList<IBusEntity> Buses { get; } = new EntityList<IBusEntity>();

        internal IEnumerable<VpuPortDataElement> Elements
        {
            get { return Vpus.SelectMany(vpu => vpu.VpuPorts).SelectMany(port => port.DataElements).Cast<VpuPortDataElement>(); }
        }

        /// <summary>
        /// Marks the project changed; a null property tells of a connection change.
        /// </summary>
        internal void MarkChanged(object entity, string property)
        {
            IsDirty = true;
            Changed?.Invoke(entity, property);
        }

        public void InitVpuConnections()
        {
            foreach (VpuPortDataElement element in Elements)
            {
                element.ReceivedFrom = null;
            }
            foreach (VpuPortDataElement element in Elements)
            {
                foreach (VpuPortDataElement target in element.ConnectedTo)
                {
                    target.ReceivedFrom = element;
                }
            }
        }

        public void RemoveVpu(IVpuEntity vpu)
        {
            foreach (VpuPortDataElement element in Elements)
            {
                element.ConnectedTo.RemoveAll(target => target.VpuName == vpu.Name || element.VpuName == vpu.Name);
            }
            Vpus.Remove(vpu);
            InitVpuConnections();
            MarkChanged(this, null);
        }

        /// <summary>
        /// Adds a copy of another project's unit with its ports, without connections; with the
        /// flag also its bus controllers and the buses they use.
        /// </summary>
        public void ImportVpu(IVpuEntity vpu, bool importConnectedBuses)
        {
            if (Vpus.Any(present => present.Name == vpu.Name))
            {
                throw new InvalidOperationException("A VPU named " + vpu.Name + " is already present.");
            }
            Vpu copy = OsaFile.ReadVpu(OsaFile.WriteVpu((Vpu)vpu), this);
            if (!importConnectedBuses)
            {
                copy.BusControllers.Clear();
            }
            foreach (BusController controller in copy.BusControllers)
            {
                if (!Buses.Any(bus => bus.Name == controller.Bus))
                {
                    Buses.Add(new Bus(this, controller.Bus));
                }
            }
            Vpus.Add(copy);
            MarkChanged(this, nameof(Vpus));
        }
    }

    public class Vpu : Entity, IVpuEntity
    {
        private uint comPortId;
        private double timerDrift;
        private double timerOffset;

        internal Vpu(Project project, string name) : base(project, name) { }

        public int Id { get; internal set; }

        public string VpuKind { get; internal set; }

        [DisplayName("COM port ID")]
        public uint ComPortId { get { return comPortId; } set { Set(ref comPortId, value); } }

        [DisplayName("Timer drift")]
        public double TimerDrift { get { return timerDrift; } set { Set(ref timerDrift, value); } }

        [DisplayName("Timer offset")]
        public double TimerOffset { get { return timerOffset; } set { Set(ref timerOffset, value); } }

        public IEntityList<IVpuPortEntity> VpuPorts { get; } = new EntityList<IVpuPortEntity>();

        public IEntityList<IEntity> BusControllers { get; } = new EntityList<IEntity>();
    }

    public class BusController : Entity
    {
        internal BusController(Project project, string name, string bus) : base(project, name)
        {
            Bus = bus;
        }

        public string Bus { get; }
    }

    public class Bus : Entity, IBusEntity
    {
        internal Bus(Project project, string name) : base(project, name) { }
    }

    public class VpuPort : Entity, IVpuPortEntity
    {
        internal VpuPort(Project project, Vpu vpu, string name, string direction, uint size) : base(project, name)
        {
            Vpu = vpu;
            Direction = direction;
            for (uint index = 0; index < size; index++)
            {
                DataElements.Add(new VpuPortDataElement(project, this, index));
            }
        }

        internal Vpu Vpu { get; }

        public string Direction { get; }

        public uint PortArraySize { get { return (uint)DataElements.Count; } }

        public bool IsVectorPort { get { return DataElements.Count > 1; } }

        public bool IsScalarPort { get { return !IsVectorPort; } }

        public IList<IVpuPortDataElementEntity> DataElements { get; } = new List<IVpuPortDataElementEntity>();

        public void AddVpuPortConnection(IVpuPortDataElementEntity target)
        {
            AddVpuPortConnection(0, target);
        }

        public void AddVpuPortConnection(uint sourceIndex, IVpuPortDataElementEntity target)
        {
            VpuPortDataElement source = (VpuPortDataElement)DataElements[(int)sourceIndex];
            source.ConnectedTo.Add(target);
            ((VpuPortDataElement)target).ReceivedFrom = source;
            Project.MarkChanged(this, null);
        }

        /// <summary>
        /// Removes the connection from whichever element of this port feeds the target.
        /// </summary>
        public void RemoveVpuPortConnection(IVpuPortDataElementEntity target)
        {
            foreach (VpuPortDataElement source in DataElements)
            {
                source.ConnectedTo.Remove(target);
            }
            ((VpuPortDataElement)target).ReceivedFrom = null;
            Project.MarkChanged(this, null);
        }

        public void RemoveVpuPortConnection(IVpuPortDataElementEntity target, uint sourceIndex, uint targetIndex)
        {
            VpuPortDataElement targetElement = (VpuPortDataElement)target.HostVpuPort.DataElements[(int)targetIndex];
            ((VpuPortDataElement)DataElements[(int)sourceIndex]).ConnectedTo.Remove(targetElement);
            targetElement.ReceivedFrom = null;
            Project.MarkChanged(this, null);
        }
    }

    public class VpuPortDataElement : Entity, IVpuPortDataElementEntity
    {
        internal VpuPortDataElement(Project project, VpuPort port, uint index) : base(project, port.Name + "[" + index + "]")
        {
            Port = port;
            ElementIndex = index;
        }

        internal VpuPort Port { get; }

        public uint ElementIndex { get; }

        public string VpuPortName { get { return Port.Name; } }

        public string VpuName { get { return Port.Vpu.Name; } }

        [Browsable(false)]
        public IVpuPortEntity HostVpuPort { get { return Port; } }

        [Browsable(false)]
        public List<IVpuPortDataElementEntity> ConnectedTo { get; } = new List<IVpuPortDataElementEntity>();

        IList<IVpuPortDataElementEntity> IVpuPortDataElementEntity.ConnectedTo { get { return ConnectedTo; } }

        [Browsable(false)]
        public IVpuPortDataElementEntity ReceivedFrom { get; internal set; }
    }
}
