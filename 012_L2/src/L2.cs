using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TradeApi;
using TradeApi.History;
using TradeApi.Indicators;
using TradeApi.Instruments;
using TradeApi.Quotes;
using TradeApi.Trading;
using Runtime.Script;
using Runtime.Script.Charts;

namespace L2
{
    public class L2 : IndicatorBuilder
    {
        private Font font;
        const string DISPLAY_FORMAT = "{0:0.##}";
        const int LABEL_WIDTH = 50;

        [InputParameter(InputType.SimpleNumeric, "Font size", 0)]
        [SimpleNumeric(5, 12)]
        public int fontSize = 8;

        [InputParameter(InputType.SimpleNumeric, "Bars height (Window's width %) ", 1)]
        [SimpleNumeric(1, 100)]
        public int IndicatorHeight = 25;

        [InputParameter(InputType.SimpleNumeric, "Depth", 2)]
        [SimpleNumeric(1, 9999)]
        public int Depth = 50;

        [InputParameter(InputType.SimpleBool, "Show changes", 3)]
        public bool ShowChanges = true;

        [InputParameter(InputType.SimpleBool, @"Display quantity in lots", 4)]
        public bool DisplayInLots = true;

        #region painters

        private SolidBrush fontBrush = new SolidBrush(Color.White);

        [InputParameter(InputType.Color, @"Font Color", 5)]
        public Color FontColor
        {
            get { return fontBrush.Color; }
            set { fontBrush.Color = value; }
        }

        private SolidBrush asksBrush = new SolidBrush(Color.IndianRed);

        [InputParameter(InputType.Color, @"Asks Color", 6)]
        public Color AsksColor
        {
            get { return asksBrush.Color; }
            set { asksBrush.Color = value; }
        }

        private SolidBrush bidsBrush = new SolidBrush(Color.DodgerBlue);

        [InputParameter(InputType.Color, @"Bids Color", 7)]
        public Color BidsColor
        {
            get { return bidsBrush.Color; }
            set { bidsBrush.Color = value; }
        }

        private StringFormat stringFormat = new StringFormat
        {
            Alignment = StringAlignment.Far,
            LineAlignment = StringAlignment.Center,
            FormatFlags =
            StringFormatFlags.NoWrap | StringFormatFlags.NoClip,
            Trimming = StringTrimming.None
        };
        #endregion

        //sizeCoeff changes quantity to have more visual fit
        private double sizeCoeff = 1;
        private float barWidth;
        private int margin = 2;
        private int winNumber;
        // stores calculated bars and their properties
        private List<Bar> bars = new List<Bar>();
        private Dictionary<double, Lev2> sizes = new Dictionary<double, Lev2>();
        // data subscription watershed - next day
        private DateTime today;
        
        //added to convert price values to x1 and back when needed
        private double tickCoeff;
        private double tick;
        
        public L2()
        {
            Credentials.ProjectName = "Level2";

            Lines.Set("Invisible line");
            Lines["Invisible line"].Color = Color.DarkOrange;
            SeparateWindow = false;
        }

        #region system

        /// <summary>
        /// Метод вызываемый перед первым тиком или сразу после добавления индикатора на график для всех созданных пользователем переменных
        /// </summary>
        public override void Init()
        {
            font = new Font("Arial", fontSize);
            // With lots on, sizes are divided by the minimal lot when shown, and the bar lengths
            // stay in raw units.
            sizeCoeff = DisplayInLots ? InstrumentsManager.Current.MinimalLot() : 1;

            //define precision, roundoff coeff
            double tsize = InstrumentsManager.Current.MinimalTickSize;
            // tickCoeff is 10 to the number of decimals in the tick size, e.g. 0.005 gives 3
            // decimals and 1000. A NaN tick size leaves it at 1.
            tickCoeff = Math.Pow(10,(!double.IsNaN(tsize)) ? GetValuePrecision((decimal)tsize) : 0);
            // tick is the tick size on the scaled grid and must use the same tickCoeff as
            // GetAggregatedL2, or the grouping keys drift off the grid.
            tick = InstrumentsManager.Current.MinimalTickSize * tickCoeff;

            // A fixed date is used only as the time coordinate, so price-to-pixel conversion
            // depends on price alone.
            today = DateTime.Today.ToUniversalTime();
            winNumber = ChartSource.FindWindow(this);

            // Two bars are kept per depth level, enough for Depth asks plus Depth bids.
            for (int i = 0; i < Depth * 2; i++)
            {
                bars.Add(new Bar());
            }

            InstrumentsManager.Subscribe(InstrumentsManager.Current, QuoteTypes.Level2);

        }


