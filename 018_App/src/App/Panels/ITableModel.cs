/*
 * Gives a table its column count, each column's label (with the value through the out parameter)
 * and value, and the current account and instrument.
 */
namespace App.Panels
{
    public interface ITableModel
    {
        int ColumnCount();

        string getColumnLabel(int column, out object value);

        object getValue(int column);
        com.TalnoNor.Trading.cache.Account GetCurrentAccount();

        IInstrument GetCurrentInstrument();
    }
}
