/*
 * Declares the chart delegates: a time callback, an item-change notice with action, element and
 * change kind, a settings change, a sender-only callback, and paint.
 */
using System;
using Runtime.Script.Charts;

namespace Charting
{
    public delegate void ChartView(DateTime curTime);

    public delegate void ItemChangedHandler(object sender, ItemAction action, object element, ChangeType changesType);

    public delegate void SettingsChangedHandler();

    public delegate void SenderHandler(object sender);

    public delegate void ChartPaintHandler(object sender, PaintChartEventArgs args);
}
