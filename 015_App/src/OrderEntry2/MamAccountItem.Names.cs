using com.TalnoNor.Trading.cache;

namespace OrderEntry2
{
    public partial class MamAccountItem
    {
        /// <summary>
        /// The currency the visible rows share (their accounts' common asset, or the base currency when
        /// they differ), which the account manager stores on the selected row.
        /// </summary>
        public Asset SingleCurrency { get; set; }
    }
}
