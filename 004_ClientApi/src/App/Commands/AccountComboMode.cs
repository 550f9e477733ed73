namespace App.Commands
{
    /// <summary>
    /// A combo box whose items are the user's accounts: an item is chosen by the account's text.
    /// </summary>
    internal interface AccountComboMode
    {
    }
}
