/*
 * Declares ILayoutItem, with a readable and writable WinForms docking style, Size and Rectangle.
 */
using System.Drawing;
using System.Windows.Forms;

    namespace Charting
    {
        public interface ILayoutItem
        {
            DockStyle Docking { get; set; }

            Size Size { get; set; }

            Rectangle Rectangle { get; set; }
        }
    }
