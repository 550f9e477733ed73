/*
 * Rubber-band selection tool. While it is active, a left-button drag inside a chart window draws a
 * rectangle, and releasing the left button selects the drawing tools inside it in that window.
 * Mouse down records the start corner and window, mouse move updates the size, and mouse up
 * applies and resets the rectangle. Draw shows the rectangle only between mouse down and mouse up.
 */
using Charting;
using System.Drawing;
using System.Windows.Forms;

namespace App.Charting
{
    public partial class SelectionTool : ChartElement
    {
        public SelectionTool(AdvancedChart2 chart)
        {
            this.chart = chart;
            selection = Rectangle.Empty;

            // Loads the theme pen and brush before any drawing.
            ThemeChanged();
        }

        private void ApplySelection()
        {
            if (selectedWindow == null || selectedWindow.Tools == null)
                return;

            // Width and height can be negative after dragging up or left, so the rectangle is
            // normalized first.
            selectedWindow.Tools.SelectInRectangle(RectangleHelper.Normalize(selection));
        }

        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            var w = chart.FindWindow(e.Location);

            if(isActive && e.Button == MouseButtons.Left && w != null)
            {
                isSelecting = true;
                selection.X = e.X;
                selection.Y = e.Y;

                selectedWindow = w;
                return true;
            }

            return base.ProcessMouseDown(e);
        }

        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            if(isActive && isSelecting == true)
            {
                selection.Width = e.X - selection.X;
                selection.Height = e.Y - selection.Y;
                e.Handled = true;
            }

            return base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseUp(ChartMouseEventArgs e)
        {
            // Cleared for any button, so the rectangle stops being drawn.
            isSelecting = false;

            if(isActive && e.Button == MouseButtons.Left)
            {
                ApplySelection();
                selection = Rectangle.Empty;
            }

            return base.ProcessMouseUp(e);
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if(isActive && isSelecting == true && selectedWindow != null)
            {
                gr.SetClip(selectedWindow.ContentRectangle);
                var r = RectangleHelper.Normalize(selection);

                gr.DrawRectangle(selectionPen, r);
                gr.FillRectangle(selectionBrush, r);
                gr.ResetClip();
            }

            base.Draw(gr, window, windowsContainer, advParams);
        }

        public override void Dispose()
        {
            chart = null;
            base.Dispose();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // The pen and brush come from the theme rather than being created here, so nothing is
            // disposed when they are replaced.
            selectionPen = AppCore.ThemeProvider.ThemeManager().Colors.Chart_ToolSelectorRectPen;
            selectionBrush = AppCore.ThemeProvider.ThemeManager().Colors.Chart_ToolSelectorRectBrush;
        }

        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
            if(isActive)
            {
                // A cross cursor is shown only over the content areas of windows in the active
                // container; elsewhere the result is null.
                foreach ( ChartWindow2 w in chart.ActiveContainer.Windows )
                    if ( w.ContentRectangle.Contains(e.Location) )
                        return Cursors.Cross;
            }

            return null;
        }
    }
}
