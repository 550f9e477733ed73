/*
 * Declares the internal interface IStateful, with a read-only boolean State property.
 */
namespace Charting
{
    internal interface IStateful
    {
        bool State { get; }
    }
}
