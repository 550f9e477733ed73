namespace Screens
{
    partial class PortfolioKoefRow
    {
        private static AccountSelection.ColumnParams[] columnParams;
    }
}
