/*
 * Shows the date and drawdown of one bar of a drawdown series in an info window. It picks the last
 * bar when showLastValue is set, otherwise the bar under the stored mouse-down X, and shows "---"
 * for an index outside the series. Short mode is dropped from the visibility settings, and the
 * view settings are empty.
 */
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading;
using ChartStyles;

namespace Charting
{
	public partial class DrawdownInfoWindow : DataBoxWindow
	{
		public DrawdownInfoWindow(ChartWindow window)
			: base(window)
		{
			lastDataType = ItemGroup.Drawdown;
		}

		protected override Dictionary<InfoWindowItemType, InfoWindowItem> InitItems()
		{
			return new Dictionary<InfoWindowItemType, InfoWindowItem>
			{
				{
					InfoWindowItemType.Date,
					new InfoWindowItem()
				},
				{
					InfoWindowItemType.Drawdown,
					new InfoWindowItem()
				}
			};
		}

		protected override void UpdateData(object obj)
		{
			if (chartWindow == null)
			{
				return;
			}
			ChartSeries2 series = ((DrawParams)obj).SeriesRenderer.Series as ChartSeries2;
			if (series == null)
			{
				return;
			}
			int count = series.Count;
			int index = count - 1;
			if (!showLastValue)
			{
				index = (int)series.TimeToIndex(chartWindow.Scaler.PixelToTime(mouseDownLocation.X), null);
			}
			drawItems[InfoWindowItemType.Date].Value = ((index >= 0 && index < count) ? Charting.AppContext.Instance.GetSettings().ToLocalTime(new System.DateTime(series.GetTimeExact(index, 0)), UserSession.Current.DCache)
				.ToShortDateString() : "---");
			// Column 3 is printed with two decimals and a percent sign, with no scaling, so -4.2
			// shows "-4.20%".
			drawItems[InfoWindowItemType.Drawdown].Value = ((index >= 0 && index < count) ? (series.GetValue(index, 3).ToString("N2") + "%") : "---");
		}

		protected override ArrayList GetVisibilityProperties(string group, string separatorGroup = null)
		{
			ArrayList visibilityProperties = base.GetVisibilityProperties(group, separatorGroup);
			PropertyItem value = PropertyItem.Find(visibilityProperties, "chart.infoWindow.shortMode");
			if (value != null)
			{
				visibilityProperties.Remove(value);
			}
			return visibilityProperties;
		}

		protected override ArrayList GetViewProperties(string group, string separatorGroup = null)
		{
			return new ArrayList();
		}

        #region Fields

        /// <summary>
        /// When true, the last bar is shown instead of the bar under the mouse-down point.
        /// </summary>
        protected internal bool showLastValue;

        #endregion
    }
}
