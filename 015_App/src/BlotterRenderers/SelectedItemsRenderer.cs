/*
 * Draws an account summary on the bar. It can show the account login underlined first, then a
 * label and a value for each selected item, with a vertical delimiter between items. The
 * constructor keeps only those selected items whose header keys are among the account's visible
 * item keys, in their given order. UpdateSize records widths in the order Draw uses them: the
 * login first when shown, then a label width and a value width for each item.
 */
using System.Collections.Generic;
using System.Drawing;
using Accounts;
using App.Panels;
using Core2;
using Instruments2;
using InfoBarEntry = Trading.Orders.InfoBarItem;
using InfoBarValue = Trading.Orders.AccountInfoBarItem;

namespace BlotterRenderers
{
	public class SelectedItemsRenderer : DataRenderer<AccountRow>
	{
		/// <summary>
		/// Filtered selected items; never null after construction, but may be empty.
		/// </summary>
		private readonly List<InfoBarValue> itemTags;
		private Pen accountSummaryDelimiterPen;
		/// <summary>
		/// When true, the account login is drawn before the items and takes the first width entry.
		/// </summary>
		private readonly bool showAccountPart;

		public SelectedItemsRenderer(AccountRow data, List<InfoBarValue> selectedIndexes, bool showAccount = false)
		: base(data)
		{
			List<InfoBarValue> list = new List<InfoBarValue>();
			List<string> source = AccountDetailsPanel.GetVisibleItemKeys(data, false);
			foreach (InfoBarValue current in selectedIndexes)
			{
				if (source.Contains(current.HeaderKey))
				{
					list.Add(current);
				}
			}
			itemTags = list;
			showAccountPart = showAccount;
		}

		public override void Draw(Graphics gr)
		{
			if (itemData == null || itemTags == null || !Visible)
			{
				return;
			}
			int num = Bounds.X;
			int num2 = 0;
			num += 5;
			if (showAccountPart)
			{
				gr.DrawString(itemData.GetCurrentAccount().AccountLogin, secondaryValueFont, highlightBrush, (float)num, 11f, format);
				int lineStart = num;
				num += itemDataSizes[num2++];
				num += 10;
				// The underline ends where the login text ends, because the 10-pixel gap just
				// added is subtracted back.
				int x = num - 10;
				// The underline sits 2 pixels below the login text, which is drawn at y 11.
				int num3 = 11 + secondaryValueFont.Height + 2;
				gr.DrawLine(accountSummaryDelimiterPen, lineStart, num3, x, num3);
			}
			for (int i = 0; i < itemTags.Count; i++)
			{
				InfoBarValue tag = itemTags[i];
				gr.DrawString(tag.DisplayText, labelFont, labelBrush, (float)num, 12f, format);
				num += itemDataSizes[num2++];
				num += 10;
				gr.DrawString(itemData.GetLabelByHeader(tag.HeaderKey), valueFont, valueBrush, (float)num, 11f, format);
				num += itemDataSizes[num2++];
				if (i < itemTags.Count - 1)
				{
					// A delimiter is drawn only between items, never after the last one.
					AppendDelimiter(gr, ref num);
				}
			}
		}

		private void AppendDelimiter(Graphics gr, ref int curX)
		{
			curX += 10;
			// Centres a 10-pixel line vertically; for a height of 36 the margin is (36 - 10) / 2 =
			// 13, so the line runs from Y + 13 to Bottom - 13.
			int num = (Bounds.Height - 10) / 2;
			gr.DrawLine(accountSummaryDelimiterPen, curX, Bounds.Y + num, curX, Bounds.Bottom - num);
			// In total, 20 pixels plus the pen width lie between two items; UpdateSize adds the
			// same 10 + pen width after an item and 10 before the next.
			curX += 10 + (int)accountSummaryDelimiterPen.Width;
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			labelBrush = AppContext2.Instance.ThemeColors.Brushes.AccountItemLabelBrush;
			valueBrush = AppContext2.Instance.ThemeColors.Brushes.AccountItemValueBrush;
			highlightBrush = AppContext2.Instance.ThemeColors.Brushes.AccountNameBrush;
			secondaryValueFont = AppContext2.Instance.GetFonts().GetControlFont();
			accountSummaryDelimiterPen = AppContext2.Instance.ThemeColors.Brushes.AccountItemSeparatorPen;
			// The pen width is fixed at 1, so the spacing computed in UpdateSize matches the drawn
			// line.
			accountSummaryDelimiterPen.Width = 1f;
		}

		public override void UpdateSize(Graphics gr)
		{
			base.UpdateSize(gr);
			if (itemTags == null)
			{
				return;
			}
			int num = 5;
			if (showAccountPart)
			{
				itemDataSizes.Add((int)gr.MeasureString(itemData.GetCurrentAccount().AccountLogin, secondaryValueFont, fSize, format).Width);
				num += itemDataSizes[0];
				num += 10;
			}
			for (int i = 0; i < itemTags.Count; i++)
			{
				num += ((i == 0) ? 0 : 10);
				InfoBarValue tag = itemTags[i];
				int num2 = (int)gr.MeasureString(tag.DisplayText, labelFont, fSize, format).Width;
				itemDataSizes.Add(num2);
				num += num2 + 10;
				num2 = (int)gr.MeasureString(itemData.GetLabelByHeader(tag.HeaderKey), valueFont, fSize, format).Width;
				itemDataSizes.Add(num2);
				num += num2;
				// For example, with no login and two items of label/value widths 40/30 and 50/20:
				// 5 + 80 + 11 + 10 + 80 + 5 = 191.
				num += ((i == itemTags.Count - 1) ? 0 : (10 + (int)accountSummaryDelimiterPen.Width));
			}
			num += 5;
			Bounds = new Rectangle(Bounds.X, Bounds.Y, num, Bounds.Height);
		}
	}
}
