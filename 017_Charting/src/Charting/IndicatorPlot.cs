/*
 * Draws each series of the wrapped indicator into a chart window and reports the series' value
 * range for vertical scaling. Draw and FindMinMax stop early unless the plot is visible, has
 * indicator data and its plate window is a CashSeries. On window index 0, values go through the
 * price transform's rendering converter. The _colors array pairs one color with each series by
 * index: ReplaceIndicator sizes it, and Properties and callBack edit it through entries keyed
 * "property.Win num" and "Color i".
 */
using System;
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.util;
using AppCore;
using Indicators;
using Localization;

namespace Charting
{
	public class IndicatorPlot : ChildRenderer
	{
        public override IIndicator Indicator
        { 
            get { return IndReference; }
        }


        public override void Draw(System.Drawing.Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (false == Visible) return;
            if (null == IndReference) return;
            SeriesSet dataNode = IndReference.Data;
            if (null == dataNode) return;
            DrawParams advParamsEx = advParams as DrawParams;
            if (null == advParamsEx) return;
            CashSeries chartEx = PlateWindow as CashSeries;
            if (null == chartEx) return;

            // Clipping keeps the lines inside the content area, and the finally block clears the
            // clip even if drawing a series throws.
            gr.SetClip(window.ContentRectangle);
            try
            {
                for (int i = 0; i < (dataNode).Length; i++)
                {
                    Series dataNodeData = dataNode[i];
                    int color = _colors[i];
                    // The price converter is passed only for the main window, so indicators in
                    // subwindows are drawn in their raw values.
                    GetInd(gr, dataNodeData, m_DashType, window, WindowsIndex != 0, chartEx, 0, FirstBarValue, ZeroLineColor,
                        color, 0, true, true,
                        null, (WindowsIndex == 0) ?
                            advParamsEx.baseRange.priceTransform.RenderingPrice : null);
                    DrawExtraSetting(window, advParamsEx, dataNodeData, color);
                }
            }
            finally
            {
                gr.ResetClip();
            }
		}

		// Looking for indicator min & max values
		public override bool FindMinMax(out Double min, out Double max, ChartWindow2 window)
		{
            // The extremes start inverted so the first accepted value sets both. When nothing is
            // accepted, the method returns false and these starting values remain.
            min = Double.MaxValue;
            max = Double.MinValue;
            if (false == Visible || (null == IndReference))
                return false;

            SeriesSet dataNode = IndReference.Data;
            if (dataNode == null || dataNode.Length == 0) return false;

            CashSeries chartEX = PlateWindow as CashSeries;
            if (null == chartEX) return false;
            ValueConverter priceTransforma = (WindowsIndex == 0) ? chartEX.priceTransform.RenderingPrice : null;

            int maxIndex = window.FirstIndex;
            // The scan runs backwards from FirstIndex and includes both ends. For example,
            // FirstIndex 500 and BarWidth 120 visit bars 500 down to 380, which is 121 bars.
            int minIndex = (int)(window.FirstIndex - window.BarWidth);
            bool result = false;
            for (int i = 0; i < (dataNode).Length; i++)
            {
                for (int b = maxIndex; b >= minIndex; b--)
                {
                    // Bars that map to no data bar (-1) are skipped.
                    int j = chartEX.GetDataBarIndex(b, SearchMode.Data_Bar);
                    if (-1 == j)
                        continue;

                    Series valuesList = dataNode[i];
                    double val = valuesList[j];
                    // Zeros on the main window and the FirstBarValue marker are left out, so they
                    // cannot stretch the range.
                    if (val == 0 && WindowsIndex == 0)
                        continue;
                    if (val == FirstBarValue)
                        continue;
                    if (priceTransforma != null)
                        val = priceTransforma.returnPrice(val);
                    result = true;
                    min = Math.Min(min, val);
                    max = Math.Max(max, val);
                }
            }
            return result;
        }

		/// <summary>
		/// On a name match this writes WindowsIndex into winNum. It returns false either way, so
		/// callers get the result only through winNum.
		/// </summary>
		public override bool WindowFind(IndicatorSeries sender, String name, ref int winNum)
		{
			if (IndReference == null || IndReference.Name != name)
				return false;

			winNum = WindowsIndex;
			return false;
		}

		public override bool WindowFindByName(String name, ref int winNum)
		{
			return WindowFind(null, name, ref winNum);
		}

		internal override PlateBase PlateFactory()
		{
			return new IndicatorPlate(this);
		}

        public override bool NeedRecalc { get { return false; } }
        #region Graphic Features

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;

                DynProperty prop = new DynProperty("property.Win num", WindowsIndex, (int)DynProperty.PropType.radioButtons, "property.Parameters");
                prop.Minimal = 0;
                // The upper bound is the window count, the same limit callBack applies when
                // reading the value back.
                prop.Maximal = Windows.Windows.Count;
                prop.SortIndex = 100000;
                properties.Add(prop);

                int index = 0;
                // Property keys number the series from zero, while the localized labels number
                // them from one.
                for (int i = 0; i < IndReference.Data.Length; i++)
                {
                    prop = new DynProperty("Color " + i, _colors[i], (int)DynProperty.PropType.color, "property.appearance");

                    prop.PropertyComment = Localizer.getResPropertyString("property.line.Color") + " " + (i + 1);
                    prop.SortIndex = index++;
                    properties.Add(prop);
                }
                return properties;

            }
        }

        public override void callBack(ArrayList properties)
        {
            if (Windows == null || Windows.Windows == null) return;

            int filterKind = Convert.ToInt32(DynProperty.GetValue(properties, "property.Win num", 0));
            // The chosen window is capped at the window count. The lower bound comes only from the
            // property's Minimal of 0.
            WindowsIndex = Math.Min(filterKind, Windows.Windows.Count);
            for (int i = 0; i < _colors.Length; ++i)
            {
                _colors[i] = (int)DynProperty.GetValue(properties, "Color " + i);
            }
        }
        #endregion
        

        public override void ReplaceIndicator(IIndicator indicator)
        {
            if (indicator == null)
                return;

            CustomIndicator ind = (indicator as CustomIndicator);
            if (ind == null)
                return;

            // The incoming indicator takes over the old MainChart first, and after the swap it is
            // set to the owning chart control.
            indicator.MainChart = IndReference.MainChart;

            IndReference = ind;

            IndReference.MainChart = (ChartControl)Windows;

            this._colors = new int[IndReference.Data.Length];
            
            // Colors are assigned in palette order, and any series past the fourth falls back to
            // blue. For example, six series get Blue, Red, Yellow, Green, Blue, Blue.
            for (int i = 0; i < _colors.Length; i++)
                _colors[i] = i < _panelColors.Length ? _panelColors[i] : _panelColors[0];
        }

        static int[] _panelColors = { Color.Blue.ToArgb(), Color.Red.ToArgb(), Color.Yellow.ToArgb(),Color.Green.ToArgb() };
    }
}
