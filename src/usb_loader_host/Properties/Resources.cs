using System.Drawing;

namespace UpgradeFirmware.Properties
{
    /// <summary>
    /// The form's images, embedded beside this file.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The form's background; sydazo6_.png is a blank placeholder for the missing art.
        /// </summary>
        internal static Bitmap sydazo6_
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("UpgradeFirmware.Properties.sydazo6_.png"));
            }
        }
    }
}
