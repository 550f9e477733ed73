using System;
using System.Collections;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The settings of the chart panel's all-prices side panel: whether it is shown and where it
    /// docks, whether the chart marks its levels, the time range its trades are collected over
    /// (today's session, or dates set), the price step its rows are grouped by, and the three
    /// trade sizes above which trades count as big (the total / buy / sell big-trade shares).
    /// The settings form edits the shown flag, the markers, the step and the sizes.
    /// </summary>
    public class AllPrice_Model
    {
        private const string Group = "property.AllPrice";

        private DateTime fromTime = DateTime.MinValue;
        private DateTime toTime = DateTime.MaxValue;

        public bool IsVisible { get; set; }
        public bool ShowMarkers { get; set; } = true;
        public DockStyle Dock { get; set; } = DockStyle.Right;
        public IntervalType IntervalMode { get; set; } = IntervalType.Today;
        public MatrixAPTableShowTickSize MatrixAPTableShowTickSize { get; set; } = MatrixAPTableShowTickSize.TickSize;
        public double PriceStep { get; set; } = 1d;

        /// <summary>The trade sizes above which a trade is big: for the total, the buy and the sell shares.</summary>
        public double deltaLow { get; set; } = 100d;
        public double deltaSmallHigh { get; set; } = 100d;
        public double deltaAverageHigh { get; set; } = 100d;

        /// <summary>How the chart shows the figures (its bar analysis unless set), and the side it shows them on (the panel's dock side).</summary>
        public SeriesDisplayMode SeriesMode { get; set; } = SeriesDisplayMode.BarAnalysis;

        /// <summary>The start of the range: today's date (server time) for today's session, else the date set.</summary>
        public DateTime GetFromTime()
        {
            return IntervalMode == IntervalType.Today ? com.TalnoNor.Trading.util.Utils.ServerTime.Date : fromTime;
        }

        /// <summary>The end of the range: the end of today (server time) for today's session, else the date set.</summary>
        public DateTime GetToTime()
        {
            return IntervalMode == IntervalType.Today ? com.TalnoNor.Trading.util.Utils.ServerTime.Date.AddDays(1) : toTime;
        }

        public void SetFromTime(DateTime value) { fromTime = value; }
        public void SetToTime(DateTime value) { toTime = value; }

        public ArrayList Properties
        {
            get
            {
                var list = new ArrayList();
                list.Add(new PropertyItem(Group + ".Visible", IsVisible, 4, Group));
                list.Add(new PropertyItem(Group + ".ShowMarkers", ShowMarkers, 4, Group));
                list.Add(new PropertyItem(Group + ".StepMode", MatrixAPTableShowTickSize == MatrixAPTableShowTickSize.LotSize, 4, Group));
                list.Add(new PropertyItem(Group + ".PriceStep", PriceStep, 0, Group));
                list.Add(new PropertyItem(Group + ".BigTotal", deltaLow, 0, Group));
                list.Add(new PropertyItem(Group + ".BigBuy", deltaSmallHigh, 0, Group));
                list.Add(new PropertyItem(Group + ".BigSell", deltaAverageHigh, 0, Group));
                return list;
            }
        }

        /// <summary>Takes the edited settings back; a missing or mistyped item leaves its value.</summary>
        public void callBack(ArrayList properties)
        {
            if (properties == null)
                return;
            IsVisible = Read(properties, ".Visible", IsVisible);
            ShowMarkers = Read(properties, ".ShowMarkers", ShowMarkers);
            MatrixAPTableShowTickSize = Read(properties, ".StepMode", MatrixAPTableShowTickSize == MatrixAPTableShowTickSize.LotSize) ? MatrixAPTableShowTickSize.LotSize : MatrixAPTableShowTickSize.TickSize;
            PriceStep = ReadNumber(properties, ".PriceStep", PriceStep);
            deltaLow = ReadNumber(properties, ".BigTotal", deltaLow);
            deltaSmallHigh = ReadNumber(properties, ".BigBuy", deltaSmallHigh);
            deltaAverageHigh = ReadNumber(properties, ".BigSell", deltaAverageHigh);
        }

        private static bool Read(ArrayList properties, string name, bool current)
        {
            object value = PropertyItem.Find(properties, Group + name)?.Value;
            return value is bool b ? b : current;
        }

        private static double ReadNumber(ArrayList properties, string name, double current)
        {
            object value = PropertyItem.Find(properties, Group + name)?.Value;
            try { return value != null ? Convert.ToDouble(value) : current; }
            catch (FormatException) { return current; }
            catch (InvalidCastException) { return current; }
        }
    }
}
