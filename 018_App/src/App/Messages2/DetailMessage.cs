using System;
using com.TalnoNor.Trading.message;

namespace App.Messages2
{
    /// <summary>
    /// A report the server or the terminal itself sends to the user (code 313): a title and rows of
    /// name/value cells, with a severity; the event log and the report panels show it. An
    /// instrument named in the rows is resolved on arrival.
    /// </summary>
    public class DetailMessage : Message
    {
        public string Name;
        public string[][] Data;
        public byte Severity;
        public string LogCateg;
        public ConnectionState LogLevel;
        public DateTime Time;
        public string VendorName;
        public IInstrument Instrument;
        /// <summary>
        /// The entry is shown in bold (the first report of an order).
        /// </summary>
        public bool Bold;
        /// <summary>
        /// The order's round trip time the report is about (OpenOrderMessage.Roundtrip).
        /// </summary>
        public long Roundtrip;

        public DetailMessage()
        {
            Code = CODE_XML_REPORT;
        }

    }
}
