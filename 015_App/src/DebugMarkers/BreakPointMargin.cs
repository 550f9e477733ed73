using EditorMarkers;

namespace DebugMarkers
{
    /// <summary>
    /// The editor's margin beside the text where breakpoints are set: a click on a line asks the editor's marker
    /// factory for the line's marker (which toggles the breakpoint). Nothing is drawn or clicked here: it only
    /// keeps the factory.
    /// </summary>
    public class BreakPointMargin
    {
        public delegate IMarker MarkerFactory(int line);

        private MarkerFactory factory;

        public void SetMarkerFactory(MarkerFactory markerFactory)
        {
            factory = markerFactory;
        }
    }
}
