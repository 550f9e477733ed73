using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Charting;

namespace Localization
{
	/// <summary>
	/// The program's access to its translated texts, hidden keys and UI images. The tables are those of
	/// Localization2 (the application_LOCALE.properties resources and the registered language files);
	/// a key that no table holds comes back as the key itself. A key whose English text is "#hidden#"
	/// is hidden: the item it names is not shown. The lookups go by many names in the callers; each
	/// group below is one lookup.
	/// </summary>
	public partial class Localizer
	{
		public const string HiddenMarker = "#hidden#";

		private static Bitmap placeholder;

		private static Icon placeholderIcon;

		private static bool showAllKeys;

		protected Localizer()
		{
		}

		// ---- text with parameters: "{0}" (or "{1}" when the text has no "{0}") and on are filled in ----

		public static string GetString(string key, string[] parameters, string language)
		{
			return Localization2.TranslateWithParams(key, parameters ?? new string[0], language);
		}

		// ---- hidden keys: the item a key names is hidden when its English text is "#hidden#" ----

		public static bool IsHidden(string key)
		{
			return key != null && Localization2.TranslateIn(key, "en") == HiddenMarker;
		}

		// ---- switches kept as texts: on when the key's text is "true" ----

		public static bool GetBoolean(string key)
		{
			return string.Equals(Localization2.Translate(key), "true", StringComparison.OrdinalIgnoreCase);
		}

		// ---- whether a key has a text in the current language or in English ----

		public static bool HasKey(string key)
		{
			return key != null && Localization2.HasKey(key);
		}
		public static bool IsTranslationNotFound(string key) { return !HasKey(key); }

		// ---- the language ----

		/// <summary>
		/// Switches the texts to the language, and reloads the texts the program keeps ready-made
		/// (order statuses, sides, rejection reasons: Localizer.LanguageChanged.cs).
		/// </summary>
		public static void SetLanguage(string language)
		{
			Localization2.CurrentLocale = language;
			com.TalnoNor.Trading.util.Utils.PrepareCulture();
			Localizer.OnLanguageChanged();
		}

		static partial void OnLanguageChanged();

		/// <summary>
		/// The key of a locale's display name, e.g. "language.de".
		/// </summary>
		public static string GetLanguageKey(string locale)
		{
			return "language." + locale;
		}

		public static bool IsDefaultLanguage()
		{
			return Localization2.CurrentLocale == Localization2.LocaleEnglish;
		}

		public static bool IsStandardFontHeight()
		{
			return !Localization2.IsComplexScriptLocale;
		}

		/// <summary>
		/// Whether the language puts the count before the word it counts (e.g. "5 days" vs "days 5").
		/// </summary>
		public static bool IsReversedWordOrder()
		{
			string culture = Localization2.GetCulture().TwoLetterISOLanguageName;
			return culture == "ja" || culture == "zh" || culture == "ko";
		}

		// ---- the console's key view ----

		/// <summary>
		/// With the switch on, every lookup returns its key in brackets, so a screen shows its keys.
		/// </summary>
		public static void SetShowAllKeys(bool show)
		{
			Localizer.showAllKeys = show;
			Localization2.KeyMarkersEnabled = show;
		}

		public static bool IsShowingAllKeys()
		{
			return Localizer.showAllKeys;
		}

		// ---- images: missing ones are a blank (grey) placeholder ----

		public static Bitmap GetImage(string name)
		{
			Bitmap bitmap = null;
			try
			{
				bitmap = Localization2.GetBitmap(name);
			}
			catch (Exception exception)
			{
				com.TalnoNor.Trading.util.Utils.LogException(exception);
			}
			return bitmap ?? (Bitmap)Localizer.Placeholder.Clone();
		}

		public static Icon GetIcon(string name)
		{
			Icon icon = Localization2.TryGetIcon(name);
			if (icon == null)
			{
				if (Localizer.placeholderIcon == null)
				{
					Localizer.placeholderIcon = Icon.FromHandle(Localizer.Placeholder.GetHicon());
				}
				icon = Localizer.placeholderIcon;
			}
			return icon;
		}

		private static Bitmap Placeholder
		{
			get
			{
				if (Localizer.placeholder == null)
				{
					// A plain grey tile, so that an image-only control can be seen.
					Localizer.placeholder = new Bitmap(16, 16);
					using (Graphics graphics = Graphics.FromImage(Localizer.placeholder))
					{
						graphics.Clear(Color.Gray);
					}
				}
				return Localizer.placeholder;
			}
		}
	}
}
