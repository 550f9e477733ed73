/*
 * Declares ICursorTracker, with TrackCursorInvert and a read-only TimeScaleRect rectangle.
 */
using System.Drawing;
using Charting;

namespace Charting
{
    public interface ICursorTracker
    {
        void TrackCursorInvert();

        Rectangle TimeScaleRect { get;  }
    }
}
