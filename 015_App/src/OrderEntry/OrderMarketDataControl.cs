/*
 * Shows live prices and the spread for one instrument, plus an optional VWAP row computed from
 * level 2 depth for the order volume. Setting Instrument or ShowVwap pairs UnsubscribeInstrument
 * with SubscribeInstrument, which registers for Quote1 events and, while showVwap is set, Quote2
 * events. newQuote only records the quote and raises the quoteDirty or vwapDirty flag, and
 * RequestRefresh raises vwapDirty. The actual redraw happens only when the owner calls
 * RefreshIfDirty. ArrangeLayout positions both rows and sets the control height. A click on either
 * row toggles ShowVwap, which resubscribes and redraws the VWAP row at once.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace OrderEntry
{
    public partial class OrderMarketDataControl : UserControl, IQuoteListener, ILocalizable, IThemeAware
    {
        /// <summary>
        /// Replaced only through the Instrument setter, so every subscription made on it is later
        /// undone on the same object.
        /// </summary>
        private Calendar.Instrument2 instrument;
        /// <summary>
        /// Latest level 1 quote. While it is null, UpdatePriceLabels shows the not-available text
        /// on both price labels and an empty spread.
        /// </summary>
        private Quote1Message lastQuote;

        public Calendar.Instrument2 Instrument
        {
            set
            {
                // UnsubscribeInstrument reads the instrument field, so it must run before the
                // field is replaced or the old instrument would keep this listener.
                UnsubscribeInstrument();
                instrument = value;
                // Cleared before subscribing because SubscribeInstrument passes the new
                // instrument's cached quote to newQuote, which stores it again when it is a
                // Quote1Message. With a null instrument nothing is subscribed and quoteDirty is
                // not raised.
                lastQuote = null;
                SubscribeInstrument();
                RequestRefresh();
            }
            get { return instrument; }
        }

        /// <summary>
        /// Every mouse handler checks this flag first, so when it is false hovering and clicking do
        /// nothing and the toggle button is hidden.
        /// </summary>
        public bool IsVwapPanelVisible
        {
            set
            {
                vwapPanelVisible = value;
                showVwapPanelButton.Visible = value;
            }
            get { return vwapPanelVisible; }
        }

        public bool IsHighlighted
        {
            set
            {
                highlighted = value;
                // Only true switches the fonts. Setting it back to false keeps the highlighted
                // fonts until ThemeChanged or ApplyFonts assigns them again. The flag also changes
                // the layout and the account choice in both update methods.
                if (value)
                {
                    sellPanel.Font = buyPanel.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_11_25px_bold;
                    spreadLabel.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_11_25px_bold;
                }
            }

            get { return highlighted; }
        }

        public bool ShowVwap
        {
            get { return showVwap; }
            set
            {
                // Only a real change acts, so repeated assignments never resubscribe. The
                // unsubscribe uses the old showVwap, which removes Quote2 only if it was added.
                // The subscribe uses the new value. The VWAP labels are then redrawn directly
                // instead of through vwapDirty.
                if (showVwap != value)
                {
                    UnsubscribeInstrument();
                    showVwap = value;
                    SubscribeInstrument();
                    showVwapChanged?.Invoke();
                    UpdateVwapLabels();
                }
            }
        }

        public OrderMarketDataControl(Calendar.IOrderProcessor orderProcessor)
        {
            // Set only so the field has a value during construction; it is overwritten after
            // InitializeComponent from the localization hidden-key check.
            vwapPanelVisible = true;
            InitializeComponent();
            this.orderProcessor = orderProcessor;

            priceProcessor = new PriceProcessor();

            sellPanel.MouseEnter += OnPanelMouseEnter;
            buyPanel.MouseEnter += OnPanelMouseEnter;

            // отображать или нет кнопку показа/скрытия вместе с панелью vwap в зависимости от настроек
            showVwapPanelButton.Visible = vwapPanelVisible = !Localization.Localizer.IsHidden("panel.newOrderEntry.showVWPPanel");

            // ThemeChanged fills defaultBackColor, hoverBackColor and hoverCursor, which the mouse
            // handlers use. Localize fills notAvailableText, which UpdatePriceLabels needs. Both
            // therefore run before any event can arrive.
            ThemeChanged();
            Localize();

            mainInfoPanel.MouseEnter += OnPanelMouseEnter;
            mainInfoPanel.MouseLeave += OnPanelMouseLeave;
            mainInfoPanel.MouseDown += OnPanelMouseDown;

            // Child controls receive the mouse events over their area instead of the panel, so
            // each child gets the handlers. showVwapPanelButton is a child of mainInfoPanel, which
            // is why every handler tests for it.
            foreach (Control control in mainInfoPanel.Controls.OfType<Control>())
            {
                control.MouseEnter += OnPanelMouseEnter;
                control.MouseLeave += OnPanelMouseLeave;
                control.MouseDown += OnPanelMouseDown;
            }

            additionalInfoPanel.MouseEnter += OnPanelMouseEnter;
            additionalInfoPanel.MouseLeave += OnPanelMouseLeave;
            additionalInfoPanel.MouseDown += OnPanelMouseDown;

            foreach (Control control in additionalInfoPanel.Controls.OfType<Control>())
            {
                control.MouseEnter += OnPanelMouseEnter;
                control.MouseLeave += OnPanelMouseLeave;
                control.MouseDown += OnPanelMouseDown;
            }
        }

        /// <summary>
        /// A click anywhere on either row, the toggle button included, flips ShowVwap. A click on
        /// the button redraws it with the hover image for the new state. A click inside the VWAP
        /// row returns mainInfoPanel to its default color and leaves additionalInfoPanel colored.
        /// </summary>
        private void OnPanelMouseDown(object sender, MouseEventArgs e)
        {
            if (IsVwapPanelVisible)
            {
                Control control = sender as Control;

                ShowVwap = !ShowVwap;

                if (control == showVwapPanelButton)
                {
                    UpdateVwapButtonImage(true);
                }
                else if (sender == additionalInfoPanel || additionalInfoPanel.Controls.OfType<Control>()
                                               .Any(c => c == sender))
                {
                    mainInfoPanel.BackColor = defaultBackColor;
                }
            }
        }

        /// <summary>
        /// Leaving the button only restores its non-hover image. Leaving any other control resets
        /// both rows. Moving between two children fires Leave and then Enter, so the hover color
        /// comes back at once.
        /// </summary>
        private void OnPanelMouseLeave(object sender, EventArgs e)
        {
            if (IsVwapPanelVisible)
            {
                if (sender as Control == showVwapPanelButton)
                {
                    UpdateVwapButtonImage(false);
                }
                else
                {
                    mainInfoPanel.BackColor = defaultBackColor;
                    additionalInfoPanel.BackColor = defaultBackColor;
                }
            }
        }

        /// <summary>
        /// The button keeps the default cursor and does not color the rows. Any other control gets
        /// the theme's hover cursor, and both rows take the hover color together, so they react as
        /// one area.
        /// </summary>
        private void OnPanelMouseEnter(object sender, EventArgs e)
        {
            if (IsVwapPanelVisible)
            {
                Control control = sender as Control;
                if (control == showVwapPanelButton)
                {
                    UpdateVwapButtonImage(true);
                    control.Cursor = Cursors.Default;
                    return;
                }
                if (control != null)
                {
                    control.Cursor = hoverCursor;
                }

                mainInfoPanel.BackColor = hoverBackColor;
                additionalInfoPanel.BackColor = hoverBackColor;
            }
        }

        /// <summary>
        /// Fills the VWAP row. Any failure inside the calculation is swallowed, and the labels then
        /// show "-".
        /// </summary>
        private void UpdateVwapLabels()
        {
            // Because && binds tighter than ||, this reads as (mode is neither 10031 nor 10030) or
            // priceProcessor.Mode is 10010. Either case puts "-" on all three labels. For example,
            // mode 10031 with priceProcessor.Mode 10010 still shows "-".
            if ((orderProcessor.GetOrderMode() != 10031) && (orderProcessor.GetOrderMode() != 10030) || (priceProcessor.Mode == 10010))
            {
                vwapSellValue.Text = vwapBuyValue.Text = vwapSpread.Text = "-";
                return;
            }

            try
            {
                Calendar.Instrument2 quotableEntity = instrument;
                // Uses the account manager's current account when the control is highlighted, when
                // the order processor has an account id, or when no account is set. Otherwise it
                // uses the account field. UpdatePriceLabels applies the same rule.
                Account selectedAccount = highlighted || !string.IsNullOrEmpty(orderProcessor.GetAccountId()) || account == null
                    ? AppContext2.AppContext.CurrentUser().AccountManager.GetCurrentAccountInfo().Account
                    : account;
                // Without an instrument, ask and bid become NaN before IsNaNOrZero is applied.
                double ask = quotableEntity?.Level1.getAsk(selectedAccount) ?? double.NaN;
                double bid = quotableEntity?.Level1.getBid(selectedAccount) ?? double.NaN;
                double buyPrice = ask.IsNaNOrZero(0);
                double sellPrice = bid.IsNaNOrZero(0);

                // These stay empty when any level 2 step below finds nothing. For example, with no
                // DataCache on the buy side, the buy label and the spread stay empty and only the
                // sell label gets "-" from the side blanking further down.
                string vwapBuyPriceText = "";
                string vwapSellPriceText = "";
                string diffText = "";
                var level2Cache = quotableEntity?.DataCache;
                if (level2Cache != null && level2Cache.Level2SnapshotCache() != null)
                {
                    // Looks up the snapshot for the routing instrument id first and falls back to
                    // the default snapshot item.
                    var level2Data = level2Cache.Level2SnapshotCache().GetLevel2SnapshotCacheItem(level2Cache.RoutingInstrumentId()) ?? 
                                     level2Cache.Level2SnapshotCache().GetDefaultLevel2SnapshotCacheItem();
                    if (level2Data != null)
                    {
                        if (quotableEntity != null)
                        {
                            var level2Cash = level2Data.GetLevel2Cash(quotableEntity.InstrumentDescription);
                            if (level2Cash != null)
                            {
                                // The order volume from priceProcessor. With the lot multiplier
                                // setting on, it is scaled by LotSize: volume 2 with LotSize 1000
                                // sends 2000 to CalculateVwap.
                                double volume = (double)priceProcessor.Volume;
                                if (AppContext2.AppContext.CurrentUser().GetSettings().IsLotMultiplierEnabled())
                                {
                                    //volume в лотах если включен множитель лота
                                    volume *= quotableEntity.LotSize;
                                }

                                var directionInfo = level2Cash.GetDirectionInfo(selectedAccount);
                                var oppDirectionInfo = level2Cash.GetOppositeDirectionInfo(selectedAccount);

                                // In mode 10030 the overload that takes priceProcessor.Price and a
                                // direction flag is used. Otherwise the overload that takes only
                                // the volume is used. After the swap below, in mode 10030
                                // vwapBuyPrice holds the directionInfo result computed with
                                // orderDirectionIsBUY false.
                                double vwapBuyPrice = orderProcessor.GetOrderMode() == 10030
                                    ? oppDirectionInfo.CalculateVwap(volume, priceProcessor.Price, orderDirectionIsBUY: true)
                                    : directionInfo.CalculateVwap(volume);
                                double vwapSellPrice = orderProcessor.GetOrderMode() == 10030
                                    ? directionInfo.CalculateVwap(volume, priceProcessor.Price, orderDirectionIsBUY: false)
                                    : oppDirectionInfo.CalculateVwap(volume);
                                if (orderProcessor.GetOrderMode() == 10030)
                                {
                                    (vwapBuyPrice, vwapSellPrice) = (vwapSellPrice, vwapBuyPrice);
                                }

                                // A VWAP of exactly zero is shown as "-". Other values are
                                // formatted with the instrument's price precision.
                                vwapBuyPriceText = vwapBuyPrice != 0 ? quotableEntity.formatPricePrecision(vwapBuyPrice) : "-";
                                vwapSellPriceText = vwapSellPrice != 0 ? quotableEntity.formatPricePrecision(vwapSellPrice) : "-";

                                // The spread compares the level 1 price with the VWAP of the
                                // active side: bid against the sell VWAP on the sell side, ask
                                // against the buy VWAP otherwise.
                                var usableBuyPrice = priceProcessor.IsSellSide ? sellPrice : buyPrice;
                                var usableSellPrice = priceProcessor.IsSellSide ? vwapSellPrice : vwapBuyPrice;

                                var pipsSize = quotableEntity.PipsSize;
                                // The pipsSize check prevents a division by zero. Any price that
                                // is not positive, NaN included since NaN > 0 is false, gives "-".
                                if (pipsSize != 0 && usableBuyPrice > 0 && usableSellPrice > 0)
                                {
                                    // The difference is rounded to the instrument precision and
                                    // divided by the pip size. For example, ask 1.10050 against
                                    // VWAP 1.10030, precision 5 and pip size 0.0001 gives 0.0002 /
                                    // 0.0001 = 2, shown as "2".
                                    var diffPrice = Math.Round((decimal)(usableBuyPrice - usableSellPrice), quotableEntity.getPrecision()) / pipsSize;
                                    diffText = Math.Abs((double)diffPrice).ToString();
                                }
                                else
                                {
                                    diffText = "-";
                                }
                            }
                        }
                    }
                }

                // Only the active side keeps its VWAP text; the other side always shows "-", even
                // when level 2 data is missing.
                if (priceProcessor.IsSellSide)
                {
                    vwapBuyPriceText = "-";
                }
                else
                {
                    vwapSellPriceText = "-";
                }

                vwapSellValue.Text = vwapSellPriceText;
                vwapBuyValue.Text = vwapBuyPriceText;
                vwapSpread.Text = diffText;
            }
            catch
            {
                // Any exception from the lookups or the calculation leaves "-" on all three
                // labels.
                vwapSellValue.Text = vwapBuyValue.Text = vwapSpread.Text = "-";
            }
        }

        public void newQuote(QuoteMessage message)
        {
            // A message is dropped only when both its TradableId and its QuoteRouteId differ from
            // the instrument's. A match on either one lets it through.
            if (message != null && instrument != null
                                && message.TradableId != instrument.TradableId
                                && message.QuoteRouteId != instrument.QuoteRouteId)
            {
                // not mine - ignore!
                return;
            }

            // A null message or an unset instrument clears the stored quote. The next refresh then
            // shows the not-available text.
            if (message == null || instrument == null)
            {
                lastQuote = null;
                quoteDirty = true;
                return;
            }

            // Depth updates only mark the VWAP row dirty. Level 1 quotes are stored for
            // UpdatePriceLabels. Any other message type changes nothing.
            if (message is Quote2Message)
            {
                RequestRefresh();
            }
            else if (message is Quote1Message)
            {
                lastQuote = message as Quote1Message;
                quoteDirty = true;
            }
        }

        /// <summary>
        /// Moves y past the main row plus a 10 px gap, and past the VWAP row when it is shown. For
        /// example, y = 100 becomes 140, or 165 with the VWAP row. panelW uses integer division, so
        /// controlW 290 gives 96.
        /// </summary>
        public void ArrangeLayout(int x, ref int y, int width, int controlW, int leftBorder, bool showVWAP)
        {
            Location = new Point(x, y);
            Width = width;

            // отступ между панелью со спредом и выбором размера
            int panelsSpace = 10;
            int panelW = controlW / 3;
            mainInfoPanel.Bounds = new Rectangle(0, 0, width, 30);
            y += mainInfoPanel.Height + panelsSpace;

            // Highlighted mode starts the left label at -9 and widens it. For example, with panelW
            // 96 and leftBorder 5, the normal layout gives buyPanel x 3 and width 102 (right edge
            // 105), spreadLabel at 105 with width 56 (right edge 161), and sellPanel at 161 with
            // width 111.
            if (highlighted)
            {
                buyPanel.Bounds = new Rectangle(-9, 3, panelW + leftBorder + 25, 20);
                spreadLabel.Bounds = new Rectangle(buyPanel.Right, buyPanel.Top + 2, panelW - 38, 20);
            }
            else
            {
                buyPanel.Bounds = new Rectangle(3, 3, panelW + leftBorder + 1, 20);
                spreadLabel.Bounds = new Rectangle(buyPanel.Right, 9, panelW - 40, 18);
            }

            sellPanel.Bounds = new Rectangle(spreadLabel.Right, 3, panelW + 10 + leftBorder, 20);

            // One-pixel separators sit exactly on the label boundaries, so the VWAP separators
            // below can reuse their Left values.
            leftPriceSeparator.Bounds = new Rectangle(buyPanel.Right, 1, 1, 30);
            rightPriceSeparator.Bounds = new Rectangle(spreadLabel.Right, 1, 1, 30);

            // Centers the 19 px wide button between the separators. With the example above, (105 +
            // 161 - 19) / 2 = 123. BringToFront keeps it drawn above the labels.
            showVwapPanelButton.Location = new Point((leftPriceSeparator.Location.X + rightPriceSeparator.Location.X - 19) / 2, 0);
            showVwapPanelButton.BringToFront();

            mainInfoPanel.Visible = true;
            UpdateVwapButtonImage();

            // The row appears only when both the caller's flag and the control's own showVwap are
            // true. Otherwise the height is 34 and y is not advanced for the VWAP row.
            if (!showVWAP || !showVwap)
            {
                Height = 34;
                additionalInfoPanel.Visible = false;
                return;
            }

            Height = 59;
            additionalInfoPanel.Bounds = new Rectangle(mainInfoPanel.Left, mainInfoPanel.Bottom, mainInfoPanel.Width, 25);
            y += additionalInfoPanel.Height;

            // The Arabic layout swaps the VWAP buy and sell columns, matching the swapped buy and
            // sell colors in ThemeChanged.
            if (Utils.isArabic)
            {
                vwapBuyValue.Bounds = new Rectangle(spreadLabel.Right, 2, sellPanel.Width, 20);
                vwapSellValue.Bounds = new Rectangle(buyPanel.Left, 2, buyPanel.Width, 20);
            }
            else
            {
                vwapBuyValue.Bounds = new Rectangle(buyPanel.Left, 2, buyPanel.Width, 20);
                vwapSellValue.Bounds = new Rectangle(spreadLabel.Right, 2, sellPanel.Width, 20);
            }

            vwapSpread.Bounds = new Rectangle(buyPanel.Right, 2, spreadLabel.Width, 20);

            leftVwapSeparatorPanel.Bounds = new Rectangle(leftPriceSeparator.Left, 0, 1, 23);
            rightVwapSeparatorPanel.Bounds = new Rectangle(rightPriceSeparator.Left, 0, 1, 23);

            additionalInfoPanel.Visible = true;
        }

        /// <summary>
        /// Only raises the flag; the VWAP row is recalculated on the next RefreshIfDirty.
        /// </summary>
        public void RequestRefresh()
        {
            vwapDirty = true;
        }

        /// <summary>
        /// Each flag is cleared after its update. The VWAP labels change synchronously here. The
        /// price labels are posted through BeginInvoke and change later on InvokeTarget's thread.
        /// </summary>
        public void RefreshIfDirty()
        {
            if (vwapDirty)
            {
                UpdateVwapLabels();
                vwapDirty = false;
            }

            if (quoteDirty)
            {
                // refresh prices & spread labels
                UpdatePriceLabels();
                quoteDirty = false;
            }
        }

        /// <summary>
        /// Builds the price texts and spread and hands them to SetPriceTexts through BeginInvoke on
        /// InvokeTarget, rather than setting the labels directly.
        /// </summary>
        private void UpdatePriceLabels()
        {
            Calendar.Instrument2 quoteEntity = instrument;
            Account selectedAccount = highlighted || !string.IsNullOrEmpty(orderProcessor.GetAccountId()) || account == null
                ? AppContext2.AppContext.CurrentUser().AccountManager.GetCurrentAccountInfo().Account
                : account;
            string buyText = null;
            string sellText = null;
            //quote == null
            if (lastQuote == null)
            {
                Ui2.ComboHelper.InvokeTarget.BeginInvoke(new PriceUpdateDelegate(SetPriceTexts), notAvailableText, notAvailableText, "");
                return;
            }

            // quote is not null
            if (lastQuote != null)
            {
                // A valid raw price is adjusted per account and instrument by AskSpread or
                // BidSpread. NaN passes through unchanged and becomes the not-available text
                // below.
                double ask = !double.IsNaN(lastQuote.Ask)
                    ? lastQuote.AskSpread(selectedAccount, quoteEntity)
                    : lastQuote.Ask;
                double bid = !double.IsNaN(lastQuote.Bid)
                    ? lastQuote.BidSpread(selectedAccount, quoteEntity)
                    : lastQuote.Bid;

                buyText = !double.IsNaN(bid)
                    ? quoteEntity.formatPrice(bid, true).ToString()
                    : notAvailableText;
                sellText = !double.IsNaN(ask)
                    ? quoteEntity.formatPrice(ask, true).ToString()
                    : notAvailableText;
                // The spread text comes from the instrument's level 1 data for the chosen account,
                // not from the two prices formatted above.
                Ui2.ComboHelper.InvokeTarget.BeginInvoke(new PriceUpdateDelegate(SetPriceTexts), buyText, sellText, quoteEntity.Level1.strSpread(selectedAccount, out var buySell));
            }
        }

        /// <summary>
        /// Assigns localized tooltip texts to the price, spread and VWAP labels. SetPriceTexts
        /// replaces the tooltips of spreadLabel, buyPanel and sellPanel with the displayed values.
        /// </summary>
        private void SetToolTips()
        {
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(sellPanel, Localization.Localizer.GetString("panel.newOrderEntry.BuyPrice"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(spreadLabel, Localization.Localizer.GetString("panel.newOrderEntry.Spread"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(vwapSpread, Localization.Localizer.GetString("panel.newOrderEntry.VwapSpread"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(buyPanel, Localization.Localizer.GetString("panel.newOrderEntry.SellPrice"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(vwapSellValue, Localization.Localizer.GetString("panel.newOrderEntry.vwapBuyLabel.ToolTip"), false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(vwapBuyValue, Localization.Localizer.GetString("panel.newOrderEntry.vwapSellLabel.ToolTip"), false, false);
        }

        /// <summary>
        /// Метод перерисовки картинки для кнопки вызова панели VWAP
        /// </summary>
        /// <param name="hover">кнопка hover или нет</param>
        private void UpdateVwapButtonImage(bool hover = false)
        {
            // The image follows ShowVwap: the collapse image while the VWAP row is on, the expand
            // image while it is off. The hover variant also uses the border color as the
            // background.
            if (hover)
            {
                showVwapPanelButton.BackgroundImage = ShowVwap ? AppContext2.ButtonImages.VwapCollapseHover : AppContext2.ButtonImages.VwapExpandHover;
                showVwapPanelButton.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.OeMarketDataControl_ShowVwapPanel_BorderColor;
            }
            else
            {
                showVwapPanelButton.BackgroundImage = ShowVwap ? AppContext2.ButtonImages.VwapCollapse : AppContext2.ButtonImages.VwapExpand;
                showVwapPanelButton.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.TableHeaderBackColor;
            }
        }

        /// <summary>
        /// Registers for Quote1 events. It then feeds the last combined quote straight into
        /// newQuote, so quoteDirty is raised without waiting for the next tick.
        /// </summary>
        private void SubscribeInstrument()
        {
            if (instrument == null)
            {
                return;
            }

            // subscribe for new quote feeds from the entity
            instrument?.SubscribeListener(this, AppContext2.QuoteEvent.Quote1);
            newQuote(instrument.GetLastQuote(QuoteValid.COMBINED));

            // Depth events are needed only to recompute the VWAP, so Quote2 is added only while
            // showVwap is on.
            if (showVwap)
            {
                instrument?.SubscribeListener(this, AppContext2.QuoteEvent.Quote2);
            }
        }

        /// <summary>
        /// Mirrors SubscribeInstrument. It relies on showVwap still holding the value it had at
        /// subscribe time, which is why ShowVwap unsubscribes before changing the field.
        /// </summary>
        private void UnsubscribeInstrument()
        {
            // unsubscribe from the quotable entity
            instrument?.UnsubscribeListener(this, AppContext2.QuoteEvent.Quote1);

            if (showVwap)
            {
                instrument?.UnsubscribeListener(this, AppContext2.QuoteEvent.Quote2);
            }
        }

        /// <summary>
        /// Target of the BeginInvoke calls in UpdatePriceLabels. Each tooltip repeats the text now
        /// displayed.
        /// </summary>
        private void SetPriceTexts(string resultBuy, string resultSell, string spreadText)
        {
            buyPanel.Text = resultBuy;
            sellPanel.Text = resultSell;
            spreadLabel.Text = spreadText;

            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(spreadLabel, spreadText, false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(buyPanel, buyPanel.Text, false, false);
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(sellPanel, sellPanel.Text, false, false);
        }

        protected override void Dispose(bool disposing)
        {
            // Removes this listener from the instrument before the controls are released, so
            // newQuote is not called on a disposed control.
            UnsubscribeInstrument();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads every color from the current palette. It stores defaultBackColor, hoverBackColor
        /// and hoverCursor for the mouse handlers. The separators get the info-area background,
        /// with their line drawn by the left border. ApplyFonts runs last, so its fonts replace the
        /// 15 px bold set at the top for the price and spread labels.
        /// </summary>
        public void ThemeChanged()
        {
            spreadLabel.Font = sellPanel.Font = buyPanel.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_15px_bold;
            vwapSellValue.Font = vwapBuyValue.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_11_25px_regular;
            mainInfoPanel.TopBorder.SetColor(AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
            mainInfoPanel.TopBorder.ShadowColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;
            mainInfoPanel.BottomBorder.SetColor(AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor);
            mainInfoPanel.BottomBorder.ShadowColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor;
            mainInfoPanel.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            defaultBackColor = AppContext2.ThemeManager.Current2().ThemePalette.OeMarketDataControl_Default_BackC;
            hoverBackColor = AppContext2.ThemeManager.Current2().ThemePalette.OeMarketDataControl_Hover_BackC;
            additionalInfoPanel.BottomBorder.SetColor(AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor);
            additionalInfoPanel.BottomBorder.ShadowColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor;
            additionalInfoPanel.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            vwapBuyValue.CustomForeColor = AppContext2.ThemeManager.Current2().ThemePalette.BuyColor;
            vwapSellValue.CustomForeColor = AppContext2.ThemeManager.Current2().ThemePalette.SellColor;

            Color buttonBorderColor = AppContext2.ThemeManager.Current2().ThemePalette.OeMarketDataControl_ShowVwapPanel_BorderColor;
            showVwapPanelButton.BottomBorder.SetColor(buttonBorderColor);
            showVwapPanelButton.RightBorder.SetColor(buttonBorderColor);
            showVwapPanelButton.TopBorder.SetColor(buttonBorderColor);
            showVwapPanelButton.LeftBorder.SetColor(buttonBorderColor);

            Color separatorColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;
            leftVwapSeparatorPanel.LeftBorder.SetColor(separatorColor);
            leftPriceSeparator.LeftBorder.SetColor(separatorColor);
            rightVwapSeparatorPanel.LeftBorder.SetColor(separatorColor);
            rightPriceSeparator.LeftBorder.SetColor(separatorColor);

            Color infoAreaColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            leftVwapSeparatorPanel.BackColor = rightVwapSeparatorPanel.BackColor = infoAreaColor;
            leftPriceSeparator.BackColor = rightPriceSeparator.BackColor = infoAreaColor;

            hoverCursor = AppContext2.ThemeManager.Current2().ThemePalette.GetCursor(AppContext2.ThemeManager.Current2().ThemePalette.Chart_BilletHoverCursor);

            buyPanel.ForeColor = Utils.isArabic ? AppContext2.ThemeManager.Current2().ThemePalette.SellColor : AppContext2.ThemeManager.Current2().ThemePalette.BuyColor;
            sellPanel.ForeColor = Utils.isArabic ? AppContext2.ThemeManager.Current2().ThemePalette.BuyColor : AppContext2.ThemeManager.Current2().ThemePalette.SellColor;

            UpdateVwapButtonImage();
            ApplyFonts();
        }

        /// <summary>
        /// Must run before the first UpdatePriceLabels, which reads notAvailableText.
        /// </summary>
        public void Localize()
        {
            AppSettings.ToolTipHelper.ToolTipService().SetToolTip(showVwapPanelButton, Localization.Localizer.GetString("panel.newOrderEntry.showVWPPanel"), false, false);

            notAvailableText = Localization.Localizer.GetString("general.N_A");
        }

        /// <summary>
        /// Uses the smaller fonts when the Windows version string contains "8". A null version
        /// string picks the larger fonts. Either branch replaces fonts set by IsHighlighted.
        /// </summary>
        public void ApplyFonts()
        {
            if (Utils.WindowsVersion?.Contains("8") ?? false)
            {
                sellPanel.Font = buyPanel.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_15px_regular;
                spreadLabel.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold;
            }
            else
            {
                sellPanel.Font = buyPanel.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_17_5px_regular;
                spreadLabel.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_15px_bold;
            }
        }
    }
}
