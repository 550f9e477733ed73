using System.Collections.Generic;

namespace Scalper2
{
    /// <summary>
    /// The ladder's instrument and account (amhn, amho) and its row height under the names the scalper control and
    /// the renderers read and set them by.
    /// </summary>
    internal partial class ScalperLadder
    {
        public Trading.Orders.IInstrument Instrument
        {
            get { return amhn; }
            set { amhn = value; }
        }

        public com.TalnoNor.Trading.cache.Account Account
        {
            get { return amho; }
            set { amho = value; }
        }

        public int RowHeight
        {
            get { return rowHeight; }
        }

        // The control's screen rectangle (the control sets it on layout); a column resize clips the cursor to it.
        public System.Drawing.Rectangle BilletRectangle { get; set; }

        // The renderers walk the rows the ladder rebuilt (levels) and place row i at i * LevelHeight.
        public List<Level2Item> Levels
        {
            get { return levels; }
        }

        public int LevelHeight
        {
            get { return rowHeight; }
        }

        // The mouse-trading renderer sets and reads the autoscroll mode as autoscrollMode.
        internal AutoScrollMode autoscrollMode
        {
            get { return autoScrollMode; }
            set { autoScrollMode = value; }
        }
    }
}
