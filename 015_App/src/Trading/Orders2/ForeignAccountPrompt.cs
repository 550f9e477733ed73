using System.Windows.Forms;

namespace Trading.Orders2
{
    /// <summary>
    /// The question the phone dealer gets before acting on an account of another login: Yes goes on with that account,
    /// No leaves it out.
    /// </summary>
    internal static class ForeignAccountPrompt
    {
        public static DialogResult Show(string login)
        {
            string text = string.Format(Charting.Localization2.Translate("screen.ForeignAccount.Confirm"), login);
            return OrderEntry2.AdvancedMessageBox.ShowWithFocus(text, "Confirmation", MessageBoxButtons.YesNo);
        }
    }
}
