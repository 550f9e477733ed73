using EditorMarkers;

namespace DebugMarkers
{
    /// <summary>A breakpoint of the script editor: a line marker with its enabled/disabled state.</summary>
    public class BreakPointView : LineMarker
    {
        public BreakPointState State { get; private set; } = BreakPointState.ENABLED;

        public void setState(BreakPointState state)
        {
            State = state;
        }
    }
}
