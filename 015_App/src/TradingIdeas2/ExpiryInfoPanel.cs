using System;
using System.Drawing;
using System.Windows.Forms;
using Resources;
using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;

namespace TradingIdeas2
{
    /// <summary>
    /// The row under an order entry that tells when the order expires: shown only for the two
    /// times in force that carry an explicit time (11003 with its date, 11005 with date and time),
    /// read from the entry's order state each time the row is laid out.
    /// </summary>
    public class ExpiryInfoPanel : Panel
    {
        private const int RowHeight = 21;

        private readonly Func<Trading.Orders.OrderBuilder> orderState;
        private readonly AdvancedStyle.AdvancedLabel captionLabel = new AdvancedStyle.AdvancedLabel();
        private readonly AdvancedStyle.AdvancedLabel valueLabel = new AdvancedStyle.AdvancedLabel();

        public ExpiryInfoPanel(Func<Trading.Orders.OrderBuilder> orderState)
        {
            this.orderState = orderState;
            DoubleBuffered = true;
            BackColor = Color.Transparent;
            Height = RowHeight;
            captionLabel.AutoSize = false;
            captionLabel.TextAlignment = StringAlignment.Near;
            captionLabel.TextLineAlignment = StringAlignment.Center;
            valueLabel.AutoSize = false;
            valueLabel.TextAlignment = StringAlignment.Far;
            valueLabel.TextLineAlignment = StringAlignment.Center;
            Controls.Add(captionLabel);
            Controls.Add(valueLabel);
            Localize();
            ThemeChanged();
        }

        /// <summary>The order's time in force is one with an explicit expiry, and a time is set.</summary>
        public bool HasCustomExpiry
        {
            get
            {
                Trading.Orders.OrderBuilder state = orderState();
                if (state == null)
                    return false;
                int tif = state.TimeInForce;
                DateTime expireTime = state.ExpireDate;
                return (tif == 11003 || tif == 11005) && expireTime != DateTime.MinValue && expireTime != default(DateTime);
            }
        }

        /// <summary>Puts the row at (left, top) across width and moves top below it.</summary>
        public void ArrangeBelow(int left, ref int top, int width)
        {
            UpdateValue();
            Bounds = new Rectangle(left, top, width, RowHeight);
            int valueWidth = Math.Min(200, width / 2);
            captionLabel.Bounds = new Rectangle(0, 0, width - valueWidth, RowHeight);
            valueLabel.Bounds = new Rectangle(width - valueWidth, 0, valueWidth, RowHeight);
            top += RowHeight;
        }

        public void Localize()
        {
            captionLabel.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.AnalystOE.ExpirationDate");
            UpdateValue();
        }

        public void ThemeChanged()
        {
            Color color = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_OE_LabelColor;
            captionLabel.CustomForeColor = color;
            valueLabel.CustomForeColor = color;
        }

        private void UpdateValue()
        {
            Trading.Orders.OrderBuilder state = orderState();
            if (state == null || !HasCustomExpiry)
            {
                valueLabel.Text = string.Empty;
                return;
            }
            DateTime expireTime = state.ExpireDate;
            valueLabel.Text = state.TimeInForce == 11003 ? expireTime.ToShortDateString() : expireTime.ToString();
        }
    }
}
