/*
 * Draws one account row in the info bar as label and value pairs, optionally led by the underlined
 * account login. The constructor keeps only the chosen parameters whose keys are visible columns
 * for that row. UpdateSize measures every piece into itemWidths and sets the total width. Draw
 * then walks those widths in the same order, so UpdateSize must run after construction or a theme
 * change and before Draw.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AccountsPanel;
using Calendar;
using Panels;

namespace InfoBarRenderers
{
    public class AccountRenderer : InfoRenderer<AccountTableRow>
    {
        private List<InfoBarParameter> selectedItems;
        private Pen separatorPen;
        private bool showAccount;
        /// <summary>
        /// The filter keeps the order of selectedIndexes and drops each parameter whose key is not
        /// among the row's visible column keys.
        /// </summary>
        public AccountRenderer(AccountTableRow data, List<InfoBarParameter> selectedIndexes, bool showAccount = false)
            : base(data)
        {
            var list = new List<InfoBarParameter>();
            var visibleKeys = AccountDetailsPanel.GetVisibleColumnKeys(data, false);
            foreach (var parameter in selectedIndexes)
            {
                if (visibleKeys.Contains(parameter.__ncad3001e851c068828252036()))
                {
                    list.Add(parameter);
                }
            }

            selectedItems = list;
            this.showAccount = showAccount;
        }

        public override void Draw(Graphics gr)
        {
            if (data == null || selectedItems == null || !Visible)
            {
                return;
            }

            var gR = Bounds.X;
            var num = 0;
            gR += 5;
            if (showAccount)
            {
                gr.DrawString(data.gro.AccountLogin, regularFont12, negativeBrush, gR, 11f, stringFormat);
                var num2 = gR;
                // itemWidths holds the login width first when showAccount is set, then one label
                // width and one value width per parameter; num walks the list in that order.
                gR += itemWidths[num++] + 10;
                // Subtracting the 10-pixel gap again makes the underline end where the login text
                // ends.
                var num3 = gR - 10;
                var num4 = 11 + regularFont12.Height + 2;
                gr.DrawLine(separatorPen, num2, num4, num3, num4);
            }

            for (var i = 0; i < selectedItems.Count; i++)
            {
                var parameter = selectedItems[i];
                gr.DrawString(((ISettingsNode)parameter).__nb875538f0cef9da01965fb01(), regularFont11,
                    labelBrush, gR, 12f, stringFormat);
                gR += itemWidths[num++] + 10;
                gr.DrawString(data.GetColumnText(parameter.__ncad3001e851c068828252036()), boldFont12, valueBrush, gR, 11f,
                    stringFormat);
                gR += itemWidths[num++];
                if (i < selectedItems.Count - 1)
                {
                    DrawSeparator(gr, ref gR);
                }
            }
        }

        private void DrawSeparator(Graphics gr, ref int curX)
        {
            curX += 10;
            // The separator is a short vertical line centered in the bounds: with a height of 36,
            // num is 13 and the line runs from Y + 13 to Y + 23. The spacing around it, 10 before
            // and 10 plus the pen width after, matches what UpdateSize reserves.
            var num = (Bounds.Height - 10) / 2;
            gr.DrawLine(separatorPen, curX, Bounds.Y + num, curX, Bounds.Bottom - num);
            curX += 10 + (int)separatorPen.Width;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            labelBrush = ThemeManager.Current2().ThemePalette.AccountItemLabelBrush;
            valueBrush = ThemeManager.Current2().ThemePalette.AccountItemValueBrush;
            negativeBrush = ThemeManager.Current2().ThemePalette.AccountNameBrush;
            // The 12-pixel bold font replaces the base's regular one, so the account login is
            // drawn bold.
            regularFont12 = ThemeManager.Current2().ThemePalette.Font_12px_bold;
            separatorPen = ThemeManager.Current2().ThemePalette.AccountItemValuePen;
            separatorPen.Width = 1f;
        }

        public override void UpdateSize(Graphics gr)
        {
            base.UpdateSize(gr);
            if (selectedItems == null)
            {
                return;
            }

            var num = 5;
            if (showAccount)
            {
                itemWidths.Add((int)gr.MeasureString(data.gro.AccountLogin, regularFont12, maxSize, stringFormat).Width);
                num += itemWidths[0];
                num += 10;
            }

            // Worked example with no login and two parameters, each with a 40-pixel label and a
            // 60-pixel value: 5 + (40 + 10 + 60 + 11) + (10 + 40 + 10 + 60) + 5 = 251, which is
            // where Draw's last value ends plus the 5-pixel right margin.
            for (var i = 0; i < selectedItems.Count; i++)
            {
                num += i != 0 ? 10 : 0;
                var parameter = selectedItems[i];
                var num2 = (int)gr.MeasureString(((ISettingsNode)parameter).__nb875538f0cef9da01965fb01(),
                    regularFont11, maxSize, stringFormat).Width;
                itemWidths.Add(num2);
                num += num2 + 10;
                num2 = (int)gr.MeasureString(data.GetColumnText(parameter.__ncad3001e851c068828252036()), boldFont12, maxSize, stringFormat)
                    .Width;
                itemWidths.Add(num2);
                num += num2;
                num += i == selectedItems.Count - 1 ? 0 : 10 + (int)separatorPen.Width;
            }

            num += 5;
            Bounds = new Rectangle(Bounds.X, Bounds.Y, num, Bounds.Height);
        }
    }
}
