namespace AccountStorage
{
    /// <summary>
    /// The account mode that hides the account lookups (AccountLookup2.HiddenByPolicy): the
    /// workspace is linked to the account (the ACCOUNT_LINKED_WORKSPACE setting or its override),
    /// so the account comes from the workspace and not from a lookup; the report selector calls
    /// the same state IsDisabledByAccountLinkedWorkspace.
    /// </summary>
    internal static class AccountModeHelper
    {
        public static bool IsNettingMode()
        {
            return AccountCache.FeatureFlags.IsAccountLinkedWorkspace;
        }
    }
}
