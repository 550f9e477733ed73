/*
 * Defines a three-point drawing tool with two editable wave percentages, a label font, label
 * colors, a label location and a label data format. The constructor fixes the point count at three
 * and runs InitBlock, which applies the wave defaults after the base defaults. Properties builds
 * the editor list on top of the base list. callBack is its counterpart: it finds each entry by the
 * same key and copies the value back into the field, skipping any key that is absent.
 */
using System.Drawing;
using System.Collections;
using ChartStyles;
using com.TalnoNor.Trading.cache.Tools;
using static com.TalnoNor.Trading.util.Utils;

namespace ChartTools2 {
	public partial class AbcPatternTool : ChartTools.DrawingTool {
		/// <summary>
		/// dataFormat is set here rather than in InitBlock, so a later InitBlock call leaves the
		/// label data format alone.
		/// </summary>
		public AbcPatternTool() {
			dataFormat = DataFormat.Price;
			toolType = DataCacheToolToolType.ABCPatern;
			AllocatePoints(3);
			InitBlock();
		}

		/// <summary>
		/// Running the base first makes these the last values written to waveB and waveC.
		/// </summary>
		public override void InitBlock() {
			base.InitBlock();
			waveB = 61.8;
			waveC = 161.8;
		}

		/// <summary>
		/// Minimum and maximum are both 3, matching AllocatePoints(3), so the tool takes exactly
		/// three points.
		/// </summary>
		public override int MinPointsCount {
			get { return 3; }
		}

		public override int MaxPointsCount {
			get { return 3; }
		}

		public override System.Collections.ArrayList Properties {
			get {
				System.Collections.ArrayList result = base.Properties;
				// Both wave entries accept values from 0 upward in steps of 0.1 with one decimal
				// shown; sort indexes 3 and 4 keep them next to each other.
				PropertyItem waveBProperty = new PropertyItem("property.chart.WaveB", waveB, 1, "property.appearance");
				waveBProperty.MinValue = 0;
				waveBProperty.DecimalPlaces = 1;
				waveBProperty.Increment = 0.1;
				waveBProperty.SortIndex = 3;
				result.Add(waveBProperty);
				PropertyItem waveCProperty = new PropertyItem("property.chart.WaveC", waveC, 1, "property.appearance");
				waveCProperty.MinValue = 0;
				waveCProperty.DecimalPlaces = 1;
				waveCProperty.Increment = 0.1;
				waveCProperty.SortIndex = 4;
				result.Add(waveCProperty);
				result.Add(new PropertyItem("chart.drawing.font", font, 26, "property.appearance") { SortIndex = 32 });
				// Foreground and background travel as one ColorPair; callBack unpacks FirstColor
				// into ForeColor and SecondColor into BackColor.
				PropertyItem labelColorsProperty = new PropertyItem("LableColors", new ColorPair(ForeColor, BackColor), 183, "property.appearance");
				labelColorsProperty.Caption = Charting.Localization2.Translate("chart.tools.labelcolors");
				labelColorsProperty.SortIndex = 33;
				result.Add(labelColorsProperty);
				// The location combo is disabled while dataFormat is None, and the data-format
				// entry below names it among its DependentNames.
				result.Add(new PropertyItem("chart.tools.label.labelLocation", (int)labelLocation, 185, "property.appearance"){ ArgAsObject = new ComboItem[] { new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedLeft"), 0), new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedRight"), 1), new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingLeft"), 2), new ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingRight"), 3) }, SelectedIndex = 0, CompareValue = new int[] { 1 }, Enabled = dataFormat != DataFormat.None, SortIndex = 31 });
				result.Add(new PropertyItem("chart.tools.ABCPatern.DataFormat", (int)dataFormat, 185, "property.appearance"){ ArgAsObject = new ComboItem[] { new ComboItem(Charting.Localization2.Translate("chart.tools.ABCPatern.DataFormat.None"), 0), new ComboItem(Charting.Localization2.Translate("chart.tools.ABCPatern.DataFormat.Price"), 1) }, SelectedIndex = 0, DependentNames = { "chart.tools.label.labelLocation" }, SortIndex = 29 });
				return result;
			}
		}

		public override void callBack(ArrayList properties) {
			base.callBack(properties);

			// The wave casts assume the editor returns a boxed double; any other boxed type throws
			// InvalidCastException instead of being skipped.
			var prop = PropertyItem.Find(properties, "property.chart.WaveB");
			if (prop != null) {
				this.waveB = (double)prop.Value;
			}

			prop = PropertyItem.Find(properties, "property.chart.WaveC");
			if (prop != null) {
				this.waveC = (double)prop.Value;
			}

			prop = PropertyItem.Find(properties, "chart.drawing.font");
			if (prop != null) {
				font = (System.Drawing.Font)prop.Value;
			}

			prop = PropertyItem.Find(properties, "LableColors");
			if (prop != null && prop.Value is ColorPair) {
				var borderColor = ((ColorPair)prop.Value).FirstColor;
				var innerColor = ((ColorPair)prop.Value).SecondColor;
				this.ForeColor = borderColor;
				this.BackColor = innerColor;
			}

			prop = PropertyItem.Find(properties, "chart.tools.label.labelLocation");
			if (prop != null && prop.Value is int) {
				// The int is cast straight to the enum, so the combo value becomes the enum's
				// underlying value unchanged.
				labelLocation = (ChartTools.LabelLocation)((int)prop.Value);
			}

			prop = PropertyItem.Find(properties, "chart.tools.ABCPatern.DataFormat");
			if (prop != null && prop.Value is int) {
				dataFormat = (DataFormat)((int)prop.Value);
			}

			// These two ARGB ints are read after LableColors, so when present they override the
			// BackColor and ForeColor taken from the pair.
			prop = PropertyItem.Find(properties, "billet.backgr");
			if (prop != null) {
				int intcol = (int)prop.Value;
				this.BackColor = Color.FromArgb(intcol);
			}
			prop = PropertyItem.Find(properties, "chart.drawing.fontColor");
			if (prop != null) {
				int intcol = (int)prop.Value;
				this.ForeColor = Color.FromArgb(intcol);
			}
		}

        #region Fields

        public Font Font { get; set; }
        protected internal double waveB;
        protected internal double waveC;

        #endregion

        #region Fields

        protected internal ChartTools.LabelLocation labelLocation;
        public ChartTools.LabelLocation PriceLocation { get; set; }

        #endregion

        /// <summary>What the drawing's labels show (None: no labels).</summary>
        protected internal DataFormat dataFormat;

        public enum DataFormat
        {
            None = 0,
            Price = 1
        }
    }
}
