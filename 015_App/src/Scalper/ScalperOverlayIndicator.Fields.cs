using System;
using System.Collections.Generic;
using System.Drawing;

namespace Scalper
{
    /// <summary>
    /// The state of the overlay indicator (names as its pieces call them): its own price scale and the
    /// price it is anchored at, the instrument and the price source it draws, the line of traded prices
    /// with its limits, the last bid/ask and aggressor side, the centres still to step through, the look
    /// of the line and of the change label, and the redraw handlers.
    /// </summary>
    public partial class ScalperOverlayIndicator
    {
        private PriceLadder.PriceLevelCalculator scale;
        private double anchorPrice;
        private Trading.Orders.IInstrument instrument;
        // The account whose view of the instrument's day the line takes its last price from (null: the
        // instrument's own), and the day information last read for it.
        private com.TalnoNor.Trading.cache.Account sessionDay;
        private Trading.Orders.InstrumentQuoteState3 dayInfo;
        private int priceSource;
        private int indicatorNumber;
        private List<PricePoint> pricePoints;
        private int maxPoints;
        private int pointSpacing;
        private int rightMarginPercent;
        private double lastBid;
        private double lastAsk;
        private AggressorSide lastSide;
        private Queue<double> pendingCenters = new Queue<double>();
        private bool recenterDone;
        private bool drawEnabled;
        private Rectangle drawRect;
        private Color overlayColor;
        private int lineWidth;
        private int lineDash;
        private Pen linePen;
        private bool showChangeLabel;
        private string changeLabel;
        private Font labelFont;
        private SolidBrush labelBackBrush;
        private SolidBrush labelTextBrush;
        private EventHandler NeedRedraw;
    }
}
