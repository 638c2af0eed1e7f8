/*
 * Formats version text for the current product from the environment manager: the effective
 * installed version, its maintenance version and the application version string.
 */
using System;
using torneTec.Veos.Libraries.EnvironmentManager;

namespace torneTec.Veos.Components.VeosPlayer.Utilities
{
    internal static class OffSimHelper
    {
        /// <summary>
        /// Appends nonzero patch and hotfix levels to the product version's text. With patch 2 and
        /// hotfix 1, V becomes "V Patch 2, Hotfix 1 installed", and hotfix 1 alone gives "V Hotfix
        /// 1 installed". When both levels are zero, the plain version is returned.
        /// </summary>
        internal static string VersionLabel()
        {
            IProductVersion version = GetCurrentProductInstallationVersion();
            uint patchLevel = version.PatchLevel;
            uint hotfixLevel = version.HotfixLevel;

            bool isPatch = patchLevel != 0;
            bool isHotfix = hotfixLevel != 0;

            string label = GetCurrentProductVersion().ToString();
            if(isPatch)
            {
                label = string.Format("{0} Patch {1}", label, patchLevel);
            }
            if(isHotfix)
            {
                label = isPatch ? string.Format("{0}, Hotfix {1}", label, hotfixLevel) : string.Format("{0} Hotfix {1}", label, hotfixLevel);
            }
            if(isPatch || isHotfix)
            {
                label = string.Format("{0} installed", label);
            }

            return label;
        }
        internal static string ApplicationVersion()
        {
            return EnvironmentManager.Instance.ApplicationInformation.ApplicationVersionAsString;
        }
        internal static string ApplicationMaintenanceVersion()
        {
            return GetCurrentProductInstallationVersion().GetApplicationMaintenanceVersion();
        }

        private static IProductVersion GetCurrentProductInstallationVersion()
        {
            return EnvironmentManager.Instance.InstallationContext.CurrentProduct.EffectiveProductVersion;
        }
        private static Version GetCurrentProductVersion()
        {
            return GetCurrentProductInstallationVersion().ToVersion();
        }
    }
}
