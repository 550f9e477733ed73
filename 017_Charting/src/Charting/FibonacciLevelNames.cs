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
            public double GetValue() { return f.Level; }
            public void SetValue(double value) { f.Level = value; }
            public int[] GetScreenCoords() { return f.ExtraValues; }
            public void SetScreenCoords(int[] coords) { f.ExtraValues = coords; }
            public PenStyle GetStyle() { return f.Line; }
            public bool HasLineStyle() { return f.UseCustom; }
        }

        // A level's line style: its colour and dash style index.

    }
}
