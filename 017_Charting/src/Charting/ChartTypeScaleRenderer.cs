/*
 * Vertical scale with no grid or tick lines, values formatted as volumes, and a context menu
 * listing every chart type. Draw renders against the owner window in _window instead of the window
 * it is passed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.options;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;
using DataProcessor = global::Charting.ChartActionProcessor;

namespace Charting
{
    public class ChartTypeScaleRenderer : VerticalScaleRenderer
    {
        public ChartTypeScaleRenderer(ChartScaleSettings settings)
            : base(settings)
        {
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            base.Draw(gr, _window, windowsContainer, advParams);
        }

        /// <summary>
        /// Left empty so the base Draw, which calls this for each level, draws no grid or tick
        /// lines.
        /// </summary>
        protected override void DrawLines(Graphics gr, Rectangle scaleRect, Rectangle windowClientRect, float ty)
        {
        }

        protected override string FormatValue(double value, AxisKind axis = AxisKind.Price)
        {
            // The axis argument is ignored and values always use the volumes format.
            return base.FormatValue(value, AxisKind.Volumes);
        }

        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            // Only a click inside the scale opens the chart type menu, with one entry per
            // ChartTypeModel value in declaration order. The chart must be an IChartHost for the
            // cast to succeed.
            if (Rectangle.Contains(e.Location))
            {
                var items = new List<Menus.MenuItem>();

                foreach (ChartTypeModel chartType in Enum.GetValues(typeof(ChartTypeModel)))
                {
                    items.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.CMD_SHOW_CHART_STYLE, chartType, true)));
                }

                ContextMenuStrip menu = new ContextMenuStrip();
                DataProcessor.BuildContextMenu(menu, items, (IChartHost)chart);
                return menu;
            }
            return base.GetContextMenu(e, chart);
        }

        #region Fields

        public ChartWindow Window { get; set; }

        #endregion
    }
}
