namespace PasswordRecovery
{
    partial class RecoveryPassForm
    {
        private Connections.VendorConnection conn;
        private AdvancedCheckBox chckUseCode;
        private Forms2.MarqueeProgressBar processLine;
        private Forms2.GroupHeaderLabel panelSeparator;
    }
}
