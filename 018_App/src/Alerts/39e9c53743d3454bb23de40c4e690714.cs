/*
 * Declares four int-backed alert enums whose members carry only numbered names. The numbers are
 * explicit, so renumbering a member changes what any int already holding that number means.
 */
using Charting;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using OrderTypes;
using LorbeVik.Cache.Instruments;

namespace Alerts
{
    public enum AlertStateA : int
    {
        State0 = 0,
        State1 = 1
    }

    public enum AlertStateB : int
    {
        State0 = 0,
        State1 = 1
    }

    public enum AlertTrigger : int
    {
        Trigger0 = 0,
        Trigger1 = 1,
        Trigger2 = 2,
        Trigger3 = 3,
        Trigger4 = 4,
        Trigger5 = 5,
        Trigger6 = 6,
        Trigger7 = 7,
        Trigger8 = 8,
        Trigger9 = 9,
        Trigger10 = 10
    }

    public enum AlertSource : int
    {
        Source0 = 0,
        Source1 = 1,
        Source2 = 2
    }
}
