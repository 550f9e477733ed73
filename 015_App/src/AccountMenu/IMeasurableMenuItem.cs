using System.Drawing;

namespace AccountMenu
{
    /// <summary>
    /// A menu item that paints itself: its hover background and its content (the account text with its
    /// account-type badge), each into the graphics of the menu being drawn.
    /// </summary>
    interface IMeasurableMenuItem
    {
        void DrawBackground(Graphics gr);

        void DrawText(Graphics gr);
    }
}
