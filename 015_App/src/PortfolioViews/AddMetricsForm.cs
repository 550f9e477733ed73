/*
 * Shows a modal dialog of metric cards, one per supplied PortfolioMetrics, and returns the metrics
 * the user picks. ShowForSelection builds the form, sizes it from the metric count, adds the cards
 * to the flow panel and runs the dialog. Mouse input goes through an application-wide message
 * filter that the constructor registers and Dispose removes. The filter sends three window message
 * numbers to handlers that toggle the card under the cursor, track hover and select cards swept
 * over with Shift or Control held, or return the card under the cursor alone. The Add button
 * returns the metrics of every selected card, ordered by card Sequence.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Resources;
using Core2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;

namespace PortfolioViews
{
    public partial class AddMetricsForm : AdvancedForm, ILocalizable, IThemeable, IMessageFilter
    {
        /// <summary>
        /// Set only by the Add button handler or by SelectCardUnderCursor, and null until one of
        /// them runs.
        /// </summary>
        public List<PortfolioMetrics> SelectedMetrics { get; private set; }
        public AddMetricsForm(List<PortfolioMetrics> portfolioMetrics)
        {
            hoveredCards = new List<MetricCard>();
            InitializeComponent();
            availableMetrics = portfolioMetrics;
            scrollablePanel.SetBackColor(Color.Empty);
            cardsPanel.BackColor = Color.Empty;
            // Must run after availableMetrics is assigned, because it reads its Count.
            AdjustSizeToCardCount();
            // Replaces the Color.Empty backgrounds set just above with the theme's colour.
            ThemeChanged();
            Localize();
            // From here until Dispose, every message the application dispatches passes through
            // PreFilterMessage, including messages for other windows, and the handlers decide from
            // the cursor position whether a card is involved.
            Application.AddMessageFilter(this);
        }
        public static List<PortfolioMetrics> ShowForSelection(List<PortfolioMetrics> portfolioMetrics)
        {
            AddMetricsForm form = new AddMetricsForm(portfolioMetrics);
            form.StartPosition = FormStartPosition.CenterParent;
            // Cards are added here and not in the constructor, so a caller that builds the form
            // directly must call PopulateCards itself.
            form.PopulateCards();
            DialogResult result = form.ShowDialog();
            // The result was read before Dispose, and SelectedMetrics is an auto-property, so it
            // can still be read afterwards.
            form.Dispose();
            if (result != DialogResult.OK)
            {
                // Cancelling or closing in any way other than CloseWithOk gives an empty list
                // rather than null.
                return new List<PortfolioMetrics>();
            }
            return form.SelectedMetrics;
        }
        public void PopulateCards()
        {
            foreach (PortfolioMetrics portfolioMetric in availableMetrics)
            {
                MetricCard card = new MetricCard(portfolioMetric);
                card.Size = new Size(170, 80);
                card.BackColor = Color.Red;
                cardsPanel.Controls.Add(card);
            }
        }
        public void Localize()
        {
            Text = Charting.Localization2.Translate("screen.PortfolioManagement.AddMethrics.Header");
            addButton.Text = Charting.Localization2.Translate("screen.PortfolioManagement.AddMethrics.Button.Add");
        }
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            cardsPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.AddMetricsScreen_BackColor;
            scrollablePanel.SetBackColor(AppContext2.Instance.ThemeColors.Colors.AddMetricsScreen_BackColor);
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            AdvancedButton obj = addButton;
            // InitializeComponent sets ClientSize before addButton is created, so this handler
            // runs once while the button is still null.
            if (obj != null)
            {
                // Centres the button horizontally, 16 pixels from the top of the bottom panel. For
                // example, a form 551 wide with the 148-wide button gives 275 - 74 - 2 = 199.
                obj.Location = new Point(base.Width / 2 - addButton.Width / 2 - 2, 16);
            }
        }
        /// <summary>
        /// Picks the form size from the number of metrics: 7 or more gives 551 by 372, 4 to 6 gives
        /// 551 by 288, 3 gives 551 by 198, 2 gives 378 by 198, and 1 gives 198 by 198. With zero
        /// metrics no branch matches, so the 800 by 450 client size from InitializeComponent stays.
        /// For example, 5 metrics fail the test against 7, pass the test against 4, and give a form
        /// 551 wide and 288 high.
        /// </summary>
        private void AdjustSizeToCardCount()
        {
            int num = availableMetrics.Count;
            int num2 = 7;
            int num3 = 4;
            int num4 = 3;
            int num5 = 2;
            int num6 = 1;
            int num7 = 551;
            int num8 = 378;
            int num9 = 198;
            int num10 = 372;
            int num11 = 288;
            int num12 = 198;
            if (num >= num2)
            {
                base.Height = num10;
                base.Width = num7;
            }
            else if (num >= num3)
            {
                base.Height = num11;
                base.Width = num7;
            }
            else if (num == num4)
            {
                base.Height = num12;
                base.Width = num7;
            }
            else if (num == num5)
            {
                base.Height = num12;
                base.Width = num8;
            }
            else if (num == num6)
            {
                base.Height = num12;
                base.Width = num9;
            }
        }
        /// <summary>
        /// Returning false lets every message go on to its normal target, so the filter only
        /// watches input and never consumes it.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
            case 513:
                ToggleCardSelection();
                break;
            case 512:
                UpdateHoveredCards();
                break;
            case 515:
                SelectCardUnderCursor();
                break;
            }
            return false;
        }
        /// <summary>
        /// Hit-testing uses the cursor position against the cards panel, so a press within the
        /// visible area of the scrollable panel toggles whichever card lies under that point.
        /// </summary>
        private void ToggleCardSelection()
        {
            MetricCard obj = cardsPanel.GetChildAtPoint(cardsPanel.PointToClient(Cursor.Position)) as MetricCard;
            if (obj != null && scrollablePanel.RectangleToScreen(scrollablePanel.ClientRectangle).Contains(Cursor.Position))
            {
                obj.IsSelected = !obj.IsSelected;
            }
        }
        /// <summary>
        /// When the cursor is over no card and neither Shift nor Control is held, hover is cleared
        /// from unselected cards. A card already in hoveredCards is skipped, so the Shift or
        /// Control selection applies only on the first move onto it, until it is removed from the
        /// list again.
        /// </summary>
        private void UpdateHoveredCards()
        {
            MetricCard obj = cardsPanel.GetChildAtPoint(cardsPanel.PointToClient(Cursor.Position)) as MetricCard;
            if (obj == null)
            {
                if ((ModifierKeys & Keys.Shift) != Keys.Shift && (ModifierKeys & Keys.Control) != Keys.Control)
                {
                    // Loops over a copy because items are removed from hoveredCards inside the
                    // loop, and removing from the list being enumerated would throw.
                    foreach (MetricCard item in new List<MetricCard>(hoveredCards))
                    {
                        // Selected cards keep their hover state and stay in the list.
                        if (!item.IsSelected)
                        {
                            item.IsHovered = false;
                            hoveredCards.Remove(item);
                        }
                    }
                }
            }
            else if (!hoveredCards.Contains(obj))
            {
                // Moving onto a card with Shift or Control held selects it; this path never
                // deselects.
                if ((ModifierKeys & Keys.Shift) == Keys.Shift || (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    obj.IsSelected = true;
                }
                obj.IsHovered = true;
                hoveredCards.Add(obj);
            }
        }
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            List<PortfolioMetrics> list = new List<PortfolioMetrics>();
            List<MetricCard> list2 = (from x in cardsPanel.Controls.OfType<MetricCard>()
                where x.IsSelected
                select x).ToList();
            // Sorting by Sequence makes the result order independent of both the order of clicks
            // and the order of cards in the panel.
            list2.Sort((MetricCard x, MetricCard y) => x.Sequence.CompareTo(y.Sequence));
            foreach (MetricCard item in list2)
            {
                list.Add(item.Metrics);
            }
            SelectedMetrics = list;
            // With no card selected, the dialog still closes with OK and returns an empty list.
            CloseWithOk();
        }
        private void SelectCardUnderCursor()
        {
            MetricCard obj = cardsPanel.GetChildAtPoint(cardsPanel.PointToClient(Cursor.Position)) as MetricCard;
            if (obj != null)
            {
                // Returns only the card under the cursor and ignores any other selected cards.
                SelectedMetrics = new List<PortfolioMetrics> { obj.Metrics };
                CloseWithOk();
            }
        }
        private void CloseWithOk()
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        protected override void Dispose(bool disposing)
        {
            // The filter is removed before base disposal even when disposing is false, so it does
            // not outlive the form.
            Application.RemoveMessageFilter(this);
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(800, 450);
            Text = "AddMetricsScreen";
            scrollablePanel = new AdvancedControls.AdvancedScrollablePanel();
            cardsPanel = new FlowLayoutPanel();
            bottomPanel = new Panel();
            addButton = new AdvancedButton();
            scrollablePanel.SuspendLayout();
            addButton.Style = AdvancedButtonStyle.Standard;
            addButton.TabIndex = 1;
            addButton.Location = new Point(0, 0);
            addButton.Width = 148;
            addButton.Height = 25;
            addButton.Click += OnAddButtonClick;
            bottomPanel.Controls.Add(addButton);
            bottomPanel.Dock = DockStyle.Bottom;
            bottomPanel.Height = 55;
            scrollablePanel.AutoScroll = true;
            scrollablePanel.GetContentControls().Add(cardsPanel);
            scrollablePanel.Dock = DockStyle.Fill;
            scrollablePanel.EnableScrollBars(true);
            scrollablePanel.Location = new Point(0, 0);
            scrollablePanel.Margin = new Padding(0);
            scrollablePanel.Name = "scrollablePanel";
            scrollablePanel.Size = new Size(150, 150);
            scrollablePanel.TabIndex = 0;
            cardsPanel.AutoSize = true;
            cardsPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            cardsPanel.Dock = DockStyle.Top;
            cardsPanel.Location = new Point(0, 0);
            cardsPanel.Margin = new Padding(0);
            cardsPanel.Name = "cardsPanel";
            cardsPanel.Padding = new Padding(11, 12, 0, 0);
            cardsPanel.Size = new Size(150, 8);
            cardsPanel.TabIndex = 3;
            cardsPanel.AllowDrop = true;
            base.Controls.Add(scrollablePanel);
            base.Controls.Add(bottomPanel);
            base.Name = "CardsListControl";
            scrollablePanel.ResumeLayout(performLayout: false);
            scrollablePanel.PerformLayout();
            base.ResumeLayout(performLayout: false);
        }
    }
}
