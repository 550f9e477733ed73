/*
 * Contract of a single read-only flag, IsNull, on an object.
 */
using Trading.Parser;

namespace Visuals
{
    public interface IVisualNull
    {
        bool IsNull { get; }
    }
}
