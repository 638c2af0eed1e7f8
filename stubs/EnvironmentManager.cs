// Stand-in for the product's environment manager: the program's folder, its help folder and the
// versions, all taken from the running program itself.
using System;
using System.Reflection;

namespace torneTec.Veos.Libraries.EnvironmentManager
{
    public interface IProductVersion
    {
        uint PatchLevel { get; }
        uint HotfixLevel { get; }
        Version ToVersion();
        string GetApplicationMaintenanceVersion();
    }

    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        public ApplicationEnvironment ApplicationEnvironment { get; } = new ApplicationEnvironment();

        public ApplicationInformation ApplicationInformation { get; } = new ApplicationInformation();

        public InstallationContext InstallationContext { get; } = new InstallationContext();

        /// <summary>
        /// The version of the program that runs (major.minor, then the patch and hotfix levels).
        /// </summary>
        internal static Version ProgramVersion
        {
            get { return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version; }
        }
    }

    public class ApplicationEnvironment
    {
        public string ApplicationRootDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The Help\Online folder under the program's folder, its parts joined with backslashes.
        /// </summary>
        public string GetHelpFilePath()
        {
            return ApplicationRootDirectory + "Help\\Online";
        }
    }

    public class ApplicationInformation
    {
        public string ApplicationVersionAsString
        {
            get { return EnvironmentManager.ProgramVersion.ToString(2); }
        }
    }

    public class InstallationContext
    {
        public Product CurrentProduct { get; } = new Product();
    }

    public class Product
    {
        public IProductVersion EffectiveProductVersion { get; } = new ProductVersion();
    }

    internal class ProductVersion : IProductVersion
    {
        public uint PatchLevel
        {
            get { return (uint)Math.Max(0, EnvironmentManager.ProgramVersion.Build); }
        }

        public uint HotfixLevel
        {
            get { return (uint)Math.Max(0, EnvironmentManager.ProgramVersion.Revision); }
        }

        public Version ToVersion()
        {
            return new Version(EnvironmentManager.ProgramVersion.ToString(2));
        }

        public string GetApplicationMaintenanceVersion()
        {
            return EnvironmentManager.ProgramVersion.ToString();
        }
    }
}
