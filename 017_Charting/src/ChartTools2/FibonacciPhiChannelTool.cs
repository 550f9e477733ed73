/*
 * Defines a three-point Fibonacci channel tool with seven default levels, ray options and settings
 * for the level captions. Properties adds editor items to the base list: ray check boxes, the ray
 * style, the font, the colours, the caption mode and the caption location. callBack maps the
 * edited list back onto RayMode, StyleRay, lFont, ForeColor, BackColor, LevelsDisplayVariant and
 * ToolLabelLocation, looking each item up by its key. The caption-mode combo names the location
 * item in HiddenNames, and the location item lists in EnabledValueList the caption value that
 * enables it, so the two items are built as a pair but read back separately.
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
    /// Инструмент "Фи-Канал".
    /// </summary>
    public class FibonacciPhiChannelTool : FibonacciToolBase
    {
        public FibonacciPhiChannelTool()
        {
            // Default caption mode; the caption combo in Properties offers only the values 0 and
            // 2, which callBack casts straight to LabelMode.
            LevelsDisplayVariant = LabelMode.FibDrawWithPercent;
            cDataCacheTool = DataCacheToolToolType.FibonacciPhiChannel;
            // Three anchor points, matching MinPointsCount and MaxPointsCount.
            AllocatePoints(3);
        }

        public override void InitBlock()
        {
            base.InitBlock();
            // Seven levels starting at 0, set after base.InitBlock. They are on a different scale
            // from the percent levels of the fan and expansion tools: 1.61 here against 161.8
            // there.
            SetLevels(new double[] { 0, 0.61, 1, 1.61, 2.61, 4.23, 6.85 });
        }

        /// <summary>
        /// Максимально допустимое кол-во точек
        /// </summary>
        public override int MaxPointsCount
        {
            get { return 3; }
        }
        /// <summary>
        /// Минимально допустимое кол-во точек
        /// </summary>
        public override int MinPointsCount
        {
            get { return 3; }
        }

        /// <summary>
        /// Кастомные параметры
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                // Each get appends this tool's items to the list from base.Properties; the keys
                // used here are the ones callBack looks up.
                var properties = base.Properties;
                var enableNegativeFibonacciValue = new PropertyItem(Charting.Localization2.Translate("EnableNegativeFibonacciValue"), true, 4,
                    "property.Fibonacci");
                properties.Add(enableNegativeFibonacciValue);

                // RayMode is split into two check boxes. Two ticks both, Left or Right ticks one,
                // and any other value ticks neither. DrawingTool.ParseRayMode turns the pair back
                // into a RayMode in callBack.
                properties.Add(new PropertyItem("property.Left ray", RayMode == RayDirection.Left || RayMode == RayDirection.Two, 4, "property.appearance") { SortIndex = 3 });
                properties.Add(new PropertyItem("property.Right ray", RayMode == RayDirection.Right || RayMode == RayDirection.Two, 4, "property.appearance") { SortIndex = 4 });

                // Only the style is edited, so the colour is left empty. callBack
                // keeps only .Style.
                properties.Add(new PropertyItem("property.Ray style", new LineStyle(Color.Empty,
                    RayStyle, 1)
                {
                    HideColor = true,
                    HideWidth = true
                }, 187, "property.appearance")
                {
                    SortIndex = 5
                });

                properties.Add(new PropertyItem("property.chart.tools.fibretr.font",
                    lFont,
                    26, "property.appearance") { SortIndex = 32 });

                var labelColorProperty = new PropertyItem("LableColors",
                    new ColorPair(ForeColor, BackColor),
                    183, "property.appearance");
                labelColorProperty.Description = Charting.Localization2.Translate("chart.tools.labelcolors");
                labelColorProperty.SortIndex = 33;

                properties.Add(labelColorProperty);

                // Names the label-location item in HiddenNames, so this combo governs that item;
                // its values 0 and 2 are cast directly to LabelMode in callBack.
                properties.Add(new PropertyItem("fib.display.variants", (int)LevelsDisplayVariant, 185, "property.appearance")
                {
                    ArgAsObject = new ComboItem[] {
                        new ComboItem(Charting.Localization2.Translate("fib.display.variants.none"), 0),
                        new ComboItem(Charting.Localization2.Translate("fib.display.variants.percent"), 2)
                    },
                    DefaultIndex = 0,
                    HiddenNames =
                        { "chart.tools.label.labelLocation" }
                    , SortIndex = 6
                });


                // EnabledValueList holds only 2, the percent entry of the caption combo. Enabled
                // starts false when the current caption mode is FibDrawWithNone.
                properties.Add(new PropertyItem("chart.tools.label.labelLocation",
                    (int)ToolLabelLocation, 185, "property.appearance")
                {
                    ArgAsObject = new ComboItem[]
                    {
                        new ComboItem(
                            Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedLeft"),
                            (int)LabelLocation.FixedLeft),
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
                    EnabledValueList = new int[] { 2 },
                    Enabled = LevelsDisplayVariant != LabelMode.FibDrawWithNone
                });

                return properties;
            }
        }

        /// <summary>
        /// Метод колбека для кастомных свойств
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            // base.callBack runs first. Each key below is applied only when present, and a later
            // key overwrites an earlier one that writes the same field.
            base.callBack(properties);

            PropertyItem property = PropertyItem.Find(properties, "property.Ray style");
            // The ray style arrives either as the LineStyle built in Properties, of which only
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

            property = PropertyItem.Find(properties, "property.chart.tools.fibretr.font");
            if (property != null)
                lFont = (Font)property.Value;

            // Reads the Left ray and Right ray check boxes back into a single RayMode.
            RayMode = DrawingTool.ParseRayMode(properties);

            property = PropertyItem.Find(properties, "fib.display.variants");
            if ((property != null) && (property.Value is int))
                LevelsDisplayVariant = (LabelMode)((int)property.Value);

            // Цвет меток
            property = PropertyItem.Find(properties, "LableColors");
            // Applied before billet.backgr and the font-colour key, so those keys override the
            // pair when they are present.
            if (property != null && property.Value is ColorPair)
            {
                Color regular = ((ColorPair)property.Value).FirstColor;
                Color alternative = ((ColorPair)property.Value).SecondColor;
                ForeColor = regular;
                BackColor = alternative;
            }

            // Цвет фона
            property = PropertyItem.Find(properties, "billet.backgr");
            // The value must be a boxed int ARGB; the cast is not type-checked.
            if (property != null)
                BackColor = Color.FromArgb((int)property.Value);
            // Цвет шрифта
            property = PropertyItem.Find(properties, "property.chart.tools.fibretr.fontcolor");
            if (property != null)
                ForeColor = Color.FromArgb((int)property.Value);

            property = PropertyItem.Find(properties, "chart.tools.label.labelLocation");
            // The int is cast to LabelLocation without a range check; the combo supplies only the
            // four LabelLocation values.
            if (property != null && property.Value is int)
                ToolLabelLocation = (LabelLocation)(int)property.Value;
        }


        #region Fields

        public RayDirection RayMode { get; set; }
        public LabelLocation ToolLabelLocation { get; set; }

        #endregion

        /// <summary>What the level captions show.</summary>
        protected internal LabelMode LevelsDisplayVariant;
        /// <summary>
        /// Read-only view of the caption mode for code outside the class.
        /// </summary>
        public LabelMode LevelLabelMode => LevelsDisplayVariant;
    }
}
