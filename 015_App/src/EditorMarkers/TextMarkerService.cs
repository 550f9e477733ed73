using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace EditorMarkers
{
    /// <summary>
    /// The script editor's text markers. Each edit moves the markers behind it, shrinks those it cuts into and
    /// drops (marks deleted) those whose whole text it removes.
    /// </summary>
    public class TextMarkerService
    {
        private readonly List<TextMarker> markers = new List<TextMarker>();
        private readonly TextArea textArea;
        private TextDocument document;

        public TextMarkerService(TextArea textArea)
        {
            this.textArea = textArea;
            textArea.DocumentChanged += (s, e) => Attach();
            Attach();
        }

        public TextMarker Create(int startOffset, int length)
        {
            int textLength = document != null ? document.TextLength : 0;
            startOffset = Math.Max(0, Math.Min(startOffset, textLength));
            length = Math.Max(0, Math.Min(length, textLength - startOffset));
            var marker = new TextMarker(startOffset, length);
            markers.Add(marker);
            Redraw();
            return marker;
        }

        public void Remove(TextMarker marker)
        {
            if (marker != null && markers.Remove(marker))
            {
                marker.IsDeleted = true;
                Redraw();
            }
        }

        public void RemoveAll(Predicate<TextMarker> predicate)
        {
            foreach (var marker in markers.FindAll(predicate))
                marker.IsDeleted = true;
            if (markers.RemoveAll(predicate) > 0)
                Redraw();
        }

        private void Redraw()
        {
            textArea.TextView.Redraw();
        }

        private void Attach()
        {
            if (document != null)
                document.Changed -= OnDocumentChanged;
            document = textArea.Document;
            if (document != null)
                document.Changed += OnDocumentChanged;
            RemoveAll(m => true);
        }

        private void OnDocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            int removedEnd = e.Offset + e.RemovalLength;
            foreach (var marker in markers.ToArray())
            {
                if (marker.EndOffset <= e.Offset)
                    continue;
                if (marker.StartOffset >= removedEnd)
                {
                    marker.StartOffset += e.InsertionLength - e.RemovalLength;
                    continue;
                }
                // The change cuts into the marker: it keeps what is left of its own text (and the inserted
                // text, when it spans the change).
                int keptBefore = Math.Max(0, Math.Min(e.Offset, marker.EndOffset) - marker.StartOffset);
                int keptAfter = Math.Max(0, marker.EndOffset - removedEnd);
                if (keptBefore + keptAfter == 0)
                {
                    Remove(marker);
                    continue;
                }
                bool spans = keptBefore > 0 && keptAfter > 0;
                if (keptBefore == 0)
                    marker.StartOffset = e.Offset + e.InsertionLength;
                marker.Length = keptBefore + keptAfter + (spans ? e.InsertionLength : 0);
            }
        }
    }
}
