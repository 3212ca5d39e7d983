using System.Globalization;
using System.Resources;

namespace GalleVan.Altus.ConsoleA30FL.Properties
{
    /// <summary>
    /// The plug-in's string table (Properties\Resources.resx), in the shape of a strongly typed
    /// resource class. Talrelor.ACQUITY.Resources reads its entries by key.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("GalleVan.Altus.ConsoleA30FL.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Null looks entries up in the current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }
    }
}
