using System.Collections.Generic;
using BarItem = Charting3.BaseInterval;

namespace Charting
{
    /// <summary>
    /// The bar selection tool's name of the edited bars: the series' own bars by index that
    /// replace the loaded ones (an empty one marks a removed bar).
    /// </summary>
    public partial class ExtraDataSeries
    {
    }
}
