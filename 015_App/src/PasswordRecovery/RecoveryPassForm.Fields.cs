namespace PasswordRecovery
{
    partial class RecoveryPassForm
    {
        private ClientConnection conn;
        private Forms2.CheckBoxHost chckUseCode;
        private Forms2.MarqueeProgressBar processLine;
        private Forms2.GroupHeaderLabel panelSeparator;
    }
}
