/*
 * Six numbered members, 0 to 5; default(VisualModeK) is Mode0.
 */
namespace Visuals
{
    public enum VisualModeK:int
    {
        Mode0=0,
        Mode1=1,
        Mode2=2,
        Mode3=3,
        Mode4=4,
        Mode5=5
    }
}
