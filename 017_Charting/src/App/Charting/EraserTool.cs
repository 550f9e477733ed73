/*
 * Chart tool that, while active, deletes the selected drawing tool on mouse down and shows an
 * eraser cursor over chart windows.
 */
using Charting;
using a;
using System.Windows.Forms;

namespace App.Charting
{
    public partial class EraserTool : ChartElement
    {
        public EraserTool(AdvancedChart2 chart)
        {
            eraserCursor = ResourceLoader.LoadCursor("h_chart.cursors.tool_eraser.png", 6, 4);
            this.chart = chart;
        }

        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            // When inactive, the tool behaves like any other element.
            if (!isActive)
                return base.ProcessMouseDown(e);

            var ws = chart.Containers;

            // Every window of every container is searched, and only the first selected tool found
            // is removed; the click is then consumed.
            foreach (var w in ws)
                foreach (var ww in w.Windows)
                {
                    var t = ww.Tools;

                    if (t != null && t.SelectedTool != null)
                    {
                        t.RemoveTool(t.SelectedTool);
                        return true;
                    }
                }

            // A right click is consumed even when nothing was removed.
            if (e.Button == MouseButtons.Right)
                return true;

            return base.ProcessMouseDown(e);
        }

        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
            // The eraser cursor is returned only over the content area of windows in the active
            // container; elsewhere the result is null.
            if (isActive)
            {
                foreach (var w in chart.ActiveContainer.Windows)
                    if (w.ContentRectangle.Contains(e.Location))
                        return eraserCursor;
            }

            return null;
        }


        public override void ThemeChanged()
        {
            base.ThemeChanged();
            eraserCursor = ResourceLoader.LoadCursor("h_chart.cursors.tool_eraser.png", 6, 4);
        }

        public override void Dispose()
        {
            chart = null;
            base.Dispose();
        }
    }
}
