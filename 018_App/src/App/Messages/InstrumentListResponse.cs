/*
 * Message carrying an instrument's symbol, tick size, point value, revision and variable tick
 * list, tagged with the instrument list response code by its constructor.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace App.Messages
{
    public class InstrumentListResponse : Message
    {

        public InstrumentListResponse()
        {
            Code = CODE_INSTRUMENT_LIST_RESPONSE;
        }
        public string Symbol;
        public double TickSize;
        public long Revision;
        public double PointValue;
        public List<VariableTick> Ticks;

    }
}
