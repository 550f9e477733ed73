/*
 * Declares ISnapHandler, whose ApplyNewSnapMode receives whether snapping is used.
 */
namespace Charting
{
    public interface ISnapHandler
    {
        void ApplyNewSnapMode(bool useSnap);
    }
}
