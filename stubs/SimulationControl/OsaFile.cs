// Stand-in for the simulation control's project files: .osa files in a plain XML format of the
// stand-in's own, and the variable description file written beside a saved project.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using torneTec.Veos.Components.SimulationControl.Entities;

namespace torneTec.Veos.Components.SimulationControl
{
    /// <summary>
    /// &lt;Osa Name&gt; holds &lt;Configuration&gt;, &lt;Vpu&gt; (with &lt;Port&gt; and
    /// &lt;BusController&gt;), &lt;Bus&gt; and &lt;Connection&gt; elements.
    /// </summary>
    internal static class OsaFile
    {
        internal static Project Read(string file)
        {
            XElement root = XDocument.Load(file).Root;
            Project project = new Project((string)root.Attribute("Name")) { SystemFile = file };
            XElement configuration = root.Element("Configuration");
            project.Configuration.StopTime = (double)configuration.Attribute("StopTime");
            project.Configuration.SingleStepTime = (double)configuration.Attribute("SingleStepTime");
            project.Configuration.BreakTime = (double)configuration.Attribute("BreakTime");
            project.Configuration.RealTimeAccFact = (double)configuration.Attribute("RealTimeAccFact");
            foreach (XElement vpu in root.Elements("Vpu"))
            {
                project.Vpus.Add(ReadVpu(vpu, project));
            }
            foreach (XElement bus in root.Elements("Bus"))
            {
                project.Buses.Add(new Bus(project, (string)bus.Attribute("Name")));
            }
            foreach (XElement connection in root.Elements("Connection"))
            {
                Element(project, connection, "Source").ConnectedTo.Add(Element(project, connection, "Target"));
            }
            project.InitVpuConnections();
            project.IsDirty = false;
            return project;
        }

        internal static void Write(Project project, string file)
        {
            new XElement("Osa", new XAttribute("Name", project.Name),
                new XElement("Configuration",
                    new XAttribute("StopTime", project.Configuration.StopTime),
                    new XAttribute("SingleStepTime", project.Configuration.SingleStepTime),
                    new XAttribute("BreakTime", project.Configuration.BreakTime),
                    new XAttribute("RealTimeAccFact", project.Configuration.RealTimeAccFact)),
                project.Vpus.Select(vpu => WriteVpu((Vpu)vpu)),
                project.Buses.Select(bus => new XElement("Bus", new XAttribute("Name", bus.Name))),
                project.Elements.SelectMany(source => source.ConnectedTo.Select(target => new XElement("Connection",
                    new XAttribute("SourceVpu", source.VpuName), new XAttribute("SourcePort", source.VpuPortName), new XAttribute("SourceIndex", source.ElementIndex),
                    new XAttribute("TargetVpu", target.VpuName), new XAttribute("TargetPort", target.VpuPortName), new XAttribute("TargetIndex", target.ElementIndex)))))
                .Save(file);
        }

        /// <summary>
        /// A line a port element: unit, port, index and direction.
        /// </summary>
        internal static void WriteVariableDescription(Project project, string file)
        {
            File.WriteAllLines(Path.ChangeExtension(file, ".vdf"), project.Elements.Select(element =>
                string.Join("\t", element.VpuName, element.VpuPortName, element.ElementIndex, element.HostVpuPort.Direction)));
        }

        internal static Vpu ReadVpu(XElement element, Project project)
        {
            Vpu vpu = new Vpu(project, (string)element.Attribute("Name"))
            {
                Id = (int)element.Attribute("Id"),
                VpuKind = (string)element.Attribute("Kind")
            };
            vpu.ComPortId = (uint)element.Attribute("ComPortId");
            vpu.TimerDrift = (double)element.Attribute("TimerDrift");
            vpu.TimerOffset = (double)element.Attribute("TimerOffset");
            foreach (XElement port in element.Elements("Port"))
            {
                vpu.VpuPorts.Add(new VpuPort(project, vpu, (string)port.Attribute("Name"), (string)port.Attribute("Direction"), (uint)port.Attribute("Size")));
            }
            foreach (XElement controller in element.Elements("BusController"))
            {
                vpu.BusControllers.Add(new BusController(project, (string)controller.Attribute("Name"), (string)controller.Attribute("Bus")));
            }
            return vpu;
        }

        internal static XElement WriteVpu(Vpu vpu)
        {
            return new XElement("Vpu", new XAttribute("Name", vpu.Name), new XAttribute("Kind", vpu.VpuKind), new XAttribute("Id", vpu.Id),
                new XAttribute("ComPortId", vpu.ComPortId), new XAttribute("TimerDrift", vpu.TimerDrift), new XAttribute("TimerOffset", vpu.TimerOffset),
                vpu.VpuPorts.Select(port => new XElement("Port", new XAttribute("Name", port.Name), new XAttribute("Direction", port.Direction), new XAttribute("Size", port.PortArraySize))),
                vpu.BusControllers.Cast<BusController>().Select(controller => new XElement("BusController", new XAttribute("Name", controller.Name), new XAttribute("Bus", controller.Bus))));
        }

        private static VpuPortDataElement Element(Project project, XElement connection, string end)
        {
            return project.Elements.Single(element => element.VpuName == (string)connection.Attribute(end + "Vpu")
                && element.VpuPortName == (string)connection.Attribute(end + "Port")
                && element.ElementIndex == (uint)connection.Attribute(end + "Index"));
        }
    }
}
