using System;
using System.Drawing;
using System.Linq;
using Accounts;
using Core2;
using Instruments2;
using TableColumns;

namespace BlotterRenderers
{
	/// <summary>
	/// Draws an instrument name and the values of the selected columns, each coloured by sign.
	/// </summary>
	public class ColumnRowRenderer : DataRenderer<SymbolEntry>, IDisposable
	{
		private readonly SymbolsInfoBarItem infoSetts;
		private readonly WatchlistItem tableItem;
		private Brush accountSummaryGreenValueBrush;
		private bool disposed;

		public ColumnRowRenderer(SymbolEntry data, SymbolsInfoBarItem settings)
		: base(data)
		{
			infoSetts = settings;
			tableItem = new WatchlistItem(data.Symbol, Core2.AppContext.AppSession().GetSettings());
			// The watchlist row is resolved once here and used for all labels afterwards.
			tableItem.ResolveInstrument(ResolveMode.Full);
		}

		public override void Draw(Graphics gr)
		{
			if (itemData is null || !Visible)
			{
				return;
			}
			int num = 0;
			int num2 = Bounds.X;
			num2 += 5;
			object value;
			string title = tableItem.getColumnLabel(0, out value);
			gr.DrawString(title, labelFont, labelBrush, (float)num2, 12f, format);
			// Sizes were stored in the same order by UpdateSize: name first, then one per selected
			// column.
			num2 += itemDataSizes[num++];
			foreach (int current in infoSetts.SelectedColumns())
			{
				string text = tableItem.getColumnLabel(current, out value);
				num2 += 10;
				Brush brush;
				switch ((ColumnKind)current)
				{
				case ColumnKind.Volume:
					brush = valueBrush;
					break;
				case ColumnKind.ChangePercent:
					// The percent sign is added only when drawing, so measured width excludes it
					// and the text may exceed its slot.
					text += "%";
					// Text starting with "-" uses the negative brush; anything else, including
					// zero, uses the positive one.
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
			labelBrush = AppContext2.Current2().ThemeColors.Brushes.HeaderTextBrush();
			valueBrush = AppContext2.Current2().ThemeColors.Brushes.NeutralValueBrush();
			highlightBrush = AppContext2.Current2().ThemeColors.Brushes.NegativeValueBrush();
			accountSummaryGreenValueBrush = AppContext2.Current2().ThemeColors.Brushes.PositiveValueBrush();
		}

		public override void UpdateSize(Graphics gr)
		{
			base.UpdateSize(gr);
			object value;
			string text = tableItem.getColumnLabel(0, out value);
			itemDataSizes.Add((int)gr.MeasureString(text.ToString(), labelFont, fSize, format).Width);
			foreach (int current in infoSetts.SelectedColumns())
			{
				string text2 = tableItem.getColumnLabel(current, out value);
				itemDataSizes.Add((int)gr.MeasureString(text2.ToString(), secondaryValueFont, fSize, format).Width);
			}
			// Width is margins plus all texts plus 10 pixels between each, e.g. name 50 and two
			// values of 30: 5 + 110 + 20 + 5 = 140.
			int width = 5 + itemDataSizes.Sum() + (itemDataSizes.Count - 1) * 10 + 5;
			Bounds = new Rectangle(Bounds.X, Bounds.Y, width, Bounds.Height);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
				tableItem?.Dispose();
			}
		}

		~ColumnRowRenderer()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
