using System;
using System.Drawing;

namespace App.Trees
{
    /// <summary>
    /// The images and the click action of a tree node's button (its image, the image while the
    /// mouse is over it, and what a click does, handed the click's NodeButtonEventArgs); the
    /// instrument defaults lookup sets them under their hashed names.
    /// </summary>
    public class NodeImageSet
    {
        public Image Image { get; set; }

        public Image HoverImage { get; set; }

        public Action<object> Click { get; set; }

        /// <summary>The click action under the script lookup's name (= Click).</summary>
        public Action<object> ClickHandler
        {
            get { return Click; }
            set { Click = value; }
        }

        /// <summary>The image and the hover image under the names the info bar settings tree sets them by.</summary>
        public Image Normal
        {
            get { return Image; }
            set { Image = value; }
        }

        public Image Hover
        {
            get { return HoverImage; }
            set { HoverImage = value; }
        }

        public Image __n4387f171d0ef93f071ff12c6
        {
            get { return Image; }
            set { Image = value; }
        }

        public Image __n642e2bb33c7248e171c9877f
        {
            get { return HoverImage; }
            set { HoverImage = value; }
        }

        public Action<object> __n9c7f29816ed8c7568ad47761
        {
            get { return Click; }
            set { Click = value; }
        }
    }
}
