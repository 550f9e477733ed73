namespace RecoveryWizard
{
    /// <summary>
    /// The recovery wizard's new-password boxes ask the client settings whether they may show the typed password:
    /// the same answer as the other password screens (Screens.PasswordSettings).
    /// </summary>
    internal static class ClientSettingsNames
    {
        extension(TradeHistory.ClientSettings)
        {
        }
    }
}
