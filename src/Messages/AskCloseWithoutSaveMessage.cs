/*
 * Defines the fixed set of messages the player raises, each as a small subclass of
 * OffSimRawMessage that its constructor fills in completely. Every constructor passes a severity
 * to the base, then sets the module name from the Resources class, the same main and sub module
 * numbers, its own message code and a dialog format. Some also attach caller-supplied strings as
 * parameters. The classes have no behaviour of their own, so creating one only builds the data for
 * whatever code receives it.
 */
using System;
using torneTec.Veos.Common.Libraries.WcfTypes;
using torneTec.Veos.Common.Libraries.VeosTypes;
using torneTec.Veos.Components.VeosPlayer.Properties;

namespace torneTec.Veos.Components.VeosPlayer.Messages
{
    class AskCloseWithoutSaveMessage : OffSimRawMessage
    {
        /// <summary>
        /// The flag picks the button set: true gives YesNoCancel, false gives SaveNoUndoCancel. The
        /// severity is Warning in both cases.
        /// </summary>
        public AskCloseWithoutSaveMessage(bool YesNoOnly)
            : base(Severity.Warning)
        { 
            // The module name is read from the Resources class each time a message is constructed,
            // so every message in this file carries the same name.
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            // Each class here uses a different message code while sharing module 99 and sub module
            // 1, so the code is the only field that tells these messages apart.
            this.MessageCode = 1000;
            if (YesNoOnly)
                this.DialogFormat = DialogFormat.YesNoCancel;
            else
                this.DialogFormat = DialogFormat.SaveNoUndoCancel;
        }
    }

    class ErrorSimulationStartMessage : OffSimRawMessage
    {
        /// <summary>
        /// Takes no arguments and adds no parameters, so every instance is identical. The same
        /// holds for ErrorSimulationDownloadMessage and ByeMessage.
        /// </summary>
        public ErrorSimulationStartMessage()
            : base(Severity.Error)
        { 
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1002;
            this.DialogFormat = DialogFormat.OK;
        }
    }

    class ErrorSimulationDownloadMessage : OffSimRawMessage
    {
        public ErrorSimulationDownloadMessage()
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1003;
            this.DialogFormat = DialogFormat.OK;
        }
    }

    class StopTimeNotValidMessage : OffSimRawMessage
    {
        /// <summary>
        /// This class and the validation messages after it, through TimerOffsetNotValidMessage, use
        /// DialogFormat.Log instead of a button set, unlike the OK-style error messages above.
        /// </summary>
        public StopTimeNotValidMessage()
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1012;
            this.DialogFormat = DialogFormat.Log;
        }
    }

    class SingleStepTimeNotValidMessage : OffSimRawMessage
    {
        public SingleStepTimeNotValidMessage()
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1013;
            this.DialogFormat = DialogFormat.Log;
        }
    }

    class BreakTimeNotValidMessage : OffSimRawMessage
    {
        public BreakTimeNotValidMessage()
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1014;
            this.DialogFormat = DialogFormat.Log;
        }
    }
    class RealTimeAccFactNotValidMessage : OffSimRawMessage
    {
        public RealTimeAccFactNotValidMessage()
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1015;
            this.DialogFormat = DialogFormat.Log;
        }
    }
    class ComPortIdNotValidMessage : OffSimRawMessage
    {
        public ComPortIdNotValidMessage()
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1016;
            this.DialogFormat = DialogFormat.Log;
        }
    }

    class TimerDriftNotValidMessage : OffSimRawMessage
    {
        public TimerDriftNotValidMessage()
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1017;
            this.DialogFormat = DialogFormat.Log;
        }
    }

    class TimerOffsetNotValidMessage : OffSimRawMessage
    {
        /// <summary>
        /// Apart from the close prompt, this is the only message here with Warning severity. It
        /// still uses Log format like the time checks before it.
        /// </summary>
        public TimerOffsetNotValidMessage()
            : base(Severity.Warning)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1018;
            this.DialogFormat = DialogFormat.Log; 
        }
    }

    class FirstLaunchMessage : OffSimRawMessage
    {
        /// <summary>
        /// An Info message with YesNoCancel buttons. appInfo is added before destinationDir, so the
        /// parameters are stored in that order.
        /// </summary>
        public FirstLaunchMessage(String appInfo, String destinationDir)
            : base(Severity.Info)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1008;
            this.DialogFormat = DialogFormat.YesNoCancel;
            AddParameter(appInfo);
            AddParameter(destinationDir);
        }
    }

    class CopyDemoFilesMessage : OffSimRawMessage
    {
        /// <summary>
        /// Uses the same severity and button set as FirstLaunchMessage but carries only the
        /// destination directory.
        /// </summary>
        public CopyDemoFilesMessage(String destinationDir)
            : base(Severity.Info)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1011;
            this.DialogFormat = DialogFormat.YesNoCancel;
            AddParameter(destinationDir);
        }
    }

    class FileOpenFailedMessage : OffSimRawMessage
    {
        public FileOpenFailedMessage(String filename, String linkInfo)
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1004;
            this.DialogFormat = DialogFormat.OK;
            // Passes both strings in a single AddParameter call rather than two separate calls.
            // FilesCopied and FileCoppyError do the same with their link argument.
            AddParameter(filename, linkInfo);
        }
    }

    /// <summary>
    /// Declared public, unlike most message classes here, which default to internal. FileCoppyError
    /// and ImportVpuError are public as well.
    /// </summary>
    public class FilesCopied : OffSimRawMessage
    {
        public FilesCopied(String filename, String linkinfo)
            : base(Severity.Info)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1009;
            this.DialogFormat = DialogFormat.OK;
            AddParameter(filename, linkinfo);
        }
    }

    class LaunchMessage : OffSimRawMessage
    {
        /// <summary>
        /// Adds the name and then the version as two separate parameters, in that order.
        /// </summary>
        public LaunchMessage(String applicationName, String applicationVersion)
            : base(Severity.Info)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1005;
            this.DialogFormat = DialogFormat.OK;
            AddParameter(applicationName);
            AddParameter(applicationVersion);
        }
    }
    class ByeMessage : OffSimRawMessage
    {
        public ByeMessage()
            : base(Severity.Info)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1006;
            this.DialogFormat = DialogFormat.OK;
        }
    }

    public class FileCoppyError : OffSimRawMessage
    {
        public FileCoppyError(String copyErrorMessage, String linkInfo)
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1010;
            this.DialogFormat = DialogFormat.OK;
            AddParameter(copyErrorMessage, linkInfo);
        }
    }

    public class ImportVpuError : OffSimRawMessage
    {
        /// <summary>
        /// Takes only the error text as a single parameter, with no link argument, unlike
        /// FileCoppyError.
        /// </summary>
        public ImportVpuError(String importErrorMessage)
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1019;
            this.DialogFormat = DialogFormat.OK;
            AddParameter(importErrorMessage);
        }
    }
        
    class ThreadInvocationErrorMessage : OffSimRawMessage
    {
        /// <summary>
        /// Takes the exception as a string, so callers must convert the exception to text before
        /// constructing it. The string is handed straight to AddParameter.
        /// </summary>
        public ThreadInvocationErrorMessage(string exception)
            : base(Severity.Error)
        {
            this.ModuleName = Resources.ApplicationReadableName;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1;
            this.MessageCode = 1007;
            this.DialogFormat = DialogFormat.OK;
            AddParameter(exception);
        }
    }
}
