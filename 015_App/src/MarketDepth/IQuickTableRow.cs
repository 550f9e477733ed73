using com.TalnoNor.Trading.util;

namespace MarketDepth
{
    /// <summary>
    /// A table row that tells the table how each of its columns sorts.
    /// </summary>
    public interface IQuickTableRow
    {
        QuickTableComparingType GetDataType(int columnIndex);
    }
}
