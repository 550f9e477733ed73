using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using DividendsItem = App.Calendar.DividendCalendarEntry;

namespace Charting
{
    internal partial class DividendsInfoWindow
    {
        // The dividends of the shown range by bar time (the window fills it when its data arrives and draws a marker per
        // entry).
        private ConcurrentDictionary<long, List<DividendsItem>> bkb;
        // The session whose data cache the dividends are asked from (its dividends function is checked before the window shows).
        private UserSession bjy;
        // The icon's border pen and the dashed guide from the chart's top down to the icon (theme colours).
        private Pen bju;
        private Pen bjv;
    }
}
