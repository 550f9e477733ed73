namespace Charting2
{
    /// <summary>
    /// There is no 0 member, so default(ChartPeriodKind) is not a named value. 11 to 16 are unused.
    /// </summary>
    public enum ChartPeriodKind:int
    {
        Period1=1,
        Period2=2,
        Period3=3,
        Period4=4,
        Period5=5,
        Period6=6,
        Period7=7,
        Period8=8,
        Period9=9,
        Period10=10,
        Period17=17,
        /// <summary>A transfer between two accounts (operation 17, as OrderExecutor.TransferFunds sends it).</summary>
        ACCOUNT_VTRANS=Period17
    }
}
