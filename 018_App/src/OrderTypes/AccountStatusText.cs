/*
 * Builds display text for an account's trading status and risk-stop reason, and hands out extra
 * account info through a provider installed from outside. Texts for every TradingStatus and
 * RiskStatusReason value are translated from their enum descriptions and cached per locale in
 * static dictionaries. GetTradeStatusText reloads that cache whenever the current locale differs
 * from the one last loaded, so callers need not load it first. Account info comes from whatever
 * function was last passed to SetAccountInfoProvider.
 */
using System;
using System.Collections.Generic;

namespace OrderTypes
{
    public static class AccountStatusText
    {
        /// <summary>
        /// Overwrites entries instead of clearing, so each enum value keeps a text. The locale is
        /// recorded last, so if a translation throws partway the old locale stays recorded and the
        /// next status request tries the load again.
        /// </summary>
        public static  void LoadLocalizedTexts(string locale)
        {
            foreach (object obj in Enum.GetValues(typeof(TradingStatus)))
            {
                AccountStatusText.statusTexts[(TradingStatus)obj] = Charting.Localization2.TranslateInLocale(Core.Enums.EnumDescriptionExtensions.GetDescription<TradingStatus>((TradingStatus)obj), locale);
            }
            foreach (object obj2 in Enum.GetValues(typeof(RiskStatusReason)))
            {
                AccountStatusText.reasonTexts[(RiskStatusReason)obj2] = Charting.Localization2.TranslateInLocale(Core.Enums.EnumDescriptionExtensions.GetDescription<RiskStatusReason>((RiskStatusReason)obj2), locale);
            }
            AccountStatusText.disabledByRiskText = Charting.Localization2.TranslateInLocale("panel.accounts.accountDetails.RiskManagement.TradingStatus.Disabled by risk rules", locale);
            AccountStatusText.currentLocale = locale;
        }

        public static  string GetTradeStatusText(com.TalnoNor.Trading.cache.Account account)
        {
            string t = Charting.Localization2.CurrentLocale;
            if (t != AccountStatusText.currentLocale)
            {
                AccountStatusText.LoadLocalizedTexts(t);
            }
            // An unknown status or reason gives an empty string instead of a missing-key
            // exception.
            string text = AccountStatusText.statusTexts.TryGetValue(account.AccountTradeStatus, out text) ? text : string.Empty;
            string text2 = AccountStatusText.reasonTexts.TryGetValue(account.StopTradingReason, out text2) ? text2 : string.Empty;
            // Only a disabled account combines texts. Status text A with reason text B gives "A :
            // B". With no status text, the reason stands alone. When the reason equals the text of
            // RiskStatusReason.None, the disabled-by-risk text replaces the status.
            if (account.AccountTradeStatus == TradingStatus.Disabled)
            {
                if (string.IsNullOrEmpty(text))
                {
                    text = text2;
                }
                else if (text2 != AccountStatusText.reasonTexts[RiskStatusReason.None])
                {
                    text = text + " : " + text2;
                }
                else
                {
                    text = AccountStatusText.disabledByRiskText;
                }
            }
            return text;
        }

        /// <summary>
        /// Without a provider or without an account, returns a new empty dictionary.
        /// </summary>
        public static  Dictionary<string, string> GetAccountInfo(com.TalnoNor.Trading.cache.Account account, string assetName = null)
        {
            if (AccountStatusText.accountInfoProvider != null && account != null)
            {
                return AccountStatusText.accountInfoProvider(account, assetName);
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Replaces any earlier provider; passing null makes GetAccountInfo return empty
        /// dictionaries.
        /// </summary>
        public static  void SetAccountInfoProvider(Func<com.TalnoNor.Trading.cache.Account, string, Dictionary<string, string>> func)
        {
            AccountStatusText.accountInfoProvider = func;
        }

        private static Dictionary<TradingStatus, string> statusTexts = new Dictionary<TradingStatus, string>();

        private static Dictionary<RiskStatusReason, string> reasonTexts = new Dictionary<RiskStatusReason, string>();

        private static string disabledByRiskText;

        /// <summary>
        /// Null until the first load, so the first status request loads texts unless the current
        /// locale is itself null.
        /// </summary>
        private static string currentLocale;

        private static Func<com.TalnoNor.Trading.cache.Account, string, Dictionary<string, string>> accountInfoProvider;
    }
}
