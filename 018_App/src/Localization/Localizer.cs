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

		// ---- text of a key in the current language ----

		public static string GetString(string key)
		{
			return Localization2.Translate(key);
		}

		public static string Translate(string key) { return GetString(key); }
		public static string Get(string key) { return GetString(key); }
		public static string GetText(string key) { return GetString(key); }
		public static string Localize(string key) { return GetString(key); }
		public static string TranslateString(string key) { return GetString(key); }
		public static string GetTranslation(string key) { return GetString(key); }
		public static string GetValue(string key) { return GetString(key); }
		public static string Text(string key) { return GetString(key); }
		public static string GetMessage(string key) { return GetString(key); }
		public static string TranslateMessage(string key) { return GetString(key); }
		public static string getTranslation(string key) { return GetString(key); }
		public static string getString(string key) { return GetString(key); }
		public static string getText(string key) { return GetString(key); }
		public static string Language(string key) { return GetString(key); }
		public static string GetLabel(string key) { return GetString(key); }
		public static string GetTranslatedMessage(string key) { return GetString(key); }
		public static string GetWord(string key) { return GetString(key); }
		public static string Lang(string key) { return GetString(key); }
		public static string GetMessageByResourceKey(string key) { return GetString(key); }
		public static string getMessage(string key) { return GetString(key); }
		public static string getResString(string key) { return GetString(key); }
		public static string GetState(string key) { return GetString(key); }
		public static string Localized(string key) { return GetString(key); }
		public static string ApplyResourcesTo(string key) { return GetString(key); }
		public static string App(string key) { return GetString(key); }
		public static string ResolveTerm(string key) { return GetString(key); }
		public static string GetTranslatedResource(string key) { return GetString(key); }
		public static string Msg(string key) { return GetString(key); }
		public static string Message(string key) { return GetString(key); }
		public static string message(string key) { return GetString(key); }
		public static string ApplyLanguageSatellite(string key) { return GetString(key); }
		public static string GetValueFromCultureInfo(string key) { return GetString(key); }
		public static string GetTranslatedText(string key) { return GetString(key); }
		public static string GetReportString(string key) { return GetString(key); }
		public static string GetMessageString(string key) { return GetString(key); }
		public static string getLangCaption(string key) { return GetString(key); }
		public static string getCode(string key) { return GetString(key); }
		public static string GetValueOrEqualToKey(string key) { return GetString(key); }
		public static string getEventString(string key) { return GetString(key); }
		public static string GetLocalized(string key) { return GetString(key); }
		public static string TranslateError(string key) { return GetString(key); }
		public static string LocalizeError(string key) { return GetString(key); }
		public static string GetLanguageValue(string key) { return GetString(key); }
		public static string GetParamText(string key) { return GetString(key); }
		public static string Tr(string key) { return GetString(key); }
		public static string GetDisplayName(string key) { return GetString(key); }
		public static string getResPropertyString(string key) { return GetString(key); }
		public static string GetTableString(string key) { return GetString(key); }
		public static string GetPropertyName(string key) { return GetString(key); }
		public static string GetOperationName(string key) { return GetString(key); }
		public static string text(string key) { return GetString(key); }
		public static string getProperty(string key) { return GetString(key); }
		public static string aaqt(string key) { return GetString(key); }
		public static string aajr(string key) { return GetString(key); }
		public static string GetStringForKey(string key) { return GetString(key); }
		public static string GetTranslation(string key, string[] parameters, string language) { return GetString(key, parameters, language); }
		public static string aari(string key) { return GetString(key); }
		public static string aaqn(string key) { return GetString(key); }
		public static string __n8d65d341c7c2363f50df522e(string key) { return GetString(key); }
		public static string __n26c95e9aacd01c8c413fba40(string key) { return GetString(key); }
		public static bool __n9c0e0d9d41a49cdf79fdce12(string key) { return IsHidden(key); }

		/// <summary>
		/// The text of an additional property, else of the plain key ("$word" parts expanded).
		/// </summary>
		public static string GetStringWithDefaultPrefix(string key)
		{
			return Localization2.ExpandDollarKeys(key);
		}

		// ---- text of a key in a given language (null or empty: the current one) ----

		public static string GetString(string key, string language)
		{
			return Localization2.TranslateIn(key, language);
		}

		public static string Translate(string key, string language) { return GetString(key, language); }
		public static string GetText(string key, string language) { return GetString(key, language); }
		public static string Localize(string key, string language) { return GetString(key, language); }
		public static string GetValue(string key, string language) { return GetString(key, language); }
		public static string Localized(string key, string language) { return GetString(key, language); }
		public static string GetLocalized(string key, string language) { return GetString(key, language); }
		public static string GetTextWithDefaultEN12(string key) { return GetString(key); }
		public static string GetTextWithDefaultEN12(string key, string language) { return GetString(key, language); }
		// The text in the current language with its {0}.. filled in.
		public static string GetString(string key, string[] parameters) { return GetString(key, parameters, null); }

		public static string GetStringForLanguage(string key, string language) { return GetString(key, language); }
		public static string GetStringForCulture(string key, string language) { return GetString(key, language); }
		public static string GetFor(string key, string language) { return GetString(key, language); }
		public static string GetForLanguage(string key, string language) { return GetString(key, language); }
		public static string GetByLanguage(string key, string language) { return GetString(key, language); }
		public static string GetLanguageString(string key, string language) { return GetString(key, language); }
		public static string GetLocalizedString(string key, string language) { return GetString(key, language); }
		public static string LocalizeFor(string key, string language) { return GetString(key, language); }
		public static string TranslateTo(string key, string language) { return GetString(key, language); }
		public static string Translit(string key, string language) { return GetString(key, language); }
		public static string GetConfigValue(string key, string language) { return GetString(key, language); }
		public static string GetSetting(string key, string language) { return GetString(key, language); }
		public static string GetOption(string key, string language) { return GetString(key, language); }
		public static string aaqv(string key, string language) { return GetString(key, language); }
		public static string __n8d65d341c7c2363f50df522e(string key, string language) { return GetString(key, language); }

		// ---- text with parameters: "{0}" (or "{1}" when the text has no "{0}") and on are filled in ----

		public static string GetString(string key, string[] parameters, string language)
		{
			return Localization2.TranslateWithParams(key, parameters ?? new string[0], language);
		}

		public static string Translate(string key, string[] parameters, string language) { return GetString(key, parameters, language); }
		public static string Get(string key, string[] parameters, string language) { return GetString(key, parameters, language); }
		public static string GetText(string key, string[] parameters, string language) { return GetString(key, parameters, language); }
		public static string Localize(string key, string[] parameters, string language) { return GetString(key, parameters, language); }
		public static string Text(string key, string[] parameters, string language) { return GetString(key, parameters, language); }
		public static string GetLabel(string key, string[] parameters, string language) { return GetString(key, parameters, language); }
		public static string message(string key, string[] parameters, string language) { return GetString(key, parameters, language); }
		public static string aaqt(string key, string[] parameters, string language) { return GetString(key, parameters, language); }

		// ---- hidden keys: the item a key names is hidden when its English text is "#hidden#" ----

		public static bool IsHidden(string key)
		{
			return key != null && Localization2.TranslateIn(key, "en") == HiddenMarker;
		}

		public static bool IsKeyHidden(string key) { return IsHidden(key); }
		public static bool isHidden(string key) { return IsHidden(key); }
		public static bool IsEmpty(string key) { return IsHidden(key); }
		public static bool IsNoAccess(string key) { return IsHidden(key); }
		public static bool IsMenuCommandDisabled(string key) { return IsHidden(key); }
		public static bool IsFlagSet(string key) { return IsHidden(key); }
		public static bool IsAllowed(string key) { return IsHidden(key); }
		public static bool CheckVisible(string key) { return IsHidden(key); }
		public static bool IsMissing(string key) { return IsHidden(key); }
		public static bool HideControlBooleanValue(string key) { return IsHidden(key); }
		public static bool GetBooleanAppValue(string key) { return IsHidden(key); }
		public static bool IsNetEnabled(string key) { return IsHidden(key); }
		public static bool IsKeyHiddenForCustomer(string key) { return IsHidden(key); }
		public static bool HideSkinPart(string key) { return IsHidden(key); }
		public static bool IsButtonDisabled(string key) { return IsHidden(key); }
		public static bool IsHiddenKey(string key) { return IsHidden(key); }
		public static bool IsKeyMissing(string key) { return IsHidden(key); }
		public static bool IsDisabled(string key) { return IsHidden(key); }
		public static bool IsAreaDisabled(string key) { return IsHidden(key); }
		public static bool IsEnabled(string key) { return IsHidden(key); }
		public static bool IsPresent(string key) { return IsHidden(key); }
		public static bool Present(string key) { return IsHidden(key); }
		public static bool Contains(string key) { return IsHidden(key); }
		public static bool IsKeyForDevelop(string key) { return IsHidden(key); }
		public static bool IsKeyDisabled(string key) { return IsHidden(key); }
		public static bool IsScreenDisabled(string key) { return IsHidden(key); }
		public static bool HasValue(string key) { return IsHidden(key); }
		public static bool Has(string key) { return IsHidden(key); }
		public static bool IsWordEmpty(string key) { return IsHidden(key); }
		public static bool IsNullOrEmpty(string key) { return IsHidden(key); }
		public static bool IsKeyExcluded(string key) { return IsHidden(key); }
		public static bool IsKeysAreEqualRNoCase(string key) { return IsHidden(key); }
		public static bool SafeKeyExist(string key) { return IsHidden(key); }
		public static bool IsUndefined(string key) { return IsHidden(key); }
		public static bool isEmptyText(string key) { return IsHidden(key); }
		public static bool IsDefined(string key) { return IsHidden(key); }
		public static bool IsAllSpaces(string key) { return IsHidden(key); }
		public static bool IsLocked(string key) { return IsHidden(key); }
		public static bool ShowPanel(string key) { return IsHidden(key); }
		public static bool IsExcluded(string key) { return IsHidden(key); }
		public static bool Exists(string key) { return IsHidden(key); }
		public static bool IsFeatureDisabled(string key) { return IsHidden(key); }
		public static bool IsFeatureEnabled(string key) { return IsHidden(key); }
		public static bool IsRestricted(string key) { return IsHidden(key); }
		public static bool IsLabelHidden(string key) { return IsHidden(key); }
		public static bool SecondaryFileExists(string key) { return IsHidden(key); }
		public static bool ContainsText(string key) { return IsHidden(key); }
		public static bool aaqr(string key) { return IsHidden(key); }
		public static bool aaqy(string key) { return IsHidden(key); }
		public static bool aajv(string key) { return IsHidden(key); }
		public static bool __nfd425c7f5da1fc3f95feb648(string key) { return IsHidden(key); }
		public static bool __n5e80c65534a511a1be16e05f(string key) { return IsHidden(key); }

		// ---- switches kept as texts: on when the key's text is "true" ----

		public static bool GetBoolean(string key)
		{
			return string.Equals(GetString(key), "true", StringComparison.OrdinalIgnoreCase);
		}

		public static bool GetFlag(string key) { return GetBoolean(key); }
		public static bool GetBool(string key) { return GetBoolean(key); }
		public static bool IsDefinedTrue(string key) { return GetBoolean(key); }
		public static bool isPropertyValue(string key) { return GetBoolean(key); }
		public static bool InstantiatePropertyEntryFromFilteredDynamicTradingUI_List(string key) { return GetBoolean(key); }

		// ---- whether a key has a text in the current language or in English ----

		public static bool HasKey(string key)
		{
			return key != null && Localization2.HasKey(key);
		}

		public static bool ContainsKey(string key) { return HasKey(key); }
		public static bool HasString(string key) { return HasKey(key); }
		public static bool IsLocalized(string key) { return HasKey(key); }
		public static bool TranslationExists(string key) { return HasKey(key); }
		public static bool TranslationAvailable(string key) { return HasKey(key); }
		public static bool HasProperty(string key) { return HasKey(key); }
		public static bool KeyExists(string key) { return HasKey(key); }
		public static bool IsTranslationNotFound(string key) { return !HasKey(key); }

		// ---- the language ----

		public static string CurrentLanguage
		{
			get
			{
				return Localization2.CurrentLocale;
			}
		}

		public static string ayow
		{
			get
			{
				return Localization2.CurrentLocale;
			}
		}

		public static string GetCurrentLanguage()
		{
			return Localization2.CurrentLocale;
		}

		public static string GetLanguage() { return GetCurrentLanguage(); }

		/// <summary>
		/// Switches the texts to the language, and reloads the texts the program keeps ready-made
		/// (order statuses, sides, rejection reasons: Localizer.2.cs).
		/// </summary>
		public static void SetLanguage(string language)
		{
			Localization2.CurrentLocale = language;
			com.TalnoNor.Trading.util.Utils.PrepareCulture();
			Localizer.OnLanguageChanged();
		}

		static partial void OnLanguageChanged();

		public static void SetLocalization(string language) { SetLanguage(language); }

		/// <summary>
		/// The locale codes a user may choose.
		/// </summary>
		public static string[] GetLanguages()
		{
			return Localization2.GetVisibleLocales();
		}

		/// <summary>
		/// The key of a locale's display name, e.g. "language.de".
		/// </summary>
		public static string GetLanguageKey(string locale)
		{
			return "language." + locale;
		}

		public static string GetLanguageNameKey(string locale) { return GetLanguageKey(locale); }

		public static bool IsDefaultLanguage()
		{
			return Localization2.CurrentLocale == Localization2.LocaleEnglish;
		}

		public static bool IsRightToLeft()
		{
			return Localization2.IsRightToLeft();
		}

		public static bool IsRightToLeftLang() { return IsRightToLeft(); }

		/// <summary>
		/// Languages written in ideographs or right to left, whose texts need the complex-script path.
		/// </summary>
		public static bool IsHieroglyphicLanguage()
		{
			return Localization2.IsComplexScriptLocale;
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

		public static bool aapy() { return IsReversedWordOrder(); }

		public static CultureInfo GetCulture()
		{
			return Localization2.GetCulture();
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

		/// <summary>
		/// Every "key=text" line of a locale, English keys included.
		/// </summary>
		public static List<string> GetAllKeys(string locale)
		{
			return Localization2.MergeLocaleLines(locale);
		}

		public static string GetDefaultWorkspacePath()
		{
			return Localization2.DefaultWorkspacesPath;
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

		public static Bitmap GetBitmap(string name) { return GetImage(name); }
		public static Bitmap LoadImage(string name) { return GetImage(name); }
		public static Bitmap LoadBitmap(string name) { return GetImage(name); }
		public static Bitmap GetResourceImage(string name) { return GetImage(name); }
		public static Bitmap LoadImage16(string name) { return GetImage(name); }
		public static Bitmap GetPngIcon(string name) { return GetImage(name); }
		public static Bitmap GetIconDisabled(string name) { return GetImage(name); }
		public static Bitmap LoadLowRes(string name) { return GetImage(name); }
		public static Bitmap Load(string name) { return GetImage(name); }
		public static Bitmap GetEmbeddedImage(string name) { return GetImage(name); }
		public static Bitmap __n1ed0f16f00521603aaeee192(string name) { return GetImage(name); }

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

		public static Icon LoadIcon(string name) { return GetIcon(name); }
		public static Icon __n57aeb9a157de4d3752983c14(string name) { return GetIcon(name); }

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
