using QuickTableControls;

namespace IpoCalendar
{
    /// <summary>
    /// The exchange list's name column: the exchange's name drawn the table's default way (the renderer marks nothing
    /// handled, so the table draws the cell's text).
    /// </summary>
    public class ExchangeCellRenderer : ColumnRenderer
    {
    }
}
