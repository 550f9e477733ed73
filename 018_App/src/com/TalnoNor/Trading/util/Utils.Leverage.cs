using System.Linq;
using com.TalnoNor.Trading.cache;

namespace com.TalnoNor.Trading.util
{
    public partial class Utils
    {
        /// <summary>The leverage a new order of the scalper goes out with: the first (default) leverage the account's plan
        /// offers for the instrument in the default product type; null when it offers none.</summary>
        public static short? GetLeverage(Account account, IInstrument instrument)
        {
            var leverages = RiskPlan.GetLeverages(account, instrument, DefaultProductType, true);
            return leverages.Count > 0 ? leverages.First() : null;
        }
    }
}
