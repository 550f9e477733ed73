/*
 * Draws a volume profile in a vertical band of the chart. The band is set by a pixel span, which
 * is converted into a time range, and each change of range or history assigns DataSource and
 * queues a data load. Draw shows a loading box while data loads and then the volume bars, and
 * AdvanceLoadingFrame steps the frame index that the box uses. Position, POC ray, font and font
 * colour go out through Properties and come back through callBack under the same names.
 */
#region
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
#endregion

namespace Charting
{
    public partial class VolumeProfileIndicator2 : VolumeProfileChart
    {
        /// <summary>
        /// Subscribes to the chart's HistoryLoaded so each newly loaded history becomes the data
        /// source. Dispose removes this handler.
        /// </summary>
        public VolumeProfileIndicator2(AdvancedChart2 chart) : base(chart, null, chart.ehc, chart.efo, chart.egw)
		{
			crv = 100;
			Visible = true;
			cym = false;
			Docking = DockStyle.Left;
			chart.HistoryLoaded += OnHistoryLoaded;
		}

		public void SetHorizontalSpan(int x1, int x2)
		{
			// Keeps the vertical extent of crl's ContentRectangle and takes only the horizontal
			// span, so an x2 below x1 gives a negative width.
			var center = crl.ContentRectangle;
			Rectangle = new Rectangle(x1, center.Top, x2 - x1, center.Height);
		}

		public void UpdateTimeRange()
		{
			// Both pixel edges are converted through crl.fee and used as DateTime ticks. If either
			// is negative, the old range stays and nothing reloads.
			var x1 = (long) crl.fee.__n05521162b4e3489bd7d749a5(Rectangle.X);
			var x2 = (long) crl.fee.__n05521162b4e3489bd7d749a5(Rectangle.X + Rectangle.Width);
			if ((x1 < 0) || (x2 < 0))
			{
				return;
			}

			RangeStart = new DateTime(x1);
			RangeEnd = new DateTime(x2);
			if ((crg != null) && (crg.DataSeries != null))
			{
				DataSource = crg.DataSeries.han;
				QueueDataLoad();
			}
		}

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
			if (IsLoading)
			{
				// The message box is drawn 20 px in from the left edge and 25 px above the bottom.
				crg.DrawMessageBox(gr, byv, bys, byt, byu, new Point(Rectangle.Left + 20, (Rectangle.Bottom - 25)), byr);
			}

			// With no cri entries, at most the loading box is drawn.
			if (cri.Count == 0)
			{
				return;
			}
			
			// advParams must be a DrawParams, because anything else throws on the cast.
			var drawParams = (DrawParams) advParams;
			if (csr)
			{
				CacheData(drawParams.epd);
			}

			DrawVolumeBars(gr, window, Rectangle, css, cst, cri.Count, csw, drawParams.epd, crk, crj);
		}

		public override void Dispose()
		{
			crg.HistoryLoaded -= OnHistoryLoaded;
			crg = null;
			base.Dispose();
		}

		private void OnHistoryLoaded(TimeUtils.DepthSeries obj)
		{
			DataSource = obj;
			QueueDataLoad();
		}

		public override ArrayList Properties
		{
			get
			{
				var arrayList = base.Properties;
				// The values 3 and 4 are DockStyle.Left and DockStyle.Right, which matches the
				// cast in callBack.
				var item = new DynProperty("property.CustomVolumeProfile.Position", (int) Docking, 185, "property.appearance")
				{
					SortIndex = 17,
					COMBOBOX_TYPE = 0,
					ObjectVariants = new object[]
					{
						new ComboItem(Localization.Localizer.__n8d65d341c7c2363f50df522e("property.DockStyle.Left"),
									  3),
						new ComboItem(Localization.Localizer.__n8d65d341c7c2363f50df522e("property.DockStyle.Right"),
									  4)
					}
				};
				arrayList.Add(item);
				var dynProperty = new DynProperty("property.CustomVolumeProfile.IsDrawPOCRay", ExtendMaxBar, 4, "property.appearance")
				{
					SortIndex = 18
				};
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("property.CustomVolumeProfile.Font", csd, 26, "property.appearance") {SortIndex = 19};
				arrayList.Add(dynProperty);
				// The colour is saved as an ARGB int and restored with Color.FromArgb.
				dynProperty = new DynProperty("property.CustomVolumeProfile.FontColor", FontColor.ToArgb(), 2, "property.appearance")
				{
					SortIndex = 21
				};
				arrayList.Add(dynProperty);
				return arrayList;
			}
		}

		public override void callBack(ArrayList properties)
		{
			var dynProperty = DynProperty.FindProperty(properties, "property.CustomVolumeProfile.Position");
			if (dynProperty != null)
			{
				Docking = (DockStyle) dynProperty.Value;
			}

			dynProperty = DynProperty.FindProperty(properties, "property.CustomVolumeProfile.IsDrawPOCRay");
			if (dynProperty != null)
			{
				ExtendMaxBar = (bool) dynProperty.Value;
			}

			dynProperty = DynProperty.FindProperty(properties, "property.CustomVolumeProfile.Font");
			if (dynProperty != null)
			{
				csd = (Font) dynProperty.Value;
			}

			dynProperty = DynProperty.FindProperty(properties, "property.CustomVolumeProfile.FontColor");
			if (dynProperty != null)
			{
				FontColor = Color.FromArgb((int) dynProperty.Value);
			}

			// The base class handles the list only after this class has read its own properties.
			base.callBack(properties);
		}

		protected override ArrayList AdditionalProperties(string prefix, string separatorGroup, string group, bool visible)
		{
			return new ArrayList();
		}

		protected override void AdditionalCallback(ArrayList properties, string prefix)
		{
			// Assigns the current source again and queues a load, so each call reloads from that
			// source.
			DataSource = DataSource;
			QueueDataLoad();
		}

		protected override void GetPropertiesSettings(ref string group, ref string separatorGroup, ref string prefix, ref bool visible)
		{
			// Only group and prefix are set, so separatorGroup and visible keep the values the
			// caller passed in.
			group = "property.appearance";
			prefix = "Custom";
		}

		public override void ThemeChanged()
        {
            base.ThemeChanged();
            // A new Font is created on every theme change.
            bys = new Font(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Font_11_25px_regular, FontStyle.Regular);
            byt = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_LoadIndicatorBrush;
            byu = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_LoadIndicatorForeColor;
        }

        public override void Localize()
        {
            base.Localize();
            byv = Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.loadingTickData");
        }

		public void AdvanceLoadingFrame()
		{
			// The frame index cycles 0, 1, 2, 3 and back to 0, because the increment after 3 gives
			// 4, which resets it.
			byr++;
			if (byr <= 3)
			{
				return;
			}

			byr = 0;
		}
	}
}
