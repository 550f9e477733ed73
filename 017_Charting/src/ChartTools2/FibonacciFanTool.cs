/*
 * Defines a two-point Fibonacci fan tool that starts with three percent levels and
 * percent-formatted labels. The Properties getter adds items for the font, the label colours and
 * the label format to the base property list. callBack reads the same keys back from the edited
 * list into the tool's fields. The two sides must agree on key strings and value types, because
 * each lookup is by key and the combo value is cast straight to FanDataFormat.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using static com.TalnoNor.Trading.util.Utils;
using ChartStyles;

namespace ChartTools2
{
    /// <summary>
    /// Инструмент "Фибо-веер".
    /// </summary>
    public partial class FibonacciFanTool : FibonacciToolBase
    {
        public FibonacciFanTool()
        {
            // Percent is the default label format; the DataFormat combo in Properties offers only
            // the values 0 and 1.
            FibanacciDataFormat = FanDataFormat.Percent;
            cDataCacheTool = DataCacheToolToolType.FibonacciFans;
            // Two anchor points, matching MinPointsCount and MaxPointsCount, which both return 2.
            AllocatePoints(2);
        }

        public override void InitBlock()
        {
            base.InitBlock();
            // Called after base.InitBlock, so these three levels, given in percent, are the ones
            // in place when initialization ends.
            SetLevels(new double[] { 38.2, 50, 61.8 });
        }

        /// <summary>
        /// Максимально допустимое кол-во точек
        /// </summary>
        public override int MaxPointsCount
        {
            get { return 2; }
        }
        /// <summary>
        /// Минимально допустимое кол-во точек
        /// </summary>
        public override int MinPointsCount
        {
            get { return 2; }
        }

        /// <summary>
        /// Кастомные параметры
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                // Each get extends the list returned by base.Properties with a new set of this
                // tool's items, which callBack later finds by key.
                var properties = base.Properties;
                // Unlike the other items, this one is named by translated text rather than by a
                // key, and its value is always true when the list is built.
                var enableNegativeFibonacciValue = new PropertyItem(Charting.Localization2.Translate("EnableNegativeFibonacciValue"), true, 4,
                    "property.Fibonacci");
                properties.Add(enableNegativeFibonacciValue);

                properties.Add(new PropertyItem("property.chart.tools.fibretr.font",
                    this.lFont,
                    26, "property.appearance") { SortIndex = 31 });

                // Both label colours travel as one ColorPair: callBack puts FirstColor back into
                // ForeColor and SecondColor into BackColor.
                var labelColorProperty = new PropertyItem("LableColors",
                    new ColorPair(ForeColor, BackColor),
                    183, "property.appearance");
                labelColorProperty.Description = Charting.Localization2.Translate("chart.tools.labelcolors");
                labelColorProperty.SortIndex = 32 ;

                properties.Add(labelColorProperty);

                // The combo values 0 and 1 equal FanDataFormat.None and Percent, so callBack casts
                // the selected int straight back; choosing Percent stores 1, which becomes
                // FanDataFormat.Percent.
                properties.Add(new PropertyItem("chart.tools.FibFan.DataFormat", (int)FibanacciDataFormat, 185, "property.appearance")
                {
                    ArgAsObject = new ComboItem[] {
                        new ComboItem(Charting.Localization2.Translate("chart.tools.FibFan.DataFormat.None"), 0),
                        new ComboItem(Charting.Localization2.Translate("chart.tools.FibFan.DataFormat.Percent"), 1)
                    },
                    DefaultIndex = 0, SortIndex = 29
                });

                return properties;
            }
        }

        /// <summary>
        /// Метод колбека для кастомных свойств
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            // Base settings are applied first. A key missing from the list leaves its field
            // unchanged.
            base.callBack(properties);

            var property = PropertyItem.Find(properties, "property.chart.tools.fibretr.font");
            // The value is cast to Font without a type test, so this key must carry a Font.
            if (property != null)
                lFont = (Font)property.Value;

            // Цвет меток
            property = PropertyItem.Find(properties, "LableColors");
            // Guarded with is, so a value of any other type is skipped instead of throwing.
            if (property != null && property.Value is ColorPair)
            {
                Color regular = ((ColorPair)property.Value).FirstColor;
                Color alternative = ((ColorPair)property.Value).SecondColor;
                ForeColor = regular;
                BackColor = alternative;
            }

            property = PropertyItem.Find(properties, "chart.tools.FibFan.DataFormat");
            if ((property != null) && (property.Value is int))
                FibanacciDataFormat = (FanDataFormat)((int)property.Value);
            // Цвет шрифта
            property = PropertyItem.Find(properties, "property.chart.tools.fibretr.fontcolor");
            // Read after LableColors, so when both keys are present this value decides ForeColor,
            // and billet.backgr decides BackColor in the same way; both must hold a boxed int ARGB
            // value.
            if (property != null)
                ForeColor = Color.FromArgb((int)property.Value);

            // Цвет фона
            property = PropertyItem.Find(properties, "billet.backgr");
            if (property != null)
                BackColor = Color.FromArgb((int)property.Value);
        }

        #region Fields

        public double[][] AnchorPoints { get; set; }
        /// <summary>What the fan's level labels show.</summary>
        protected internal FanDataFormat FibanacciDataFormat;

        /// <summary>
        /// The members must keep the numeric values used by the DataFormat combo in Properties,
        /// because callBack casts the combo's int directly.
        /// </summary>
        public enum FanDataFormat
        {
            None = 0,
            Percent = 1,
            // The fan drawing's name for None: the level captions are left empty.
            ctEmpty = None
        }

        #endregion
    }
}
