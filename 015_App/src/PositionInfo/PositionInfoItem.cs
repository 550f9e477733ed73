/*
 * Draws one cell of a position-info strip. Each item shows a single figure taken from a shared
 * PositionInfoCalculator, and its infoType picks the figure: P/L in currency or ticks, average
 * open price, break-even price, net quantity, or a long/short quantity split. Draw clips to bounds
 * and calls BuildText, which formats the value through GetDisplayValue and getValue and measures
 * the text to decide whether the short label still fits. selectColorByValue then points fillBrush
 * and textBrush at one of the themed brushes. Those brushes come from LoadResources and the labels
 * from Localize, and the constructor runs both before any drawing. Visibility is stored and
 * restored through Properties and callBack.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Instruments2;
using Resources;
using Charting;
using Rendering;

using PositionInfoControl = com.TalnoNor.Trading.controls.element.PositionInfoControl;
namespace PositionInfo
{
    public partial class PositionInfoItem : IRepeatingViewItem, IPropertyProvider
    {
        /// <summary>
        /// Shared by every item to centre value text both ways on a single line; label text uses
        /// RenderResources.CenterNoWrapFormat instead.
        /// </summary>
        private static readonly StringFormat stringFormat = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center,
            FormatFlags = StringFormatFlags.NoWrap
        };

        /// <summary>
        /// Fixed at construction and used by every method to choose the calculator figure, label,
        /// colours and layout.
        /// </summary>
        private PositionInfoControl.PositionInfoTypeEnum infoType;
        /// <summary>
        /// Area used for clipping, filling, text measurement and HitTestPnL; it is internal and
        /// only read in this class.
        /// </summary>
        internal Rectangle bounds;
        /// <summary>
        /// Only changed by the constructor and callBack; HitTestPnL ignores hidden items and
        /// Properties reports this flag.
        /// </summary>
        private bool isVisible;
        private int sortIndex;
        /// <summary>
        /// When true, both Draw and selectColorByValue use hoverBrush for the background in place
        /// of the value-based fill.
        /// </summary>
        internal bool isHovered;
        private PositionInfoCalculator calculator;

        /// <summary>
        /// Current fill and text brushes. They start as blue and white, but selectColorByValue
        /// reassigns them to one of the themed brushes before each Draw fills anything.
        /// </summary>
        private SolidBrush fillBrush;
        private SolidBrush textBrush;
        private Font labelFont;
        private Font valueFont;

        /// <summary>
        /// Themed brushes created by LoadResources. The price pairs are separate instances built
        /// from the same buy and sell theme colours, so the BuyTextColor and SellTextColor setters
        /// do not recolour AverageOpenPrice or BreakEven cells.
        /// </summary>
        private SolidBrush buyTextBrush;
        private SolidBrush sellTextBrush;
        private SolidBrush buySellTextBrush;
        private SolidBrush profitTextBrush;
        private SolidBrush lossTextBrush;
        private SolidBrush noneTextBrush;
        private SolidBrush hoverBrush;
        private SolidBrush buyBackBrush;
        private SolidBrush sellBackBrush;
        private SolidBrush buySellBackBrush;
        private SolidBrush profitBackBrush;
        private SolidBrush lossBackBrush;
        private SolidBrush noneBackBrush;
        private SolidBrush priceBuyBackBrush;
        private SolidBrush priceSellBackBrush;
        private SolidBrush priceBuyTextBrush;
        private SolidBrush priceSellTextBrush;

        /// <summary>
        /// Translated short labels cached by Localize; BuildText shows whatever text was translated
        /// at the last Localize call.
        /// </summary>
        private string plLabel;
        private string priceLabel;
        private string qtyLabel;
        private string breakEvenLabel;

        /// <summary>
        /// Text color of the buy side
        /// </summary>
        public Color BuyTextColor
        {
            // Reads and writes the colour of the existing brush object, so a change also shows
            // wherever textBrush currently points at that same brush. If the brush is missing, the
            // getter returns Color.Empty and the setter does nothing.
            get => buyTextBrush == null ? Color.Empty : buyTextBrush.Color;
            set { if (buyTextBrush != null) buyTextBrush.Color = value; }
        }

        /// <summary>
        /// Text color of the sell side
        /// </summary>
        public Color SellTextColor
        {
            get => sellTextBrush == null ? Color.Empty : sellTextBrush.Color;
            set { if (sellTextBrush != null) sellTextBrush.Color = value; }
        }

        /// <summary>
        /// Text color of a profit
        /// </summary>
        public Color ProfitTextColor
        {
            get => profitTextBrush == null ? Color.Empty : profitTextBrush.Color;
            set { if (profitTextBrush != null) profitTextBrush.Color = value; }
        }

        /// <summary>
        /// Text color of a loss
        /// </summary>
        public Color LossTextColor
        {
            get => lossTextBrush == null ? Color.Empty : lossTextBrush.Color;
            set { if (lossTextBrush != null) lossTextBrush.Color = value; }
        }

        /// <summary>
        /// Background color of the buy side
        /// </summary>
        public Color BuyBackColor
        {
            get => buyBackBrush == null ? Color.Empty : buyBackBrush.Color;
            set { if (buyBackBrush != null) buyBackBrush.Color = value; }
        }

        /// <summary>
        /// Background color of the sell side
        /// </summary>
        public Color SellBackColor
        {
            get => sellBackBrush == null ? Color.Empty : sellBackBrush.Color;
            set { if (sellBackBrush != null) sellBackBrush.Color = value; }
        }

        /// <summary>
        /// Background color of a profit
        /// </summary>
        public Color ProfitBackColor
        {
            get => profitBackBrush == null ? Color.Empty : profitBackBrush.Color;
            set { if (profitBackBrush != null) profitBackBrush.Color = value; }
        }

        /// <summary>
        /// Background color of a loss
        /// </summary>
        public Color LossBackColor
        {
            get => lossBackBrush == null ? Color.Empty : lossBackBrush.Color;
            set { if (lossBackBrush != null) lossBackBrush.Color = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Position info type</param>
        /// <param name="calculator">Calculator instance</param>
        /// <param name="sortIndex">Item's index</param>
        /// <param name="visible">Item visibility</param>
        public PositionInfoItem(PositionInfoControl.PositionInfoTypeEnum type, PositionInfoCalculator calculator, int sortIndex = 0, bool visible = false)
        {
            // Only stores state. LoadResources must run before BuildText or Draw, because text
            // measurement needs the fonts and drawing needs the themed brushes.
            isVisible = visible;
            this.sortIndex = sortIndex;
            infoType = type;
            this.calculator = calculator;

            fillBrush = new SolidBrush(Color.Blue);
            textBrush = new SolidBrush(Color.White);

            LoadResources();
            Localize();
        }

        /// <summary>
        /// Handle mouse event
        /// </summary>
        public bool HitTestPnL(MouseEventArgs e)
        {
            // A click counts only on a visible item whose bounds contain the point and whose type
            // is one of the two P/L kinds; every other case returns false.
            if (isVisible && bounds.Contains(e.Location))
            {
                if (infoType == PositionInfoControl.PositionInfoTypeEnum.PLByTicks || infoType == PositionInfoControl.PositionInfoTypeEnum.PLByCurrency)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Formats the text for displaying on the control
        /// </summary>
        public PositionInfoControl.FormattedPositionText BuildText()
        {
            // GetDisplayValue returns "---" when there is no value. That exact text is tested
            // below to suppress the label.
            var labelText = GetDisplayValue();
            var valueLabelString = getValueLabelString();
            // Every text field starts null, and only the fields that fit are filled in. Draw
            // treats a null long or short label as "no label" and widens the value area.
            var formatedValue = new PositionInfoControl.FormattedPositionText
            {
                Type = infoType,
                LabelText = null,
                ValueText = null,
                LongLabelText = null,
                LongValueText = null,
                ShortLabelText = null,
                ShortValueText = null,
            };

            // The long/short cell is split into two halves. Each half formats, truncates and
            // labels its own quantity.
            if (infoType == PositionInfoControl.PositionInfoTypeEnum.LongShortQty)
            {
                // Missing totals count as zero. When quantities are shown in units rather than
                // lots, both totals are scaled by the instrument's lot size; for example, 3 lots
                // with LotSize 100 become 300.
                var totalLongQty = calculator.totalLongQty ?? 0;
                var totalShortQty = calculator.totalShortQty ?? 0;

                if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots && calculator.instrument != null)
                {
                    totalLongQty *= (decimal)calculator.instrument.LotSize;
                    totalShortQty *= (decimal)calculator.instrument.LotSize;
                }

                // Without UserSession.Current.DCache the plain decimal text is used. Otherwise
                // LotLimits.manipulateQty formats the quantity for the instrument and the lots
                // setting.
                var longValueString = UserSession.Current.DCache == null ? totalLongQty.ToString() : Trading.Orders.LotLimits.manipulateQty(calculator.instrument, (double)totalLongQty, Charting.AppContext.Instance.GetSettings().IsQuantityInLots, Utils.unsetCntString);
                var shortValueString = UserSession.Current.DCache == null ? totalShortQty.ToString() : Trading.Orders.LotLimits.manipulateQty(calculator.instrument, (double)totalShortQty, Charting.AppContext.Instance.GetSettings().IsQuantityInLots, Utils.unsetCntString);

                // A zero side shows "---" instead of a number, and that text later stops a label
                // from being added for that side.
                if (totalShortQty == 0)
                    shortValueString = "---";
                if (totalLongQty == 0)
                    longValueString = "---";

                //calculate the available width
                var lTextWidth = TextRenderer.MeasureText(longValueString, valueFont).Width;
                // Widths are measured before truncation, so the fit decisions below use the
                // untruncated text width.
                var sTextwidth = TextRenderer.MeasureText(shortValueString, valueFont).Width;
                var labelTextwidth = TextRenderer.MeasureText(valueLabelString, labelFont).Width;
                // Each side gets half the cell width; integer division means an odd width such as
                // 201 gives halves of 100.
                var availableTextWidth = bounds.Width / 2;

                // Truncation is requested when the expanded layout is active or when the value is
                // not strictly narrower than its half. For example, a 60-pixel value in a
                // 100-pixel half is not truncated unless the layout is expanded.
                longValueString = Utils.truncateNumbers((double)totalLongQty, longValueString, Utils.isExpandedLayout || !(availableTextWidth > lTextWidth));
                shortValueString = Utils.truncateNumbers((double)totalShortQty, shortValueString, Utils.isExpandedLayout || !(availableTextWidth > sTextwidth));

                formatedValue.LongValueText = longValueString;
                formatedValue.ShortValueText = shortValueString;

                // A label is added only when the half still has more room than the value after the
                // label's width is taken away. With a half of 100, a label of 30 and a value of
                // 50, 70 > 50, so the label is shown; a "---" side never gets one.
                var hasLongLabel = (availableTextWidth - labelTextwidth > lTextWidth) && longValueString != "---";
                var hasShortLabel = (availableTextWidth - labelTextwidth > sTextwidth) && shortValueString != "---";


                if (hasLongLabel)
                {
                    formatedValue.LongLabelText = valueLabelString;
                }

                if (hasShortLabel)
                {
                    formatedValue.ShortLabelText = valueLabelString;
                }


                return formatedValue;
            }
            else
            {
                //calculate the available width
                int valueTextWidth = TextRenderer.MeasureText(labelText, valueFont).Width;
                // In the single-value layout the value is centred. The label is kept only when the
                // free space on one side of the value, (width - valueWidth) / 2, exceeds the label
                // width. With width 200, value 80 and label 40, 60 > 40, so both are shown.
                int labelTextwidth = TextRenderer.MeasureText(valueLabelString, labelFont).Width;
                if (labelText != "---" && (bounds.Width - valueTextWidth) / 2 > labelTextwidth)
                {
                    formatedValue.LabelText = valueLabelString;
                    formatedValue.ValueText = labelText;
                }
                else
                {
                    // When the label does not fit, or the value is "---", only the value is shown.
                    formatedValue.ValueText = labelText;
                }
            }


            return formatedValue;
            
        }

        /// <summary>
        /// Draw the item into the repeating view
        /// </summary>
        public void Draw(Graphics gr)
        {
            // Everything below is clipped to this item's bounds, and the clip is reset at the end
            // of the method.
            gr.SetClip(bounds);
            var content = BuildText();

            var labelText = content.LabelText;
            var valueText = content.ValueText;
            var longValueText = content.LongValueText;
            var longLabelText = content.LongLabelText;
            var shortValueText = content.ShortValueText;
            var shortLabelText = content.ShortLabelText;

            // getValue returns 0 for LongShortQty; that type takes its colours from calculator
            // flags instead.
            var value = getValue();
            selectColorByValue(value);

            if (infoType == PositionInfoControl.PositionInfoTypeEnum.LongShortQty)
            {
                // The long half covers the left half of bounds and the short half starts at the
                // midpoint. Each value rectangle is shifted right by its label's measured width,
                // so the value is centred in the space the label does not use.
                var lSize = TextRenderer.MeasureText(longLabelText, labelFont);
                var lLongbBounds = new Rectangle(bounds.Location,
            new Size(bounds.Width / 2, bounds.Height));
                var lLabelBounds = new Rectangle(bounds.X + lSize.Width, bounds.Y, lLongbBounds.Width - lSize.Width, bounds.Height);
                var sSize = TextRenderer.MeasureText(shortLabelText, labelFont);
                var shortBounds = new Rectangle(bounds.X + bounds.Width / 2, bounds.Y, bounds.Width / 2, bounds.Height);
                var sLabelBounds = new Rectangle(shortBounds.X + sSize.Width, bounds.Y, shortBounds.Width - sSize.Width, bounds.Height);

                var totalLongQty = calculator.totalLongQty ?? 0;
                var totalShortQty = calculator.totalShortQty ?? 0;

                // Whether or not the side is empty, the short half is filled with hoverBrush while
                // hovered and otherwise with sellBackBrush; the long half below works the same way
                // with buyBackBrush.
                if (totalShortQty == 0)
                {
                    gr.FillRectangle(isHovered ? hoverBrush : sellBackBrush, shortBounds);
                }
                else
                {
                    gr.FillRectangle(isHovered ? hoverBrush : sellBackBrush, shortBounds);
                }

                if (totalLongQty == 0)
                {
                    gr.FillRectangle(isHovered ? hoverBrush : buyBackBrush, lLongbBounds);
                }
                else
                {
                    gr.FillRectangle(isHovered ? hoverBrush : buyBackBrush, lLongbBounds);
                }

                // When a side has no label, its value is centred over the whole half; otherwise it
                // is centred in the rectangle to the right of the label.
                gr.DrawString(longValueText, valueFont, buyTextBrush, longLabelText == null ? lLongbBounds : lLabelBounds, stringFormat);
                gr.DrawString(shortValueText, valueFont, sellTextBrush, shortLabelText == null ? shortBounds : sLabelBounds, stringFormat);

                if (longLabelText != null)
                {
                    // The label brush depends on whether that side's total is zero; it is chosen
                    // here and not by selectColorByValue.
                    gr.DrawString(longLabelText, labelFont, totalLongQty == 0 ? buySellTextBrush : profitTextBrush, lLongbBounds, RenderResources.CenterNoWrapFormat);
                }

                if (shortLabelText != null)
                {
                    gr.DrawString(shortLabelText, labelFont, totalShortQty == 0 ? buySellTextBrush : profitTextBrush, shortBounds, RenderResources.CenterNoWrapFormat);
                }


            }
            else
            {
                // Single-value cells use the brushes chosen by selectColorByValue; hover still
                // overrides the fill. An empty label is not drawn, and the value is always drawn
                // over the whole bounds.
                gr.FillRectangle(isHovered ? hoverBrush : fillBrush, bounds);
                if (!string.IsNullOrEmpty(labelText))
                {
                    gr.DrawString(labelText, labelFont, textBrush, bounds, RenderResources.CenterNoWrapFormat);
                }
                gr.DrawString(valueText, valueFont, textBrush, bounds, stringFormat);
            }



            gr.ResetClip();
        }

        /// <summary>
        /// Return the value depends on the type
        /// </summary>
        private double? getValue()
        {
            // Maps the item type to the calculator figure. LongShortQty and any other type give 0,
            // while a missing figure stays null.
            switch (infoType)
            {
                case PositionInfoControl.PositionInfoTypeEnum.PLByCurrency:
                    return calculator.PL;
                case PositionInfoControl.PositionInfoTypeEnum.PLByTicks:
                    return calculator.PLinTicks;
                case PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice:
                    return calculator.AvgPrice;
                case PositionInfoControl.PositionInfoTypeEnum.BreakEven:
                    return calculator.BEPrice;
                case PositionInfoControl.PositionInfoTypeEnum.NetQTY:
                    return calculator.NetQty;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Formats the value
        /// </summary>
        public string GetDisplayValue()
        {
            var value = getValue();
            // With no figure, "N/A" is returned when the calculator still has a net quantity, and
            // "---" when it has none.
            if (value == null)
            {
                if (calculator.NetQty != null)
                {
                    return "N/A";
                }
                return "---";
            }

            var dValue = (double)value;
            switch (infoType)
            {
                case PositionInfoControl.PositionInfoTypeEnum.PLByCurrency:
                    {
                        // Without layout properties the raw double text is used. Otherwise the
                        // layout's truncating price format is applied.
                        if (calculator.layoutProperties == null)
                        {
                            return dValue.ToString();
                        }
                        return calculator.layoutProperties.formatTruncatePrice(dValue);
                    }
                case PositionInfoControl.PositionInfoTypeEnum.PLByTicks:
                    {
                        // A value counts as points, not ticks, when the instrument is an option
                        // symbol or the global offset mode is the options view. Points are
                        // formatted as a price; ticks use the raw number. Each is followed by its
                        // translated unit word.
                        var isOption = calculator.instrument != null && (calculator.instrument.isOptionSymbol() || Utils.OffsetMode == OffsetModeView.View_For_Optionts);

                        return (isOption ? calculator.instrument.formatPrice(dValue, true) : dValue.ToString()) + " " + (isOption ? Localization2.Translate("panel.positions.PL_ticks.points") : Localization2.Translate("panel.positions.PL_ticks.ticks"));
                    }
                case PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice:
                case PositionInfoControl.PositionInfoTypeEnum.BreakEven:
                    // Both price types use the instrument's price precision when an instrument
                    // exists, and the raw double text when it does not.
                    if (calculator.instrument == null)
                    {
                        return dValue.ToString();
                    }
                    return calculator.instrument.formatPricePrecision(dValue);
                case PositionInfoControl.PositionInfoTypeEnum.NetQTY:

                    string valueString;
                    if (calculator.instrument != null)
                    {
                        // In unit mode the net quantity is scaled by the lot size before
                        // formatting. The scaled value is also what truncateNumbers receives
                        // below.
                        dValue = Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? dValue : dValue * calculator.instrument.LotSize;
                        valueString = Trading.Orders.LotLimits.manipulateQty(
                            calculator.instrument,
                            dValue,
                            Charting.AppContext.Instance.GetSettings().IsQuantityInLots,
                            Utils.unsetCntString);
                    }
                    else
                    {
                        valueString = dValue.ToString();
                    }

                    // Unlike LongShortQty, net quantity is fitted against the full cell width;
                    // truncation applies in the expanded layout or when the text is not strictly
                    // narrower than bounds.
                    var tWidth = TextRenderer.MeasureText(valueString, valueFont).Width;
                    valueString = Utils.truncateNumbers(dValue, valueString, Utils.isExpandedLayout || !(bounds.Width > tWidth));
                    
                    return valueString;
                default:
                    return "---";
            }
        }



        /// <summary>
        /// Returns the valueLabelString based on its type
        /// </summary>
        private string getValueLabelString()
        {
            // Both P/L types share one label, and both quantity types share the QTY label; unknown
            // types get an empty label.
            switch (infoType)
            {
                case PositionInfoControl.PositionInfoTypeEnum.PLByCurrency:
                case PositionInfoControl.PositionInfoTypeEnum.PLByTicks:
                    return plLabel;
                case PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice:
                    return priceLabel;
                case PositionInfoControl.PositionInfoTypeEnum.BreakEven:
                    return breakEvenLabel;
                case PositionInfoControl.PositionInfoTypeEnum.NetQTY:
                case PositionInfoControl.PositionInfoTypeEnum.LongShortQty:
                    return qtyLabel;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Colors (Font, BackGround) of items 
        /// </summary>
        private void selectColorByValue(double? value)
        {
            // Comparisons on a null double? are false, so a missing value always falls through to
            // the neutral brushes of its group.
            switch (infoType)
            {
                case PositionInfoControl.PositionInfoTypeEnum.PLByCurrency:
                case PositionInfoControl.PositionInfoTypeEnum.PLByTicks:
                    if (value > 0)
                    {
                        fillBrush = profitBackBrush;
                        textBrush = profitTextBrush;
                    }
                    else if (value < 0)
                    {
                        fillBrush = lossBackBrush;
                        textBrush = lossTextBrush;
                    }
                    else
                    {
                        fillBrush = noneBackBrush;
                        textBrush = noneTextBrush;
                    }
                    break;
                case PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice:
                case PositionInfoControl.PositionInfoTypeEnum.BreakEven:
                    // Price types are coloured with the price buy pair when positive and the price
                    // sell pair when negative, and with the none pair at exactly zero.
                    if (value > 0)
                    {
                        fillBrush = priceBuyBackBrush;
                        textBrush = priceBuyTextBrush;
                    }
                    else if (value < 0)
                    {
                        fillBrush = priceSellBackBrush;
                        textBrush = priceSellTextBrush;
                    }
                    else
                    {
                        fillBrush = noneBackBrush;
                        textBrush = noneTextBrush;
                    }
                    break;
                case PositionInfoControl.PositionInfoTypeEnum.NetQTY:

                    // Net quantity uses buy colours for a long position, sell colours for a short
                    // one and the buy/sell pair when flat.
                    if (value > 0)
                    {
                        fillBrush = buyBackBrush;
                        textBrush = buyTextBrush;
                    }
                    else if (value < 0)
                    {
                        fillBrush = sellBackBrush;
                        textBrush = sellTextBrush;
                    }
                    else
                    {
                        fillBrush = buySellBackBrush;
                        textBrush = buySellTextBrush;
                    }
                    break;
                case PositionInfoControl.PositionInfoTypeEnum.LongShortQty:
                    // The long/short cell checks the calculator's positive-quantity flag before
                    // its negative one, so buy colours win when both flags are set.
                    if (calculator.hasPositiveQty)
                    {
                        fillBrush = buyBackBrush;
                        textBrush = buyTextBrush;
                    }
                    else if (calculator.hasNegativeQty)
                    {
                        fillBrush = sellBackBrush;
                        textBrush = sellTextBrush;
                    }
                    else
                    {
                        fillBrush = buySellBackBrush;
                        textBrush = buySellTextBrush;
                    }
                    break;
                default:
                    fillBrush = buySellBackBrush;
                    textBrush = buySellTextBrush;
                    break;
            }

            // Hover replaces the fill chosen above while the text brush keeps the value colour.
            fillBrush = isHovered ? hoverBrush : fillBrush;
        }

        /// <summary>
        /// Colors (Font, BackGround) Load, set for all items
        /// </summary>
        public void LoadResources()
        {
            // Each call creates a fresh set of themed brushes and replaces the fields, so colour
            // changes made earlier through the colour properties are overwritten. fillBrush and
            // textBrush pick up the new brushes at the next selectColorByValue.
            labelFont = AppContext2.Instance.GetFonts().GetTitleFont();
            valueFont = AppContext2.Instance.GetFonts().FormFont;

            buyBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Buy_BackGrountColor);
            buyTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Buy_TextColor);
            sellBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Sell_BackGrountColor);
            sellTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Sell_TextColor);

            priceBuyBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Buy_BackGrountColor);
            priceBuyTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Buy_TextColor);
            priceSellBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Sell_BackGrountColor);
            priceSellTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Sell_TextColor);

            profitBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Profit_BackGrountColor);
            profitTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Profit_TextColor);
            lossBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Loss_BackGrountColor);
            lossTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Loss_TextColor);

            buySellBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_BuySell_BackGrountColor);
            buySellTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_BuySell_TextColor);

            noneBackBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_NonePnL_BackGrountColor);
            noneTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_NonePnL_TextColor);

            hoverBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_BackgroundHoverColor);
        }

        /// <summary>
        /// Item's context menu
        /// </summary>
        public ContextMenuStrip GetContextMenu(MouseEventArgs e)
        {
            // Returns no menu, so this item contributes no context menu of its own.
            return null;
        }

        void popupOpening(object sender, CancelEventArgs e)
        {
            // Handles opening of a ChartActionToolStrip. Any other sender is ignored.
            var popup = sender as ChartActionToolStrip;
            if (popup == null)
            {
                return;
            }

            foreach (object entry in popup.Items)
            {
                var item = entry as ToolStripMenuItem;
                // Only menu entries tagged MenuAction.TYPE are renamed. They read as P/L by points
                // in the options offset mode and as P/L by ticks otherwise.
                if (item != null && item.Tag is MenuAction && (MenuAction)item.Tag == MenuAction.TYPE)
                {
                    if (Utils.OffsetMode != OffsetModeView.View_For_Optionts)
                    {
                        item.Text = Localization2.Translate("PositionInfo.PositionInfoItem.PositionInfoType.PLByTicks");
                    }
                    else
                    {
                        item.Text = Localization2.Translate("PositionInfo.PositionInfoItem.PositionInfoType.PLByPoints");
                    }
                }
            }
        }

        /// <summary>
        /// Localization
        /// </summary>
        public void Localize()
        {
            plLabel = Localization2.Translate("PositionInfo.PositionInfoItem.P/L");
            priceLabel = Localization2.Translate("PositionInfo.PositionInfoItem.Price");
            qtyLabel = Localization2.Translate("PositionInfo.PositionInfoItem.QTY");
            breakEvenLabel = Localization2.Translate("PositionInfo.PositionInfoItem.BEven");
        }

        /// <summary>
        /// properties
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                // Publishes one boolean property keyed by the enum name plus "_itemVisible";
                // callBack looks up the same key, so renaming an enum member changes the stored
                // key.
                var retVal = new ArrayList();
                var itemVisible = new PropertyItem(infoType.ToString() + "_itemVisible", isVisible,
                        PropertyItem.BoolType, "property.hidden");
                retVal.Add(itemVisible);
                return retVal;
            }
        }

        /// <summary>
        /// Call back function
        /// </summary>
        public void callBack(ArrayList properties)
        {
            // Visibility changes only when a property with this item's key exists and holds a
            // bool; otherwise the current state is kept.
            var sortIndexProp = PropertyItem.Find(properties, infoType.ToString() + "_itemVisible");
            if(sortIndexProp != null && sortIndexProp.Value is bool)
                isVisible = (bool)sortIndexProp.Value;
        }
    }
}
