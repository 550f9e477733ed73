/*
 * Draws an info line between two points, with box colours and font taken from the theme, and
 * exposes a reduced property list. ThemeChanged sets the background brush, text colour, line
 * colour and font. Properties publishes font and font colour plus a fixed set of base entries.
 * callBack reads those two back after the base has applied its own.
 */
using System.Collections;
using System.Drawing;
using App.Charts.Drawings;
using AppCore;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Инфо-линия
    /// </summary>
    public class InfoLineTool : ChartDrawingTool
    {
        public Color InfoBackgroundColor
        {
            get { return fillColor; }
            // An unchanged colour skips the rebuild. Otherwise the previous brush is disposed and
            // replaced, so InfoBackgroundBrush stays null until the first differing colour is set.
            set
            {
                if (fillColor == value) return;
                fillColor = value;

                if (drawBrush != null) drawBrush.Dispose();
                drawBrush = new SolidBrush(fillColor);
            }
        }

        Color fillColor;
        Brush drawBrush;

        public Brush InfoBackgroundBrush
        {
            get { return drawBrush; }
        }

        public InfoLineTool()
        {
            Type = DataCacheToolToolType.InfoLine;
            AllocatePoints(2);
        }
        /// <summary>
        /// Максимальное количество точек инструмента, которое может добавить пользователь
        /// </summary>
        public override int MaxPointsCount
        {
            get
            {
                return 2;
            }
        }
        /// <summary>
        /// Минимальное количество точек инструмента
        /// </summary>
        public override int MinPointsCount
        {
            get
            {
                return 2;
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            InfoBackgroundColor = ThemeProvider.ThemeManager().Theme.Chart_InfoWindowBackColor;
            BilletForeColor = ThemeProvider.ThemeManager().Theme.Chart_InfoWindowForeColor;
            // The line colour and the billet text colour both take the theme's info window fore
            // colour.
            Color = ThemeProvider.ThemeManager().Theme.Chart_InfoWindowForeColor;
            LabelFont = ThemeProvider.ThemeManager().Theme.Font_11_25px_regular;
        }

        public override ArrayList Properties
        {
            get
            {
                var baseProperties = base.Properties;

                // A fresh list replaces the base one, so only base entries that pass the filter
                // below are shown.
                var res = new System.Collections.ArrayList();

                res.Add(new DynProperty("Font", LabelFont, 26, "property.appearance"));
                // The colour travels as a packed ARGB int, which callBack turns back into a Color
                // with Color.FromArgb.
                DynProperty colorProp = new DynProperty("Font Color", BilletForeColor.ToArgb(), 2, "property.appearance");
                res.Add(colorProp);

                foreach (DynProperty prop in baseProperties)
                {
                    // Keeps three whole groups (points, hidden, visibility) and five entries by
                    // name, and drops any other base property.
                    if (prop.Group == "property.Points"
                        || prop.Group == "property.hidden"
                        || prop.Name == "Stick to period"
                        || prop.Name == "Color"
                        || prop.Name == "property.IsSyncActive"
                        || prop.Name == "IsBackground"
                        || prop.Group == "property.Visibility"
                        || prop.Name == "IsLockLocation")
                    {
                        res.Add(prop);
                    }
                }
                return res;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            DynProperty p = DynProperty.FindProperty(properties, "Font Color");
            if (p != null)
            {
                // Applied after base.callBack, so it overrides anything the base assigns to
                // BilletForeColor. A non-int value throws on unboxing.
                BilletForeColor = Color.FromArgb((int)p.Value);
            }

            p = DynProperty.FindProperty(properties, "Font");

            if (p != null)
            {
                LabelFont = (System.Drawing.Font)p.Value;
            }

        }
    }
}
