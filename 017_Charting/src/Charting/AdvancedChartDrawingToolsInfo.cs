/*
 * Holds selection and per-series state for chart drawing tools. ToolSelector tracks which hit area
 * of a tool is selected and tells the ChartModel2 it was built with whenever that area changes.
 * SeriesState carries flags, an index range, a price matrix and an anchor point; it starts enabled
 * and with no hit index. ScreenSegment pairs a start and an end screen point.
 */
using System.Drawing;
namespace Charting
{
    /// <summary>
    /// Информация о пользовательском тулзе
    /// </summary>
    public partial class ToolSelector
    {
        private HitArea selectedTool;

        /// <summary>
        /// Индекс выделеной точки
        /// </summary>
        internal int selectedIndex;

        /// <summary>
        /// Состояние пользвоательского тулза
        /// </summary>
        internal HitArea SelectedTool
        {
            get { return selectedTool; }
            set
            {
                // Assigning the area that is already selected returns here, so SelectionChanged
                // fires only on a real change; the null check lets a selector without a model
                // still track its state.
                if (selectedTool == value)
                    return;

                selectedTool = value;
                if (tool != null)
                    tool.SelectionChanged(selectedTool);
            }
        }

        internal void ClearSelection()
        {
            SelectedTool = HitArea.None;
        }

        internal ToolSelector(ChartModel2 tool)
        {
            // -1 before any point has been selected.
            selectedIndex = -1;
            this.tool = tool;
        }
    }

    public class SeriesState
    {
        internal bool isDirty;

        internal bool isEnabled;

        internal int lastHitIndex;

        internal bool isPendingRemoval;
        
        internal int startIndex;

        internal int endIndex;

        public double[][] priceMatrix;

        internal Point anchorPoint;

        internal SeriesState()
        {
            // -1 until a hit has been recorded.
            lastHitIndex = -1;
            isEnabled = true;
        }
    }

    internal struct ScreenSegment
    {
        public Point StartPoint;
        public Point EndPoint;

        public ScreenSegment(Point point1, Point point2)
        {
            StartPoint = point1;
            EndPoint = point2;
        }
    }
}
