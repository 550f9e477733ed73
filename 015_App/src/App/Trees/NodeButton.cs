using System;
using System.Drawing;

namespace App.Trees
{
    /// <summary>
    /// A small button drawn at the right of a tree node (the tree sets its Bounds as it lays the node out and raises
    /// Click when it is pressed).
    /// </summary>
    public class NodeButton
    {
        /// <summary>Where the tree drew the button last.</summary>
        public Rectangle Bounds;

        public NodeButton(Image image)
        {
            Image = image;
        }

        public Image Image { get; set; }

        /// <summary>Drawn instead of Image while the mouse is over the button (none: Image).</summary>
        public Image HoverImage { get; set; }

        /// <summary>The mouse is over the button.</summary>
        public bool IsHovered { get; set; }

        public void ResetHover()
        {
            IsHovered = false;
        }

        /// <summary>Drawn hovered (the pointer is over it).</summary>
        public void SetHoverState()
        {
            IsHovered = true;
        }

        /// <summary>Drawn normal (the pointer is not over it).</summary>
        public void SetNormalState()
        {
            IsHovered = false;
        }

        public event EventHandler<NodeButtonEventArgs> Click;

        public void Draw(Graphics gr)
        {
            Image image = IsHovered && HoverImage != null ? HoverImage : Image;
            if (image != null && Bounds != Rectangle.Empty)
            {
                gr.DrawImage(image, Bounds);
            }
        }

        public void PerformClick(NodeButtonEventArgs args)
        {
            Click?.Invoke(this, args);
        }
    }
}
