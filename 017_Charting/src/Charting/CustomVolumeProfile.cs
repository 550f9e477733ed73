/*
 * Draws a volume profile in a rectangle on the advanced chart's main window, docked left by
 * default. UpdateTimeRange converts the rectangle's horizontal edges into start and end dates and
 * requests a load from the chart's current series. A finished history load and AdditionalCallback
 * also request loads. Loading runs under a lock shared by every instance. Draw shows an animated
 * loading label while IsLoading, then draws bars from the data the base renderer keeps, rebuilding
 * its cached arrays first when they are flagged dirty. Docking, custom-bar, font and font-colour
 * items are added to the property list and read back in callBack.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using ChartStyles;
using static com.TalnoNor.Trading.util.Utils;

namespace Charting
{
    public partial class CustomVolumeProfile : VolumeProfileRenderer
    {
        /// <summary>
        /// Static, so LoadData calls from all CustomVolumeProfile instances are serialised, not
        /// just those of one renderer.
        /// </summary>
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Frame of the loading-label animation, cycled 0 to 3 by AdvanceIndicatorFrame and passed
        /// to DrawLoadingLabel.
        /// </summary>
        private int _iterateState;
        private Font _loadingFont;
        private Brush _loadingBrush;
        private Color _loadingTextColor;
        private string _loadingText;

        protected override bool IsCustomVolumeProfileRenderer => true;


        /// <summary>
        /// Subscribes to the chart's history-loaded event; Dispose removes the handler.
        /// </summary>
        public CustomVolumeProfile(AdvancedChartControl chart) : base(chart, null, chart.ScaleSettings, chart.MainWindow2, chart.Host)
        {
            _protoBarWidth = 100;
            Visible = true;
            _wheelEnabled = false;
            Docking = DockStyle.Left;
            chart.LoadHistoryNewFinished += OnHistoricalDataUpdate;
        }

        /// <summary>
        /// Takes edges, not a size: x1=10, x2=110, y1=0, y2=50 gives a 100×50 rectangle at (10,0).
        /// If x2 is below x1, the width is negative.
        /// </summary>
        public void SetRectangle(int x1, int x2, int y1, int y2)
        {
            Rectangle = new Rectangle(x1, y1, x2 - x1, y2 - y1);
        }

        public void UpdateTimeRange()
        {
            // Both edges are converted to tick counts. A negative result returns early and leaves
            // the dates and data source unchanged, since DateTime cannot hold negative ticks.
            var x1 = (long)Window.Converter.PixelToTime(Rectangle.X);
            var x2 = (long)Window.Converter.PixelToTime(Rectangle.X + Rectangle.Width);

            if (x1 < 0 || x2 < 0)
            {
                return;
            }

            StartDate = new DateTime(x1);
            EndDate = new DateTime(x2);


            // Without a current series the new dates are stored, but no load is requested.
            if (chart != null && chart.CurrentSeries != null)
            {
                DataSource = chart.CurrentSeries.CashItem;
                RequestLoad();
            }
        }

        protected override void LoadData(object obj)
        {
            // The base load runs inside the shared lock, so only one profile loads at a time.
            lock (_lockObj)
            {
                base.LoadData(obj);
            }
        }

        public override void Draw(global::System.Drawing.Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (IsLoading)
            {
                // The label sits 20 pixels right of and 25 above the rectangle's bottom-left
                // corner; any already cached levels are still drawn afterwards.
                chart.DrawLoadingLabel(gr, _loadingText, _loadingFont, _loadingBrush, _loadingTextColor, new Point(Rectangle.Left + 20, Rectangle.Bottom - 25), _iterateState);
            }

            // advParams is cast only after this check, so it may be null when there are no levels.
            if (_cachedPoints.Count == 0)
            {
                return;
            }

            // advParams must be a DrawParams here; its Instrument feeds both cache rebuilding and
            // bar drawing.
            DrawParams advCore = (DrawParams)advParams;

            if (needToCache)
            {
                CacheData(advCore.Instrument);
            }

            DrawBars(gr, window, Rectangle, _levelPrices, _levelVolumes, _cachedPoints.Count, _levelStep, advCore.Instrument, _minValue, _maxValue);
        }

        public override void Dispose()
        {
            // The handler is removed before chart is nulled, because the removal reads chart.
            chart.LoadHistoryNewFinished -= OnHistoricalDataUpdate;
            chart = null;
            base.Dispose();
        }

        private void OnHistoricalDataUpdate(Charting3.ChartHost obj)
        {
            // The event's host becomes the data source, so each finished history load produces a
            // fresh profile.
            DataSource = obj;
            RequestLoad();
        }

        public override ArrayList Properties
        {
            get
            {
                var properties = base.Properties;
                // The dock style is stored as an int with a two-entry combo, so only Left and
                // Right can be chosen.
                var p = new PropertyItem("property.CustomVolumeProfile.Position", (int)Docking, 185, "property.appearance")
                {
                    SortIndex = 17,
                    GroupIndex = 0,
                    Value = new object[]
                {
                    new ComboItem(Charting.Localization2.Translate("property.DockStyle.Left"), (int)DockStyle.Left),
                    new ComboItem(Charting.Localization2.Translate("property.DockStyle.Right"), (int)DockStyle.Right)
                }
                };
                properties.Add(p);
                
                p = new PropertyItem("property.CustomVolumeProfile.IsDrawPOCRay", UseCustomBars, 4, "property.appearance")
                {
                    SortIndex = 18
                };
                properties.Add(p);

                p = new PropertyItem("property.CustomVolumeProfile.Font", _fontCache, 26, "property.appearance") { SortIndex = 19 };
                properties.Add(p);

                p = new PropertyItem("property.CustomVolumeProfile.FontColor", FontColor.ToArgb(), 2, "property.appearance") { SortIndex = 21 };
                properties.Add(p);

                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // Reads back the keys Properties emits. A key missing from the list leaves its setting
            // unchanged, and the base callback runs only after these fields are set.
            PropertyItem p = PropertyItem.Find(properties, "property.CustomVolumeProfile.Position");
            if (p != null)
            {
                Docking = (DockStyle)p.Value;
            }

            p = PropertyItem.Find(properties, "property.CustomVolumeProfile.IsDrawPOCRay");
            if (p != null)
            {
                UseCustomBars = (bool)p.Value;
            }

            p = PropertyItem.Find(properties, "property.CustomVolumeProfile.Font");
            if (p != null)
            {
                _fontCache = (Font)p.Value;
            }

            p = PropertyItem.Find(properties, "property.CustomVolumeProfile.FontColor");
            if (p != null)
            {
                FontColor = Color.FromArgb((int)p.Value);
            }

            base.callBack(properties);
        }

        protected override ArrayList AdditionalProperties(string prefix, string separatorGroup, string group, bool visible)
        {
            return new ArrayList();
        }

        protected override void AdditionalCallback(ArrayList properties, string prefix)
        {
            // If the source no longer qualifies for aggregation, old levels are cleared so stale
            // bars are not drawn; a load is requested either way.
            if (!Charting3.VolumeStatistics.IsValidForAggregation(DataSource, true))
            {
                ClearData();
            }

            RequestLoad();
        }

        protected override void GetPropertiesSettings(ref string group, ref string separatorGroup, ref string prefix, ref bool visible)
        {
            group = "property.appearance";
            prefix = "Custom";
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // These loading-label resources stay null until ThemeChanged first runs.
            _loadingFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetSmallFont(), FontStyle.Regular);
            _loadingBrush = ThemeManager.Instance.ActiveTheme.Brushes.ChartLoadIndicatorBrush;
            _loadingTextColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_LoadIndicatorForeColor;
        }

        public override void Localize()
        {
            base.Localize();
            _loadingText = Charting.Localization2.Translate("chart.loadingTickData");
        }

        public void AdvanceIndicatorFrame()
        {
            // Cycles 0, 1, 2, 3, then back to 0.
            _iterateState++;
            if (_iterateState > 3)
            {
                _iterateState = 0;
            }
        }

        #region Fields

        protected internal Font _fontCache;
        // The profile's data as the base renderer keeps it (its Draw builds and draws the same):
        // the price levels and their values, the largest value, the price extremes, the levels
        // by price, and whether the flat arrays must be rebuilt.
        protected double[] _levelPrices => prices;
        protected double _levelStep => maxValueCache;
        protected double[] _levelVolumes => values;
        protected double _maxValue => maxValue;
        protected double _minValue => minValue;
        protected System.Collections.Generic.Dictionary<double, Charting3.VolumeStatistics> _cachedPoints => volumeData;
        protected internal int _protoBarWidth;
        protected internal bool _wheelEnabled;
        /// <summary>
        /// Aliases the base dirty flag, so clearing or setting it here changes the base renderer's
        /// rebuild state directly.
        /// </summary>
        protected bool needToCache { get { return dataDirty; } set { dataDirty = value; } }

        #endregion
    }
}
