/*
 * Base for visual-trading chart tools. It holds process-wide pens, brushes, bitmaps and cursors
 * shared by every tool, plus mouse handling that records the hovered and pressed hit areas in a
 * SelectionState. It also supplies tooltips for the trailing-stop, stop-loss and take-profit
 * areas, and a profit/loss formatter. The static constructor builds the shared resources once and
 * registers InitializeResources as a theme handler, so theme switches rebuild them in place. The
 * mouse handlers recompute the hit area under the cursor and request a redraw only when it differs
 * from the stored one.
 */
using System;
using System.Drawing;

using com.TalnoNor.Trading.cache;
using System.Windows.Forms;
using TradeOrder = OrderTypes.ProtectiveOrder;
using OrderBase = OrderTypes.PositionBase;
using FXOrder = OrderTypes.PositionBase;
using PositionItem = OrderTypes.Position2;
using TradeItem = OrderTypes.PositionBase;

namespace Charting
{
    public abstract partial class TradingChartTool: ChartDrawing, IDisposable
    {
        /// <summary>
        /// The setter writes the backing field only when the value differs and raises nothing
        /// itself, so callers must request any repaint.
        /// </summary>
        public virtual bool Hovered
        {
            get => isHovered;
            set
            {
                if(isHovered != value)
                {
                    isHovered = value;
                }
            }
        }

        public virtual bool Visible => true;

        /// <summary>
        /// Null means the tool states no preference; GetTooltip reads these through
        /// GetValueOrDefault, so null behaves as false.
        /// </summary>
        public virtual bool? IsAllowOTHTrading => null;
        public virtual bool? IsAllowOTHTradingSL => null;
        public virtual bool? IsAllowOTHTradingTP => null;

        /// <summary>
        /// themeStyle is captured once at type initialization; later theme changes rerun
        /// InitializeResources but do not update it.
        /// </summary>
        static TradingChartTool()
        {
            themeStyle = ThemeManager.Instance.ThemeCode;
            InitializeResources();
            ThemeManager.Instance.AddBaseThemeHandler(InitializeResources, false);
        }

        /// <summary>
        /// Returning SelectionState here is what makes the casts of Selection to SelectionState
        /// throughout this class valid.
        /// </summary>
        protected override ToolState CreateSetection() => new SelectionState(this);

        /// <summary>
        /// Objects this method builds itself (new pens, brushes, faded bitmaps and cloned images)
        /// are disposed before being replaced. Values taken directly from the theme, the image
        /// cache or ColorUtils are only reassigned. InitializeLineResources runs last, after every
        /// shared resource here is rebuilt.
        /// </summary>
        public static void InitializeResources()
        {
            grayPen?.Dispose();
            grayBrush?.Dispose();
            buyBrush?.Dispose();
            sellBrush?.Dispose();
            buyLabelImageFaded?.Dispose();
            sellLabelImageFaded?.Dispose();
            sellTextBrush?.Dispose();
            sellTextActiveBrush?.Dispose();
            sellHoverBrush?.Dispose();
            buyBorderPen?.Dispose();
            sellBorderPen?.Dispose();
            buyBorderBrush?.Dispose();
            sellBorderBrush?.Dispose();
            buyTextBrush?.Dispose();
            buyTextActiveBrush?.Dispose();
            buyHoverBrush?.Dispose();
            separatorBrush?.Dispose();
            trailingIcon?.Dispose();
            menuButtonImage?.Dispose();
            grayPen = new Pen(Color.Gray);

            grayBrush = new SolidBrush(Color.Gray);
            buyBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.BuyColor);
            sellBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.SellColor);

