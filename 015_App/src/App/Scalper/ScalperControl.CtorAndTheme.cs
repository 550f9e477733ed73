/*
 * Builds and drives the scalper ladder control. The constructor sets default state and creates the
 * drawing helpers, which all share one ChartScale. It also registers a render host, starts a timer
 * and subscribes to the current connection's order and position events. ThemeChanged rebuilds the
 * drawing resources, passes palette colors to the child renderers and finishes with
 * ApplyColorScheme. ProcessTick compares the current working position with the one seen on the
 * previous call and cancels orders or adds missing stop-loss and take-profit brackets, unless a
 * cooldown counter is still running down.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls.element.Scalper;
using com.TalnoNor.Trading.util;

using Calendar;
using Charting;
using Localization;
using Panels;
using RssManagement;
using Trading.PositionInfo;

namespace App.Scalper
{
    public partial class ScalperControl : Control, ILocalized, IQuoteListener, IThemeable, IMouseEventSubscriber
    {
        #region fields

        /// <summary>
        /// These defaults are replaced by image cursors when the static constructor calls
        /// LoadCursors, and again after every theme change.
        /// </summary>
        private static Cursor SL_CursorActiveItem = Cursors.PanSE;
        private static Cursor TP_CursorActiveItem = Cursors.PanNE;
        private static Cursor MKT_CursorActiveItem = Cursors.PanNW;
        private static Cursor CloseCursorActiveItem = Cursors.PanWest;
        private static Cursor GrabCursorActiveItem = Cursors.PanNorth;
        private static Cursor GroupCursor = Cursors.SizeNESW;
        private static Cursor OcoCursor = Cursors.UpArrow;

        /// <summary>
        /// Reads the color properties and the depth panel's PriceFont, so ThemeChanged assigns
        /// those colors before calling it. Overlay labels, volume values and trade bubbles all take
        /// PriceFont so their text matches the depth panel. Without a depth panel it does nothing,
        /// and each other child is skipped when null.
        /// </summary>
        private void ApplyColorScheme()
        {
            if (_depthPanel == null) { return; }

            _depthPanel.SetTradingColors(
                LastPriceColor,
                ProfitColor,
                PositionColor,
                LossColor,
                OrderColor,
                TargetColor,
                ThemeManager.Current2().ThemePalette.Scalper_PositionInfo_NonePnL_BackGrountColor,
                GridColor);

            if (_overlays != null)
            {
                foreach (ScalperOverlay overlay in _overlays)
                {
                    overlay.LabelFont = _depthPanel.PriceFont;
                }
            }

            if (_volumeIndicator != null)
            {
                _volumeIndicator.ValueFont = _depthPanel.PriceFont;
            }

            if (_bubbleRenderer != null)
            {
                _bubbleRenderer.BubbleFont = _depthPanel.PriceFont;
            }
        }
        #endregion


        #region Constructor

        /// <summary>
        /// Order matters here: the shared scale, the render host and the child renderers must exist
        /// before ThemeChanged runs, because it uses _renderHost and _depthPanel without null
        /// checks.
        /// </summary>
        public ScalperControl()
        {
            _levelStep = 10;
            _levelCount = 50;
            _defaultQuantity = 1;
            _depthLevels = 3;
            _showGrid = true;
            _showVolumes = true;
            _scale = new ChartScale();
            _needsInit = true;
            _priceHistory = new Queue<double>();
            _infoLines = new List<string>();
            _warningLines = new List<string>();
            _tradeHistoryLimit = 200;
            _showSnapshots = true;
            _snapshots = new List<BidAskSnapshot>();
            _snapshotLimit = 2000;
            _trades = new List<TradeRecord>();
            _tradeBubbleLimit = 10;
            _pendingOrders = new List<CoreTypes.VOrder>();
            _dragItems = new List<OrderDragItem>();
            _hoverItems = new List<OrderDragItem>();
            _showOrders = true;
            _showPositions = true;

            // The four trading models differ only in which limit type applies to level offsets and
            // which to volume offsets. The close model also starts with a LimitOffset of -10.
            _openPositionModel = new ScalperTradingModel("property.OpenPositionTradingModel")
            {
                ScalperLevelOffsetLimitType = ScalperLevelOffsetLimitType.Second,
                ScalperVolumeOffsetLimitType = ScalperLevelOffsetLimitType.First,
            };
            _closePositionModel = new ScalperTradingModel("property.ClosePositionTradingModel")
            {
                LimitOffset = -10,
                ScalperLevelOffsetLimitType = ScalperLevelOffsetLimitType.First,
                ScalperVolumeOffsetLimitType = ScalperLevelOffsetLimitType.Second
            };
            _increasePositionModel = new ScalperTradingModel("property.IncreasePositionTradingModel")
            {
                ScalperLevelOffsetLimitType = ScalperLevelOffsetLimitType.Second,
                ScalperVolumeOffsetLimitType = ScalperLevelOffsetLimitType.First
            };
            _decreasePositionModel = new ScalperTradingModel("property.DecreasePositionTradingModel")
            {
                ScalperLevelOffsetLimitType = ScalperLevelOffsetLimitType.First,
                ScalperVolumeOffsetLimitType = ScalperLevelOffsetLimitType.Second
            };

            _limitOffset = 10;

            _autoCancelLimit = true;
            _autoCancelMarket = true;
            _autoCancelStop = true;

            _stopLossTicks = 10;
            _takeProfitTicks = 10;
            _trailingTicks = 10;
            _lastClickPrice = -1;

            _allowTrading = true;


            // AllPaintingInWmPaint together with DoubleBuffered avoids a separate background erase
            // and draws off-screen. ResizeRedraw repaints on every resize, and Selectable lets the
            // control take keyboard focus.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, true);
            DoubleBuffered = true;

            // These settings apply to every renderer created below, since each receives this same
            // _scale instance.
            _scale.SetLevelHeight(11.5);
            _scale.PriceStep = 0.1;
            _scale.FontSize = 12;

            // Three fixed ladder levels whose tick, limit and stop offsets are 1, 5 and 10.
            _levels = new ScalperLevel[3];
            _levels[0] = new ScalperLevel() { tickOffset = 1, limitOffset = 1, stopOffset = 1 };
            _levels[1] = new ScalperLevel() { tickOffset = 5, limitOffset = 5, stopOffset = 5 };
            _levels[2] = new ScalperLevel() { tickOffset = 10, limitOffset = 10, stopOffset = 10 };

            // The render host paints through DrawLadder and asks for repaints through
            // RequestRepaint. Registering it with RenderScheduler is what makes it eligible for
            // scheduled painting.
            _renderHost = new RenderHost(this);
            _renderHost.PaintHandler = DrawLadder;
            _renderHost.RepaintHandler = new ActionCallback(RequestRepaint);
            RenderScheduler.Register(_renderHost);

            _depthPanel = new MarketDepthPanel(_scale);
            _volumeIndicator = new ScalperVolumeIndicator(_scale);
            _bubbleRenderer = new TimeSalesBubbleRenderer(_scale);
            _bidAskRenderer = new BidAskLineRenderer(_scale);

            _impulseIndicators = new ImpulseIndicator[3];
            _impulseIndicators[0] = new ImpulseIndicator();
            _impulseIndicators[1] = new ImpulseIndicator();
            _impulseIndicators[2] = new ImpulseIndicator();

            // Each overlay's NeedRedraw only flags the render host, so several requests made
            // before the next paint cost one repaint.
            _overlays = new ScalperOverlay[3];
            _overlays[0] = new ScalperOverlay(1);
            _overlays[1] = new ScalperOverlay(2);
            _overlays[2] = new ScalperOverlay(3);

            _overlays[0].NeedRedraw += OnLevelChanged;
            _overlays[1].NeedRedraw += OnLevelChanged;
            _overlays[2].NeedRedraw += OnLevelChanged;

            _positionInfoPanel = new PositionInfoPanel(null);

            // LayoutControls runs before ThemeChanged so that the theme is applied to controls
            // that already exist.
            LayoutControls();
            ThemeChanged();
            // The timer is created without a due time and is started by Change: the first callback
            // comes after 100 ms, then one every 200 ms. System.Threading.Timer callbacks run on
            // thread-pool threads, not the UI thread.
            _tickTimer = new System.Threading.Timer(OnTimerTick);
            _tickTimer.Change(100, 200);

            _needsInit = true;

            // The order processor works on the current user's connection, and its status messages
            // are passed to OnStatusMessage.
            _orderProcessor = new IOrderProcessor(
                AppContext2.AppContext.CurrentUser().Connection, new OrderConfirmation());
            _orderProcessor.ConfigureHandler(10030);
            _orderProcessor.SetLogger(OnStatusMessage);

            // Added, changed, removed, filled, cancelled and rejected order events all go to
            // OnOrderUpdated. Opened orders go to OnOrderOpened and closed positions go to
            // OnOrderClosed.
            AppContext2.AppContext.CurrentUser().Connection.Events().SubscribeOrderAdded(
                OnOrderUpdated);
            AppContext2.AppContext.CurrentUser().Connection.Events().SubscribeOrderChanged(
                OnOrderUpdated);
            AppContext2.AppContext.CurrentUser().Connection.Events().SubscribeOrderRemoved(
                OnOrderUpdated);
            AppContext2.AppContext.CurrentUser().Connection.Events().SubscribeOrderOpened(
                new OrderEventHandler(OnOrderOpened));
            AppContext2.AppContext.CurrentUser().Connection.Events().SubscribeOrderFilled(
                new OrderEventHandler(OnOrderUpdated));
            AppContext2.AppContext.CurrentUser().Connection.Events().SubscribeOrderCancelled(
                new OrderEventHandler(OnOrderUpdated));
            AppContext2.AppContext.CurrentUser().Connection.Events().SubscribeOrderRejected(
                OnOrderUpdated);
            AppContext2.AppContext.CurrentUser().Connection.Events().SubscribePositionClosed(
                OnOrderClosed);

            PrimarySwitcher = PopType.None;
            SecondarySwitcher = PopType.None;

            _productType = ScalperProductType.GeneralDefaults;
        }

        #endregion


        #region Cursors

        /// <summary>
        /// Runs once, before the first instance is built. It loads the shared cursors, font and
        /// brushes, and subscribes LoadCursors to theme changes so these static values follow the
        /// active theme for every instance.
        /// </summary>
        static ScalperControl()
        {
            LoadCursors();
            ThemeManager.Current2().SubscribeThemeChanged(new ThemeChangedHandler(LoadCursors));
        }

        /// <summary>
        /// Derives the bid and ask border colors from BidColor and AskColor through
        /// Utils.CrossBorder, using padding and spacing values. ThemeChanged calls it once the
        /// palette is read.
        /// </summary>
        private void RebuildPriceSteps()
        {
            _bidBorderColor = Utils.CrossBorder(BidColor, TextPaddingLeft, RowSpacing);
            _askBorderColor = Utils.CrossBorder(AskColor, TextPaddingTop, ColumnSpacing);
        }

        #endregion


        #region ILocalized interface

        /// <summary>
        /// Child panels are localized only when they exist. The cached label strings are reread on
        /// every call, so calling this again after a language change refreshes them.
        /// </summary>
        public void Localize()
        {
            if (_tradePanel != null)
            {
                _tradePanel.Localize();
            }

            _strQ1 = Localizer.GetString("ScalperControl.strQ1");
            _strQ2 = Localizer.GetString("ScalperControl.strQ2");
            _strQ3 = Localizer.GetString("ScalperControl.strQ3");
            _strSL = Localizer.GetString("ScalperControl.strSL");
            _strTP = Localizer.GetString("ScalperControl.strTP");
            _strTicks = Localizer.GetString("ScalperControl.strTicks");
            _strQty = Localizer.GetString("panel.Scalper.Qty");
            _strPrice = Localizer.GetString("panel.Scalper.Price");

            if (_depthPanel != null)
            {
                _depthPanel.LocalizeHeaders();
            }

            if (_positionInfoPanel != null)
            {
                _positionInfoPanel.Localize();
            }

            _strNoData = Localizer.GetString("UserControl.ChartHistoryScrollBar.NoData");
            _strLoadingData = Localizer.GetString("panel.selector.loading_data");
            _strBuyStop = Localizer.GetString("chart.quickTrading.Buy stop");
            _strBuyStopLimit = Localizer.GetString("chart.quickTrading.Buy stop limit");
            _strSellStop = Localizer.GetString("chart.quickTrading.Sell stop");
            _strSellStopLimit = Localizer.GetString("chart.quickTrading.Sell stop limit");
            _strBuyLimit = Localizer.GetString("chart.quickTrading.Buy limit");
            _strSellLimit = Localizer.GetString("chart.quickTrading.Sell limit");
        }


        #endregion


        #region ITheme interface

        /// <summary>
        /// Each GDI object is disposed before it is replaced, so repeated theme changes do not pile
        /// up handles. On the first call the fields are null and the disposal is skipped.
        /// </summary>
        public void ThemeChanged()
        {
            var palette = ThemeManager.Current2().ThemePalette;

            if (_centerFormat != null) { _centerFormat.Dispose(); }
            // Used for centered single-line text that is cut with an ellipsis instead of wrapping.
            _centerFormat = new StringFormat();
            _centerFormat.FormatFlags = StringFormatFlags.NoWrap;
            _centerFormat.Trimming = StringTrimming.EllipsisCharacter;
            _centerFormat.Alignment = StringAlignment.Center;
            _centerFormat.LineAlignment = StringAlignment.Center;

            _autoSlTpToggleImage = palette.GetBitmap("p_visual_trading.scalper_auto_sltp_toggle_16x16.png", false);
            _autoSlTpDefaultImage = palette.GetBitmap("p_visual_trading.scalper_auto_sltp_default_16x16.png", false);

            _boldFont = palette.Font_15px_bold;
            _smallFont = palette.Font_10_25px_regular;

            _impulseWeakGridColor = palette.Scalper_ImpulceIndicator_WeakGridColor;
            _impulseStrongGridColor = palette.Scalper_ImpulceIndicator_StrongGridColor;

            RebuildPriceSteps();

            if (_infoGridPen != null) { _infoGridPen.Dispose(); }
            _infoGridPen = new Pen(palette.Scalper_Info_GridColor);

            if (_infoGridBrush != null) { _infoGridBrush.Dispose(); }
            if (_infoBackBrush != null) { _infoBackBrush.Dispose(); }
            if (_infoLabelBrush != null) { _infoLabelBrush.Dispose(); }
            if (_infoValueBrush != null) { _infoValueBrush.Dispose(); }
            _infoGridBrush = new SolidBrush(palette.Scalper_Info_GridColor);
            _infoBackBrush = new SolidBrush(palette.Scalper_Info_BackGrountColor);
            _infoLabelBrush = new SolidBrush(palette.Scalper_Info_TextLabelColor);
            _infoValueBrush = new SolidBrush(palette.Scalper_Info_TextValueColor);

            // GridColor comes from the scalper background color and is later passed to the depth
            // panel by ApplyColorScheme.
            GridColor = palette.Scalper_BackGroundColor;

            // The loops check for null arrays, but they assume every element is filled, which the
            // constructor does for all three slots.
            if (_impulseIndicators != null)
            {
                for (int i = 0; i < _impulseIndicators.Length; i++)
                {
                    _impulseIndicators[i].ThemeChanged();
                }
            }

            if (_overlays != null)
            {
                for (int i = 0; i < _overlays.Length; i++)
                {
                    _overlays[i].ThemeChanged();
                }
            }

            if (_bubbleRenderer != null)
            {
                _bubbleRenderer.ThemeChanged();
            }

            if (_bidAskRenderer != null)
            {
                _bidAskRenderer.ThemeChanged();
            }

            if (_depthPanel != null)
            {
                _depthPanel.ThemeChanged();
            }

            if (_volumeIndicator != null)
            {
                _volumeIndicator.ThemeChanged();
            }

            // These eight colors must be set before ApplyColorScheme below, which passes them to
            // the depth panel.
            LastPriceColor = palette.Scalper_PositionInfo_Buy_BackGrountColor;
            PositionColor = palette.Scalper_PositionInfo_Buy_TextColor;
            ProfitColor = palette.Scalper_PositionInfo_Sell_BackGrountColor;
            LossColor = palette.Scalper_PositionInfo_Sell_TextColor;
            OrderColor = palette.Scalper_PositionInfo_Profit_BackGrountColor;
            StopColor = palette.Scalper_PositionInfo_Profit_TextColor;
            TargetColor = palette.Scalper_PositionInfo_Loss_BackGrountColor;
            SpreadColor = palette.Scalper_PositionInfo_Loss_TextColor;

            if (_buySellBackBrush != null) { _buySellBackBrush.Dispose(); }
            if (_buySellTextBrush != null) { _buySellTextBrush.Dispose(); }
            if (_noPnlBackBrush != null) { _noPnlBackBrush.Dispose(); }
            if (_noPnlTextBrush != null) { _noPnlTextBrush.Dispose(); }
            _buySellBackBrush = new SolidBrush(palette.Scalper_PositionInfo_BuySell_BackGrountColor);
            _buySellTextBrush = new SolidBrush(palette.Scalper_PositionInfo_BuySell_TextColor);
            _noPnlBackBrush = new SolidBrush(palette.Scalper_PositionInfo_NonePnL_BackGrountColor);
            _noPnlTextBrush = new SolidBrush(palette.Scalper_PositionInfo_NonePnL_TextColor);

            // _depthPanel is used here without a null check, so this method depends on the
            // constructor having created the panel.
            _depthPanel.MostSaturatedAskForeColor = palette.MostSaturatedAskForeColor;
            _depthPanel.MostSaturatedAskBackColor = palette.MostSaturatedAskBackColor;
            _depthPanel.MostSaturatedBidForeColor = palette.MostSaturatedBidForeColor;
            _depthPanel.MostSaturatedBidBackColor = palette.MostSaturatedBidBackColor;

            ApplyColorScheme();

            if (_tradePanel != null)
            {
                _tradePanel.ThemeChanged();
            }

            if (_positionInfoPanel != null)
            {
                _positionInfoPanel.ThemeChanged();
            }

            _hoverCursor = palette.GetCursor(palette.Chart_BilletHoverCursor);

            // Only marks the host as needing a repaint; the actual drawing happens when the render
            // host paints.
            _renderHost.NeedsRepaint = true;
        }
        #endregion


        /// <summary>
        /// Public and static, because it serves both as the static constructor's first load and as
        /// the theme-changed handler. Each cursor is loaded from an image with its hotspot at
        /// (0,0). The label font and the active buy and sell brushes are static too, so every
        /// instance shares them.
        /// </summary>
        public static void LoadCursors()
        {
            SL_CursorActiveItem = ImageLoader.LoadCursor("h_chart.cursors.SL_cursor.png", 0, 0);
            TP_CursorActiveItem = ImageLoader.LoadCursor("h_chart.cursors.TP_cursor.png", 0, 0);
            MKT_CursorActiveItem = ImageLoader.LoadCursor("h_chart.cursors.MKT_cursor.png", 0, 0);
            CloseCursorActiveItem = ImageLoader.LoadCursor("h_chart.cursors.close_cursor.png", 0, 0);
            GrabCursorActiveItem = ImageLoader.LoadCursor("h_chart.cursors.Grab_active_cursor.png", 0, 0);
            GroupCursor = ImageLoader.LoadCursor("h_chart.cursors.Group_action_cursor.png", 0, 0);
            OcoCursor = ImageLoader.LoadCursor("h_chart.cursors.OCO_cursor.png", 0, 0);

            _labelFont = ThemeManager.Current2().ThemePalette.Font_12px_regular;

            _buyActiveBrush = ThemeManager.Current2().ThemePalette.ChartVisualTrading_buyBackgroundActiveBrush;
            _sellActiveBrush = ThemeManager.Current2().ThemePalette.ChartVisualTrading_sellBackgroundActiveBrush;
        }

        private void OnLevelChanged(object sender, EventArgs e)
        {
            _renderHost.NeedsRepaint = true;
        }


        #region Paint callbacks

        /// <summary>
        /// Caches the new size and redoes the layout. The render host is resized only when both
        /// dimensions are positive, so a zero-sized control, for example while minimized, keeps its
        /// old buffer. Any exception, including one from base.OnResize, is swallowed.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                _width = Width;
                _height = Height;

                LayoutControls();
                if (_width > 0 && _height > 0)
                {
                    _renderHost.SetSize(_width, _height);
                    _renderHost.NeedsRepaint = true;
                }
                base.OnResize(e);
            }
            catch { }
        }

        /// <summary>
        /// When called off the UI thread, such as from a timer callback, it posts itself back
        /// through BeginInvoke and returns at once. On the UI thread, Refresh invalidates the
        /// control and paints it synchronously.
        /// </summary>
        public void RequestRepaint()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ActionCallback(RequestRepaint));
                return;
            }

            this.Refresh();
        }
        #endregion

        /// <summary>
        /// Ticks the trade panel if present, then recomputes the three auto-cancel flags from the
        /// current instrument and account, overwriting the constructor's defaults of true.
        /// </summary>
        public void UpdateMarketState()
        {
            if (_tradePanel != null)
            {
                _tradePanel.Tick();
            }

            _autoCancelLimit = Utils.CheckIfIsAutoCancelLimit(CurrentInstrument, CurrentAccount);
            _autoCancelMarket = Utils.CheckIfIsAutoCancelMKT(CurrentInstrument, CurrentAccount);
            _autoCancelStop = Utils.CheckIfIsAutoCancelStop(CurrentInstrument, CurrentAccount);
        }

        /// <summary>
        /// The impulse indicators are reset by timeout before the connection check, so they keep
        /// expiring even while disconnected. Everything after that check, including updating
        /// _lastPosition, is skipped when there is no connection.
        /// </summary>
        public void ProcessTick()
        {
            long nowTicks = Utils.GetCurrentTime().Ticks;
            IPosition current;

            for (int i = 0; i < _impulseIndicators.Length; i++)
            {
                _impulseIndicators[i].ResetOnTimeout(nowTicks);
            }

            if (!AppContext2.AppContext.CurrentUser().Connection.IsConnected())
            {
                return;
            }

            // FindWorkingOrder gives the current position, or null when there is none; the bracket
            // logic below compares it with _lastPosition.
            current = FindWorkingOrder;
            _positionInfoPanel.UpdateData();

            // While the cooldown is positive, each call decrements it and skips the bracket logic.
            // For example, after SetCooldown sets it to 6, calls one to six count it down to 0 and
            // the seventh call evaluates brackets again.
            if (_cooldownTicks > 0)
            {
                _cooldownTicks--;
            }
            else if (_autoBracketEnabled && !_bracketSuspended)
            {
                // The states are compared across calls. Going from no position to a position
                // cancels pre-open orders and adds brackets. Going from a position to none cancels
                // post-close orders. A switch to a different position id optionally cancels the
                // account's open orders, then adds brackets.
                bool hadPosition = _lastPosition != null;
                bool hasPosition = current != null;

                if (!hadPosition && hasPosition)
                {
                    CancelOrdersBeforeOpen();
                    AddMissingBrackets(current);
                }
                else if (hadPosition && !hasPosition)
                {
                    CancelOrdersAfterClose();
                }
                else if (hadPosition && hasPosition && _lastPosition.GetId() != current.GetId())
                {
                    if (_cancelOrdersAfterClose)
                    {
                        Utils.WriteLog("Cancel all orders", new object[] { "Scalper: Cancel all orders after close position", EventSourceCode.Scalper });
                        CancelOpenOrdersForAccount();
                    }
                    AddMissingBrackets(current);
                }

                // For the same position instance, brackets are re-added when the amount has
                // changed since the last call or when either the stop loss or the take profit is
                // missing. The check therefore repeats on every call while one of them is absent.
                if (hadPosition && current == _lastPosition)
                {
                    bool amountChanged = _lastPositionAmount != _lastPosition.Amount;
                    if (amountChanged || current.GetStopLoss() == null || current.GetTakeProfit() == null)
                    {
                        _lastPositionAmount = _lastPosition.Amount;
                        AddMissingBrackets(current);
                    }
                }
            }

            if (_tradePanel != null)
            {
                _tradePanel.RecalculateTotal();
            }

            // _lastPosition changes only at the end, so the transition checks above always compare
            // against the previous call's state. With no position, the stored amount becomes 0.
            if (_lastPosition != current)
            {
                _lastPosition = current;
                _lastPositionAmount = _lastPosition != null ? _lastPosition.Amount : 0d;
                _renderHost.NeedsRepaint = true;
            }
        }

        /// <summary>
        /// The stop loss is added only when IsBidEnabled is true and none exists. The take profit
        /// is added only when IsAskEnabled is true and none exists. Existing brackets are left
        /// untouched.
        /// </summary>
        private void AddMissingBrackets(IPosition position)
        {
            if (IsBidEnabled && position.GetStopLoss() == null)
            {
                ShiftStopLossPrice();
            }
            if (IsAskEnabled && position.GetTakeProfit() == null)
            {
                ShiftTakeProfitPrice();
            }
        }

        /// <summary>
        /// Starting the cooldown before reinitializing the trade panel keeps ProcessTick from
        /// adding brackets during the next six calls.
        /// </summary>
        public void ResetTrading()
        {
            SetCooldown();
            if (_tradePanel != null)
            {
                _tradePanel.Reinitilize();
            }
        }

        /// <summary>
        /// Repopulates the trade panel only when it exists; otherwise it does nothing.
        /// </summary>
        public void RefreshContent()
        {
            if (_tradePanel != null)
            {
                _tradePanel.Populate();
            }
        }

        /// <summary>
        /// Six is counted in ProcessTick calls, not in time units.
        /// </summary>
        private void SetCooldown()
        {
            _cooldownTicks = 6;
        }
    }
}
