// Stand-in for the product's message types: the raw message the player's messages derive from,
// and the enums that describe how a message is shown and answered.
using System.Collections.Generic;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.VeosTypes
{
    public interface IOffSimRawMessage
    {
        torneTec.Veos.Common.Libraries.WcfTypes.Severity Severity { get; }
        string ModuleName { get; }
        int MainModuleNumber { get; }
        int SubModuleNumber { get; }
        int MessageCode { get; }
        torneTec.Veos.Common.Libraries.WcfTypes.DialogFormat DialogFormat { get; }
        IList<string> Parameters { get; }
    }

    public enum OffSimMessageType { Info, Warning, Error }

    public enum DialogResultCode { OK, Yes, No, Cancel }

    public enum SimulatorState { Unloaded, Stopped, Running, Standby }
}

namespace torneTec.Veos.Common.Libraries.WcfTypes
{
    public enum Severity { Info, Warning, Error }

    /// <summary>
    /// Log: no dialog; OK; YesNoCancel; SaveNoUndoCancel: Save (answered as Yes), No, Cancel.
    /// </summary>
    public enum DialogFormat { Log, OK, YesNoCancel, SaveNoUndoCancel }

    public class OffSimRawMessage : IOffSimRawMessage
    {
        public OffSimRawMessage(Severity severity)
        {
            Severity = severity;
        }

        public Severity Severity { get; }
        public string ModuleName { get; set; }
        public int MainModuleNumber { get; set; }
        public int SubModuleNumber { get; set; }
        public int MessageCode { get; set; }
        public DialogFormat DialogFormat { get; set; }
        public IList<string> Parameters { get; } = new List<string>();

        public void AddParameter(string text)
        {
            Parameters.Add(text);
        }

        /// <summary>
        /// The link info made by the panel's EncodeParameterLinkInfo is shown after the text.
        /// </summary>
        public void AddParameter(string text, string linkInfo)
        {
            Parameters.Add(text + " " + linkInfo);
        }
    }
}

namespace torneTec.Veos.Common.Libraries.VeosObjectModel
{
    public enum VpuPortDirection { In, Out, OutIn }
}
