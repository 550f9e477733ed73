/*
 * Holds the state of an item shown as an image with text: selection, separate normal and hover
 * images and texts, and theme name and folder settings with a flag for custom images. It
 * implements Drawing.IThemeResources and only stores values, with no logic of its own.
 */
using System.Windows.Media;


namespace AdvancedControls

{
    public class ImageTextItem : Drawing.IThemeResources

    {

        private bool isSelected;

        public bool IsSelected

        {

            get { return this.isSelected; }

            set { this.isSelected = value; }

        }

        private System.Drawing.Image normalImage;

        public System.Drawing.Image NormalImage

        {

            get { return this.normalImage; }

            set { this.normalImage = value; }

        }

        private string normalText;

        public string NormalText

        {

            get { return this.normalText; }

            set { this.normalText = value; }

        }

        private System.Drawing.Image hoverImage;

        public System.Drawing.Image HoverImage

        {

            get { return this.hoverImage; }

            set { this.hoverImage = value; }

        }

        public bool UseCustomImages { get; set; }

        public string ThemeName { get; set; }

        public string ThemeFolder { get; set; }

        private string hoverText;

        public string HoverText

        {

            get { return this.hoverText; }

            set { this.hoverText = value; }

        }

    }

}
