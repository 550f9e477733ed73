using System.ComponentModel;
using System.Drawing;
using System.Resources;

namespace App.MutualClosing
{
    public partial class LoginScreen
    {
        /// <summary>
        /// A design-time image of the login screen from its form resources; the resources of the form are not in this
        /// build (no .resx came with it), so a missing one gives a blank placeholder. The screen puts its theme's logo in
        /// place when the theme is applied.
        /// </summary>
        private static Image LoadDesignerImage(ComponentResourceManager resources, string name)
        {
            try
            {
                Image image = resources.GetObject(name) as Image;
                if (image != null)
                {
                    return image;
                }
            }
            catch (MissingManifestResourceException)
            {
            }
            return new Bitmap(1, 1);
        }
    }
}
