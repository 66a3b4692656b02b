using System.Globalization;
using System.Resources;

namespace DraroLio.Properties
{
    /// <summary>
    /// The control's embedded resources (Properties/Resources.resx), looked up by name.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("DraroLio.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }
    }
}
