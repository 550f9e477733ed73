/*
 * Shows the drawing toolbar for an advanced chart, taking the selection from the chart's flagged
 * renderers instead of the base toolbar's selected drawings. Layout metrics, screen conversion and
 * the time-scale limit also come from the chart passed to the constructor. The toolbar is active
 * only while exactly one flagged renderer exists. Three of its four buttons write a field of their
 * _chartBoxSettings (graphic style, positive wick line type, thin colour) and raise a
 * pattern-changed event; the fourth raises a settings-changed event. Each event goes to the host's
 * action processor when the chart implements IChartHost.
 */
using System.Drawing;
using System.Linq;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;

namespace Charting
{
    public class AdvancedChartToolBar : DrawingToolBar
    {
        private CrosshairRenderer _tool;
        private AdvancedChartBase _formsChart;

        /// <summary>
        /// Passes null as the base chart, so the base members that read _chart are overridden here
        /// to use _formsChart instead: UpdateTools, PointToScreen and GetPriceScaleLayoutInfo.
        /// </summary>
        public AdvancedChartToolBar(AdvancedChartBase chart) : base(null)
        {
            _formsChart = chart;
        }

        protected override void UpdateTools()
        {
            var activeTools = _formsChart.GetFlaggedRenderers();
            // A null list keeps the previous _tool. A list with zero or several renderers clears
            // it, so the toolbar hides unless exactly one renderer is flagged.
            if (activeTools == null)
            {
                return;
            }

            _tool = activeTools.Count == 1 ? activeTools[0] : null;
        }

        /// <summary>
        /// Replaces the base check, so no hidden-tool filtering applies to this toolbar.
        /// </summary>
        protected override bool IsActive => _tool != null;

        protected override bool IsNonActiveAction() => _tool == null;

        protected override LayoutInfo GetPriceScaleLayoutInfo(Graphics gr)
        {
            return _formsChart.GetAdvancedChartPriceScaleLayoutInfo(gr);
        }

        protected override void RegisterButtons()
        {
            AddButton<IndexSelectButton>();
            AddButton<TextSelectButton>();
            AddButton<ColorButton>();
            AddButton<ToggleButton>();
        }

        protected override Point PointToScreen(Point p)
        {
            return _formsChart.PointToScreen(p);
        }

        protected override int GetXScaleHeight(ChartWindowManager windowsContainer)
        {
            // The top of the first ChartScaleBase window is the lowest point the toolbar may use;
            // without one, the whole chart rectangle's height is used.
            var windowContainer = windowsContainer.windows.OfType<ChartScaleBase>().FirstOrDefault();
            if (windowContainer == null)
            {
                return windowsContainer.chartRectangle.Height;
            }

            return windowContainer.Rectangle.Top;
        }

        internal class IndexSelectButton : DrawingToolbarCrosshairButton
        {
            public override Image DefaultImage
            {
                get
                {
                    if (_chartBoxSettings == null)
                    {
                        return null;
                    }
                    // The icon follows the current graphic style. Null settings give no image, and
                    // DrawButton then fills only the background.
                    var imageIndex = GetImageIndex(_chartBoxSettings.GraphicStyle);
                    return imageIcons[imageIndex];
                }
            }

            public override bool IsVisible => true;

            public override void CallBack(object item)
            {
                // item is the chosen menu entry's ItemValue, passed in by the toolbar's
                // ProcessMouseDown, and must be an int here.
                _chartBoxSettings.GraphicStyle = (int)item;
                var evt = ContextMenuFactory.CreateEvent(MenuAction.ChartPatternChanged, _chartBoxSettings, true);
                // The host is reached through the owning toolbar. If the chart is not an
                // IChartHost, the style still changes but no event is processed.
                if ((_drawingToolBar as AdvancedChartToolBar)._formsChart is IChartHost)
                {
                    ((_drawingToolBar as AdvancedChartToolBar)._formsChart as IChartHost).ActionProcessor.ProcessAdvancedChartAction(evt, false);
                }
            }
        }

        internal class TextSelectButton : DrawingToolbarChangeLineTypeButton
        {
            public override void CallBack(object item)
            {
                // item arrives as a string and is converted to the wick line type before the event
                // is raised.
                _chartBoxSettings.PositiveTypeWick = GetLineTypeFromString((string)item);
                var evt = ContextMenuFactory.CreateEvent(MenuAction.ChartPatternChanged, _chartBoxSettings, true);
                if ((_drawingToolBar as AdvancedChartToolBar)._formsChart is IChartHost)
                {
                    ((_drawingToolBar as AdvancedChartToolBar)._formsChart as IChartHost).ActionProcessor.ProcessAdvancedChartAction(evt, false);
                }
            }

            public override bool IsVisible => true;
        }
        internal class ColorButton : DrawingToolbarChangeColorButton
        {
            public override bool IsVisible => true;

            public override Color Color
            {
                get { return _chartBoxSettings.ThinColor; }
                // Every assignment both stores the colour and raises the pattern-changed event, so
                // a change reaches the host immediately.
                protected set
                {
                    _chartBoxSettings.ThinColor = value;
                    var evt = ContextMenuFactory.CreateEvent(MenuAction.ChartPatternChanged, _chartBoxSettings, true);
                    if ((_drawingToolBar as AdvancedChartToolBar)._formsChart is IChartHost)
                    {
                        ((_drawingToolBar as AdvancedChartToolBar)._formsChart as IChartHost).ActionProcessor.ProcessAdvancedChartAction(evt, false);
                    }
                }
            }
        }

        internal class ToggleButton : DrawingToolbarPropertiesButton
        {
            /// <summary>
            /// Hidden while ShowSettings is false, which also removes its 31-pixel slot from the
            /// toolbar width.
            /// </summary>
            public override bool IsVisible => _chartBoxSettings.ShowSettings;

            public override void ProcessAction()
            {
                // Unlike the other buttons, this one changes no setting and only raises a
                // settings-changed event.
                var evt = ContextMenuFactory.CreateEvent(MenuAction.ChartPatternSettingsChanged, _chartBoxSettings, true);
                if ((_drawingToolBar as AdvancedChartToolBar)._formsChart is IChartHost)
                {
                    ((_drawingToolBar as AdvancedChartToolBar)._formsChart as IChartHost).ActionProcessor.ProcessAdvancedChartAction(evt, false);
                }
            }
        }
    }
}
