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
        OmnibusAccountLookup = 42
    }
}
