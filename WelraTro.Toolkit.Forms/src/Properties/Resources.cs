// Resource accessor for the images of this assembly (Properties/Resources.resx).
using System.Drawing;
using System.Resources;

namespace WelraTro.Toolkit.Forms.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded resources of Properties/Resources.resx in this
        /// assembly.
        /// </summary>
        private static readonly ResourceManager s_resourceManager = new ResourceManager("WelraTro.Toolkit.Forms.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap copy
        {
            // The image is looked up on every access, and the cast throws if the entry is not a
            // Bitmap.
            get { return (Bitmap)s_resourceManager.GetObject("copy"); }
        }
    }
}
