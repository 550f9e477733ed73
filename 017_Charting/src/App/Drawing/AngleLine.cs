/*
 * Angle-line drawing that takes all its behavior unchanged from AngleLabel.
 */
using Charting;
using ChartTools;

namespace App.Drawing
{
    public class AngleLine : AngleLabel
    {
        public AngleLine(DrawingTool tool) : base(tool)
        {
        }
    }
}
