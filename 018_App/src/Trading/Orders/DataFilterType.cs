/*
 * Ways to filter data. Each Description holds a text key, and None is 0, the default.
 */
using System.ComponentModel;

namespace Trading.Orders
{
    public enum DataFilterType
    {
        [Description("DataFilterType.None")]
        None,

        [Description("DataFilterType.ByEmail")]
        ByEmail,

        [Description("DataFilterType.ByAccountName")]
        ByAccountName,

        [Description("DataFilterType.ByUserGroup")]
        ByUserGroup
    }
}
