namespace MamAllocation
{
    /// <summary>The accounts traded together (MAM): the allocation mode the MAM manager's settings share.</summary>
    public static class MultiAccount
    {
        public static void SetAutoAllocateMode(AccountsAutoAllocationMode mode)
        {
            MamAllocation.MamSettingsProvider.AutoAllocateMode = (MamAllocation.MamAllocationMode)(int)mode;
        }
    }
}
