using System.Collections.Generic;
using System.Windows.Forms;

namespace Forms2
{
    /// <summary>
    /// The scrolling area the settings form builds its editors in (PropertiesForm.BuildPropertyControls):
    /// the program's scrollable panel (AdvancedControls.AdvancedScrollablePanel).
    /// </summary>
    public class ScrollablePanel : AdvancedControls.AdvancedScrollablePanel
    {
        /// <summary>Scrolls the content back to its top (a new category is shown from its first row).</summary>
        public void ScrollToTop()
        {
            Panel content = ContentPanel;
            if (content == null)
            {
                return;
            }
            content.AutoScrollPosition = new System.Drawing.Point(System.Math.Abs(content.AutoScrollPosition.X), 0);
            UpdateScrollBars();
        }

        /// <summary>The rows of the area: the controls it holds, in their order (labels and editors alike).</summary>
        public List<Control> GetRows()
        {
            List<Control> rows = new List<Control>();
            foreach (Control control in ContentControls)
            {
                rows.Add(control);
            }
            return rows;
        }
    }
}
