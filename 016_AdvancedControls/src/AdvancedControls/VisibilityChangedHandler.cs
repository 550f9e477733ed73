/*
 * Callback signature taking whether the target is now shown (true) or hidden.
 */
namespace AdvancedControls
{
    public delegate void VisibilityChangedHandler( bool show );
}
