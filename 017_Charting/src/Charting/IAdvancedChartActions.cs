/*
 * Declares a disposable interface that processes a ChartAction (recursive defaults to false),
 * reports its ChartActionState and raises StateChanged.
 */
using System;

namespace Charting
{
    public interface IAdvancedChartActions : IDisposable
    {
        bool ProcessAdvancedChartAction(ChartAction action, bool recursive = false);

        ChartActionState GetAdvancedChartActionState(ChartAction action);

        event EventHandler StateChanged;
    }
}
