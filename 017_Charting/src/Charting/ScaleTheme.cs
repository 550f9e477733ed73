/*
 * Holds theme-driven appearance settings for a price scale: colors, a line pen, the label font and
 * one number format per axis kind. The ScaleColor and LineWidth setters keep linePen in step with
 * their fields, so the pen created in the constructor must exist before either setter runs.
 * ThemeChanged re-reads colors and the font from the current theme. Properties and callBack expose
 * nothing here, and subclasses such as GridTimeScale override them.
 */
using System.Collections;
using System.Drawing;
using cf = com.TalnoNor.Trading.util.DynProperty;

namespace Charting
{
    using com.TalnoNor.Trading.util;

    public partial class ScaleTheme: PriceScaleRendererSettings
    {
        public Color ScaleColor
        {
            get { return scaleColor; }
            set 
            {
                scaleColor = value;
                linePen.Color = scaleColor;
            }
        }

        public int LineWidth
        {
            get { return lineWidth; }
            set 
            {
                lineWidth = value;
                linePen.Width = lineWidth;
            }
        }

        /// <summary>
        /// ChartScaleBase.FormatValue hands the result to double.ToString, and unknown axis kinds
        /// fall back to the default format.
        /// </summary>
        public string GetAxisFormat(AxisFormat axis)
        {
            switch (axis)
            {
                case AxisFormat.Axis_Price : return formatFirst;
                case AxisFormat.Axis_Value : return formatDefault;
                case AxisFormat.Axis_Percent : return formatLast;
                default :return formatDefault ;
            }
        }
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            AxisColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_PriceScaleAxisColor;
            BackgroundColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_BackgroundColor;
            TextColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.TableForeColor;
            GridColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_GridPriceColor;
            // This is set through the property so that linePen also picks up the theme color.
            ScaleColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_GridPriceColor;
            // The new font is assigned before the old one is disposed, so scaleFont never refers
            // to a disposed font.
            Font oldFont = scaleFont;
            scaleFont = new Font(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Font_11_25px_regular, FontStyle.Regular);
            if (oldFont != null)
                oldFont.Dispose();
        }

        public override ArrayList Properties
        {
            get
            {
                return new ArrayList();
            }
        }

        public override void callBack(ArrayList props)
        {
        }

        public ScaleTheme()
        {
            formatFirst = Localization.__n7a98db4001388e63ed8bf371.__n7b60a4cb6757ec556544dbd5(4, "");
            formatDefault = Localization.__n7a98db4001388e63ed8bf371.__n7b60a4cb6757ec556544dbd5(4, "");
            formatLast = Localization.__n7a98db4001388e63ed8bf371.__n7b60a4cb6757ec556544dbd5(4, "");
            // The field is set directly because linePen does not exist yet; the pen is then
            // created with the same color and width 1.
            scaleColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_GridPriceColor;
            lineWidth = 1;
            linePen = Utils.__n226d5675621a7d5a6c8fbc05(new Pen(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_GridPriceColor), 1);
            scaleFont = new Font(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Font_11_25px_regular, FontStyle.Regular);

        }
    }
}
