/*
 * Event codes with explicit numbers. Declaration order does not follow value order (10073 comes
 * before 10033, and 10075 before 10074), so a stored int maps by number, never by position.
 */
namespace Trading.Orders
{
    public enum InstrumentEventCode
    {
        InstrumentEventCodeValue0,

        InstrumentEventCodeValue10030 = 10030,

        InstrumentEventCodeValue10031 = 10031,

        InstrumentEventCodeValue10073 = 10073,

        InstrumentEventCodeValue10033 = 10033,

        InstrumentEventCodeValue10076 = 10076,

        InstrumentEventCodeValue10034 = 10034,

        InstrumentEventCodeValue10060 = 10060,

        InstrumentEventCodeValue10070 = 10070,

        InstrumentEventCodeValue10071 = 10071,

        InstrumentEventCodeValue10072 = 10072,

        InstrumentEventCodeValue10075 = 10075,

        InstrumentEventCodeValue10074 = 10074,

        InstrumentEventCodeValue10077 = 10077
    }
}
