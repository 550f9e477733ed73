using System;
using System.Drawing;
using Instruments2;

namespace ScalperScale
{
    /// <summary>
    /// The price scale of the scalper's ladder and of the strips beside it: one row per price step of
    /// the instrument, the top row at the top price, each row RowHeight pixels high. With CompactSpread
    /// the prices strictly between the bid and the ask get no rows (the ask row is followed by the bid
    /// row). The centre price is the price at the middle row of the last height the scale was asked
    /// about; setting the centre moves the top price with it and the other way round.
    /// </summary>
    public partial class PriceScale
    {
        private Trading.Orders.IInstrument instrument;
        private double topPrice;
        private double centerPrice;
        private double referencePrice;
        private int visibleRows;

        public PriceScale()
        {
            RowHeight = 12;
        }

        /// <summary>Height of one price row in pixels.</summary>
        public int RowHeight { get; set; }

        /// <summary>The instrument's point size; 0 while no instrument is shown.</summary>
        public double PointSize { get; set; }

        /// <summary>Keep the last price at the centre (the control's CenterOnPrice).</summary>
        public bool CenterOnPrice { get; set; }

        /// <summary>The prices between the bid and the ask get no rows.</summary>
        public bool CompactSpread { get; set; }

        public double FontSize { get; private set; }

        public double FontSizeStep { get; set; }

        public void SetFontSize(double size)
        {
            FontSize = size;
        }

        public void SetInstrument(Trading.Orders.IInstrument ins)
        {
            instrument = ins;
            if (ins != null)
                PointSize = ins.PointSize;
        }

        /// <summary>The instrument, which counts ticks between prices (CaclulateTicks).</summary>
        public Trading.Orders.IInstrument GetTickCalculator()
        {
            return instrument;
        }

        /// <summary>
        /// The price the ladder is placed around; 0 (no instrument or no quote) also clears the top and
        /// centre, so the next quote places the ladder again.
        /// </summary>
        public void SetReferencePrice(double price)
        {
            referencePrice = price;
            if (price == 0)
            {
                topPrice = 0;
                centerPrice = 0;
            }
        }

        public double GetCenterPrice()
        {
            return centerPrice;
        }

        public void SetCenterPrice(double price)
        {
            centerPrice = price;
            topPrice = (price != 0 && visibleRows > 0) ? StepFrom(price, visibleRows / 2) : price;
        }

        public double GetTopPrice()
        {
            return topPrice;
        }

        public double GetTopPrice(int height, double bid, double ask)
        {
            Remember(height);
            return topPrice;
        }

        public void SetTopPrice(double price)
        {
            topPrice = price;
            centerPrice = (price != 0 && visibleRows > 0) ? StepFrom(price, -(visibleRows / 2)) : price;
        }

        public int GetRowCount(int height)
        {
            return RowHeight > 0 ? Math.Max(0, height / RowHeight) : 0;
        }

        /// <summary>The price step at the price, going up or down (the instrument's tick there).</summary>
        public double GetPriceStep(double price, PriceDirection direction)
        {
            double step = 0;
            if (instrument != null)
                step = instrument.PointSizeOption(price);
            if (!(step > 0))
                step = PointSize;
            return step;
        }

        /// <summary>The price of the lowest row shown in the height.</summary>
        public double GetBottomPrice(int height, double bid, double ask)
        {
            int rows = Remember(height);
            double price = topPrice;
            for (int i = 1; i < rows && !double.IsNaN(price); i++)
                price = NextDown(price, bid, ask);
            return price;
        }

        /// <summary>The Y of the row of the price, in a ladder starting at top.</summary>
        public int PriceToY(double price, int top, int height, double bid, double ask)
        {
            double rows = TicksBetween(price, topPrice);
            if (CompactSpread && bid > 0 && ask > bid && price <= bid && topPrice >= ask)
                rows -= TicksBetween(bid, ask) - 1;
            return top + (int)Math.Round(rows) * RowHeight;
        }

        /// <summary>The price of the row at Y, in a ladder starting at top.</summary>
        public double YToPrice(int y, int top, int height, double bid, double ask)
        {
            int row = RowHeight > 0 ? (y - top) / RowHeight : 0;
            double price = topPrice;
            for (int i = 0; i < row && !double.IsNaN(price); i++)
                price = NextDown(price, bid, ask);
            return price;
        }

        /// <summary>The centre moved by the number of price steps (up for positive).</summary>
        public double ShiftCenterPrice(double center, int ticks, double top, double bottom, int height)
        {
            Remember(height);
            return StepFrom(center, ticks);
        }

        /// <summary>The price on the scale's grid nearest to the price.</summary>
        public double AlignCenterPrice(Rectangle area, double price)
        {
            Remember(area.Height);
            return Align(price);
        }

        /// <summary>The top price that puts the price at the middle row of the area.</summary>
        public double GetCenteredTopPrice(Rectangle area, double price)
        {
            int rows = Remember(area.Height);
            return StepFrom(Align(price), rows / 2);
        }

        /// <summary>
        /// The top price on the grid, moved by the given number of steps; with no top yet, the one that
        /// centres the middle of the spread.
        /// </summary>
        public double AdjustTopPrice(double top, decimal shift, double bid, double ask, int height)
        {
            int rows = Remember(height);
            if (top == 0 && bid > 0 && ask > 0)
                return StepFrom(Align((bid + ask) / 2), rows / 2);
            return StepFrom(Align(top), (int)shift);
        }

        /// <summary>Places the price at the given row from the top (the middle row when none is given).</summary>
        public void CenterAt(int row, decimal price)
        {
            if (row <= 0)
                row = visibleRows / 2;
            centerPrice = (double)price;
            topPrice = StepFrom(Align((double)price), row);
        }

        /// <summary>Places the price at the middle row of the area.</summary>
        public void CenterOn(Rectangle area, decimal price)
        {
            topPrice = GetCenteredTopPrice(area, (double)price);
            centerPrice = (double)price;
        }

        /// <summary>The centre the strip moves toward to bring the price into view: the price on the grid.</summary>
        public double GetVisibleEdgePrice(Rectangle area, double price)
        {
            Remember(area.Height);
            return Align(price);
        }

        /// <summary>The price on the scale's grid nearest to the price.</summary>
        public double AlignPrice(double price)
        {
            return Align(price);
        }

        private int Remember(int height)
        {
            int rows = GetRowCount(height);
            if (rows > 0)
                visibleRows = rows;
            return rows;
        }

        private double Align(double price)
        {
            if (instrument != null)
                return (double)instrument.RoundPriceToNearestPointSize(price);
            return PointSize > 0 ? Math.Round(price / PointSize) * PointSize : price;
        }

        private double StepFrom(double price, int steps)
        {
            if (steps == 0)
                return price;
            if (instrument != null)
                return (double)instrument.CalculatePrice(price, steps);
            return price + steps * PointSize;
        }

        private double TicksBetween(double low, double high)
        {
            if (instrument != null)
                return (double)instrument.CaclulateTicks(low, (decimal)(high - low));
            return PointSize > 0 ? (high - low) / PointSize : 0;
        }

        private double NextDown(double price, double bid, double ask)
        {
            double step = GetPriceStep(price, PriceDirection.Down);
            if (!(step > 0))
                return double.NaN;
            double next = Align(price - step);
            if (CompactSpread && bid > 0 && ask > bid && next > bid && next < ask)
                next = bid;
            return next;
        }
    }
}