        /// <summary>
        /// Метод вызываемый при наступлении нового тика, а также при каждом его изменении
        /// </summary>
        /// <param name="args">Результат обработки нового тика</param>
        public override void Update(TickStatus args)
        {
            if (args == TickStatus.AddLast) {
                
                // The invisible line gets a value on each new bar to keep the indicator attached
                // to the chart.
                Lines[0].SetValue(HistoryDataSeries.GetValue(PriceType.Close, 0), 0);
            }
        }


        /// <summary>
        /// Метод вызываемый перед удалением или отключением расчетов по инструменту индикатора
        /// </summary>
        public override void Complete()
        {
            InstrumentsManager.UnSubscribe(InstrumentsManager.Current, QuoteTypes.Level2);

            // Collections are released after unsubscribing; painting after Complete would hit
            // null.
            bars = null;
            sizes = null;
        }

        public override void OnPaintChart(object sender, PaintChartEventArgs args)
        {
            // Clipping to the chart rectangle keeps bars and NoClip text inside the plot area.
            args.Graphics.SetClip(args.Rectangle);
            

            // taking N bold (without aggregation)
            var asks = GetAggregatedL2(InstrumentsManager.Current.MarketDepth.DepthAsk())?.Take(Depth);
            var bids = GetAggregatedL2(InstrumentsManager.Current.MarketDepth.DepthBid())?.Take(Depth);

            if (asks == null || bids == null)
            {
                args.Graphics.DrawString("No L2 quotes to dislay. Asks&Bids Depth from current data provider is empty.", font, fontBrush, args.Rectangle, stringFormat);
                return;
            }

            // Asks come first, then bids, and bars are filled by index in this order.
            Lev2[] l2levels = asks.Concat(bids).ToArray();

            // Bars past the current level count are reset, so a thinner book doesn't leave old
            // rectangles on screen.
            for (int i = l2levels.Length; i < bars.Count; i++)
            {
                bars[i].Clear();
            }

            CalculateBars(l2levels, args.Graphics);

            DrawBars(args.Graphics);
        }
        #endregion

        /// <summary>
        /// Method to aggregate L2 quotes per each level in stream
        /// </summary>
        /// <param name="l2">Source quotes</param>
        /// <returns></returns>
        private IEnumerable<Lev2> GetAggregatedL2(IEnumerable<Level2> l2)
        {
            // aggregated (grouped) data
            IEnumerable<Lev2> result = null;
            // An empty sequence returns null rather than an empty one, and OnPaintChart reads null
            // as "no quotes".
            if (l2.Count() > 0)
            {
                // The side is read once from the first quote and used for the whole sequence, so
                // every quote in one call is taken to be on the same side.
                Level2Side side = l2.First().Side;

                // Bids round down and asks round up to the tick grid, so a level never lands on a
                // price better than its real one. Prices are first scaled by tickCoeff so the
                // rounding works on whole numbers; e.g. tick size 0.25 gives tickCoeff 100 and
                // tick 25, so an ask of 101.30 becomes 10130/25 = 405.2, ceiling 406, times 25 =
                // 10150, then 101.50. The quotient is rounded to 6 decimals before that, so a price
                // already on the grid stays there (1.08536 scales to 108536.00000000001, whose
                // ceiling would be the next tick).
                result = l2.GroupBy(p => side == Level2Side.Bid ? Math.Floor(Math.Round(p.Price*tickCoeff / tick, 6)) * tick : (Math.Ceiling(Math.Round(p.Price*tickCoeff / tick, 6)) * tick),
                p => p.Size,
                (key, g) => new Lev2 { Size = g.Sum(), Side = side, Price = key/tickCoeff });
            }
            return result;
        }
        
