/*
 * A two-point volume-profile drawing tool that allocates four points and keeps child tools and
 * renderers in step with its own settings. Property lists go out through Properties and come back
 * through callBack, which passes them to every child tool or holds them in pendingProperties while
 * there is none. Settings saved with fewer points are widened to four in callBack and flagged in
 * needConvertOldRenderer. UpdateProfileBounds consumes that flag once, fitting the vertical extent
 * to the bars under the tool.
 */
using ChartTools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using static Charting.CoordinateMapperNames;

namespace ChartTools2
{
	public partial class CustomVolumeProfile : ChartTools.DrawingTool, ChartTools.IAdditionalPointsTool
    {
        public event Action<int, int> MoveStarted;

        public event Action MoveFinished;

        public event Action SettingsChanged;

        public override int MaxPointsCount
        {
			get { return 2; }
        }

		public override int MinPointsCount
        {
			get { return 2; }
        }

        public bool UpdateAdditionalPoints
        {
            get { return updateAdditionalPoints; }
            set { updateAdditionalPoints = value; }
        }

		public CustomVolumeProfile() : base()
		{
			this.toolType = com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.CustomVolumeProfile;
			// Four slots, though only two points are placed: callBack and UpdateProfileBounds read
			// and write indexes 0 to 3.
			this.AllocatePoints(4);
			this.InitBlock();
		}

		public override void InitBlock()
        {
			base.InitBlock();
			// Empty lists: until children exist, Properties adds no child items and callBack holds
			// incoming lists in pendingProperties.
			this.childTools = new System.Collections.Generic.List<ChartStyles.ChildTool>();
			this.childRenderers = new System.Collections.Generic.List<ChartStyles.ChildRenderer>();
			this.fillBackground = true;
			this.showLabels = false;
			this.Style = 4;
		}

		public override System.Collections.ArrayList Properties
        {
			get
            {
				System.Collections.ArrayList tmp = base.Properties;
                if (childTools.Count > 0)
                {
					tmp.AddRange(this.childTools[0].Properties);
                }
                // The pending-conversion flag rides along as a hidden item, so a stored copy of
                // this list restores it through callBack.
                if (this.needConvertOldRenderer)
                {
					ChartStyles.PropertyItem prop = new ChartStyles.PropertyItem("needConvertOldRenderer", this.needConvertOldRenderer, 4, "property.hidden");
					tmp.Add(prop);
                }
				return tmp;
            }
        }
        public override void callBack(System.Collections.ArrayList properties)
        {
			ChartStyles.PropertyItem prop = ChartStyles.PropertyItem.Find(properties, "Points.Length");
            // A stored point count other than four marks an older layout. The count is rewritten
            // and points 2 and 3 start as copies of points 0 and 1, so X0=10, Y0=5, X1=20, Y1=8
            // adds X2=10, Y2=5, X3=20, Y3=8. The casts need X0, Y0, X1 and Y1 present as doubles.
            if (prop != null && ((int)prop.Value) != this.points.Length)
            {
				prop.Value = this.points.Length;
				double X = (double)ChartStyles.PropertyItem.Find(properties, "X0").Value;
				double Y = (double)ChartStyles.PropertyItem.Find(properties, "Y0").Value;
				double X2 = (double)ChartStyles.PropertyItem.Find(properties, "X1").Value;
				double Y2 = (double)ChartStyles.PropertyItem.Find(properties, "Y1").Value;
				double x2 = X;
				double y2 = Y;
				double x3 = X2;
				double y3 = Y2;
				properties.Add(new ChartStyles.PropertyItem("X" + 2.ToString(), x2, 5, "property.Points"));
				properties.Add(new ChartStyles.PropertyItem("Y" + 2.ToString(), y2, 1, "property.Points"));
				properties.Add(new ChartStyles.PropertyItem("X" + 3.ToString(), x3, 5, "property.Points"));
				properties.Add(new ChartStyles.PropertyItem("Y" + 3.ToString(), y3, 1, "property.Points"));
				this.needConvertOldRenderer = true;
            }
            if (this.childTools.Count > 0)
            {
                foreach (var r in this.childTools)
                {
					r.callBack(properties);
                }
				this.pendingProperties = null;
            }
            else
            {
				// Kept rather than dropped when no child exists; the next call that reaches a
				// child sets it back to null.
				this.pendingProperties = properties;
            }

			// Only a detected change sets the flag; a false result leaves an earlier true in
			// place.
			bool doUpdateAdditionalPoints = ChartTools.RectangleTool.HasPointChanges(properties, this.Properties, this.points, MaxPointsCount);
            if (doUpdateAdditionalPoints)
            {
                UpdateAdditionalPoints = doUpdateAdditionalPoints;
            }

			base.callBack(properties);

            // When this call found no old layout, the flag is read back from the hidden item; a
            // missing item leaves it unchanged and a non-bool value gives false.
            if (!this.needConvertOldRenderer)
            {
				prop = ChartStyles.PropertyItem.Find(properties, "needConvertOldRenderer");
                if (prop != null)
                {
                    {
						bool convert = ((object)prop.Value is bool ? ((bool?)prop.Value) : null).GetValueOrDefault();
						this.needConvertOldRenderer = convert;
                    }
                }
            }

            // Applied after base.callBack so that, while a conversion is pending, style 4 wins
            // over any style that call set.
            if(this.needConvertOldRenderer)
            {
				Style = 4;
            }
			this.SettingsChanged?.Invoke();
        }

