using Trading.Orders;

namespace GridCellEditors
{
    /// <summary>The figures of an instrument's day information the cell painters read.</summary>
    public enum DayInfoField
    {
        /// <summary>The delay of the instrument's quotes in minutes (0: real time).</summary>
        DelayMinutes
    }

    /// <summary>
    /// The day information of an instrument's quote state (its quote delays) under the painters' names.
    /// </summary>
    public static class DayInfoFields
    {
        public static QuoteDelaySettings GetInfo(this InstrumentQuoteState3 state)
        {
            return state?.GetDayInfo();
        }

        /// <summary>DelayMinutes: the largest delay of the instrument's level 1 quotes (GetMaxDelay).</summary>
        public static int GetValue(this QuoteDelaySettings info, DayInfoField field)
        {
            if (info == null)
                return 0;
            switch (field)
            {
                case DayInfoField.DelayMinutes:
                    return info.GetMaxDelay();
                default:
                    return 0;
            }
        }
    }
}
