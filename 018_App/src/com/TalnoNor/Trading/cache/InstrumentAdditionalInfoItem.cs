using System;
using com.TalnoNor.Trading.util;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// One extra column of an instrument's details, sent by the server with the instrument and
    /// kept by name key; the instrument details panel lists them by group and sort index.
    /// </summary>
    [Serializable]
    public class InstrumentAdditionalInfoItem : AdditionalInfoItem
    {
    }
}
