/*
 * Callback signature that receives a single new Color value.
 */
using System.Drawing;

namespace AdvancedControls
{
    public delegate void ColorChangedHandler( Color value );
}
