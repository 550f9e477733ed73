/*
 * Message that returns a list of instrument descriptions, stamped with the instrument-list
 * response code.
 */
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace App.Messages
{

    public class InstrumentListResponse2 : com.TalnoNor.Trading.message.Message
    {
        public List<InstrumentInfo> Instruments;

        public InstrumentListResponse2()
        {
            Code = CODE_INSTRUMENT_LIST_RESPONSE;
            // Starts with an empty list so callers can add entries without a null check.
            Instruments = new List<InstrumentInfo>();
        }
    }
}
