using com.TalnoNor.Trading.cache;

namespace AccountLookup
{
    /// <summary>
    /// The commands of the account menu and the account widget: transfer, withdrawal, closing all
    /// positions or orders, the request to close the account. The caller may hand the account it acts for.
    /// </summary>
    public partial class ActionRegistry
    {
        partial void RegisterAccountActions()
        {
            Register("ACCOUNT_TRANSFER", (object parameter) => Screens.TransferForm.ShowTransferScreen(parameter as Account));
            Register("ACCOUNT_WITHDRAWAL", (object parameter) => Screens.WithdrawalOperationForm.ShowWindow(parameter as Account));
            Register("ACCOUNT_CLOSEALLPOS", (object parameter) => Screens.ClosePositionsForm.ShowCloseAllPositions(false, null, null, null));
            Register("ACCOUNT_CLOSEALLORDERS", (object parameter) => Screens.ClosePositionsForm.ShowCloseAllPositions(true, null, null, null));
            Register("ACCOUNT_CLOSEACCOUNT", (object parameter) => new Screens.CloseAccountScreen(TradeHistory.TradeApplication.Instance.TradeManager.DCache).Show(mainForm));
        }
    }
}
