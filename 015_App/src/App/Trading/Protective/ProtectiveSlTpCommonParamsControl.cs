using System;
using System.Drawing;
using System.Windows.Forms;
using Core2;
using Resources;
using RiskCalculator = App.Risk.RiskCalculator;

namespace App.Trading.Protective
{
    /// <summary>
    /// The risk calculator's common parameters beside the protective order fields: the account's risk
    /// rules as the SL/TP control's calculator holds them - per stop-loss offset range the most that may
    /// be risked on one trade, in the account's asset - docked at the right of the order entry as the
    /// risk rules panel is (the entry keeps its first 342 pixels). Nothing in it is edited; it follows the
    /// calculator after an account change (UpdateAccounts) or a new balance (RefreshValues).
    /// </summary>
    public class ProtectiveSlTpCommonParamsControl : UserControl
    {
        private const int EntryWidth = 342;

        private const int DetachedWidth = 290;

        private const int RowHeight = 22;

        private readonly SessionSettings settings;

        private readonly RiskCalculator calculator;

        private string offsetHeader = string.Empty;

        private string riskHeader = string.Empty;

        private string noRulesText = string.Empty;

        private Color headerColor = Color.Gray;

        private Color gridColor = Color.Gray;

        public ProtectiveSlTpCommonParamsControl(SessionSettings settings, RiskCalculator calculator)
        {
            this.settings = settings;
            this.calculator = calculator;
            DoubleBuffered = true;
            ResizeRedraw = true;
            Dock = DockStyle.Right;
            Padding = new Padding(0, 12, 0, 12);
            Width = DetachedWidth;
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Takes the width the order entry leaves (the panel's width less the entry's 342 pixels, none in a
        /// narrower dock, as the risk rules panel's AdjustWidth); a read-only entry shows the rules dimmed.
        /// </summary>
        public void UpdateLayout(int parentWidth, bool isReadOnly)
        {
            int width = parentWidth - EntryWidth;
            Width = width > 0 ? width : 0;
            Enabled = !isReadOnly;
            Invalidate();
        }

        public void ThemeChanged()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            BackColor = colors.Window_BackgroundColor;
            ForeColor = colors.AdvancedTabStrip_ForeColor;
            headerColor = colors.TableHeaderBackColor;
            gridColor = colors.TableGridColor;
            Font = App.Runtime.ThemeManager.Instance.ThemeState.DefaultFont;
            Invalidate();
        }

        public void Localize()
        {
            offsetHeader = global::Charting.Localization2.Translate("panel.RiskCalculator.RiskRuleItem.StopLossOffsetPercent");
            riskHeader = global::Charting.Localization2.Translate("panel.RiskCalculator.RiskRuleItem.MaxRiskPerTrade");
            noRulesText = global::Charting.Localization2.Translate("general.N_A");
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int top = Padding.Top;
            int width = ClientSize.Width;
            int half = width / 2;
            string asset = calculator?.GetAssetName();
            int rows = calculator?.RowCount ?? 0;
            string risk = string.IsNullOrEmpty(asset) ? riskHeader : riskHeader + ", " + asset;
            Color text = Enabled ? ForeColor : SystemColors.GrayText;
            using (Brush headerBrush = new SolidBrush(headerColor))
            using (Brush textBrush = new SolidBrush(text))
            using (Pen gridPen = new Pen(gridColor))
            {
                g.FillRectangle(headerBrush, 0, top, width, RowHeight);
                g.DrawString(offsetHeader, Font, textBrush, new RectangleF(4, top + 3, half - 8, RowHeight));
                g.DrawString(risk, Font, textBrush, new RectangleF(half + 4, top + 3, width - half - 8, RowHeight));
                top += RowHeight;
                if (rows == 0)
                {
                    g.DrawString(noRulesText, Font, textBrush, 4, top + 3);
                    return;
                }
                for (int i = 0; i < rows; i++)
                {
                    g.DrawString(calculator.GetRowText(i), Font, textBrush, new RectangleF(4, top + 3, half - 8, RowHeight));
                    g.DrawString(calculator.GetFormattedRisk(i), Font, textBrush, new RectangleF(half + 4, top + 3, width - half - 8, RowHeight));
                    top += RowHeight;
                    g.DrawLine(gridPen, 0, top, width, top);
                }
            }
        }
    }
}
