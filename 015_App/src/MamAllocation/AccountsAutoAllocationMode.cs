namespace MamAllocation
{
    /// <summary>
    /// How new accounts are allocated to the MAM groups, as the main window reads it from program.ini
    /// ("AutoAllocateAccountsMode"): the numbers of the MAM manager's MamAllocation.MamAllocationMode.
    /// </summary>
    public enum AccountsAutoAllocationMode
    {
        None = 0,
        AllAccounts = 1,
        SpecificAccounts = 2
    }
}
