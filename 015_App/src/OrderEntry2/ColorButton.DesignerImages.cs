using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace OrderEntry2
{
    public partial class ColorButton
    {
        /// <summary>
        /// The designer's images of the button (its "no colour" picture) from its form resources; the resources of the
        /// form are not in this build (no .resx came with it), so a missing stream gives one blank placeholder image, as
        /// the list's first image is read.
        /// </summary>
        private static void LoadDesignerImages(ImageList list, ComponentResourceManager resources, string name)
        {
            ImageListStreamer stream = null;
            try
            {
                stream = resources.GetObject(name) as ImageListStreamer;
            }
            catch (MissingManifestResourceException)
            {
            }
            if (stream != null)
            {
                list.ImageStream = stream;
            }
            else
            {
                list.Images.Add(new Bitmap(16, 16));
            }
        }
    }
}
