/*
 * Draws each line of a script indicator on a chart window in its own colour, and works out the
 * value range of those lines over the visible bars. Draw and FindMinMax both read the indicator's
 * lines through cob and depend on cnd: when cnd is 0 they use the price series' active converter,
 * otherwise they use raw values. Properties and callBack pass the window number and the per-line
 * colours to and from the property editor under the same keys. ReplaceIndicator sets cob and sizes
 * coc to the new line count, so it must run before the line loops in Draw, Properties or callBack
 * index coc.
 */
using System;
using System.Collections;
using AppHost;
using __n0908984526987eec96e00687;
using ChartStyles;
using System.Drawing;
using ChartObject = Indicators.ScriptIndicator;
using ChartIndicator = Indicators.IndicatorBase;
using IndicatorBase = Indicators.IScriptItem;
using ChartHost = Charting.IChartHost;
// The indicator's lines (IScriptItem.Data) and one line of values.
using DataSeriesList = TradeHistory.IVectorCollection;

namespace Charting
{
    public partial class ColoredIndicator : AdvancedChartBaseIndicatorRenderer
    {
        static ColoredIndicator()
        {
            // Default palette of four ARGB values. ReplaceIndicator gives line i the colour
            // cof[i], and any line past the fourth gets cof[0].
            cof = new int[] { Color.Blue.ToArgb(), Color.Red.ToArgb(), Color.Yellow.ToArgb(), Color.Green.ToArgb() };
        }

        public override Indicators.IScriptItem Indicator
        {
            get { return cob; }
        }

        /// <summary>
        /// Returns without drawing if the renderer is hidden, there is no indicator or data,
        /// advParams is not DrawParams, or Series is not a ChartSeries2.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
                return;
            if (cob == null)
                return;
            DataSeriesList data = cob.Data;
            if (data == null)
                return;
            DrawParams advancedParams = advParams as DrawParams;
            if (advancedParams == null)
                return;
            ChartSeries2 priceSeries = Series as ChartSeries2;
            if (priceSeries == null)
                return;
            // The clip keeps curves inside the window's client rectangle. The finally block
            // removes it even if DrawCurve throws, so later painting is not clipped.
            gr.SetClip(window.ClientRectangle);
            try
            {
                for (int lineIndex = 0; lineIndex < data.Length; lineIndex++)
                {
                    var line = data[lineIndex];
                    // coc is indexed by line number, so it needs at least data.Length entries;
                    // ReplaceIndicator sizes it to match.
                    int color = coc[lineIndex];
                    // The converter is passed only when cnd is 0, the same condition FindMinMax
                    // uses, so the drawn curve and the computed range stay on one scale.
                    DrawCurve(gr, line, cnf, window, cnd != 0, priceSeries, 0, coe, cod, color, 
                        0, true, true, null, cnd == 0 ? advancedParams.Settings?.ActiveConverter : null);

                    AddValuePlate(window, advancedParams, line, color);
                }
            }
            finally 
            {
                gr.ResetClip();
                
            }      
        }

        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            // These start at the opposite extremes, so the first accepted value replaces both; if
            // no value is accepted they stay that way and the method returns false.
            min = double.MaxValue;
            max = double.MinValue;
            if (!Visible || cob == null)
                return false;
            DataSeriesList data = cob.Data;
            if (data == null || data.Length == 0)
                return false;
            ChartSeries2 priceSeries = Series as ChartSeries2;
            if (priceSeries == null)
                return false;
            ValueConverter converter = cnd == 0 ? priceSeries.Settings.ActiveConverter : null; //Если без преобразования, то не оборачиваем 
            int lastIndex = window.LastBar;
            // For example, LastBar 200 and VisibleBarCount 50 give a scan from 200 down to 150,
            // which is 51 bar positions inclusive.
            int firstIndex = (int) (window.LastBar - window.VisibleBarCount);