		public override void ThemeChanged()
        {
			base.ThemeChanged();
            if (this.childRenderers != null)
            {
                foreach (var r in this.childRenderers)
                {
					r.ThemeChanged();
                }
            }
        }

        public override ArrayList LoadSchemeDefaultProperties()
        {
            try
            {
                // A clone reset by InitBlock yields default values for the tool's own items
                // without changing this instance.
                var tmp = (DrawingTool) this.Clone();
                tmp.InitBlock();
                var ret = tmp.Properties;
                if (this.childTools.Count > 0)
                {
                    ret.AddRange(this.childTools[0].Properties);
                }

                // Scheme overrides go in last, over the defaults and the child items.
                if (this.schemeOverrides != null)
                {
                    ChartStyles.PropertyItem.ApplyValues(ret, this.schemeOverrides);
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Any failure is logged and gives an empty list instead of an exception.
                com.TalnoNor.Trading.util.Utils.LogException(ex);
                return new ArrayList();
            }
        }

        /// <summary>
        /// Fits the top and bottom of the profile to the price range of the bars it covers, using
        /// the renderer's scale to turn prices into pixel y values. Returns early unless bars
        /// exist, the window has height and a conversion is pending.
        /// </summary>
        public void UpdateProfileBounds(Charting.ChartSeries2 cashItemSeries, Charting.CustomVolumeProfile volumeRenderer)
        {
            Charting3.ChartHost allCash = cashItemSeries?.CashItem;
            if (allCash == null || allCash.Count == 0)
            {
                return;
            }

            if (volumeRenderer.Window.Height == 0.0)
            {
                return;
            }

            if (!this.needConvertOldRenderer)
            {
                return;
            }

            // Index 0, the x coordinate, is read from all four points; the least and greatest set
            // the bar range, so x values 10, 40, 40 and 10 give 10 and 40.
            double minX = points[0][0];
            double minY = points[1][0];
            double ma100X = points[2][0];
            double maxY = points[3][0];

            double leftDate = Math.Min(Math.Min(minX, minY), Math.Min(ma100X, maxY));
            double rightDate = Math.Max(Math.Max(minX, minY), Math.Max(ma100X, maxY));

            int lefIndex = allCash.FindIntervalBE((long)leftDate);
            int rightIndex = allCash.FindIntervalBE((long)rightDate);

            // No bar for the left edge returns with the flag still set, so a later call retries;
            // past this check the flag is cleared and the refit is done once.
            if (lefIndex < 0)
            {
                return;
            }

            if (rightIndex < 0)
            {
                rightIndex = allCash.Count - 1;
            }

            this.needConvertOldRenderer = false;

            double tradeMin = allCash[lefIndex, com.TalnoNor.Trading.cash.PriceType.Low];
            double tradeMax = allCash[lefIndex, com.TalnoNor.Trading.cash.PriceType.High];

            // Inclusive scan for the lowest low and highest high: lows 98, 95, 97 with highs 103,
            // 106, 104 give 95 and 106.
            for (int i = lefIndex; i <= rightIndex; i++)
            {
                double low = allCash[i, com.TalnoNor.Trading.cash.PriceType.Low];
                double high = allCash[i, com.TalnoNor.Trading.cash.PriceType.High];
                if (low <= tradeMin)
                {
                    tradeMin = low;
                }

                if (high >= tradeMax)
                {
                    tradeMax = high;
                }
            }

            var format = volumeRenderer.Window;
            double minValue = format.Scale.PriceToValue(volumeRenderer.TransformValue(tradeMax));
            double maxValue = format.Scale.PriceToValue(volumeRenderer.TransformValue(tradeMin));

            // minValue, taken from the high, moves down by one bar's screen height and maxValue,
            // taken from the low, moves up by it, with the arithmetic done in decimal.
            double delta = volumeRenderer.GetBarScreenHeight(format.Scale);

            minValue = (double)((decimal)minValue - (decimal)delta);
            maxValue = (double)((decimal)maxValue + (decimal)delta);

            double minPrice = format.Scale.PriceToPixel(minValue);
            double maxPrice = format.Scale.PriceToPixel(maxValue);

            // Only y (index 1) is written: points 0 and 3 get the pixel for maxValue, points 1 and
            // 2 the pixel for minValue, and the x coordinates stay as they were.
            points[0][1] = maxPrice;
            points[1][1] = minPrice;
            points[2][1] = minPrice;
            points[3][1] = maxPrice;
        }

        public void RaiseMoveStarted(int x, int y)
        {
            MoveStarted?.Invoke(x, y);
        }

        public void RaiseMoveFinished()
        {
            MoveFinished?.Invoke();
        }

        #region Fields

        protected internal List<ChartStyles.ChildRenderer> childRenderers;
        protected internal List<ChartStyles.ChildTool> childTools;
        protected internal bool fillBackground;
        protected internal bool needConvertOldRenderer;
        protected internal ArrayList pendingProperties;
        protected internal bool showLabels;
        protected internal bool updateAdditionalPoints;

        #endregion

        #region Fields

        protected internal Hashtable schemeOverrides;

        #endregion

        #region Fields the code above uses

        public ArrayList ProfileProperties { get; set; }
        public ArrayList SharedProperties { get; set; }

        #endregion
    }
}
