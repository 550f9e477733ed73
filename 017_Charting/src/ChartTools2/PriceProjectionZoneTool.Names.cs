using System.Drawing;

namespace ChartTools2
{
    public partial class PriceProjectionZoneTool
    {
        /// <summary>
        /// The colour of the zone (the drawing toolbar's fill colour item edits it under this name;
        /// the zone is the one drawing that item always shows).
        /// </summary>
        public Color StopZoneColor
        {
            get => FillColor;
            set => FillColor = value;
        }
    }
}