            bool validValueFound = false;
            for (int lineIndex = 0; lineIndex < data.Length; lineIndex++)
            {
                for (int pointIndex = lastIndex; pointIndex >= firstIndex; pointIndex--)
                {
                    // Maps the window bar to the nearest series index; a negative result means no
                    // match, and that bar is skipped.
                    int index = priceSeries.GetIndex(pointIndex, CompareMode.nearest);
                    if (index < 0) continue;
                    double value = data[lineIndex][index];
                    // Zero is dropped only when cnd is 0, while coe is dropped for every window.
                    if (value == 0 && cnd == 0) continue;
                    if (value == coe) continue;
                    if (converter != null)
                        value = converter.ToScale(value);
                    validValueFound = true;
                    min = Math.Min(min, value);
                    max = Math.Max(max, value);
                }
            }
            return validValueFound;
        }

        /// <summary>
        /// When the name matches, winNum receives cnd, but the method returns false either way, so
        /// callers must read winNum instead of the result.
        /// </summary>
        public override bool WindowFind(ChartObject sender, string name, ref int winNum)
        {
            if (cob == null || cob.Name != name)
                return false;
            winNum = cnd;
            return false;
        }

        public override bool WindowFindByName(string name, ref int winNum)
        {
            return WindowFind(null, name, ref winNum);
        }

        internal override global::IndicatorPlate PlateFactory()
        {
            return new ColoredPlate(this);
        }

        /// <summary>
        /// Always false, so this renderer never asks for a recalculation.
        /// </summary>
        public override bool NeedRecalc
        {
            get{ return false;}
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;

                // The key "property.Win num" must match the one callBack reads. SortIndex 100000
                // places this item after the colour items, which are numbered from 0.
                PropertyItem windowProperty = new PropertyItem("property.Win num", cnd, 180, "property.Parameters");
                windowProperty.MinValue = 0;
                windowProperty.MaxValue = cne.WindowsContainer.gat.Count;
                windowProperty.SortIndex = 100000;
                properties.Add(windowProperty);

                int pos = 0;
                for (int dataLineIndex = 0; dataLineIndex < cob.Data.Length; dataLineIndex++)
                {
                    // The key "Color " plus the index must match the key callBack reads back into
                    // coc.
                    PropertyItem colorProp = new PropertyItem("Color " + dataLineIndex, coc[dataLineIndex], 2, "property.appearance");
                    colorProp.Caption = Localization2.Translate("property.line.Color") + " " + (dataLineIndex + 1);
                    colorProp.SortIndex = pos++;
                    properties.Add(colorProp);
                }

                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            if(cne == null || cne.WindowsContainer == null)
                return;
            int newWinNum = Convert.ToInt32(PropertyItem.GetValue(properties, "property.Win num", 0));
            // For example, 5 with a gat.Count of 3 stores 3; no lower bound is applied here.
            cnd = Math.Min(newWinNum, cne.WindowsContainer.gat.Count); //cnd должно быть не больше, чем количество ценовых графиков

            for (int dataLineIndex = 0; dataLineIndex < coc.Length; dataLineIndex++)
                coc[dataLineIndex] = (int)PropertyItem.GetValue(properties, "Color " + dataLineIndex);
        }

        /// <summary>
        /// Вообще, у ценового графика можно сменить индикатор на любой другой, но чтобы при переключении конструктора не вылетала
        /// ошибка, нужна эта функция.
        /// </summary>
        public override void ReplaceIndicator(IndicatorBase indicator)
        {
            // Returns without changing anything if the argument is null or not an IndicatorBase.
            if(indicator == null)
                return;
            ChartIndicator drawItemPointsIndicator = indicator as ChartIndicator;
            if(drawItemPointsIndicator == null)
                return;
            // The old chart link, if any, is handed to the new indicator before it replaces cob, then the
            // host is set on it again.
            if (cob != null)
                indicator.MainChart = cob.MainChart;
            cob = drawItemPointsIndicator;
            cob.MainChart = (ChartHost) cne;

            //не храним цветов в индикаторе, поэтому после замены обнуляем их
            coc = new int[cob.Data.Length];
            // With six lines, the colours are cof[0] to cof[3], then cof[0] twice.
            for (int lineIndex = 0; lineIndex < coc.Length; lineIndex++)
                coc[lineIndex] = lineIndex < cof.Length ? cof[lineIndex] : cof[0];
        }

        #region Fields

        /// <summary>
        /// Window number: 0 turns on the converter and the skipping of zero values in Draw and
        /// FindMinMax.
        /// </summary>
        protected internal int cnd;
        protected internal bool cnf;
        protected internal int[] coc;
        protected internal int cod;
        /// <summary>
        /// Value skipped by FindMinMax and passed to DrawCurve along with cod.
        /// </summary>
        protected internal double coe;
        protected internal static int[] cof;

        #endregion

        #region Fields

        protected internal ChartIndicator cob;

        #endregion
    }
}
