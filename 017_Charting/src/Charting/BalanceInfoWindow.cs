/*
 * Shows the date and balance of one bar of a balance series in an info window. UpdateData picks
 * the last bar when showLastValue is set; otherwise it picks the bar under the X of the stored
 * mouse-down position. It fills both items, and an index outside the series shows "---" in each.
 * The short-mode option is removed from the visibility settings, and no view settings are offered.
 */
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using ChartStyles;

namespace Charting
{
	internal partial class BalanceInfoWindow : DataBoxWindow
	{
		public BalanceInfoWindow(ChartWindow window)
			: base(window)
		{
			lastDataType = ItemGroup.Balance;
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
					InfoWindowItemType.PortfolioBalance,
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
			// The bar time is converted to local time through the application settings, and only
			// the date part is shown.
			drawItems[InfoWindowItemType.Date].Value = ((index >= 0 && index < count) ? Charting.AppContext.Instance.GetSettings().ToLocalTime(new System.DateTime(series.GetTimeExact(index, 0)), UserSession.Current.DCache)
				.ToShortDateString() : "---");
			AssetBalance assetBalanceDefault = Account?.assetBalanceDefault;
			// Column 3 of the bar holds the balance, and NaN shows "---". The value is formatted
			// with the account's default asset balance when there is one, otherwise with two
			// decimals.
			double balance = ((index >= 0 && index < count) ? series.GetValue(index, 3) : double.NaN);
			drawItems[InfoWindowItemType.PortfolioBalance].Value = ((!double.IsNaN(balance)) ? ((assetBalanceDefault != null) ? assetBalanceDefault.formatTruncatePrice(balance) : balance.ToString("N2")) : "---");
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
        /// When true, the window shows the last bar instead of the bar under the mouse-down point.
        /// </summary>
        protected internal bool showLastValue;

        #endregion
    }
}
