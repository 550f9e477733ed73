using System.Collections.Generic;

namespace App.Binding
{
    /// <summary>Small helpers under the names the settings form calls them by.</summary>
    internal static class PropertiesFormExtensions
    {
        /// <summary>The font of the editors' labels (the theme's text font).</summary>
        public static System.Drawing.Font GetLabelFont(this global::Drawing.AppFonts fonts)
        {
            return fonts.GetTextFont();
        }

        /// <summary>The item is drawn on the combo box's own face, not in its drop-down list.</summary>
        public static bool IsEditPortion(this AdvancedControls.CustomDrawEventArgs e)
        {
            return e.IsEditArea;
        }

        /// <summary>The account of the id, or null.</summary>
        public static com.TalnoNor.Trading.cache.Account FindAccount(this Dictionary<string, com.TalnoNor.Trading.cache.Account> accounts, string accountId)
        {
            com.TalnoNor.Trading.cache.Account account;
            if (accountId != null && accounts != null && accounts.TryGetValue(accountId, out account))
            {
                return account;
            }
            return null;
        }
    }
}
