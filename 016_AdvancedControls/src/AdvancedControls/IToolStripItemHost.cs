/*
 * Contract for an object that surfaces as a ToolStripItem, with settable text and group index and
 * separate normal and hover images.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AdvancedControls
{
    public interface IToolStripItemHost
    {
        string ToolStripItemText { get; set; }

        int ToolStripItemGroupIndex { get; set; }

        void SetToolStripItemImages( Image normalStateImage, Image hoverStateImage );

        ToolStripItem GetToolstripItem();
    }
}
