/*
 * Hosts the player as a component. The attributes declare the ports it consumes and the
 * IOffSimApplication port it provides. ConnectRequiredInternal fetches the consumed services from
 * the default container into static properties, and CreateParts registers an empty part for the
 * provided port. Because the properties are static, all code in the assembly shares one set of
 * references.
 */
using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;
using torneTec.Veos.Components.AutomationFacade;
using torneTec.Veos.Components.SimulationControl;
using torneTec.Veos.Common.Components.MessageBrowserPanel;
using System.Threading;
using System.Globalization;
namespace torneTec.Veos.Components.VeosPlayer
{
    [MultiPortConsumer(typeof(ISimulationControl))]
    [MultiPortProvider(typeof(IOffSimApplication))]
    [MultiPortConsumer(typeof(IAutomationRegistrationUtility))]
    [MultiPortConsumer(typeof(IMessageBrowserPanel))]
    internal class OffSimApplicationComponent : ComponentBase
    {
        internal static IAutomationRegistrationUtility AutomationRegistrationUtility
        {
            get;
            private set;
        }

        internal static IMessageBrowserPanel MessageBrowserPanel
        {
            get;
            private set;
        }

        internal static ISimulationControl SimulationControl
        {
            get;
            private set;
        }

        public OffSimApplicationComponent()
        {
            // Sets the culture only for the thread that constructs the component, so number and
            // date formatting on that thread follows en-US. For example, 1.5 formats with a dot
            // whatever the user's locale is. Other threads keep their own culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        protected override void ConnectRequiredInternal()
        {
            // Until this method runs, all three static properties hold their default of null, so
            // any code that reads them earlier gets null.
            AutomationRegistrationUtility = ComponentContainer.Default.GetProvidedComponentPart<IAutomationRegistrationUtility>(false);
            MessageBrowserPanel = ComponentContainer.Default.GetProvidedComponentPart<IMessageBrowserPanel>(false);
            SimulationControl = ComponentContainer.Default.GetProvidedComponentPart<ISimulationControl>(false);
        }

        protected override void CreateParts()
        {
            this.CreateIncludedComponentPart<OffSimApplicationComponentPart>();
        }

        /// <summary>
        /// Calls <see cref="ComponentBase.ShutDownRequest"/> 
        /// to finally return to the main process of the application.
        /// </summary>
        public bool ShutDown()
        {
            return base.ShutDownRequest();
        }

        protected override bool ShutDownRequestImpl()
        {           
            return base.ShutDownRequestImpl();
        }

        /// <summary>
        /// This class has no members, which compiles only while IOffSimApplication declares nothing
        /// that must be implemented.
        /// </summary>
        private class OffSimApplicationComponentPart : IOffSimApplication
        {            
        }
    }
}
