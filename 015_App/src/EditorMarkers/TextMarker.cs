using ICSharpCode.AvalonEdit.Document;

namespace EditorMarkers
{
    /// <summary>
    /// A coloured range of the script editor's text (an error, a breakpoint's line, a profiling hot spot), kept by
    /// the editor's TextMarkerService, which moves it with the edits around it and marks it deleted when its text
    /// is removed.
    /// </summary>
    public class TextMarker : ISegment
    {
        internal TextMarker(int startOffset, int length)
        {
            StartOffset = startOffset;
            Length = length;
        }

        public int StartOffset { get; internal set; }
        public int Length { get; internal set; }
        public int EndOffset => StartOffset + Length;
        int ISegment.Offset => StartOffset;

        /// <summary>True once the marker was removed or its whole text deleted.</summary>
        public bool IsDeleted { get; internal set; }

        public System.Windows.Media.Color MarkerColor { get; set; }
        public System.Windows.Media.Color? ForegroundColor { get; set; }
        public System.Windows.Media.Color? BackgroundColor { get; set; }
        public TextMarkerTypes MarkerTypes { get; set; }
        public object ToolTip { get; set; }
    }
}
