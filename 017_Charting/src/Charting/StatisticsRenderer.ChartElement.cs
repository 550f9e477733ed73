/*
 * Shows trading statistics for the assigned Strategy on a chart window, either as a small
 * triangular marker when collapsed or as a two-column table with a header strip and pin and close
 * buttons when expanded. RefreshValues reads figures from the Strategy into the trow rows, and
 * Draw lays those rows out, measuring the columns on every paint. The mouse overrides keep the
 * hover, pin and collapsed state that Draw and GetTooltip read. UpdateAutoCollapse collapses the
 * idle panel after repeated calls. ThemeChanged runs in the constructor, but header and tooltip
 * texts stay empty until Localize is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using AppCore;
using Localization;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Charting
{
    public class StatisticsRenderer : ChartElement
    {
        #region StatisticsItem

        /// <summary>
        /// Each value keys one row of trow, and the rows are inserted in this order in the
        /// constructor.
        /// </summary>
        private enum StatisticType
        {
            StartTime,
            WorkTime,
            Balance,
            AllOrders,
            AcceptedOrders,
            RejectedOrders,
            Trades,
            CanceledOrders,
            OpenedLongPos,
            OpenedShortPos,
            OpenPL,
            ClosedPL
        }

        /// <summary>
        /// One table row: its localization key, the localized header shown in the names column, and
        /// the display text that RefreshValues writes into Value.
        /// </summary>
        private class StatisticItem
        {
            #region Properties

            /// <summary>
            /// Set by Reload from the negated result of a Localizer call on the key.
            /// </summary>
            public bool Initialized { get; private set; }

            public string LocalizationKey { get; private set; }

            public string Header { get; private set; }

            /// <summary>
            /// Starts empty and stays empty until RefreshValues assigns it, so a freshly built
            /// panel shows headers with blank values.
            /// </summary>
            public string Value { get; set; }

            #endregion


            #region Constructors

            /// <summary>
            /// Calls Reload at once, so Header already holds text in the language that is current
            /// when the item is created.
            /// </summary>
            public StatisticItem(string localiztionKey)
            {
                Initialized = false;

                LocalizationKey = localiztionKey;
                Header = string.Empty;
                Value = string.Empty;

                Reload();
            }

            #endregion


            #region Methods

            /// <summary>
            /// Localize calls this for every row, so headers follow language changes without
            /// rebuilding the dictionary.
            /// </summary>
            public void Reload()
            {
                Initialized = !Localizer.__nfd425c7f5da1fc3f95feb648(LocalizationKey);

                Header = Localizer.__n8d65d341c7c2363f50df522e(LocalizationKey);
            }

            #endregion
        }

        #endregion


        #region Fields

        private AdvancedChart2 ownerChart;

        private __n972d71e0e8d0fc3ade8d4bff.__na88489953194eb810df58567 strategy;

        /// <summary>
        /// Backing field for IsCollapsed. It is changed through the property so that a real change
        /// is passed on to the owner chart.
        /// </summary>
        private bool collapsed;

        /// <summary>
        /// Number of qualifying UpdateAutoCollapse calls counted before the expanded panel
        /// collapses by itself.
        /// </summary>
        private const int AutoCollapseTicks = 20;

        /// <summary>
        /// Cleared by ResetHover and by assigning a different Strategy. It keeps its value while
        /// the panel is hovered or pinned.
        /// </summary>
        private int autoCollapseCounter;

        private bool isPinned;

        private bool isHovered;

        private bool isPinHovered;

        private bool isCloseHovered;

        /// <summary>
        /// Lets RefreshValues recount positions and trades only on every third call that has an
        /// account.
        /// </summary>
        private int refreshCounter;

        /// <summary>
        /// Size is fixed at 35 by 30. Draw recomputes the location on each paint, and clicks and
        /// tooltips are tested against that last location.
        /// </summary>
        private Rectangle tcollapsedBounds;

        /// <summary>
        /// Height is fixed at 175, while Draw recomputes the width from the measured text on each
        /// paint.
        /// </summary>
        private Rectangle texpandBounds;

        /// <summary>
        /// A 19-pixel strip drawn just above texpandBounds. It holds the title and the two buttons.
        /// </summary>
        private Rectangle trectHeader;

        private Rectangle trectPin;

        private Rectangle trectClose;

        private string TextHeader;

        private string ToolTipExpand;

        private string ToolTipPin;

        private string ToolTipUnPin;

        /// <summary>
        /// Row storage. Draw joins the headers and the values in the same enumeration order, so
        /// line n of the names column matches line n of the values column.
        /// </summary>
        private Dictionary<StatisticType, StatisticItem> trow;

        /// <summary>
        /// A private clone of a shared Utils format, used for the header text and both columns.
        /// </summary>
        private StringFormat sfValues;

        private Font heValues;

        private Font fontHeader;

        private Brush brushBackground;

        private Brush brushNameFore;

        private Brush brushValueFore;

        private Brush brushHeaderFore;

        private Image imagePin;

        private Image imagePinHover;

        private Image imageUnpin;

        private Image imageUnpinHover;

        private Image imageClose;

        private Image imageCloseHover;

        #endregion


        #region Properties

        /// <summary>
        /// Assigning a different strategy while the panel is collapsed expands it and restarts the
        /// auto-collapse count. Reassigning the same strategy, or assigning any strategy while
        /// expanded, only stores the value. The shown values change only on the next RefreshValues.
        /// </summary>
        public __n972d71e0e8d0fc3ade8d4bff.__na88489953194eb810df58567 Strategy
        {
            get { return strategy; }
            set
            {
                bool flag = strategy != value;
                strategy = value;
                if (flag && IsCollapsed)
                {
                    autoCollapseCounter = 0;
                    IsCollapsed = false;
                }
            }
        }

        /// <summary>
        /// Only an actual change of state sets ownerChart.evw.ye. Assigning the current value again
        /// does nothing beyond the field write.
        /// </summary>
        private bool IsCollapsed
        {
            get { return collapsed; }
            set
            {
                bool flag = collapsed != value;
                collapsed = value;
                if (flag)
                {
                    ownerChart.evw.ye = true;
                }
            }
        }
        #endregion


        #region Constructors

        /// <summary>
        /// All rectangles start at the origin because Draw positions them from the window on each
        /// paint. ThemeChanged is called here so that fonts, brushes and images exist before the
        /// first Draw.
        /// </summary>
        public StatisticsRenderer(AdvancedChart2 chart)
        {
            tcollapsedBounds = new Rectangle(0, 0, 35, 30);
            texpandBounds = new Rectangle(0, 0, 200, 175);
            trectHeader = new Rectangle(0, 0, 200, 19);
            trectPin = new Rectangle(0, 0, 19, 19);
            trectClose = new Rectangle(0, 0, 19, 19);

            TextHeader = string.Empty;
            ToolTipExpand = string.Empty;
            ToolTipPin = string.Empty;
            ToolTipUnPin = string.Empty;

            ownerChart = chart;

            trow = new Dictionary<StatisticType, StatisticItem>
            {
                [StatisticType.StartTime] = new StatisticItem("panel.AutoTradingItem.StartTime"),
                [StatisticType.WorkTime] = new StatisticItem("panel.AutoTradingItem.WorkTime"),
                [StatisticType.Balance] = new StatisticItem("panel.AutoTradingItem.Balance"),
                [StatisticType.AllOrders] = new StatisticItem("panel.AutoTradingItem.allOrders"),
                [StatisticType.AcceptedOrders] = new StatisticItem("panel.AutoTradingItem.AcceptedOrders"),
                [StatisticType.RejectedOrders] = new StatisticItem("panel.AutoTradingItem.RejectedOrders"),
                [StatisticType.Trades] = new StatisticItem("panel.AutoTradingItem.trades"),
                [StatisticType.CanceledOrders] = new StatisticItem("panel.AutoTradingItem.CanceledOrders"),
                [StatisticType.OpenedLongPos] = new StatisticItem("panel.AutoTradingItem.OpenLongPos"),
                [StatisticType.OpenedShortPos] = new StatisticItem("panel.AutoTradingItem.OpenShortPos"),
                [StatisticType.OpenPL] = new StatisticItem("panel.AutoTradingItem.openPL"),
                [StatisticType.ClosedPL] = new StatisticItem("panel.AutoTradingItem.closedPL")
            };

            sfValues = Utils.__n86287cf51494c64963f280f9.Clone() as StringFormat;

            ThemeChanged();
        }

        #endregion


        #region Methods

        #region Draw

        /// <summary>
        /// Example of the collapsed path: with window.fds at (0,0,800,600), the marker box is
        /// placed at (5,540), and the triangle points are (5,540), (40,540) and (22,570). Example
        /// of the expanded path: the body spans y 425 to 600 and the header spans y 405 to 424. A
        /// names width of 120 and a values width of 60 give 125 + 65 + 3 = 193 pixels of width.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (Visible == false)
            {
                return;
            }

            // The caller's smoothing mode is saved here and restored at the end, so anti-aliasing
            // does not leak into later chart elements.
            var tsmoothingMode = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.AntiAlias;

            if (IsCollapsed)
            {
                // The marker sits 5 pixels in from the left edge of window.fds, with its bottom 30
                // pixels above the bottom edge of window.fds.
                tcollapsedBounds.Location = new Point(window.fds.X + 5, window.fds.Bottom - tcollapsedBounds.Height - 30);

                var trs = new[]
                {
                    tcollapsedBounds.Location,
                    new Point(tcollapsedBounds.Right, tcollapsedBounds.Y),
                    new Point(tcollapsedBounds.X + tcollapsedBounds.Width / 2, tcollapsedBounds.Bottom)
                };

                gr.FillPolygon(brushBackground, trs);
                gr.DrawString("S", fontHeader, brushHeaderFore, tcollapsedBounds.X + 12, tcollapsedBounds.Top + 1);
            }
            else
            {
                texpandBounds.Location = new Point(window.fds.X, window.fds.Bottom - texpandBounds.Height);
                // The header is placed one pixel above the body, so the two rectangles never
                // overlap, and ProcessMouseMove tests them separately.
                trectHeader.Location = new Point(texpandBounds.X, texpandBounds.Y - trectHeader.Height - 1);

                var tsbNames = string.Join(Environment.NewLine, trow.Values.Select(item => item.Header));
                var tsbValues = string.Join(Environment.NewLine, trow.Values.Select(item => item.Value));

                // Each column gets 5 pixels of slack over its measured text width.
                var tnNamesWidth = gr.MeasureString(tsbNames, heValues).ToSize().Width + 5;
                var tnValuesWidth = gr.MeasureString(tsbValues, heValues).ToSize().Width + 5;

                // The header and the body share one width, so the close button lines up with the
                // right edge of the body. The pin button sits directly to its left.
                trectHeader.Width = texpandBounds.Width = tnNamesWidth + tnValuesWidth + 3;
                trectClose.Location = new Point(trectHeader.Right - trectClose.Width, trectHeader.Y);
                trectPin.Location = new Point(trectClose.X - trectPin.Width, trectClose.Y);

                // Rectangle is a struct, so inflating this copy insets the title by 4 pixels on
                // each side without moving trectHeader.
                var trHeaderValues = trectHeader;
                trHeaderValues.Inflate(-4, 0);

                gr.FillRectangle(brushBackground, trectHeader);
                gr.DrawString(TextHeader, fontHeader, brushHeaderFore, trHeaderValues, sfValues);

                // Pinned state shows the unpin images and unpinned state shows the pin images.
                // Each uses its hover variant while the pointer is on that button.
                var timageClose = isCloseHovered ? imageCloseHover : imageClose;
                Image timagePin = null;
                if (isPinned)
                {
                    timagePin = isPinHovered ? imageUnpinHover : imageUnpin;
                }
                else
                {
                    timagePin = isPinHovered ? imagePinHover : imagePin;
                }

                gr.DrawImageUnscaledAndClipped(timageClose, ThemeProvider.__ncd802eab744b704f1cff6a07(trectClose, timageClose.Size));
                gr.DrawImageUnscaledAndClipped(timagePin, ThemeProvider.__ncd802eab744b704f1cff6a07(trectPin, timagePin.Size));

                gr.FillRectangle(brushBackground, texpandBounds);

                // The content is inset 4 pixels on every side. The values column starts 5 pixels
                // to the right of the names column width.
                var trectContent = texpandBounds;
                trectContent.Inflate(-4, -4);
                gr.DrawString(tsbNames, heValues, brushNameFore, new Rectangle(trectContent.X, trectContent.Y, tnNamesWidth, trectContent.Height), sfValues);
                gr.DrawString(tsbValues, heValues, brushValueFore, new Rectangle(trectContent.X + tnNamesWidth + 5, trectContent.Y, tnValuesWidth, trectContent.Height), sfValues);
            }

            gr.SmoothingMode = tsmoothingMode;
        }

        #endregion


        /// <summary>
        /// Counts only while the panel is expanded, not hovered and not pinned. The counter reaches
        /// 20 after 20 such calls, and the 21st call collapses the panel. The counter is not reset
        /// here, so a later expansion by click continues from 20 until ResetHover or a strategy
        /// change clears it.
        /// </summary>
        public void UpdateAutoCollapse()
        {
            if (isHovered == false && IsCollapsed == false && isPinned == false)
            {
                if (autoCollapseCounter == AutoCollapseTicks)
                {
                    IsCollapsed = true;
                    return;
                }

                autoCollapseCounter++;
            }
        }

        #endregion


        #region Events overrides

        /// <summary>
        /// Returns true whenever the pointer is over the visible panel, so the event is consumed
        /// there. Only the header path updates the pin and close hover flags. Leaving both regions
        /// while expanded clears hover through ResetHover. Over the collapsed marker, the hit is
        /// reported without tracking hover.
        /// </summary>
        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            if (IsCollapsed == false)
            {
                if (texpandBounds.Contains(e.Location))
                {
                    isHovered = true;
                    return true;
                }

                if (trectHeader.Contains(e.Location))
                {
                    isHovered = true;
                    isPinHovered = trectPin.Contains(e.Location);
                    isCloseHovered = trectClose.Contains(e.Location);

                    return true;
                }

                ResetHover();
            }
            else if (tcollapsedBounds.Contains(e.Location))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hover is reset only while expanded, because the collapsed marker keeps no hover state.
        /// </summary>
        public override void ProcessMouseLeave(EventArgs e)
        {
            base.ProcessMouseLeave(e);

            if (IsCollapsed == false)
            {
                ResetHover();
            }
        }

        /// <summary>
        /// Acts only when isHovered is set. Leaving the panel restarts the auto-collapse count from
        /// zero and clears all three hover flags.
        /// </summary>
        private void ResetHover()
        {
            if (isHovered)
            {
                autoCollapseCounter = 0;
                isHovered = isPinHovered = isCloseHovered = false;
            }
        }

        /// <summary>
        /// The checks run in order: expanding the marker, toggling the pin, then closing. Expanding
        /// also sets isHovered, so auto-collapse does not count until the pointer has left once.
        /// Any other click inside the panel is consumed, and clicks outside go to the base class.
        /// </summary>
        public override bool ProcessMouseClick(ChartMouseEventArgs e)
        {
            if (IsCollapsed && tcollapsedBounds.Contains(e.Location))
            {
                isHovered = true;
                IsCollapsed = false;

                return true;
            }

            if (IsCollapsed == false && trectPin.Contains(e.Location))
            {
                isPinned = !isPinned;

                return true;
            }

            if (trectClose.Contains(e.Location))
            {
                IsCollapsed = true;
                isHovered = isPinHovered = isCloseHovered = false;

                return true;
            }

            if (IsCollapsed ? tcollapsedBounds.Contains(e.Location) : (texpandBounds.Contains(e.Location) || trectHeader.Contains(e.Location)))
            {
                return true;
            }

            return base.ProcessMouseClick(e);
        }

        #endregion


        #region Tooltip

        /// <summary>
        /// The collapsed marker shows the expand tooltip. The pin button shows the unpin or the pin
        /// text depending on isPinned. Every other location falls through to the base class.
        /// </summary>
        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
            if (IsCollapsed)
            {
                if (tcollapsedBounds.Contains(e.Location))
                {
                    return new TooltipInfo(ToolTipExpand, DrawingEnums.TooltipIcon.None, tcollapsedBounds);
                }
            }
            else
            {
                if (trectPin.Contains(e.Location))
                {
                    return new TooltipInfo(isPinned ? ToolTipUnPin : ToolTipPin, DrawingEnums.TooltipIcon.None, trectPin);
                }
            }

            return base.GetTooltip(e);
        }

        #endregion


        #region Updates

        /// <summary>
        /// Every text starts empty, so a null Strategy clears every row. When the Strategy has no
        /// account, Balance, the position counts and Trades stay empty, and the rows are cleared
        /// only on calls where positionsUpdated is set. The rows are written only after all values
        /// are computed, so an exception leaves the previous texts in place and goes to the Utils
        /// handler.
        /// </summary>
        public void RefreshValues()
        {
            try
            {
                if (trow == null)
                {
                    return;
                }

                object oValue;
                string tsbStartTime = "";
                string tsbWorkTime = "";
                string tsbBalance = "";
                string tsbAllOrders = "";
                string tsbAcceptedOrders = "";
                string tsbRejectedOrders = "";
                string tsbTrades = "";
                string tsbCanceledOrders = "";
                string tsbOpenLongPos = "";
                string tsbOpenShortPos = "";
                string tsbOpenPL = "";
                string tsbClosedPL = "";

                var positionsUpdated = false;

                if (Strategy != null)
                {
                    var valAccount = Strategy.__n39b7308e63a82df4e76b6c0e;

                    if (valAccount != null)
                    {
                        oValue = valAccount.CurrentBalance;
                        // When both the service-level check and the account's additional-info key
                        // succeed, that item's Value text is shown. Otherwise, CurrentBalance is
                        // formatted by the account itself.
                        tsbBalance = ServiceLocator.__n88ab9878d443cf91a51bc8a9().__n9da5bb750a8199ca7dc13853.__nfad4f8bcff13180e0375ff4f("FUNCTION_EXT_RISK", ServiceLocator.__n88ab9878d443cf91a51bc8a9().__n9da5bb750a8199ca7dc13853.DCache.__nc8ee54cd68e7e25dea6232a1)
                                     && (valAccount.AccountAdditionalInfo?.ContainsKey("panel.accountDetails.Galdenia risks.FNBL") ?? false)
                                         ? ((AdditionalInfoItem)valAccount.AccountAdditionalInfo[
                                                                    "panel.accountDetails.Galdenia risks.FNBL"])
                                         .Value.ToString() // If FUNCTION_EXT_RISK == true then we should use Free Balance instaed of Balance
                                     : valAccount.formatTruncatePrice((double)oValue);

                        // The counter cycles 0, 1, 2, 3, then back to 0. Recounts happen on the
                        // 1st, 4th and 7th calls with an account, and so on. The counter stays put
                        // on calls without an account.
                        if (refreshCounter % 3 == 0)
                        {
                            refreshCounter = 0;

                            var valPositionsOfStrategy = ((AppCore.__nbdf0124a63419f2326df24c0)((DataCacheBusinessObject)valAccount).DataCache.__n769bb4e9e05346d497e66106()).__n5a2ef5229a888d99e2aa9dc9((__n972d71e0e8d0fc3ade8d4bff.__nf8ce6ce9f88cf3291ed2c5a8)Strategy);
                            if (valPositionsOfStrategy != null)
                            {
                                var shortPositions = 0;
                                var longPositions = 0;
                                // A position counts as long when that call returns 10000, and as
                                // short for any other value.
                                for (var i = 0; i < valPositionsOfStrategy.Count; i++)
                                {
                                    if (valPositionsOfStrategy[i].__n4b35ac66e29bc2c151444cfb() == 10000)
                                    {
                                        longPositions++;
                                    }
                                    else
                                    {
                                        shortPositions++;
                                    }
                                }
                                tsbOpenLongPos = longPositions.ToString();
                                tsbOpenShortPos = shortPositions.ToString();

                                if (Strategy.Report.NumberOfTrades != null)
                                {
                                    // Example: a first NumberOfTrades entry of 4 with 3 open
                                    // positions gives 4 * 2 + 3 = 11. When NumberOfTrades is null,
                                    // Trades is still cleared, because positionsUpdated is set
                                    // below.
                                    oValue = Strategy.Report.NumberOfTrades[0] * 2d + valPositionsOfStrategy.Count;
                                    tsbTrades = oValue.ToString();
                                }

                                positionsUpdated = true;
                            }
                        }
                        refreshCounter++;
                    }

                    // The value is formatted through the account only when it is a double and an
                    // account exists. Otherwise, its plain ToString text is shown.
                    oValue = Strategy.__nbcc31173b4e6281b89919368();
                    if (valAccount != null && oValue is double openPL)
                    {
                        tsbOpenPL = valAccount.formatTruncatePrice(openPL);
                    }
                    else
                    {
                        tsbOpenPL = oValue.ToString();
                    }

                    // A null GrossProfit shows as 0, formatted the same way as open P/L.
                    oValue = Strategy.Report.GrossProfit != null ? Strategy.Report.GrossProfit.Total : 0d;
                    if (valAccount != null && oValue is double closedPL)
                    {
                        tsbClosedPL = valAccount.formatTruncatePrice(closedPL);
                    }
                    else
                    {
                        tsbClosedPL = oValue.ToString();
                    }

                    oValue = Strategy.__n281f1655de0566fe05302de8();
                    tsbAllOrders = oValue.ToString();

                    // Skips the default DateTime, whose year is 1. Start time and work time stay
                    // empty until the strategy reports a real start date.
                    if (Strategy.__na1c66b41da0091f984d5ab02().Year > 1)
                    {
                        tsbStartTime = ServiceLocator.__n88ab9878d443cf91a51bc8a9().__ne4c9b87fb64783130bfcac02().__n0c231d86fdd684fd7a8c3817(Strategy.__na1c66b41da0091f984d5ab02(), null).ToString();
                        oValue = Strategy.__n9f8fc98a40ed14d4e17256e3();
                        tsbWorkTime = Strategy.__n6900a91174008781ce8a8c70();
                    }

                    oValue = Strategy.__n353dcc8ef69f10d421e3773d();
                    // The count is followed by text that a Utils helper builds from the all-orders
                    // count and this count. The same pattern is used for rejected orders.
                    tsbAcceptedOrders = oValue.ToString() + Utils.__nffe14985a7dd955ccecaffc7(Strategy.__n281f1655de0566fe05302de8(), Strategy.__n353dcc8ef69f10d421e3773d());

                    oValue = Strategy.__n2852fe11e4fe2082c1642a9c();
                    tsbRejectedOrders = oValue.ToString() + Utils.__nffe14985a7dd955ccecaffc7(Strategy.__n281f1655de0566fe05302de8(), Strategy.__n2852fe11e4fe2082c1642a9c());
                    oValue = Strategy.__n327ac1a2e5e00c688aca38a8();

                    tsbCanceledOrders = oValue.ToString();
                }
                else
                {
                    // just reset all fields
                    positionsUpdated = true;
                }

                // update statistic items
                trow[StatisticType.StartTime].Value = tsbStartTime;
                trow[StatisticType.WorkTime].Value = tsbWorkTime;
                trow[StatisticType.Balance].Value = tsbBalance;
                trow[StatisticType.AllOrders].Value = tsbAllOrders;
                trow[StatisticType.AcceptedOrders].Value = tsbAcceptedOrders;
                trow[StatisticType.RejectedOrders].Value = tsbRejectedOrders;

                if (positionsUpdated)
                {
                    trow[StatisticType.Trades].Value = tsbTrades;
                }

                trow[StatisticType.CanceledOrders].Value = tsbCanceledOrders;

                if (positionsUpdated)
                {
                    trow[StatisticType.OpenedLongPos].Value = tsbOpenLongPos;
                    trow[StatisticType.OpenedShortPos].Value = tsbOpenShortPos;
                }

                trow[StatisticType.OpenPL].Value = tsbOpenPL;
                trow[StatisticType.ClosedPL].Value = tsbClosedPL;

                // The redraw flag is raised only while expanded, because the collapsed marker
                // shows no values.
                if (IsCollapsed == false)
                {
                    ownerChart.evw.ye = true;
                }
            }
            catch (Exception by)
            {
                Utils.__n78510eb8c502b5d74fec6973(by);
            }
        }


        /// <summary>
        /// The value text brush is always white, whatever the theme. Everything else, including the
        /// six button images, comes from the current theme. Those images are loaded by resource
        /// name.
        /// </summary>
        public override void ThemeChanged()
        {
            heValues = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Font_12px_regular;
            fontHeader = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Font_15px_regular;

            brushBackground = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_SM_StatisticsRenderer_BackgroundBrush;
            brushNameFore = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_SM_StatisticsRenderer_DescriptionForeBrush;
            brushValueFore = Brushes.White;
            brushHeaderFore = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_SM_StatisticsRenderer_HeaderForeBrush;

            imagePin = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.advanced_chart.chart_strategy_manager_statistics_renderer.pin.png", false);
            imagePinHover = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.advanced_chart.chart_strategy_manager_statistics_renderer.pin_hover.png", false);
            imageUnpin = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.advanced_chart.chart_strategy_manager_statistics_renderer.unpin.png", false);
            imageUnpinHover = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.advanced_chart.chart_strategy_manager_statistics_renderer.unpin_hover.png", false);
            imageClose = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.advanced_chart.chart_strategy_manager_statistics_renderer.close.png", false);
            imageCloseHover = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.advanced_chart.chart_strategy_manager_statistics_renderer.close_hover.png", false);
        }


        /// <summary>
        /// Needed after every language change, and before the first Draw, because the constructor
        /// leaves the header and tooltip texts empty.
        /// </summary>
        public override void Localize()
        {
            foreach (var item in trow.Values)
            {
                item.Reload();
            }

            TextHeader = Localizer.__n8d65d341c7c2363f50df522e("UserControl.TSLControl.Statistics");
            ToolTipExpand = Localizer.__n8d65d341c7c2363f50df522e("StrategyManager.StatisticsRenderer.Statistics.Tooltip");
            ToolTipPin = Localizer.__n8d65d341c7c2363f50df522e("StrategyManager.StatisticsRenderer.Pin.Tooltip");
            ToolTipUnPin = Localizer.__n8d65d341c7c2363f50df522e("StrategyManager.StatisticsRenderer.Unpin.Tooltip");
        }


        /// <summary>
        /// The strategy reference is dropped before base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            strategy = null;

            base.Dispose();
        }
        #endregion
    }
}