            // Matrix33 scales the alpha channel, so 0.5 makes the faded labels half-transparent
            // copies of the originals.
            var colorMatrix = new System.Drawing.Imaging.ColorMatrix
            {
                Matrix33 = 0.5f
            };
            var imageAttributes = new System.Drawing.Imaging.ImageAttributes();
            imageAttributes.SetColorMatrix(colorMatrix);
            buyLabelImage = ThemeManager.Instance.ActiveTheme.GetBitmap("p_visual_trading.trade_label_buy.png", false);
            sellLabelImage = ThemeManager.Instance.ActiveTheme.GetBitmap("p_visual_trading.trade_label_sell.png", false);
            // Each faded bitmap matches its source size, is drawn once through the alpha
            // attributes, and its Graphics is disposed immediately.
            buyLabelImageFaded = new Bitmap(buyLabelImage.Width, buyLabelImage.Height);
            Graphics grP = Graphics.FromImage(buyLabelImageFaded);
            grP.DrawImage(buyLabelImage, new Rectangle(0, 0, buyLabelImage.Width, buyLabelImage.Height), 0, 0, buyLabelImage.Width, buyLabelImage.Height, GraphicsUnit.Pixel, imageAttributes);
            grP.Dispose();
            sellLabelImageFaded = new Bitmap(sellLabelImage.Width, sellLabelImage.Height);
            Graphics grN = Graphics.FromImage(sellLabelImageFaded);
            grN.DrawImage(sellLabelImage, new Rectangle(0, 0, sellLabelImage.Width, sellLabelImage.Height), 0, 0, sellLabelImage.Width, sellLabelImage.Height, GraphicsUnit.Pixel, imageAttributes);
            grN.Dispose();
            imageAttributes.Dispose();
            hoverCursor = ThemeManager.Instance.ActiveTheme.GetCursor(ThemeManager.Instance.ActiveTheme.Chart_BilletHoverCursor);
            sellBackgroundActive = ChartStyles.ColorUtils.Convert(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_sellBackgroundActiveColor);
            sellBackgroundDefault = ChartStyles.ColorUtils.Convert(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_sellBackgroundDefaultColor);
            sellTextBrush = new SolidBrush(Color.White);
            sellTextActiveBrush = new SolidBrush(Color.White);
            sellHoverBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_sellBackgroundActiveColor);
            labelTextBrush = ThemeManager.Instance.ActiveTheme.Brushes.LabelForeBrush;
            labelTextActiveBrush = ThemeManager.Instance.ActiveTheme.Brushes.ContentTextBrush;
            buyBackgroundActive = ChartStyles.ColorUtils.Convert(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_buyBackgroundActiveColor);
            buyBackgroundDefault = ChartStyles.ColorUtils.Convert(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_buyBackgroundDefaultColor);
            buyBorderBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_buySeparatorColor);
            sellBorderBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_sellSeparatorColor);
            // The border pens are built from the border brushes just created, so both are rebuilt
            // in the same pass.
            buyBorderPen = new Pen(buyBorderBrush);
            sellBorderPen = new Pen(sellBorderBrush);
            buyTextBrush = new SolidBrush(Color.White);
            buyTextActiveBrush = new SolidBrush(Color.White);
            buyHoverBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_buyBackgroundActiveColor);
            separatorBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.ChartVisualTrading_graySeparatorColor);
            profitBrush = ThemeManager.Instance.ActiveTheme.Brushes.TableValueUpForeBrush;
            lossBrush = ThemeManager.Instance.ActiveTheme.Brushes.TableValueDownForeBrush;
            positionIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("p_visual_trading.scalper_position_white.png", false);
            orderIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("p_visual_trading.scalper_order_white.png", false);
            overnightButtonImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.buttons.chart_quantity_bar_overnight_button_default.png", false);
            // Cloning gives this class its own copies of these two images, which the next call
            // disposes.
            trailingIcon = (Image)ThemeManager.Instance.ActiveTheme.GetBitmap("components.sl_tp.10x14_tr_default.png", false).Clone();
            menuButtonImage = (Image)ThemeManager.Instance.ActiveTheme.GetBitmap("components.buttons.14x22_three_dots_button.png", false).Clone();
            closeIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("p_visual_trading.icon_close.png", false);
            closeLinkedIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("p_visual_trading.icon_close_linked.png", false);
            linkedOrderIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("p_visual_trading.icon_linked_order.png", false);
            linkepriviTecltIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("p_visual_trading.icon_linked_order_alt.png", false);
            overnightButtonCheckedImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.buttons.chart_quantity_bar_overnight_button_checked.png", false);
            moveCursorImage = Assets.ImageCache.Load("p_visual_trading.cursor-move.png", 0, 0);
            moveCursorActiveImage = Assets.ImageCache.Load("p_visual_trading.cursor-move-active.png", 0, 0);
            InitializeLineResources();
        }

        internal override void SelectionChanged(ChartMode state)
        {
        }

        /// <summary>
        /// A point counts as Chart only when a selector with a chart exists and IsSelectCheck
        /// accepts it against the chart's client rectangle; otherwise it is No.
        /// </summary>
        protected override int FindSelectedPoint(int x, int y)
        {
            if(VisualTradingSelector?.Chart != null && IsSelectCheck(x, y, VisualTradingSelector.Chart.ClientRectangle))
                return (int)HitArea.Chart;
            return (int)HitArea.No;
        }

        /// <summary>
        /// Example: a buy with open 1.1000, close 1.1050, amount 10000, contract factor 1 and
        /// coefficient 1 gives 0.005 × 10000 = 50, and the same sell gives -50. The result is
        /// formatted by the asset balance when one was found, otherwise by the account, otherwise
        /// as "0.00".
        /// </summary>
        public static string FormatProfitLoss(TradeItem ordOrPos, double openPrice, double closePrice, double amount)
        {
            bool loadProfitInQuoteCurrency =
                UserSession.Current.IsFunctionAllowed("FUNCTION_PL_IN_QUOTE_CURRENCY");

            var account = ordOrPos.GetAccount();
            var instrument = ordOrPos.GetInstrument();
            // The asset balance is looked up by the instrument's Exp2 only in quote-currency mode
            // and only when both instrument and account exist.
            var assetBalance = loadProfitInQuoteCurrency && instrument != null && account != null
                                   ? account.GetAssetBalanceByName(instrument.Exp2)
                                   : null;
            // The coefficient is 1 in quote-currency mode, since no conversion is needed.
            // Otherwise a position's own nonzero cross-price coefficient wins over the order's
            // cross rate to the account currency.
            double amountCalcCoef;
            if (!loadProfitInQuoteCurrency && ordOrPos is PositionItem java && java.OpenCrossPrice != 0d)
                amountCalcCoef = java.OpenCrossPrice;
            else
                amountCalcCoef = loadProfitInQuoteCurrency ? 1d : ordOrPos.GetCrossRate();
            // A zero or NaN coefficient falls back to 1, so the result is left unconverted rather
            // than becoming zero or NaN.
            if (amountCalcCoef == 0d || double.IsNaN(amountCalcCoef))
                amountCalcCoef = 1d;

            // Values go through decimal for the calculation and back to double only for
            // formatting: (close - open) x side x amount x contract factor x cross rate.
            decimal side = ordOrPos.GetSide() == OrderNames.SideSell ? -1m : 1m;
            // Converting double to decimal throws OverflowException when a price, amount or
            // coefficient is NaN, infinite or outside the decimal range.
            decimal retVal = ((decimal)closePrice - (decimal)openPrice) * side * (decimal)amount
                             * (decimal)OrderTypes.Position2.GetContractFactor(instrument) * (decimal)amountCalcCoef;

            if (null != assetBalance)
                return assetBalance.formatTruncatePrice((double)retVal);
            return account != null ? account.formatTruncatePrice((double)retVal) : ((double)retVal).ToString("0.00");
        }

        #region Функции для работы функционала перетаскивания и щелчка по меткам. Общие для разных инструментов.

        protected override int MinDistanceForStartMoving => 5;

        /// <summary>
        /// Only after the base activation succeeds are the pressed area under the point and the
        /// starting Y of the move recorded; if it fails, neither is touched.
        /// </summary>
        public override bool ProcessActivate(int x, int y, Rectangle screenRect)
        {
            if(base.ProcessActivate(x, y, screenRect))
            {
                ((SelectionState)Selection).ActiveArea = GetCurrentSelection(x, y);
                MovingState.StartY = y;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Entering recomputes the hit area exactly as a move does, and sets NeedRedraw only on a
        /// change to avoid a repaint per event.
        /// </summary>
        internal override void OnMouseEnter(ChartHitMouseEventArgs e)
        {
            HitArea selectionPoint = GetCurrentSelection(e.Location.X, e.Location.Y);
            if(((SelectionState)Selection).HoverArea != selectionPoint)
            {
                ((SelectionState)Selection).HoverArea = selectionPoint;
                e.NeedRedraw = true;
            }
        }

        internal override void OnMouseMove(ChartHitMouseEventArgs e)
        {
            // The same change check as on entry keeps ordinary mouse movement from repainting when
            // the area under the cursor stays the same.
            HitArea selectionPoint = GetCurrentSelection(e.Location.X, e.Location.Y);
            if(((SelectionState)Selection).HoverArea != selectionPoint)
            {
                ((SelectionState)Selection).HoverArea = selectionPoint;
                e.NeedRedraw = true;
            }
        }

        /// <summary>
        /// On leaving, the hover area resets to Chart rather than No, with a redraw only if it held
        /// something else.
        /// </summary>
        internal override void OnMouseLeave(ChartHitMouseEventArgs e)
        {
            if(HitArea.Chart != ((SelectionState)Selection).HoverArea)
            {
                ((SelectionState)Selection).HoverArea = HitArea.Chart;
                e.NeedRedraw = true;
            }
        }

        /// <summary>
        /// Null means the tool asks for no cursor of its own; derived tools override this.
        /// </summary>
        internal virtual Cursor GetCursor(ChartHitMouseEventArgs e) => null;

        /// <summary>
        /// The text follows the hovered area, switching to the overnight wording when the matching
        /// allow flag is true. An empty rectangle is passed, and any other area gets no tooltip.
        /// </summary>
        internal virtual ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            switch(((SelectionState)Selection).HoverArea)
            {
                case HitArea.TrailingStop:
                    return new ChartTooltip(Localization2.Translate("TradeTool.Trailing Stop"), TooltipTypes.TooltipAlignment.Top, new Rectangle());
                case HitArea.StopLoss:
                    return new ChartTooltip(IsAllowOTHTradingSL.GetValueOrDefault() ? Localization2.Translate("TradeTool.Drag to set SL overnight order") : Localization2.Translate("TradeTool.Drag to set SL order"), TooltipTypes.TooltipAlignment.Top, new Rectangle());
                case HitArea.TakeProfit:
                    return new ChartTooltip(IsAllowOTHTradingTP.GetValueOrDefault() ? Localization2.Translate("TradeTool.Drag to set TP overnight order") : Localization2.Translate("TradeTool.Drag to set TP order"), TooltipTypes.TooltipAlignment.Top, new Rectangle());
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Only the selector reference is dropped; the static resources are shared by all tools and
        /// stay alive.
        /// </summary>
        public virtual void Dispose()
        {
            VisualTradingSelector = null;
        }

        #region Selection class

        protected class SelectionState : ToolState
        {
            public SelectionState(ChartDrawing tool) : base(tool)
            {
            }

        #region Fields

        // The pressed and the hovered part of the line, kept in the drawing state's PressedArea and
        // HoverArea (which the alert line reads) under the names the other lines use.
        public HitArea ActiveArea { get { return (HitArea)PressedArea; } set { PressedArea = (int)value; } }
        protected internal HitArea hjb { get { return ActiveArea; } set { ActiveArea = value; } }
        protected internal HitArea hjc { get { return HoverArea; } set { HoverArea = value; } }
        /// <summary>
        /// new hides the base integer HoverArea with a typed one over the same storage. Code
        /// holding a SelectionState sees HitArea, while code holding the base type sees the raw
        /// int.
        /// </summary>
        public new HitArea HoverArea { get { return (HitArea)base.HoverArea; } set { base.HoverArea = (int)value; } }

        #endregion

        #region Fields

        #endregion
    }

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// These statics are shared by every tool instance and reassigned wholesale whenever
        /// InitializeResources runs.
        /// </summary>
        protected internal static SolidBrush buyBackgroundActive;
        protected internal static SolidBrush buyBackgroundDefault;
        protected internal static Pen buyBorderPen;
        protected internal static SolidBrush buyBrush;
        protected internal static Bitmap buyLabelImage;
        protected internal static Bitmap buyLabelImageFaded;
        protected internal static Bitmap closeIcon;
        protected internal static Bitmap closeLinkedIcon;
        protected internal static SolidBrush grayBrush;
        protected internal static Pen grayPen;
        protected internal static Cursor hoverCursor;
        /// <summary>
        /// The only per-instance field in this list; it backs the Hovered property.
        /// </summary>
        protected internal bool isHovered;
        protected internal static Bitmap linkedOrderIcon;
        protected internal static Bitmap linkepriviTecltIcon;
        protected internal static SolidBrush lossBrush;
        protected internal static Image menuButtonImage;
        protected internal static Bitmap moveCursorActiveImage;
        protected internal static Bitmap moveCursorImage;
        protected internal static Bitmap orderIcon;
        protected internal static Bitmap overnightButtonCheckedImage;
        protected internal static Bitmap overnightButtonImage;
        protected internal static Bitmap positionIcon;
        protected internal static SolidBrush profitBrush;
        protected internal static SolidBrush sellBackgroundActive;
        protected internal static SolidBrush sellBackgroundDefault;
        protected internal static Pen sellBorderPen;
        protected internal static SolidBrush sellBrush;
        protected internal static Bitmap sellLabelImage;
        protected internal static Bitmap sellLabelImageFaded;
        protected internal static SolidBrush separatorBrush;
        /// <summary>
        /// Set only by the static constructor.
        /// </summary>
        protected internal static com.TalnoNor.Trading.ThemeCode themeStyle;
        protected internal static Image trailingIcon;

        #endregion

    }
}
