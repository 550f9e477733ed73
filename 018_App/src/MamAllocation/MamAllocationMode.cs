/*
 * Automatic account allocation modes 0 to 2, each with a Description string under one common
 * dotted prefix.
 */
using System.ComponentModel;

namespace MamAllocation
{
    enum MamAllocationMode
    {
        [Description("MamManager.Settings.AutoAllocateAccounts.No")]
        None = 0,
        [Description("MamManager.Settings.AutoAllocateAccounts.All")]
        AllAccounts = 1,
        [Description("MamManager.Settings.AutoAllocateAccounts.Specific")]
        SpecificAccounts = 2
    }
}
