/*
 * Keeps one Hashtable of key-to-text translations per locale and resolves keys against the current
 * locale, then English, then the key itself. Tables are filled lazily from embedded
 * "application_<locale>.properties" resources, then from any LanguageFile registered for that
 * locale, whose entries override the embedded ones. The static constructor also fills a cache of
 * images and icons from Resources.dll and from the resources folder, and GetBitmap and GetIcon
 * check it before BrandingManager rules and ResourceLoader. A LanguageFile must be registered
 * before its locale loads for its words to be merged, or ReloadLanguages must be called
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Charting
{
	public class Localization2
	{
		protected Localization2()
		{
		}

		/// <summary>
		/// When true, Translate and TranslateIn return "[key]" or "NO KEY: [key]" through
		/// TryGetKeyMarker instead of the text.
		/// </summary>
		private static bool keyMarkersEnabled;

		public static bool KeyMarkersEnabled
		{
			get
			{
				return Localization2.keyMarkersEnabled;
			}
			set
			{
				Localization2.keyMarkersEnabled = value;
			}
		}

		public const string AdditionalPropertyPrefix = "AdditionalProperty";

		public const string UseLanguageAliases = "useLanguageAliases";

		/// <summary>
		/// Holds the Utils.aaca value for which loginLogoCache was built; GetBitmapFromResource
		/// rebuilds the cached logo when that value changes.
		/// </summary>
		private static string loginLogoKey;

		private static Bitmap loginLogoCache;

		public const string LocaleEnglish = "en";

		public const string LocaleGerman = "de";

		public const string LocaleFrench = "fr";

		public const string LocaleFinnish = "fi";

		public const string LocalePolish = "pl";

		public const string LocalePortuguese = "pt";

		public const string LocaleTurkish = "tr";

		public const string LocaleRussian = "ru";

		public const string LocaleJapanese = "ja";

		public const string LocaleChineseSimplified = "zh_sm";

		public const string LocaleChineseTraditional = "zh_tr";

		public const string LocaleKorean = "ko";

		public const string LocaleArabic = "ar";

		public const string LocaleSpanish = "es";

		public const string LocaleHebrew = "he";

		/// <summary>
		/// IsHiddenLocale treats any key whose English text equals this marker as hidden, which
		/// hides languages and also switches on ApplyValidityAliases in LoadLocale.
		/// </summary>
		public const string HiddenLocaleMarker = "#hidden#";

		/// <summary>
		/// Parallel to localeCodes, so index i of one array belongs to index i of the other; a new
		/// built-in language must go into both arrays at the same position.
		/// </summary>
		private static string[] languageNames;

		private static string[] localeCodes;

		/// <summary>
		/// Maps a locale code to its synchronized table of key-to-text entries; LoadLocale adds an
		/// entry before reading, so a locale whose resource is missing keeps an empty table and is
		/// never read again.
		/// </summary>
		public static Hashtable LocaleTables;

		private static string currentLocale;

		/// <summary>
		/// Maps a key worded with TIF to the key worded with validity whose text
		/// ApplyValidityAliases copies into it.
		/// </summary>
		private static Dictionary<string, string> validityKeyAliases;

		/// <summary>
		/// Keyed by locale code; RegisterLanguage replaces any earlier file for the same locale.
		/// </summary>
		private static Dictionary<string, LanguageFile> languageFiles;

		/// <summary>
		/// Maps a dotted resource name such as "resources.icons.a.png" to a loaded Image or Icon.
		/// </summary>
		private static Hashtable resourceCache;

		private const string ResourcesDllName = "Resources.dll";

		/// <summary>
		/// The three loaders are set together by SetImageLoaders and stay null until that call.
		/// </summary>
		private static Func<string, Size, Image> imageOrSvgLoader;

		private static Func<string, Bitmap> svgBitmapLoader;

		private static Func<string, Size, Bitmap> svgBitmapLoader2;

		/// <summary>
		/// Returns the entry assembly's directory with "\DefaultWorkspaces\" appended, trailing
		/// backslash included, for example "C:\App\DefaultWorkspaces\".
		/// </summary>
		public static string DefaultWorkspacesPath
		{
			get
			{
				string text = "DefaultWorkspaces";
				return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + text + "\\";
			}
		}

		/// <summary>
		/// GetEntryAssembly returns null when the process was not started from a managed
		/// executable, so the directory of this assembly is used instead.
		/// </summary>
		private static string ApplicationDirectory
		{
			get
			{
				if (Assembly.GetEntryAssembly() == null)
				{
					return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				}
				return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
			}
		}

		/// <summary>
		/// Recursively loads every .ico, .gif, .png or .bmp file under the "resources" folder into
		/// resourceCache; the extension is lowercased first, so ".PNG" matches too. A null list
		/// loads all of them, while a list loads only the names it contains.
		/// </summary>
		private static void LoadResourceFiles(List<string> mainThreadFiles = null)
		{
			string rootDirectory = Localization2.ApplicationDirectory;
			// With no resources folder nothing is loaded, and ResourceLoader's bitmap cache is
			// left as it is.
			if (!Directory.Exists(rootDirectory + "\\resources"))
			{
				return;
			}
			List<string> imageExtensions = new List<string>
			{
				".ico",
				".gif",
				".png",
				".bmp"
			};
			string fileExtension;
			string fileName = "";
			string[] array = Directory.GetFiles(rootDirectory + "\\resources", "*.*", SearchOption.AllDirectories);
			for (int i = 0; i < array.Length; i++)
			{
				fileExtension = Path.GetExtension(array[i]).ToLower();
				if (imageExtensions.Contains(fileExtension))
				{
					// The key is the path relative to the application directory with separators
					// turned into dots, so "C:\App\resources\icons\a.png" becomes
					// "resources.icons.a.png".
					fileName = array[i].Replace(rootDirectory + "\\", "").Replace(Path.DirectorySeparatorChar, '.');
					if (mainThreadFiles == null || mainThreadFiles.Contains(fileName))
					{
						if (fileExtension == ".ico")
						{
							resourceCache[fileName] = new Icon(array[i]);
						}
						else
						{
							resourceCache[fileName] = Image.FromFile(array[i]);
						}
					}
				}
			}
			// Only a full scan clears ResourceLoader's bitmap cache; a partial load for named
			// files keeps it.
			if (mainThreadFiles == null)
			{
				ResourceLoading.ResourceLoader.ClearBitmapCache();
			}
		}

		/// <summary>
		/// Loads Resources.dll from the application directory by reflection, creates a
		/// ResourseDll.ResDll, lists its names with GetResourceNames and fetches each one with
		/// GetBmpByKey. Results that are not an Image are skipped. Any exception is logged and
		/// stops the loop, and entries added before it stay in the cache.
		/// </summary>
		private static void LoadResourcesDll()
		{
			string executingAssemblyLocation = Localization2.ApplicationDirectory;
			if (!File.Exists(Path.Combine(executingAssemblyLocation, "Resources.dll")))
			{
				return;
			}
			try
			{
				Type type = Assembly.LoadFile(Path.Combine(executingAssemblyLocation, "Resources.dll")).GetType("ResourseDll.ResDll");
				object obj = Activator.CreateInstance(type);
				MethodInfo method = type.GetMethod("GetResourceNames");
				MethodInfo method2 = type.GetMethod("GetBmpByKey");
				string text = type.Namespace;
				Image image = null;
				string[] array = method.Invoke(obj, null) as string[];
				for (int i = 0; i < array.Length; i++)
				{
					image = (method2.Invoke(obj, new object[]
					{
						array[i]
					}) as Image);
					if (image != null)
					{
						// Strips the type's namespace and the following dot, so
						// "ResourseDll.resources.logo.png" is stored as "resources.logo.png", the
						// same key form that LoadResourceFiles uses.
						string key = array[i].Substring(text.Length + 1);
						resourceCache[key] = image;
					}
				}
			}
			catch (Exception exception)
			{
				com.TalnoNor.Trading.util.Utils.LogException(exception);
			}
		}

		/// <summary>
		/// Returns null when this assembly has no manifest resource with that exact name.
		/// </summary>
		public static Stream GetResourceStreamByName(string resource)
		{
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
		}

		/// <summary>
		/// Creates the target directory, replaces any existing file and copies from the stream's
		/// current position to its end; the caller keeps ownership of resourceStream.
		/// </summary>
		public static void ExportResource(string exportPath, Stream resourceStream)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(exportPath));
			if (File.Exists(exportPath))
			{
				File.Delete(exportPath);
			}
			using (Stream destination = File.Create(exportPath))
			{
				resourceStream.CopyTo(destination);
			}
		}

		/// <summary>
		/// Shapes a locale's raw lines to match the English key set: lines whose key English lacks
		/// are removed, and English lines whose key the locale lacks are appended. For example,
		/// with de lines "a=x" and "z=y" and en lines "a=1" and "b=2", the result is "a=x" followed
		/// by "b=2". A locale without a resource ends up with all English lines.
		/// </summary>
		public static List<string> MergeLocaleLines(string p)
		{
			List<string> list = Localization2.ReadLocaleLines(p);
			if (p == "en")
			{
				return list;
			}
			List<string> list2 = Localization2.ReadLocaleLines("en");
			Localization2.GetMissingLines(list, list2).ForEach(delegate(string x)
			{
				list.Remove(x);
			});
			list.AddRange(Localization2.GetMissingLines(list2, list));
			return list;
		}

		/// <summary>
		/// Returns the non-empty lines of firstLocal whose key, the text before the first '=',
		/// appears on no non-empty line of secondLocal. A line without '=' uses the whole line as
		/// its key.
		/// </summary>
		private static List<string> GetMissingLines(List<string> firstLocal, List<string> secondLocal)
		{
			List<string> ret = new List<string>();
			foreach (string item in firstLocal)
			{
				if (!string.IsNullOrEmpty(item))
				{
					string item2 = item.Split('=')[0];
					bool flag = false;
					using (List<string>.Enumerator enumerator2 = secondLocal.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							string item3 = enumerator2.Current;
							if (!string.IsNullOrEmpty(item3))
							{
								string otherKey = item3.Split('=')[0];
								if (item2 == otherKey)
								{
									flag = true;
									break;
								}
							}
						}
					}
					if (!flag)
					{
						ret.Add(item);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the raw lines, blank and comment lines included. The list is empty when the
		/// resource does not exist and null when reading throws.
		/// </summary>
		private static List<string> ReadLocaleLines(string p)
		{
			string value;
			Stream stream = null;
			try
			{
				List<string> result = new List<string>();
				stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("com.TalnoNor.Trading.properties.application_" + p + ".properties");
				if (stream != null)
				{
					StreamReader streamReader = new StreamReader(stream);
					using (streamReader)
					{
						value = null;
						while ((value = streamReader.ReadLine()) != null)
						{
							result.Add(value);
						}
					}
				}
				return result;
			}
			catch
			{
				return null;
			}
		}

		public static void SetImageLoaders(Func<string, Size, Image> loadImageOrSVG, Func<string, Bitmap> loadBitmapFromSVG, Func<string, Size, Bitmap> loadBitmapFromSVG2)
		{
			Localization2.ImageOrSvgLoader = loadImageOrSVG;
			Localization2.SvgBitmapLoader = loadBitmapFromSVG;
			Localization2.SvgBitmapLoader2 = loadBitmapFromSVG2;
		}

		public static Func<string, Size, Image> ImageOrSvgLoader
		{
			get
			{
				return Localization2.imageOrSvgLoader;
			}
			private set
			{
				Localization2.imageOrSvgLoader = value;
			}
		}

		public static Func<string, Bitmap> SvgBitmapLoader
		{
			get
			{
				return Localization2.svgBitmapLoader;
			}
			private set
			{
				Localization2.svgBitmapLoader = value;
			}
		}

		public static Func<string, Size, Bitmap> SvgBitmapLoader2
		{
			get
			{
				return Localization2.svgBitmapLoader2;
			}
			private set
			{
				Localization2.svgBitmapLoader2 = value;
			}
		}

		public static bool IsRightToLeft()
		{
			return Localization2.CurrentLocale == "ar" || Localization2.CurrentLocale == "he";
		}

		/// <summary>
		/// Returns null both when GetIcon throws and when it finds nothing.
		/// </summary>
		public static Icon TryGetIcon(string name)
		{
			try
			{
				return Localization2.GetIcon(name);
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Looks in resourceCache first and falls back to GetBitmapFromResource when the name is
		/// missing or holds another type.
		/// </summary>
		public static Bitmap GetBitmap(string name)
		{
			if (Localization2.resourceCache.Contains(name))
			{
				object obj = Localization2.resourceCache[name];
				if (obj is Image)
				{
					// A cached image is cloned so that a caller who disposes or edits the result
					// leaves the cached copy untouched; a cached icon yields a new bitmap on each
					// call.
					return (Bitmap)((Image)((Bitmap)obj).Clone());
				}
				if (obj is Icon)
				{
					return ((Icon)obj).ToBitmap();
				}
			}
			return Localization2.GetBitmapFromResource(name);
		}

		/// <summary>
		/// A cached Icon is returned as the same instance held in the cache, not as a copy. An
		/// Image stored under the name is ignored here, and the lookup goes on to BrandingManager
		/// rules and then ResourceLoader.
		/// </summary>
		public static Icon GetIcon(string name)
		{
			if (Localization2.resourceCache.Contains(name))
			{
				Icon icon = Localization2.resourceCache[name] as Icon;
				if (icon != null)
				{
					return icon;
				}
			}
			return (TradeHistory.BrandingManager.FindRuleValue(name) as Icon) ?? ResourceLoading.ResourceLoader.GetIcon(name);
		}

		/// <summary>
		/// Prefers a Bitmap from BrandingManager's rules and otherwise asks ResourceLoader.
		/// </summary>
		public static Bitmap GetBitmapFromResource(string name)
		{
			Bitmap bitmap = TradeHistory.BrandingManager.FindRuleValue(name) as Bitmap;
			// The login logo is the one special case: it is transformed once per Utils.aaca value
			// from a clone of the rule bitmap, and later calls return the same cached bitmap. This
			// happens only when a rule bitmap exists.
			if (bitmap != null && name == "resources.whitelabel.loginlogo.bmp" && !string.IsNullOrEmpty(com.TalnoNor.Trading.util.Utils.aaca))
			{
				if (Localization2.loginLogoKey != com.TalnoNor.Trading.util.Utils.aaca)
				{
					Localization2.loginLogoKey = com.TalnoNor.Trading.util.Utils.aaca;
					Localization2.loginLogoCache = com.TalnoNor.Trading.util.Utils.BitmapTransformer((Bitmap)bitmap.Clone());
				}
				return Localization2.loginLogoCache;
			}
			if (bitmap == null)
			{
				return ResourceLoading.ResourceLoader.GetBitmap(name);
			}
			return bitmap;
		}

		public static Stream GetResourceStream(string name)
		{
			return ResourceLoading.ResourceLoader.GetStream(name);
		}

		/// <summary>
		/// Maps the two Chinese codes to .NET culture names and passes every other code through
		/// unchanged, so "de" stays "de".
		/// </summary>
		private static string ToCultureName(string clientLang)
		{
			switch (clientLang)
			{
			case "zh_sm":
				return "zh-CN";
			case "zh_tr":
				return "zh-Hant";
			default:
				return clientLang;
			}
		}

		public static CultureInfo GetCulture()
		{
			try
			{
				// Falls back to the current thread culture when the name is not a known culture,
				// because CreateSpecificCulture throws. A neutral culture's clone would keep the cached
				// culture's read-only formats, so the locale's specific culture is taken.
				CultureInfo culture = CultureInfo.CreateSpecificCulture(Localization2.ToCultureName(Localization2.CurrentLocale));
				CultureInfo result;
				if (culture == null)
				{
					result = null;
				}
				else
				{
					// Cloned so that callers that change the result leave the locale's culture as it is.
					result = (culture.Clone() as CultureInfo);
				}
				return result;
			}
			catch
			{
				// The failure is only logged; the caller still gets a culture, a clone of the
				// thread's current one.
				com.TalnoNor.Trading.util.Utils.Log("Language wasn't determined", new object[0]);
			}
			CultureInfo currentCulture = CultureInfo.CurrentCulture;
			CultureInfo result2;
			if (currentCulture == null)
			{
				result2 = null;
			}
			else
			{
				result2 = (currentCulture.Clone() as CultureInfo);
			}
			return result2;
		}

		/// <summary>
		/// For each visible locale, the display name comes from a registered LanguageFile if there
		/// is one, otherwise from languageNames at that code's index in localeCodes. Names for
		/// which IsHiddenLocale is true are then dropped.
		/// </summary>
		private static string[] GetVisibleLanguageNames()
		{
			ArrayList arrayList = new ArrayList(Localization2.localeCodes);
			string[] supportedLanguages = Localization2.GetVisibleLocales();
			string[] array = new string[supportedLanguages.Length];
			for (int i = 0; i < supportedLanguages.Length; i++)
			{
				if (Localization2.languageFiles.ContainsKey(supportedLanguages[i]))
				{
					array[i] = Localization2.languageFiles[supportedLanguages[i]].LanguageName;
				}
				else
				{
					// Locales that are not built in come into GetVisibleLocales only from
					// languageFiles, so this branch only sees built-in codes and IndexOf finds
					// them.
					array[i] = Localization2.languageNames[arrayList.IndexOf(supportedLanguages[i])];
				}
			}
			List<string> list = new List<string>();
			for (int j = 0; j < array.Length; j++)
			{
				if (!Localization2.IsHiddenLocale(array[j]))
				{
					list.Add(array[j]);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Starts with the built-in codes in their order and appends registered locales that are
		/// not built in. Built-in codes whose built-in name is hidden are then dropped; for
		/// example, an English entry "Suomi=#hidden#" removes "fi". Registered-only locales have no
		/// built-in name and are always kept.
		/// </summary>
		public static string[] GetVisibleLocales()
		{
			List<string> list = new List<string>(Localization2.localeCodes);
			foreach (LanguageFile current in Localization2.languageFiles.Values)
			{
				if (!list.Contains(current.Locale))
				{
					list.Add(current.Locale);
				}
			}
			List<string> list2 = new List<string>();
			for (int i = 0; i < list.Count; i++)
			{
				string languageName = null;
				for (int j = 0; j < Localization2.localeCodes.Length; j++)
				{
					if (Localization2.localeCodes[j] == list[i])
					{
						languageName = Localization2.languageNames[j];
						break;
					}
				}
				// An empty name here means a registered locale that is not built in, and it is
				// kept without a hidden check.
				if (string.IsNullOrEmpty(languageName) || !Localization2.IsHiddenLocale(languageName))
				{
					list2.Add(list[i]);
				}
			}
			return list2.ToArray();
		}

		public static Stream OpenLocaleStream(string locale)
		{
			return Assembly.GetExecutingAssembly().GetManifestResourceStream("com.TalnoNor.Trading.properties.application_" + locale + ".properties");
		}

		public static string CurrentLocale
		{
			get
			{
				return Localization2.currentLocale;
			}
			set
			{
				// LoadLocale runs before the assignment, so the new locale's table exists by the
				// time it becomes current.
				string text = value;
				Localization2.LoadLocale(text);
				if (text != null)
				{
					Localization2.currentLocale = text;
					// The callback runs after the assignment, so IsComplexScriptLocale already
					// reports the new locale.
					com.TalnoNor.Trading.util.Utils.BoolCallback?.Invoke(Localization2.IsComplexScriptLocale);
				}
			}
		}

		public static bool IsComplexScriptLocale
		{
			get
			{
				return Localization2.CurrentLocale == "ja" || Localization2.CurrentLocale == "zh_sm" || Localization2.CurrentLocale == "zh_tr" || Localization2.CurrentLocale == "ko" || Localization2.CurrentLocale == "ar" || Localization2.CurrentLocale == "he";
			}
		}

		/// <summary>
		/// Returns false and writes nothing when the key resolves to itself in `locale` and in
		/// English, that is, when it has no translation. Otherwise the value goes into the current
		/// locale's table, not into the table of `locale`.
		/// </summary>
		internal static bool AddTranslation(string key, string value, string locale = "en")
		{
			if (Localization2.TranslateIn(key, locale) == key)
			{
				return false;
			}
			(Localization2.LocaleTables[Localization2.CurrentLocale] as Hashtable)[key] = value;
			return true;
		}

		/// <summary>
		/// Reverse lookup in the current locale's table only, found by a linear scan. When several
		/// keys share the text, whichever Hashtable enumerates first wins. Returns the input when
		/// nothing matches or the table is not loaded.
		/// </summary>
		public static string FindKeyByValue(string name)
		{
			Hashtable hashtable = Localization2.LocaleTables[Localization2.CurrentLocale] as Hashtable;
			if (hashtable != null)
			{
				foreach (object obj in hashtable.Keys)
				{
					if ((string)hashtable[obj] == name)
					{
						return obj.ToString();
					}
				}
			}
			return name;
		}

		public static bool HasKeyInCurrentLocale(string name)
		{
			return Localization2.HasKeyInLocale(name, Localization2.CurrentLocale);
		}

		/// <summary>
		/// Does not load the locale, so it returns false for a locale that has not been loaded yet.
		/// </summary>
		public static bool HasKeyInLocale(string name, string specificLocale)
		{
			return Localization2.LocaleTables[specificLocale] != null && ((Hashtable)Localization2.LocaleTables[specificLocale]).ContainsKey(name);
		}

		public static bool HasKeyInEnglish(string name)
		{
			return Localization2.HasKeyInLocale(name, "en");
		}

		public static bool HasKey(string name)
		{
			return Localization2.HasKeyInCurrentLocale(name) || Localization2.HasKeyInEnglish(name);
		}

		/// <summary>
		/// For example, "menu.file" gives "[menu.file]" when the current locale or English has the
		/// key, and "NO KEY: [menu.file]" otherwise.
		/// </summary>
		private static bool TryGetKeyMarker(string key, out string res)
		{
			if (Localization2.KeyMarkersEnabled)
			{
				res = ((Localization2.HasKey(key) ? "[" : "NO KEY: [") + key + "]");
				return true;
			}
			res = null;
			return false;
		}

		/// <summary>
		/// Returns the current locale's text, then the English text, and otherwise the key itself.
		/// A null name passes through unless key markers are on.
		/// </summary>
		public static string Translate(string name)
		{
			string result;
			if (Localization2.TryGetKeyMarker(name, out result))
			{
				return result;
			}
			if (name == null)
			{
				return name;
			}
			// Loads the current locale on first use in case CurrentLocale has not been set through
			// its setter.
			if (Localization2.LocaleTables[Localization2.CurrentLocale] == null)
			{
				Localization2.LoadLocale(Localization2.CurrentLocale);
			}
			string text = (string)((Hashtable)Localization2.LocaleTables[Localization2.CurrentLocale])[name];
			if (text == null)
			{
				if (Localization2.LocaleTables["en"] == null)
				{
					Localization2.LoadLocale("en");
				}
				text = (string)((Hashtable)Localization2.LocaleTables["en"])[name];
				if (text == null)
				{
					return name;
				}
			}
			// "%%" stands for a paragraph break, so "Saved%%Restart" becomes "Saved" and "Restart"
			// separated by two newlines. An entry with an empty value returns "" rather than
			// falling back.
			if (text.IndexOf("%%") > -1)
			{
				text = text.Replace("%%", "\n\n");
			}
			return text;
		}

		/// <summary>
		/// Works like Translate for an explicit locale, but a null name returns null before the key
		/// marker check, and an empty locale defers to Translate.
		/// </summary>
		public static string TranslateIn(string name, string lang)
		{
			if (name == null)
			{
				return null;
			}
			string result;
			if (Localization2.TryGetKeyMarker(name, out result))
			{
				return result;
			}
			if (string.IsNullOrEmpty(lang))
			{
				return Localization2.Translate(name);
			}
			if (Localization2.LocaleTables[lang] == null)
			{
				Localization2.LoadLocale(lang);
			}
			string text = (string)((Hashtable)Localization2.LocaleTables[lang])[name];
			if (text == null)
			{
				if (Localization2.LocaleTables["en"] == null)
				{
					Localization2.LoadLocale("en");
				}
				text = (string)((Hashtable)Localization2.LocaleTables["en"])[name];
				if (text == null)
				{
					return name;
				}
			}
			if (text.IndexOf("%%") > -1)
			{
				text = text.Replace("%%", "\n\n");
			}
			return text;
		}

		public static string TranslateProperty(string key)
		{
			string text = Localization2.Translate("AdditionalProperty." + key);
			if (!(text == "AdditionalProperty." + key))
			{
				return text;
			}
			return Localization2.Translate(key);
		}

		/// <summary>
		/// Fills numbered placeholders in the translated text and returns the name itself when the
		/// translation is null.
		/// </summary>
		public static string TranslateWithParams(string name, string[] paramsRenamed, string locale = null)
		{
			string text = string.IsNullOrEmpty(locale) ? Localization2.Translate(name) : Localization2.TranslateIn(name, locale);
			if (text != null)
			{
				// Placeholders count from 0 when the text contains "{0}" and from 1 otherwise. For
				// example, "From {1} to {2}" with "a" and "b" gives "From a to b".
				int num = text.Contains("{0}") ? 0 : 1;
				for (int i = 0; i < paramsRenamed.Length; i++)
				{
					text = text.Replace("{" + (i + num) + "}", paramsRenamed[i]);
				}
				// Removes up to ten further placeholders past the supplied ones, so unused slots
				// do not show; with two parameters and 1-based numbering, "{3}" through "{12}"
				// become empty.
				for (int j = paramsRenamed.Length; j < paramsRenamed.Length + 10; j++)
				{
					text = text.Replace("{" + (j + num) + "}", "");
				}
			}
			else
			{
				text = name;
			}
			return text;
		}

		public static string TranslateInLocale(string name, string param)
		{
			return Localization2.TranslateIn(name, param);
		}

		public static string GetLanguageDisplayName(string loc)
		{
			string[] array = Localization2.GetVisibleLanguageNames();
			string[] array2 = Localization2.GetVisibleLocales();
			// Walks the entries that both visible arrays have.
			for (int i = 0; i < array2.Length && i < array.Length; i++)
			{
				if (array2[i] == loc)
				{
					return array[i];
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Accepts any key, not only a language name, and checks only the English text against the
		/// marker; with key markers on it is never true.
		/// </summary>
		public static bool IsHiddenLocale(string name)
		{
			return Localization2.TranslateIn(name, "en") == "#hidden#";
		}

		/// <summary>
		/// Skips the write when the key already resolves to the value, also when that value comes
		/// from the English fallback, so a locale-specific entry equal to English is not stored.
		/// </summary>
		public static void SetTranslation(string locale, string key, string value)
		{
			if (Localization2.TranslateIn(key, locale) == value)
			{
				return;
			}
			((Hashtable)Localization2.LocaleTables[locale])[key] = value;
		}

		/// <summary>
		/// Overwrites each TIF-worded key that exists in the table with the text of its
		/// validity-worded key, so "property.TIF" takes the text of "property.Validity". No keys
		/// are added.
		/// </summary>
		private static void ApplyValidityAliases(string locale)
		{
			if (!Localization2.LocaleTables.ContainsKey(locale))
			{
				return;
			}
			Hashtable hashtable = (Hashtable)Localization2.LocaleTables[locale];
			foreach (KeyValuePair<string, string> current in Localization2.validityKeyAliases)
			{
				// For English only the TIF key has to exist; any other locale also needs the
				// validity key, so that it does not take an English fallback.
				if ((!(locale != "en") || hashtable.ContainsKey(current.Value)) && hashtable.ContainsKey(current.Key))
				{
					hashtable[current.Key] = Localization2.TranslateIn(current.Value.ToString(), locale);
				}
			}
		}

		/// <summary>
		/// Does nothing when the locale already has a table, so it is loaded once.
		/// </summary>
		public static void LoadLocale(string locale)
		{
			if (Localization2.LocaleTables[locale] != null)
			{
				return;
			}
			// The table is registered before any reading because IsHiddenLocale below loads "en".
			// While "en" itself is loading, that call finds the table and does not recurse.
			Hashtable hashtable = Hashtable.Synchronized(new Hashtable());
			Localization2.LocaleTables[locale] = hashtable;
			Stream stream = null;
			try
			{
				stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("com.TalnoNor.Trading.properties.application_" + locale + ".properties");
				if (stream != null)
				{
					using (StreamReader streamReader = new StreamReader(stream))
					for (string text = null; ((text = streamReader.ReadLine()) != null);)
					{
						// Each line has trailing NUL characters trimmed and is split at '='. A
						// line without '=' is ignored. Everything after the first '=' is kept, so
						// "a=b=c" stores "b=c" under "a", and a literal "\n" in the value becomes
						// a newline.
						text = text.TrimEnd(new char[1]);
						string[] array = text.Split('=');
						if (array.Length == 2)
						{
							hashtable[array[0]] = array[1].Replace("\\n", "\n");
						}
						else if (array.Length > 2)
						{
							string text2 = array[1];
							for (int i = 2; i < array.Length; i++)
							{
								text2 = text2 + "=" + array[i];
							}
							hashtable[array[0]] = text2.Replace("\\n", "\n");
						}
					}
				}
			}
			catch
			{
			}
			// Errors in this pass are logged, unlike the silent pass above, and entries read here
			// overwrite earlier ones with the same key.
			try
			{
				Stream stream2 = Localization2.OpenLocaleStream(locale);
				if (stream2 != null && stream2 != stream)
				{
					using (StreamReader streamReader2 = new StreamReader(stream2))
					for (string text3 = null; ((text3 = streamReader2.ReadLine()) != null);)
					{
						text3 = text3.TrimEnd(new char[1]);
						string[] array2 = text3.Split('=');
						if (array2.Length == 2)
						{
							hashtable[array2[0]] = array2[1].Replace("\\n", "\n");
						}
						else if (array2.Length > 2)
						{
							string text4 = array2[1];
							for (int j = 2; j < array2.Length; j++)
							{
								text4 = text4 + "=" + array2[j];
							}
							hashtable[array2[0]] = text4.Replace("\\n", "\n");
						}
					}
				}
			}
			catch (Exception exception)
			{
				com.TalnoNor.Trading.util.Utils.LogException(exception, "Exception occured while trying to load locale from manifest.");
			}
			// Words from a registered file are merged after the embedded ones, so they win for any
			// key both contain.
			Localization2.LoadLocaleWords(locale, hashtable);
			// The aliases apply only when the English text of this key is the hidden marker.
			if (Localization2.IsHiddenLocale("AdditionalProperty.ChangeValidityToTIF"))
			{
				Localization2.ApplyValidityAliases(locale);
			}
		}

		/// <summary>
		/// Merges the decrypted content of the locale's registered file into the given table; a
		/// null table or an unregistered locale changes nothing. The hash is not checked here;
		/// ReloadLanguages verifies every file before it calls this.
		/// </summary>
		internal static void LoadLocaleWords(string locale, Hashtable words)
		{
			try
			{
				if (words == null)
				{
					return;
				}
				LanguageFile languageFile;
				if (Localization2.languageFiles.TryGetValue(locale, out languageFile))
				{
					Localization2.ParseLocaleWords(words, languageFile.ReadContent());
				}
			}
			catch (Exception exception)
			{
				com.TalnoNor.Trading.util.Utils.LogException(exception);
			}
		}

		private static void ParseLocaleWords(Hashtable words, string fileContent)
		{
			try
			{
				using (StringReader stringReader = new StringReader(fileContent))
				{
					for (string text = null; ((text = stringReader.ReadLine()) != null);)
					{
						text = text.TrimEnd(new char[1]);
						string[] array = text.Split('=');
						if (array.Length == 2)
						{
							words[array[0]] = array[1].Replace("\\n", "\n");
						}
						else if (array.Length > 2)
						{
							string text2 = array[1];
							for (int i = 2; i < array.Length; i++)
							{
								text2 = text2 + "=" + array[i];
							}
							words[array[0]] = text2.Replace("\\n", "\n");
						}
					}
				}
			}
			catch (Exception exception)
			{
				com.TalnoNor.Trading.util.Utils.LogException(exception);
			}
		}

		/// <summary>
		/// Returns true without work when no files are registered, and false without touching any
		/// table when a file fails verification. Otherwise it merges each registered file into the
		/// matching locale table that is already loaded.
		/// </summary>
		public static bool ReloadLanguages()
		{
			try
			{
				if (Localization2.languageFiles.Count == 0)
				{
					return true;
				}
				if (!Localization2.VerifyLanguageFiles())
				{
					return false;
				}
				if (Localization2.LocaleTables == null)
				{
					return true;
				}
				// The merge only adds or overwrites entries, so a key removed from a file keeps
				// its old text. Locales not loaded yet get their file's words when LoadLocale
				// runs.
				foreach (string current in Localization2.LocaleTables.Keys)
				{
					Hashtable words = (Hashtable)Localization2.LocaleTables[current];
					Localization2.LoadLocaleWords(current, words);
				}
			}
			catch (Exception exception)
			{
				com.TalnoNor.Trading.util.Utils.LogException(exception);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Stops at the first file whose hash does not match; an exception during the check, such
		/// as a missing file, counts as a failure. No registered files gives true.
		/// </summary>
		public static bool VerifyLanguageFiles()
		{
			foreach (LanguageFile current in Localization2.languageFiles.Values)
			{
				try
				{
					if (!current.VerifyHash())
					{
						com.TalnoNor.Trading.util.Utils.Log("Invalid hash for language file " + current.FilePath, new object[0]);
						return false;
					}
				}
				catch (Exception exception)
				{
					com.TalnoNor.Trading.util.Utils.LogException(exception);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// An already loaded table for this locale is not updated until ReloadLanguages runs; the
		/// locale also appears in GetVisibleLocales.
		/// </summary>
		public static void RegisterLanguage(LanguageFile languageInfo)
		{
			Localization2.languageFiles[languageInfo.Locale] = languageInfo;
		}

		/// <summary>
		/// Replaces each "$word", running up to the next space, with the translation of
		/// "AdditionalProperty.$word" when one exists, then passes the whole result through
		/// TranslateKey. If an exception occurs, the string as expanded so far is used.
		/// </summary>
		public static string ExpandDollarKeys(string str)
		{
			try
			{
				int num = 0;
				bool flag = false;
				while (str.IndexOf("$", num) > -1 && !flag)
				{
					int num2 = str.IndexOf("$", num);
					num = str.IndexOf(" ", num2);
					if (num < 0)
					{
						// With no space after the last '$', the key runs to the end of the
						// string. For example, "a $xy" yields the key "$xy".
						num = str.Length;
					}
					// The key keeps its '$', so in "Buy $qty now" the key is "$qty" and the lookup
					// is for "AdditionalProperty.$qty".
					string key = str.Substring(num2, num - num2);
					string text = Localization2.Translate("AdditionalProperty." + key);
					if (text == "AdditionalProperty." + key)
					{
						text = key;
					}
					string str2 = str.Substring(0, num2);
					string str3 = str.Substring(num, str.Length - num);
					string expanded = str2 + text + str3;
					// Stops when an empty key is found. The search resumes after the inserted
					// text, so an untranslated "$key" does not loop forever.
					flag = (num2 == num);
					str = expanded;
					num = num2 + text.Length;
				}
			}
			catch
			{
			}
			return Localization2.TranslateKey(str);
		}

		/// <summary>
		/// Keys that already start with "property" or "AdditionalProperty." are translated as they
		/// are. Otherwise "AdditionalProperty." plus the key is tried, then "property." plus the
		/// key, and finally the key itself is returned.
		/// </summary>
		public static string TranslateKey(string key)
		{
			if (key.StartsWith("property") || key.StartsWith("AdditionalProperty."))
			{
				return Localization2.Translate(key);
			}
			string text = Localization2.Translate("AdditionalProperty." + key);
			if (text != "AdditionalProperty." + key)
			{
				return text;
			}
			text = Localization2.Translate("property." + key);
			// A miss is detected by the returned text still starting with "property.", so a real
			// translation that begins that way also counts as missing.
			if (!text.StartsWith("property."))
			{
				return text;
			}
			return key;
		}

		/// <summary>
		/// Runs on first use of the class. The fields are set before the resource loads because
		/// both loading methods write into resourceCache. The DLL is loaded before the files, so a
		/// file on disk replaces a DLL image stored under the same name.
		/// </summary>
		static Localization2()
		{
			Localization2.keyMarkersEnabled = false;
			Localization2.loginLogoKey = null;
			Localization2.loginLogoCache = null;
			Localization2.languageNames = new string[]
			{
				"English",
				"Deutsch",
				"Français",
				"Suomi",
				"Polski",
				"Português",
				"Türkçe",
				"Русский",
				"日本語",
				"中文简体",
				"中文正體",
				"한글",
				"اللغة العربية",
				"Español",
				"עברית"
			};
			Localization2.localeCodes = new string[]
			{
				"en",
				"de",
				"fr",
				"fi",
				"pl",
				"pt",
				"tr",
				"ru",
				"ja",
				"zh_sm",
				"zh_tr",
				"ko",
				"ar",
				"es",
				"he"
			};
			Localization2.LocaleTables = new Hashtable();
			Localization2.currentLocale = "en";
			Localization2.validityKeyAliases = new Dictionary<string, string>
			{
				{
					"AdditionalProperty.Order TIF is forbidden by trade session",
					"AdditionalProperty.Order validity is forbidden by trade session"
				},
				{
					"AdditionalProperty.order_book_tif",
					"AdditionalProperty.order_book_validity"
				},
				{
					"AdditionalProperty.tif",
					"AdditionalProperty.validity"
				},
				{
					"AdditionalProperty.TIF",
					"AdditionalProperty.validity"
				},
				{
					"IsAllowedResponceReason.NotAllowedRouteOrderType",
					"IsAllowedResponceReason.NotAllowedRouteOrderType.Validity"
				},
				{
					"IsAllowedResponceReason.NotSupportedTIF",
					"IsAllowedResponceReason.NotSupportedValidity"
				},
				{
					"OptionBasketitem.TIF",
					"OptionBasketitem.Validity"
				},
				{
					"panel.BasketOrder.tif.descr",
					"panel.BasketOrder.Validity.descr"
				},
				{
					"panel.BasketOrder.tif",
					"panel.BasketOrder.Validity"
				},
				{
					"panel.newOrderEntry.tifPanel.descr",
					"panel.newOrderEntry.ValidityPanel.descr"
				},
				{
					"panel.newOrderEntry.tifPanel",
					"panel.newOrderEntry.ValidityPanel"
				},
				{
					"panel.OrderBook.TIF.descr",
					"panel.OrderBook.Validity.descr"
				},
				{
					"panel.OrderBook.TIF",
					"panel.OrderBook.Validity"
				},
				{
					"panel.orders.TIF.descr",
					"panel.orders.Validity.descr"
				},
				{
					"panel.orders.TIF",
					"panel.orders.Validity"
				},
				{
					"panel.tradingIdeasV2.AnalystOE.Errors.LifetimeTif",
					"panel.tradingIdeasV2.AnalystOE.Errors.LifetimeValidity"
				},
				{
					"panels.visualTrading.TIFnotSupport",
					"panels.visualTrading.ValiditynotSupport"
				},
				{
					"positions.reverseError",
					"positions.reverseError.Validity"
				},
				{
					"property.TIF_Limit_And_Stop_Limit",
					"property.Validity_Limit_And_Stop_Limit"
				},
				{
					"property.TIF_Stop",
					"property.Validity_Stop"
				},
				{
					"property.TIF",
					"property.Validity"
				},
				{
					"screen.modifyOrder.duration",
					"screen.modifyOrder.duration.Validity"
				},
				{
					"screen.modifyOrder.durationNumeric.ToolTip",
					"screen.modifyOrder.durationNumeric.Validity.ToolTip"
				},
				{
					"screen.portfolioKoef.TIF error",
					"screen.portfolioKoef.Validity error"
				},
				{
					"screen.portfolioKoef.TIF",
					"screen.portfolioKoef.Validity"
				}
			};
			Localization2.languageFiles = new Dictionary<string, LanguageFile>();
			Localization2.resourceCache = new Hashtable();
			Localization2.LoadResourcesDll();
			Localization2.LoadResourceFiles(null);
		}
	}
}
