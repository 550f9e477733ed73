using System;
using System.Globalization;
using LorbeVik.Cache.Instruments;

namespace Charting
{
    /// <summary>
    /// The chart's helpers for instruments and numbers as text: whether two instruments are the
    /// same, an instrument description to and from the text the chart saves, and values rounded
    /// for display.
    /// </summary>
    public static class InstrumentComparer
    {

        public static string Serialize(InstrumentDescription description)
        {
            return description == null ? null : description.Serialize();
        }

        /// <summary>An instrument is saved as its description.</summary>
        public static string Serialize(Trading.Orders.IInstrument instrument)
        {
            return instrument == null ? null : Serialize(instrument.InstrumentDescription);
        }

        public static InstrumentDescription Deserialize(string text)
        {
            return string.IsNullOrEmpty(text) ? null : InstrumentDescription.Deserialize(text);
        }

        /// <summary>The value rounded to the given number of decimals, without trailing zeros.</summary>
        public static string RoundDouble(double value, int decimals)
        {
            return Math.Round(value, decimals).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>The value with exactly the given number of decimals.</summary>
        public static string ToScreen(double value, int decimals)
        {
            return value.ToString("F" + decimals, CultureInfo.CurrentCulture);
        }
    }
}
