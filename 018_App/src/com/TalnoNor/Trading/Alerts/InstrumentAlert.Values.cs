using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace com.TalnoNor.Trading.Alerts
{
    public partial class InstrumentAlert
    {
        /// <summary>
        /// The instrument's current figure of the alert's type, for the given account (its prices are the
        /// account's, as GetValueByType(instrument, type) reads them for the session's current account);
        /// NaN when there is none.
        /// </summary>
        public static double GetValueByType(IInstrument instrument, Account account, AlertType type)
        {
            if (instrument != null)
            {
                switch (type)
                {
                    case AlertType.Ask:
                        return instrument.Level1.getAsk(account);
                    case AlertType.Bid:
                        return instrument.Level1.getBid(account);
                    case AlertType.Last:
                        return instrument.Level1.getLastPrice(account);
                    case AlertType.Volume:
                        return Utils.ValueOrDefault(instrument.InstrumentDayInfo.CurrentVolume, 0);
                    case AlertType.ChangePR:
                        var val = instrument.Level1.getChangePercent(account);
                        return val.HasValue ? val.Value : double.NaN;
                }
            }
            return double.NaN;
        }
    }
}
