using ICSharpCode.AvalonEdit.Document;

namespace EditorMarkers
{
    /// <summary>
    /// A marker of a line of the script editor (a breakpoint, the debugger's current line): where it was set, and
    /// the coloured text marker that shows it.
    /// </summary>
    public interface IMarker
    {
        TextDocument Document { get; set; }
        TextLocation Location { get; set; }
        /// <summary>The text marker that shows it; null until it is shown.</summary>
        TextMarker Segment { get; }
        /// <summary>The line it stands on now (its text marker moves with the edits).</summary>
        int LineNumber { get; }
        TextMarker createVisualElement(TextMarkerService service, int offset, int length);
        void destroy();
    }
}
