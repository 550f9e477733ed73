/*
 * Draws one info-bar item for an instrument: the label of column 0 of a watchlist row built for
 * that instrument, then the value of each column kind listed in the settings' AdditionalParams.
 * UpdateSize measures those same strings into itemDataSizes and sets the width. Draw then reads
 * the widths back in the same order, so UpdateSize must run after the values change and before
 * Draw, or Draw places text with stale or missing widths. The last price uses the value brush.
 * Other values starting with "-" use the negative-change brush, and the rest use the
 * positive-change brush.
 */
using System;
using System.Drawing;
using System.Linq;
using Accounts;
using Core2;
using Instruments2;
using TableColumns;
using ColumnKind = WatchlistColumns.ColumnKind;
using SearchInstrumentType = Positions.SearchInstrumentType;
using SymbolEntry = Trading.Orders.SymbolInfoBarItem;
using SymbolsInfoBarItem = Trading.Orders.SymbolInfoBarGroup;

namespace BlotterRenderers
{
	public class ColumnRowRenderer : DataRenderer<SymbolEntry>, IDisposable
	{
		/// <summary>
		/// Settings whose AdditionalParams give the column kinds shown after the label, in display
		/// order.
		/// </summary>
		private readonly SymbolsInfoBarItem infoSetts;
		private readonly WatchlistItem tableItem;
		private Brush accountSummaryGreenValueBrush;
		private bool disposed;

		public ColumnRowRenderer(SymbolEntry data, SymbolsInfoBarItem settings)
		: base(data)
		{
			infoSetts = settings;
			// The row is created for the item's instrument with the application settings, and its
			// labels supply every string drawn here.
			tableItem = new WatchlistItem(data.Instrument, Charting.AppContext.Instance.GetSettings());
			tableItem.ResolveInstrument(SearchInstrumentType.BY_DESCR);
			// Shown on the bar from the start, so the row takes the instrument's quotes as a shown table row does.
			tableItem.IsDisplayed = true;
		}

		public override void Draw(Graphics gr)
		{
			if (itemData is null || !Visible)
			{
				return;
			}
			// Index into itemDataSizes: entry 0 is the label's width, then one entry per
			// additional column in the order UpdateSize added them.
			int num = 0;
			int num2 = Bounds.X;
			num2 += 5;
			object value;
			string title = tableItem.getColumnLabel(0, out value);
			gr.DrawString(title, labelFont, labelBrush, (float)num2, 12f, format);
			num2 += itemDataSizes[num++];
			foreach (int current in infoSetts.AdditionalParams)
			{
				string text = tableItem.getColumnLabel(current, out value);
				// A 10-pixel gap before each value; UpdateSize counts it as (Count - 1) * 10.
				num2 += 10;
				Brush brush;
				switch ((ColumnKind)current)
				{
				case ColumnKind.field_last:
					brush = valueBrush;
					break;
				case ColumnKind.Panel_Watchlist_Change_Pr:
					// The percent sign is added here and in UpdateSize, so the measured width
					// includes it.
					text += "%";
					brush = (text.StartsWith("-") ? highlightBrush : accountSummaryGreenValueBrush);
					break;
				default:
					brush = (text.StartsWith("-") ? highlightBrush : accountSummaryGreenValueBrush);
					break;
				}
				gr.DrawString(text, secondaryValueFont, brush, (float)num2, 11f, format);
				num2 += itemDataSizes[num++];
			}
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			labelBrush = AppContext2.Instance.ThemeColors.Brushes.SymbolNameBrush;
			valueBrush = AppContext2.Instance.ThemeColors.Brushes.SymbolLastPriceBrush;
			highlightBrush = AppContext2.Instance.ThemeColors.Brushes.SymbolNegativeChangeBrush;
			accountSummaryGreenValueBrush = AppContext2.Instance.ThemeColors.Brushes.SymbolPositiveChangeBrush;
		}

		public override void UpdateSize(Graphics gr)
		{
			base.UpdateSize(gr);
			object value;
			string text = tableItem.getColumnLabel(0, out value);
			itemDataSizes.Add((int)gr.MeasureString(text.ToString(), labelFont, fSize, format).Width);
			foreach (int current in infoSetts.AdditionalParams)
			{
				string text2 = tableItem.getColumnLabel(current, out value);
				if ((ColumnKind)current == ColumnKind.Panel_Watchlist_Change_Pr)
				{
					text2 += "%";
				}
				itemDataSizes.Add((int)gr.MeasureString(text2.ToString(), secondaryValueFont, fSize, format).Width);
			}
			// Width is both 5-pixel margins plus all text widths plus the gaps; for example, a
			// label of 60 and values of 40 and 30 give 5 + 130 + 2 * 10 + 5 = 160.
			int width = 5 + itemDataSizes.Sum() + (itemDataSizes.Count - 1) * 10 + 5;
			Bounds = new Rectangle(Bounds.X, Bounds.Y, width, Bounds.Height);
		}

		/// <summary>
		/// Disposes the watchlist row only when called from Dispose(); the disposed flag makes
		/// repeated calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
				if (disposing)
				{
					tableItem?.Dispose();
				}
			}
		}

		~ColumnRowRenderer()
		{
			Dispose(false);
		}

		/// <summary>
		/// Frees the row first, then the base StringFormat, and stops the finalizer from running
		/// again.
		/// </summary>
		public override void Dispose()
		{
			Dispose(true);
			base.Dispose();
			GC.SuppressFinalize(this);
		}
	}
}
