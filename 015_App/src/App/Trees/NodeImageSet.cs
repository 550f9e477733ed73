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
    }
}
