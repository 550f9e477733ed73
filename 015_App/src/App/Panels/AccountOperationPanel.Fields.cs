namespace App.Panels
{
    public partial class AccountOperationPanel
    {
        // The account operations table the panel hosts (filled by LoadOperations).
        private OrderEntry2.AccountOperationControl xpa;

        /// <summary>The operations table (= PositionStore): the operations control hands the panel its table when it builds it.</summary>
        public QuickTableControls.QuickTable Table
        {
            get { return PositionStore; }
            set { PositionStore = value; }
        }
    }
}
