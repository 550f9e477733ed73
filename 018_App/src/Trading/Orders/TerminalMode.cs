/*
 * Terminal modes whose Description holds a text key. None is 0, the default.
 */
using System.ComponentModel;

namespace Trading.Orders
{
    public enum TerminalMode
    {
        [Description("TerminalMode.None")]
        None,

        [Description("TerminalMode.PerTrader")]
        PerTrader,

        [Description("TerminalMode.ByUserGroup")]
        ByUserGroup
    }
}
