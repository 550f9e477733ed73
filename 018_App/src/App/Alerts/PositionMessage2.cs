/*
 * Message for one position operation: instrument, counter and operation ids, type, venue, time,
 * decimals, lot size and amount, with Code set to 78.
 */
using System;
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class PositionMessage2 : Message
    {
        public string Isin;
        public string counterId;
        public string operId;
        public int opertype;
        public string Venue;
        public DateTime opertime;
        public int Decimals;
        public int LotSize;
        public double amount;
        /// <summary>
        /// Nullable, unlike amount, so a message can leave the limit unset.
        /// </summary>
        public double? Limit;
        public PositionMessage2() { Code = 78; }
    }
}
