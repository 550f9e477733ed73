using System.Collections.Generic;

namespace Scalper2
{
    /// <summary>
    /// The ladder's state (its instrument and account amhn / amho, row height, rows, scroll queue and switches) under the
    /// names the scalper control and the renderers read and set it by.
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

        // The control's names: whether depth entries are copied before filtering (CopyLevel2Items), the queue of
        // scroll steps it plays one per frame (PriceQueue), the compressed spread (ShowOrders: the ladder panel pushes
        // its compress-spread button's state there) and the autocenter type.
        public bool CopyLevel2Items
        {
            get { return copyDepthEntries; }
            set { copyDepthEntries = value; }
        }

        public System.Collections.Concurrent.ConcurrentQueue<double> PriceQueue => scrollQueue;

        public bool ShowOrders
        {
            get { return collapseSpread; }
            set { collapseSpread = value; }
        }

        // Whether it centres itself on the price (the "Autocenter" setting): the control lets a mouse move over an active
        // ladder queue the next auto-centre steps.
        public bool IsActive
        {
            get { return autocenter; }
            set { autocenter = value; }
        }

        public Scalper.AutocenterType Autocenter
        {
            get { return autocenterType; }
            set { autocenterType = value; }
        }

        // The control applies one queued scroll step per frame as the new top price (CurrentPrice).
        public double CurrentPrice
        {
            get { return topPrice; }
            set { topPrice = value; }
        }

        // The control's screen rectangle (the control sets it on layout); a column resize clips the cursor to it.
        public System.Drawing.Rectangle BilletRectangle { get; set; }

        // The height the column header takes above the first row (the header font's height + 8), which the control sets
        // on every theme or settings change.
        public int TopOffset { get; set; }

        // The renderers walk the rows the ladder rebuilt (levels) and place row i at i * LevelHeight.
        public List<Level2Item> Levels
        {
            get { return levels; }
        }

        // The control reads the autoscroll mode as ScrollState (it queues auto-centre steps or scrolls a row per tick).
        public AutoScrollMode ScrollState
        {
            get { return autoScrollMode; }
            set { autoScrollMode = value; }
        }
    }
}
