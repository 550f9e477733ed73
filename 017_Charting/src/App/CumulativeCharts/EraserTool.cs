/*
 * Chart tool that, while _enableSettings is on, removes the drawing tool under the mouse on a
 * click and shows an eraser cursor over chart windows. ProcessMouseDown looks through every window
 * of every window manager, while GetCursor checks the windows of WindowsContainer.
 */
using System.Windows.Forms;
using Charting;

namespace App.CumulativeCharts
{
    // The chart's image cache, not 015's namespace App.Assets.
    using Assets = global::Assets;

    public partial class EraserTool : ChartIndicatorBase
    {
        private AdvancedChartControl _chart;

        private Cursor _cur;

        #region Constructor

        public EraserTool(AdvancedChartControl chart)
        {
            _cur = Assets.ImageCache.LoadCursor("h_chart.cursors.tool_eraser.png", 6, 4);
            _chart = chart;
        }

        #endregion

        #region Events

        /// <summary>
        /// With the eraser off, clicks pass straight to the base class.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (!_enableSettings)
                return base.ProcessMouseDown(e);


            // The first window whose tool manager has a hovered tool loses that tool and the
            // search stops, so one click removes at most one tool.
            foreach (ChartWindowManager panel in _chart.WindowManagers)
            {
                foreach (ChartWindow window in panel.Windows)
                {
                    ChartToolManager tmg = window.Tools;

                    if (tmg != null && tmg.HoveredTool != null)
                    {
                        tmg.RemoveTool(tmg.HoveredTool);

                        return true;
                    }
                }
            }

            // A right click that removes nothing is still consumed; other buttons go on to the
            // base class.
            if (e.Button == MouseButtons.Right)
                return true;

            return base.ProcessMouseDown(e);
        }

        #endregion

        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            // Returns the eraser cursor over any window's client area, and null elsewhere or when
            // the tool is off.
            if (_enableSettings)
            {
                foreach (ChartWindow w in _chart.WindowsContainer.Windows)
                {
                    if (w.ClientRectangle.Contains(e.Location))
                    {
                        return _cur;
                    }
                }
            }

            return null;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The cursor is loaded again so it follows the new theme.
            _cur = Assets.ImageCache.LoadCursor("h_chart.cursors.tool_eraser.png", 6, 4);
        }


        public override void Dispose()
        {
            _chart = null;

            base.Dispose();
        }

        #region Fields

        /// <summary>
        /// False by default, so the tool does nothing until it is turned on.
        /// </summary>
        protected internal bool _enableSettings;

        #endregion
    }
}
