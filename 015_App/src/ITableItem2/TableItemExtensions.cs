using com.TalnoNor.Trading.cache;

namespace ITableItem2
{
    /// <summary>
    /// The account and instrument of a table item, for callers that hold the item as an
    /// ITableItem: the row model's own (TableItemBase.GetCurrentAccount / GetCurrentInstrument),
    /// null for items that are not row models.
    /// </summary>
    public static class TableItemExtensions
    {
        public static Account GetCurrentAccount(this ITableItem item)
        {
            return (item as Accounts.TableItemBase)?.GetCurrentAccount();
        }

        public static Trading.Orders.IInstrument GetCurrentInstrument(this ITableItem item)
        {
            return (item as Accounts.TableItemBase)?.GetCurrentInstrument();
        }
    }
}
