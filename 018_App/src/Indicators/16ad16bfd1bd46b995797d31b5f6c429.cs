/*
 * Declares two four-member int enums; ChartSide's aliases Running, Stopped and Expired share the
 * values 1, 2 and 3 with Side1 to Side3.
 */
using TradeHistory;
using Charting;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace Indicators
{
    public enum ChartOrientation : int
    {
        Orientation0 = 0,
        Orientation1 =1,
        Orientation2 =2,
        Orientation3 =3
    }

    public enum ChartSide : int
    {
        Side0 = 0,
        Side1 = 1,
        Side2 = 2,
        Side3 = 3,
        // A strategy's state (CustomColumnFactory.UpdateState); Side0 is not worked out yet.
        Running = Side1,
        Stopped = Side2,
        Expired = Side3
    }
}
