using System.Reflection;
using System.Resources;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// The plug-in's texts: its own string table, and the ICS enumeration texts of this
    /// instrument, which come from the console.
    /// </summary>
    public static class Resources
    {
        private static ResourceManager resourceManager = null;

        /// <summary>
        /// Reads the string table from the given assembly from now on.
        /// </summary>
        public static void Initialize(Assembly assembly)
        {
            resourceManager = new ResourceManager("GalleVan.Altus.ConsoleA30FL.Properties.Resources", assembly);
        }

        /// <summary>
        /// The text of the key in the current UI culture; a missing key gives the key itself.
        /// </summary>
        public static string GetString(string key)
        {
            ResourceManager manager = resourceManager ?? GalleVan.Altus.ConsoleA30FL.Properties.Resources.ResourceManager;
            string text = manager.GetString(key, GalleVan.Altus.ConsoleA30FL.Properties.Resources.Culture);
            return text ?? key;
        }

        public static string GetICSEnumeration(string type, string name)
        {
            return AcquityResources.GetICSEnumeration(Identity.Info().FilenameRoot, type, name);
        }
    }
}
