using QuickTableControls;

namespace OptionTrading
{
    /// <summary>
    /// The cell style of the strike table's strike column: the strike drawn as the table's cells
    /// are; the at-the-money strikes get their colour from the chain through the row's cells.
    /// </summary>
    public class StrikeColumnStyle : CellStyle
    {
    }
}
