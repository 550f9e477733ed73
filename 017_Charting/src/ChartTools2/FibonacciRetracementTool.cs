/*
 * Defines a three-point Fibonacci expansion tool whose CalculatePriceByLevel projects a level's
 * price from the three anchor points. It scales the move from the first to the second point by the
 * level fraction and lays it off from the third point. Properties adds items for rays, the ray
 * style, the font, the colours, the caption mode and the caption location to the base list.
 * callBack reads those keys back into the fields. Several colour keys are applied twice in
 * callBack, so the order of the steps there decides which source sets ForeColor and BackColor
 * last.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using static com.TalnoNor.Trading.util.Utils;
using ChartStyles;
using ChartTools;

namespace ChartTools2
{
    /// <summary>
    /// Инструмент "Расширение Фибоначчи".
    /// </summary>
    public class FibonacciRetracementTool : FibonacciToolBase
    {
        public FibonacciRetracementTool()
        {
            // No caption mode is set here; InitBlock sets it to FibDrawWithPriceAndPercent.
            cDataCacheTool = DataCacheToolToolType.FibonacciExpansion;
            // Three anchor points, matching MinPointsCount and MaxPointsCount.
            AllocatePoints(3);
        }

        // инициализация блока данных путём установки начальных значений переменных
        public override void InitBlock()
        {
            base.InitBlock();
            // Levels are in percent, the unit that CalculatePriceByLevel divides by 100.
            SetLevels(new double[] { 61.8, 100, 161.8 });
            FibonacciLvlsDisplayVariant = LabelMode.FibDrawWithPriceAndPercent;
        }

        public override int MinPointsCount
        {
            get { return 3; }
        }

        public override int MaxPointsCount
        {
            get { return 3; }
        }

        /// <summary>
        /// Подсчёт цены по уровню
        /// </summary>
        /// <param name="level">Уровень в процентах</param>
        /// <param name="roundPrice">Флаг округления</param>
        public override double CalculatePriceByLevel(double level, bool roundPrice = false)
        {
            // Level 0 returns the third point's price directly, because the general formula would
            // divide by a zero lvl, making q infinite and the result NaN. This path is never
            // rounded, even when roundPrice is true.
            if (level == 0)
                return Points[2][1];

            // The second component of each point is used as the price. With f = level/100 and q =
            // -(f+1)/f, 1+q equals -1/f, which is never zero for a non-zero level. The expression
            // then reduces to P2 + f*(P1 - P0). For example, prices 100, 110 and 105 at level 61.8
            // give f = 0.618, q ≈ -2.618 and 105 + 0.618*10 = 111.18, while level 100 gives 115.
            var range = Points[2][1] - Points[1][1];
            var lvl = level / 100;
            var q = (lvl + 1) / -lvl;
            var price = (Points[0][1] + q * Points[1][1]) / (1 + q) + range;

            // Rounding is delegated to the current user session for this tool's Instrument.
            return roundPrice ? global::Charting.UserSession.Current.RoundPrice(Instrument, price) : price;
        }
        /// <summary>
        /// Подсчёт собственных свойств
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                // Each get appends this tool's items to the list from base.Properties; callBack
                // looks them up by the same keys.
                var properties = base.Properties;
                properties.Add(new PropertyItem(Charting.Localization2.Translate("EnableNegativeFibonacciValue"), true, 4,
                    "property.Fibonacci"));

                // Two ticks both ray boxes, Left or Right ticks one. DrawingTool.ParseRayMode
                // rebuilds RayMode from the two boxes in callBack.
                properties.Add(new PropertyItem("property.Left ray", RayMode == RayDirection.Left || RayMode == RayDirection.Two, 4, "property.appearance") { SortIndex = 10 });
                properties.Add(new PropertyItem("property.Right ray", RayMode == RayDirection.Right || RayMode == RayDirection.Two, 4, "property.appearance") { SortIndex = 11 });

                // The colour is Color.Empty because only the line style is edited
                // here. callBack takes only .Style from it.
                properties.Add(new PropertyItem("property.Ray style", new LineStyle(Color.Empty,
                    RayStyle, 1)
                {
                    HideColor = true,
                    HideWidth = true
                }, 187, "property.appearance")
                {
                    SortIndex = 12
                });

                properties.Add(new PropertyItem("property.chart.tools.fibretr.font",
                    lFont,
                    26, "property.appearance") { SortIndex = 33 } );

                var labelColorProperty = new PropertyItem("LableColors",
                    new ColorPair(ForeColor, BackColor),
                    183, "property.appearance");
                labelColorProperty.Description = Charting.Localization2.Translate("chart.tools.labelcolors");
                labelColorProperty.SortIndex = 34;

                properties.Add(labelColorProperty);

                // Offers all four caption modes, values 0 to 3, which callBack casts straight to
                // LabelMode. The combo names the location item in HiddenNames.
                properties.Add(new PropertyItem("fib.display.variants", (int)FibonacciLvlsDisplayVariant, 185, "property.appearance")
                {
                    ArgAsObject = new ComboItem[] {
					new ComboItem(Charting.Localization2.Translate("fib.display.variants.none"), 0),
					new ComboItem(Charting.Localization2.Translate("fib.display.variants.price"), 1),
					new ComboItem(Charting.Localization2.Translate("fib.display.variants.percent"), 2),
					new ComboItem(Charting.Localization2.Translate("fib.display.variants.priceandpercent"), 3)
                    },
                    DefaultIndex = 0,
                    HiddenNames =
                        { "chart.tools.label.labelLocation" }
                    , SortIndex = 13
                });


                // EnabledValueList holds every caption value except 0, the none entry. Enabled
                // starts false when the current mode is FibDrawWithNone.
                properties.Add(new PropertyItem("chart.tools.label.labelLocation",
                    (int) FibonacciLvlsLabelLocation, 185, "property.appearance")
                {
                    ArgAsObject = new ComboItem[]
                    {
                        new ComboItem(
                            Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedLeft"),
                            (int) LabelLocation.FixedLeft),
                        new ComboItem(
                            Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedRight"),
                            (int) LabelLocation.FixedRight),
                        new ComboItem(
                            Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingLeft"),
                            (int) LabelLocation.FloatingLeft),
                        new ComboItem(
                            Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingRight"),
                            (int) LabelLocation.FloatingRight),
                    },
                    DefaultIndex = 0,
                    SortIndex = 31,
                    EnabledValueList = new int[] {1, 2, 3},
                    Enabled = FibonacciLvlsDisplayVariant != LabelMode.FibDrawWithNone
                });

                return properties;
            }
        }
        /// <summary>
        /// Метод колбека для кастомных свойств
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            // base.callBack runs first; every key below is applied only when present in the list.
            base.callBack(properties);

            // Цвет шрифта уровней фибоначчи
            var property = PropertyItem.Find(properties, "property.chart.tools.fibretr.fontcolor");
            if (property != null)
                ForeColor = Color.FromArgb((int)property.Value);
            // Стиль луча
            property = PropertyItem.Find(properties, "property.Ray style");
            // The ray style arrives either as the LineStyle from Properties, of which only
            // dashStyle is kept, or as a plain int.
            if (property != null)
            {
                if (property.Value is LineStyle)
                {
                    StyleRay = ((LineStyle)property.Value).dashStyle;
                }
                if (property.Value is int)
                {
                    StyleRay = (int)property.Value;
                }
            }


            // Rebuilds RayMode from the Left ray and Right ray check boxes.
            RayMode = DrawingTool.ParseRayMode(properties);

            // шрифт уровней
            property = PropertyItem.Find(properties, "property.chart.tools.fibretr.font");
            // The value is cast to Font without a type test.
            if (property != null)
                lFont = (Font)property.Value;

            // Цвет фона
            property = PropertyItem.Find(properties, "billet.backgr");
            if (property != null)
                BackColor = Color.FromArgb((int)property.Value);

            property = PropertyItem.Find(properties, "fib.display.variants");
            if ((property != null) && (property.Value is int))
                FibonacciLvlsDisplayVariant = (LabelMode)((int)property.Value);

            property = PropertyItem.Find(properties, "LableColors");
            if ((property != null) && (property.Value is ColorPair))
            {
                Color regular = ((ColorPair)property.Value).FirstColor;
                Color alternative = ((ColorPair)property.Value).SecondColor;
                ForeColor = regular;
                BackColor = alternative;
            }

            // The combo supplies only the four LabelLocation values; the cast does no range check.
            property = PropertyItem.Find(properties, "chart.tools.label.labelLocation");
            if (property != null && property.Value is int)
                FibonacciLvlsLabelLocation = (LabelLocation)(int)property.Value;

            // Цвет фона
            property = PropertyItem.Find(properties, "billet.backgr");
            if (property != null)
                BackColor = Color.FromArgb((int)property.Value);
            // Цвет шрифта
            property = PropertyItem.Find(properties, "property.chart.tools.fibretr.fontcolor");
            if (property != null)
                ForeColor = Color.FromArgb((int)property.Value);
        }

        #region Fields

        public double[][] AnchorPoints { get; set; }

        #endregion

        #region Fields

        public LabelLocation CaptionLocation { get; set; }
        public LabelLocation FibonacciLvlsLabelLocation { get; set; }
        public RayDirection RayMode { get; set; }

        #endregion

        /// <summary>What the level captions show.</summary>
        protected internal LabelMode FibonacciLvlsDisplayVariant;
        /// <summary>
        /// Read-only view of the caption mode for code outside the class.
        /// </summary>
        public LabelMode CaptionMode => FibonacciLvlsDisplayVariant;
    }
}
