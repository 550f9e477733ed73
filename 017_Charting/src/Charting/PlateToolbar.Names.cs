using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The plates panel under the add-alert button's names for it (the chart's indicator panel):
    /// the panel holds its plates itself (container), shows them while it has any, and is drawn
    /// in its bounds.
    /// </summary>
    public partial class PlateToolbar
    {
        public PlateToolbar container => this;
        public bool indicator_collection_vis => !IsEmpty;
    }
}
