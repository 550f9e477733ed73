/*
 * Shows a title, a strategy's note text and an "agree" button stacked in a scrollable panel, and
 * clicking the button passes the current strategy to the session quote cache's SubscribeStrategy.
 * SetIdea stores the strategy, copies its Note into the middle label and lays the controls out
 * again. Resizing also redoes the layout. ArrangeControls places the three controls top to bottom
 * and sizes the note label to the measured height of its text. The constructor applies theme and
 * localization before the first layout.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using KAkB;
using Resources;
using System;
using System.Drawing;
using System.Windows.Forms;
using ILocalizableControl = Charting.ILocalizable;
using IThemeble = Resources.IThemeable;
using TradingStrategy = global::TradingIdeas.TradingIdea;

namespace TradingIdeas2
{
    [ScreenName("TradingIdeaRiskDisclosureControl")]
    internal class RiskDisclosureControl : Control, ILocalizableControl, IThemeble, CellBase
    {
        /// <summary>
        /// Identifier created once per instance and exposed through Guid.
        /// </summary>
        private string guid;
        private AdvancedControls.AdvancedScrollablePanel panel;
        private AdvancedLabel titleLabel;
        private AdvancedLabel disclosureLabel;
        private AdvancedButton agreeButton;
        /// <summary>
        /// Strategy from the last accepted SetIdea call; it stays null until then, so an earlier
        /// click passes null to SubscribeStrategy.
        /// </summary>
        private TradingStrategy strategy;

        public string Guid => guid;
        public RiskDisclosureControl(Charting.AppContext app)
        {
            guid = GuidFactory.NewGuid();
            Dock = DockStyle.Fill;
            panel = new AdvancedControls.AdvancedScrollablePanel();
            panel.Dock = DockStyle.None;
            panel.ContentAutoScroll = true;
            panel.GetVerticalScrollBar().EnableAutoHide(true);
            Controls.Add(panel);
            titleLabel = new AdvancedLabel();
            titleLabel.TextAlign = ContentAlignment.TopCenter;
            panel.GetContentControls().Add(titleLabel);
            disclosureLabel = new AdvancedLabel();
            disclosureLabel.Bounds = new Rectangle(100, 100, 100, 100);
            disclosureLabel.Text = "test test test";
            disclosureLabel.AutoSize = false;
            disclosureLabel.TextAlign = ContentAlignment.MiddleCenter;
            panel.GetContentControls().Add(disclosureLabel);
            agreeButton = new AdvancedButton();
            agreeButton.Style = AdvancedButtonStyle.Blue;
            agreeButton.Width = 280;
            agreeButton.Click += OnAgreeClick;
            panel.GetContentControls().Add(agreeButton);

            // Theme and localization run before layout so that the first arrangement already has
            // the button font and the title text.
            ThemeChanged();
            Localize();
            ArrangeControls();
        }

        private void OnAgreeClick(object sender, EventArgs e)
        {
            global::Charting.UserSession.Current.DCache.quoteCache.SubscribeStrategy(strategy);
        }

        public void SetIdea(TradingStrategy stragegy)
        {
            // A null strategy is ignored, so the previous strategy and its text stay shown.
            if (stragegy == null)
                return;

            // Layout is skipped only when the same instance comes back with a Note equal to the
            // label text, so an edited Note on the same strategy still refreshes.
            if (strategy == stragegy && stragegy.Note == disclosureLabel.Text)
                return;

            strategy = stragegy;
            disclosureLabel.Text = stragegy.Note;

            // The label height depends on the note text, so the layout is redone.
            ArrangeControls();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeControls();
        }

        private void ArrangeControls()
        {
            if (panel == null)
                return;

            // Every layout pass scrolls back to the top, so a resize or a new idea always starts
            // at the beginning.
            panel.GetVerticalScrollBar().Value = panel.GetScrollHost().VerticalScroll.Minimum;

            // Wider than 200 pixels leaves a 50-pixel margin on each side, so a width of 500 gives
            // a panel at x=50 that is 400 wide.
            if (Width > 200)
                panel.Bounds = new Rectangle(50, 0, Width - 100, Height);
            else
                panel.Bounds = new Rectangle(0, 0, Width, Height);

            titleLabel.Location = new Point(5, 0);
            titleLabel.Width = panel.Width - 10;

            disclosureLabel.Location = new Point(5, titleLabel.Height);
            disclosureLabel.Width = panel.Width - 10;
            // The label grows to fit its whole wrapped text, and the panel scrolls if the total is
            // taller than the control.
            disclosureLabel.Height = MeasureDisclosureHeight();

            // The button is capped at 280 and centred: a 400-wide panel gives width 280 at
            // x=200-140=60, and a 250-wide panel gives width 250 at x=0.
            agreeButton.Width = panel.Width > 280 ? 280 : panel.Width;
            int xPos = agreeButton.Width < panel.Width ? panel.Width / 2 - agreeButton.Width / 2 : 0;
            int topPos = titleLabel.Height + disclosureLabel.Height;

            // The button sits 25 pixels below the note and is 25 pixels high.
            agreeButton.Bounds = new Rectangle(xPos, topPos + 25, agreeButton.Width, 25);
        }

        private int MeasureDisclosureHeight()
        {
            using (Graphics g = CreateGraphics())
            {
                // The text is measured wrapped at the label width, and rounding up keeps a
                // fractional last line from being cut.
                SizeF size = g.MeasureString(disclosureLabel.Text, disclosureLabel.Font, disclosureLabel.Width);
                return (int)Math.Ceiling(size.Height);
            }
        }

        public void ThemeChanged()
        {
            if (agreeButton != null)
                agreeButton.Font = AppContext2.Instance.GetFonts().AlertsManagerButton_RegularFont();

            if (panel != null)
                panel.SetBackColor(AppContext2.Instance.ThemeColors.Colors.AlertsManagerPanel_BackColor);
        }

        /// <summary>
        /// Only the title and button come from translations, while the note text comes from
        /// SetIdea.
        /// </summary>
        public void Localize()
        {
            if (titleLabel != null)
                titleLabel.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.RiscDisclosure.Title");

            if (agreeButton != null)
                agreeButton.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.RiscDisclosure.Iagree");
        }
    }
}
