using System.Collections.Generic;
using System.Globalization;
using InstrumentInfo = Trading.Orders.IInstrument;

namespace TradeApi.Instruments
{
    /// <summary>
    /// The properties of the program's instrument as text, by name (Instrument.GetSymbolInfo).
    /// </summary>
    internal static class InstrumentInfoFormat
    {
        internal static Dictionary<string, string> FormatInfo(this InstrumentInfo instrument)
        {
            var info = new Dictionary<string, string>();
            info["Symbol"] = instrument.DisplayName;
            info["Description"] = instrument.Description;
            info["Type"] = instrument.InstrType.ToString();
            info["Point size"] = instrument.PointSize.ToString(CultureInfo.InvariantCulture);
            info["Precision"] = instrument.getPrecision().ToString(CultureInfo.InvariantCulture);
            info["Lot size"] = instrument.LotSize.ToString(CultureInfo.InvariantCulture);
            info["Lot step"] = instrument.LotStep.ToString(CultureInfo.InvariantCulture);
            info["Trading status"] = instrument.TradingMode.ToString();
            if (instrument.AdditionalFields != null)
            {
                foreach (var field in instrument.AdditionalFields)
                {
                    info[field.Key] = field.Value;
                }
            }
            return info;
        }
    }
}
