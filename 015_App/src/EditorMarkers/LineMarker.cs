using ICSharpCode.AvalonEdit.Document;

namespace EditorMarkers
{
    /// <summary>
    /// The plain line marker: shown by one text marker over the line's text and removed with it. A marker never
    /// shown stands for "no marker" (the editor hands one back when a breakpoint is removed or refused).
    /// </summary>
    public class LineMarker : IMarker
    {
        private TextMarker visual;
        private TextMarkerService service;

        public TextDocument Document { get; set; }
        public TextLocation Location { get; set; }
        public TextMarker Segment => visual;

        public int LineNumber
        {
            get
            {
                if (visual != null && !visual.IsDeleted && Document != null && visual.StartOffset <= Document.TextLength)
                    return Document.GetLineByOffset(visual.StartOffset).LineNumber;
                return Location.Line;
            }
        }

        public virtual TextMarker createVisualElement(TextMarkerService markerService, int offset, int length)
        {
            destroy();
            service = markerService;
            visual = markerService.Create(offset, length);
            return visual;
        }

        public virtual void destroy()
        {
            if (visual != null)
                service.Remove(visual);
            visual = null;
        }
    }
}
