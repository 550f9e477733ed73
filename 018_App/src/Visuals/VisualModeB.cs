/*
 * Int enum of eleven numbered members, Mode0 to Mode10, with no aliases.
 */
namespace Visuals
{
    public enum VisualModeB:int
    {
        Mode0=0,
        Mode1=1,
        Mode2=2,
        Mode3=3,
        Mode4=4,
        Mode5=5,
        Mode6=6,
        Mode7=7,
        Mode8=8,
        Mode9=9,
        Mode10=10
    }
}
