// The instrument series the panel names ChartDataCollection is the program's bar store.
using ChartDataCollection = Charting3.ChartHost;
using Parties;

namespace App.Panels
{
    partial class AllPricePanel
    {
        // The panel's settings (the constructor's) and the instrument series its prices are collected from
        // (SetCashItem's). Both types are declared nowhere yet, so they stand in a piece of their own: the
        // Fields piece compiles without them.
        private AllPrice_Model settings;
        private ChartDataCollection cashItem;
    }
}
