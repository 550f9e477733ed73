/*
 * Shows a small options information panel in two parts: margin figures for the selected account,
 * and what they would become if the analysed paper positions were added, followed by summed delta,
 * gamma, vega and theta. The constructor subscribes to paper position cache events and to a main
 * form timer tick, and all of them lead into recalcAccountInfo and
 * paperPositionCache_OnValuationCalculated. These two methods write formatted strings into
 * InfoCell objects. OnResize places the cells on a grid of twelve columns in two rows under a
 * three part header, and OnPaint draws them. Dispose removes every subscription made in the
 * constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Calendar;
using Localization;
using NetTrader;
using Ui2;
namespace OrderEntry
{
    /// <summary>
    /// Implements IThemeAware, so ThemeChanged supplies the font, back colour and the two separator
    /// pens. LoadLabels supplies the header and cell captions. Both need to run before the control
    /// paints, because OnPaint draws with the pens and strings they assign.
    /// </summary>
    public class OptionTraderInfoControl : UserControl, IThemeAware
    {
        /// <summary>
        /// Height in pixels of the header strip at the top. The three caption rectangles use this
        /// height, the cell rows start below it, and OnPaint draws the horizontal separator at this
        /// y coordinate.
        /// </summary>
        private const int HeaderHeight = 25;

        private OptionTrader optionTrader;
        /// <summary>
        /// Result of the latest PositionAggregator.Aggregate call over all cached papers, kept
        /// between recalculations. Its current margin gives the portfolio requirement figures, and
        /// its analysed margin gives the figures with analysed papers included.
        /// </summary>
        private PortfolioValuation port_with_papers_inf;
        /// <summary>
        /// Header caption areas for the three groups. Each one is a third of the width, covering
        /// four of the twelve label and figure columns set in OnResize.
        /// </summary>
        private Rectangle Rect_Panel1;
        private Rectangle Rect_Panel2;
        private Rectangle Rect_Panel3;
        private string Option_Info_CurrentPortfolio_Str;
        private string Option_Info_DeltaPortfolio_Str;
        private string Option_Info_GreeksPortfolio_Str;
        /// <summary>
        /// Each InfoCell pairs a caption with a figure string and holds a label rectangle and a
        /// figure rectangle. The Portfolio cells show the account as it is, the Analyse cells show
        /// it with analysed paper positions included, and the four greek cells show sums over the
        /// analysed papers.
        /// </summary>
        private InfoCell Option_Info_AvailableMargin;
        private InfoCell Option_Info_InitReqPortfolio;
        private InfoCell Option_Info_MarginEquityPortfolio;
        private InfoCell Option_Info_MaintReqPortfolio;
        private InfoCell Option_Info_AvailableMarginAnalyse;
        private InfoCell Option_Info_InitReqAnalyse;
        private InfoCell Option_Info_MarginEquityAnalyse;
        private InfoCell Option_Info_MaintReqAnalyse;
        private InfoCell Option_Info_DeltaAnalyse;
        private InfoCell Option_Info_GammaAnalyse;
        private InfoCell Option_Info_VegaAnalyse;
        private InfoCell Option_Info_ThetaAnalyse;
        private Pen Verticals_AppWindow_Separator_Pen;
        private Pen Horizontals_ContentBackGroundColorPen;
        /// <summary>
        /// Time of the last timer driven recalculation. It starts at construction, so the first
        /// recalculation from the timer comes about 30 seconds after the control is built.
        /// </summary>
        private DateTime last_PropertyLastTimeStamp;
        private System.ComponentModel.IContainer components = null;

        public OptionTraderInfoControl(OptionTrader optionTrader)
        {
            // Every cell must exist before InitializeComponent runs. Setting Size there can raise
            // OnResize, which writes into the rectangles of each cell.
            this.Option_Info_AvailableMargin = new InfoCell();
            this.Option_Info_InitReqPortfolio = new InfoCell();
            this.Option_Info_MarginEquityPortfolio = new InfoCell();
            this.Option_Info_MaintReqPortfolio = new InfoCell();
            this.Option_Info_AvailableMarginAnalyse = new InfoCell();
            this.Option_Info_InitReqAnalyse = new InfoCell();
            this.Option_Info_MarginEquityAnalyse = new InfoCell();
            this.Option_Info_MaintReqAnalyse = new InfoCell();
            this.Option_Info_DeltaAnalyse = new InfoCell();
            this.Option_Info_GammaAnalyse = new InfoCell();
            this.Option_Info_VegaAnalyse = new InfoCell();
            this.Option_Info_ThetaAnalyse = new InfoCell();

            last_PropertyLastTimeStamp = DateTime.Now;
            InitializeComponent();
            // Double buffering avoids flicker, because OnPaint redraws the whole panel on every
            // Refresh.
            this.DoubleBuffered = true;
            this.optionTrader = optionTrader;
            // Repopulate and remove events go through a handler that ignores the paper and takes
            // the full path. The create event passes its byQuote flag through, so a quote driven
            // change updates only the greeks and skips the margin recalculation.
            optionTrader.PaperPositionCache.OnPaperPositionsRepopulate += new PaperPositionHandler(PaperPositionCache_OnPaperPositionsEdit);
            optionTrader.PaperPositionCache.OnPaperPositionsCreate += new PaperChangedHandler(PaperPositionEdit);
            optionTrader.PaperPositionCache.OnPaperPositionsRemove += new PaperPositionHandler(PaperPositionCache_OnPaperPositionsEdit);
            // Valuation, analysed flag, greeks, margin and single position add, edit and remove
            // events all end in paperPositionCache_OnValuationCalculated(false). Any of them
            // therefore recomputes both the margins and the greeks.
            optionTrader.PaperPositionCache.OnValuationCalculatedDelegate += new ActionCallback(paperPositionCache_OnValuationCalculated);
            optionTrader.PaperPositionCache.OnPaperPositionAnalyzedChanged += new System.Action<DataCache, Order>(this.PaperPositionAnalyzedChanged);
            optionTrader.PaperPositionCache.OnGreeksChanged += new System.Action<DataCache, Order>(this.PaperPositionAnalyzedChanged);
            optionTrader.PaperPositionCache.OnMarginChanged += new System.Action<DataCache, Order>(this.PaperPositionAnalyzedChanged);
            optionTrader.PaperPositionCache.OnPaperPositionAdd += new OrderEventHandler(this.PaperPositionAnalyzedChanged);
            optionTrader.PaperPositionCache.OnPaperPositionEdit += new OrderEventHandler(this.PaperPositionAnalyzedChanged);
            optionTrader.PaperPositionCache.OnPaperPositionRemove += new OrderEventHandler(this.PaperPositionAnalyzedChanged);

            // The timer handler makes sure margins are recomputed from time to time even when no
            // cache event arrives.
            MainForm.Instance.GuiTimerTick1Elapsed += new ActionCallback(MainForm_GuiTimerTick);
        }
        /// <summary>
        /// Runs on every tick but recalculates only when more than 30 seconds have passed since the
        /// last timer driven run. For example, ticks at 10 s and 25 s after the stamp do nothing,
        /// and a tick at 31 s resets the stamp and recalculates.
        /// </summary>
        void MainForm_GuiTimerTick()
        {
            if ((DateTime.Now - last_PropertyLastTimeStamp).TotalSeconds > 30)
            {
                last_PropertyLastTimeStamp = DateTime.Now;
                this.recalcAccountInfo();
            }
        }
        /// <summary>
        /// Refreshes only the two portfolio figures, available margin and equity with margin spent,
        /// from the default asset balance of the selected account. Nothing changes when there is no
        /// account or no default balance. When the control is hidden the cells keep their old
        /// strings.
        /// </summary>
        public void UpdateAccountLabels()
        {
            Account currentSelectedAccount = this.optionTrader.GetSelectedAccount();
            AssetBalance defaultAccountAssetBalance = currentSelectedAccount?.assetBalanceDefault;
            if (defaultAccountAssetBalance != null)
            {
                double available = currentSelectedAccount.assetBalanceDefault.AvailableMargin;
                // Equity with margin spent is the balance plus all risks, minus maintenance margin
                // and the amount blocked for orders. For example, 50000 - (8000 + 2000) = 40000.
                double equityWithMarginSpent = currentSelectedAccount.BalancePlusAllRisks - (defaultAccountAssetBalance.MaintanceMargin + defaultAccountAssetBalance.BlockedForOrders);
                string available_str = "";
                string equity_str = "";
                available_str = currentSelectedAccount.assetBalanceDefault.formatTruncatePrice(available);
                equity_str = currentSelectedAccount.assetBalanceDefault.formatTruncatePrice(equityWithMarginSpent);
                if (this.Visible)
                {
                    // Compares the formatted strings, not the doubles, so a repaint happens only
                    // when the text shown would change.
                    if ((available_str != this.Option_Info_AvailableMargin.FigureStr) || (equity_str != this.Option_Info_MarginEquityPortfolio.FigureStr))
                    {
                        this.Option_Info_AvailableMargin.FigureStr = available_str;
                        this.Option_Info_MarginEquityPortfolio.FigureStr = equity_str;
                        this.Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// Adapter for events that carry a cache and an order. It ignores both arguments and runs
        /// the full recalculation with byQuote false.
        /// </summary>
        private void PaperPositionAnalyzedChanged(DataCache sender, Order order)
        {
            paperPositionCache_OnValuationCalculated(false);
        }
        protected override void Dispose(bool disposing)
        {
            // A new delegate instance can remove the subscription, because delegates compare equal
            // when they have the same target and method. The timer handler is removed even if
            // optionTrader is already null.
            MainForm.Instance.GuiTimerTick1Elapsed -= new ActionCallback(MainForm_GuiTimerTick);
            // The cache events are removed only when a cache is reachable, and optionTrader is
            // cleared only in that branch.
            var cpp = this.optionTrader?.PaperPositionCache;
            if (cpp != null)
            {
                cpp.OnPaperPositionsRepopulate -= new PaperPositionHandler(PaperPositionCache_OnPaperPositionsEdit);
                cpp.OnPaperPositionsCreate -= new PaperChangedHandler(PaperPositionEdit);
                cpp.OnPaperPositionsRemove -= new PaperPositionHandler(PaperPositionCache_OnPaperPositionsEdit);
                cpp.OnValuationCalculatedDelegate -= new ActionCallback(paperPositionCache_OnValuationCalculated);
                cpp.OnPaperPositionAnalyzedChanged -= new System.Action<DataCache, Order>(this.PaperPositionAnalyzedChanged);
                cpp.OnGreeksChanged -= new System.Action<DataCache, Order>(this.PaperPositionAnalyzedChanged);
                cpp.OnMarginChanged -= new System.Action<DataCache, Order>(this.PaperPositionAnalyzedChanged);
                cpp.OnPaperPositionAdd -= new OrderEventHandler(this.PaperPositionAnalyzedChanged);
                cpp.OnPaperPositionEdit -= new OrderEventHandler(this.PaperPositionAnalyzedChanged);
                cpp.OnPaperPositionRemove -= new OrderEventHandler(this.PaperPositionAnalyzedChanged);
                optionTrader = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Adapter for repopulate and remove events. The paper argument is not used, and the full
        /// recalculation runs with byQuote false.
        /// </summary>
        private void PaperPositionCache_OnPaperPositionsEdit(Paper paper)
        {
            paperPositionCache_OnValuationCalculated(false);
        }
        /// <summary>
        /// Adapter for the create event. byQuote is passed on, so a true value skips the margin
        /// recalculation and sums only the greeks.
        /// </summary>
        private void PaperPositionEdit(Paper paper, bool byQuote)
        {
            paperPositionCache_OnValuationCalculated(byQuote);
        }
        /// <summary>
        /// Rebuilds every margin figure from the cached papers and the selected account, then
        /// requests a repaint. It returns early, leaving the figures unchanged, when there is no
        /// cache, when the current session is null, or when GetPapers returns null. Any exception
        /// sets the four analysed figures to "---", and they appear at the next paint.
        /// </summary>
        private void recalcAccountInfo()
        {
            try
            {
                if (this.optionTrader.PaperPositionCache == null)
                {
                    return;
                }
                List<Paper> myPapers = this.optionTrader.PaperPositionCache.GetPapers();
                // An exception thrown while asking for the session is swallowed, and processing
                // continues as if a session existed. Only a null result stops the method.
                try
                {
                    if (this.optionTrader.GetCurrentSession() == null) return;
                }
                catch { }
                if (myPapers != null)
                {
                    Account acc = this.optionTrader.GetSelectedAccount();
                    // Aggregates all cached papers, analysed or not, into one valuation. Both the
                    // current margin and the analysed margin used below come from this result.
                    port_with_papers_inf = PositionAggregator.Aggregate(myPapers.ToArray(), 1);
                    if ((port_with_papers_inf != null) && (acc != null))
                    {
                        // First pass over the analysed figures. Available margin and equity both
                        // show the net value of the aggregate, and the requirements show the
                        // analysed margin. When the account has a default asset balance, the block
                        // below overwrites these.
                        Option_Info_AvailableMarginAnalyse.FigureStr = acc.formatTruncatePrice(port_with_papers_inf.GetNetValue());
                        Option_Info_InitReqAnalyse.FigureStr = acc.formatTruncatePrice(port_with_papers_inf.GetAnalyzedMargin().InitReq);
                        Option_Info_MarginEquityAnalyse.FigureStr = acc.formatTruncatePrice(port_with_papers_inf.GetNetValue());
                        Option_Info_MaintReqAnalyse.FigureStr = acc.formatTruncatePrice(port_with_papers_inf.GetAnalyzedMargin().MaintReq);
                        AssetBalance abc = acc.assetBalanceDefault;
                        if (abc != null)
                        {
                            double available = acc.assetBalanceDefault.AvailableMargin;
                            double equityWithMarginSpent = acc.BalancePlusAllRisks - (abc.MaintanceMargin + abc.BlockedForOrders);
                            // Same formulas as in UpdateAccountLabels, so both paths show
                            // identical portfolio figures for the same account state.
                            Option_Info_AvailableMargin.FigureStr = acc.assetBalanceDefault.formatTruncatePrice(available);
                            Option_Info_MarginEquityPortfolio.FigureStr = acc.assetBalanceDefault.formatTruncatePrice(equityWithMarginSpent);
                            Option_Info_InitReqAnalyse.FigureStr = acc.formatTruncatePrice(port_with_papers_inf.GetAnalyzedMargin().InitReq);
                            Option_Info_MaintReqAnalyse.FigureStr = acc.formatTruncatePrice(port_with_papers_inf.GetAnalyzedMargin().MaintReq);
                            Option_Info_InitReqPortfolio.FigureStr = acc.formatTruncatePrice(port_with_papers_inf.GetCurrentMargin().InitReq);
                            Option_Info_MaintReqPortfolio.FigureStr = acc.formatTruncatePrice(port_with_papers_inf.GetCurrentMargin().MaintReq);
                            // The analysed available margin swaps the current initial requirement
                            // for the analysed one. For example, with available 10000, analysed
                            // InitReq 3000 and current InitReq 2000, the result is 10000 - 3000 +
                            // 2000 = 9000.
                            double analyzeCurrent_availableMargin = available - (port_with_papers_inf.GetAnalyzedMargin().InitReq) + port_with_papers_inf.GetCurrentMargin().InitReq;
                            // The analysed equity works the same way with maintenance
                            // requirements. For example, with equity 40000, analysed MaintReq 2500
                            // and current MaintReq 1500, the result is 40000 - 2500 + 1500 =
                            // 39000.
                            double analyzeCurrent_EquityWMSpent = equityWithMarginSpent - (port_with_papers_inf.GetAnalyzedMargin().MaintReq) + port_with_papers_inf.GetCurrentMargin().MaintReq;

                            Option_Info_AvailableMarginAnalyse.FigureStr = acc.formatTruncatePrice(analyzeCurrent_availableMargin);
                            Option_Info_MarginEquityAnalyse.FigureStr = acc.formatTruncatePrice(analyzeCurrent_EquityWMSpent);
                        }
                    }
                    else
                    {
                        // Reached when the aggregate or the selected account is null. The analysed
                        // figures show "---", and the portfolio figures keep their previous
                        // strings.
                        Option_Info_AvailableMarginAnalyse.FigureStr = Option_Info_InitReqAnalyse.FigureStr = Option_Info_MarginEquityAnalyse.FigureStr = Option_Info_MaintReqAnalyse.FigureStr = "---";
                    }
                }
                // The repaint is called through ComboHelper.InvokeTarget.Invoke and not straight
                // on this control. It runs whenever the method gets past the early returns, even
                // if no figure changed.
                ComboHelper.InvokeTarget.Invoke((Action)Refresh);
            }
            catch (Exception)
            {
                Option_Info_AvailableMarginAnalyse.FigureStr = Option_Info_InitReqAnalyse.FigureStr = Option_Info_MarginEquityAnalyse.FigureStr = Option_Info_MaintReqAnalyse.FigureStr = "---";
            }
        }
        /// <summary>
        /// Public entry point that forces a margin recalculation without waiting for the timer or a
        /// cache event. The greek sums are not touched.
        /// </summary>
        public void RefreshAll()
        {
            recalcAccountInfo();
        }
        /// <summary>
        /// Parameterless overload that matches ActionCallback, so it can subscribe to the valuation
        /// calculated event. It forwards with byQuote false.
        /// </summary>
        private void paperPositionCache_OnValuationCalculated()
        {
            paperPositionCache_OnValuationCalculated(false);
        }
        /// <summary>
        /// Does nothing while the control is hidden, so hidden panels keep stale figures until an
        /// event arrives while visible. Otherwise it recomputes margins when byQuote is false and
        /// then sums the greeks. The greek strings are set after recalcAccountInfo has already
        /// requested its repaint, so they appear on the following paint.
        /// </summary>
        private void paperPositionCache_OnValuationCalculated(bool byQuote)
        {
            try
            {
                if (!this.Visible) return;
                if (!byQuote) recalcAccountInfo();
                // Sums are kept in decimal so that adding many small double greeks does not add
                // binary rounding error to the displayed total.
                decimal delta = 0, gamma = 0, vega = 0, theta = 0; // Options_Greeks
                List<Paper> myPapers = this.optionTrader.PaperPositionCache.GetPapers();
                for (int i = 0; i < myPapers.Count; i++)
                {
                    // Only papers marked Analyze that have an instrument count. Unanalysed papers,
                    // and papers without an instrument, add nothing.
                    if (myPapers[i].Analyze && myPapers[i].Instrument != null)
                    {
                        // Non option instruments always count. Option instruments count only when
                        // their price is non zero. For example, an option paper with Price 0 and
                        // Delta 0.5 adds nothing to the delta total.
                        if (!myPapers[i].Instrument.isOptionSymbol() || (myPapers[i].Instrument.isOptionSymbol() && myPapers[i].Price != 0))
                        {
                            delta += (decimal)myPapers[i].Delta;
                            gamma += (decimal)myPapers[i].Gamma;
                            vega += (decimal)myPapers[i].Vega;
                            theta += (decimal)myPapers[i].Theta;
                        }
                    }
                }
                // The number of decimals comes from Utils.GetDecimals on the total with arguments
                // 2 and 4. The format "0.#########" then drops trailing zeros, so 1.2500 rounded
                // to four places shows as "1.25", and a zero total shows as "0".
                Option_Info_DeltaAnalyse.FigureStr = Math.Round(delta, Utils.GetDecimals((double)delta, 2, 4)).ToString("0.#########");
                Option_Info_GammaAnalyse.FigureStr = Math.Round(gamma, Utils.GetDecimals((double)gamma, 2, 4)).ToString("0.#########");
                Option_Info_VegaAnalyse.FigureStr = Math.Round(vega, Utils.GetDecimals((double)vega, 2, 4)).ToString("0.#########");
                Option_Info_ThetaAnalyse.FigureStr = Math.Round(theta, Utils.GetDecimals((double)theta, 2, 4)).ToString("0.#########");
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so a failure while summing leaves the
                // greek cells at their previous strings.
                Utils.Log("OptionTraderInfoControl", "OptionTraderInfoControl::paperPositionCache_OnPaperPositionsRepopulate::" + e.Message);
            }
        }
        /// <summary>
        /// Paints three header captions on filled background rectangles and then each label and
        /// figure pair, all right aligned. It finishes with a horizontal line under the header and
        /// two vertical lines around the middle group. The cell rectangles are shifted right before
        /// drawing and shifted back afterwards.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.FillRectangle(ThemeManager.Current2().ThemePalette.ContentBackGroundColorBrush, Rect_Panel1);
            e.Graphics.FillRectangle(ThemeManager.Current2().ThemePalette.ContentBackGroundColorBrush, Rect_Panel2);
            e.Graphics.FillRectangle(ThemeManager.Current2().ThemePalette.ContentBackGroundColorBrush, Rect_Panel3);
            // Each cell rectangle is moved 8 pixels right only for drawing, which puts a gap
            // between the text and the column edges computed in OnResize.
            int eh = 8;
            // In each chained assignment the second cell is moved and the first cell copies its
            // new X. This is correct only while paired cells share an X, as OnResize arranges. The
            // restore block below must mirror this block exactly, or the cells would drift 8
            // pixels on every paint.
            Option_Info_AvailableMargin.LabelRect.X = Option_Info_MarginEquityPortfolio.LabelRect.X += eh;
            Option_Info_AvailableMargin.FigureRect.X = Option_Info_MarginEquityPortfolio.FigureRect.X += eh;
            Option_Info_InitReqPortfolio.LabelRect.X = Option_Info_MaintReqPortfolio.LabelRect.X += eh;
            Option_Info_InitReqPortfolio.FigureRect.X = Option_Info_MaintReqPortfolio.FigureRect.X += eh;
            Option_Info_AvailableMarginAnalyse.LabelRect.X = Option_Info_MarginEquityAnalyse.LabelRect.X += eh;
            Option_Info_AvailableMarginAnalyse.FigureRect.X = Option_Info_MarginEquityAnalyse.FigureRect.X += eh;
            Option_Info_InitReqAnalyse.LabelRect.X = Option_Info_MaintReqAnalyse.LabelRect.X += eh;
            Option_Info_InitReqAnalyse.FigureRect.X = Option_Info_MaintReqAnalyse.FigureRect.X += eh;
            Option_Info_DeltaAnalyse.LabelRect.X = Option_Info_VegaAnalyse.LabelRect.X += eh;
            Option_Info_DeltaAnalyse.FigureRect.X = Option_Info_VegaAnalyse.FigureRect.X += eh;
            Option_Info_GammaAnalyse.LabelRect.X = Option_Info_ThetaAnalyse.LabelRect.X += eh;
            Option_Info_GammaAnalyse.FigureRect.X = Option_Info_ThetaAnalyse.FigureRect.X += eh;
            Brush brush = ThemeManager.Current2().ThemePalette.LabelForeColorBrush;
            StringFormat leftStringFormat = Utils.StrFormat_Left_Center;
            StringFormat rightStringFormat = Utils.StrFormat_Right_Center;
            e.Graphics.DrawString(Option_Info_CurrentPortfolio_Str, this.Font, brush, Rect_Panel1, leftStringFormat);
            e.Graphics.DrawString(Option_Info_DeltaPortfolio_Str, this.Font, brush, Rect_Panel2, leftStringFormat);
            e.Graphics.DrawString(Option_Info_GreeksPortfolio_Str, this.Font, brush, Rect_Panel3, leftStringFormat);
            // Both available margin cells, portfolio and analysed, are skipped when the localizer
            // marks that key as hidden. Their columns are then left blank.
            if (!Localizer.IsHidden("panel.accounts.AvailableMargin"))
            {
                e.Graphics.DrawString(Option_Info_AvailableMargin.LabelStr, this.Font, brush, Option_Info_AvailableMargin.LabelRect, rightStringFormat);
                e.Graphics.DrawString(Option_Info_AvailableMargin.FigureStr, this.Font, brush, Option_Info_AvailableMargin.FigureRect, rightStringFormat);
            }
            e.Graphics.DrawString(Option_Info_InitReqPortfolio.LabelStr, this.Font, brush, Option_Info_InitReqPortfolio.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_InitReqPortfolio.FigureStr, this.Font, brush, Option_Info_InitReqPortfolio.FigureRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_MarginEquityPortfolio.LabelStr, this.Font, brush, Option_Info_MarginEquityPortfolio.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_MarginEquityPortfolio.FigureStr, this.Font, brush, Option_Info_MarginEquityPortfolio.FigureRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_MaintReqPortfolio.LabelStr, this.Font, brush, Option_Info_MaintReqPortfolio.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_MaintReqPortfolio.FigureStr, this.Font, brush, Option_Info_MaintReqPortfolio.FigureRect, rightStringFormat);
            if (!Localizer.IsHidden("panel.accounts.AvailableMargin"))
            {
                e.Graphics.DrawString(Option_Info_AvailableMarginAnalyse.LabelStr, this.Font, brush, Option_Info_AvailableMarginAnalyse.LabelRect, rightStringFormat);
                e.Graphics.DrawString(Option_Info_AvailableMarginAnalyse.FigureStr, this.Font, brush, Option_Info_AvailableMarginAnalyse.FigureRect, rightStringFormat);
            }
            e.Graphics.DrawString(Option_Info_InitReqAnalyse.LabelStr, this.Font, brush, Option_Info_InitReqAnalyse.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_InitReqAnalyse.FigureStr, this.Font, brush, Option_Info_InitReqAnalyse.FigureRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_MarginEquityAnalyse.LabelStr, this.Font, brush, Option_Info_MarginEquityAnalyse.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_MarginEquityAnalyse.FigureStr, this.Font, brush, Option_Info_MarginEquityAnalyse.FigureRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_MaintReqAnalyse.LabelStr, this.Font, brush, Option_Info_MaintReqAnalyse.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_MaintReqAnalyse.FigureStr, this.Font, brush, Option_Info_MaintReqAnalyse.FigureRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_DeltaAnalyse.LabelStr, this.Font, brush, Option_Info_DeltaAnalyse.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_DeltaAnalyse.FigureStr, this.Font, brush, Option_Info_DeltaAnalyse.FigureRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_GammaAnalyse.LabelStr, this.Font, brush, Option_Info_GammaAnalyse.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_GammaAnalyse.FigureStr, this.Font, brush, Option_Info_GammaAnalyse.FigureRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_VegaAnalyse.LabelStr, this.Font, brush, Option_Info_VegaAnalyse.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_VegaAnalyse.FigureStr, this.Font, brush, Option_Info_VegaAnalyse.FigureRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_ThetaAnalyse.LabelStr, this.Font, brush, Option_Info_ThetaAnalyse.LabelRect, rightStringFormat);
            e.Graphics.DrawString(Option_Info_ThetaAnalyse.FigureStr, this.Font, brush, Option_Info_ThetaAnalyse.FigureRect, rightStringFormat);

            // Undoes the 8 pixel shift, so the rectangles again hold the positions set by
            // OnResize.
            Option_Info_AvailableMargin.LabelRect.X = Option_Info_MarginEquityPortfolio.LabelRect.X -= eh;
            Option_Info_AvailableMargin.FigureRect.X = Option_Info_MarginEquityPortfolio.FigureRect.X -= eh;
            Option_Info_InitReqPortfolio.LabelRect.X = Option_Info_MaintReqPortfolio.LabelRect.X -= eh;
            Option_Info_InitReqPortfolio.FigureRect.X = Option_Info_MaintReqPortfolio.FigureRect.X -= eh;
            Option_Info_AvailableMarginAnalyse.LabelRect.X = Option_Info_MarginEquityAnalyse.LabelRect.X -= eh;
            Option_Info_AvailableMarginAnalyse.FigureRect.X = Option_Info_MarginEquityAnalyse.FigureRect.X -= eh;
            Option_Info_InitReqAnalyse.LabelRect.X = Option_Info_MaintReqAnalyse.LabelRect.X -= eh;
            Option_Info_InitReqAnalyse.FigureRect.X = Option_Info_MaintReqAnalyse.FigureRect.X -= eh;
            Option_Info_DeltaAnalyse.LabelRect.X = Option_Info_VegaAnalyse.LabelRect.X -= eh;
            Option_Info_DeltaAnalyse.FigureRect.X = Option_Info_VegaAnalyse.FigureRect.X -= eh;
            Option_Info_GammaAnalyse.LabelRect.X = Option_Info_ThetaAnalyse.LabelRect.X -= eh;
            Option_Info_GammaAnalyse.FigureRect.X = Option_Info_ThetaAnalyse.FigureRect.X -= eh;
            // The horizontal separator runs along the bottom edge of the header, from x 0 to
            // Right.
            e.Graphics.DrawLine(Verticals_AppWindow_Separator_Pen, 0, HeaderHeight, Right, HeaderHeight);
            // The vertical lines at the left and right edges of the middle header panel separate
            // the analysed margin columns from the portfolio and greek groups. They run from just
            // below the header to Bottom.
            e.Graphics.DrawLine(Horizontals_ContentBackGroundColorPen, Rect_Panel2.Left, HeaderHeight + 1, Rect_Panel2.Left, Bottom);
            e.Graphics.DrawLine(Horizontals_ContentBackGroundColorPen, Rect_Panel2.Right, HeaderHeight + 1, Rect_Panel2.Right, Bottom);
        }
        /// <summary>
        /// Recomputes the whole layout from the control size. The three header panels each take a
        /// third of the width, and the area below is split into twelve equal columns of label then
        /// figure and into two rows. For example, at the designer size of 584 by 50, each panel is
        /// 194 wide, each column 48, and each row (50 - 25) / 2 = 12 high.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            float rect1_width = Width / 3.0f;
            float labelFigure_width = Width / 12.0f;
            // Integer division, so an odd leftover pixel below the header is not used by any row.
            int row_height = (Height - HeaderHeight) / 2;
            Rect_Panel1.Height = Rect_Panel2.Height = Rect_Panel3.Height = HeaderHeight;
            Option_Info_DeltaAnalyse.LabelRect.Height = Option_Info_GammaAnalyse.LabelRect.Height = Option_Info_VegaAnalyse.LabelRect.Height = Option_Info_ThetaAnalyse.LabelRect.Height = Option_Info_AvailableMarginAnalyse.LabelRect.Height = Option_Info_InitReqAnalyse.LabelRect.Height = Option_Info_MarginEquityAnalyse.LabelRect.Height = Option_Info_MaintReqAnalyse.LabelRect.Height = Option_Info_AvailableMargin.LabelRect.Height = Option_Info_InitReqPortfolio.LabelRect.Height = Option_Info_MarginEquityPortfolio.LabelRect.Height = Option_Info_MaintReqPortfolio.LabelRect.Height = Option_Info_DeltaAnalyse.FigureRect.Height = Option_Info_GammaAnalyse.FigureRect.Height = Option_Info_VegaAnalyse.FigureRect.Height = Option_Info_ThetaAnalyse.FigureRect.Height = Option_Info_AvailableMarginAnalyse.FigureRect.Height = Option_Info_InitReqAnalyse.FigureRect.Height = Option_Info_MarginEquityAnalyse.FigureRect.Height = Option_Info_MaintReqAnalyse.FigureRect.Height = Option_Info_AvailableMargin.FigureRect.Height = Option_Info_InitReqPortfolio.FigureRect.Height = Option_Info_MarginEquityPortfolio.FigureRect.Height = Option_Info_MaintReqPortfolio.FigureRect.Height = row_height;
            Rect_Panel1.Width = Rect_Panel2.Width = Rect_Panel3.Width = (int)rect1_width;
            Option_Info_DeltaAnalyse.LabelRect.Width = Option_Info_GammaAnalyse.LabelRect.Width = Option_Info_VegaAnalyse.LabelRect.Width = Option_Info_ThetaAnalyse.LabelRect.Width = Option_Info_AvailableMarginAnalyse.LabelRect.Width = Option_Info_InitReqAnalyse.LabelRect.Width = Option_Info_MarginEquityAnalyse.LabelRect.Width = Option_Info_MaintReqAnalyse.LabelRect.Width = Option_Info_AvailableMargin.LabelRect.Width = Option_Info_InitReqPortfolio.LabelRect.Width = Option_Info_MarginEquityPortfolio.LabelRect.Width = Option_Info_MaintReqPortfolio.LabelRect.Width = Option_Info_DeltaAnalyse.FigureRect.Width = Option_Info_GammaAnalyse.FigureRect.Width = Option_Info_VegaAnalyse.FigureRect.Width = Option_Info_ThetaAnalyse.FigureRect.Width = Option_Info_AvailableMarginAnalyse.FigureRect.Width = Option_Info_InitReqAnalyse.FigureRect.Width = Option_Info_MarginEquityAnalyse.FigureRect.Width = Option_Info_MaintReqAnalyse.FigureRect.Width = Option_Info_AvailableMargin.FigureRect.Width = Option_Info_InitReqPortfolio.FigureRect.Width = Option_Info_MarginEquityPortfolio.FigureRect.Width = Option_Info_MaintReqPortfolio.FigureRect.Width = (int)labelFigure_width;
            Rect_Panel1.Y = Rect_Panel2.Y = Rect_Panel3.Y = 0;
            Rect_Panel1.X = 0;
            Rect_Panel2.X = (int)rect1_width;
            // The third panel is placed one pixel to the left of two thirds of the width. With
            // width 584 that is (int)389.33 - 1 = 388.
            Rect_Panel3.X = (int)(rect1_width * 2) - 1;

            // First row, directly under the header: available margin, portfolio InitReq, analysed
            // available margin, analysed InitReq, delta and gamma.
            Option_Info_AvailableMargin.LabelRect.Y = Option_Info_AvailableMargin.FigureRect.Y = Option_Info_InitReqPortfolio.LabelRect.Y = Option_Info_InitReqPortfolio.FigureRect.Y = Option_Info_AvailableMarginAnalyse.LabelRect.Y = Option_Info_AvailableMarginAnalyse.FigureRect.Y = Option_Info_InitReqAnalyse.LabelRect.Y = Option_Info_InitReqAnalyse.FigureRect.Y = Option_Info_DeltaAnalyse.LabelRect.Y = Option_Info_DeltaAnalyse.FigureRect.Y = Option_Info_GammaAnalyse.LabelRect.Y = Option_Info_GammaAnalyse.FigureRect.Y = HeaderHeight;
            // Second row: margin equity, MaintReq, analysed margin equity, analysed MaintReq, vega
            // and theta.
            Option_Info_MarginEquityPortfolio.LabelRect.Y = Option_Info_MarginEquityPortfolio.FigureRect.Y = Option_Info_MaintReqPortfolio.LabelRect.Y = Option_Info_MaintReqPortfolio.FigureRect.Y = Option_Info_MarginEquityAnalyse.LabelRect.Y = Option_Info_MarginEquityAnalyse.FigureRect.Y = Option_Info_MaintReqAnalyse.LabelRect.Y = Option_Info_MaintReqAnalyse.FigureRect.Y = Option_Info_VegaAnalyse.LabelRect.Y = Option_Info_VegaAnalyse.FigureRect.Y = Option_Info_ThetaAnalyse.LabelRect.Y = Option_Info_ThetaAnalyse.FigureRect.Y = HeaderHeight + row_height;

            // Column pairs from left to right are portfolio available margin and equity, portfolio
            // requirements, analysed available margin and equity, analysed requirements, delta and
            // vega, and gamma and theta. Each pair is a label column followed by its figure
            // column.
            Option_Info_AvailableMargin.LabelRect.X = Option_Info_MarginEquityPortfolio.LabelRect.X = 0;
            Option_Info_AvailableMargin.FigureRect.X = Option_Info_MarginEquityPortfolio.FigureRect.X = (int)labelFigure_width;
            // Each X is computed from the float column width before truncation, so rounding does
            // not add up across columns. For example, column 5 at width 584 is (int)(48.67 * 5) =
            // 243, not 48 * 5 = 240.
            Option_Info_InitReqPortfolio.LabelRect.X = Option_Info_MaintReqPortfolio.LabelRect.X = (int)(labelFigure_width * 2);
            Option_Info_InitReqPortfolio.FigureRect.X = Option_Info_MaintReqPortfolio.FigureRect.X = (int)(labelFigure_width * 3);
            Option_Info_AvailableMarginAnalyse.LabelRect.X = Option_Info_MarginEquityAnalyse.LabelRect.X = (int)(labelFigure_width * 4);
            Option_Info_AvailableMarginAnalyse.FigureRect.X = Option_Info_MarginEquityAnalyse.FigureRect.X = (int)(labelFigure_width * 5);
            Option_Info_InitReqAnalyse.LabelRect.X = Option_Info_MaintReqAnalyse.LabelRect.X = (int)(labelFigure_width * 6);
            Option_Info_InitReqAnalyse.FigureRect.X = Option_Info_MaintReqAnalyse.FigureRect.X = (int)(labelFigure_width * 7);
            Option_Info_DeltaAnalyse.LabelRect.X = Option_Info_VegaAnalyse.LabelRect.X = (int)(labelFigure_width * 8);
            Option_Info_DeltaAnalyse.FigureRect.X = Option_Info_VegaAnalyse.FigureRect.X = (int)(labelFigure_width * 9);
            Option_Info_GammaAnalyse.LabelRect.X = Option_Info_ThetaAnalyse.LabelRect.X = (int)(labelFigure_width * 10);
            Option_Info_GammaAnalyse.FigureRect.X = Option_Info_ThetaAnalyse.FigureRect.X = (int)(labelFigure_width * 11);
            // The repaint is queued with BeginInvoke instead of being drawn during the resize
            // call.
            ComboHelper.InvokeTarget.BeginInvoke(new ActionCallback(Refresh));
        }
        /// <summary>
        /// Sets the three header captions and all twelve cell captions from localization keys. It
        /// must be called before painting and again after a language change, because captions are
        /// read only here. Each available margin pair shares its key with the visibility check in
        /// OnPaint.
        /// </summary>
        internal void LoadLabels()
        {
            Option_Info_CurrentPortfolio_Str = Localizer.Translate("OptionsInfo.Current portfolio");
            Option_Info_DeltaPortfolio_Str = Localizer.Translate("OptionsInfo.Portfolio + analyzed paper positions");
            Option_Info_GreeksPortfolio_Str = Localizer.Translate("OptionsInfo.Portfolio greeks");
            Option_Info_AvailableMargin.LabelStr = Localizer.Translate("panel.accounts.AvailableMargin");
            Option_Info_InitReqPortfolio.LabelStr = Localizer.Translate("panel.positions.InitReq");
            Option_Info_MarginEquityPortfolio.LabelStr = Localizer.Translate("OptionsInfo.AvailableMargin");
            Option_Info_MaintReqPortfolio.LabelStr = Localizer.Translate("panel.positions.MaintReq");
            Option_Info_AvailableMarginAnalyse.LabelStr = Localizer.Translate("panel.accounts.AvailableMargin");
            Option_Info_InitReqAnalyse.LabelStr = Localizer.Translate("panel.positions.InitReq");
            Option_Info_MarginEquityAnalyse.LabelStr = Localizer.Translate("OptionsInfo.AvailableMargin");
            Option_Info_MaintReqAnalyse.LabelStr = Localizer.Translate("panel.positions.MaintReq");
            Option_Info_DeltaAnalyse.LabelStr = Localizer.Translate("OptionsInfo.Delta");
            Option_Info_GammaAnalyse.LabelStr = Localizer.Translate("OptionsInfo.Gamma");
            Option_Info_VegaAnalyse.LabelStr = Localizer.Translate("OptionsInfo.Vega");
            Option_Info_ThetaAnalyse.LabelStr = Localizer.Translate("OptionsInfo.Theta");
        }
        /// <summary>
        /// Takes the font, background colour and both separator pens from the current theme
        /// palette. The pens are stored as given and are not disposed by this control.
        /// </summary>
        public void ThemeChanged()
        {
            this.Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;
            this.BackColor = ThemeManager.Current2().ThemePalette.OptionMaster_InfoPanel_BackgroundColor;
            Verticals_AppWindow_Separator_Pen = ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColorPen;
            Horizontals_ContentBackGroundColorPen = ThemeManager.Current2().ThemePalette.ContentBackGroundColorPen;
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // OptionTraderInfoControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "OptionTraderInfoControl";
            this.Size = new System.Drawing.Size(584, 50);
            this.ResumeLayout(false);

        }
    }
}
