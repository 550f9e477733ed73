using System.Drawing;

namespace App.Trees
{
    /// <summary>The buttons a tree shows on a node while the mouse is over them (BoundsActionButtons: where they are).</summary>
    public class NodeActionButtons
    {
        public Rectangle BoundsActionButtons;

        public bool Visible { get; private set; }

        public void ShowButtons()
        {
            Visible = true;
        }

        public void HideButtons()
        {
            Visible = false;
        }
    }
}
