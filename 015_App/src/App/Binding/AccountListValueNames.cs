namespace App.Binding
{
    /// <summary>
    /// The info bar's account choice (Screens.AccountListValue, field type 206) under the names the settings form's
    /// account editor reads it by: the first chosen account's id, and the selection itself (the chosen accounts and
    /// whether their values are added up, which ValueControl.SetAccount takes).
    /// </summary>
    internal static class AccountListValueNames
    {
        extension(Screens.AccountListValue value)
        {
            public string AccountId
            {
                get { return value.Accounts != null && value.Accounts.Count > 0 && value.Accounts[0] != null ? value.Accounts[0].AccountId : null; }
            }

            public object SelectedValue
            {
                get { return value; }
            }
        }
    }
}
