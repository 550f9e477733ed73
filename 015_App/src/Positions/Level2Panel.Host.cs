namespace Positions
{
        /// <summary>
        /// The panel that hosts the depth table, as its top strip asks for it (whether that host offers the
        /// mouse-trading button): the market depth panel the table belongs to.
        /// </summary>
        public partial class Level2Panel
        {
            public MarketDepthPanel MainChartPanel
            {
                get { return parentPanel; }
            }
        }
}
