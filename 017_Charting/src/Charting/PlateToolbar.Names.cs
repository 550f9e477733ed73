using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The plates panel under the add-alert button's names for it (the chart's indicator panel):
    /// the panel shows its plates while it has any, and is drawn
    /// in its bounds.
    /// </summary>
    public partial class PlateToolbar
    {
        public bool indicator_collection_vis => !IsEmpty;
    }
}
