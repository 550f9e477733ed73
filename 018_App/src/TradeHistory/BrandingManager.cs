/*
 * Loads and serves white-label branding rules, which are string key/value pairs. They are read
 * first from an encrypted local rules.xml, then refreshed on a background thread from a branding
 * server, and later by pushed vendor messages. Initialize reads proxy values, creates the shared
 * Instance and runs LoadLocalRules, which parses the rules, copies ini and layout files, registers
 * language files and turns image and icon file names into loaded objects; LoadAsync then starts
 * the server refresh that ends by raising Updated and Refreshed. Every rule source ends in
 * ApplyRules, which records raw values in appliedRules, updates ruleValues without replacing
 * loaded images by strings, and copies selected rules into static Utils properties. Server rules
 * for dealer and portfolio-management terminals are first copied back onto the generic NET keys
 * through the remap tables. Static helpers cache, hash and request branding files and rewrite the
 * connection list in program.ini.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using App.Alerts;
using App.Security;
using Charting;
using Charting2;
using Connections;
using Utilities;
using bll = Charting.ProxyIni;
using bln = Charting.SettingsTemplate;

namespace TradeHistory
{
	/// <summary>
	/// Instance state is the pair ruleValues (current values, with image and icon rules holding
	/// loaded objects) and appliedRules (raw values as received); static callers reach it through
	/// Instance.
	/// </summary>
	public class BrandingManager
	{
		/// <summary>
		/// Assigned only by Initialize, which puts a fresh object here on each call; before the
		/// first call it is null and FindRuleText, FindRuleValue and OnVendorMessage return without
		/// doing anything.
		/// </summary>
		public static BrandingManager Instance
		{
			get
			{
				return BrandingManager.instance;
			}
			private set
			{
				BrandingManager.instance = value;
			}
		}

		/// <summary>
		/// Holds the ProfileId reported by the last successful LoadFromServer; while it is null
		/// HandleVendorMessage accepts messages of any Mode, afterwards only those whose Mode
		/// equals it.
		/// </summary>
		public int? SessionTimeout
		{
			get
			{
				return this.sessionTimeout;
			}
			private set
			{
				this.sessionTimeout = value;
			}
		}

		/// <summary>
		/// Fed with the local rule dictionary once, inside LoadLocalRules after languages load;
		/// later server or vendor batches are not passed to it by this class.
		/// </summary>
		public BrandingNetPolicy Configuration
		{
			get
			{
				return this.configuration;
			}
			private set
			{
				this.configuration = value;
			}
		}

		/// <summary>
		/// Extracts the text of the first element whose tag starts with nodeName by plain string
		/// search, not an XML parser, and returns the empty string for null arguments, a missing
		/// tag or an out-of-range slice. Example: soapString "&lt;r&gt;&lt;Id&gt;5 &amp;lt;
		/// 6&lt;/Id&gt;&lt;/r&gt;" with nodeName "Id" gives "5 &lt; 6".
		/// </summary>
		public static string GetXmlNodeValue(string soapString, string nodeName)
		{
			if (soapString == null || nodeName == null)
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder(soapString);
			string result;
			try
			{
				// Matches on the prefix "<" + nodeName, so nodeName "Id" also matches a tag
				// "<IdList" if that comes first, and an opening tag with attributes still matches.
				int start = soapString.IndexOf("<" + nodeName);
				if (start >= 0)
				{
					// Moves to the '>' that closes the opening tag and then one past it. When '>'
					// is the last character the index is not advanced and the result is ">"
					// itself; when no '>' follows, the index becomes -1 and the method returns
					// empty.
					start = soapString.IndexOf('>', start);
					if (start != -1 && start < soapString.Length - 1)
					{
						start++;
					}
					if (start >= 0)
					{
						int end = soapString.IndexOf('<', start);
						// Takes the text up to the next '<', or to the end when none follows, so a
						// child element cuts the value off at its first tag.
						stringBuilder = new StringBuilder((end >= 0) ? stringBuilder.ToString(start, end - start) : stringBuilder.ToString(start, stringBuilder.Length - start));
						// Only these three entities are decoded; any other escape, such as &amp;,
						// stays in the result as written.
						stringBuilder = stringBuilder.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"");
						result = stringBuilder.ToString();
						return result;
					}
				}
				result = string.Empty;
			}
			catch (ArgumentOutOfRangeException)
			{
				// Inconsistent indexes in the slicing above end up here and give an empty result
				// instead of an exception for the caller.
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// HTML-encodes first and URL-encodes the result, so "a&lt;b" becomes "a&amp;lt;b" and then
		/// "a%26lt%3bb"; DecodeFromUrl undoes the two steps in reverse order.
		/// </summary>
		public static string EncodeForUrl(string message)
		{
			message = HttpUtility.HtmlEncode(message);
			return HttpUtility.UrlEncode(message);
		}

		/// <summary>
		/// Mirror of EncodeForUrl: URL-decoding first restores the HTML entities, which HtmlDecode
		/// then turns back into characters.
		/// </summary>
		public static string DecodeFromUrl(string message)
		{
			message = HttpUtility.UrlDecode(message);
			return HttpUtility.HtmlDecode(message);
		}

		public BrandingManager()
		{
		}

		/// <summary>
		/// Folds dealer-specific server keys onto the generic NET keys in place; for example a
		/// value under BRANDING_NET_DEALER_LOGO is also stored under BRANDING_NET_LOGO.
		/// </summary>
		public static void ApplyDealerRemap(Dictionary<string, object> htRules)
		{
			BrandingManager.RemapRules(htRules, BrandingManager.dealerRemap);
		}

		/// <summary>
		/// Same folding for portfolio-management keys; for example BRANDING_PM_SPLASH_SCREEN is
		/// copied to BRANDING_NET_SPLASH_SCREEN.
		/// </summary>
		public static void ApplyPmRemap(Dictionary<string, object> htRules)
		{
			BrandingManager.RemapRules(htRules, BrandingManager.pmRemap);
		}

		/// <summary>
		/// The remap tables map generic key to mode key, so they are inverted here to find the
		/// generic key from a mode key present in sourceDict. Mode keys stay in place and generic
		/// keys are overwritten. A null sourceDict is ignored.
		/// </summary>
		private static void RemapRules(Dictionary<string, object> sourceDict, Dictionary<string, string> remapDict)
		{
			if (sourceDict == null)
			{
				return;
			}
			// ToDictionary throws ArgumentException if two generic keys map to the same mode key,
			// so every value in dealerRemap and pmRemap must be unique; LoadFromServer turns such
			// an exception into a false result.
			var tmp = new
			{
				oldRulesToNewRulesList = remapDict.ToDictionary((KeyValuePair<string, string> g) => g.Value, (KeyValuePair<string, string> g) => g.Key)
			};
			// Matching entries are copied to a list first because the loop writes into sourceDict,
			// and changing a Dictionary while enumerating it throws.
			foreach (KeyValuePair<string, object> keyValuePair in (from r in sourceDict
			where tmp.oldRulesToNewRulesList.ContainsKey(r.Key)
			select r).ToList<KeyValuePair<string, object>>())
			{
				// When the generic key already has a value, the mode-specific value replaces it;
				// mode keys not listed in the table are left untouched.
				sourceDict[tmp.oldRulesToNewRulesList[keyValuePair.Key]] = sourceDict[keyValuePair.Key];
			}
		}

		/// <summary>
		/// Resolves a resource name such as "resources.Icon.ico" to its rule key through
		/// resourceRuleNames before the lookup; other names are used as given. Returns null for
		/// null, empty or unknown names, and may return a loaded Image or Icon rather than a
		/// string.
		/// </summary>
		public object GetRuleValue(string ruleName)
		{
			if (string.IsNullOrEmpty(ruleName))
			{
				return null;
			}
			if (BrandingManager.resourceRuleNames.ContainsKey(ruleName))
			{
				ruleName = BrandingManager.resourceRuleNames[ruleName];
			}
			object result;
			this.ruleValues.TryGetValue(ruleName, out result);
			return result;
		}

		/// <summary>
		/// Looks up the exact key with no resource-name mapping and returns null both for a missing
		/// rule and for a rule that now holds a loaded Image or Icon.
		/// </summary>
		public string GetRuleText(string ruleName)
		{
			object value;
			if (!this.ruleValues.TryGetValue(ruleName, out value))
			{
				return null;
			}
			return value as string;
		}

		public static string FindRuleText(string ruleName)
		{
			BrandingManager current = BrandingManager.Instance;
			if (current == null)
			{
				return null;
			}
			return current.GetRuleText(ruleName);
		}

		/// <summary>
		/// Reads the first rules-list element and turns each child's name and value attributes into
		/// an entry. A missing rules-list, or a child without both attributes, throws;
		/// LoadLocalRules catches that and reports a load failure. A repeated name keeps its last
		/// value.
		/// </summary>
		private Dictionary<string, object> ParseRules(XmlDocument xmlDoc)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			XmlNode rulesNode = xmlDoc.GetElementsByTagName("rules-list")[0];
			for (int i = 0; i < rulesNode.ChildNodes.Count; i++)
			{
				XmlNode ruleNode = rulesNode.ChildNodes[i];
				string value = ruleNode.Attributes["value"].Value;
				string name = ruleNode.Attributes["name"].Value;
				// The literal text "null" marks a rule with no value; such rules are left out
				// instead of being stored as that string.
				if (value != "null")
				{
					dictionary[name] = value;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Startup entry point. Returns false without creating an Instance when
		/// TradeApplication.ProfileStore is null, false after creating one when local rules fail or
		/// no branding server is set, and true once the background server load has started. In the
		/// no-server case the local rules stay readable through Instance.
		/// </summary>
		public static bool Initialize()
		{
			if (TradeApplication.ProfileStore == null)
			{
				return false;
			}
			try
			{
				string proxyHost = "";
				int proxyPort = 0;
				string proxyUser = "";
				string proxyPassword = "";
				bool useProxy = false;
				bool useAuthentication = false;
				// Passes the proxy ini path and six ref locals to bll.yza and copies what it
				// leaves in them into the Utils fields. Any exception is swallowed, so branding
				// still loads, but the fields are then not assigned.
				bll.yza(AppConfig.ProxyIniPath, ref proxyHost, ref proxyPort, ref proxyUser, ref proxyPassword, ref useProxy, ref useAuthentication);
				Utils.ayjc = proxyHost;
				Utils.ayje = proxyPort;
				Utils.ayjf = proxyUser;
				Utils.ayjg = proxyPassword;
				Utils.ayja = useProxy;
				Utils.ayjb = useAuthentication;
			}
			catch (Exception)
			{
			}
			// Instance is assigned before LoadLocalRules runs, so it remains set even when loading
			// fails and this method returns false.
			BrandingManager.Instance = new BrandingManager();
			if (!BrandingManager.Instance.LoadLocalRules())
			{
				return false;
			}
			// Without a branding server only the local rules apply and no background load is
			// started.
			if (string.IsNullOrEmpty(TradeApplication.ProfileStore.BrandingServer))
			{
				return false;
			}
			BrandingManager current = BrandingManager.Instance;
			if (current != null)
			{
				// Returns right after starting the worker; completion is signalled later through
				// IsLoaded and the Updated and Refreshed events.
				current.LoadAsync();
			}
			return true;
		}

		/// <summary>
		/// Goes through GetRuleValue, so resource names are mapped to rule keys here too.
		/// </summary>
		public static object FindRuleValue(string resourseName)
		{
			BrandingManager current = BrandingManager.Instance;
			if (current == null)
			{
				return null;
			}
			return current.GetRuleValue(resourseName);
		}

		/// <summary>
		/// Builds the local rule set in a fixed order: decrypt and parse rules.xml, copy ini files,
		/// register languages, feed Configuration, copy layout files, load images and the icon,
		/// create the cache folder, then ApplyRules. A missing or unreadable rules file, an empty
		/// rule set, a language error or any uncaught exception returns false; the ini and layout
		/// copy steps handle their own errors.
		/// </summary>
		private bool LoadLocalRules()
		{
			Dictionary<string, object> dictionary;
			try
			{
				string rulesPath = AppConfig.RulesFilePath;
				if (!File.Exists(rulesPath))
				{
					Utils.Log("Fail loading branding - branddef folder or rules.xml does not exist.", new object[0]);
					return false;
				}
				try
				{
					string content = File.ReadAllText(rulesPath);
					// The rules file is stored encrypted and must pass
					// CryptoHelper.DecryptTripleDes before it can be parsed; a decryption or XML
					// error lands in the catch below.
					content = CryptoHelper.DecryptTripleDes(content, true, false);
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.LoadXml(content);
					dictionary = this.ParseRules(xmlDocument);
					// ruleValues is replaced before the emptiness check, so an empty parse still
					// leaves the instance with an empty rule set.
					this.ruleValues = dictionary;
					if (dictionary == null || dictionary.Count == 0)
					{
						return false;
					}
				}
				catch
				{
					Utils.Log("Can't read rules.xml", new object[0]);
					return false;
				}
				string brandFolder = AppConfig.AppBrandDefFolder;
				SettingsFileStore fileProvider = new SettingsFileStore();
				// The two ini files are copied only under the conditions checked in CopyIniFile;
				// failures there are logged and do not stop loading.
				BrandingManager.CopyIniFile(brandFolder, "program.ini", fileProvider);
				BrandingManager.CopyIniFile(brandFolder, "CodeConfig.ini", fileProvider);
				if (!BrandingManager.LoadLanguages(dictionary))
				{
					return false;
				}
				// At this point the entries still hold file-name strings; LoadImages later
				// replaces some of them inside this same dictionary object, which is also
				// ruleValues.
				this.Configuration.LoadRules(dictionary);
				try
				{
					// The layout rule key depends on the terminal mode, and its value is a
					// comma-separated list of file names.
					string key = BrandingManager.GetTtpRuleName();
					if (this.ruleValues.ContainsKey(key))
					{
						AppConfig.EnsureDirectory(AppConfig.LayoutsFolder);
						string[] files = this.ruleValues[key].ToString().Split(new char[]
						{
							','
						}, StringSplitOptions.RemoveEmptyEntries);
						for (int i = 0; i < files.Length; i++)
						{
							string fileName = Path.GetFileName(files[i]);
							// Only the file-name part of each entry is used. A layout is copied
							// from the brand folder only when it exists there and is not yet in
							// the layouts folder, so a copy already in place is kept.
							if (File.Exists(Path.Combine(brandFolder, fileName)) && !File.Exists(Path.Combine(AppConfig.LayoutsFolder, fileName)))
							{
								File.Copy(Path.Combine(brandFolder, fileName), Path.Combine(AppConfig.LayoutsFolder, fileName), true);
							}
						}
					}
				}
				catch
				{
				}
				// Turns configured image and icon file names into loaded objects inside
				// ruleValues, dropping rules whose file cannot be loaded.
				this.LoadImages();
				this.LoadIcon();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
				return false;
			}
			string brandCachePath = BrandingManager.GetBrandCachePath();
			if (!Directory.Exists(brandCachePath))
			{
				Directory.CreateDirectory(brandCachePath);
			}
			// appliedRules is reset so it reflects only rules applied from this load onward.
			this.appliedRules = new Dictionary<string, object>();
			this.ApplyRules(this.ruleValues);
			return true;
		}

		/// <summary>
		/// Replaces the mode's icon rule value, a file name, with an Icon loaded from the brand
		/// folder. If the file is missing or unreadable the rule is removed, so readers get null
		/// rather than a path string. Nothing happens when the rule is absent.
		/// </summary>
		private void LoadIcon()
		{
			Icon icon = null;
			string key = BrandingManager.GetCurrentIconRuleName();
			object value;
			if (this.ruleValues.TryGetValue(key, out value))
			{
				string fileName = Path.GetFileName(value.ToString());
				if (File.Exists(Path.Combine(AppConfig.AppBrandDefFolder, fileName)))
				{
					try
					{
						icon = new Icon(Path.Combine(AppConfig.AppBrandDefFolder, fileName));
					}
					catch
					{
						icon = null;
					}
				}
				if (icon == null)
				{
					this.ruleValues.Remove(key);
					return;
				}
				this.ruleValues[key] = icon;
			}
		}

		/// <summary>
		/// For each rule in imageRuleNames that is present, loads the named file from the brand
		/// folder and stores the Image in place of the file name, or removes the rule when
		/// LoadImage returns null.
		/// </summary>
		private void LoadImages()
		{
			for (int i = 0; i < BrandingManager.imageRuleNames.Length; i++)
			{
				if (this.ruleValues.ContainsKey(BrandingManager.imageRuleNames[i]))
				{
					Image image = BrandingManager.LoadImage(Path.Combine(AppConfig.AppBrandDefFolder, Path.GetFileName(this.ruleValues[BrandingManager.imageRuleNames[i]].ToString())), BrandingManager.imageRuleNames[i]);
					if (image == null)
					{
						this.ruleValues.Remove(BrandingManager.imageRuleNames[i]);
					}
					else
					{
						this.ruleValues[BrandingManager.imageRuleNames[i]] = image;
					}
				}
			}
		}

		/// <summary>
		/// Returns null for a missing file or any load error, which is logged. Files ending in
		/// ".svg", compared case-sensitively, go through the Localization2 SVG loaders; everything
		/// else goes through Image.FromFile.
		/// </summary>
		private static Image LoadImage(string filePath, string ruleName)
		{
			if (!File.Exists(filePath))
			{
				return null;
			}
			Image result;
			try
			{
				if (Path.GetExtension(filePath) == ".svg")
				{
					if (BrandingManager.resourceRuleNames.ContainsValue(ruleName))
					{
						// Picks the first resource name mapped to this rule for which
						// Localization2 has a built-in bitmap, so the SVG can be rendered at that
						// bitmap's size; when none qualifies, GetBitmap is called with an empty
						// name.
						Bitmap bitmap = Localization2.GetBitmap(Enumerable.FirstOrDefault<KeyValuePair<string, string>>(BrandingManager.resourceRuleNames, (KeyValuePair<string, string> x) => x.Value == ruleName && Localization2.GetBitmap(x.Key) != null).Key ?? string.Empty);
						// For the dealer splash screen the reference size is discarded, so that
						// image always goes through the single-argument loader.
						if (ruleName == "BRANDING_DEALER_SPLASH_SCREEN")
						{
							bitmap = null;
						}
						// With a reference bitmap, SvgBitmapLoader2 is given its width and height;
						// otherwise SvgBitmapLoader is used. An unset loader yields null here, and
						// LoadImages then drops the rule.
						return (!(bitmap == null)) ? Localization2.SvgBitmapLoader2?.Invoke(filePath, new Size(bitmap.Width, bitmap.Height)) : Localization2.SvgBitmapLoader?.Invoke(filePath);
					}
					// Rules that no resource maps to are rendered without a reference size.
					return Localization2.SvgBitmapLoader.Invoke(filePath);
				}
				// Image.FromFile keeps the source file locked for as long as the returned image is
				// alive.
				result = Image.FromFile(filePath);
			}
			catch (Exception ex)
			{
				Utils.Log("Can't load branding image from file " + filePath + ". Error: " + ex.Message, new object[0]);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Both load paths create this folder when it is missing.
		/// </summary>
		private static string GetBrandCachePath()
		{
			return AppConfig.BrandingFolder;
		}

		/// <summary>
		/// Copies iniFileName from the brand folder into the application data folder, overwriting
		/// the target, when the brand folder has the file and either no target or backup copy
		/// exists yet, or an existing target or backup still matches the stock template. Otherwise
		/// existing files are kept; errors are only logged.
		/// </summary>
		internal static void CopyIniFile(string brandingDefault, string iniFileName, IFileStore<XmlDocument> fileProvider)
		{
			try
			{
				AppConfig.EnsureDirectory(AppConfig.AppDataAppFolder);
				string sourcePath = Path.Combine(brandingDefault, iniFileName);
				string targetPath = Path.Combine(AppConfig.AppDataAppFolder, iniFileName);
				string backupPath = AppConfig.ResolveBackupPath(iniFileName);
				if (!fileProvider.FileExists(sourcePath))
				{
					return;
				}
				bool copyNeeded = false;
				if (!fileProvider.FileExists(targetPath) && !fileProvider.FileExists(backupPath))
				{
					copyNeeded = true;
				}
				if (fileProvider.FileExists(targetPath) && fileProvider.ReadFile(targetPath).OuterXml.Replace("\r\n", "").Trim() == SettingsXmlStore.GetTemplate(bln.program_ini).Trim())
				{
					copyNeeded = true;
				}
				if (fileProvider.FileExists(backupPath) && fileProvider.ReadFile(backupPath).OuterXml.Replace("\r\n", "").Trim() == SettingsXmlStore.GetTemplate(bln.program_ini).Trim())
				{
					copyNeeded = true;
				}
				if (copyNeeded)
				{
					fileProvider.CopyFile(sourcePath, targetPath, true);
				}
			}
			catch (Exception ex)
			{
				Utils.Log("CopyIniFile:: Can not copy ini file. " + ex.Message, new object[0]);
			}
		}

		/// <summary>
		/// Registers every language file named in BRANDING_LANG_FILE and returns the result of
		/// reloading languages; with no such rule it returns true. The first missing or badly named
		/// file returns false, and files registered before it stay registered.
		/// </summary>
		private static bool LoadLanguages(Dictionary<string, object> rules)
		{
			if (!rules.ContainsKey("BRANDING_LANG_FILE"))
			{
				return true;
			}
			string[] files = rules["BRANDING_LANG_FILE"].ToString().Split(new char[]
			{
				','
			}, StringSplitOptions.RemoveEmptyEntries);
			// Hashes are paired with files by position in their comma-separated lists, and a file
			// with no hash at its position gets the empty string. Empty entries are dropped from
			// both lists, so both lists must stay aligned.
			string[] hashes = (rules.ContainsKey("BRANDING_LANG_FILE_HASH") ? ((string)rules["BRANDING_LANG_FILE_HASH"]) : "").Split(new char[]
			{
				','
			}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < files.Length; i++)
			{
				string fileName = Path.GetFileName(files[i]);
				if (!File.Exists(Path.Combine(AppConfig.AppBrandDefFolder, fileName)))
				{
					Utils.Log("Can't find language file " + fileName, new object[0]);
					return false;
				}
				string hash = (i < hashes.Length) ? hashes[i] : "";
				string baseName = Path.GetFileNameWithoutExtension(files[i]);
				if (baseName == null || baseName.IndexOf('_') == -1)
				{
					Utils.Log("Language file name " + baseName + " is Empty or without _", new object[0]);
					return false;
				}
				// The base name is split at its first underscore into code and display name:
				// "en_English.xml" gives code "en" and name "English", and "pt_BR_Portuguese.xml"
				// gives "pt" and "BR_Portuguese".
				string languageCode = baseName.Substring(0, baseName.IndexOf('_'));
				string languageName = baseName.Substring(baseName.IndexOf('_') + 1);
				if (languageCode == null || languageName == null)
				{
					Utils.Log("Can't parse language file name " + fileName, new object[0]);
					return false;
				}
				Localization2.RegisterLanguage(new LanguageFile(languageName, languageCode, Path.Combine(AppConfig.AppBrandDefFolder, fileName), hash));
			}
			return Localization2.ReloadLanguages();
		}

		/// <summary>
		/// Copies the connectionList from the downloaded temp program.ini into the installed
		/// program.ini and saves it. Does nothing when either file or node is missing, and logs any
		/// exception.
		/// </summary>
		private static void ReplaceConnections()
		{
			try
			{
				ValueTuple<XmlDocument, XmlNode> programIni = BrandingManager.LoadConnectionNode(AppConfig.ProgramIniPath);
				XmlDocument programDocument = programIni.Item1;
				XmlNode programNode = programIni.Item2;
				XmlNode downloadedNode = BrandingManager.LoadConnectionNode(AppConfig.ProgramIniTempPath).Item2;
				if (programNode == null || downloadedNode == null)
				{
					return;
				}
				BrandingManager.CopyConnectionNode(downloadedNode, programNode);
				SettingsXmlStore.SaveDocument(programDocument, AppConfig.ProgramIniPath);
			}
			catch (Exception ex)
			{
				Utils.Log("Brending::ReplaceProgramIni", new object[]
				{
					ex
				});
			}
		}

		/// <summary>
		/// Returns the loaded document with its first connectionList element, or with a null node
		/// when there is none; both parts are null for an empty path, a missing file or a load
		/// error.
		/// </summary>
		public static ValueTuple<XmlDocument, XmlNode> LoadConnectionNode(string programIniFile)
		{
			try
			{
				if (string.IsNullOrEmpty(programIniFile))
				{
					return new ValueTuple<XmlDocument, XmlNode>(null, null);
				}
				if (!File.Exists(programIniFile))
				{
					return new ValueTuple<XmlDocument, XmlNode>(null, null);
				}
				XmlDocument xmlDocument = SettingsXmlStore.LoadDocument(programIniFile);
				XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("connectionList");
				return new ValueTuple<XmlDocument, XmlNode>(xmlDocument, (elementsByTagName != null && elementsByTagName.Count > 0) ? elementsByTagName[0] : null);
			}
			catch
			{
			}
			return new ValueTuple<XmlDocument, XmlNode>(null, null);
		}

		/// <summary>
		/// Replaces the destination's children with the source's and copies each source attribute
		/// value by name. Every source attribute must already exist on the destination, otherwise
		/// the indexer yields null and the assignment throws. Destination attributes absent from
		/// the source keep their values.
		/// </summary>
		public static void CopyConnectionNode(XmlNode sourceNode, XmlNode destinationNode)
		{
			destinationNode.InnerXml = sourceNode.InnerXml;
			for (int i = 0; i < sourceNode.Attributes.Count; i++)
			{
				string name = sourceNode.Attributes[i].Name;
				destinationNode.Attributes[name].Value = sourceNode.Attributes[i].Value;
			}
		}

		/// <summary>
		/// Applies one rule batch. Keys are copied under a lock on the dictionary, and only keys
		/// starting with FUNCTION or BRANDING are processed. Each such raw value goes into
		/// appliedRules, and into ruleValues only when that does not replace a loaded Image or
		/// Icon. Selected rules are then pushed into static Utils properties. Exceptions are
		/// logged, not thrown.
		/// </summary>
		private void ApplyRules(Dictionary<string, object> rules)
		{
			try
			{
				if (rules == null)
				{
					return;
				}
				string[] keys = null;
				lock (rules)
				{
					try
					{
						keys = new string[rules.Keys.Count];
						rules.Keys.CopyTo(keys, 0);
					}
					catch
					{
					}
				}
				// Null when copying the keys failed; the batch is then skipped.
				if (keys == null)
				{
					return;
				}
				IEnumerator enumerator = keys.GetEnumerator();
				while (enumerator.MoveNext())
				{
					// Keys with any other prefix are ignored entirely, including for the Utils
					// assignments below.
					if (enumerator.Current.ToString().StartsWith("FUNCTION") || enumerator.Current.ToString().StartsWith("BRANDING"))
					{
						this.appliedRules[enumerator.Current.ToString()] = rules[enumerator.Current.ToString()];
						object currentValue;
						// Writes only when the current entry is missing or a string, and only when
						// the new value or the current one is a string. Example: BRANDING_NET_LOGO
						// holding a loaded Image is not overwritten by a server value "logo.png",
						// while a text rule is replaced; "logo.png" still reaches appliedRules.
						if (!this.ruleValues.TryGetValue(enumerator.Current.ToString(), out currentValue) || currentValue as string != null)
						{
							object storedValue;
							if (this.appliedRules[enumerator.Current.ToString()] is string || this.ruleValues.TryGetValue(enumerator.Current.ToString(), out storedValue) && storedValue as string != null)
							{
								this.ruleValues[enumerator.Current.ToString()] = rules[enumerator.Current.ToString()];
							}
						}
					}
				}
				// These assignments read appliedRules, which accumulates across batches, so a
				// value from an earlier batch is applied again on every later call.
				if (this.appliedRules.ContainsKey("BRANDING_FORGOTPWD_URL"))
				{
					Utils.LastErrorMessage = this.appliedRules["BRANDING_FORGOTPWD_URL"].ToString();
				}
				if (this.appliedRules.ContainsKey("BRANDING_CLIENT_MINIMAL_VERSION"))
				{
					Utils.LicenseKey = this.appliedRules["BRANDING_CLIENT_MINIMAL_VERSION"].ToString();
				}
				if (this.appliedRules.ContainsKey("BRANDING_DEMO_GROUP"))
				{
					Utils.SelectedTheme = this.appliedRules["BRANDING_DEMO_GROUP"].ToString();
				}
				if (this.appliedRules.ContainsKey("BRANDING_SCRIPT_URL"))
				{
					Utils.ProgramTitle = this.appliedRules["BRANDING_SCRIPT_URL"].ToString();
				}
				try
				{
					// An absent BRANDING_NET_HELP rule leaves the empty string, which is then
					// replaced by a built-in default; the value "-1" clears the property to null.
					if (this.appliedRules.ContainsKey("BRANDING_NET_HELP"))
					{
						Utils.ProxyPassword = this.appliedRules["BRANDING_NET_HELP"].ToString();
					}
					else
					{
						Utils.ProxyPassword = "";
					}
					if (Utils.ProxyPassword == "-1")
					{
						Utils.ProxyPassword = null;
					}
					else if (Utils.ProxyPassword == "")
					{
						Utils.ProxyPassword = "https://guide.example/project/desktop-application-for-windows";
					}
					if (Utils.ProxyPassword != null && !Utils.ProxyPassword.StartsWith("http://"))
					{
						Utils.ProxyPassword = Utils.ProxyPassword.Replace("http://", "http://");
					}
					if (this.appliedRules.ContainsKey("BRANDING_CLIENT_MINIMAL_VERSION"))
					{
						Utils.LicenseKey = this.appliedRules["BRANDING_CLIENT_MINIMAL_VERSION"].ToString();
					}
					if (this.appliedRules.ContainsKey("BRANDING_DEMO_GROUP"))
					{
						Utils.SelectedTheme = this.appliedRules["BRANDING_DEMO_GROUP"].ToString();
					}
					if (this.appliedRules.ContainsKey("BRANDING_IP_SERVICE_URL"))
					{
						Utils.CompanyName = this.appliedRules["BRANDING_IP_SERVICE_URL"].ToString();
					}
				}
				catch
				{
				}
				if (this.appliedRules.ContainsKey("BRANDING_LOGIN_MESSAGE"))
				{
					Utils.StatusMessage = this.appliedRules["BRANDING_LOGIN_MESSAGE"].ToString();
				}
				if (this.appliedRules.ContainsKey("BRANDING_NET_USE_LANGUAGE_SELECTOR"))
				{
					// "1" gives true and any other value false; when the rule is absent the
					// property keeps its previous value.
					Utils.ConfirmOnExit = new bool?(this.appliedRules["BRANDING_NET_USE_LANGUAGE_SELECTOR"].ToString() == "1");
				}
				if (this.appliedRules.ContainsKey("BRANDING_VISIBLE_INSTRUMENT_LOGO"))
				{
					Utils.ShowInstrumentLogos = new bool?(this.appliedRules["BRANDING_VISIBLE_INSTRUMENT_LOGO"].ToString() == "1");
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Sends a BrandingMessage for the key and the current terminal mode and reads its Options
		/// as the new rule batch. Returns false only for an empty server or a remap failure. A
		/// failed request is logged and the method goes on with an empty batch, still returning
		/// true.
		/// </summary>
		public bool LoadFromServer(string brendingServer, string brendingKey)
		{
			if (string.IsNullOrEmpty(brendingServer))
			{
				return false;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			try
			{
				BrandingMessage brandingMessage = new BrandingMessage(brendingKey, TerminalModeState.Mode);
				VendorServices.SendSessionLessVendorMessage(brandingMessage, brendingServer);
				dictionary = brandingMessage.Options.ToDictionary((KeyValuePair<string, string> p) => p.Key, (KeyValuePair<string, string> p) => (object)p.Value);
				// Stored so that HandleVendorMessage can later ignore pushed messages for other
				// modes; it is not reached when the request throws.
				this.SessionTimeout = brandingMessage.ProfileId;
			}
			catch (Exception ex)
			{
				Utils.Log("Can't load brading rules. Reason: " + ex.Message, new object[0]);
			}
			try
			{
				if (TerminalModeState.IsDealer)
				{
					// Remapping runs before any rule is read, so the connection flag,
					// configuration file and hash below come from the mode-specific keys when the
					// server sent them.
					BrandingManager.ApplyDealerRemap(dictionary);
				}
				else if (TerminalModeState.IsPortfolioManagement)
				{
					BrandingManager.ApplyPmRemap(dictionary);
				}
			}
			catch
			{
				return false;
			}
			string brandCachePath = BrandingManager.GetBrandCachePath();
			if (!Directory.Exists(brandCachePath))
			{
				Directory.CreateDirectory(brandCachePath);
			}
			// Connections are replaced only when the flag is exactly "1". The configuration rule
			// names the file to request, and its _HASH rule holds the expected MD5 of the
			// downloaded copy.
			if (dictionary.ContainsKey("BRANDING_UPDATE_CONNECTION_SETTINGS") && (string)dictionary["BRANDING_UPDATE_CONNECTION_SETTINGS"] == "1")
			{
				string configurationRule = BrandingManager.GetConfigurationRuleName();
				string hashKey = configurationRule + "_HASH";
				string hash = dictionary.ContainsKey(hashKey) ? ((string)dictionary[hashKey]) : null;
				string rule = dictionary.ContainsKey(configurationRule) ? ((string)dictionary[configurationRule]) : null;
				string downloadPath = AppConfig.ProgramIniTempPath;
				// The download is skipped when the temp file already matches the hash, or, when
				// there is no hash rule, whenever the temp file exists; a missing configuration
				// rule skips the whole update.
				if (rule != null && !BrandingManager.IsFileHashValid(downloadPath, hash))
				{
					try
					{
						BrandingManager.RequestFile(rule, brendingServer, downloadPath, null, null, null);
						// ReplaceConnections merges the download into program.ini, and the same
						// temp file is loaded again below to rebuild the live connection list.
						BrandingManager.ReplaceConnections();
						if (File.Exists(downloadPath))
						{
							XmlDocument xmlDocument = new XmlDocument();
							xmlDocument.Load(downloadPath);
							XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("connectionList");
							XmlNode xmlNode = (elementsByTagName != null && elementsByTagName.Count > 0) ? elementsByTagName[0] : null;
							if (xmlNode != null)
							{
								// Every live connection is disconnected and the list cleared
								// before the new node is assigned; ConnectionsChanged is raised
								// after that, on the thread that runs LoadFromServer.
								TradeApplication.Instance.Connections.DisconnectAll();
								TradeApplication.Instance.Connections.Clear();
								TradeApplication.Instance.Connections.ConnectionsNode = xmlNode;
								this.connectionsChanged?.Invoke(this, EventArgs.Empty);
							}
						}
						else
						{
							Utils.Log("Brending::BRANDING_UPDATE_CONNECTION_SETTINGS::Can't download file with connections from server", new object[0]);
						}
					}
					catch (Exception ex2)
					{
						Utils.Log("Brending::BRANDING_UPDATE_CONNECTION_SETTINGS::Can't update connections::Exception::" + ex2.Message, new object[0]);
					}
				}
			}
			// The batch is applied even when the connection update was skipped or failed.
			this.ApplyRules(dictionary);
			return true;
		}

		/// <summary>
		/// Add and remove use a compare-and-swap loop: the delegate is combined with the value last
		/// read and stored only if the field still holds that value, otherwise the loop retries
		/// with the newer one, so concurrent subscriptions are not lost.
		/// </summary>
		public event WaitCallback Updated
		{
			add
			{
				WaitCallback waitCallback = this.updated;
				WaitCallback previous;
				do
				{
					previous = waitCallback;
					WaitCallback combined = (WaitCallback)Delegate.Combine(previous, value);
					waitCallback = Interlocked.CompareExchange<WaitCallback>(ref this.updated, combined, previous);
				}
				while (waitCallback != previous);
			}
			remove
			{
				WaitCallback waitCallback = this.updated;
				WaitCallback previous;
				do
				{
					previous = waitCallback;
					WaitCallback remaining = (WaitCallback)Delegate.Remove(previous, value);
					waitCallback = Interlocked.CompareExchange<WaitCallback>(ref this.updated, remaining, previous);
				}
				while (waitCallback != previous);
			}
		}

		/// <summary>
		/// Same lock-free pattern; raised by LoadFromServer after the live connection list is
		/// replaced.
		/// </summary>
		public event EventHandler ConnectionsChanged
		{
			add
			{
				EventHandler eventHandler = this.connectionsChanged;
				EventHandler previous;
				do
				{
					previous = eventHandler;
					EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.connectionsChanged, combined, previous);
				}
				while (eventHandler != previous);
			}
			remove
			{
				EventHandler eventHandler = this.connectionsChanged;
				EventHandler previous;
				do
				{
					previous = eventHandler;
					EventHandler remaining = (EventHandler)Delegate.Remove(previous, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.connectionsChanged, remaining, previous);
				}
				while (eventHandler != previous);
			}
		}

		/// <summary>
		/// Runs LoadWorker on a background thread and returns at once; handlers of Updated and
		/// Refreshed therefore run on that thread.
		/// </summary>
		public void LoadAsync()
		{
			ThreadRunner.StartBackground(new WaitCallback(this.LoadWorker));
		}

		/// <summary>
		/// Set to true by LoadWorker after the server attempt, whether or not it succeeded; no
		/// shown code sets it back to false.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				return this.isLoaded;
			}
			private set
			{
				this.isLoaded = value;
			}
		}

		/// <summary>
		/// Snapshots BRANDING_INFO_MESSAGE from appliedRules before the server load, so the
		/// Hashtable passed to Updated carries the value held before this refresh, or no entry if
		/// there was none.
		/// </summary>
		private void LoadWorker(object obj)
		{
			try
			{
				Hashtable hashtable = new Hashtable();
				if (this.appliedRules.ContainsKey("BRANDING_INFO_MESSAGE"))
				{
					hashtable["BRANDING_INFO_MESSAGE"] = this.appliedRules["BRANDING_INFO_MESSAGE"];
				}
				try
				{
					// Exceptions from the server load are swallowed so that IsLoaded and the
					// events still follow.
					this.LoadFromServer(TradeApplication.ProfileStore.BrandingServer, TradeApplication.ProfileStore.BrandingKey);
				}
				catch
				{
				}
				this.IsLoaded = true;
				this.RaiseUpdated(hashtable);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Calls the instance Updated handlers with obj, then the static Refreshed handlers. An
		/// exception is logged, and one thrown from Updated keeps Refreshed from running.
		/// </summary>
		private void RaiseUpdated(object obj)
		{
			try
			{
				if (this.updated != null)
				{
					this.updated(obj);
				}
				if (BrandingManager.refreshed != null)
				{
					BrandingManager.refreshed();
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Static counterpart of Updated, shared by all instances and raised after each background
		/// load.
		/// </summary>
		public static event SettingsChangedHandler Refreshed
		{
			add
			{
				SettingsChangedHandler handler = BrandingManager.refreshed;
				SettingsChangedHandler previous;
				do
				{
					previous = handler;
					SettingsChangedHandler combined = (SettingsChangedHandler)Delegate.Combine(previous, value);
					handler = Interlocked.CompareExchange<SettingsChangedHandler>(ref BrandingManager.refreshed, combined, previous);
				}
				while (handler != previous);
			}
			remove
			{
				SettingsChangedHandler handler = BrandingManager.refreshed;
				SettingsChangedHandler previous;
				do
				{
					previous = handler;
					SettingsChangedHandler remaining = (SettingsChangedHandler)Delegate.Remove(previous, value);
					handler = Interlocked.CompareExchange<SettingsChangedHandler>(ref BrandingManager.refreshed, remaining, previous);
				}
				while (handler != previous);
			}
		}

		public static string GetCachedFile(string rule, string brendingCachePath, string brendingServer, string hash, ProxySettings descr = null, string customFileName = null)
		{
			return BrandingManager.GetCachedFileOrDownload(rule, brendingCachePath, brendingServer, hash, descr, customFileName);
		}

		/// <summary>
		/// Passes no progress rule and a fresh CancelEventArgs that the caller never sees.
		/// </summary>
		public static string DownloadFile(string url, string brendingCachePath, string fileName)
		{
			return BrandingManager.DownloadFile(url, brendingCachePath, fileName, null, new CancelEventArgs());
		}

		public static string DownloadFile(string url, string brendingCachePath, string fileName, ValidationRule loadingPercent, CancelEventArgs cea)
		{
			return BrandingManager.DownloadFileWithProgress(url, brendingCachePath, fileName, loadingPercent, cea);
		}

		private static void RequestFile(string rule, string brendingServer, string fileName, ValidationRule loadingPercent, CancelEventArgs cea, ProxySettings connDescr = null)
		{
			if (BrandingManager.fileSession == null)
			{
				BrandingManager.fileSession = VendorServices.GetOrderStream("SelviFen");
			}
			ProxySettings proxySettings = connDescr ?? new ProxySettings(brendingServer.StartsWith("https://"));
			ValidationFailedMessage message = new ValidationFailedMessage();
			message.RequestId2 = rule;
			message.Reason = brendingServer;
			message.Detail = fileName;
			message.ValidationRule = loadingPercent;
			message.CancelArgs = cea;
			message.Context = proxySettings;
			BrandingManager.fileSession.SendMessageToVendor(message);
		}

		/// <summary>
		/// Returns null for an empty file name, the empty string when the file is not present after
		/// the request, and the full cache path otherwise. fileName is used both as the requested
		/// rule and as the target name.
		/// </summary>
		public static string DownloadFileWithProgress(string url, string brendingCachePath, string fileName, ValidationRule loadingPercent, CancelEventArgs cea)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return null;
			}
			string filePath = Path.Combine(brendingCachePath, fileName);
			BrandingManager.RequestFile(fileName, url, filePath, loadingPercent, cea, null);
			if (!File.Exists(filePath))
			{
				return string.Empty;
			}
			return filePath;
		}

		/// <summary>
		/// Returns the cached path at once when its hash matches. Otherwise it requests the file
		/// and returns the same path whether or not the file arrived, so callers must check that it
		/// exists. Returns null for an empty rule or any exception.
		/// </summary>
		public static string GetCachedFileOrDownload(string rule, string brendingCachePath, string brendingServer, string hash, ProxySettings connDescr = null, string customFileName = null)
		{
			if (string.IsNullOrEmpty(rule))
			{
				return null;
			}
			try
			{
				// The cache name is customFileName when given, else the last segment of the
				// URL-decoded rule; for example "img%2Flogo.png" gives "logo.png".
				string filePath = Path.Combine(brendingCachePath, customFileName ?? Path.GetFileName(HttpUtility.UrlDecode(rule)));
				if (BrandingManager.IsFileHashValid(filePath, hash))
				{
					return filePath;
				}
				BrandingManager.RequestFile(rule, brendingServer, filePath, null, null, connDescr);
				return filePath;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// True when the file's MD5 hex equals hash, or when hash is null and the file exists. The
		/// comparison is ordinal, so the letter case of the hex digits must match exactly.
		/// </summary>
		public static bool IsFileHashValid(string fileName, string hash)
		{
			return BrandingManager.ComputeFileHash(fileName) == hash || (hash == null && File.Exists(fileName));
		}

		/// <summary>
		/// Hashes the file contents with the shared MD5 instance and converts the digest through
		/// HexConverter. A missing file or a read error yields the empty string instead of an
		/// exception.
		/// </summary>
		public static string ComputeFileHash(string fileName)
		{
			string result;
			try
			{
				if (!File.Exists(fileName))
				{
					result = string.Empty;
				}
				else
				{
					using (FileStream fileStream = File.OpenRead(fileName))
					{
						result = HexConverter.BytesToHex(BrandingManager.fileHashAlgorithm.ComputeHash(fileStream), false);
					}
				}
			}
			catch
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// UTF-8 encodes the string and returns its 32-byte SHA-256 digest; a null string throws
		/// from GetBytes.
		/// </summary>
		public static byte[] ComputeSha256Bytes(string inputString)
		{
			byte[] result;
			using (HashAlgorithm hashAlgorithm = SHA256.Create())
			{
				result = hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
			}
			return result;
		}

		/// <summary>
		/// Each digest byte becomes two uppercase hex digits, giving a 64-character string.
		/// </summary>
		public static string ComputeSha256Hex(string inputString)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (byte b in BrandingManager.ComputeSha256Bytes(inputString))
			{
				stringBuilder.Append(b.ToString("X2"));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Called by HandleVendorMessage with the keys of each pushed batch after ApplyRules;
		/// assigning it replaces any earlier callback.
		/// </summary>
		public Action<List<string>> RulesUpdated
		{
			get
			{
				return this.rulesUpdated;
			}
			set
			{
				this.rulesUpdated = value;
			}
		}

		public static void OnVendorMessage(KeyValueRequestMessage message)
		{
			BrandingManager current = BrandingManager.Instance;
			if (current == null)
			{
				return;
			}
			current.HandleVendorMessage(message);
		}

		private void HandleVendorMessage(KeyValueRequestMessage message)
		{
			// Once a server load has set SessionTimeout, messages for a different Mode are
			// dropped; before that every message is accepted.
			if (this.SessionTimeout != null && message.Mode != this.SessionTimeout.Value)
			{
				return;
			}
			// Pushed parameters are applied as given, without the dealer or portfolio-management
			// remap that LoadFromServer performs.
			Dictionary<string, object> dictionary = message.Parameters.ToDictionary((KeyValuePair<string, string> p) => p.Key, (KeyValuePair<string, string> p) => (object)p.Value);
			this.ApplyRules(dictionary);
			Action<List<string>> action = this.rulesUpdated;
			if (action != null)
			{
				// The callback receives every key of the batch, including keys that ApplyRules
				// ignored because they lack a FUNCTION or BRANDING prefix.
				action(dictionary.Keys.ToList<string>());
			}
		}

		/// <summary>
		/// Dealer and portfolio-management modes have their own icon rule; every other mode uses
		/// the NET icon.
		/// </summary>
		public static string GetIconRuleName(TerminalMode terminalMode)
		{
			if (terminalMode == TerminalMode.Dealer)
			{
				return "BRANDING_DEALER_ICON";
			}
			if (terminalMode == TerminalMode.PortfolioManagement)
			{
				return "BRANDING_PM_ICON";
			}
			return "BRANDING_NET_ICON";
		}

		/// <summary>
		/// Reads the mode at call time. The resourceRuleNames initializer calls it, so that map
		/// fixes the icon rule for the mode current when the type is first initialized.
		/// </summary>
		private static string GetIconRuleName()
		{
			return BrandingManager.GetIconRuleName(TerminalModeState.Mode);
		}

		public static string GetTtpRuleName(TerminalMode terminalMode)
		{
			if (terminalMode == TerminalMode.Dealer)
			{
				return "BRANDING_DEALER_TTP_FILE";
			}
			if (terminalMode == TerminalMode.PortfolioManagement)
			{
				return "BRANDING_PM_TTP_FILE";
			}
			return "BRANDING_TTP_FILE";
		}

		private static string GetTtpRuleName()
		{
			return BrandingManager.GetTtpRuleName(TerminalModeState.Mode);
		}

		/// <summary>
		/// Same mapping as GetIconRuleName, but chosen from the IsDealer and IsPortfolioManagement
		/// flags instead of the Mode value.
		/// </summary>
		private static string GetCurrentIconRuleName()
		{
			if (TerminalModeState.IsDealer)
			{
				return "BRANDING_DEALER_ICON";
			}
			if (TerminalModeState.IsPortfolioManagement)
			{
				return "BRANDING_PM_ICON";
			}
			return "BRANDING_NET_ICON";
		}

		/// <summary>
		/// Names the rule for the connection configuration file; LoadFromServer appends "_HASH" to
		/// it to find the expected hash.
		/// </summary>
		public static string GetConfigurationRuleName(TerminalMode terminalMode)
		{
			if (terminalMode == TerminalMode.Dealer)
			{
				return "BRANDING_NET_DEALER_CONFIGURATION";
			}
			if (terminalMode == TerminalMode.PortfolioManagement)
			{
				return "BRANDING_PM_CONFIGURATION";
			}
			return "BRANDING_NET_CONFIGURAION";
		}

		private static string GetConfigurationRuleName()
		{
			return BrandingManager.GetConfigurationRuleName(TerminalModeState.Mode);
		}

		public static string GetDefaultWorkspaceRuleName(TerminalMode terminalMode)
		{
			if (terminalMode == TerminalMode.Dealer)
			{
				return "BRANDING_NET_DEALER_DEFWORKSPACE";
			}
			if (terminalMode == TerminalMode.PortfolioManagement)
			{
				return "BRANDING_PM_DEFWORKSPACE";
			}
			return "BRANDING_NET_DEFWORKSPACE";
		}

		public static string GetDefaultWorkspaceRuleName()
		{
			return BrandingManager.GetDefaultWorkspaceRuleName(TerminalModeState.Mode);
		}

		private static string GetSplashScreenRuleName()
		{
			return BrandingManager.GetSplashScreenRuleName(TerminalModeState.Mode);
		}

		/// <summary>
		/// Only portfolio-management mode has its own splash rule here; dealer and all other modes
		/// map to the NET splash screen.
		/// </summary>
		private static string GetSplashScreenRuleName(TerminalMode terminalMode)
		{
			if (terminalMode != TerminalMode.PortfolioManagement)
			{
				return "BRANDING_NET_SPLASH_SCREEN";
			}
			return "BRANDING_PM_SPLASH_SCREEN";
		}

		/// <summary>
		/// These constants are the rule keys used in rules.xml and server batches; lookups need the
		/// exact string because the dictionaries compare keys case-sensitively.
		/// </summary>
		public const string PoweredByName = "BRANDING_POWERED_BY_NAME";

		public const string PoweredByUrl = "BRANDING_POWERED_BY_URL";

		public const string CompanyName = "BRANDING_COMPANY_NAME";

		public const string CompanyUrl = "BRANDING_COMPANY_URL";

		public const string Email = "BRANDING_EMAIL";

		public const string CompanyDescription = "BRANDING_COMPANY_DESC";

		public const string Phone = "BRANDING_PHONE";

		public const string NetName = "BRANDING_NET_NAME";

		public const string Description = "BRANDING_DESCRIPTION";

		public const string PoweredBy = "BRANDING_POWERED_BY";

		public const string NetHelp = "BRANDING_NET_HELP";

		public const string WithdrawUrl = "BRANDING_WITHDRAW_URL";

		public const string DemoRegistrationUrl = "BRANDING_DEMOREGISTRATION_URL";

		public const string BrokerInformation = "BRANDING_BROKER_INFORMATION";

		public const string ClientSessionTimeoutInMinutes = "BRANDING_CLIENT_SESSION_TIMEOUT_IN_MINUTES";

		public const string NetDefaultWorkspace = "BRANDING_NET_DEFWORKSPACE";

		public const string NetDealerDefaultWorkspace = "BRANDING_NET_DEALER_DEFWORKSPACE";

		public const string PmDefaultWorkspace = "BRANDING_PM_DEFWORKSPACE";

		public const string NetConfiguration = "BRANDING_NET_CONFIGURAION";

		public const string NetDealerConfiguration = "BRANDING_NET_DEALER_CONFIGURATION";

		public const string PmConfiguration = "BRANDING_PM_CONFIGURATION";

		public const string ClientMinimalVersion = "BRANDING_CLIENT_MINIMAL_VERSION";

		public const string DemoGroup = "BRANDING_DEMO_GROUP";

		public const string LoginMessage = "BRANDING_LOGIN_MESSAGE";

		public const string ForgotPasswordUrl = "BRANDING_FORGOTPWD_URL";

		public const string ScriptUrl = "BRANDING_SCRIPT_URL";

		public const string IpServiceUrl = "BRANDING_IP_SERVICE_URL";

		public const string UpdateConnectionSettings = "BRANDING_UPDATE_CONNECTION_SETTINGS";

		public const string NetConfigurationHash = "BRANDING_NET_CONFIGURAION_HASH";

		public const string NetDealerConfigurationHash = "BRANDING_NET_DEALER_CONFIGURATION_HASH";

		public const string PmConfigurationHash = "BRANDING_PM_CONFIGURATION_HASH";

		public const string NetUseLanguageSelector = "BRANDING_NET_USE_LANGUAGE_SELECTOR";

		public const string LangFile = "BRANDING_LANG_FILE";

		public const string LangFileHash = "BRANDING_LANG_FILE_HASH";

		public const string DealerLangFile = "BRANDING_DEALER_LANG_FILE";

		public const string PmLangFile = "BRANDING_PM_LANG_FILE";

		public const string TtpFile = "BRANDING_TTP_FILE";

		public const string NetInstallerDialogImage = "BRANDING_NET_INSTALLER_DIALOG_IMAGE";

		public const string NetInstallerDialogImageHash = "BRANDING_NET_INSTALLER_DIALOG_IMAGE_HASH";

		public const string NetDealerInstallerDialogImage = "BRANDING_NET_DEALER_INSTALLER_DIALOG_IMAGE";

		public const string PmInstallerDialogImage = "BRANDING_PM_INSTALLER_DIALOG_IMAGE";

		public const string PmInstallerDialogImageHash = "BRANDING_PM_INSTALLER_DIALOG_IMAGE_HASH";

		public const string Tools = "BRANDING_TOOLS";

		public const string NetRibbonIcon = "BRANDING_NET_RIBBONICON";

		public const string NetDealerRibbonIcon = "BRANDING_NET_DEALER_RIBBONICON";

		public const string PmRibbonIcon = "BRANDING_PM_RIBBONICON";

		public const string NetRibbonIconRight = "BRANDING_NET_RIBBONICON_RIGHT";

		public const string NetDealerRibbonIconRight = "BRANDING_NET_DEALER_RIBBONICON_RIGHT";

		public const string NetLogo = "BRANDING_NET_LOGO";

		public const string NetDealerLogo = "BRANDING_NET_DEALER_LOGO";

		public const string PmLogo = "BRANDING_PM_LOGO";

		/// <summary>
		/// Appended to a rule key to name the rule that holds that file's expected hash.
		/// </summary>
		public const string HashSuffix = "_HASH";

		public const string NetIcon = "BRANDING_NET_ICON";

		public const string NetBanner = "BRANDING_NET_BANNER";

		public const string NetBackground = "BRANDING_NET_BACKGROUND";

		public const string NetBrokerImage = "BRANDING_NET_BROKERIMAGE";

		public const string NetDealerBrokerImage = "BRANDING_NET_DEALER_BROKERIMAGE";

		public const string NetInstallerBannerImage = "BRANDING_NET_INSTALLER_BANNER_IMAGE";

		public const string NetInstallerBannerImageHash = "BRANDING_NET_INSTALLER_BANNER_IMAGE_HASH";

		public const string NetDealerInstallerBannerImage = "BRANDING_NET_DEALER_INSTALLER_BANNER_IMAGE";

		public const string NetDealerInstallerBannerImageHash = "BRANDING_NET_DEALER_INSTALLER_BANNER_IMAGE_HASH";

		public const string PmInstallerBannerImage = "BRANDING_PM_INSTALLER_BANNER_IMAGE";

		public const string PmInstallerBannerImageHash = "BRANDING_PM_INSTALLER_BANNER_IMAGE_HASH";

		public const string NetLoadingImage = "BRANDING_NET_LOADING_IMAGE";

		public const string NetDowJonesLogo = "BRANDING_NET_DOW_JONES_LOGO";

		public const string NetDealerDowJonesLogo = "BRANDING_NET_DEALER_DOW_JONES_LOGO";

		public const string DealerTtpFile = "BRANDING_DEALER_TTP_FILE";

		public const string DealerIcon = "BRANDING_DEALER_ICON";

		public const string PmIcon = "BRANDING_PM_ICON";

		public const string PmTtpFile = "BRANDING_PM_TTP_FILE";

		public const string NetSplashScreen = "BRANDING_NET_SPLASH_SCREEN";

		public const string DealerSplashScreen = "BRANDING_DEALER_SPLASH_SCREEN";

		public const string PmSplashScreen = "BRANDING_PM_SPLASH_SCREEN";

		public const string AlgoStudioSplashScreen = "BRANDING_ALGOSTUDIO_SPLASH_SCREEN";

		public const string AlgoStudioSplashScreenLight = "BRANDING_ALGOSTUDIO_SPLASH_SCREEN_LIGHT";

		public const string AsNetConfiguration = "BRANDING_AS_NET_CONFIGURATION";

		public const string AlgoStudioIcon = "BRANDING_ALGOSTUDIO_ICON";

		public const string AlgoStudioIconLight = "BRANDING_ALGOSTUDIO_ICON_LIGHT";

		public const string AlgoStudioRibbonImage = "BRANDING_ALGOSTUDIO_RIBBON_IMAGE";

		public const string AlgoStudioRibbonImageLight = "BRANDING_ALGOSTUDIO_RIBBON_IMAGE_LIGHT";

		public const string NetLogoLight = "BRANDING_NET_LOGO_LIGHT";

		public const string NetDealerLogoLight = "BRANDING_NET_DEALER_LOGO_LIGHT";

		public const string PmLogoLight = "BRANDING_PM_LOGO_LIGHT";

		public const string NetRibbonIconLight = "BRANDING_NET_RIBBONICON_LIGHT";

		public const string NetDealerRibbonIconLight = "BRANDING_NET_DEALER_RIBBONICON_LIGHT";

		public const string PmRibbonIconLight = "BRANDING_PM_RIBBONICON_LIGHT";

		public const string NetRibbonIconRightLight = "BRANDING_NET_RIBBONICON_RIGHT_LIGHT";

		public const string PmRibbonIconRight = "BRANDING_PM_RIBBONICON_RIGHT";

		public const string NetDealerRibbonIconRightLight = "BRANDING_NET_DEALER_RIBBONICON_RIGHT_LIGHT";

		public const string PmRibbonIconRightLight = "BRANDING_PM_RIBBONICON_RIGHT_LIGHT";

		public const string NetBrokerImageLight = "BRANDING_NET_BROKERIMAGE_LIGHT";

		public const string NetDealerBrokerImageLight = "BRANDING_NET_DEALER_BROKERIMAGE_LIGHT";

		public const string NetDowJonesLogoLight = "BRANDING_NET_DOW_JONES_LOGO_LIGHT";

		public const string NetDealerDowJonesLogoLight = "BRANDING_NET_DEALER_DOW_JONES_LOGO_LIGHT";

		public const string NetUseCertificateValidation = "BRANDING_NET_USE_CERTIFICATE_VALIDATION";

		public const string NetCertificatesThumbprint = "BRANDING_NET_CERTIFICATES_THUMBPRINT";

		public const string NetDomainNames = "BRANDING_NET_DOMAIN_NAMES";

		public const string VisibleInstrumentLogo = "BRANDING_VISIBLE_INSTRUMENT_LOGO";

		private static BrandingManager instance;

		private int? sessionTimeout;

		private BrandingNetPolicy configuration = new BrandingNetPolicy();

		private WaitCallback updated;

		private EventHandler connectionsChanged;

		private bool isLoaded;

		/// <summary>
		/// Created on first use by RequestFile and shared by every later file request.
		/// </summary>
		private static TradeSession fileSession;

		private Action<List<string>> rulesUpdated;

		/// <summary>
		/// Raw FUNCTION and BRANDING values received since the last local load; the Utils
		/// assignments in ApplyRules and the snapshot in LoadWorker read from it.
		/// </summary>
		private Dictionary<string, object> appliedRules = new Dictionary<string, object>();

		/// <summary>
		/// Current values read by GetRuleValue and GetRuleText; image and icon rules hold loaded
		/// objects here instead of file names.
		/// </summary>
		private Dictionary<string, object> ruleValues = new Dictionary<string, object>();

		/// <summary>
		/// Maps built-in resource names to rule keys, and several resources may share one key, such
		/// as the bitmap and the dark-theme PNG for BRANDING_NET_LOGO. The icon and splash entries
		/// are computed from the terminal mode during type initialization. A duplicate key would
		/// make that initialization fail.
		/// </summary>
		private static readonly Dictionary<string, string> resourceRuleNames = new Dictionary<string, string>
		{
			{
				"resources.whitelabel.loginlogo.bmp",
				"BRANDING_NET_LOGO"
			},
			{
				"resources.whitelabel.background.bmp",
				"BRANDING_NET_BACKGROUND"
			},
			{
				"resources.whitelabel.banner.bmp",
				"BRANDING_NET_BANNER"
			},
			{
				"resources.whitelabel.brokerinfo.bmp",
				"BRANDING_NET_BROKERIMAGE"
			},
			{
				"resources.whitelabel.instalerbaner.bmp",
				"BRANDING_NET_INSTALLER_BANNER_IMAGE"
			},
			{
				"resources.whitelabel.instalerdialog.bmp",
				"BRANDING_NET_INSTALLER_DIALOG_IMAGE"
			},
			{
				"resources.Icon.ico",
				BrandingManager.GetIconRuleName()
			},
			{
				"resources.RibbonIcon.ico",
				"BRANDING_NET_RIBBONICON"
			},
			{
				"resources.LoadingImage.loadingProcess.gif",
				"BRANDING_NET_LOADING_IMAGE"
			},
			{
				"resources.theme.light.g_login.login_branding.png",
				"BRANDING_NET_LOGO_LIGHT"
			},
			{
				"resources.theme.dark.g_login.login_branding.png",
				"BRANDING_NET_LOGO"
			},
			{
				"resources.theme.dark.g_login.login_branding_dealerTerminal.png",
				"BRANDING_NET_DEALER_LOGO"
			},
			{
				"resources.theme.light.a_header.logo.png",
				"BRANDING_NET_RIBBONICON_LIGHT"
			},
			{
				"resources.theme.dark.a_header.logo.png",
				"BRANDING_NET_RIBBONICON"
			},
			{
				"resources.theme.light.a_header.logo_right.png",
				"BRANDING_NET_RIBBONICON_RIGHT_LIGHT"
			},
			{
				"resources.theme.dark.a_header.logo_right.png",
				"BRANDING_NET_RIBBONICON_RIGHT"
			},
			{
				"resources.theme.light.common_icons.TalnoNor.png",
				"BRANDING_NET_DOW_JONES_LOGO_LIGHT"
			},
			{
				"resources.theme.dark.common_icons.TalnoNor.png",
				"BRANDING_NET_DOW_JONES_LOGO"
			},
			{
				"resources.theme.light.a_header.brokerinfo.png",
				"BRANDING_NET_BROKERIMAGE_LIGHT"
			},
			{
				"resources.theme.dark.a_header.brokerinfo.png",
				"BRANDING_NET_BROKERIMAGE"
			},
			{
				"resources.theme.dark.g_login.login_background.png",
				BrandingManager.GetSplashScreenRuleName()
			},
			{
				"resources.theme.dark.g_login.login_background_dealerTerminal.png",
				"BRANDING_DEALER_SPLASH_SCREEN"
			}
		};

		/// <summary>
		/// Maps each generic key to its dealer key. RemapRules inverts it, so each dealer value
		/// lands on the generic key on its left, and the values must be unique.
		/// </summary>
		public static readonly Dictionary<string, string> dealerRemap = new Dictionary<string, string>
		{
			{
				"BRANDING_NET_NAME",
				"BRANDING_NET_DEALER_NAME"
			},
			{
				"BRANDING_NET_INSTALLER_BANNER_IMAGE",
				"BRANDING_NET_DEALER_INSTALLER_BANNER_IMAGE"
			},
			{
				"BRANDING_NET_INSTALLER_BANNER_IMAGE_HASH",
				"BRANDING_NET_DEALER_INSTALLER_BANNER_IMAGE_HASH"
			},
			{
				"BRANDING_UPDATE_CONNECTION_SETTINGS",
				"BRANDING_DEALER_UPDATE_CONNECTION_SETTINGS"
			},
			{
				"BRANDING_NET_CONFIGURAION_HASH",
				"BRANDING_NET_DEALER_CONFIGURATION_HASH"
			},
			{
				"BRANDING_NET_HELP",
				"BRANDING_NET_DEALER_HELP"
			},
			{
				"BRANDING_FORGOTPWD_URL",
				"BRANDING_DEALER_FORGOTPWD_URL"
			},
			{
				"BRANDING_LOGIN_MESSAGE",
				"BRANDING_DEALER_LOGIN_MESSAGE"
			},
			{
				"BRANDING_CLIENT_MINIMAL_VERSION",
				"BRANDING_DEALER_CLIENT_MINIMAL_VERSION"
			},
			{
				"BRANDING_IP_SERVICE_URL",
				"BRANDING_DEALER_IP_SERVICE_URL"
			},
			{
				"FUNCTION_VALIDATE_SSL_CERTIFICATE",
				"FUNCTION_DEALER_VALIDATE_SSL_CERTIFICATE"
			},
			{
				"BRANDING_NET_USE_FINGERPRINT",
				"BRANDING_NET_DEALER_USE_FINGERPRINT"
			},
			{
				"BRANDING_NET_INSTALLER_DIALOG_IMAGE",
				"BRANDING_NET_DEALER_INSTALLER_DIALOG_IMAGE"
			},
			{
				"BRANDING_NET_LOGO",
				"BRANDING_NET_DEALER_LOGO"
			},
			{
				"BRANDING_NET_LOGO_HASH",
				"BRANDING_NET_DEALER_LOGO_HASH"
			},
			{
				"BRANDING_NET_RIBBONICON",
				"BRANDING_NET_DEALER_RIBBONICON"
			},
			{
				"BRANDING_NET_RIBBONICON_HASH",
				"BRANDING_NET_DEALER_RIBBONICON_HASH"
			},
			{
				"BRANDING_NET_RIBBONICON_RIGHT",
				"BRANDING_NET_DEALER_RIBBONICON_RIGHT"
			},
			{
				"BRANDING_NET_RIBBONICON_RIGHT_HASH",
				"BRANDING_NET_DEALER_RIBBONICON_RIGHT_HASH"
			},
			{
				"BRANDING_NET_BROKERIMAGE",
				"BRANDING_NET_DEALER_BROKERIMAGE"
			},
			{
				"BRANDING_NET_DOW_JONES_LOGO",
				"BRANDING_NET_DEALER_DOW_JONES_LOGO"
			},
			{
				"BRANDING_NET_LOGO_LIGHT",
				"BRANDING_NET_DEALER_LOGO_LIGHT"
			},
			{
				"BRANDING_NET_RIBBONICON_LIGHT",
				"BRANDING_NET_DEALER_RIBBONICON_LIGHT"
			},
			{
				"BRANDING_NET_RIBBONICON_RIGHT_LIGHT",
				"BRANDING_NET_DEALER_RIBBONICON_RIGHT_LIGHT"
			},
			{
				"BRANDING_NET_BROKERIMAGE_LIGHT",
				"BRANDING_NET_DEALER_BROKERIMAGE_LIGHT"
			},
			{
				"BRANDING_NET_DOW_JONES_LOGO_LIGHT",
				"BRANDING_NET_DEALER_DOW_JONES_LOGO_LIGHT"
			},
			{
				"BRANDING_LANG_FILE",
				"BRANDING_DEALER_LANG_FILE"
			},
			{
				"BRANDING_LANG_FILE_HASH",
				"BRANDING_DEALER_LANG_FILE_HASH"
			}
		};

		/// <summary>
		/// Same mapping for portfolio-management keys, inverted in the same way.
		/// </summary>
		public static readonly Dictionary<string, string> pmRemap = new Dictionary<string, string>
		{
			{
				"BRANDING_NET_NAME",
				"BRANDING_PM_NAME"
			},
			{
				"BRANDING_NET_INSTALLER_BANNER_IMAGE",
				"BRANDING_PM_INSTALLER_BANNER_IMAGE"
			},
			{
				"BRANDING_NET_INSTALLER_BANNER_IMAGE_HASH",
				"BRANDING_PM_INSTALLER_BANNER_IMAGE_HASH"
			},
			{
				"BRANDING_UPDATE_CONNECTION_SETTINGS",
				"BRANDING_PM_UPDATE_CONNECTION_SETTINGS"
			},
			{
				"BRANDING_NET_CONFIGURAION_HASH",
				"BRANDING_PM_CONFIGURATION_HASH"
			},
			{
				"BRANDING_NET_HELP",
				"BRANDING_PM_HELP"
			},
			{
				"BRANDING_FORGOTPWD_URL",
				"BRANDING_PM_FORGOTPWD_URL"
			},
			{
				"BRANDING_LOGIN_MESSAGE",
				"BRANDING_PM_LOGIN_MESSAGE"
			},
			{
				"BRANDING_CLIENT_MINIMAL_VERSION",
				"BRANDING_PM_CLIENT_MINIMAL_VERSION"
			},
			{
				"FUNCTION_VALIDATE_SSL_CERTIFICATE",
				"FUNCTION_PM_VALIDATE_SSL_CERTIFICATE"
			},
			{
				"BRANDING_IP_SERVICE_URL",
				"BRANDING_PM_IP_SERVICE_URL"
			},
			{
				"BRANDING_NET_INSTALLER_DIALOG_IMAGE",
				"BRANDING_PM_INSTALLER_DIALOG_IMAGE"
			},
			{
				"BRANDING_NET_INSTALLER_DIALOG_IMAGE_HASH",
				"BRANDING_PM_INSTALLER_DIALOG_IMAGE_HASH"
			},
			{
				"BRANDING_NET_LOGO",
				"BRANDING_PM_LOGO"
			},
			{
				"BRANDING_NET_LOGO_HASH",
				"BRANDING_PM_LOGO_HASH"
			},
			{
				"BRANDING_NET_RIBBONICON",
				"BRANDING_PM_RIBBONICON"
			},
			{
				"BRANDING_NET_RIBBONICON_HASH",
				"BRANDING_PM_RIBBONICON_HASH"
			},
			{
				"BRANDING_NET_RIBBONICON_RIGHT",
				"BRANDING_PM_RIBBONICON_RIGHT"
			},
			{
				"BRANDING_NET_RIBBONICON_RIGHT_HASH",
				"BRANDING_PM_RIBBONICON_RIGHT_HASH"
			},
			{
				"BRANDING_NET_LOGO_LIGHT",
				"BRANDING_PM_LOGO_LIGHT"
			},
			{
				"BRANDING_NET_LOGO_LIGHT_HASH",
				"BRANDING_PM_LOGO_LIGHT_HASH"
			},
			{
				"BRANDING_NET_RIBBONICON_LIGHT",
				"BRANDING_PM_RIBBONICON_LIGHT"
			},
			{
				"BRANDING_NET_RIBBONICON_LIGHT_HASH",
				"BRANDING_PM_RIBBONICON_LIGHT_HASH"
			},
			{
				"BRANDING_NET_RIBBONICON_RIGHT_LIGHT",
				"BRANDING_PM_RIBBONICON_RIGHT_LIGHT"
			},
			{
				"BRANDING_NET_RIBBONICON_RIGHT_LIGHT_HASH",
				"BRANDING_PM_RIBBONICON_RIGHT_LIGHT_HASH"
			},
			{
				"BRANDING_LANG_FILE",
				"BRANDING_PM_LANG_FILE"
			},
			{
				"BRANDING_LANG_FILE_HASH",
				"BRANDING_PM_LANG_FILE_HASH"
			},
			{
				"BRANDING_NET_SPLASH_SCREEN",
				"BRANDING_PM_SPLASH_SCREEN"
			}
		};

		/// <summary>
		/// A single MD5 instance used by every ComputeFileHash call.
		/// </summary>
		private static MD5 fileHashAlgorithm = MD5.Create();

		/// <summary>
		/// Rules whose values LoadImages turns from file names into Image objects; a rule not
		/// listed here keeps its file-name string.
		/// </summary>
		private static string[] imageRuleNames = new string[]
		{
			"BRANDING_NET_LOGO",
			"BRANDING_NET_BANNER",
			"BRANDING_NET_BACKGROUND",
			"BRANDING_NET_BROKERIMAGE",
			"BRANDING_NET_INSTALLER_BANNER_IMAGE",
			"BRANDING_NET_INSTALLER_DIALOG_IMAGE",
			"BRANDING_NET_LOADING_IMAGE",
			"BRANDING_NET_LOGO_LIGHT",
			"BRANDING_NET_BROKERIMAGE_LIGHT",
			"BRANDING_NET_RIBBONICON",
			"BRANDING_NET_RIBBONICON_LIGHT",
			"BRANDING_NET_RIBBONICON_RIGHT",
			"BRANDING_NET_RIBBONICON_RIGHT_LIGHT",
			"BRANDING_NET_DOW_JONES_LOGO",
			"BRANDING_NET_DOW_JONES_LOGO_LIGHT",
			"BRANDING_ALGOSTUDIO_SPLASH_SCREEN",
			"BRANDING_ALGOSTUDIO_SPLASH_SCREEN_LIGHT",
			"BRANDING_NET_SPLASH_SCREEN",
			"BRANDING_DEALER_SPLASH_SCREEN",
			"BRANDING_PM_SPLASH_SCREEN",
			"BRANDING_NET_DEALER_LOGO"
		};

		/// <summary>
		/// Handlers of the static Refreshed event, which RaiseUpdated invokes without arguments.
		/// </summary>
		private static SettingsChangedHandler refreshed = null;
	}
}
