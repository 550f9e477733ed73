/*
 * Margin settings for a futures contract as a serializable value type: its expiry split into day,
 * month and year ints, then warning, hold and initial margin sizes in four variants each (plain,
 * overnight, short, overnight short), twelve in all, and a VAR coefficient with its two settings.
 * Being a struct, assigning one copies every field.
 */
using System;
using System.Xml.Serialization;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public struct MarginCoefficients
    {
        /// <summary>
        /// A default value leaves day, month and year at 0, which is no valid date.
        /// </summary>
        public int FuturesExpDay;
        public int FuturesExpMonth;
        public int FuturesExpYear;

        public double Futures_WARN_MARGINGSIZE;
        public double Futures_HOLD_MARGINGSIZE;
        public double Futures_INIT_MARGINGSIZE;

        public double Futures_WARN_MARGINGSIZE_OVERNIGHT;
        public double Futures_INIT_MARGINGSIZE_OVERNIGHT;
        public double Futures_HOLD_MARGINGSIZE_OVERNIGHT;

        public double Futures_WARN_MARGINGSIZE_SHORT;
        public double Futures_INIT_MARGINGSIZE_SHORT;
        public double Futures_HOLD_MARGINGSIZE_SHORT;

        public double Futures_WARN_MARGINGSIZE_OVERNIGHT_SHORT;
        public double Futures_INIT_MARGINGSIZE_OVERNIGHT_SHORT;
        public double Futures_HOLD_MARGINGSIZE_OVERNIGHT_SHORT;
        
        public double Futures_VAR_COEFF;
        public bool Futures_USE_VAR_ONLY_INTRADAY;
        public byte Futures_VAR_COEFF_APPLYING;
    }
}
