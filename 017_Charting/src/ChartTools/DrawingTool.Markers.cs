using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools
{
    /// <summary>
    /// A drawing tool as the chart panel makes its price markers with it: made by its type (CreateTool), coloured
    /// for the chart's theme, tied to a chart and an instrument, and locked in place.
    /// </summary>
    public partial class DrawingTool : ToolModel.IToolState
    {

        /// <summary>
        /// Whether the tool is drawn for a dark chart: setting it takes the current theme's tool colours again (the
        /// theme is what is dark or light); reading it tells whether the tool's background colour is a dark one.
        /// </summary>
        public bool UseDarkColors
        {
            get { return BackColor.GetBrightness() < 0.5f; }
            set { ThemeChanged(); }
        }

        /// <summary>A locked tool keeps its location (the tool's LockedLocation state).</summary>
        public bool IsLocked
        {
            get { return state == DrawingState.LockedLocation; }
            set
            {
                if (value)
                    state = DrawingState.LockedLocation;
                else if (state == DrawingState.LockedLocation)
                    state = DrawingState.UnlockedLocation;
            }
        }
    }

    /// <summary>Whether a chart is drawn dark or light.</summary>
    public enum ChartTheme
    {
        LIGHT,
        DARK
    }

    /// <summary>The shared store of drawing tools (the tool manager), under the chart panel's name.</summary>
    public static class ToolRepository
    {
    }

    public partial class ToolManager
    {
    }
}
