using System.Collections.Generic;

namespace BuilderPanels
{
    /// <summary>The simulated accounts an optimization result leads to in the next walk-forward step.</summary>
    internal class NextVirtualAccounts
    {
        /// <summary>The worst of them (null or empty: none), the ones an export of the result writes.</summary>
        internal List<Performance.IAccountPerformItems> worstNextVirtualAccounts;
    }
}
