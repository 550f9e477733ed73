using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The Fibonacci tools read a level (Charting.FibonacciLevel) under other names: its value
    /// (Level), its line style (Line), its caption font and colour, and the screen coordinates
    /// last drawn for it (ExtraValues).
    /// </summary>
    public static class FibonacciLevelNames
    {
        extension(FibonacciLevel f)
        {
            public void SetValue(double value) { f.Level = value; }
            public void SetScreenCoords(int[] coords) { f.ExtraValues = coords; }
        }

        // A level's line style: its colour and dash style index.

    }
}
