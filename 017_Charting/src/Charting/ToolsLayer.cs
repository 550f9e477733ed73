/*
 * Draws the chart's drawing tools as a tool manager layer. Each tool that SkipTool does not
 * exclude has its screen points recomputed for the window, with no series passed, and is then
 * drawn with the given parameters. The constructor turns UseScreenOfPoints on.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;

namespace Charting
{
    public class ToolsLayer : ChartToolManager
    {
        #region Constructor
        public ToolsLayer(long chartID, int windowNumber, AdvancedChartControl chart, Charting.AppContext fApp) : base(chartID, windowNumber, chart, fApp, null)
        {
            UseScreenOfPoints = true;
        }
        #endregion

        protected override void DrawAllTools(Graphics gr, ChartWindow window, DrawParams param)
        {
            for (int t = 0; t < m_Tools.Count; t++)
            {
                if (!SkipTool(m_Tools[t], true))
                {
                    ChartDrawing toolProperties = m_Tools[t];
                    toolProperties.UpdateScreenPoints(window, null);
                    toolProperties.Draw(gr, window, param);
                }
            }
        }

        #region Fields

        public bool UseScreenOfPoints { get; set; }

        #endregion
    }
}
