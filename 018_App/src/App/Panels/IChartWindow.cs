/*
 * Exposes a chart window's read-only state to its callers: its bounds on screen, its highest and
 * lowest price, whether it is the main window, and its number.
 */
using System;
using System.Drawing;

namespace App.Panels
{
    public interface IChartWindow
    {
        Rectangle WindowRectangle { get; }
        double HighestPrice { get; }
        double LowestPrice { get; }
        Boolean IsMainWindow { get; }
        int WindowNumber { get; }
    }
}
