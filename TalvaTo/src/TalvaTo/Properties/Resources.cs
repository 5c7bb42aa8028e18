/*
 * Exposes the images embedded as TalvaTo.Properties.Resources as Bitmap properties, each read by
 * name through one resource manager made on first use.
 */
namespace TalvaTo.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images of Resources.resx, read through one resource manager.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Built lazily on first access from this class's assembly; the base name must
                // match the embedded resource name.
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("TalvaTo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Each access calls GetObject anew and casts the result to Bitmap; a name that is not
        /// found gives null.
        /// </summary>
        internal static Bitmap appbar_arrow_up => (Bitmap)ResourceManager.GetObject("appbar_arrow_up");
        internal static Bitmap appbar_arrow_left => (Bitmap)ResourceManager.GetObject("appbar_arrow_left");
        internal static Bitmap appbar_calendar_year => (Bitmap)ResourceManager.GetObject("appbar_calendar_year");
        internal static Bitmap appbar_information_circle => (Bitmap)ResourceManager.GetObject("appbar_information_circle");
        internal static Bitmap appbar_book_perspective_help => (Bitmap)ResourceManager.GetObject("appbar_book_perspective_help");
        internal static Bitmap StatusAnnotations_Help_and_inconclusive_16xLG => (Bitmap)ResourceManager.GetObject("StatusAnnotations_Help_and_inconclusive_16xLG");
    }
}
