/*
 * Gives static access to named bitmaps in an embedded resource set. Each property reads its image
 * by name through one ResourceManager, which is created on first use and then reused.
 */
using System.Drawing;
using System.Resources;

namespace SelveVik.Net2.Properties
{
    /// <summary>
    /// The images of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The base name must match the embedded resources' name, or GetObject throws
                // MissingManifestResourceException.
                if (resourceManager == null)
                    resourceManager = new ResourceManager("SelveVik.Net2.Properties.Resources", typeof(Resources).Assembly);
                return resourceManager;
            }
        }

        /// <summary>
        /// For an unknown name GetObject returns null, and the cast then gives null instead of
        /// throwing.
        /// </summary>
        internal static Bitmap Blue_Arrow_Down_16_n_p_old { get { return (Bitmap)ResourceManager.GetObject("Blue_Arrow_Down_16_n_p_old"); } }
        internal static Bitmap Copy_16_n_p { get { return (Bitmap)ResourceManager.GetObject("Copy_16_n_p"); } }
        internal static Bitmap Database_Record_16_n_p { get { return (Bitmap)ResourceManager.GetObject("Database_Record_16_n_p"); } }
        internal static Bitmap Filter_16_n_p_yellow { get { return (Bitmap)ResourceManager.GetObject("Filter_16_n_p_yellow"); } }
        internal static Bitmap Insert_Table_16_n_p { get { return (Bitmap)ResourceManager.GetObject("Insert_Table_16_n_p"); } }
        internal static Bitmap Search_16_n_p { get { return (Bitmap)ResourceManager.GetObject("Search_16_n_p"); } }
        internal static Bitmap Selection_16_n_p { get { return (Bitmap)ResourceManager.GetObject("Selection_16_n_p"); } }
    }
}
