using System;
using System.Drawing;

namespace AppSettings
{
    /// <summary>
    /// An input that shows an image for its current state (e.g. a price box's up/down mark) and says
    /// when that state changes, so a label or panel hosting it repaints.
    /// </summary>
    public interface IImageStateSource
    {
        event EventHandler StateChanged;

        Image GetCurrentImage();
    }
}
