/*
 * Callback signature that hands one TabItemPair to its listener.
 */
namespace AdvancedControls
{
    public delegate void EventArgsHandler( TabItemPair ev );
}