        /// <summary>
        /// Calculate on-chart positions for data
        /// </summary>
        /// <param name="l2"></param>
        /// <param name="g"></param>
        private void CalculateBars(Lev2[] l2, Graphics g)
        {
            // Bar thickness is the pixel height of one tick at the current zoom, so bars of
            // neighbouring levels touch but don't overlap.
            barWidth = ChartSource.GetChartPoint(new TimeValue(today, 0), winNumber).Y - ChartSource.GetChartPoint(new TimeValue(today, InstrumentsManager.Current.MinimalTickSize), winNumber).Y;
            int height = ChartSource.GetAllWindows()[winNumber].WindowRectangle.Width;
            // max is the largest aggregated size, so that level gets the full bar length. If it is
            // zero, k becomes infinite.
            double max = l2.Max(l => l.Size);

            // k maps size to pixels. The window width less the delta label column is scaled by the
            // percent input, e.g. width 850, 25% gives (850 - 50) * 25 / 100 = 200 px for max.
            double k = (height - LABEL_WIDTH) * IndicatorHeight / 100 / max;

            for (int i = 0; i < Math.Min(bars.Count, l2.Length); i++)
            {
                if (i < l2.Length)
                {
                    float y = ChartSource.GetChartPoint(new TimeValue(today, l2[i].Price), winNumber).Y;
                    float valueWidth = (float)(l2[i].Size * k);
                    // Bars grow leftward from the right edge of the window.
                    float x = height - valueWidth;

                    bars[i].Side = l2[i].Side;
                    bars[i].Value = l2[i].Size / sizeCoeff; // quantity in lots

                    bars[i].ValueString = string.Format(DISPLAY_FORMAT, bars[i].Value);
                    // Text is measured inside the bar width, so DrawBars can skip labels that
                    // would overflow the bar.
                    SizeF size = g.MeasureString(bars[i].ValueString, font, (int)valueWidth);
                    bars[i].Body = new RectangleF(x, y + margin - barWidth / 2, valueWidth, barWidth - margin);

                    bars[i].ValueMeasure = new RectangleF(bars[i].Body.Location, size);

                    // The delta has to be taken before sizes is overwritten on the next line, or
                    // it would always come out zero.
                    bars[i].Delta = GetDelta(l2[i]) / sizeCoeff; // quantity in lots
                    // sizes keeps the last size and side per price, so the delta covers the change
                    // since the previous paint, not since the last market update.
                    sizes[l2[i].Price] = new Lev2 { Side = l2[i].Side, Size = l2[i].Size };

                    bars[i].DeltaString = string.Format(DISPLAY_FORMAT, bars[i].Delta);
                    SizeF dsize = g.MeasureString(bars[i].DeltaString, font, (int)valueWidth);
                    // The delta label sits in a fixed LABEL_WIDTH column just left of the bar
                    // body.
                    bars[i].DeltaRectangle = new RectangleF(
                            bars[i].Body.X - LABEL_WIDTH,
                            bars[i].Body.Y,
                            LABEL_WIDTH - margin,
                            barWidth - margin);
                    bars[i].DeltaMeasure = new RectangleF(bars[i].DeltaRectangle.Location, dsize);
                }
                else
                {
                    bars[i] = new Bar();
                }
            }
        }


        private double GetDelta(Lev2 l2)
        {
            double delta = 0;

            if (l2.Size < 0)
            {
                Notification.Print("***** " + l2.Side.ToString());
            }

            // if it's buy and not in bids OR price in bids changed -> delta size, 
            // otherwise we get delta if size decrease
            if (sizes.ContainsKey(l2.Price))
            {
                // If the price moved to the other side of the book, the whole new size counts as
                // the change instead of a difference across sides.
                delta = (sizes[l2.Price].Side == l2.Side) ? (l2.Size - sizes[l2.Price].Size) : l2.Size;
            }
            else
            {
                delta = l2.Size;
            }

            return delta;
        }


        /// <summary>
        /// Draws bars and text
        /// </summary>
        /// <param name="g"></param>
        private void DrawBars(Graphics g)
        {            

            foreach (var bar in bars)
            {
                g.FillRectangle(bar.Side == Level2Side.Ask ? (Brush)asksBrush : bidsBrush, bar.Body);

                if (bar.Body.Contains(bar.ValueMeasure))
                    g.DrawString(bar.ValueString, font, fontBrush, bar.Body, stringFormat);

                if (ShowChanges && bar.DeltaRectangle.Contains(bar.DeltaMeasure) && (bar.Delta != 0))
                {
                    g.DrawString(bar.DeltaString, font, bar.Delta < 0 ? Brushes.Red : Brushes.Green, bar.DeltaRectangle, stringFormat);
                }
            }
        }

        private int GetValuePrecision(decimal value)
        {
            value = Math.Abs(value);
            // remainder is the fractional part. Each loop adds one digit until shifting it by
            // 10^result leaves no fraction, e.g. 0.25 stops at 2.
            decimal remainder = value - (long)value;
            var result = 0;
            if (remainder != 0)
            {
                result = 1;
                while (true)
                {
                    decimal t = remainder * (decimal)Math.Pow(10, result);
                    if (t - (long)t > 0)
                    {
                        result++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return result;
        }
    }

    internal struct Lev2
    {
        public double Price { get; set; }
        public Level2Side Side { get; set; }
        public double Size { get; set; }
    }

    /// <summary>
    /// Bar properties container
    /// </summary>
    internal class Bar
    {
        public Level2Side Side { get; set; }
        public double Delta { get; set; }
        public double Value { get; set; }
        public string ValueString { get; set; }
        public RectangleF Body { get; set; }
        public RectangleF ValueMeasure { get; set; }
        public string DeltaString { get; set; }
        public RectangleF DeltaMeasure { get; set; }
        public RectangleF DeltaRectangle { get; set; }

        public void Clear()
        {
            // NaN marks a cleared bar, so its delta is drawn neither as zero nor as a change.
            Delta =
                Value = double.NaN;

            ValueString = DeltaString = string.Empty;
            ValueMeasure = Body = DeltaMeasure = DeltaRectangle = RectangleF.Empty;
        }
    }
}
