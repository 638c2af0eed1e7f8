// Stand-in for the automation facade: the registration port the player consumes and a component
// providing it. The player calls none of its members.
using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;

namespace torneTec.Veos.Components.AutomationFacade
{
    public interface IAutomationRegistrationUtility
    {
    }

    [MultiPortProvider(typeof(IAutomationRegistrationUtility))]
    public class AutomationFacadeComponent : ComponentBase
    {
        protected internal override void CreateParts()
        {
            CreateIncludedComponentPart<AutomationRegistrationUtility>();
        }

        private class AutomationRegistrationUtility : IAutomationRegistrationUtility
        {
        }
    }
}
