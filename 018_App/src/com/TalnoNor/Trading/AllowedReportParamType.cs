using System;

namespace com.TalnoNor.Trading
{
    [Serializable]
    public enum AllowedReportParamType
    {
        /// <summary>
        /// Fixed, non-contiguous numbers; do not renumber.
        /// </summary>
        DateBox = 2,
        AccountLookup = 3,
        UsersLookup = 4,
        AccountLookupOnlyOneSelect = 26,
        OmnibusAccountLookup = 42,
        /// <summary>
        /// The report selectors' kinds whose server codes are not known here: an account-group pick, an
        /// accounts-and-groups pick and the accounts with open positions. Negative, so no parameter the
        /// server lists (its codes are the digits of "name=code(...)") is taken for one of them.
        /// </summary>
        AccountGroup = -1,
        AccountsAndGroups = -2,
        OPEN_POSITION_ACCOUNT = -3
    }
}
