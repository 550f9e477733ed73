using EditorMarkers;

namespace DebugMarkers
{
    /// <summary>The marker of the line the debugger stands on.</summary>
    public class CurrentLineView : LineMarker
    {
    }
}
