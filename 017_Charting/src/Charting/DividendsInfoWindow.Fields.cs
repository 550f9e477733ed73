using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Charting
{
    internal partial class DividendsInfoWindow
    {
        // The dividends of the shown range by bar time (the window fills it when its data arrives and draws a marker per
        // entry).
        private ConcurrentDictionary<long, List<__n162bae62d219b375fa2ecb22.__n8d93afeb88e2740b4a4a5a85>> bkb;
    }
}
