/*
 * Three numbered members, 0 to 2; default(VisualModeI) is Mode0.
 */
namespace Visuals
{
    public enum VisualModeI:int
    {
        Mode0=0,
        Mode1=1,
        Mode2=2
    }
}
