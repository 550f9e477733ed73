/*
 * Holds a named text with translations keyed by language code and picks the one that matches
 * Charting.Localization2.CurrentLocale. LocalizedName takes the ShortText of the first matching
 * translation, and GetLocalizedText takes its Text. If no translation matches, or the text is
 * null, they fall back to the stored localized name or to Name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Trading.Orders
{
    public class LocalizedText
    {
        private string _name;
        private string _localizedName;
        private string _summary;
        private byte _priority;

        /// <summary>
        /// Starts empty, so both lookups fall back until translations are added. Setting
        /// Translations to null makes both lookups throw, because FirstOrDefault rejects a null
        /// source.
        /// </summary>
        private List<Translation> _translations =
            new List<Translation>();

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public string LocalizedName
        {
            // A value set here is returned only when no translation matches the current locale, or
            // when the matching one has no ShortText.
            get => Translations.FirstOrDefault(x => x.LanguageCode == global::Charting.Localization2.CurrentLocale)?.ShortText ?? _localizedName;
            set => _localizedName = value;
        }

        public string Summary
        {
            get => _summary;
            set => _summary = value;
        }

        public byte Priority
        {
            get => _priority;
            set => _priority = value;
        }

        public List<Translation> Translations
        {
            get => _translations;
            set => _translations = value;
        }

        public string GetLocalizedText()
        {
            return Translations.FirstOrDefault(x => x.LanguageCode == global::Charting.Localization2.CurrentLocale)?.Text ?? Name;
        }
    }

    public class Translation
    {
        private string _languageCode;
        private string _text;
        private string _shortText;

        public string LanguageCode
        {
            get => _languageCode;
            set => _languageCode = value;
        }

        public string Text
        {
            get => _text;
            set => _text = value;
        }

        public string ShortText
        {
            get => _shortText;
            set => _shortText = value;
        }
    }
}
