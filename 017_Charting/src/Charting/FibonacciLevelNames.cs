using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The Fibonacci tools read a level (Charting.FibonacciLevel) by its own members: its value
    /// (Level), its line style (Line), its caption font and colour, and the screen coordinates
    /// last drawn for it (ExtraValues).
    /// </summary>
    public static class FibonacciLevelNames
    {
        // A level's line style: its colour and dash style index.

    }
}
