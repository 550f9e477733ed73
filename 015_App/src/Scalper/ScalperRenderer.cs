/*
 * Paints a scalper price ladder onto a GDI+ surface in three columns: size/volume on the left,
 * price in the middle and working orders on the right. Positions, an OCO anchor row, the hover row
 * and column headers are drawn on top. Each colour, width or opacity property rebuilds its brush
 * or pen when set, so ThemeChanged and SetColorScheme must run before DrawMarketDepth, which reads
 * those brushes directly. DrawMarketDepth first has SplitHighlighted divide orders and ladder rows
 * into a set linked to the hovered order and the rest. It draws the rest, the positions, OCO
 * anchor, hover row and headers, then lays a fade over them and redraws the linked set on top
 * through DrawOrders and DrawPriceLevel. UpdateOrderBrushes keeps a map from order id to a palette
 * brush, shared between linked orders.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Instruments2;
using MarketDepth;
using Parties;
using Positions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ChartMode = Scalper.HitTestArea;
using __na7f8801c06be0fead0fb6cf4 = OrderTypes.PositionBase;
using HitTestResult = Scalper.HitTestInfo2;
using OrderLine = Scalper.DraggingOrder;
namespace Scalper
{
    public partial class ScalperRenderer : Resources.IThemeable
    {
        /// <summary>
        /// Fixed palette of ten brushes that UpdateOrderBrushes hands out to order ids. Each
        /// renderer copies this list into freeOrderBrushes, but the brush objects themselves are
        /// static and shared by every instance.
        /// </summary>
        private static List<SolidBrush> defaultOrderBrushes = new List<SolidBrush>() {
            new SolidBrush(Color.FromArgb(255, 255, 0)),
            new SolidBrush(Color.FromArgb(0, 0, 0)),
            new SolidBrush(Color.FromArgb(255, 255, 255)),
            new SolidBrush(Color.FromArgb(248, 136, 255)),
            new SolidBrush(Color.FromArgb(246, 170, 7)),
            new SolidBrush(Color.FromArgb(0, 255, 0)),
            new SolidBrush(Color.FromArgb(32, 88, 103)),
            new SolidBrush(Color.FromArgb(13, 237, 197)),
            new SolidBrush(Color.FromArgb(112, 218, 253)),
            new SolidBrush(Color.FromArgb(176, 176, 176))
        };

        /// <summary>
        /// Handed out when freeOrderBrushes is empty; UpdateOrderBrushes never puts it back into
        /// the free list, so several orders can hold it at once.
        /// </summary>
        private static SolidBrush fallbackOrderBrush = new SolidBrush(Color.FromArgb(0, 0, 255));

        /// <summary>
        /// Price-to-pixel mapping for the ladder: the visible price range runs from BasePrice at
        /// the top down to PriceAtHeight at the bottom, and every row is PixelsPerTick pixels tall.
        /// </summary>
        private PriceLadder.PriceLevelCalculator scale;
        private double sizePercent;
        /// <summary>
        /// When false, DrawPriceLevel prints "---" instead of the price on rows strictly inside the
        /// spread.
        /// </summary>
        private bool showSpreadPrices;
        /// <summary>
        /// Lots forces quantities to be shown in lots and RealSize forces raw size; any other value
        /// falls back to the application's IsQuantityInLots setting in FormatAmount.
        /// </summary>
        private LotsMode lotsMode;
        /// <summary>
        /// compactVolume and volumeDecimals are only passed through to Level2QuoteItem.FormatVolume
        /// for the volume-delta badges.
        /// </summary>
        private bool compactVolume;
        private int volumeDecimals;
        /// <summary>
        /// A delta badge is drawn only when the absolute SizeChange is strictly greater than
        /// volumeDeltaThreshold, so with the default of 5 a change of exactly 5 shows nothing.
        /// </summary>
        private bool showVolumeDelta;
        private int volumeDeltaThreshold;
        /// <summary>
        /// Each colour field below has a paired brush or pen that only the matching property setter
        /// rebuilds; writing the colour field directly would leave the old brush in use.
        /// </summary>
        private Color maxVolumeBidBackgroundColor;
        private SolidBrush maxVolumeBidBackgroundBrush;
        private Color maxVolumeAskBackgroundColor;
        private SolidBrush maxVolumeAskBackgroundBrush;
        private Color plusOrderBackgroundColor;
        private SolidBrush plusOrderBackgroundBrush;
        private Color plusOrderTextColor;
        private SolidBrush plusOrderTextBrush;
        private Color minusOrderBackgroundColor;
        private SolidBrush minusOrderBackgroundBrush;
        private Color minusOrderTextColor;
        private SolidBrush minusOrderTextBrush;
        /// <summary>
        /// modifyOrderBrush and modifyOrderPen are set only in ThemeChanged and replace the side
        /// colours when a chip's price has been overridden.
        /// </summary>
        private SolidBrush modifyOrderBrush;
        private Pen modifyOrderPen;
        private Color askBackgroundColor;
        private SolidBrush askBackgroundBrush;
        private Color bidBackgroundColor;
        private SolidBrush bidBackgroundBrush;
        private Color bestAskBackgroundColor;
        private SolidBrush bestAskBackgroundBrush;
        private Color bestBidBackgroundColor;
        private SolidBrush bestBidBackgroundBrush;
        private Color spreadBackgroundColor;
        private SolidBrush spreadBackgroundBrush;
        private Color spreadTextColor;
        private SolidBrush spreadTextBrush;
        private Color askTextColor;
        private SolidBrush askTextBrush;
        private Color bidTextColor;
        private SolidBrush bidTextBrush;
        private Color bestAskTextColor;
        private SolidBrush bestAskTextBrush;
        private Color bestBidTextColor;
        private SolidBrush bestBidTextBrush;
        private Color volumeAskBackgroundColor;
        private SolidBrush volumeAskBackgroundBrush;
        private Color volumeAskTextColor;
        private SolidBrush volumeAskTextBrush;
        private Color volumeBidBackgroundColor;
        private SolidBrush volumeBidBackgroundBrush;
        private Color volumeBidTextColor;
        private SolidBrush volumeBidTextBrush;
        private Color gridColor;
        private Pen gridPen;
        private Color hoverPenColor;
        private int hoverPenWidth;
        private int hoverPenOpacity;
        /// <summary>
        /// Rebuilt from hoverPenColor, hoverPenWidth and hoverPenOpacity whenever any of the three
        /// changes, so it always reflects all three current values.
        /// </summary>
        private Pen hoverPen;
        private bool showGridLines;
        private Font textFont;
        /// <summary>
        /// Underlined copy of textFont, used for stop-side quantity labels in DrawOrders.
        /// </summary>
        private Font underlineFont;
        private DataGridViewContentAlignment textAlignment;
        /// <summary>
        /// Derived from TextAlignment with vertical centring forced; used for price and volume text
        /// in DrawPriceLevel.
        /// </summary>
        private StringFormat textFormat;
        private string priceHeader;
        private string sizeHeader;
        private string ordersHeader;
        /// <summary>
        /// Maps an order id to its palette brush; a linked order reuses the brush already stored
        /// under the id it binds to.
        /// </summary>
        private Dictionary<string, SolidBrush> orderBrushes;
        /// <summary>
        /// Palette brushes not currently assigned; taken from the front and returned at the end, so
        /// the colours cycle in palette order.
        /// </summary>
        private List<SolidBrush> freeOrderBrushes;
        /// <summary>
        /// Default false: volume bars grow rightward from column1_X and the max-size strip sits at
        /// the right edge of the size column.
        /// </summary>
        private bool alignVolumeRight;
        /// <summary>
        /// Drawn over the whole ladder before the highlighted orders and rows are painted again, so
        /// everything not linked to the hovered order appears dimmed.
        /// </summary>
        private SolidBrush fadeBrush;
        private Bitmap ocoIcon;
        /// <summary>
        /// Set only through SetColorScheme; used for the two separator ticks on chips that hold
        /// more than one order.
        /// </summary>
        private Color mainBackgroundColor;
        private Color buyBackgroundColor;
        private SolidBrush buyBackgroundBrush;
        private Pen buyPrimaryPen;
        private Pen buySecondaryPen;
        /// <summary>
        /// drawPositionLine draws a line left of the ladder at a single-side position's row;
        /// drawOrderLine draws each order's middle line across the size column.
        /// </summary>
        private bool drawPositionLine;
        private int primaryPenWidth;
        private int primaryPenOpacity;
        private bool drawOrderLine;
        private int secondaryPenWidth;
        private int secondaryPenOpacity;
        private Color buyTextColor;
        private SolidBrush buyTextBrush;
        private Color sellBackgroundColor;
        private SolidBrush sellBackgroundBrush;
        private Pen sellPrimaryPen;
        private Pen sellSecondaryPen;
        private Color sellTextColor;
        private SolidBrush sellTextBrush;
        private Color profitBackgroundColor;
        private SolidBrush profitBackgroundBrush;
        private Color lossBackgroundColor;
        private SolidBrush lossBackgroundBrush;
        private Color nonePnLBackgroundColor;
        private SolidBrush nonePnLBackgroundBrush;
        private Pen nonePnLPen;
        /// <summary>
        /// Heatmap modes colour whole rows from each LadderItem's own colours; Bars modes draw
        /// proportional volume bars in the size column.
        /// </summary>
        private VolumeColoringMode volumeColoringMode;
        /// <summary>
        /// DrawMarketDepth resets ordersColumnWidth to 60 and rightMargin to 6 on every call and
        /// recomputes priceColumnWidth from the measured price text, so the constructor values only
        /// hold until the first paint.
        /// </summary>
        private int ordersColumnWidth;
        private int priceColumnWidth;
        private int rightMargin;
        /// <summary>
        /// Cleared at the end of UpdateOrderBrushes; no other code here reads or sets it.
        /// </summary>
        private bool orderBrushesChanged;

        public Color MaxVolumeBidBackgroundColor
        {
            get
            {
                return maxVolumeBidBackgroundColor;
            }
            set
            {
                maxVolumeBidBackgroundColor = value;
                // Every colour setter below follows this pattern: store the colour, then create a
                // fresh brush from it so the draw methods pick up the change on the next paint.
                maxVolumeBidBackgroundBrush = new SolidBrush(maxVolumeBidBackgroundColor);
            }
        }

        public Color MaxVolumeAskBackgroundColor
        {
            get
            {
                return maxVolumeAskBackgroundColor;
            }
            set
            {
                maxVolumeAskBackgroundColor = value;
                maxVolumeAskBackgroundBrush = new SolidBrush(maxVolumeAskBackgroundColor);
            }
        }

        public Color PlusOrderBackgroundColor
        {
            get
            {
                return plusOrderBackgroundColor;
            }
            set
            {
                plusOrderBackgroundColor = value;
                plusOrderBackgroundBrush = new SolidBrush(plusOrderBackgroundColor);
            }
        }

        public Color PlusOrderTextColor
        {
            get
            {
                return plusOrderTextColor;
            }
            set
            {
                plusOrderTextColor = value;
                plusOrderTextBrush = new SolidBrush(plusOrderTextColor);
            }
        }

        public Color MinusOrderBackgroundColor
        {
            get
            {
                return minusOrderBackgroundColor;
            }
            set
            {
                minusOrderBackgroundColor = value;
                minusOrderBackgroundBrush = new SolidBrush(minusOrderBackgroundColor);
            }
        }

        public Color MinusOrderTextColor
        {
            get
            {
                return minusOrderTextColor;
            }
            set
            {
                minusOrderTextColor = value;
                minusOrderTextBrush = new SolidBrush(minusOrderTextColor);
            }
        }

        public Color AskBackgroundColor
        {
            get
            {
                return askBackgroundColor;
            }
            set
            {
                askBackgroundColor = value;
                askBackgroundBrush = new SolidBrush(askBackgroundColor);
            }
        }

        public Color BidBackgroundColor
        {
            get
            {
                return bidBackgroundColor;
            }
            set
            {
                bidBackgroundColor = value;
                bidBackgroundBrush = new SolidBrush(bidBackgroundColor);
            }
        }

        public Color BestAskBackgroundColor
        {
            get
            {
                return bestAskBackgroundColor;
            }
            set
            {
                bestAskBackgroundColor = value;
                bestAskBackgroundBrush = new SolidBrush(bestAskBackgroundColor);
            }
        }

        public Color BestBidBackgroundColor
        {
            get
            {
                return bestBidBackgroundColor;
            }
            set
            {
                bestBidBackgroundColor = value;
                bestBidBackgroundBrush = new SolidBrush(bestBidBackgroundColor);
            }
        }

        public Color SpreadBackgroundColor
        {
            get
            {
                return spreadBackgroundColor;
            }
            set
            {
                spreadBackgroundColor = value;
                spreadBackgroundBrush = new SolidBrush(spreadBackgroundColor);
            }
        }

        public Color SpreadTextColor
        {
            get
            {
                return spreadTextColor;
            }
            set
            {
                spreadTextColor = value;
                spreadTextBrush = new SolidBrush(spreadTextColor);
            }
        }

        public Color AskTextColor
        {
            get
            {
                return askTextColor;
            }
            set
            {
                askTextColor = value;
                askTextBrush = new SolidBrush(askTextColor);
            }
        }

        public Color BidTextColor
        {
            get
            {
                return bidTextColor;
            }
            set
            {
                bidTextColor = value;
                bidTextBrush = new SolidBrush(bidTextColor);
            }
        }

        public Color BestAskTextColor
        {
            get
            {
                return bestAskTextColor;
            }
            set
            {
                bestAskTextColor = value;
                bestAskTextBrush = new SolidBrush(bestAskTextColor);
            }
        }

        public Color BestBidTextColor
        {
            get
            {
                return bestBidTextColor;
            }
            set
            {
                bestBidTextColor = value;
                bestBidTextBrush = new SolidBrush(bestBidTextColor);
            }
        }

        public Color VolumeAskBackgroundColor
        {
            get
            {
                return volumeAskBackgroundColor;
            }
            set
            {
                volumeAskBackgroundColor = value;
                volumeAskBackgroundBrush = new SolidBrush(volumeAskBackgroundColor);
            }
        }

        public Color VolumeAskTextColor
        {
            get
            {
                return volumeAskTextColor;
            }
            set
            {
                volumeAskTextColor = value;
                volumeAskTextBrush = new SolidBrush(volumeAskTextColor);
            }
        }

        public Color VolumeBidBackgroundColor
        {
            get
            {
                return volumeBidBackgroundColor;
            }
            set
            {
                volumeBidBackgroundColor = value;
                volumeBidBackgroundBrush = new SolidBrush(volumeBidBackgroundColor);
            }
        }

        public Color VolumeBidTextColor
        {
            get
            {
                return volumeBidTextColor;
            }
            set
            {
                volumeBidTextColor = value;
                volumeBidTextBrush = new SolidBrush(volumeBidTextColor);
            }
        }

        public Color GridColor
        {
            get
            {
                return gridColor;
            }
            set
            {
                gridColor = value;
                // The grid pen is 1 px wide; it draws column separators in DrawMarketDepth and the
                // per-row price-column divider in DrawPriceLevel.
                gridPen = new Pen(gridColor);
            }
        }

        public Color HoverPenColor
        {
            get
            {
                return hoverPenColor;
            }
            set
            {
                hoverPenColor = value;
                // The three hover properties can be set in any order, because each setter rebuilds
                // the pen from all three stored values. A setter that runs before the others have
                // been set uses their current field values, such as an opacity of 0 before
                // HoverPenOpacity is assigned.
                hoverPen = Utils.CreateLinePen(hoverPenColor, hoverPenWidth, hoverPenOpacity);
            }
        }

        public int HoverPenWidth
        {
            get
            {
                return hoverPenWidth;
            }
            set
            {
                hoverPenWidth = value;
                hoverPen = Utils.CreateLinePen(hoverPenColor, hoverPenWidth, hoverPenOpacity);
            }
        }

        public int HoverPenOpacity
        {
            get
            {
                return hoverPenOpacity;
            }
            set
            {
                hoverPenOpacity = value;
                hoverPen = Utils.CreateLinePen(hoverPenColor, hoverPenWidth, hoverPenOpacity);
            }
        }

        public bool ShowGridLines
        {
            get
            {
                return showGridLines;
            }
            set
            {
                showGridLines = value;
            }
        }

        public Font TextFont
        {
            get
            {
                return textFont;
            }
            set
            {
                textFont = value;
                underlineFont = value;
                // underlineFont ends up as a new underlined Font built from the assigned font, so
                // both fonts always share family and size.
                underlineFont = new Font(value, FontStyle.Underline);
            }
        }

        public DataGridViewContentAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                textAlignment = value;
                // GetStringFormat supplies the horizontal alignment; LineAlignment is then forced
                // to Center so text is vertically centred in each row whatever alignment was
                // chosen.
                textFormat = Assets.NativeGdi.GetStringFormat(value);
                textFormat.LineAlignment = StringAlignment.Center;
            }
        }

        public Color BuyBackgroundColor
        {
            get
            {
                return buyBackgroundColor;
            }
            set
            {
                buyBackgroundColor = value;
                buyBackgroundBrush = new SolidBrush(buyBackgroundColor);
                // The buy colour also drives both buy pens, which are rebuilt here with the
                // current primary and secondary width and opacity.
                buyPrimaryPen = Utils.CreateLinePen(buyBackgroundColor, primaryPenWidth, primaryPenOpacity);
                buySecondaryPen = Utils.CreateLinePen(buyBackgroundColor, secondaryPenWidth, secondaryPenOpacity);
            }
        }

        public int PrimaryPenWidth
        {
            get
            {
                return primaryPenWidth;
            }
            set
            {
                primaryPenWidth = value;
                // A width or opacity change rebuilds the matching pen for both sides, keeping buy
                // and sell pens consistent.
                buyPrimaryPen = Utils.CreateLinePen(buyBackgroundColor, primaryPenWidth, primaryPenOpacity);
                sellPrimaryPen = Utils.CreateLinePen(sellBackgroundColor, primaryPenWidth, primaryPenOpacity);
            }
        }

        public int PrimaryPenOpacity
        {
            get
            {
                return primaryPenOpacity;
            }
            set
            {
                primaryPenOpacity = value;
                buyPrimaryPen = Utils.CreateLinePen(buyBackgroundColor, primaryPenWidth, primaryPenOpacity);
                sellPrimaryPen = Utils.CreateLinePen(sellBackgroundColor, primaryPenWidth, primaryPenOpacity);
            }
        }

        public int SecondaryPenWidth
        {
            get
            {
                return secondaryPenWidth;
            }
            set
            {
                secondaryPenWidth = value;
                buySecondaryPen = Utils.CreateLinePen(buyBackgroundColor, secondaryPenWidth, secondaryPenOpacity);
                sellSecondaryPen = Utils.CreateLinePen(sellBackgroundColor, secondaryPenWidth, secondaryPenOpacity);
            }
        }

        public int SecondaryPenOpacity
        {
            get
            {
                return secondaryPenOpacity;
            }
            set
            {
                secondaryPenOpacity = value;
                buySecondaryPen = Utils.CreateLinePen(buyBackgroundColor, secondaryPenWidth, secondaryPenOpacity);
                sellSecondaryPen = Utils.CreateLinePen(sellBackgroundColor, secondaryPenWidth, secondaryPenOpacity);
            }
        }

        public Color BuyTextColor
        {
            get
            {
                return buyTextColor;
            }
            set
            {
                buyTextColor = value;
                buyTextBrush = new SolidBrush(buyTextColor);
            }
        }

        public Color SellBackgroundColor
        {
            get
            {
                return sellBackgroundColor;
            }
            set
            {
                sellBackgroundColor = value;
                sellBackgroundBrush = new SolidBrush(sellBackgroundColor);
                sellPrimaryPen = Utils.CreateLinePen(sellBackgroundColor, primaryPenWidth, primaryPenOpacity);
                sellSecondaryPen = Utils.CreateLinePen(sellBackgroundColor, secondaryPenWidth, secondaryPenOpacity);
            }
        }

        public Color SellTextColor
        {
            get
            {
                return sellTextColor;
            }
            set
            {
                sellTextColor = value;
                sellTextBrush = new SolidBrush(sellTextColor);
            }
        }

        public Color ProfitBackgroundColor
        {
            get
            {
                return profitBackgroundColor;
            }
            set
            {
                profitBackgroundColor = value;
                profitBackgroundBrush = new SolidBrush(profitBackgroundColor);
            }
        }

        public Color LossBackgroundColor
        {
            get
            {
                return lossBackgroundColor;
            }
            set
            {
                lossBackgroundColor = value;
                lossBackgroundBrush = new SolidBrush(lossBackgroundColor);
            }
        }

        public Color NonePnLBackgroundColor
        {
            get
            {
                return nonePnLBackgroundColor;
            }
            set
            {
                nonePnLBackgroundColor = value;
                nonePnLBackgroundBrush = new SolidBrush(nonePnLBackgroundColor);
                // The pen shares the none-PnL colour; the setter keeps it in step with the brush.
                nonePnLPen = new Pen(nonePnLBackgroundColor);
            }
        }

        /// <summary>
        /// Only sets defaults and stores scale. textFont and the colour brushes stay null until
        /// ThemeChanged and SetColorScheme run, so those calls must precede the first
        /// DrawMarketDepth.
        /// </summary>
        public ScalperRenderer(PriceLadder.PriceLevelCalculator scale)
        {
            sizePercent = 100;
            showVolumeDelta = true;
            volumeDeltaThreshold = 5;
            hoverPenWidth = 2;
            showGridLines = true;
            priceHeader = "Price";
            sizeHeader = "Size";
            ordersHeader = "Orders";
            orderBrushes = new Dictionary<string, SolidBrush>();
            freeOrderBrushes = new List<SolidBrush>(defaultOrderBrushes);
            drawPositionLine = true;
            primaryPenWidth = 2;
            drawOrderLine = true;
            secondaryPenWidth = 1;
            ordersColumnWidth = 60;
            priceColumnWidth = 30;
            rightMargin = 30;
            this.scale = scale;
            textFormat = new StringFormat();
            // Assigned through the property rather than the field so textFormat is rebuilt with
            // vertical centring.
            TextAlignment = DataGridViewContentAlignment.MiddleLeft;
        }

        public void ThemeChanged()
        {
            // Every assignment goes through a property setter, so the matching brushes and pens
            // are rebuilt from the current theme.
            TextFont = global::AppHost.AppContext2.GetInstance().FontList.TextFont();

            AskBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_AskBackgroundColor;
            BidBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BidBackgroundColor;
            BestAskBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BestAskBackgroundColor;
            BestBidBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BestBidBackgroundColor;
            SpreadBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_SpreadBackgroundColor;

            AskTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_AskTextColor;
            BidTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BidTextColor;
            BestAskTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BestAskTextColor;
            BestBidTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BestBidTextColor;
            SpreadTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_SpreadTextColor;

            GridColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_GridColor;
            HoverPenColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_HoverPenColor;

            VolumeAskTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_VolumeAskTextColor;
            VolumeAskBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_VolumeAskBackgroundColor;
            VolumeBidTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_VolumeBidTextColor;
            VolumeBidBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_VolumeBidBackgroundColor;

            ProfitBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Profit_BackGrountColor;
            LossBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Loss_BackGrountColor;

            // MarketDepth - Orders
            PlusOrderBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_PlusOrderBackgroundColor;
            PlusOrderTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_PlusOrderTextColor;
            MinusOrderBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_MinusOrderBackgroundColor;
            MinusOrderTextColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_MinusOrderTextColor;


            // Max Volume
            MaxVolumeAskBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_MaxVolumeAskBackgroundColor;
            MaxVolumeBidBackgroundColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_MaxVolumeBidBackgroundColor;

            modifyOrderBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_ModifyOrderBackground);
            modifyOrderPen = new Pen(AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_ModifyOrderBackground);
            // The previous fade brush is disposed before it is replaced, so repeated theme changes
            // do not pile up fade brushes.
            if (fadeBrush != null)
            {
                fadeBrush.Dispose();
            }
            fadeBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_FadeBackGroundColor);
            // The OCO badge bitmap is reloaded with the theme; DrawOrders draws it on single
            // linked orders that are not labelled SL or TP.
            ocoIcon = AppContext2.Instance.ThemeColors.GetBitmap("p_visual_trading.7x7_icon_oco.png", false);
        }

        /// <summary>
        /// Replaces the constructor's English header defaults with localised strings;
        /// DrawMarketDepth reads these fields when it paints the header row.
        /// </summary>
        public void UpdateHeaderTexts()
        {
            priceHeader = Charting.Localization2.Translate("panel.Scalper.MD.Price");
            sizeHeader = Charting.Localization2.Translate("panel.Scalper.MD.Size");
            ordersHeader = Charting.Localization2.Translate("panel.Scalper.MD.Orders");
        }

        /// <summary>
        /// Assigns through the properties, so the buy and sell brushes and pens are rebuilt with
        /// the current pen widths and opacities. mainBackgroundColor goes straight to its field
        /// because it has no brush.
        /// </summary>
        public void SetColorScheme(
            Color BuyBackgroundColor,
            Color SellBackgroundColor,
            Color BuyTextColor,
            Color SellTextColor,
            Color ProfitBackgroundColor,
            Color LossBackgroundColor,
            Color NonePnL_BackgroundColor,
            Color mainBackGroundColor)
        {
            this.BuyBackgroundColor = BuyBackgroundColor;
            this.SellBackgroundColor = SellBackgroundColor;
            this.BuyTextColor = BuyTextColor;
            this.SellTextColor = SellTextColor;
            this.ProfitBackgroundColor = ProfitBackgroundColor;
            this.LossBackgroundColor = LossBackgroundColor;
            NonePnLBackgroundColor = NonePnL_BackgroundColor;
            mainBackgroundColor = mainBackGroundColor;
        }

        /// <summary>
        /// Draws one frame of the ladder into rect. Non-highlighted orders and rows are painted
        /// first, then positions, the OCO anchor, the hover row and the header. If any order is
        /// highlighted or being dragged, the fade and the highlighted items follow on top.
        /// draggingOrders must not be null, because its Count is read. Any exception is caught,
        /// which ends the frame at that point without an error.
        /// </summary>
        public void DrawMarketDepth(
            Graphics gr,
            Rectangle rect,
            Trading.Orders.IInstrument ins,
            com.TalnoNor.Trading.cache.Account account,
            double bid,
            double ask,
            LadderItem[] level2Items,
            OrderTypes.Position2 pos,
            HitTestResult hitTestInfo,
            List<PriceLevelInfo> ordersInfo,
            bool mouseIN,
            bool IsMouseTrading,
            double ocoFirstOrder,
            List<OrderLine> draggingOrders,
            Rectangle HeaderRect,
            List<OrderTypes.Position2> allPoses = null)
        {
            try
            {
                // No instrument means no price formatting or point size, so nothing is drawn.
                if (ins == null)
                {
                    return;
                }

                int height = rect.Height;
                int priceMarkerWidth = 8;
                ordersColumnWidth = 60;
                rightMargin = 6;

                // Worked layout: with rect.Right = 400 and a measured price width of 50,
                // priceColumnWidth = 50 + 8 + 12 = 70, column2_X = 400 - 60 - 70 - 6 = 264,
                // column3_X = 334 and column4_X = 394. Size spans column1_X to column2_X, price
                // spans column2_X to column3_X, and orders span column3_X to column4_X.
                SizeF s = gr.MeasureString(ins.formatPrice(bid, true), textFont);
                priceColumnWidth = (int)s.Width + priceMarkerWidth + 12;
                int column1_X = rect.X;
                int column2_X = rect.Right - ordersColumnWidth - priceColumnWidth - rightMargin;
                int column3_X = rect.Right - ordersColumnWidth - rightMargin;

                int column4_X = rect.Right - rightMargin;

                // Number of rows that fit in rect; non-highlighted ladder items whose index
                // exceeds it are skipped below.
                var biggestTickValue = scale.TicksForHeight(rect.Height);

                List<PriceLevelInfo> consideredOrderInfos = new List<PriceLevelInfo>();
                List<PriceLevelInfo> consideredNonHoveredOrderInfos = new List<PriceLevelInfo>();
                List<int> consideredLev2Indicies = new List<int>();
                List<int> consideredNonHoveredLev2Indicies = new List<int>();

                // Fills the four lists: orders and ladder-row indices linked to the hovered order,
                // and those not linked to it.
                SplitHighlighted(hitTestInfo, mouseIN, ordersInfo, level2Items, consideredOrderInfos, consideredNonHoveredOrderInfos, consideredLev2Indicies, consideredNonHoveredLev2Indicies, bid, ask, scale.UseBidAskLimits);

                // From here ordersInfo holds only the non-linked orders; the linked ones are drawn
                // after the fade.
                ordersInfo = consideredNonHoveredOrderInfos;
                // Price at the bottom edge of rect. Together with scale.BasePrice at the top, it
                // bounds the visible range used by every range check below.
                double lastVisibleTick = scale.PriceAtHeight(rect.Height, bid, ask);

                // No forced tick is passed, so DrawOrders itself skips orders outside the visible
                // range.
                for (int i = 0; i < ordersInfo.Count; i++)
                {
                    var curOrdersInfo = ordersInfo[i];

                    DrawOrders(
                        gr,
                        rect,
                        ins,
                        hitTestInfo,
                        column2_X,
                        column3_X,
                        column4_X,
                        curOrdersInfo,
                        height,
                        bid,
                        ask,
                        lastVisibleTick);
                }

                foreach (var curLev2RelatedIndex in consideredNonHoveredLev2Indicies)
                {
                    if (curLev2RelatedIndex > biggestTickValue)
                    {
                        continue;
                    }

                    var curLevelItem = level2Items[curLev2RelatedIndex];

                    int curSerialTickY = scale.PixelForPrice(curLevelItem.Price, rect.Top, height, bid, ask);

                    DrawPriceLevel(gr, column1_X, column2_X, column3_X, priceMarkerWidth, ins, account, pos, curLevelItem, bid, ask, curSerialTickY, curLevelItem.Price);
                }

                if (showGridLines)
                {
                    gr.DrawLine(gridPen, column1_X, rect.Y, column1_X, rect.Bottom);
                    gr.DrawLine(gridPen, column3_X, rect.Y, column3_X, rect.Bottom);
                }

                // allPoses takes precedence over pos. When allPoses is given, every position is
                // drawn and only the price column is framed.
                List<OrderTypes.Position2> posesToDraw = null;
                if (allPoses != null)
                {
                    posesToDraw = new List<OrderTypes.Position2>();

                    for (int i = 0; i < allPoses.Count; i++)
                    {
                        posesToDraw.Add(allPoses[i]);
                    }
                }
                else if (pos != null)
                {
                    posesToDraw = new List<OrderTypes.Position2>(new[] { pos });
                }

                if (posesToDraw != null)
                {
                    // Records, per rounded price, which sides already have a drawn position. A
                    // second same-side position at that price is skipped, and an opposite-side one
                    // switches the row to the split buy/sell marker.
                    Dictionary<double, HighlightFlags> positionDrawingInfosCacheDic = new Dictionary<double, HighlightFlags>();

                    for (int posIndex = 0; posIndex < posesToDraw.Count; posIndex++)
                    {
                        OrderTypes.Position2 curPos = posesToDraw[posIndex];
                        // RoundPrice snaps the entry price onto a ladder tick, so the frame lines
                        // up with a row and equal prices share one dictionary key.
                        double posTickValue = scale.RoundPrice(((__na7f8801c06be0fead0fb6cf4)curPos).GetPrice());

                        // With bid/ask limits active and both quotes valid, a position is drawn
                        // only if it lies strictly above ask or strictly below bid. For example,
                        // with bid 100 and ask 101, positions at 100, 100.5 and 101 are all
                        // skipped.
                        bool onlyOnSpread = true;

                        if (scale.UseBidAskLimits && !double.IsNaN(bid) && !double.IsNaN(ask))
                        {
                            onlyOnSpread = posTickValue > ask || posTickValue < bid;
                        }

                        if (posTickValue <= scale.BasePrice && posTickValue >= lastVisibleTick && onlyOnSpread)
                        {
                            HighlightFlags drawingOrderInfo;
                            positionDrawingInfosCacheDic.TryGetValue(posTickValue, out drawingOrderInfo);

                            // Proceeds unless both the Buy and Sell flags are already recorded for
                            // this price.
                            if ((drawingOrderInfo & HighlightFlags.Buy) != HighlightFlags.Buy || (drawingOrderInfo & HighlightFlags.Sell) != HighlightFlags.Sell)
                            {
                                // A side equal to 10000 contributes Buy and any other side
                                // contributes Sell, OR-ed with what earlier positions at this
                                // price recorded.
                                HighlightFlags currPosDrawingOrderInfo = (((__na7f8801c06be0fead0fb6cf4)curPos).GetSide() == 10000 ? HighlightFlags.Buy : HighlightFlags.Sell) | drawingOrderInfo;
                                positionDrawingInfosCacheDic[posTickValue] = currPosDrawingOrderInfo;

                                int curSerialTickY = scale.PixelForPrice(posTickValue, rect.Top, height, bid, ask);

                                // Frames the size and price columns, shifted down 1 px and 2 px
                                // shorter than the row, so the frame sits inside the row and does
                                // not overlap its neighbours.
                                var drawingRect = new Rectangle(
                                    column1_X,
                                    curSerialTickY + 1,
                                    column3_X - column1_X - 1,
                                    scale.PixelsPerTick - 2);

                                if (allPoses != null)
                                {
                                    drawingRect.X = column2_X;
                                    drawingRect.Width = column3_X - column2_X - 1;
                                }

                                // Both sides at one price: the frame is drawn in the sell pen,
                                // then the buy pen redraws the lower-left edge and the bottom. The
                                // marker at the right of the price column is filled sell, with its
                                // lower half refilled buy.
                                if ((currPosDrawingOrderInfo & HighlightFlags.Buy) == HighlightFlags.Buy &&
                                    (currPosDrawingOrderInfo & HighlightFlags.Sell) == HighlightFlags.Sell)
                                {
                                    Pen boundsPen = sellPrimaryPen;
                                    gr.DrawRectangle(boundsPen, drawingRect);

                                    boundsPen = buyPrimaryPen;
                                    gr.DrawLine(
                                        boundsPen,
                                        drawingRect.X,
                                        drawingRect.Top + drawingRect.Height / 2,
                                        drawingRect.X,
                                        drawingRect.Bottom);

                                    gr.DrawLine(
                                        boundsPen,
                                        drawingRect.X,
                                        drawingRect.Bottom,
                                        drawingRect.Right,
                                        drawingRect.Bottom);

                                    drawingRect.Width = priceMarkerWidth;
                                    drawingRect.X = column3_X - priceMarkerWidth;

                                    gr.FillRectangle(sellBackgroundBrush, drawingRect);

                                    gr.FillRectangle(
                                        buyBackgroundBrush,
                                        drawingRect.X,
                                        drawingRect.Y + drawingRect.Height / 2,
                                        drawingRect.Width,
                                        drawingRect.Height / 2);
                                }
                                else
                                {
                                    // A single side gets its side's frame and marker. When
                                    // drawPositionLine is set, a line in that pen runs from x = 0
                                    // to rect.X at the row's middle, which is the area left of the
                                    // ladder.
                                    Pen boundsPen = ((__na7f8801c06be0fead0fb6cf4)curPos).GetSide() == 10000 ? buyPrimaryPen : sellPrimaryPen;
                                    gr.DrawRectangle(boundsPen, drawingRect);

                                    drawingRect.Width = priceMarkerWidth;
                                    drawingRect.X = column3_X - priceMarkerWidth;
                                    gr.FillRectangle(
                                        ((__na7f8801c06be0fead0fb6cf4)curPos).GetSide() == 10000 ? buyBackgroundBrush : sellBackgroundBrush,
                                        drawingRect);

                                    if (drawPositionLine)
                                    {
                                        gr.DrawLine(
                                            boundsPen,
                                            0, curSerialTickY + scale.PixelsPerTick / 2,
                                            rect.X, curSerialTickY + scale.PixelsPerTick / 2);
                                    }
                                }
                            }
                        }
                    }
                }

                // draw FirstOCO order
                if (ocoFirstOrder != -1 &&
                    ocoFirstOrder <= scale.BasePrice && ocoFirstOrder >= lastVisibleTick)
                {
                    // A value of -1 skips the OCO anchor. Otherwise, when it lies in the visible
                    // range, its row is filled with the hover colour at alpha 70 and outlined with
                    // the hover pen.
                    int curSerialTickY = scale.PixelForPrice(ocoFirstOrder, rect.Top, height, bid, ask);

                    var backRect = new Rectangle(
                                column1_X,
                                curSerialTickY,
                                column3_X - column1_X,
                                scale.PixelsPerTick);

                    using (var ocoBrush = new SolidBrush(Color.FromArgb(70,
                        hoverPen.Color)))
                        gr.FillRectangle(ocoBrush, backRect);
                    gr.DrawRectangle(hoverPen, backRect);

                }

                // The hover box is drawn only for the ask or bid area while the mouse is inside,
                // mouse trading is on, nothing is being dragged and the hovered price is visible.
                if (hitTestInfo != null
                    && (hitTestInfo.Area == ChartMode.AskArea || hitTestInfo.Area == ChartMode.BidArea)
                    && mouseIN && IsMouseTrading
                    && draggingOrders.Count == 0
                    && hitTestInfo.Price <= scale.BasePrice && hitTestInfo.Price >= lastVisibleTick)
                {
                    int curSerialTickY = scale.PixelForPrice(hitTestInfo.Price, rect.Top, height, bid, ask);

                    var penToUse = hoverPen;
                    var maybeChosenOrderInfoRect = new Rectangle(
                                column1_X,
                                curSerialTickY,
                                column3_X - column1_X,
                                scale.PixelsPerTick);

                    // While a mouse button is held, the row is also filled. It turns red with a
                    // red outline when an OCO anchor exists and ScalperControl.IsPriceCrossed
                    // returns false for the anchor and the hovered price.
                    if ((Control.MouseButtons == MouseButtons.Left || Control.MouseButtons == MouseButtons.Right))
                    {
                        var backBrush = new SolidBrush(Color.FromArgb(70, hoverPen.Color));
                        if (ocoFirstOrder != -1 &&
                            !ScalperControl.IsPriceCrossed(ocoFirstOrder, hitTestInfo.Price, ask, bid))
                        {
                            backBrush = new SolidBrush(Color.FromArgb(120, 245, 0, 0));
                            penToUse = new Pen(Color.Red);
                        }
                        gr.FillRectangle(backBrush, maybeChosenOrderInfoRect);
                    }

                    // draw selected item anyway
                    gr.DrawRectangle(penToUse, maybeChosenOrderInfoRect);
                }

                // The header row uses the same column boundaries as the ladder, so header titles
                // line up with the size, price and orders columns.
                if (!HeaderRect.IsEmpty)
                {

                    gr.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.TableHeaderBackBrush, HeaderRect);

                    Rectangle tRect = HeaderRect;
                    tRect.Width = column2_X - column1_X;
                    gr.DrawString(sizeHeader, global::AppHost.AppContext2.GetInstance().FontList.HeaderFont(), AppContext2.Instance.ThemeColors.Brushes.TableHeaderForeBrush, tRect, RenderResources.CenterFormat);

                    tRect.X = column2_X;
                    tRect.Width = column3_X - column2_X;
                    gr.DrawString(priceHeader, global::AppHost.AppContext2.GetInstance().FontList.HeaderFont(), AppContext2.Instance.ThemeColors.Brushes.TableHeaderForeBrush, tRect, RenderResources.CenterFormat);

                    tRect.X = column3_X;
                    tRect.Width = column4_X - column3_X;
                    gr.DrawString(ordersHeader, global::AppHost.AppContext2.GetInstance().FontList.HeaderFont(), AppContext2.Instance.ThemeColors.Brushes.TableHeaderForeBrush, tRect, RenderResources.CenterFormat);
                }

                // With nothing linked to the hover and no drag in progress, the frame ends here
                // without the fade overlay.
                if (consideredOrderInfos.Count == 0 && draggingOrders.Count == 0)
                {
                    return;
                }

                List<PriceLevelInfo> orderInfosToDraw = consideredOrderInfos;

                // Ascending price order fixes each order's index i, which sets its stacking slot
                // when it has to be forced into view below.
                orderInfosToDraw.Sort((el1, el2) => el1.Price.CompareTo(el2.Price));

                if (fadeBrush != null)
                {
                    gr.FillRectangle(fadeBrush, rect);
                }

                // Forced rows are spaced one PointSize apart; the lower stack starts two points
                // above the bottom price so it does not sit on the edge.
                double minTickFromRange = ins.PointSize;
                double startTick = lastVisibleTick + minTickFromRange * 2;

                for (int i = 0; i < orderInfosToDraw.Count; i++)
                {
                    PriceLevelInfo curOrderInfoToDraw = orderInfosToDraw[i];

                    if (curOrderInfoToDraw.Price >= lastVisibleTick &&
                        curOrderInfoToDraw.Price <= scale.BasePrice)
                    {
                        DrawOrders(
                            gr,
                            rect,
                            ins,
                            hitTestInfo,
                            column2_X,
                            column3_X,
                            column4_X,
                            curOrderInfoToDraw,
                            height,
                            bid,
                            ask,
                            lastVisibleTick);
                    }
                    else if (curOrderInfoToDraw.Price > scale.BasePrice)
                    {
                        // Orders above the top are stacked down from BasePrice: the last order in
                        // sort order goes at BasePrice and each earlier index goes one point
                        // lower. For example, with 3 orders, BasePrice 105 and PointSize 0.25, i =
                        // 0 goes to 104.5, i = 1 to 104.75 and i = 2 to 105.
                        double tickToForceDrawing = scale.BasePrice - (orderInfosToDraw.Count - 1 - i) * minTickFromRange;

                        DrawOrders(
                            gr,
                            rect,
                            ins,
                            hitTestInfo,
                            column2_X,
                            column3_X,
                            column4_X,
                            curOrderInfoToDraw,
                            height,
                            bid,
                            ask,
                            lastVisibleTick,
                            tickToForceDrawing);

                        int forceDrawOrderTickY = scale.PixelForPrice(tickToForceDrawing, rect.Y, height, bid, ask);

                        LadderItem dumyLevelToUse = new LadderItem(curOrderInfoToDraw.Price, 0.0, "", 0.0, 0.0, curOrderInfoToDraw.Side == 10000);
                        DrawPriceLevel(gr, column1_X, column2_X, column3_X, priceMarkerWidth, ins, account, pos, dumyLevelToUse, bid, ask, forceDrawOrderTickY, curOrderInfoToDraw.Price);
                    }
                    else if (curOrderInfoToDraw.Price < lastVisibleTick)
                    {
                        // Orders below the bottom are stacked up from startTick. For example, with
                        // lastVisibleTick 95 and PointSize 0.25, startTick is 95.5, so i = 0 goes
                        // to 95.5 and i = 1 to 95.75.
                        double tickToForceDrawing = startTick + i * minTickFromRange;

                        DrawOrders(
                            gr,
                            rect,
                            ins,
                            hitTestInfo,
                            column2_X,
                            column3_X,
                            column4_X,
                            curOrderInfoToDraw,
                            height,
                            bid,
                            ask,
                            lastVisibleTick,
                            tickToForceDrawing);

                        int forceDrawOrderTickY = scale.PixelForPrice(tickToForceDrawing, rect.Y, height, bid, ask);

                        LadderItem dumyLevelToUse = new LadderItem(curOrderInfoToDraw.Price, 0.0, "", 0.0, 0.0, curOrderInfoToDraw.Side == 10000);
                        DrawPriceLevel(gr, column1_X, column2_X, column3_X, priceMarkerWidth, ins, account, pos, dumyLevelToUse, bid, ask, forceDrawOrderTickY, curOrderInfoToDraw.Price);
                    }
                }

                // Rows at prices of linked orders are repainted above the fade so they stay
                // undimmed; unlike the first pass, these have no biggestTickValue index check.
                foreach (var curLev2RelatedIndex in consideredLev2Indicies)
                {
                    var curLevelItem = level2Items[curLev2RelatedIndex];

                    int curSerialTickY = scale.PixelForPrice(curLevelItem.Price, rect.Top, height, bid, ask);

                    DrawPriceLevel(gr, column1_X, column2_X, column3_X, priceMarkerWidth, ins, account, pos, curLevelItem, bid, ask, curSerialTickY, curLevelItem.Price);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws the orders-column chips for one price level, limit quantity on the left and stop
        /// quantity on the right, plus the optional middle line. The row is the order's own price,
        /// or forceDrawOnTick when an out-of-range order has to be drawn in a stacked slot.
        /// </summary>
        private void DrawOrders(
            Graphics gr,
            Rectangle rect,
            Trading.Orders.IInstrument ins,
            HitTestResult hitTestInfo,
            int column2_X,
            int column3_X,
            int column4_X,
            PriceLevelInfo orderInfo,
            int height,
            double bid,
            double ask,
            double tickBottom,
            double? forceDrawOnTick = null)
        {
            // An order outside the visible range is drawn only when a forced tick is supplied.
            bool priceInLimits = orderInfo.Price <= scale.BasePrice && orderInfo.Price >= tickBottom;

            if (priceInLimits == true || forceDrawOnTick != null)
            {
                int curSerialTickY;

                if (forceDrawOnTick == null)
                {
                    curSerialTickY = scale.PixelForPrice(orderInfo.Price, rect.Top, height, bid, ask);
                }
                else
                {
                    curSerialTickY = scale.PixelForPrice((double)forceDrawOnTick, rect.Top, height, bid, ask);
                }

                // Create CUSTOM BUY
                int backWidth = column4_X - column3_X - 1;

                // The limit chip fills the orders column less 1 px, is omitted with zero limit
                // quantity, and is halved when a stop quantity also exists. For example, a 60 px
                // column gives 59 px alone or 29 px shared.
                if (orderInfo.LimitQuantity == 0)
                {
                    backWidth = 0;
                }
                else
                {
                    if (orderInfo.StopQuantity > 0)
                    {
                        backWidth = backWidth / 2;
                    }
                }

                Rectangle buyRect = new Rectangle(
                    column3_X + 1,
                    curSerialTickY,
                    backWidth,
                    scale.PixelsPerTick);
                // The chip is inset 1 px on each side and 1 px from the top, so adjacent chips and
                // rows keep a visible gap.
                if (backWidth > 0)
                {
                    buyRect.Inflate(-1, 0);
                    buyRect.Y += 1;
                    buyRect.Height -= 1;

                    // Without a limit order object, the side comes from price: below ask gives
                    // 10000, otherwise 10001. The first limit order's side replaces that guess
                    // when one exists.
                    int ordersType = orderInfo.Price < ask ? 10000 : 10001;
                    if (orderInfo.LimitOrders.Count > 0)
                    {
                        ordersType = ((__na7f8801c06be0fead0fb6cf4)orderInfo.LimitOrders[0]).GetSide();
                    }

                    Brush borderBrush = ordersType == 10000 ? buyBackgroundBrush : sellBackgroundBrush;
                    Brush textBrush = ordersType == 10000 ? buyTextBrush : sellTextBrush;

                    // An overridden limit price recolours the chip with the modify brush, but the
                    // text brush keeps the side colour.
                    if (orderInfo.LimitPriceOverridden)
                    {
                        borderBrush = modifyOrderBrush;
                    }

                    var path = AdvancedForm.GetPathRadius1(buyRect);
                    gr.FillPath(borderBrush, path);

                    string label = FormatAmount(ins, orderInfo.LimitQuantity);

                    // Several orders at one price get two separator ticks at the chip's left edge,
                    // and the text rectangle shifts 3 px right so the label clears them.
                    if (orderInfo.LimitOrders.Count > 1)
                    {
                        Pen separator = new Pen(mainBackgroundColor);

                        gr.DrawLine(
                            separator,
                            buyRect.Left + 2, buyRect.Y + 1,
                            buyRect.Left + 2, buyRect.Bottom - 2);

                        gr.DrawLine(
                            separator,
                            buyRect.Left + 4, buyRect.Y + 1,
                            buyRect.Left + 4, buyRect.Bottom - 2);
                        separator.Dispose();

                        buyRect.Width = buyRect.Width - 3;
                        buyRect.X = buyRect.X + 3;

                        gr.DrawString(label, textFont, textBrush, buyRect, RenderResources.CenterFormat);
                    }
                    else
                    {
                        string shortDescription = null;

                        if (orderInfo.LimitOrders.Count == 1)
                        {
                            var tOrder1 = orderInfo.LimitOrders[0];

                            // A single order whose bind id or position id differs from "-1" is
                            // labelled SL or TP when the checks match; otherwise it shows its
                            // quantity.
                            if (tOrder1.GetBindToId() != "-1" || tOrder1.GetPositionId() != "-1")
                            {
                                if (IsStopLossOrder(tOrder1))
                                {
                                    shortDescription = "SL";
                                }
                                else if (IsTakeProfitOrder(tOrder1))
                                {
                                    shortDescription = "TP";
                                }
                            }
                        }

                        gr.DrawString(shortDescription ?? label, textFont, textBrush, buyRect, RenderResources.CenterFormat);

                        // A single linked order that was not labelled SL or TP gets the OCO icon 9
                        // px in from the chip's right edge.
                        if (shortDescription == null && orderInfo.LimitOrders.Count == 1)
                        {
                            if (orderInfo.LimitOrders[0].GetBindToId() != "-1" ||
                                orderInfo.LimitOrders[0].GetPositionId() != "-1")
                            {
                                gr.DrawImage(ocoIcon, new Point(buyRect.X + buyRect.Width - 9, buyRect.Y + 2));
                            }
                        }
                    }
                }

                // Create CUSTOM SELL
                backWidth = column4_X - column3_X - 1;

                int sellRectX = column3_X + 1;
                // The stop chip takes the right half when a limit quantity exists. With a 59 px
                // column it starts at column3_X + 1 + 29 and is 29 px wide.
                if (orderInfo.StopQuantity == 0)
                {
                    backWidth = 0;
                }
                else
                {
                    if (orderInfo.LimitQuantity > 0)
                    {
                        backWidth = backWidth / 2;
                        sellRectX += backWidth;
                    }
                }

                Rectangle sellRect = new Rectangle(
                    sellRectX,
                    curSerialTickY,
                    backWidth,
                    scale.PixelsPerTick);

                if (backWidth > 0)
                {
                    sellRect.Inflate(-1, 0);
                    sellRect.Y += 1;
                    sellRect.Height -= 1;

                    // Without a stop order object, a price above bid gives 10000 and otherwise
                    // 10001; the first stop order's side replaces that when present.
                    int ordersType = orderInfo.Price > bid ? 10000 : 10001;
                    if (orderInfo.StopOrders.Count > 0)
                    {
                        ordersType = ((__na7f8801c06be0fead0fb6cf4)orderInfo.StopOrders[0]).GetSide();
                    }

                    Brush borderBrush = ordersType == 10000 ? buyBackgroundBrush : sellBackgroundBrush;
                    Brush textBrush = ordersType == 10000 ? buyTextBrush : sellTextBrush;

                    if (orderInfo.StopPriceOverridden)
                    {
                        borderBrush = modifyOrderBrush;
                    }
                    var path = AdvancedForm.GetPathRadius1(sellRect);
                    gr.FillPath(borderBrush, path);

                    string label = FormatAmount(ins, orderInfo.StopQuantity);

                    // Same separator treatment as the limit chip, but the ticks start and end 1 px
                    // further in and the quantity uses the underlined font.
                    if (orderInfo.StopOrders.Count > 1)
                    {
                        Pen separatorLeft = new Pen(mainBackgroundColor);

                        gr.DrawLine(
                            separatorLeft,
                            sellRect.Left + 2, sellRect.Y + 2,
                            sellRect.Left + 2, sellRect.Bottom - 3);

                        gr.DrawLine(
                            separatorLeft,
                            sellRect.Left + 4, sellRect.Y + 2,
                            sellRect.Left + 4, sellRect.Bottom - 3);
                        separatorLeft.Dispose();

                        sellRect.Width = sellRect.Width - 3;
                        sellRect.X = sellRect.X + 3;

                        gr.DrawString(label, underlineFont, textBrush, sellRect, RenderResources.CenterFormat);
                    }
                    else
                    {
                        string shortDescription = null;

                        if (orderInfo.StopOrders.Count == 1)
                        {
                            var tOrder1 = orderInfo.StopOrders[0];

                            if (tOrder1.GetBindToId() != "-1" || tOrder1.GetPositionId() != "-1")
                            {
                                if (IsStopLossOrder(tOrder1))
                                {
                                    shortDescription = "SL";
                                }
                                else if (IsTakeProfitOrder(tOrder1))
                                {
                                    shortDescription = "TP";
                                }
                            }
                        }

                        // SL and TP labels use the plain TextFont; quantity labels use
                        // underlineFont, so stop quantities stay underlined.
                        gr.DrawString(shortDescription ?? label, shortDescription == null ? underlineFont : TextFont, textBrush, sellRect, RenderResources.CenterFormat);

                        if (shortDescription == null && orderInfo.StopOrders.Count == 1)
                        {
                            if (orderInfo.StopOrders[0].GetBindToId() != "-1" ||
                                orderInfo.StopOrders[0].GetPositionId() != "-1")
                            {
                                gr.DrawImage(ocoIcon, new Point(sellRect.X + sellRect.Width - 9, sellRect.Y + 2));
                            }
                        }
                    }
                }

                if (drawOrderLine)
                {
                    // Middle of the row, using Math.Round's round-half-to-even: 15 px rows give
                    // 7.5, which rounds to 8, and 13 px rows give 6.5, which rounds to 6.
                    int tickMidleLineY = (int)(curSerialTickY + Math.Round(scale.PixelsPerTick / 2d));

                    Pen midleLineToDraw = null;

                    // The side defaults to 10000 and is replaced by the same price-versus-quote
                    // and first-order rules as the chips. When both quantities exist, whichever
                    // list's last order has the later creation time decides the side.
                    int ordersType = 10000;
                    if (orderInfo.LimitQuantity > 0 && orderInfo.StopQuantity == 0)
                    {
                        ordersType = orderInfo.Price < ask ? 10000 : 10001;
                        if (orderInfo.LimitOrders.Count > 0)
                        {
                            ordersType = ((__na7f8801c06be0fead0fb6cf4)orderInfo.LimitOrders[0]).GetSide();
                        }
                    }
                    else if (orderInfo.StopQuantity > 0 && orderInfo.LimitQuantity == 0)
                    {
                        ordersType = orderInfo.Price > bid ? 10000 : 10001;
                        if (orderInfo.StopOrders.Count > 0)
                        {
                            ordersType = ((__na7f8801c06be0fead0fb6cf4)orderInfo.StopOrders[0]).GetSide();
                        }
                    }
                    else if (orderInfo.StopQuantity > 0 && orderInfo.LimitQuantity > 0)
                    {
                        if (((__na7f8801c06be0fead0fb6cf4)orderInfo.LimitOrders[orderInfo.LimitOrders.Count - 1]).GetCreationTime() >
                            ((__na7f8801c06be0fead0fb6cf4)orderInfo.StopOrders[orderInfo.StopOrders.Count - 1]).GetCreationTime())
                        {
                            ordersType = orderInfo.Price < ask ? 10000 : 10001;
                            if (orderInfo.LimitOrders.Count > 0)
                            {
                                ordersType = ((__na7f8801c06be0fead0fb6cf4)orderInfo.LimitOrders[0]).GetSide();
                            }
                        }
                        else
                        {
                            ordersType = orderInfo.Price > bid ? 10000 : 10001;
                            if (orderInfo.StopOrders.Count > 0)
                            {
                                ordersType = ((__na7f8801c06be0fead0fb6cf4)orderInfo.StopOrders[0]).GetSide();
                            }
                        }
                    }

                    midleLineToDraw = ordersType == 10000 ? buySecondaryPen : sellSecondaryPen;

                    // An overridden price on either chip draws the line in the modify pen instead
                    // of the side colour.
                    if (orderInfo.StopPriceOverridden || orderInfo.LimitPriceOverridden)
                    {
                        midleLineToDraw = modifyOrderPen;
                    }

                    if (midleLineToDraw != null)
                    {
                        // The line runs from x = 0 to column2_X, across the area left of the
                        // ladder and the size column.
                        gr.DrawLine(midleLineToDraw, 0, tickMidleLineY, column2_X, tickMidleLineY);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves lots versus raw size and formats through LotLimits. For example, with LotSize
        /// 100 and amount 2 shown as raw size, FormatVolume receives 200 with isLot false; shown in
        /// lots, it receives 2.
        /// </summary>
        private string FormatAmount(Trading.Orders.IInstrument ins, double amount)
        {
            bool isLot = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
            if (lotsMode == LotsMode.Lots)
            {
                isLot = true;
            }
            else if (lotsMode == LotsMode.RealSize)
            {
                isLot = false;
            }

            double amountToConvert = isLot ? amount : amount * ins.LotSize;
            return Trading.Orders.LotLimits.FormatVolume(ins, amountToConvert, isLot, Utils.DefaultProductType);
        }

        /// <summary>
        /// An order counts as stop-loss if its own flag is set, or if it binds to an order found in
        /// the open-orders cache and its own id contains "-SL".
        /// </summary>
        private bool IsStopLossOrder(OrderTypes.ProtectiveOrder order)
        {
            if (order.IsSLOrder)
                return true;

            if (order.GetBindToId() != "-1")
            {
                if (((__na7f8801c06be0fead0fb6cf4)order).GetDataCache().OpenOrdersCache.FindOrder(order.GetBindToId()) != null)
                {
                    if (((__na7f8801c06be0fead0fb6cf4)order).GetId().Contains("-SL"))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The same test as IsStopLossOrder, using the TP flag and "-TP" in the id.
        /// </summary>
        private bool IsTakeProfitOrder(OrderTypes.ProtectiveOrder order)
        {
            if (order.IsTPOrder)
                return true;

            if (order.GetBindToId() != "-1")
            {
                if (((__na7f8801c06be0fead0fb6cf4)order).GetDataCache().OpenOrdersCache.FindOrder(order.GetBindToId()) != null)
                {
                    if (((__na7f8801c06be0fead0fb6cf4)order).GetId().Contains("-TP"))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Paints one ladder row: background, price text, position PnL marker, volume bar and
        /// max-size strip, volume text, grid tick and delta badge. curTickY places the row and
        /// curTickValue is the price shown, so a forced row can sit away from its own price.
        /// </summary>
        private void DrawPriceLevel(
            Graphics gr,
            int column1_X,
            int column2_X,
            int column3_X,
            int priceMarkerWidth,
            Trading.Orders.IInstrument ins,
            com.TalnoNor.Trading.cache.Account account,
            OrderTypes.Position2 pos,
            LadderItem curLevelItem,
            double bid,
            double ask,
            int curTickY,
            double curTickValue)
        {
            SolidBrush backgroundBrushToUse = null;
            SolidBrush priceBrushToUse = null;
            SolidBrush vollumeBrushToUse = null;
            SolidBrush valueBrushToUse = null;
            bool ownsBrushes = false;

            bool drawSpreadMarker;
            // Spread membership is strict. It uses the instrument's Level1 quotes for the account
            // when both are given, otherwise the passed bid and ask, and then only with a nonzero
            // bid.
            if (ins != null && account != null)
            {
                drawSpreadMarker = curTickValue > ins.Level1.getBid(account) && curTickValue < ins.Level1.getAsk(account);
            }
            else
            {
                drawSpreadMarker = bid != 0 && (curTickValue > bid && curTickValue < ask);
            }

            // Heatmap rows with nonzero volume get four brushes built from the item's colours.
            // ownsBrushes marks them for disposal at the end of the method.
            if (volumeColoringMode == VolumeColoringMode.Heatmap || volumeColoringMode == VolumeColoringMode.HeatmapGradient)
            {
                if (curLevelItem.SizeRatio != 0)
                {
                    ownsBrushes = true;
                    backgroundBrushToUse = new SolidBrush(curLevelItem.BackColor);
                    priceBrushToUse = new SolidBrush(curLevelItem.ForeColor);
                    vollumeBrushToUse = new SolidBrush(curLevelItem.BackColor);
                    valueBrushToUse = new SolidBrush(curLevelItem.ForeColor);
                }
            }

            // Otherwise the row is coloured by exact price equality with ask or bid, or else by
            // its IsBid flag. Bid-side rows inside the spread swap to the spread text and
            // background brushes.
            if (backgroundBrushToUse == null)
            {
                if (curTickValue == ask)
                {
                    backgroundBrushToUse = bestAskBackgroundBrush;
                    vollumeBrushToUse = volumeAskBackgroundBrush;
                    priceBrushToUse = bestAskTextBrush;
                    valueBrushToUse = volumeAskTextBrush;
                }
                else if (curTickValue == bid)
                {
                    backgroundBrushToUse = bestBidBackgroundBrush;
                    vollumeBrushToUse = volumeBidBackgroundBrush;
                    priceBrushToUse = bestBidTextBrush;
                    valueBrushToUse = volumeBidTextBrush;
                }
                else
                {
                    if (curLevelItem.IsBid)
                    {
                        backgroundBrushToUse = bidBackgroundBrush;
                        vollumeBrushToUse = volumeBidBackgroundBrush;
                        priceBrushToUse = bidTextBrush;
                        valueBrushToUse = volumeBidTextBrush;

                        if (drawSpreadMarker == true)
                        {
                            priceBrushToUse = spreadTextBrush;
                            backgroundBrushToUse = spreadBackgroundBrush;
                        }
                    }
                    else
                    {
                        backgroundBrushToUse = askBackgroundBrush;
                        vollumeBrushToUse = volumeAskBackgroundBrush;
                        priceBrushToUse = askTextBrush;
                        valueBrushToUse = volumeAskTextBrush;
                    }
                }
            }

            // Empty rows outside the spread get no background fill, so whatever was painted
            // beneath, such as position frames, shows through.
            if (curLevelItem.SizeRatio != 0 || drawSpreadMarker == true)
            {
                gr.FillRectangle(backgroundBrushToUse, column1_X, curTickY, column3_X - column1_X, scale.PixelsPerTick);
            }

            // The price text stops priceMarkerWidth short of column3_X, so it never overlaps the
            // position marker.
            Rectangle rect = new Rectangle(column2_X, curTickY, column3_X - column2_X, scale.PixelsPerTick);
            rect.Width = rect.Width - priceMarkerWidth;

            string content = null;

            if (!showSpreadPrices && drawSpreadMarker == true)
            {
                content = "---";
            }
            else
            {
                content = ins.formatPrice(curTickValue, true);
            }

            gr.DrawString(content, textFont, priceBrushToUse, rect, textFormat);
            Rectangle rect2;
            // The marker uses only the single pos argument. For side 10000 with entry 100: when
            // bid is 102, rows above 100 up to 102 show profit; when bid is 98, rows above 98 and
            // below 100 show loss. Side 10001 applies the mirrored rule against ask, and any other
            // row gets no fill.
            if (pos != null)
            {
                var posMarkerRect = new Rectangle(column3_X - priceMarkerWidth, curTickY, priceMarkerWidth, scale.PixelsPerTick);

                int posMarkerColor = 0;

                if (((__na7f8801c06be0fead0fb6cf4)pos).GetSide() == 10000)
                {
                    if (curTickValue <= bid && curTickValue > ((__na7f8801c06be0fead0fb6cf4)pos).GetPrice())
                    {
                        posMarkerColor = 1;
                    }
                    else if (curTickValue > bid && curTickValue < ((__na7f8801c06be0fead0fb6cf4)pos).GetPrice())
                    {
                        posMarkerColor = -1;
                    }
                }
                else if (((__na7f8801c06be0fead0fb6cf4)pos).GetSide() == 10001)
                {
                    if (curTickValue < ask && curTickValue > ((__na7f8801c06be0fead0fb6cf4)pos).GetPrice())
                    {
                        posMarkerColor = -1;
                    }
                    else if (curTickValue >= ask && curTickValue < ((__na7f8801c06be0fead0fb6cf4)pos).GetPrice())
                    {
                        posMarkerColor = 1;
                    }
                }

                if (posMarkerColor == 1)
                {
                    gr.FillRectangle(profitBackgroundBrush, posMarkerRect);
                }
                else if (posMarkerColor == -1)
                {
                    gr.FillRectangle(lossBackgroundBrush, posMarkerRect);
                }
            }

            if (curLevelItem.SizeRatio != 0)
            {
                if (volumeColoringMode == VolumeColoringMode.Bars || volumeColoringMode == VolumeColoringMode.BarsGradient)
                {
                    // The bar width is the size-column width times SizeRatio; for example, a 200
                    // px column with a ratio of 0.35 gives a 70 px bar.
                    int volumeMarkerWidth = (int)((column2_X - column1_X) * curLevelItem.SizeRatio);

                    rect = new Rectangle(
                        alignVolumeRight ? column2_X - volumeMarkerWidth : column1_X,
                        curTickY,
                        volumeMarkerWidth,
                        scale.PixelsPerTick - 1);

                    gr.FillRectangle(vollumeBrushToUse, rect);
                }

                // A 4 px strip marks the largest size. It sits at column1_X + 2 when right-aligned
                // and at column2_X - 5 otherwise, and is inset 2 px from the row top and bottom.
                if (curLevelItem.IsMaxSize)
                {
                    gr.FillRectangle(
                        curLevelItem.IsBid ? maxVolumeBidBackgroundBrush : maxVolumeAskBackgroundBrush,
                        alignVolumeRight == true ? column1_X + 4 - 2 : column2_X - 4 - 1,
                        rect.Y + 2,
                        4,
                        rect.Height - 4);
                }
            }

            // The volume text is inset 4 px from both edges of the size column.
            rect2 = new Rectangle(column1_X + 4, curTickY, column2_X - column1_X - 8, scale.PixelsPerTick);
            content = curLevelItem.Text;

            gr.DrawString(content, textFont, valueBrushToUse, rect2, textFormat);
            if (ShowGridLines)
            {
                gr.DrawLine(gridPen, column2_X, curTickY, column2_X, curTickY + scale.PixelsPerTick);
            }

            if (showVolumeDelta && Math.Abs(curLevelItem.SizeChange) > volumeDeltaThreshold)
            {
                // Badges appear only on rows strictly above ask or strictly below bid, so the best
                // bid and ask rows never get one. The badge sits just left of column1_X and is
                // sized to its measured text plus 5 px.
                if (curTickValue > ask || curTickValue < bid)
                {
                    double xPos = curLevelItem.SizeChange;
                    string txtxPos = (curLevelItem.SizeChange > 0 ? "+" : string.Empty) + Level2QuoteItem.FormatVolume(xPos, lotsMode, compactVolume, volumeDecimals, ins);

                    var txtSize = (int)(gr.MeasureString(txtxPos, textFont).Width + 5);

                    Rectangle profitRect = new Rectangle(
                        column1_X - txtSize,
                        curTickY + 1,
                        txtSize,
                        scale.PixelsPerTick - 1);

                    Brush backBrush = plusOrderBackgroundBrush;
                    Brush textBrush = plusOrderTextBrush;

                    if (curLevelItem.SizeChange < 0)
                    {
                        backBrush = minusOrderBackgroundBrush;
                        textBrush = minusOrderTextBrush;
                    }

                    gr.FillRectangle(backBrush, profitRect);
                    gr.DrawString(txtxPos, textFont, textBrush, profitRect, RenderResources.CenterFormat);
                }
            }
            // Only the brushes created for heatmap rows are disposed; shared theme brushes are
            // left alone.
            if (ownsBrushes)
            {
                backgroundBrushToUse.Dispose();
                priceBrushToUse.Dispose();
                vollumeBrushToUse.Dispose();
                valueBrushToUse.Dispose();
            }
        }

        /// <summary>
        /// First, if the mouse is over the order area, the ids linked to orders at the hovered
        /// price are collected. Each order is then sorted into the highlight or non-highlight list
        /// by id. Orders strictly inside the spread are skipped when collaseSpread is set. Finally
        /// each ladder row goes into the highlight list when its price exactly equals the price of
        /// a highlighted level.
        /// </summary>
        private static void SplitHighlighted(HitTestResult hitTestInfo, bool isMouseIn, IList<PriceLevelInfo> ordersInfo, LadderItem[] level2Items, List<PriceLevelInfo> out_OrdersInfoToHighlight, List<PriceLevelInfo> out_OrdersInfoNotToHighlight, List<int> out_Lev2IndicesToHighlight, List<int> out_Lev2IndicesNotToHighlight, double bid, double ask, bool collaseSpread)
        {
            var locatedSpecificTicks = new HashSet<double>();
            var locatedSpecificOrderIds = new HashSet<string>();

            foreach (var curOrderInfo in ordersInfo)
            {
                if (hitTestInfo != null &&
                    hitTestInfo.Area == ChartMode.OrderArea &&
                    isMouseIn &&
                    hitTestInfo.Price == curOrderInfo.Price)
                {
                    // Several levels can match the hovered price, so ids from all of them are
                    // merged into one set.
                    CollectLinkedOrderIds(curOrderInfo, ordersInfo, locatedSpecificOrderIds);
                }
            }

            foreach (var curOrderInfo in ordersInfo)
            {
                foreach (OrderTypes.ProtectiveOrder curOrder in curOrderInfo.GetAllOrders())
                {
                    if (collaseSpread == true && ((__na7f8801c06be0fead0fb6cf4)curOrder).GetPrice() > bid && ((__na7f8801c06be0fead0fb6cf4)curOrder).GetPrice() < ask)
                    {
                        continue;
                    }

                    if (locatedSpecificOrderIds.Contains(((__na7f8801c06be0fead0fb6cf4)curOrder).GetId()))
                    {
                        out_OrdersInfoToHighlight.Add(curOrderInfo);
                        locatedSpecificTicks.Add(curOrderInfo.Price);
                    }
                    else
                    {
                        out_OrdersInfoNotToHighlight.Add(curOrderInfo);
                    }
                }
            }

            for (int i = 0; i < level2Items.Length; i++)
            {
                var curLevelItem = level2Items[i];

                if (locatedSpecificTicks.Contains(curLevelItem.Price))
                {
                    out_Lev2IndicesToHighlight.Add(i);
                }
                else
                {
                    out_Lev2IndicesNotToHighlight.Add(i);
                }
            }
        }

        /// <summary>
        /// For each order at the target level, the search key is the order's own id. For SL/TP
        /// orders it is the bind id instead, or the position id when the bind id is "-1". Every
        /// order anywhere whose id or bind id equals that key is added. Hovering a parent therefore
        /// highlights it and its children, and hovering a child highlights its parent and siblings.
        /// </summary>
        private static void CollectLinkedOrderIds(
            PriceLevelInfo targetOrderInfo,
            IList<PriceLevelInfo> sourceForSearching,
            HashSet<string> out_orderIds)
        {
            foreach (OrderTypes.ProtectiveOrder curOrder in targetOrderInfo.GetAllOrders())
            {
                string orderId = curOrder.IsSLOrder || curOrder.IsTPOrder ? (curOrder.GetBindToId() == "-1" ? curOrder.GetPositionId() : curOrder.GetBindToId()) : ((__na7f8801c06be0fead0fb6cf4)curOrder).GetId();

                foreach (var curOrderInfo in sourceForSearching)
                {
                    foreach (OrderTypes.ProtectiveOrder innerOrder in curOrderInfo.GetAllOrders())
                    {
                        if (innerOrder != null)
                        {
                            if ((((__na7f8801c06be0fead0fb6cf4)innerOrder).GetId() == orderId)
                                || (innerOrder.GetBindToId()) == orderId)
                            {
                                out_orderIds.Add(((__na7f8801c06be0fead0fb6cf4)(innerOrder)).GetId());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First frees entries whose order is gone from the open-orders cache, has bind id "-1", or
        /// is SL/TP. Then it maps new orders from filtration, giving each linked order the brush of
        /// the id it binds to, or a new palette brush.
        /// </summary>
        public void UpdateOrderBrushes(List<OrderTypes.ProtectiveOrder> filtration)
        {
            var unusedColor = new List<string>();
            foreach (var item in orderBrushes.Keys)
            {
                OrderTypes.ProtectiveOrder cachedOrder = global::Charting.UserSession.Current.DCache.OpenOrdersCache.FindOrder(item);
                if (cachedOrder == null || cachedOrder.GetBindToId() == "-1" || cachedOrder.IsSLOrder || cachedOrder.IsTPOrder)
                {
                    // Freed brushes go back to the pool unless already there or the fallback, so
                    // the pool never holds duplicates or the fallback brush.
                    if (!freeOrderBrushes.Contains(orderBrushes[item]) && orderBrushes[item] != fallbackOrderBrush)
                        freeOrderBrushes.Add(orderBrushes[item]);
                    unusedColor.Add(item);
                }
            }

            // Removal happens in a second loop because the dictionary cannot be changed while its
            // keys are being enumerated.
            foreach (var item in unusedColor)
            {
                orderBrushes.Remove(item);
            }

            foreach (var order in filtration)
            {
                // Only orders with a bind id other than "-1" that are not SL/TP and not yet mapped
                // get a brush.
                if (order.GetBindToId() == "-1" || order.IsSLOrder || order.IsTPOrder || orderBrushes.ContainsKey(((__na7f8801c06be0fead0fb6cf4)order).GetId()))
                {
                    continue;
                }
                if (orderBrushes.ContainsKey(order.GetBindToId()))
                    orderBrushes.Add(((__na7f8801c06be0fead0fb6cf4)order).GetId(), orderBrushes[order.GetBindToId()]);
                else
                {
                    SolidBrush newColor;
                    if (freeOrderBrushes.Count == 0)
                    {
                        newColor = fallbackOrderBrush;
                    }
                    else
                    {
                        newColor = freeOrderBrushes[0];
                        freeOrderBrushes.RemoveAt(0);
                    }
                    orderBrushes.Add(((__na7f8801c06be0fead0fb6cf4)order).GetId(), newColor);
                }
            }

            orderBrushesChanged = false;
        }

        /// <summary>
        /// Bit flags for the positions cache in DrawMarketDepth: Buy | Sell (value 3) marks a price
        /// where positions on both sides exist.
        /// </summary>
        [Flags]
        private enum HighlightFlags
        {
            None = 0,
            Buy = 1,
            Sell = 2
        }
    }
}
