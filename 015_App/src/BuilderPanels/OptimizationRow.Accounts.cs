namespace BuilderPanels
{
    partial class OptimizationRow
    {
        /// <summary>
        /// The simulated accounts of the result's next walk-forward step (null: none kept with the row); the optimizer's
        /// results menu exports a row only while it holds worst-case accounts.
        /// </summary>
        internal NextVirtualAccounts nextVirtualAccount;
    }
}
