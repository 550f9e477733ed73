using System;
using com.TalnoNor.Trading.message;

namespace TradeApi.Instruments
{
    /// <summary>
    /// Contract of derivative instruments.
    /// </summary>
    public sealed partial class DerivativeContract
    {
        /// <summary>
        /// Expiration date.
        /// </summary>
        /// <value>The expiration date.</value>
        public DateTime ExpirationDate { get; internal set; }

        /// <summary>
        /// Symbol.
        /// </summary>
        /// <value>The symbol.</value>
        public string Symbol { get; internal set; }

        /// <summary>
        /// Instrument.
        /// </summary>
        /// <value>The instrument.</value>
        public Instrument Instrument { get; internal set; }

        /// <summary>
        /// The program's expiration series of the contract.
        /// </summary>
        internal OrderTypes.ExpiryDate SeriesInfo { get; set; }
    }
}
