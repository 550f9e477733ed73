/*
 * Maps the current UI locale to a region-qualified locale string and supplies the default theme
 * name.
 */
using System.Collections.Generic;

namespace Localization
{
    public class LocaleHelper
    {
        public static string ResolveLocale(List<string> AvailableLocales, char langSeparator)
        {
            // If CurrentLocale is in AvailableLocales, two-letter codes map to fixed regions, for
            // example "pt" to "pt_PT". Unlisted or unmapped codes give "en_GB". The underscore is
            // then replaced, so with '-' the result is "pt-PT".
            return (AvailableLocales.Contains(Charting.Localization2.CurrentLocale) ? ((Charting.Localization2.CurrentLocale == "de") ? "de_DE" : ((Charting.Localization2.CurrentLocale == "fr") ? "fr_FR" : ((Charting.Localization2.CurrentLocale == "pl") ? "pl_PL" : ((Charting.Localization2.CurrentLocale == "pt") ? "pt_PT" : ((Charting.Localization2.CurrentLocale == "tr") ? "tr_TR" : ((Charting.Localization2.CurrentLocale == "ru") ? "ru_RU" : ((Charting.Localization2.CurrentLocale == "ja") ? "ja_JP" : ((Charting.Localization2.CurrentLocale == "ko") ? "ko_KR" : ((Charting.Localization2.CurrentLocale == "ar") ? "ar_AE" : ((Charting.Localization2.CurrentLocale == "es") ? "es_US" : "en_GB")))))))))) : "en_GB").Replace('_', langSeparator);
        }

        public static string DefaultTheme()
        {
            return "night";
        }
    }
}
