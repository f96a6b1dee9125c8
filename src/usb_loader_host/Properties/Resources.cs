using System.Drawing;

namespace UpgradeFirmware.Properties
{
    /// <summary>
    /// The form's images, embedded beside this file.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The form's background; background.png is a blank placeholder for the missing art.
        /// </summary>
        internal static Bitmap background
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("UpgradeFirmware.Properties.background.png"));
            }
        }
    }
}
