/*
 * Shows three side-by-side panels: the account's current margin figures, the same figures adjusted
 * for the analysed paper positions, and the summed greeks of those papers. Every paper, order and
 * position event from the option trader's paper position cache ends in UpdateAnalyzedPaperTotals,
 * which recalculates the greeks at once. Unless the change came from a quote, it also sets
 * _refreshPending. The main form's GUI tick then calls RefreshAccountTotals when that flag is set
 * or more than 30 seconds have passed, so the margin aggregation runs once per tick rather than
 * once per event. Handlers added in the constructor are removed again in Dispose, and LayoutPanels
 * resizes the columns whenever the control is resized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using InfoLabels;
using Instruments2;
using PricingLibrary;
using Resources;

namespace OrderEntry2
{
    // The option trader's model; the bare name is also the namespace OptionTrader (OptionTrader/Ui).
    using OptionTrader = PricingLibrary.OptionTrader;
    using Paper = Trading.Orders.PaperOrder;
    // The analysed paper positions (the option trader's PositionCache.GetPapers() list).
    using PaperPositionItem = Trading.Orders.PaperOrder;
    using PaperPositionHandler = Trading.Orders.PaperHandler;
    using PaperChangedHandler = Trading.Orders.PaperQuoteHandler;
    using DataEventHandler = TradeHistory.OrderEventHandler;
    using IOrderPosition = OrderTypes.PositionBase;
    // The papers' margin sums (OptionPaperAggregator.cs; OrderEntry.PositionAggregator is the
    // positions panel's aggregator, another thing).
    using PositionAggregator = OrderEntry2.OptionPaperAggregator;

    /// <summary>
    /// Information control for option trader control
    /// </summary>
    public class OptionTraderInfoControl : UserControl, IThemeable
    {
        /// <summary>
        /// Supplies the account, the underlying and the paper position cache to every refresh;
        /// Dispose sets it to null once the cache's handlers are removed.
        /// </summary>
        private OptionTrader _optionTrader;
        /// <summary>
        /// Result of the latest aggregation of active papers, replaced on each RefreshAccountTotals
        /// call; when it comes back null the analysed labels show "---".
        /// </summary>
        private PositionAggregator _aggregator;
        /// <summary>
        /// Time of the last tick-driven margin refresh; starting it at construction means that,
        /// with no pending change, the first periodic refresh comes only after 30 seconds.
        /// </summary>
        private DateTime _lastRefresh;
        /// <summary>
        /// Dirty flag set by non-quote paper changes and by MarkRefreshPending, and cleared at the
        /// start of RefreshAccountTotals.
        /// </summary>
        private bool _refreshPending;
        private IContainer components;

        /// <summary>
        /// Each of the three columns is a left-docked panel holding a 25-pixel top bar with a
        /// description label, above an info area with four value labels arranged in two rows of
        /// two.
        /// </summary>
        private GroupPanel portfolioPanel;
        private GroupPanel availablePanel;
        private GroupPanel greeksPanel;
        private GroupPanel groupBarPortfolioContent;
        private GroupPanel groupBarAvailableContent;
        private GroupPanel groupBarGreeksContent;
        private GroupPanel groupBarPortfolio;
        private GroupPanel groupBarAvailable;
        private GroupPanel groupBarGreeks;
        private GroupPanel groupBarPortfolioInfo;
        private GroupPanel groupBarAvailableInfo;
        private GroupPanel groupBarGreeksInfo;
        private AdvancedLabel portfolioDescLbl;
        private ValueLabel portfolioAvailableLbl;
        private ValueLabel portfolioInitReqLbl;
        private ValueLabel portfolioBuyingPowerLbl;
        private ValueLabel portfolioMaintReqLbl;
        private AdvancedLabel analyzedDescLbl;
        private ValueLabel analyzedAvailableLbl;
        private ValueLabel analyzedInitReqLbl;
        private ValueLabel analyzedBuyingPowerLbl;
        private ValueLabel analyzedMaintReqLbl;
        private AdvancedLabel greeksDescLbl;
        private ValueLabel deltaLbl;
        private ValueLabel gammaLbl;
        private ValueLabel vegaLbl;
        private ValueLabel thetaLbl;

        public OptionTraderInfoControl(OptionTrader optionTrader)
        {
            _lastRefresh = DateTime.Now;

            // Must run before the cache handlers are attached below, because every handler ends up
            // writing to the labels it creates.
            InitializeComponent();

            DoubleBuffered = true;
            _optionTrader = optionTrader;

            // Added and removed papers use the one-argument overload and always count as non-quote
            // changes; PaperUpdated uses the two-argument overload so a quote-driven update
            // recalculates only the greeks.
            optionTrader.PaperPositionCache.PaperAdded += new PaperPositionHandler(OnPaperChanged);
            optionTrader.PaperPositionCache.PaperUpdated += new PaperChangedHandler(OnPaperChanged);
            optionTrader.PaperPositionCache.PaperRemoved += new PaperPositionHandler(OnPaperChanged);
            optionTrader.PaperPositionCache.Refreshed += new RefreshHandler(OnPapersUpdated);

            // All order and position events share OnOrderPositionChanged, which ignores its
            // arguments and treats each event as a non-quote change that marks the margins for the
            // next tick.
            optionTrader.PaperPositionCache.OrderTracked += new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(OnOrderPositionChanged);
            optionTrader.PaperPositionCache.PositionOpened += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(OnOrderPositionChanged);
            optionTrader.PaperPositionCache.AddPositionChangedHandler(new Action<TradeHistory.DataCache2, OrderTypes.Position2>(OnOrderPositionChanged));
            optionTrader.PaperPositionCache.OrderCancelled += new DataEventHandler(OnOrderPositionChanged);
            optionTrader.PaperPositionCache.PositionClosed += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(OnOrderPositionChanged);
            optionTrader.PaperPositionCache.PositionClosed += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(OnOrderPositionChanged);

            // The main form's GUI tick drives the throttled margin refresh, so the main form
            // instance must already exist when this control is built.
            Screens.MainForm.Instance.GuiTick1 += new RefreshHandler(OnGuiTick);
        }

        /// <summary>
        /// Example: a paper change sets the flag, and the next tick recalculates the margins; with
        /// no changes the refresh still runs on the first tick more than 30 seconds after the
        /// previous one.
        /// </summary>
        private void OnGuiTick()
        {
            if (_refreshPending || (DateTime.Now - _lastRefresh).TotalSeconds > 30)
            {
                _lastRefresh = DateTime.Now;
                RefreshAccountTotals();
            }
        }

        /// <summary>
        /// Public alternative to RefreshAccountTotals that fills only the two first-row portfolio
        /// labels, directly from the account balance. It returns without changes when there is no
        /// account or default balance. Example: BalancePlusAllRisks 10000, maintenance margin 2500
        /// and 500 blocked for orders give 7000 in the right-hand label, formatted with
        /// formatTruncatePrice.
        /// </summary>
        public void UpdatePortfolioDisplay()
        {
            Account account = _optionTrader.GetAccount();

            AssetBalance balance = account?.assetBalanceDefault;

            if (balance == null)
            {
                return;
            }

            var available = account.assetBalanceDefault.AvailableMargin;

            var margin = account.BalancePlusAllRisks - (balance.MaintanceMargin +
                                                        balance.BlockedForOrders);

            var availableString = "";
            var marginString = "";

            availableString = account.assetBalanceDefault.formatTruncatePrice(available);

            marginString = account.assetBalanceDefault.formatTruncatePrice(margin);

            // Comparing the formatted strings with what the labels already show skips both the
            // label update and the synchronous Refresh when nothing changed.
            if (Visible)
            {
                // only if  visible

                if (availableString != portfolioAvailableLbl.GetValue() || marginString != portfolioBuyingPowerLbl.GetValue())
                {
                    portfolioAvailableLbl.SetValue(availableString);
                    portfolioBuyingPowerLbl.SetValue(marginString);

                    Refresh();
                }
            }

        }

        /// <summary>
        /// One handler can serve the protective-order, position and cancellation events because its
        /// second parameter is their shared base type; the argument itself is not used.
        /// </summary>
        private void OnOrderPositionChanged(TradeHistory.DataCache2 sender, IOrderPosition baseOrderPosition)
        {
            OnPapersUpdated(false);
        }

        protected override void Dispose(bool disposing)
        {
            // Removing a newly created delegate works because delegate equality compares target
            // and method, not the instance.
            Screens.MainForm.Instance.GuiTick1 -= new RefreshHandler(OnGuiTick);

            var cacheQuote = _optionTrader?.PaperPositionCache;

            // Because _optionTrader is set to null inside this block, a second Dispose call skips
            // the cache unsubscription.
            if (cacheQuote != null)
            {
                cacheQuote.PaperAdded -= new PaperPositionHandler(OnPaperChanged);
                cacheQuote.PaperUpdated -= new PaperChangedHandler(OnPaperChanged);
                cacheQuote.PaperRemoved -= new PaperPositionHandler(OnPaperChanged);
                cacheQuote.Refreshed -= new RefreshHandler(OnPapersUpdated);
                cacheQuote.OrderTracked -= new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(OnOrderPositionChanged);
                cacheQuote.PositionOpened -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(OnOrderPositionChanged);
                cacheQuote.RemovePositionChangedHandler(new Action<TradeHistory.DataCache2, OrderTypes.Position2>(OnOrderPositionChanged));
                cacheQuote.OrderCancelled -= new DataEventHandler(OnOrderPositionChanged);
                cacheQuote.PositionClosed -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(OnOrderPositionChanged);
                cacheQuote.PositionClosed -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(OnOrderPositionChanged);

                _optionTrader = null;
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnPaperChanged(Paper paper)
        {
            OnPapersUpdated(false);
        }

        private void OnPaperChanged(Paper paper, bool byQuote)
        {
            OnPapersUpdated(byQuote);
        }

        /// <summary>
        /// Recalculates all eight margin labels and runs only from the GUI tick. The flag is
        /// cleared first, so an early return or an exception still uses up the pending request.
        /// Without a cache or an underlying it returns and leaves every label as it was.
        /// </summary>
        private void RefreshAccountTotals()
        {
            try
            {
                _refreshPending = false;

                if (_optionTrader.PaperPositionCache == null)
                {
                    return;
                }

                if (_optionTrader.GetUnderlying() == null)
                {
                    return;
                }

                var paperPositions =
                        _optionTrader.PaperPositionCache.ActivePapers;

                var account = _optionTrader.GetAccount();

                // Takes a copy of the active papers as an array before handing them to the
                // aggregator.
                PaperPositionItem[] items = paperPositions.ToArray();

                _aggregator = PositionAggregator.Aggregate(items, (byte)1);

                // In this case only the analysed column is blanked; the portfolio labels keep
                // whatever they showed before.
                if (_aggregator == null || account == null || account.assetBalanceDefault == null)
                {
                    analyzedMaintReqLbl.SetValue("---");
                    analyzedBuyingPowerLbl.SetValue("---");
                    analyzedInitReqLbl.SetValue("---");
                    analyzedAvailableLbl.SetValue("---");
                    return;
                }

                // The portfolio column is filled from the account values that Utils formats for
                // each asset field, separately from the aggregator.
                portfolioAvailableLbl.SetValue(
                    Utils.FormatAssetValue(AssetField.AvailableMargin, account, account.assetBalanceDefault, null));

                portfolioBuyingPowerLbl.SetValue(
                    Utils.FormatAssetValue(AssetField.BuyingPower, account, account.assetBalanceDefault, null));

                portfolioInitReqLbl.SetValue(
                    Utils.FormatAssetValue(AssetField.InitialMargin, account, account.assetBalanceDefault, null));

                portfolioMaintReqLbl.SetValue(
                    Utils.FormatAssetValue(AssetField.MaintenanceMargin, account, account.assetBalanceDefault, null));

                double availablePlusRisks = Utils.GetAssetValue(AssetField.AvailableMargin, account,
                    account.assetBalanceDefault, null);

                double buyingPowerPlusRisks = Utils.GetAssetValue(AssetField.BuyingPower, account,
                    account.assetBalanceDefault, null);

                // Replaces the portfolio-only initial margin with the margin that includes the
                // papers. Example: available 10000, total initial margin 3000 and portfolio
                // initial margin 2000 give 10000 − 3000 + 2000 = 9000.
                var availableWithRisks =
                    availablePlusRisks - _aggregator.GetTotalMargins().InitialMargin + _aggregator.GetPortfolioMargins().InitialMargin;

                // Same adjustment for buying power, using maintenance margin instead of initial
                // margin.
                var buyingPowerWithRisks =
                    buyingPowerPlusRisks - _aggregator.GetTotalMargins().MaintenanceMargin + _aggregator.GetPortfolioMargins().MaintenanceMargin;

                analyzedAvailableLbl.SetValue(account.assetBalanceDefault.formatTruncatePrice(availableWithRisks));

                analyzedBuyingPowerLbl.SetValue(account.assetBalanceDefault.formatTruncatePrice(buyingPowerWithRisks));

                // The analysed requirement labels show the aggregator's total margins, which
                // include the papers, not the difference.
                analyzedInitReqLbl.SetValue(account.assetBalanceDefault.formatTruncatePrice(_aggregator.GetTotalMargins().InitialMargin));

                analyzedMaintReqLbl.SetValue(account.assetBalanceDefault.formatTruncatePrice(_aggregator.GetTotalMargins().MaintenanceMargin));

                // Schedules a repaint rather than painting at once, unlike the Refresh in
                // UpdatePortfolioDisplay.
                Invalidate();
            }
            catch (Exception)
            {
                // Any exception while reading the account or aggregating blanks the analysed
                // column. Portfolio labels already set before the exception keep their new values.
                analyzedMaintReqLbl.SetValue("---");
                analyzedBuyingPowerLbl.SetValue("---");
                analyzedInitReqLbl.SetValue("---");
                analyzedAvailableLbl.SetValue("---");
            }
        }

        /// <summary>
        /// Lets outside callers force a margin recalculation on the next GUI tick, even while the
        /// control is hidden.
        /// </summary>
        public void MarkRefreshPending()
        {
            _refreshPending = true;
        }

        private void OnPapersUpdated()
        {
            OnPapersUpdated(false);
        }

        private void OnPapersUpdated(bool byQuote)
        {
            UpdateAnalyzedPaperTotals(byQuote);
        }

        /// <summary>
        /// Sums delta, gamma, vega and theta over active papers that are marked Analyze and have an
        /// instrument. Non-option instruments always count; options count only when their implied
        /// volatility is non-zero. The sums are built in decimal, so a NaN, infinite or
        /// out-of-range double greek throws OverflowException. That exception is logged, and the
        /// greek labels keep their previous text.
        /// </summary>
        public void UpdateAnalyzedPaperTotals(bool byQuote)
        {
            try
            {
                // A hidden control does nothing, not even set the dirty flag, so changes made
                // while it is hidden reach the margins only through the 30-second refresh or
                // MarkRefreshPending.
                if (!Visible)
                {
                    return;
                }

                // Change dirty  flag for full refresh UI
                if (!byQuote)
                {
                    _refreshPending = true;
                }

                var analyzedCallsDelta = (decimal)0;
                var analyzedCallsGamma = (decimal)0;
                var analyzedCallsVega = (decimal)0;
                var analyzedCallsTheta = (decimal)0;

                List<Paper> paperPositions =
                    _optionTrader.PaperPositionCache.ActivePapers;

                for (var i = 0; i < paperPositions.Count; i++)
                {
                    if (paperPositions[i].Analyze && paperPositions[i].Instrument != null )
                    {
                        if ( !paperPositions[i].Instrument.isOptionSymbol() ||
                            (paperPositions[i].Instrument.isOptionSymbol() &&
                            paperPositions[i].ImpliedVolatility != 0.0))
                        {
                            analyzedCallsDelta += (decimal) paperPositions[i].Delta;
                            analyzedCallsGamma += (decimal) paperPositions[i].Gamma;
                            analyzedCallsVega += (decimal) paperPositions[i].Vega;
                            analyzedCallsTheta += (decimal) paperPositions[i].Theta;
                        }
                    }
                }

                // Each sum is rounded to the number of places Utils.GetDecimalPlaces picks between
                // 2 and 4, and "0.#########" drops trailing zeros. Example: deltas 0.5, −0.25 and
                // 1.0 sum to 1.25, which is displayed as "1.25".
                deltaLbl.SetValue(
                    Math.Round(analyzedCallsDelta,
                            Utils.GetDecimalPlaces((double)analyzedCallsDelta, 2, 4))
                        .ToString("0.#########"));

                gammaLbl.SetValue(
                    Math.Round(analyzedCallsGamma,
                            Utils.GetDecimalPlaces((double)analyzedCallsGamma, 2, 4))
                        .ToString("0.#########"));

                vegaLbl.SetValue(
                    Math.Round(analyzedCallsVega,
                            Utils.GetDecimalPlaces((double)analyzedCallsVega, 2, 4))
                        .ToString("0.#########"));

                thetaLbl.SetValue(
                    Math.Round(analyzedCallsTheta,
                            Utils.GetDecimalPlaces((double)analyzedCallsTheta, 2, 4))
                        .ToString("0.#########"));
            }
            catch (Exception ex)
            {
                Utils.LogError("OptionTraderInfoControl", "OptionTraderInfoControl::paperPositionCache_OnPaperPositionsRepopulate::"
                                                          + ex.Message);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            LayoutPanels();

            Invalidate();

            // Posting Refresh through that control's message queue makes the full repaint run
            // after the current resize has been handled, not during it.
            Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new RefreshHandler(Refresh));
        }

        /// <summary>
        /// Checks the permission on every layout pass and divides the width among two or three
        /// columns with integer division. Example: Width 584 with the permission gives w = 194 and
        /// value labels 97 wide, with the right-hand label of each row starting at 97. Without it,
        /// w = 292 and the labels are 146 wide. The hidden available panel is docked left, so it
        /// takes up no space.
        /// </summary>
        private void LayoutPanels()
        {
            var show = global::Charting.UserSession.Current.
                IsFunctionAllowed("FUNCTION_OPTION_TRADER_TEST_ON_PAPER");

            availablePanel.Visible = show;

            var w = Width / (show ? 3 : 2);

            portfolioPanel.Width =
                    availablePanel.Width =
                        greeksPanel.Width = w;

            groupBarPortfolio.Width =
                    analyzedDescLbl.Width =
                        greeksDescLbl.Width = w;

            portfolioAvailableLbl.Width =
                portfolioInitReqLbl.Width =
                    portfolioBuyingPowerLbl.Width =
                        portfolioMaintReqLbl.Width =
                            analyzedAvailableLbl.Width =
                                analyzedInitReqLbl.Width =
                                    analyzedBuyingPowerLbl.Width =
                                        analyzedMaintReqLbl.Width =
                                            deltaLbl.Width =
                                                gammaLbl.Width =
                                                    vegaLbl.Width =
                                                        thetaLbl.Width = w / 2;

            // Initial and maintenance requirement, gamma and theta form the right-hand column of
            // their panels; the other labels keep their default left position.
            portfolioInitReqLbl.Left =
            analyzedInitReqLbl.Left =
            portfolioMaintReqLbl.Left =
            analyzedMaintReqLbl.Left =
            gammaLbl.Left =
            thetaLbl.Left = w / 2;

            // Each panel's first row sits just below its top bar or description label, and the
            // second row just below the first, so rows follow the 25-pixel label height set in
            // InitializeComponent.
            portfolioAvailableLbl.Top =
            portfolioInitReqLbl.Top =
            groupBarPortfolio.Bottom;

            portfolioBuyingPowerLbl.Top =
            portfolioMaintReqLbl.Top =
            portfolioAvailableLbl.Bottom;

            analyzedAvailableLbl.Top =
            analyzedInitReqLbl.Top =
            analyzedDescLbl.Bottom;

            analyzedBuyingPowerLbl.Top =
            analyzedMaintReqLbl.Top =
            analyzedAvailableLbl.Bottom;

            deltaLbl.Top =
            gammaLbl.Top =
            greeksDescLbl.Bottom;

            vegaLbl.Top =
            thetaLbl.Top =
            deltaLbl.Bottom;
        }

        /// <summary>
        /// Replaces the placeholder texts set in InitializeComponent with translated texts and
        /// applies the tooltip font. The two portfolio-style columns use the same four caption
        /// keys.
        /// </summary>
        internal void ApplyLocalizedText()
        {
            Font = AppContext2.Instance.GetFonts()
            .GetTooltipFont();

            portfolioDescLbl.Text = Charting.Localization2.Translate("OptionsInfo.Current portfolio");
            analyzedDescLbl.Text = Charting.Localization2.Translate("OptionsInfo.Portfolio + analyzed paper positions");
            greeksDescLbl.Text = Charting.Localization2.Translate("OptionsInfo.Portfolio greeks");

            portfolioAvailableLbl.SetCaption(Charting.Localization2.Translate("panel.accounts.AvailableMargin"));
            portfolioInitReqLbl.SetCaption(Charting.Localization2.Translate("panel.positions.InitReq"));
            portfolioBuyingPowerLbl.SetCaption(Charting.Localization2.Translate("OptionsInfo.AvailableMargin"));
            portfolioMaintReqLbl.SetCaption(Charting.Localization2.Translate("panel.positions.MaintReq"));

            analyzedAvailableLbl.SetCaption(Charting.Localization2.Translate("panel.accounts.AvailableMargin"));
            analyzedInitReqLbl.SetCaption(Charting.Localization2.Translate("panel.positions.InitReq"));
            analyzedBuyingPowerLbl.SetCaption(Charting.Localization2.Translate("OptionsInfo.AvailableMargin"));
            analyzedMaintReqLbl.SetCaption(Charting.Localization2.Translate("panel.positions.MaintReq"));

            deltaLbl.SetCaption(Charting.Localization2.Translate("OptionsInfo.Delta"));
            gammaLbl.SetCaption(Charting.Localization2.Translate("OptionsInfo.Gamma"));
            vegaLbl.SetCaption(Charting.Localization2.Translate("OptionsInfo.Vega"));
            thetaLbl.SetCaption(Charting.Localization2.Translate("OptionsInfo.Theta"));
        }

        // Options Info Panel (Delta,Gamma,Theta,Vega, Available...)
        /// <summary>
        /// THEME CONTROL
        /// </summary>
        public void ThemeChanged()
        {
            // Gives all twelve value labels the same caption colour and the same value colour, and
            // gives the three description labels the table name colour on the content background.
            var c = AppContext2.Instance.ThemeColors.Colors;
            BackColor = c.OptionMaster_InfoPanel_BackgroundColor;

            portfolioDescLbl.CustomForeColor = analyzedDescLbl.CustomForeColor = greeksDescLbl.CustomForeColor = c.TableVerticalNameForegroundColor;
            portfolioDescLbl.BackColor = analyzedDescLbl.BackColor = greeksDescLbl.BackColor = c.ContentBackGroundColor;

            thetaLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            analyzedMaintReqLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            portfolioMaintReqLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            vegaLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            analyzedBuyingPowerLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            portfolioBuyingPowerLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            gammaLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            analyzedInitReqLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            portfolioInitReqLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            deltaLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            analyzedAvailableLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);
            portfolioAvailableLbl.SetCaptionColor(c.TableVerticalNameForegroundColor);

            thetaLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            analyzedMaintReqLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            portfolioMaintReqLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            vegaLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            analyzedBuyingPowerLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            portfolioBuyingPowerLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            gammaLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            analyzedInitReqLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            portfolioInitReqLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            deltaLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            analyzedAvailableLbl.SetValueColor(c.TableVerticalValueForegroundColor);
            portfolioAvailableLbl.SetValueColor(c.TableVerticalValueForegroundColor);

            // Only the portfolio and analysed info areas get the content background here.
            groupBarPortfolioInfo.Content.SetBackColor(c.ContentBackGroundColor);
            groupBarAvailableInfo.Content.SetBackColor(c.ContentBackGroundColor);

            // GROUP TOP BAR
            groupBarPortfolio.Border.SetBackColor(c.AppWindow_BackgroundColor);
            groupBarAvailable.Border.SetBackColor(c.AppWindow_BackgroundColor);
            groupBarGreeks.Border.SetBackColor(c.AppWindow_BackgroundColor);
        }

        /// <summary>
        /// Builds the three-column hierarchy in code. Docking lays out controls from the end of the
        /// collection, so adding greeks, then available, then portfolio places the portfolio column
        /// leftmost and the greeks column rightmost. The "Portfolio", "Available" and "Greeks"
        /// texts are replaced by ApplyLocalizedText.
        /// </summary>
        private void InitializeComponent()
        {
            portfolioPanel = new GroupPanel();
            availablePanel = new GroupPanel();
            greeksPanel = new GroupPanel();
            groupBarPortfolioContent = new GroupPanel();
            groupBarAvailableContent = new GroupPanel();
            groupBarGreeksContent = new GroupPanel();
            groupBarPortfolio = new GroupPanel();
            groupBarAvailable = new GroupPanel();
            groupBarGreeks = new GroupPanel();
            groupBarPortfolioInfo = new GroupPanel();
            groupBarAvailableInfo = new GroupPanel();
            groupBarGreeksInfo = new GroupPanel();
            portfolioDescLbl = new AdvancedLabel();
            portfolioAvailableLbl = new ValueLabel { Height = 25 };
            portfolioInitReqLbl = new ValueLabel { Height = 25 };
            portfolioBuyingPowerLbl = new ValueLabel { Height = 25 };
            portfolioMaintReqLbl = new ValueLabel { Height = 25 };
            analyzedDescLbl = new AdvancedLabel();
            analyzedAvailableLbl = new ValueLabel { Height = 25 };
            analyzedInitReqLbl = new ValueLabel { Height = 25 };
            analyzedBuyingPowerLbl = new ValueLabel { Height = 25 };
            analyzedMaintReqLbl = new ValueLabel { Height = 25 };
            greeksDescLbl = new AdvancedLabel();
            deltaLbl = new ValueLabel { Height = 25 };
            gammaLbl = new ValueLabel { Height = 25 };
            vegaLbl = new ValueLabel { Height = 25 };
            thetaLbl = new ValueLabel { Height = 25 };

            SuspendLayout();
            // 
            // portfolioPanel
            // 
            portfolioPanel.Name = "portfolioPanel";
            portfolioPanel.Dock = DockStyle.Left;
            portfolioPanel.AutoSize = false;
            portfolioPanel.Controls.Add(groupBarPortfolio);
            portfolioPanel.Controls.Add(groupBarPortfolioInfo);
            // 
            // groupBarPortfolio
            // 
            groupBarPortfolio.Dock = DockStyle.Top;
            groupBarPortfolio.Height = 25;
            groupBarPortfolio.Controls.Add(portfolioDescLbl);
            groupBarPortfolio.Padding = new Padding(0, 0, 0, 1);
            // 
            // groupBarPortfolioInfo
            // 
            groupBarPortfolioInfo.Dock = DockStyle.Fill;
            groupBarPortfolioInfo.Controls.Add(groupBarPortfolioContent);
            groupBarPortfolioInfo.Padding = new Padding(8, 0, 1, 0);
            // 
            // groupBarPortfolioContent
            // 
            groupBarPortfolioContent.Dock = DockStyle.Fill;
            groupBarPortfolioContent.Controls.Add(portfolioAvailableLbl);
            groupBarPortfolioContent.Controls.Add(portfolioInitReqLbl);
            groupBarPortfolioContent.Controls.Add(portfolioBuyingPowerLbl);
            groupBarPortfolioContent.Controls.Add(portfolioMaintReqLbl);
            // 
            // availablePanel
            // 
            availablePanel.Name = "availablePanel";
            availablePanel.Dock = DockStyle.Left;
            availablePanel.AutoSize = false;
            availablePanel.Controls.Add(groupBarAvailable);
            availablePanel.Controls.Add(groupBarAvailableInfo);
            // 
            // groupBarAvailable
            // 
            groupBarAvailable.Dock = DockStyle.Top;
            groupBarAvailable.Height = 25;
            groupBarAvailable.Controls.Add(analyzedDescLbl);
            groupBarAvailable.Padding = new Padding(0, 0, 0, 1);
            // 
            // groupBarAvailableInfo
            // 
            groupBarAvailableInfo.Dock = DockStyle.Fill;
            groupBarAvailableInfo.Controls.Add(groupBarAvailableContent);
            groupBarAvailableInfo.Padding = new Padding(8, 0, 1, 0);
            // 
            // groupBarAvailableContent
            // 
            groupBarAvailableContent.Dock = DockStyle.Fill;
            groupBarAvailableContent.Controls.Add(analyzedAvailableLbl);
            groupBarAvailableContent.Controls.Add(analyzedInitReqLbl);
            groupBarAvailableContent.Controls.Add(analyzedBuyingPowerLbl);
            groupBarAvailableContent.Controls.Add(analyzedMaintReqLbl);
            // 
            // greeksPanel
            // 
            greeksPanel.Name = "greeksPanel";
            greeksPanel.Dock = DockStyle.Left;
            greeksPanel.AutoSize = false;
            greeksPanel.Controls.Add(groupBarGreeks);
            greeksPanel.Controls.Add(groupBarGreeksInfo);
            // 
            // groupBarGreeks
            // 
            groupBarGreeks.Dock = DockStyle.Top;
            groupBarGreeks.Height = 25;
            groupBarGreeks.Controls.Add(greeksDescLbl);
            groupBarGreeks.Padding = new Padding(0, 0, 0, 1);
            // 
            // groupBarGreeksInfo
            // 
            groupBarGreeksInfo.Dock = DockStyle.Fill;
            groupBarGreeksInfo.Controls.Add(groupBarGreeksContent);
            groupBarGreeksInfo.Padding = new Padding(8, 0, 0, 0);
            // 
            // groupBarGreeksContent
            // 
            groupBarGreeksContent.Dock = DockStyle.Fill;
            groupBarGreeksContent.Controls.Add(deltaLbl);
            groupBarGreeksContent.Controls.Add(gammaLbl);
            groupBarGreeksContent.Controls.Add(vegaLbl);
            groupBarGreeksContent.Controls.Add(thetaLbl);
            // 
            // portfolioDescLbl
            // 
            portfolioDescLbl.Text = "Portfolio";
            portfolioDescLbl.Dock = DockStyle.Fill;
            portfolioDescLbl.TextAlignment = StringAlignment.Center;
            // 
            // analyzedDescLbl
            // 
            analyzedDescLbl.Text = "Available";
            analyzedDescLbl.Dock = DockStyle.Fill;
            analyzedDescLbl.TextAlignment = StringAlignment.Center;
            // 
            // greeksDescLbl
            // 
            greeksDescLbl.Text = "Greeks";
            greeksDescLbl.Dock = DockStyle.Fill;
            greeksDescLbl.TextAlignment = StringAlignment.Center;
            // 
            // Control
            // 
            Controls.Add(greeksPanel);
            Controls.Add(availablePanel);
            Controls.Add(portfolioPanel);
            Name = "OptionTraderInfoControl";
            Size = new Size(584, 150);
            ResumeLayout(false);

        }
    }
}
