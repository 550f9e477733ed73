/*
 * Exposes a current image and a StateChanged event for listeners.
 */
using System;
using System.Drawing;

namespace AdvancedControls
{
    public interface IStateImageProvider
    {
        event EventHandler StateChanged;
        
        Image GetCurrentImage();
	}
}
