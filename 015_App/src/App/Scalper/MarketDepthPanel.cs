/*
 * Paints a scalper market-depth ladder into a rectangle: one row per price step with size, price
 * and order cells, plus position, OCO and hover overlays, a header row, and volume-change tags to
 * the left of the panel. Each color property stores its Color and rebuilds a cached brush or pen
 * that the drawing methods read, so those fields stay null until ThemeChanged and SetTradingColors
 * have run. DrawMarketDepth lays out the column edges, splits orders and levels into highlighted
 * and normal sets, and draws the normal rows, overlays and headers. It then fades the area and
 * redraws the highlighted rows on top. Prices map to rows through the scale object passed to the
 * constructor.
 */
using AccountsUi;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Scalper
{
    /// <summary>
    /// Scalper>MarketDepth view mode
    /// </summary>
    public partial class MarketDepthPanel : Localization.IThemedComponent
    {
        #region Properties

        #region ColorBrushes

        /// <summary>
        /// Setter rebuilds acfh, the brush DrawLevel uses for the small max-volume marker on levels
        /// whose acms flag is true.
        /// </summary>
        public Color MaxVolumeBidBackgroundColor
        {
            get
            {
                return acfg;
            }
            set
            {
                acfg = value;
                acfh = new SolidBrush(acfg);
            }
        }

        /// <summary>
        /// Setter rebuilds acfj, the max-volume marker brush for levels whose acms flag is false.
        /// </summary>
        public Color MaxVolumeAskBackgroundColor
        {
            get
            {
                return acfi;
            }
            set
            {
                acfi = value;
                acfj = new SolidBrush(acfi);
            }
        }

        /// <summary>
        /// Setter rebuilds acfl, the tag background DrawLevel uses when a level's acmu volume
        /// change is positive.
        /// </summary>
        public Color PlusOrderBackgroundColor
        {
            get
            {
                return acfk;
            }
            set
            {
                acfk = value;
                acfl = new SolidBrush(acfk);
            }
        }

        /// <summary>
        /// acfn is the text brush of the positive volume-change tag.
        /// </summary>
        public Color PlusOrderTextColor
        {
            get
            {
                return acfm;
            }
            set
            {
                acfm = value;
                acfn = new SolidBrush(acfm);
            }
        }

        /// <summary>
        /// acfp replaces acfl as the tag background when acmu is negative.
        /// </summary>
        public Color MinusOrderBackgroundColor
        {
            get
            {
                return acfo;
            }
            set
            {
                acfo = value;
                acfp = new SolidBrush(acfo);
            }
        }

        /// <summary>
        /// acfr replaces acfn as the tag text brush when acmu is negative.
        /// </summary>
        public Color MinusOrderTextColor
        {
            get
            {
                return acfq;
            }
            set
            {
                acfq = value;
                acfr = new SolidBrush(acfq);
            }
        }

        /// <summary>
        /// acfv is the row background in DrawLevel's last case, for levels that are not best bid or
        /// ask, have acms false and are not in colored mode.
        /// </summary>
        public Color AskBackgroundColor
        {
            get
            {
                return acfu;
            }
            set
            {
                acfu = value;
                acfv = new SolidBrush(acfu);
            }
        }

        /// <summary>
        /// acfx is the row background for levels whose acms flag is true, unless the row lies
        /// inside the spread.
        /// </summary>
        public Color BidBackgroundColor
        {
            get
            {
                return acfw;
            }
            set
            {
                acfw = value;
                acfx = new SolidBrush(acfw);
            }
        }

        /// <summary>
        /// acfz is used only when the row price equals ask exactly, compared as doubles.
        /// </summary>
        public Color BestAskBackgroundColor
        {
            get
            {
                return acfy;
            }
            set
            {
                acfy = value;
                acfz = new SolidBrush(acfy);
            }
        }

        /// <summary>
        /// acgb is used only when the row price equals bid exactly.
        /// </summary>
        public Color BestBidBackgroundColor
        {
            get
            {
                return acga;
            }
            set
            {
                acga = value;
                acgb = new SolidBrush(acga);
            }
        }

        /// <summary>
        /// acgd replaces the bid background only on acms rows strictly inside the spread.
        /// </summary>
        public Color SpreadBackgroundColor
        {
            get
            {
                return acgc;
            }
            set
            {
                acgc = value;
                acgd = new SolidBrush(acgc);
            }
        }

        /// <summary>
        /// acgf is the price text brush for those spread rows.
        /// </summary>
        public Color SpreadTextColor
        {
            get
            {
                return acge;
            }
            set
            {
                acge = value;
                acgf = new SolidBrush(acge);
            }
        }

        /// <summary>
        /// acgh is the price text brush of the last, default case in DrawLevel.
        /// </summary>
        public Color AskTextColor
        {
            get
            {
                return acgg;
            }
            set
            {
                acgg = value;
                acgh = new SolidBrush(acgg);
            }
        }

        public Color BidTextColor
        {
            get
            {
                return acgi;
            }
            set
            {
                acgi = value;
                acgj = new SolidBrush(acgi);
            }
        }

        /// <summary>
        /// acgl is the price text brush of the row equal to ask.
        /// </summary>
        public Color BestAskTextColor
        {
            get
            {
                return acgk;
            }
            set
            {
                acgk = value;
                acgl = new SolidBrush(acgk);
            }
        }

        public Color BestBidTextColor
        {
            get
            {
                return acgm;
            }
            set
            {
                acgm = value;
                acgn = new SolidBrush(acgm);
            }
        }

        /// <summary>
        /// acgp fills the volume bar in the Bars modes for the ask-equal and default rows.
        /// </summary>
        public Color VolumeAskBackgroundColor
        {
            get
            {
                return acgo;
            }
            set
            {
                acgo = value;
                acgp = new SolidBrush(acgo);
            }
        }

        /// <summary>
        /// acgr writes the size text on the ask-equal and default rows.
        /// </summary>
        public Color VolumeAskTextColor
        {
            get
            {
                return acgq;
            }
            set
            {
                acgq = value;
                acgr = new SolidBrush(acgq);
            }
        }

        /// <summary>
        /// acgt fills the volume bar for the bid-equal and acms rows.
        /// </summary>
        public Color VolumeBidBackgroundColor
        {
            get
            {
                return acgs;
            }
            set
            {
                acgs = value;
                acgt = new SolidBrush(acgs);
            }
        }

        public Color VolumeBidTextColor
        {
            get
            {
                return acgu;
            }
            set
            {
                acgu = value;
                acgv = new SolidBrush(acgu);
            }
        }

        /// <summary>
        /// acgx draws the separators: full height at column1_X and column3_X in DrawMarketDepth,
        /// and per row at column2_X in DrawLevel.
        /// </summary>
        public Color GridColor
        {
            get
            {
                return acgw;
            }
            set
            {
                acgw = value;
                acgx = new Pen(acgw);
            }
        }
        /// <summary>
        /// Each hover setter rebuilds achb by passing the current color, width and spacing to the
        /// Utils helper, so the three can be set in any order and the pen reflects the latest three
        /// values. achb outlines the hover and OCO rows, and its Color at alpha 70 fills them.
        /// </summary>
        public Color HoverPenColor
        {
            get
            {
                return acgy;
            }
            set
            {
                acgy = value;
                achb = Utils.__n226d5675621a7d5a6c8fbc05(acgy, acgz, acha);
            }
        }
        /// <summary>
        /// Rebuilds achb with the new width; see HoverPenColor.
        /// </summary>
        public int HoverPenWidth
        {
            get
            {
                return acgz;
            }
            set
            {
                acgz = value;
                achb = Utils.__n226d5675621a7d5a6c8fbc05(acgy, acgz, acha);
            }
        }
        /// <summary>
        /// Rebuilds achb with the new spacing; see HoverPenColor.
        /// </summary>
        public int HoverPenSpacing
        {
            get
            {
                return acha;
            }
            set
            {
                acha = value;
                achb = Utils.__n226d5675621a7d5a6c8fbc05(acgy, acgz, acha);
            }
        }
        public bool ShowColumnSeparators
        {
            get
            {
                return achc;
            }
            set
            {
                achc = value;
            }
        }
        /// <summary>
        /// Besides achd, keeps ache as an underlined copy of the font. DrawOrderCell writes the
        /// amounts of the second cell with ache; all other text uses achd.
        /// </summary>
        public Font PriceFont
        {
            get { return achd; }
            set
            {
                achd = value;
                ache = value;
                ache = new Font(value, FontStyle.Underline);
            }
        }
        /// <summary>
        /// achg is rebuilt from the helper on every assignment and then forced to vertical
        /// centering whatever alignment is passed. DrawLevel uses it for price and size text.
        /// </summary>
        public DataGridViewContentAlignment PriceAlignment
        {
            get
            {
                return achf;
            }
            set
            {
                achf = value;
                achg = AppContext2.__nb18afcea46e6cdeb2b4250c8.__n8e6bfc5dd01f6e8f326aa21c(value);
                achg.LineAlignment = StringAlignment.Center;
            }
        }
        /// <summary>
        /// Rebuilds the solid brush achv and two pens from this color: achw with the alphas achz
        /// and acia, achx with acic and acid. achw outlines positions whose side value is 10000,
        /// and achx draws the market line of order rows resolved to 10000.
        /// </summary>
        public Color BuyBackgroundColor
        {
            get
            {
                return achu;
            }
            set
            {
                achu = value;
                achv = new SolidBrush(achu);
                achw = Utils.__n226d5675621a7d5a6c8fbc05(achu, achz, acia);
                achx = Utils.__n226d5675621a7d5a6c8fbc05(achu, acic, acid);
            }
        }
        /// <summary>
        /// The alpha setters refresh every pen built from these values for both colors. achw and
        /// acii use achz and acia, achx and acij use acic and acid, so they stay consistent
        /// whichever property changes last.
        /// </summary>
        public int BuyVolumeMinAlpha
        {
            get
            {
                return achz;
            }
            set
            {
                achz = value;
                achw = Utils.__n226d5675621a7d5a6c8fbc05(achu, achz, acia);
                acii = Utils.__n226d5675621a7d5a6c8fbc05(acig, achz, acia);
            }
        }
        public int BuyVolumeMaxAlpha
        {
            get
            {
                return acia;
            }
            set
            {
                acia = value;
                achw = Utils.__n226d5675621a7d5a6c8fbc05(achu, achz, acia);
                acii = Utils.__n226d5675621a7d5a6c8fbc05(acig, achz, acia);
            }
        }
        public int SellVolumeMinAlpha
        {
            get
            {
                return acic;
            }
            set
            {
                acic = value;
                achx = Utils.__n226d5675621a7d5a6c8fbc05(achu, acic, acid);
                acij = Utils.__n226d5675621a7d5a6c8fbc05(acig, acic, acid);
            }
        }
        public int SellVolumeMaxAlpha
        {
            get
            {
                return acid;
            }
            set
            {
                acid = value;
                achx = Utils.__n226d5675621a7d5a6c8fbc05(achu, acic, acid);
                acij = Utils.__n226d5675621a7d5a6c8fbc05(acig, acic, acid);
            }
        }
        /// <summary>
        /// acif is the text brush of order cells whose side value is 10000.
        /// </summary>
        public Color BuyTextColor
        {
            get
            {
                return acie;
            }
            set
            {
                acie = value;
                acif = new SolidBrush(acie);
            }
        }
        /// <summary>
        /// Sell counterpart of BuyBackgroundColor: acih fills cells and markers for other side
        /// values, and acii and acij are its alpha pens.
        /// </summary>
        public Color SellBackgroundColor
        {
            get
            {
                return acig;
            }
            set
            {
                acig = value;
                acih = new SolidBrush(acig);
                acii = Utils.__n226d5675621a7d5a6c8fbc05(acig, achz, acia);
                acij = Utils.__n226d5675621a7d5a6c8fbc05(acig, acic, acid);
            }
        }
        /// <summary>
        /// acil is the text brush of order cells whose side value is not 10000.
        /// </summary>
        public Color SellTextColor
        {
            get
            {
                return acik;
            }
            set
            {
                acik = value;
                acil = new SolidBrush(acik);
            }
        }
        /// <summary>
        /// acin fills the position marker strip on rows DrawLevel finds profitable.
        /// </summary>
        public Color ProfitBackgroundColor
        {
            get
            {
                return acim;
            }
            set
            {
                acim = value;
                acin = new SolidBrush(acim);
            }
        }
        /// <summary>
        /// acip fills the position marker strip on rows DrawLevel finds losing.
        /// </summary>
        public Color LossBackgroundColor
        {
            get
            {
                return acio;
            }
            set
            {
                acio = value;
                acip = new SolidBrush(acio);
            }
        }
        public Color NonePnLBackgroundColor
        {
            get
            {
                return aciq;
            }
            set
            {
                aciq = value;
                acir = new SolidBrush(aciq);
                acis = new Pen(aciq);
            }
        }

        #endregion

        #endregion

        #region Constructor, Theme and Constant

        /// <summary>
        /// Seeds defaults that the drawing reads: acfe on with acff 5 as the volume-change
        /// threshold, acib on so order rows draw a market line, achy on for the position lead line,
        /// and English header captions until LocalizeHeaders runs. aciy, aciz and acja are
        /// overwritten at the start of every DrawMarketDepth call, so their values here matter only
        /// before the first draw.
        /// </summary>
        public MarketDepthPanel(__n876839bb2927ce8522fae3f4.ChartScale scale)
        {
            acez = 100;
            acfe = true;
            acff = 5;
            acgz = 2;
            ShowColumnSeparators = true;
            achj = "Price";
            achk = "Size";
            achl = "Orders";
            acho = new Dictionary<string, SolidBrush>();
            // Copies the static pool into a per-instance list, so UpdateOrderBrushes can take and
            // return brushes without changing achm. The brush objects themselves are shared by all
            // panels.
            achp = new List<SolidBrush>(achm);
            achy = true;
            achz = 2;
            acib = true;
            acic = 1;
            aciy = 60;
            aciz = 30;
            acja = 30;
            acjb = 3;

            // acey is kept for the panel's lifetime and supplies every price-to-row mapping, the
            // row height and the visible price range.
            acey = scale;
            achg = new StringFormat();
            // Assigning through the property replaces the StringFormat created just above with one
            // from the helper, then sets vertical centering.
            PriceAlignment = DataGridViewContentAlignment.MiddleLeft;
        }
        /// <summary>
        /// Reapplies the palette colors through the properties so each setter rebuilds its brush or
        /// pen. The buy and sell colors are not touched here; SetTradingColors sets them.
        /// </summary>
        public void ThemeChanged()
        {
            PriceFont = AppContext2.ThemeManager.Current2().ThemePalette.Font_11px_regular;
            AskBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_AskBackgroundColor;
            BidBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BidBackgroundColor;
            BestAskBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BestAskBackgroundColor;
            BestBidBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BestBidBackgroundColor;
            SpreadBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_SpreadBackgroundColor;
            AskTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_AskTextColor;
            BidTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BidTextColor;
            BestAskTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BestAskTextColor;
            BestBidTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_BestBidTextColor;
            SpreadTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_SpreadTextColor;
            GridColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_GridColor;
            HoverPenColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_HoverPenColor;
            VolumeAskTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_VolumeAskTextColor;
            VolumeAskBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_VolumeAskBackgroundColor;
            VolumeBidTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_VolumeBidTextColor;
            VolumeBidBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_VolumeBidBackgroundColor;
            ProfitBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_PositionInfo_Profit_BackGrountColor;
            LossBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_PositionInfo_Loss_BackGrountColor;
            PlusOrderBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_PlusOrderBackgroundColor;
            PlusOrderTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_PlusOrderTextColor;
            MinusOrderBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_MinusOrderBackgroundColor;
            MinusOrderTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_MinusOrderTextColor;
            MaxVolumeAskBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_MaxVolumeAskBackgroundColor;
            MaxVolumeBidBackgroundColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_MaxVolumeBidBackgroundColor;
            // acfs fills order cells whose modify flag is set and acft draws their market line;
            // both come from the same palette color.
            acfs = new SolidBrush(AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_ModifyOrderBackground);
            acft = new Pen(AppContext2.ThemeManager.Current2().ThemePalette.Scalper_MarketDepth_ModifyOrderBackground);
            if (achr != null)
                achr.Dispose();
            achr = new SolidBrush(AppContext2.ThemeManager.Current2().ThemePalette.Scalper_FadeBackGroundColor);
            // achs is the icon DrawOrderCell draws on cells that hold a single bound order.
            achs = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.7x7_icon_oco.png", false);
        }

        /// <summary>
        /// Replaces the English captions from the constructor with localized strings. The header
        /// draws achk, achj and achl over the size, price and orders columns, left to right.
        /// </summary>
        public void LocalizeHeaders()
        {
            achj = Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.Scalper.MD.Price");
            achk = Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.Scalper.MD.Size");
            achl = Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.Scalper.MD.Orders");
        }

        /// <summary>
        /// Runs once per process. achm is the shared pool of ten brushes that UpdateOrderBrushes
        /// hands out per bound-order group, and achn is the fallback used when an instance pool is
        /// empty; achn is never put back into a pool.
        /// </summary>
        static MarketDepthPanel()
        {
            achm = new List<SolidBrush> { new SolidBrush(Color.FromArgb(255, 255, 0)), new SolidBrush(Color.FromArgb(0, 0, 0)),
                             new SolidBrush(Color.FromArgb(255, 255, 255)), new SolidBrush(Color.FromArgb(248, 136, 255)), new SolidBrush(Color.FromArgb(246, 170, 7)), new SolidBrush(Color.FromArgb(0, 255, 0)),
                             new SolidBrush(Color.FromArgb(32, 88, 103)), new SolidBrush(Color.FromArgb(13, 237, 197)), new SolidBrush(Color.FromArgb(112, 218, 253)), new SolidBrush(Color.FromArgb(176, 176, 176))};

            achn = new SolidBrush(Color.FromArgb(0, 0, 255));
        }
        #endregion

        /// <summary>
        /// Sets the buy, sell and PnL brushes through their properties, which also rebuilds the
        /// alpha pens. mainBackGroundColor is kept in acht for the divider lines DrawOrderCell
        /// draws on cells holding several orders.
        /// </summary>
        public void SetTradingColors(Color BuyBackgroundColor, Color SellBackgroundColor, Color BuyTextColor, Color SellTextColor, Color ProfitBackgroundColor, Color LossBackgroundColor, Color NonePnL_BackgroundColor, Color mainBackGroundColor)
        {
            this.BuyBackgroundColor = BuyBackgroundColor;
            this.SellBackgroundColor = SellBackgroundColor;

            this.BuyTextColor = BuyTextColor;
            this.SellTextColor = SellTextColor;

            this.ProfitBackgroundColor = ProfitBackgroundColor;
            this.LossBackgroundColor = LossBackgroundColor;
            this.NonePnLBackgroundColor = NonePnL_BackgroundColor;

            acht = mainBackGroundColor;
        }

        /// <summary>
        /// Draws one frame in layers: normal order cells, normal level rows, column separators,
        /// positions, the OCO row, the hover row and headers. Then, only when some orders are
        /// highlighted or dragged, it paints a fade over rect followed by the highlighted order
        /// cells and level rows. level2Items[i] is painted on row i from the top of rect.
        /// ordersInfo is reassigned to its non-highlighted part, so later code never sees the
        /// highlighted entries through it.
        /// </summary>
        public void DrawMarketDepth(
            Graphics gr,
            Rectangle rect,
            Calendar.Instrument2 ins,
            Account account,
            double bid,
            double ask,
            PriceLevel[] level2Items,
            Calendar.IPosition pos,
            HitTestResult hitTestInfo,
            List<CoreTypes.__neebed2c2946db1052bb08753> ordersInfo,
            bool mouseIN,
            bool IsMouseTrading,
            double ocoFirstOrder,
            List<OrderDragItem> draggingOrders,
            Rectangle HeaderRect,
            List<Calendar.IPosition> allPoses = null)
        {
            // Any exception stops drawing for this call without being reported, leaving whatever
            // was already painted.
            try
            {
                if(ins == null)
                    return;
                // Width in pixels of the position marker strip at the right end of the price
                // column.
                int priceMarkerWidth = 8;
                aciy = 60;
                acja = 6;

                // The price column is sized from the formatted bid on each call. Example: a 50.6
                // px measurement gives aciz = 50 + 8 + 12 = 70.
                SizeF priceSize = gr.MeasureString(ins.formatPrice(bid, true), achd);
                aciz = (int)priceSize.Width + priceMarkerWidth + 12;

                // Columns are laid out from the right edge. With rect.X 0, Right 300 and aciz 70:
                // column4_X is 294, column3_X 234 and column2_X 164, so size spans 0-164, price
                // 164-234 and orders 234-294.
                int column1_X = rect.X;
                int column2_X = rect.Right - aciy - aciz - acja;
                int column3_X = rect.Right - aciy - acja;
                int column4_X = rect.Right - acja;
                // Number of rows the scale reports for this height; level rows whose index exceeds
                // it are skipped in the first pass.
                int numVisibleTicks = acey.__nc77499724a8f282c349dc617(rect.Height);

                List<CoreTypes.__neebed2c2946db1052bb08753> levelItemsWithOrdersToDraw = new List<CoreTypes.__neebed2c2946db1052bb08753>();
                List<CoreTypes.__neebed2c2946db1052bb08753> ordersWithOrdersToDraw = new List<CoreTypes.__neebed2c2946db1052bb08753>();
                List<int> lev2IndicesToHighlight = new List<int>();
                List<int> lev2IndicesNotToHighlight = new List<int>();
                // Fills the four lists. Only the non-highlighted orders go through the first pass,
                // and the highlighted ones wait until after the fade.
                SplitHighlighted(hitTestInfo, mouseIN, ordersInfo, level2Items, levelItemsWithOrdersToDraw, ordersWithOrdersToDraw, lev2IndicesToHighlight, lev2IndicesNotToHighlight);
                ordersInfo = ordersWithOrdersToDraw;

                // Lower price bound of the visible range as the scale reports it. Together with
                // the scale's upper bound, it decides which orders, positions, OCO and hover rows
                // fall on screen.
                double lowestValue = (double)acey.__nc81d318acb2877c4384caa47(rect.Height);
                for (int i = 0; i < ordersInfo.Count; i++)
                {
                    var curOrderInfo = ordersInfo[i];
                    DrawOrderCell(gr, rect, ins, hitTestInfo, column2_X, column3_X, column4_X, curOrderInfo, bid, ask, lowestValue);
                }
                foreach (int i in lev2IndicesNotToHighlight)
                {
                    if (i > numVisibleTicks)
                        continue;
                    PriceLevel curLevelItem = level2Items[i];
                    double value = curLevelItem.acmn;
                    // The row position is the index times the row height from the top of rect,
                    // regardless of the level's price.
                    int tickY = rect.Y + i * acey.__na17ce0120628abe29eef3f3f;
                    DrawLevel(gr, column1_X, column2_X, column3_X, priceMarkerWidth, ins, account, pos, curLevelItem, bid, ask, tickY, value);
                }

                if (ShowColumnSeparators)
                {
                    gr.DrawLine(acgx, column1_X, rect.Y, column1_X, rect.Bottom);
                    gr.DrawLine(acgx, column3_X, rect.Y, column3_X, rect.Bottom);
                }

                #region Position and Drags

                // With allPoses the list is copied; otherwise the single pos is wrapped. With
                // neither, no position markers are drawn.
                List<Calendar.IPosition> positions = null;
                if (allPoses != null)
                {
                    positions = new List<Calendar.IPosition>();
                    for (int i = 0; i < allPoses.Count; i++)
                    {
                        positions.Add(allPoses[i]);
                    }
                }
                else if (pos != null)
                {
                    positions = new List<Calendar.IPosition>(new[] { pos });

                }

                if(positions != null)
                {
                    // Maps each on-screen position price to Start and End flags: side value 10000
                    // adds Start, any other adds End. Once a price holds both flags, further
                    // positions at that price are skipped.
                    Dictionary<double, MarketDepthPanel.bxm> postionsToDraw = new Dictionary<double, MarketDepthPanel.bxm>();
                    for (int i = 0; i < positions.Count; i++)
                    {
                        var curPos = positions[i];
                        double posValueAsLevel2 = acey.__na34c3ced0e0b9ab9b33fea37(curPos.__n28d3e54eac3a40a6eb5beca3);
                        if (posValueAsLevel2 <= (double)acey.__n8657319d5d89f6eea4a3a572() && posValueAsLevel2 >= lowestValue)
                        {
                            postionsToDraw.TryGetValue(posValueAsLevel2, out var currentValue);
                            if ((currentValue & MarketDepthPanel.bxm.Start) != MarketDepthPanel.bxm.Start || (currentValue & MarketDepthPanel.bxm.End) != MarketDepthPanel.bxm.End)
                            {
                                // Markers are cumulative. The first position at a price draws a
                                // one-sided marker, and a later opposite-side position draws the
                                // combined marker over it.
                                var newValue = ((curPos as Calendar.Order).__n4b35ac66e29bc2c151444cfb() == 10000 ? MarketDepthPanel.bxm.Start : MarketDepthPanel.bxm.End) | currentValue;
                                postionsToDraw[posValueAsLevel2] = newValue;
                                int y = acey.__n391a040aeeddeaf092302453(posValueAsLevel2, rect.Top);
                                // Without allPoses the outline covers the size and price columns;
                                // with allPoses it is narrowed to the price column.
                                Rectangle curRect = new Rectangle(column1_X, y + 1, column3_X - column1_X - 1, acey.__na17ce0120628abe29eef3f3f - 2);
                                if (allPoses != null)
                                {
                                    curRect.X = column2_X;
                                    curRect.Width = column3_X - column2_X - 1;
                                }
                                // Combined marker: acii outlines the cell, achw redraws the
                                // lower-left edge and the bottom, and the marker strip is split
                                // into acih on top and achv below.
                                if ((newValue & MarketDepthPanel.bxm.Start) == MarketDepthPanel.bxm.Start && (newValue & MarketDepthPanel.bxm.End) == MarketDepthPanel.bxm.End)
                                {
                                    Pen curPen = acii;
                                    gr.DrawRectangle(curPen, curRect);
                                    curPen = achw;
                                    gr.DrawLine(curPen, curRect.X, curRect.Top + curRect.Height / 2, curRect.X, curRect.Bottom);
                                    gr.DrawLine(curPen, curRect.X, curRect.Bottom, curRect.Right, curRect.Bottom);
                                    curRect.Width = priceMarkerWidth;
                                    curRect.X = column3_X - priceMarkerWidth;
                                    gr.FillRectangle(acih, curRect);
                                    gr.FillRectangle(achv, curRect.X, curRect.Y + curRect.Height / 2, curRect.Width, curRect.Height / 2);
                                }
                                else
                                {
                                    // One side only: the pen and the strip brush both follow the
                                    // side value. When achy is set, a mid-row line runs from x 0
                                    // to rect.X, across the area left of the panel.
                                    Pen curPen = (curPos as Calendar.Order).__n4b35ac66e29bc2c151444cfb() == 10000 ? achw : acii;
                                    gr.DrawRectangle(curPen, curRect);
                                    curRect.Width = priceMarkerWidth;
                                    curRect.X = column3_X - priceMarkerWidth;
                                    gr.FillRectangle((curPos as Calendar.Order).__n4b35ac66e29bc2c151444cfb() == 10000 ? achv : acih, curRect);
                                    if (achy)
                                    {
                                        gr.DrawLine(curPen, 0, y + acey.__na17ce0120628abe29eef3f3f / 2, rect.X, y + acey.__na17ce0120628abe29eef3f3f / 2);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region OCO

                // -1 means there is no pending OCO first order. Otherwise its row across the size
                // and price columns gets a 70-alpha fill of the hover pen's color and a hover pen
                // outline.
                if (ocoFirstOrder != -1 && ocoFirstOrder <= acey.__n8657319d5d89f6eea4a3a572() && ocoFirstOrder >= lowestValue)
                {
                    int y = acey.__n391a040aeeddeaf092302453(ocoFirstOrder, rect.Top);
                    Rectangle rect3 = new Rectangle(column1_X, y, column3_X - column1_X, acey.__na17ce0120628abe29eef3f3f);
                    using (var ocoBrush = new SolidBrush(Color.FromArgb(70, achb.Color)))
                        gr.FillRectangle(ocoBrush, rect3);
                    gr.DrawRectangle(achb, rect3);
                }
                #endregion

                // The hover row is drawn only for buy or sell hit tests, while the mouse is inside
                // with mouse trading on, and not while orders are being dragged.
                if ((hitTestInfo != null && (hitTestInfo.adbm == HitTestKind.Sell || hitTestInfo.adbm == HitTestKind.Buy)) && mouseIN && IsMouseTrading)
                {
                    if (draggingOrders.Count == 0 && hitTestInfo.adbn <= acey.__n8657319d5d89f6eea4a3a572() && hitTestInfo.adbn >= lowestValue)
                    {
                        int y = acey.__n391a040aeeddeaf092302453(hitTestInfo.adbn, rect.Top);
                        Pen curPen = achb;
                        Rectangle rect3 = new Rectangle(column1_X, y, column3_X - column1_X, acey.__na17ce0120628abe29eef3f3f);
                        // The fill appears only while the left or right button is held. With a
                        // pending OCO order for which IsCrossingPrice returns false, the fill
                        // turns red at alpha 120 and the outline red.
                        if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left || System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Right)
                        {
                            SolidBrush tmpBrush = new SolidBrush(Color.FromArgb(70, achb.Color));
                            if (ocoFirstOrder != -1 && !ScalperControl.IsCrossingPrice(ocoFirstOrder, hitTestInfo.adbn, ask, bid))
                            {
                                tmpBrush = new SolidBrush(Color.FromArgb(120, 245, 0, 0));
                                curPen = new Pen(Color.Red);
                            }
                            gr.FillRectangle(tmpBrush, rect3);
                        }
                        gr.DrawRectangle(curPen, rect3);
                    }
                }


                #region Headers
                // An empty HeaderRect skips the header; the captions follow the column edges
                // computed above.
                if (!HeaderRect.IsEmpty)
                {
                    gr.FillRectangle(AppContext2.ThemeManager.Current2().ThemePalette.TableHeaderBackColorBrush, HeaderRect);
                    var headerRect = HeaderRect;
                    headerRect.Width = column2_X - column1_X;
                    gr.DrawString(achk, AppContext2.ThemeManager.Current2().ThemePalette.Font_9px_bold,
                    AppContext2.ThemeManager.Current2().ThemePalette.TableHeaderForeColorBrush, headerRect, Utils.__ndafb4a18b12cc9698f707f55);

                    headerRect.X = column2_X;
                    headerRect.Width = column3_X - column2_X;
                    gr.DrawString(achj, AppContext2.ThemeManager.Current2().ThemePalette.Font_9px_bold,
                        AppContext2.ThemeManager.Current2().ThemePalette.TableHeaderForeColorBrush, headerRect, Utils.__ndafb4a18b12cc9698f707f55);

                    headerRect.X = column3_X;
                    headerRect.Width = column4_X - column3_X;
                    gr.DrawString(achl, AppContext2.ThemeManager.Current2().ThemePalette.Font_9px_bold,
                        AppContext2.ThemeManager.Current2().ThemePalette.TableHeaderForeColorBrush, headerRect, Utils.__ndafb4a18b12cc9698f707f55);
                }

                #endregion
                // With nothing highlighted or dragged the frame ends here, so no fade is drawn in
                // that case.
                if (levelItemsWithOrdersToDraw.Count == 0 && draggingOrders.Count == 0) return;

                // Sorts the highlight list in place by ascending price, which the off-screen
                // stacking below relies on.
                List<CoreTypes.__neebed2c2946db1052bb08753> levelItemsWithOrdersSortedByPrice = levelItemsWithOrdersToDraw;
                levelItemsWithOrdersSortedByPrice.Sort((el1, el2) =>
                {
                    return el1.__n28d3e54eac3a40a6eb5beca3.CompareTo(el2.__n28d3e54eac3a40a6eb5beca3);
                });


                // achr is the fade from ThemeChanged. It is painted over everything drawn so far,
                // so the highlighted rows drawn next stand out.
                if (achr != null)
                {
                    gr.FillRectangle(achr, rect);
                }
                double pointSize = ins.PointSize;
                // Orders priced below the visible range are stacked starting two steps above the
                // lowest visible price.
                double topAnchor = lowestValue + pointSize * 2;

                for (int i = 0; i < levelItemsWithOrdersSortedByPrice.Count; i++)
                {
                    var curOrderInfo = levelItemsWithOrdersSortedByPrice[i];
                    if(curOrderInfo.__n28d3e54eac3a40a6eb5beca3 >= lowestValue && curOrderInfo.__n28d3e54eac3a40a6eb5beca3 <= acey.__n8657319d5d89f6eea4a3a572())
                    {
                        DrawOrderCell(gr, rect, ins, hitTestInfo, column2_X, column3_X, column4_X, curOrderInfo, bid, ask, lowestValue);
                    }
                    else if (curOrderInfo.__n28d3e54eac3a40a6eb5beca3 > acey.__n8657319d5d89f6eea4a3a572())
                    {
                        // Orders above the range are stacked downward from the top row in price
                        // order. Example: top 1.2050, step 0.0001, three sorted items all above: i
                        // 0, 1 and 2 land on 1.2048, 1.2049 and 1.2050.
                        double forceDrawOnTick = acey.__n8657319d5d89f6eea4a3a572() - (levelItemsWithOrdersSortedByPrice.Count - 1 - i) * pointSize;
                        DrawOrderCell(gr, rect, ins, hitTestInfo, column2_X, column3_X, column4_X, curOrderInfo, bid, ask, lowestValue, forceDrawOnTick);

                        int tickY = acey.__n391a040aeeddeaf092302453(forceDrawOnTick, rect.Y);
                        // A placeholder level carrying the real price is drawn on the forced row,
                        // so the price column shows where the order actually sits.
                        var Lvl2Item = new PriceLevel(curOrderInfo.__n28d3e54eac3a40a6eb5beca3, 0, "", 0, 0, curOrderInfo.__n7ee6e531f5edc2966ac3d6a1 == 10000);
                        DrawLevel(gr, column1_X, column2_X, column3_X, priceMarkerWidth, ins, account, pos, Lvl2Item, bid, ask, tickY, curOrderInfo.__n28d3e54eac3a40a6eb5beca3);
                    }
                    else if (curOrderInfo.__n28d3e54eac3a40a6eb5beca3 < lowestValue)
                    {
                        // Items below the range come first in the sorted list, so i counts from 0
                        // for them. Example: lowest 1.2000, step 0.0001: i 0 lands on 1.2002 and i
                        // 1 on 1.2003.
                        double forceDrawOnTick = topAnchor + i * pointSize;
                        DrawOrderCell(gr, rect, ins, hitTestInfo, column2_X, column3_X, column4_X, curOrderInfo, bid, ask, lowestValue, forceDrawOnTick);

                        int tickY = acey.__n391a040aeeddeaf092302453(forceDrawOnTick, rect.Y);
                        var Lvl2Item = new PriceLevel(curOrderInfo.__n28d3e54eac3a40a6eb5beca3, 0, "", 0, 0, curOrderInfo.__n7ee6e531f5edc2966ac3d6a1 == 10000);
                        DrawLevel(gr, column1_X, column2_X, column3_X, priceMarkerWidth, ins, account, pos, Lvl2Item, bid, ask, tickY, curOrderInfo.__n28d3e54eac3a40a6eb5beca3);
                    }
                }




                // Highlighted level rows are drawn last, over the fade, and without the
                // visible-row check of the first pass.
                foreach (int i in lev2IndicesToHighlight)
                {
                    int tickY = rect.Y + i * acey.__na17ce0120628abe29eef3f3f;
                    var curLevelItem = level2Items[i];
                    DrawLevel(gr, column1_X, column2_X, column3_X, priceMarkerWidth, ins, account, pos, curLevelItem, bid, ask, tickY, curLevelItem.acmn);
                }
            }
            catch { }
        }

        /// <summary>
        /// Paints one orders-column row with two cells. The first cell shows
        /// __n839e392a0e8e215c2e5b2e65 backed by the list __n6044c740ebe7568fceaef531; the second
        /// shows __n76a55feaabef8e40e1c7aa66 backed by __n30daa477aeee4c8bdea069a1. A zero amount
        /// gets no width, and when both are non-zero each cell takes half, the first on the left. A
        /// non-null forceDrawOnTick skips the range check and places the row at that price instead
        /// of the order price.
        /// </summary>
        private void DrawOrderCell(
            Graphics gr,
            Rectangle rect,
            Calendar.Instrument2 ins,
            HitTestResult hitTestInfo,
            int column2_X,
            int column3_X,
            int column4_X,
            CoreTypes.__neebed2c2946db1052bb08753 orderInfo,
            double bid, double ask, double tickBottom, double? forceDrawOnTick = null)
        {
            if((orderInfo.__n28d3e54eac3a40a6eb5beca3 <= acey.__n8657319d5d89f6eea4a3a572() && orderInfo.__n28d3e54eac3a40a6eb5beca3 >= tickBottom) || forceDrawOnTick != null)
            {
                int y = forceDrawOnTick == null ? acey.__n391a040aeeddeaf092302453(orderInfo.__n28d3e54eac3a40a6eb5beca3, rect.Top) : acey.__n391a040aeeddeaf092302453(forceDrawOnTick.Value, rect.Top);
                // Example: column3_X 234 and column4_X 294 give 59. It is halved to 29 when the
                // other amount is non-zero, so the cells start at 235 and 264.
                int barWidth = column4_X - column3_X - 1;
                if (orderInfo.__n839e392a0e8e215c2e5b2e65 == 0)
                    barWidth = 0;
                else if (orderInfo.__n76a55feaabef8e40e1c7aa66 > 0)
                    barWidth /= 2;
                Rectangle orderRect = new Rectangle(column3_X + 1, y, barWidth, acey.__na17ce0120628abe29eef3f3f);
                if (barWidth > 0)
                {
                    // Shrinks the cell by one pixel on each side and one at the top, leaving a gap
                    // between neighbouring cells and rows.
                    orderRect.Inflate(-1, 0);
                    orderRect.Y++;
                    orderRect.Height--;
                    // The side value defaults from the price compared with ask, and the first
                    // listed order's own side overrides it. 10000 selects the buy brushes; any
                    // other value selects the sell brushes.
                    int ordersSide = orderInfo.__n28d3e54eac3a40a6eb5beca3 < ask ? 10000 : 10001;
                    if (orderInfo.__n6044c740ebe7568fceaef531.Count > 0)
                    {
                        ordersSide = orderInfo.__n6044c740ebe7568fceaef531[0].__n4b35ac66e29bc2c151444cfb();
                    }
                    Brush orderBackBrush = ordersSide == 10000 ? achv : acih;
                    Brush orderFontBrush = ordersSide == 10000 ? acif : acil;
                    // A set flag swaps only the background for the modify brush acfs; the text
                    // keeps the side brush.
                    if (orderInfo.__n2950a722047a27775fc2c8a6)
                    {
                        orderBackBrush = acfs;
                    }
                    var path = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm.GetPathRadius1(orderRect);
                    gr.FillPath(orderBackBrush, path);

                    var str = FormatAmount(ins, orderInfo.__n839e392a0e8e215c2e5b2e65);
                    // With several orders, two divider lines in acht mark the cell and the text
                    // shifts 3 px right.
                    if (orderInfo.__n6044c740ebe7568fceaef531.Count > 1)
                    {
                        using (var linePen = new Pen(acht))
                        {
                            gr.DrawLine(linePen, orderRect.Left + 2, orderRect.Y + 1, orderRect.Left + 2, orderRect.Bottom - 2);
                            gr.DrawLine(linePen, orderRect.Left + 4, orderRect.Y + 1, orderRect.Left + 4, orderRect.Bottom - 2);
                        }
                        orderRect.Width -= 3;
                        orderRect.X += 3;
                        gr.DrawString(str, achd, orderFontBrush, orderRect, Utils.__ndafb4a18b12cc9698f707f55);
                    }
                    else
                    {
                        string spl = null;
                        // A single bound order, with either id not "-1", shows "SL" or "TP"
                        // instead of the amount when IsStopLoss or IsTakeProfit holds. Otherwise
                        // the amount is shown, with the achs icon 9 px from the right edge.
                        if (orderInfo.__n6044c740ebe7568fceaef531.Count == 1)
                        {
                            if (orderInfo.__n6044c740ebe7568fceaef531[0].BindTo != "-1" || orderInfo.__n6044c740ebe7568fceaef531[0].__n51afb5ffb11fd6d10cfc88d8() != "-1")
                            {
                                spl = IsStopLoss(orderInfo.__n6044c740ebe7568fceaef531[0]) ? "SL" : (IsTakeProfit(orderInfo.__n6044c740ebe7568fceaef531[0]) ? "TP" : null);
                            }
                        }
                        gr.DrawString(spl == null ? str : spl, achd, orderFontBrush, orderRect, Utils.__ndafb4a18b12cc9698f707f55);
                        if (spl == null && orderInfo.__n6044c740ebe7568fceaef531.Count == 1)
                        {
                            if (orderInfo.__n6044c740ebe7568fceaef531[0].BindTo != "-1" || orderInfo.__n6044c740ebe7568fceaef531[0].__n51afb5ffb11fd6d10cfc88d8() != "-1")
                            {
                                gr.DrawImage(achs, new Point(orderRect.X + orderRect.Width - 9, orderRect.Y + 2));
                            }
                        }
                    }
                }

                // The second cell mirrors the first, but it defaults its side from the price
                // compared with bid and takes the right half when both amounts are set.
                int overallOrdersBarWidth = column4_X - column3_X - 1;
                int overallOrderX = column3_X + 1;
                if (orderInfo.__n76a55feaabef8e40e1c7aa66 == 0) overallOrdersBarWidth = 0;
                else if (orderInfo.__n839e392a0e8e215c2e5b2e65 > 0)
                {
                    overallOrdersBarWidth /= 2;
                    overallOrderX += overallOrdersBarWidth;
                }
                Rectangle overallOrderRect = new Rectangle(overallOrderX, y, overallOrdersBarWidth, acey.__na17ce0120628abe29eef3f3f);
                if (overallOrdersBarWidth > 0)
                {
                    overallOrderRect.Inflate(-1, 0);
                    overallOrderRect.Y++;
                    overallOrderRect.Height--;
                    int overallOrderSide = orderInfo.__n28d3e54eac3a40a6eb5beca3 > bid ? 10000 : 10001;
                    if (orderInfo.__n30daa477aeee4c8bdea069a1.Count > 0)
                    {
                        overallOrderSide = orderInfo.__n30daa477aeee4c8bdea069a1[0].__n4b35ac66e29bc2c151444cfb();
                    }
                    Brush orderBackBrush = overallOrderSide == 10000 ? achv : acih;
                    Brush orderFontBrush = overallOrderSide == 10000 ? acif : acil;
                    if (orderInfo.__n7465c4d3dfa59bcb76325083)
                    {
                        orderBackBrush = acfs;
                    }
                    var path = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm.GetPathRadius1(overallOrderRect);
                    gr.FillPath(orderBackBrush, path);

                    var str = FormatAmount(ins, orderInfo.__n76a55feaabef8e40e1c7aa66);
                    if (orderInfo.__n30daa477aeee4c8bdea069a1.Count > 1)
                    {
                        using (var linePen = new Pen(acht))
                        {
                            gr.DrawLine(linePen, overallOrderRect.Left + 2, overallOrderRect.Y + 2, overallOrderRect.Left + 2, overallOrderRect.Bottom - 3);
                            gr.DrawLine(linePen, overallOrderRect.Left + 4, overallOrderRect.Y + 2, overallOrderRect.Left + 4, overallOrderRect.Bottom - 3);
                        }
                        overallOrderRect.Width -= 3;
                        overallOrderRect.X += 3;

                        gr.DrawString(str, ache, orderFontBrush, overallOrderRect, Utils.__ndafb4a18b12cc9698f707f55);
                    }
                    else
                    {
                        string spl = null;
                        if (orderInfo.__n30daa477aeee4c8bdea069a1.Count == 1)
                        {
                            if (orderInfo.__n30daa477aeee4c8bdea069a1[0].BindTo != "-1" || orderInfo.__n30daa477aeee4c8bdea069a1[0].__n51afb5ffb11fd6d10cfc88d8() != "-1")
                            {
                                spl = IsStopLoss(orderInfo.__n30daa477aeee4c8bdea069a1[0]) ? "SL" : (IsTakeProfit(orderInfo.__n30daa477aeee4c8bdea069a1[0]) ? "TP" : null);
                            }
                        }
                        // SL and TP labels here use the plain PriceFont, while amounts keep the
                        // underlined ache.
                        gr.DrawString(spl == null ? str : spl, spl == null ? ache : PriceFont, orderFontBrush, overallOrderRect, Utils.__ndafb4a18b12cc9698f707f55);

                        if (spl == null && orderInfo.__n30daa477aeee4c8bdea069a1.Count == 1)
                        {
                            if (orderInfo.__n30daa477aeee4c8bdea069a1[0].BindTo != "-1" || orderInfo.__n30daa477aeee4c8bdea069a1[0].__n51afb5ffb11fd6d10cfc88d8() != "-1")
                            {
                                gr.DrawImage(achs, new Point(overallOrderRect.X + overallOrderRect.Width - 9, overallOrderRect.Y + 2));
                            }
                        }
                    }
                }
                if (acib)
                {
                    // The line sits at mid-row: with a 15 px row, Math.Round(7.5) gives y + 8.
                    int marketY = (int)(y + Math.Round(acey.__na17ce0120628abe29eef3f3f / 2.0));
                    Pen curPen = null;
                    // Starts at 10000, so a row with both amounts zero still draws its line with
                    // achx.
                    int ordersSide = 10000;
                    if (orderInfo.__n839e392a0e8e215c2e5b2e65 > 0 && orderInfo.__n76a55feaabef8e40e1c7aa66 == 0)
                    {
                        ordersSide = orderInfo.__n28d3e54eac3a40a6eb5beca3 < ask ? 10000 : 10001;
                        if (orderInfo.__n6044c740ebe7568fceaef531.Count > 0)
                        {
                            ordersSide = orderInfo.__n6044c740ebe7568fceaef531[0].__n4b35ac66e29bc2c151444cfb();
                        }
                    }
                    else if (orderInfo.__n76a55feaabef8e40e1c7aa66 > 0 && orderInfo.__n839e392a0e8e215c2e5b2e65 == 0)
                    {
                        ordersSide = orderInfo.__n28d3e54eac3a40a6eb5beca3 > bid ? 10000 : 10001;
                        if (orderInfo.__n30daa477aeee4c8bdea069a1.Count > 0)
                        {
                            ordersSide = orderInfo.__n30daa477aeee4c8bdea069a1[0].__n4b35ac66e29bc2c151444cfb();
                        }
                    }
                    else if (orderInfo.__n76a55feaabef8e40e1c7aa66 > 0 && orderInfo.__n839e392a0e8e215c2e5b2e65 > 0)
                    {
                        // When both cells are filled, the list whose last order returns the larger
                        // value from __nb228fb29419eb6d3eca08a42 decides which side rule applies.
                        if (orderInfo.__n6044c740ebe7568fceaef531[orderInfo.__n6044c740ebe7568fceaef531.Count - 1].__nb228fb29419eb6d3eca08a42() > orderInfo.__n30daa477aeee4c8bdea069a1[orderInfo.__n30daa477aeee4c8bdea069a1.Count - 1].__nb228fb29419eb6d3eca08a42())
                        {
                            ordersSide = orderInfo.__n28d3e54eac3a40a6eb5beca3 < ask ? 10000 : 10001;
                            if (orderInfo.__n6044c740ebe7568fceaef531.Count > 0)
                            {
                                ordersSide = orderInfo.__n6044c740ebe7568fceaef531[0].__n4b35ac66e29bc2c151444cfb();
                            }
                        }
                        else
                        {
                            ordersSide = orderInfo.__n28d3e54eac3a40a6eb5beca3 > bid ? 10000 : 10001;
                            if (orderInfo.__n30daa477aeee4c8bdea069a1.Count > 0)
                            {
                                ordersSide = orderInfo.__n30daa477aeee4c8bdea069a1[0].__n4b35ac66e29bc2c151444cfb();
                            }
                        }
                    }

                    // The modify flag of either cell overrides the side pen with acft. The line
                    // runs from x 0 to column2_X, through the size column.
                    curPen = ordersSide == 10000 ? achx : acij;
                    if (orderInfo.__n7465c4d3dfa59bcb76325083 || orderInfo.__n2950a722047a27775fc2c8a6)
                    {
                        curPen = acft;
                    }

                    if (curPen != null)
                    {
                        gr.DrawLine(curPen, 0, marketY, column2_X, marketY);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the current user's setting, which acfb overrides when it is Lots or Amount;
        /// other modes keep the user setting. When the amount is not in lots it is multiplied by
        /// LotSize before the cache formats it. Example: 2 with LotSize 100000 becomes 200000.
        /// </summary>
        private string FormatAmount(Calendar.Instrument2 ins, double amount)
        {
            bool isVolumeInLots = AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1();
            if (acfb == LotsMode.Lots)
                isVolumeInLots = true;
            else if (acfb == LotsMode.Amount)
                isVolumeInLots = false;
            double volumeInBaseCurrency = isVolumeInLots ? amount : amount * ins.LotSize;
            return (((Calendar.__n0ce9f1bb822788dcca55e969)ins).DataCache.__n177c2ccbe72c56f5c7c290ab(ins, volumeInBaseCurrency, isVolumeInLots, Utils.__nc8f62d78fb8b090c7c905f28));
        }

        /// <summary>
        /// True when the order's own check returns true. Otherwise the order needs a bind id other
        /// than "-1" that resolves to an Order in its cache, and an Id containing "-SL".
        /// </summary>
        private bool IsStopLoss(Calendar.Order order)
        {
            if (order.__n54b81ebe7865a96f81a0a0df())
                return true;
            return order.BindTo != "-1" && order.DataCache.__n769bb4e9e05346d497e66106().__n3509d52369ae44bcea18308b(
                order.BindTo) as Calendar.Order != null && order.Id.Contains("-SL");
        }

        /// <summary>
        /// Same rule as IsStopLoss, with its own check method and the "-TP" id marker.
        /// </summary>
        private bool IsTakeProfit(Calendar.Order order)
        {
            if (order.__n74f3a2856d4ad911ccf9cea1())
                return true;
            return order.BindTo != "-1" && order.DataCache.__n769bb4e9e05346d497e66106().__n3509d52369ae44bcea18308b(
                order.BindTo) as Calendar.Order != null && order.Id.Contains("-TP");
        }

        /// <summary>
        /// Paints one ladder row at curTickY: an optional background, the price text with the
        /// position PnL marker, a volume bar or max-volume marker, the size text, the column2_X
        /// separator and a volume-change tag left of column1_X. curTickValue is the price shown,
        /// which on forced rows differs from the scale's price for that row.
        /// </summary>
        private void DrawLevel(Graphics gr,
            int column1_X,
            int column2_X,
            int column3_X,
            int priceMarkerWidth,
            Calendar.Instrument2 ins,
            Account account,
            Calendar.IPosition pos,
            PriceLevel curLevelItem,
            double bid, double ask,
            int curTickY,
            double curTickValue)
        {
            SolidBrush backBrush = null, volumeBackBrush = null, volumeTextBrush = null, priceTextBrush = null;
            bool ownsBrushes = false;

            bool isSpread;
            // With an instrument and an account, the spread test uses the account's Level1 quotes.
            // Otherwise it uses the passed bid and ask and is off while bid is 0. Both tests are
            // strict, so the rows equal to bid or ask are never spread rows.
            if (ins != null && account != null)
            {
                isSpread = curTickValue > ins.Level1.getBid(account)
                    && curTickValue < ins.Level1.getAsk(account); // thin spread market
            }
            else
            {
                isSpread = bid != 0 && curTickValue > (bid) && curTickValue < ask;  // thick spread market
            }
            // Brush cases in order of priority. Colored bounds mode with a non-zero acmq builds
            // per-level brushes from acmx and acmy and owns them. Next come exact equality with
            // ask, then with bid. Then acms rows, which switch to the spread brushes inside the
            // spread. Anything else gets the ask-colored set.
            if ((acix == BoundsMode.Colored || acix == BoundsMode.ColoredCompact) && curLevelItem.acmq != 0)
            {
                ownsBrushes = true;
                backBrush = new SolidBrush(curLevelItem.acmx);
                priceTextBrush = new SolidBrush(curLevelItem.acmy);

                volumeBackBrush = new SolidBrush(curLevelItem.acmx);
                volumeTextBrush = new SolidBrush(curLevelItem.acmy);
            }
            else if (curTickValue == ask)
            {
                backBrush = acfz;
                volumeBackBrush = acgp;
                priceTextBrush = acgl;
                volumeTextBrush = acgr;
            }
            else if (curTickValue == bid)
            {
                backBrush = acgb;
                volumeBackBrush = acgt;
                priceTextBrush = acgn;
                volumeTextBrush = acgv;
            }
            else if (curLevelItem.acms)
            {
                backBrush = acfx;
                volumeBackBrush = acgt;
                priceTextBrush = acgj;
                volumeTextBrush = acgv;
                if (isSpread)
                {
                    priceTextBrush = acgf;
                    backBrush = acgd;
                }

            }
            else
            {
                backBrush = acfv;
                volumeBackBrush = acgp;
                priceTextBrush = acgh;
                volumeTextBrush = acgr;
            }
            //background
            if (curLevelItem.acmq != 0 || isSpread)
            {
                // Rows with zero acmq outside the spread get no background, so the panel shows
                // through.
                gr.FillRectangle(backBrush, column1_X, curTickY, column3_X - column1_X, acey.__na17ce0120628abe29eef3f3f);
            }
            //price
            Rectangle tickRect = new Rectangle(column2_X, curTickY, column3_X - column2_X, acey.__na17ce0120628abe29eef3f3f);
            // The price text leaves room for the marker strip at the right end of the column.
            tickRect.Width -= priceMarkerWidth;
            string str = null;
            // With acfa off, prices inside the spread show "---" instead of a value.
            if (!acfa && isSpread)
            {
                str = "---";
            }
            else
            {
                str = ins.formatPrice(curTickValue, true);
            }

            gr.DrawString(str, achd, priceTextBrush, tickRect, achg);
            // The PnL marker is drawn only for pos. For side value 10000, rows above the position
            // price up to bid are profit, and rows between bid and the position price are loss.
            // Example: position 1.2000 with bid 1.2010 marks 1.2001-1.2010 as profit, while bid
            // 1.1990 marks 1.1991-1.1999 as loss. Side 10001 mirrors this around ask.
            if (pos != null)
            {
                Rectangle posMarkerRect = new Rectangle(column3_X - priceMarkerWidth, curTickY, priceMarkerWidth, acey.__na17ce0120628abe29eef3f3f);

                int isProfitable = 0;
                if ((pos as Calendar.Order).__n4b35ac66e29bc2c151444cfb() == 10000)
                {
                    if (curTickValue <= bid && curTickValue > pos.__n28d3e54eac3a40a6eb5beca3)
                    {
                        isProfitable = 1;
                    }
                    else if (curTickValue > bid && curTickValue < pos.__n28d3e54eac3a40a6eb5beca3)
                    {
                        isProfitable = -1;
                    }
                }
                else if ((pos as Calendar.Order).__n4b35ac66e29bc2c151444cfb() == 10001)
                {
                    if (curTickValue < ask && curTickValue > pos.__n28d3e54eac3a40a6eb5beca3)
                    {
                        isProfitable = -1;
                    }
                    else if (curTickValue >= ask && curTickValue < pos.__n28d3e54eac3a40a6eb5beca3)
                    {
                        isProfitable = 1;
                    }
                }

                if (isProfitable == 1)
                {
                    gr.FillRectangle(acin, posMarkerRect);
                }
                else if (isProfitable == -1)
                {
                    gr.FillRectangle(acip, posMarkerRect);
                }


            }

            #region Bar price //Volume
            if (curLevelItem.acmq != 0)
            {
                if (acix == BoundsMode.Bars || acix == BoundsMode.BarsCompact)
                {
                    // Bar width is the column width times acmq; for example 164 px and 0.5 give
                    // 82. achq anchors the bar at column2_X growing left; otherwise it starts at
                    // column1_X and grows right.
                    int width = (int)((column2_X - column1_X) * curLevelItem.acmq);
                    tickRect = new Rectangle(achq ? column2_X - width : column1_X, curTickY, width, acey.__na17ce0120628abe29eef3f3f - 1);
                    gr.FillRectangle(volumeBackBrush, tickRect);
                }
                if (curLevelItem.acmw)
                {
                    // The 4 px max-volume marker sits 2 px inside column1_X when achq is set, else
                    // 5 px left of column2_X. Outside the Bars modes, tickRect is still the price
                    // rectangle, and the marker takes its Y and height.
                    gr.FillRectangle(curLevelItem.acms ? acfh : acfj, achq ? column1_X + 4 - 2 : column2_X - 4 - 1, tickRect.Y + 2, 4, tickRect.Height - 4);
                }
            }
            #endregion
            //Size
            Rectangle sizeRect = new Rectangle(column1_X + 4, curTickY, column2_X - column1_X - 8, acey.__na17ce0120628abe29eef3f3f);
            // The size text acmp is drawn as given, inset 4 px from both column edges.
            str = curLevelItem.acmp;
            gr.DrawString(str, achd, volumeTextBrush, sizeRect, achg);

            if (ShowColumnSeparators)
            {
                gr.DrawLine(acgx, column2_X, curTickY, column2_X, curTickY + acey.__na17ce0120628abe29eef3f3f);
            }

            #region Volume change


            // Process "Volume change"
            if (acfe && Math.Abs(curLevelItem.acmu) > acff)
            {
                // Tags appear only when acfe is on and the absolute value of acmu exceeds acff,
                // and only on rows strictly above ask or below bid. With acff 5, an acmu of 12
                // shows "+" plus the formatted size, while -3 shows nothing.
                if (curTickValue > ask || curTickValue < bid)
                {
                    double value = curLevelItem.acmu;
                    string volumeChange = (curLevelItem.acmu > 0 ? "+" : String.Empty) + App.Assets.Level2QuoteRow.FormatSize(value, acfb, acfc, acfd, ins);

                    int cellWidth = (int)(gr.MeasureString(volumeChange, achd).Width + 5);

                    // The tag is placed left of column1_X, outside the size column, and is as wide
                    // as its text plus 5 px.
                    Rectangle curTickRect = new Rectangle(column1_X - cellWidth, curTickY + 1, cellWidth, acey.__na17ce0120628abe29eef3f3f - 1); ;
                    Brush brush = acfl;
                    Brush textBrush = acfn;
                    if (curLevelItem.acmu < 0)
                    {
                        brush = acfp;
                        textBrush = acfr;
                    }
                    gr.FillRectangle(brush, curTickRect);
                    gr.DrawString(
                        volumeChange,
                        achd,
                        textBrush,
                        curTickRect,
                        Utils.__ndafb4a18b12cc9698f707f55);
                }
            }
            #endregion
            // Only the per-level brushes created in the colored case are disposed; the cached
            // brushes are shared across calls.
            if (ownsBrushes)
            {
                backBrush.Dispose();
                priceTextBrush.Dispose();
                volumeBackBrush.Dispose();
                volumeTextBrush.Dispose();
            }
        }

        #region Actions
        /// <summary>
        /// Входные два параметра (out_OrdersInfoToHighlight, out_Lev2IndicesToHighlight) - для прокачки инфы о том, какие именно лэвлы в стакане нужно подсветить , (по OrderID)
        /// а два других входных параметра - товары не нюжные для подсветки
        /// </summary>
        private static void SplitHighlighted(
            HitTestResult hitTestInfo, bool isMouseIn,
            IList<CoreTypes.__neebed2c2946db1052bb08753> ordersInfo, PriceLevel[] level2Items,
            List<CoreTypes.__neebed2c2946db1052bb08753> out_OrdersInfoToHighlight, List<CoreTypes.__neebed2c2946db1052bb08753> out_OrdersInfoNotToHighlight,
            List<int> out_Lev2IndicesToHighlight, List<int> out_Lev2IndicesNotToHighlight)
        {
            // Highlighting happens only for an orders hit test with the mouse inside. Every entry
            // whose price equals the hit price feeds its linked ids into highlightedOrderIds.
            var HighlightedOrderLevel2Prices = new HashSet<double>();
            var highlightedOrderIds = new HashSet<string>();

            foreach (var orderInfo in ordersInfo)
            {
                if ((hitTestInfo != null && hitTestInfo.adbm == HitTestKind.orders) && isMouseIn && hitTestInfo.adbn == orderInfo.__n28d3e54eac3a40a6eb5beca3)
                {
                    //Extract IDs(for Active Order Drawing purpose)
                    CollectLinkedOrderIds(orderInfo, ordersInfo, highlightedOrderIds);
                }
            }

            // An entry goes to the highlight list, and its price into the highlighted set, for
            // each of its orders whose id was collected. Its other orders send it to the normal
            // list.
            foreach (var orderInfo in ordersInfo)
            {
                foreach (var order in orderInfo.__n17822bf2d17ff657ef8404f9())
                {
                    if (highlightedOrderIds.Contains(order.Id))
                    {
                        out_OrdersInfoToHighlight.Add(orderInfo);
                        HighlightedOrderLevel2Prices.Add(orderInfo.__n28d3e54eac3a40a6eb5beca3);
                    }
                    else
                    {
                        out_OrdersInfoNotToHighlight.Add(orderInfo);
                    }
                }
            }

            // Level rows are split by exact price match against the highlighted entry prices.
            // Their indices are kept so the caller can map each index to a row.
            for (int i = 0; i < level2Items.Length; i++)
            {
                var level2Item = level2Items[i];
                if (HighlightedOrderLevel2Prices.Contains(level2Item.acmn))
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
        /// For each order in the target, the id to search is chosen first. If either of the order's
        /// two check methods is true, it is its BindTo, or the id from __n51afb5ffb11fd6d10cfc88d8
        /// when BindTo is "-1"; otherwise it is the order's own Id. Every order in the source whose
        /// Id or BindTo equals that id is collected, along with the ids of the non-null orders its
        /// two order-returning methods give.
        /// </summary>
        private static void CollectLinkedOrderIds(CoreTypes.__neebed2c2946db1052bb08753 targetOrderInfo, IList<CoreTypes.__neebed2c2946db1052bb08753> sourceForSearching, HashSet<string> out_orderIds)
        {
            foreach (var order in targetOrderInfo.__n17822bf2d17ff657ef8404f9())
            {
                string searchingId = (order.__n54b81ebe7865a96f81a0a0df() || order.__n74f3a2856d4ad911ccf9cea1()) ? (order.BindTo == "-1" ? order.__n51afb5ffb11fd6d10cfc88d8() : order.BindTo) : order.Id;

                foreach (var orderInfo in sourceForSearching)
                {
                    foreach (var x in orderInfo.__n17822bf2d17ff657ef8404f9())
                    {
                        if (x != null)
                        {
                            if (x.Id == searchingId || x.BindTo == searchingId)
                            {
                                out_orderIds.Add(x.Id);

                                if (x.__n36482e35f392709b98b3f805() != null)
                                    out_orderIds.Add(x.__n36482e35f392709b98b3f805().Id);
                                if (x.__naf35d92c226e1f6decf26b25() != null)
                                    out_orderIds.Add(x.__naf35d92c226e1f6decf26b25().Id);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps acho, a map from order id to a brush from the instance pool achp, in step with
        /// filtration. First it drops ids whose order is gone from the current user's cache, is
        /// unbound, or passes either check, and returns their brush to the end of the pool. The
        /// removal waits for a second loop because a Dictionary cannot change while it is being
        /// enumerated. Then each bound order not yet mapped shares the brush of the id it binds to,
        /// or takes the pool's first brush, or achn when the pool is empty.
        /// </summary>
        public void UpdateOrderBrushes(List<Calendar.Order> filtration)
        {
            var filtrated = new List<string>();
            foreach (var key in acho.Keys)
            {
                var order = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n769bb4e9e05346d497e66106().__n3509d52369ae44bcea18308b(key) as Calendar.Order;
                if (order == null || order.BindTo == "-1" || order.__n54b81ebe7865a96f81a0a0df() || order.__n74f3a2856d4ad911ccf9cea1())
                {
                    // The Contains check avoids adding a brush twice when several ids shared it,
                    // and achn stays out so it is never handed out as a pool brush.
                    if (!achp.Contains(acho[key]) && acho[key] != achn)
                        achp.Add(acho[key]);
                    filtrated.Add(key);
                }
            }
            foreach (var key in filtrated)
                acho.Remove(key);

            foreach (var order in filtration)
            {
                if (order.BindTo == "-1" || order.__n54b81ebe7865a96f81a0a0df() || order.__n74f3a2856d4ad911ccf9cea1() || acho.ContainsKey(
                    order.Id))
                    continue;
                // Example: an order whose BindTo is already a key in acho reuses that key's brush,
                // so all orders bound to the same id get the same brush.
                if (acho.ContainsKey(order.BindTo))
                    acho.Add(
                        order.Id,
                        acho[order.BindTo]);
                else
                {
                    SolidBrush color;
                    if (achp.Count != 0)
                    {
                        color = achp[0];
                        achp.RemoveAt(0);
                    }
                    else if (achp.Count == 0)
                    {
                        color = achn;
                    }
                    else
                    {
                        color = achp[0];
                        achp.RemoveAt(0);
                    }
                    acho.Add(order.Id, color);
                }
            }
            acjc = false;
        }
        #endregion
    }
}
