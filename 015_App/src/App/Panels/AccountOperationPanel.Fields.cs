namespace App.Panels
{
    public partial class AccountOperationPanel
    {
        // The account operations table the panel hosts (filled by LoadOperations).
        private OrderEntry2.AccountOperationControl xpa;
    }
}
