/*
 * Measures and draws account values for table cells, reading display text and raw values from an
 * AccountDetailsProvider by string id. An id that parses to an AccountValueId listed in
 * secondValueFields is drawn as a bold primary value, a slash and its partner value. An id
 * containing one of coloredValueKeys is drawn as a pair from a ColoredValue<double>. Any other
 * value is drawn alone only when GetValueBrush finds a brush for it. MeasureFormattedTextSize
 * returns an empty size in the same cases where TryDrawFormattedText draws nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Panels;
using com.TalnoNor.Base.Localization;
using com.TalnoNor.Trading;
using System.Linq;
using AccountValueId = AccountColumns.AccountValueId;

namespace OrderEntry2
{
    public partial class AccountDetailsRenderer : QuickTableControls.LayoutState, Resources.IThemeable, ILocalizable
    {
        /// <summary>
        /// Maps each primary value to the partner drawn after its slash, so OpenPnL is shown with
        /// OpenPnLPercent and Equity, EquityNet and EquityWidget with Balance. The coloredValueKeys
        /// entries are matched as substrings of value ids in TryGetColoredValue.
        /// </summary>
        static AccountDetailsRenderer()
        {
            secondValueFields = new Dictionary<AccountValueId, AccountValueId>
            {
                { AccountValueId.OpenPnL, AccountValueId.OpenPnLPercent },
                { AccountValueId.OpenPnLNet, AccountValueId.OpenPnLPercent },
                { AccountValueId.DailyPnL, AccountValueId.DailyPnLPercent },
                { AccountValueId.TotalPnL, AccountValueId.TotalPnLPercent },
                { AccountValueId.Equity, AccountValueId.Balance },
                { AccountValueId.MarginUsed, AccountValueId.MarginUsedPercent },
                { AccountValueId.Commission, AccountValueId.CommissionPercent },
                { AccountValueId.Fees, AccountValueId.FeesPercent },
                { AccountValueId.Swaps, AccountValueId.SwapsPercent },
                { AccountValueId.EquityNet, AccountValueId.Balance },
                { AccountValueId.EquityWidget, AccountValueId.Balance },
                { AccountValueId.GrossPnL, AccountValueId.GrossPnLPercent }
            };
            coloredValueKeys = new List<string> { "panel.accounts.MaxPositionValuePerSymbol", "panel.accounts.VolumeLimit" };
        }

        /// <summary>
        /// The widget brushes start with an empty color and ThemeChanged recolors them in place.
        /// Localize and ThemeChanged must both run before drawing, because GetValueBrush reads
        /// notAvailableText and the brushes.
        /// </summary>
        public AccountDetailsRenderer(AccountDetailsProvider accountDetailsProvider)
        {
            widgetUpBrush = new SolidBrush(Color.Empty);
            widgetDownBrush = new SolidBrush(Color.Empty);
            detailsProvider = accountDetailsProvider;

            Localize();
            ThemeChanged();
        }

        /// <summary>
        /// Tries the cases in the same order as TryDrawFormattedText: a paired value is measured as
        /// a pair, and any other drawable value is measured alone with padding.
        /// </summary>
        public SizeF MeasureFormattedTextSize(Graphics gr, string valueId, Font font, bool useAlternativeColoring = false)
        {
            string firstValue = detailsProvider.GetFormattedValue(valueId);
            string secondValue;

            if (TryGetSecondValue(valueId, out secondValue))
            {
                return MeasurePairSize(gr, font, firstValue, secondValue);
            }

            // Zero size means this renderer will not draw the value. This matches when
            // TryDrawFormattedText returns false.
            string firstFormattedValue, secondFormattedValue;
            SolidBrush firstValueBrush, secondValueBrush;
            // Only whether a colored value exists matters here; its outputs are discarded.
            if (!TryGetColoredValue(valueId, out firstFormattedValue, out secondFormattedValue, out firstValueBrush, out secondValueBrush, useAlternativeColoring) &&
                GetValueBrush(valueId, useAlternativeColoring) == null)
            {
                return SizeF.Empty;
            }

            return MeasureSingleSize(gr, font, firstValue, useAlternativeColoring);
        }

        /// <summary>
        /// Sets no trimming and no wrapping on the caller's format, and those changes remain on
        /// that object after the call. Returns true only when something was drawn.
        /// </summary>
        public bool TryDrawFormattedText(Graphics gr, string valueId, Font font, Rectangle cellRect, StringFormat format, bool useAlternativeColoring = false)
        {
            format.Trimming = StringTrimming.None;
            format.FormatFlags |= StringFormatFlags.NoWrap;

            string firstValue = detailsProvider.GetFormattedValue(valueId);
            string secondValue;

            if (TryGetSecondValue(valueId, out secondValue))
            {
                SolidBrush firstValueBrush, secondValueBrush, slashBrush;
                GetPairBrushes(valueId, out firstValueBrush, out secondValueBrush, out slashBrush, useAlternativeColoring);

                // The primary value is drawn first in bold, followed by the slash and then the
                // partner value, in the same order as MeasurePairSize.
                DrawPair(gr, font, cellRect, firstValue, secondValue, format, firstValueBrush, slashBrush, secondValueBrush);
                return true;
            }

            string firstFormattedValue, secondFormattedValue;
            SolidBrush firstValueBrusch, secondMetricBrush;

            // A colored pair uses the default brush for the slash, and each side gets a brush
            // chosen by the sign of its own number.
            if (TryGetColoredValue(valueId, out firstFormattedValue, out secondFormattedValue, out firstValueBrusch, out secondMetricBrush, useAlternativeColoring))
            {
                DrawPair(gr, font, cellRect, firstFormattedValue, secondFormattedValue, format, firstValueBrusch, defaultBrush, secondMetricBrush);
                return true;
            }

            // A plain value is drawn in a regular copy of the font within cellRect using the
            // caller's format. When no brush applies, nothing is drawn and false is returned.
            SolidBrush brush = GetValueBrush(valueId, useAlternativeColoring);
            if (brush != null)
            {
                using (Font regularFont = new Font(font, FontStyle.Regular))
                {
                    gr.DrawString(firstValue, regularFont, brush, cellRect, format);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Succeeds only when valueId is an integer string naming a defined AccountValueId that has
        /// an entry in secondValueFields. The partner's display text is then fetched through the
        /// partner's own numeric id string. Text such as "abc", or a number with no partner, gives
        /// false and a null secondValue.
        /// </summary>
        public bool TryGetSecondValue(string valueId, out string secondValue)
        {
            secondValue = null;
            int valueNumber;
            AccountValueId secondValueField;

            if (int.TryParse(valueId, out valueNumber) &&
                Enum.IsDefined(typeof(AccountValueId), valueNumber) &&
                secondValueFields.TryGetValue((AccountValueId)valueNumber, out secondValueField))
            {
                secondValue = detailsProvider.GetFormattedValue(((int)secondValueField).ToString());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any id containing one of coloredValueKeys qualifies, but only a provider value of type
        /// ColoredValue&lt;double&gt; succeeds; otherwise every output stays null and false is
        /// returned. Each side's brush follows the sign of its number: positive gives up, negative
        /// gives down and zero gives the default brush.
        /// </summary>
        public bool TryGetColoredValue(
            string velueId, out string firstFormattedValue, out string secondFormattedValue,
            out SolidBrush firstValueBrush, out SolidBrush secondValueBrush, bool useAlternativeColoring)
        {
            firstFormattedValue = null;
            secondFormattedValue = null;

            firstValueBrush = null;
            secondValueBrush = null;

            if (coloredValueKeys.Exists(item => velueId.Contains(item)))
            {
                ColoredValue<double> formattedMetric = detailsProvider.GetValue(velueId) as ColoredValue<double>;
                if (formattedMetric != null)
                {
                    firstFormattedValue = formattedMetric.FirstFormatted;
                    secondFormattedValue = formattedMetric.SecondFormatted;
                    firstValueBrush = GetValueBrush(formattedMetric.FirstValue, useAlternativeColoring);
                    secondValueBrush = GetValueBrush(formattedMetric.SecondValue, useAlternativeColoring);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Measures the character range spanning the whole string with a copy of GenericTypographic
        /// in an effectively unbounded rectangle, then disposes every returned Region. A null or
        /// empty text gives SizeF.Empty, so an empty side adds no width.
        /// </summary>
        private SizeF MeasureText(Graphics gr, string text, Font font, StringFormat format)
        {
            if (string.IsNullOrEmpty(text))
            {
                return SizeF.Empty;
            }

            using (StringFormat stringFormatForMeasure = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                stringFormatForMeasure.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });
                var rectangleForMeasure = new RectangleF(0, 0, int.MaxValue, int.MaxValue);
                Region[] regions = gr.MeasureCharacterRanges(text, font, rectangleForMeasure, stringFormatForMeasure);
                RectangleF boundsFirstAng = regions[0].GetBounds(gr);
                foreach (Region region in regions)
                {
                    region.Dispose();
                }

                return new SizeF(boundsFirstAng.Width, boundsFirstAng.Height);
            }
        }

        /// <summary>
        /// Sums the three widths, takes the tallest height and adds 10 and 5 pixels of padding,
        /// measuring the first value in bold as DrawPair draws it. For example, widths 40, 4 and 30
        /// with heights 14, 13 and 13 give 84 by 19.
        /// </summary>
        private SizeF MeasurePairSize(Graphics gr, Font font, string firstValue, string secondValue)
        {
            using (Font bold = new Font(font, FontStyle.Bold))
            {
                using (Font regular = new Font(font, FontStyle.Regular))
                {
                    string slash = "/";

                    SizeF firstAngSize = MeasureText(gr, firstValue, bold, StringFormat.GenericTypographic);
                    SizeF slashSize = MeasureText(gr, slash, regular, StringFormat.GenericTypographic);
                    SizeF secondAngSize = MeasureText(gr, secondValue, regular, StringFormat.GenericTypographic);

                    float totalWidth = firstAngSize.Width + slashSize.Width + secondAngSize.Width;
                    float totalHeight = Math.Max(firstAngSize.Height, Math.Max(slashSize.Height, secondAngSize.Height));

                    return new SizeF(totalWidth + 10f, totalHeight + 5f);
                }
            }
        }

        /// <summary>
        /// Measures a single value plus padding. The caller decides whether the value is drawn.
        /// </summary>
        private SizeF MeasureSingleSize(Graphics gr, Font font, string value, bool isForWidget)
        {
            // Adds the same 10 by 5 padding as MeasurePairSize.
            SizeF valueSize = MeasureText(gr, value, font, StringFormat.GenericTypographic);

            return new SizeF(valueSize.Width + 10f, valueSize.Height + 5f);
        }

        /// <summary>
        /// Lays the pair out piece by piece: it measures each piece, adds a 1-pixel gap on each
        /// side of the slash and shifts the start point by the format's horizontal and vertical
        /// alignment. With a 100-pixel-wide cell and a 60-pixel pair, Center starts 20 pixels in,
        /// Far starts 40 pixels in and Near stays at the edge.
        /// </summary>
        private void DrawPair(
            Graphics gr, Font font, Rectangle cellRect, string leftValue, string rightValue, StringFormat format,
            SolidBrush leftValueBrush, SolidBrush slashBrush, SolidBrush rightValueBrush)
        {
            using (Font bold = new Font(font, FontStyle.Bold))
            {
                using (Font regular = new Font(font, FontStyle.Regular))
                {
                    string slash = "/";

                    SizeF leftValueSize = MeasureText(gr, leftValue, bold, StringFormat.GenericTypographic);
                    SizeF slashSize = MeasureText(gr, slash, regular, StringFormat.GenericTypographic);
                    SizeF rightValueSize = MeasureText(gr, rightValue, regular, StringFormat.GenericTypographic);
                    float separator = 1f;

                    float totalWidth = leftValueSize.Width + slashSize.Width + rightValueSize.Width + (separator * 2);
                    float totalHeight = Math.Max(leftValueSize.Height, Math.Max(slashSize.Height, rightValueSize.Height));

                    float x = cellRect.X;
                    float y = cellRect.Y;

                    // A pair wider than the cell gives a negative offset, so drawing then starts
                    // left of the cell.
                    if (format.Alignment == StringAlignment.Center)
                    {
                        x += (cellRect.Width - totalWidth) / 2;
                    }
                    else if (format.Alignment == StringAlignment.Far)
                    {
                        x += (cellRect.Width - totalWidth);
                    }

                    if (format.LineAlignment == StringAlignment.Center)
                    {
                        y += (cellRect.Height - totalHeight) / 2;
                    }
                    else if (format.LineAlignment == StringAlignment.Far)
                    {
                        y += (cellRect.Height - totalHeight);
                    }

                    // Each piece is drawn at a point, not in a rectangle, so nothing is clipped or
                    // wrapped to cellRect.
                    gr.DrawString(leftValue, bold, leftValueBrush, new PointF(x, y), StringFormat.GenericTypographic);
                    x += leftValueSize.Width + separator;

                    gr.DrawString(slash, regular, slashBrush, new PointF(x, y), StringFormat.GenericTypographic);
                    x += slashSize.Width + separator;

                    gr.DrawString(rightValue, regular, rightValueBrush, new PointF(x, y), StringFormat.GenericTypographic);
                    return;
                }
            }
        }

        /// <summary>
        /// In widget mode the neutral result is defaultBrush, otherwise it is null, which
        /// TryDrawFormattedText treats as nothing to draw. An empty id, or display text equal to
        /// notAvailableText, is neutral. Side compares its display text: 1 or less is up, above 1
        /// is down. Other values parse the raw value's text: VolumeLimitWidget is down at 0 or
        /// below and up above it, and the rest follow the sign, with 0 neutral. For example, a raw
        /// -3.5 gives the down brush.
        /// </summary>
        private SolidBrush GetValueBrush(string valueId, bool isForWidget)
        {
            SolidBrush neutralBrush = null;
            SolidBrush up = null;
            SolidBrush down = null;

            if (isForWidget)
            {
                neutralBrush = defaultBrush;
                up = widgetUpBrush;
                down = widgetDownBrush;
            }
            else
            {
                up = upBrush;
                down = downBrush;
            }

            if (string.IsNullOrEmpty(valueId))
            {
                return neutralBrush;
            }

            if (detailsProvider.GetFormattedValue(valueId) == notAvailableText)
            {
                return neutralBrush;
            }

            if (valueId == ((int)AccountValueId.Side).ToString())
            {
                string strValue = detailsProvider.GetFormattedValue(valueId);
                double doubleValue;
                if (strValue != null && double.TryParse(strValue.ToString(), out doubleValue))
                {
                    return doubleValue <= 1 ? up : down;
                }
            }

            object value = detailsProvider.GetValue(valueId);
            double number;

            if (value == null || !double.TryParse(value.ToString(), out number))
            {
                return neutralBrush;
            }

            if (valueId == ((int)AccountValueId.VolumeLimitWidget).ToString())
            {
                return number <= 0 ? down : up;
            }

            if (number != 0)
            {
                return number > 0 ? up : down;
            }

            return neutralBrush;
        }

        /// <summary>
        /// Unlike the string overload, zero returns defaultBrush in both modes.
        /// </summary>
        private SolidBrush GetValueBrush(double value, bool isForWidget)
        {
            SolidBrush up = null;
            SolidBrush down = null;

            if (isForWidget)
            {
                up = widgetUpBrush;
                down = widgetDownBrush;
            }
            else
            {
                up = upBrush;
                down = downBrush;
            }

            if (value > 0)
            {
                return up;
            }

            if (value < 0)
            {
                return down;
            }

            return defaultBrush;
        }

        /// <summary>
        /// The slash always uses the default brush, and a null from GetValueBrush falls back to the
        /// default brush, so every piece of a pair gets a brush. The partner's brush goes through
        /// the same id rules as the primary, and an id with no partner gets the default brush.
        /// </summary>
        private void GetPairBrushes(string valueId, out SolidBrush firstBrush, out SolidBrush secondBrush, out SolidBrush slashBrush, bool isForWidget)
        {
            slashBrush = defaultBrush;

            firstBrush = GetValueBrush(valueId, isForWidget);
            if (firstBrush == null)
            {
                firstBrush = defaultBrush;
            }

            int valueNumber;

            if (int.TryParse(valueId, out valueNumber) &&
                Enum.IsDefined(typeof(AccountValueId), valueNumber) &&
                secondValueFields.TryGetValue((AccountValueId)valueNumber, out var secondValueField))
            {
                string id = ((int)secondValueField).ToString();
                secondBrush = GetValueBrush(id, isForWidget);
                if (secondBrush == null)
                {
                    secondBrush = defaultBrush;
                }
            }
            else
            {
                secondBrush = defaultBrush;
            }
        }

        /// <summary>
        /// Recolors the widget brushes in place, keeping the same objects, and replaces the up,
        /// down and default brushes with new ones from BrushFactory on each call.
        /// </summary>
        public void ThemeChanged()
        {
            com.TalnoNor.Trading.ThemeColors clrs = AppContext2.Instance.ThemeColors.Colors;
            widgetUpBrush.Color = clrs.TableValueUpForeColor;
            widgetDownBrush.Color = clrs.TableValueDownForeColor;

            upBrush = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.TableValueUpForeColor);
            downBrush = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor);
            defaultBrush = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.AccountDetailsWidget_ForegroundColor);
        }

        /// <summary>
        /// Caches the translated not-available text that GetValueBrush compares against; it must
        /// run again after a language change so the comparison matches the new text.
        /// </summary>
        public void Localize()
        {
            notAvailableText = Charting.Localization2.Translate("general.N_A");
        }
    }
}
