/*
 * Defines the public enum SingleOption, whose single member Value0 is valued 0.
 */
namespace Charting
{
    public enum SingleOption
    {
        Value0 = 0
    }
}
