/*
 * Holds the script builder's editor and project settings: an output folder for each project type,
 * the last project and folder, the editor font, the text encodings and the debug switches. The
 * constructor fills in defaults from ApplicationInfo and keeps only the listed encodings that the
 * system actually has. Properties exports the persisted values as named DynProperty entries, and
 * callBack reads the same names back, so both must use the same key for each value. Static helpers
 * convert between modelling schemes, their display labels, bar formats and day counts, shorten
 * long file paths, and run a dialog that copies edited project info from one module to another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AppSettings2;
using com.TalnoNor.Trading.util;
using Localization;
using Orders2;
using PlatformScripting;
using Runtime.Script;
using Runtime.Shared;
using ScriptCompilerServices.NET;
using SettingsStorage;
using Ui2;
using Ui3;

namespace ScriptBuilder
{
	internal class BuilderSettings : IThemeable, ISettingsProvider
	{
		/// <summary>
		/// Maps each project type to its output folder. Entries are only added or replaced, never
		/// removed, so the six types set in the constructor always resolve to their own folder.
		/// </summary>
		private Dictionary<ProjectType, string> outputDirectories;

		private string scriptsDirectory;

		/// <summary>
		/// Folder of the entry assembly. It stays null when there is no entry assembly, as happens
		/// when the process is started from unmanaged code.
		/// </summary>
		private string appDirectory;

		private string lastFolder;

		private string lastProject;

		private bool addScriptDataToWatch;

		private bool useFolding;

		private string favoriteFunctions;

		private int maxHistory;

		private FrameworkVersion frameworkVersion;

		private string pcmMethod;

		private Font editorFont;

		/// <summary>
		/// Encodings offered to the user, in the order of the constructor's name list, keeping only
		/// the names the system reports.
		/// </summary>
		private EncodingInfo[] encodings;

		private EncodingInfo defaultEncoding;

		private bool stopOnException;

		private bool profileEnabled;

		internal BuilderSettings()
		{
			this.outputDirectories = new Dictionary<ProjectType, string>();
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly != null)
			{
				this.appDirectory = Path.GetDirectoryName(entryAssembly.Location);
			}
			this.outputDirectories[ProjectType.Macros] = ApplicationInfo.GetMacrosDirectory();
			this.outputDirectories[ProjectType.Strategy] = ApplicationInfo.GetStrategiesDirectory();
			this.outputDirectories[ProjectType.Library] = ApplicationInfo.GetLibrariesDirectory();
			this.outputDirectories[ProjectType.Indicator] = ApplicationInfo.GetIndicatorsDirectory();
			this.outputDirectories[ProjectType.Example] = ApplicationInfo.GetExamplesDirectory();
			this.outputDirectories[ProjectType.Plugin] = ApplicationInfo.GetPluginsDirectory();
			this.scriptsDirectory = ApplicationInfo.GetScriptsDirectory();
			// These defaults hold until callBack loads saved values. maxHistory and pcmMethod are
			// not among the exported properties, so callBack never changes them.
			this.maxHistory = 10;
			this.favoriteFunctions = "";
			this.useFolding = true;
			this.pcmMethod = "ZIP";
			this.frameworkVersion = FrameworkVersion.v40;
			this.EditorFont = new Font("Consolas", 13f, FontStyle.Regular, GraphicsUnit.Pixel, 1);
			string[] array = new string[]
			{
				"utf-8",
				"utf-7",
				"ASMO-708",
				"DOS-720",
				"iso-8859-6",
				"windows-1256",
				"iso-8859-4",
				"windows-1257",
				"ibm852",
				"iso-8859-2",
				"windows-1250",
				"GB18030",
				"hz-gb-2312",
				"big5",
				"cp866",
				"iso-8859-5",
				"koi8-r",
				"koi8-u",
				"windows-1251",
				"iso-8859-7",
				"windows-1253",
				"DOS-862",
				"iso-8859-8-i",
				"iso-8859-8",
				"windows-1255",
				"euc-jp",
				"iso-2022-jp",
				"csISO2022JP",
				"shift_jis",
				"ks_c_5601-1987",
				"euc-kr",
				"iso-2022-kr",
				"iso-8859-3",
				"windows-874",
				"windows-1254",
				"windows-1258",
				"Windows-1252"
			};
			// Each listed name is matched against EncodingInfo.Name. Names this system lacks give
			// null and are filtered out, so the array can be shorter than the list but keeps its
			// order.
			EncodingInfo[] systemEncodings = Encoding.GetEncodings();
			this.encodings = (from x in array.Select(delegate(string y)
			{
				return systemEncodings.Where((EncodingInfo info) => info.Name == y).FirstOrDefault<EncodingInfo>();
			})
			where x != null
			select x).ToArray<EncodingInfo>();
			// The default is chosen in three steps: UTF-8, then the system default encoding, then
			// the first entry. The last step needs at least one listed name to have matched.
			this.defaultEncoding = this.encodings.Where((EncodingInfo x) => x.Name == Encoding.UTF8.BodyName).FirstOrDefault<EncodingInfo>();
			if (this.defaultEncoding == null)
			{
				this.defaultEncoding = this.encodings.Where((EncodingInfo x) => x.Name == Encoding.Default.BodyName).FirstOrDefault<EncodingInfo>();
			}
			if (this.defaultEncoding == null)
			{
				this.defaultEncoding = this.encodings[0];
			}
		}

		/// <summary>
		/// Labels join their parts with non-breaking spaces, and ParsePeriodLabel and GetBarFormat
		/// compare against these exact strings. Schemes not listed get the minute OHLC label.
		/// </summary>
		public static string GetPeriodLabel(ModellingScheme algoType)
		{
			switch (algoType)
			{
			case ModellingScheme.MinuteClose:
				return "1m\u00A0-\u00A0Close";
			case ModellingScheme.MinuteOpen:
				return "1m\u00A0-\u00A0Open";
			case ModellingScheme.MinuteOhlc:
				return "1m\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C";
			case ModellingScheme.DailyClose:
				return "1D\u00A0-\u00A0Close";
			case ModellingScheme.DailyOpen:
				return "1D\u00A0-\u00A0Open";
			case ModellingScheme.DailyOhlc:
				return "1D\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C";
			case ModellingScheme.Tick:
				return "Tick";
			}
			return "1m\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C";
		}

		/// <summary>
		/// Reverses GetPeriodLabel. Any text not exactly equal to one of its labels falls through
		/// to MinuteOhlc, including the same words with ordinary spaces such as "1m - Close".
		/// </summary>
		public static ModellingScheme ParsePeriodLabel(string val)
		{
			if (!(val == "1m\u00A0-\u00A0Close"))
			{
				if (!(val == "1m\u00A0-\u00A0Open"))
				{
					if (!(val == "1m\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C"))
					{
						if (!(val == "1D\u00A0-\u00A0Close"))
						{
							if (!(val == "1D\u00A0-\u00A0Open"))
							{
								if (!(val == "1D\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C"))
								{
									if (val == "Tick")
									{
										return ModellingScheme.Tick;
									}
								}
								else
								{
									return ModellingScheme.DailyOhlc;
								}
							}
							else
							{
								return ModellingScheme.DailyOpen;
							}
						}
						else
						{
							return ModellingScheme.DailyClose;
						}
					}
					else
					{
						return ModellingScheme.MinuteOhlc;
					}
				}
				else
				{
					return ModellingScheme.MinuteOpen;
				}
			}
			else
			{
				return ModellingScheme.MinuteClose;
			}
			return ModellingScheme.MinuteOhlc;
		}

		/// <summary>
		/// Maps a period label to the space-separated price fields of each bar. For example, the
		/// daily Open label gives "O" and Tick gives "C". The OHMLC and half-step minute labels are
		/// accepted here but are never produced by GetPeriodLabel. Unmatched text gives "O H L C".
		/// </summary>
		public static string GetBarFormat(string val)
		{
			if (!(val == "1m\u00A0-\u00A0Close"))
			{
				if (!(val == "1m\u00A0-\u00A0Open"))
				{
					if (!(val == "1m\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C"))
					{
						if (!(val == "1m\u00A0-\u00A0O\u00A0H\u00A0M\u00A0L\u00A0C"))
						{
							if (!(val == "1m\u00A0-\u00A0O\u00A0OH/2\u00A0H\u00A0HL/2\u00A0L\u00A0LC/2\u00A0C"))
							{
								if (!(val == "1D\u00A0-\u00A0Close"))
								{
									if (!(val == "1D\u00A0-\u00A0Open"))
									{
										if (!(val == "1D\u00A0-\u00A0O\u00A0H\u00A0L\u00A0C"))
										{
											if (val == "Tick")
											{
												return "C";
											}
										}
										else
										{
											return "O H L C";
										}
									}
									else
									{
										return "O";
									}
								}
								else
								{
									return "C";
								}
							}
							else
							{
								return "O OH/2 H HL/2 L LC/2 C";
							}
						}
						else
						{
							return "O H M L C";
						}
					}
					else
					{
						return "O H L C";
					}
				}
				else
				{
					return "O";
				}
			}
			else
			{
				return "C";
			}
			return "O H L C";
		}

		/// <summary>
		/// Months count as 30 days and years as 365, so FiveYears is 5 × 365 = 1825 with no leap
		/// days. Kinds not listed return 0.
		/// </summary>
		public static int GetRangeDays(RangeKind range)
		{
			switch (range)
			{
			case RangeKind.OneDay:
				return 1;
			case RangeKind.ThreeDays:
				return 3;
			case RangeKind.FiveDays:
				return 5;
			case RangeKind.TenDays:
				return 10;
			case RangeKind.FifteenDays:
				return 15;
			case RangeKind.TwentyDays:
				return 20;
			case RangeKind.OneMonth:
				return 30;
			case RangeKind.TwoMonths:
				return 60;
			case RangeKind.ThreeMonths:
				return 90;
			case RangeKind.SixMonths:
				return 180;
			case RangeKind.OneYear:
				return 365;
			case RangeKind.FiveYears:
				return 1825;
			case RangeKind.TenYears:
				return 3650;
			}
			return 0;
		}

		public string GetAbstractPath(string path)
		{
			return Utils.ToAbstractPath(path);
		}

		public string GetRealPath(string path)
		{
			return Utils.ToRealPath(path);
		}

		public string GetOutputDirectory(ProjectType ProjectType)
		{
			if (!this.outputDirectories.ContainsKey(ProjectType))
			{
				// Reached only for a type the constructor did not map. The result can be null when
				// appDirectory was never set.
				return this.appDirectory;
			}
			return this.outputDirectories[ProjectType];
		}

		/// <summary>
		/// Tries to create a missing folder first. A failed creation is ignored and the path is
		/// stored anyway, so callers cannot assume the folder exists.
		/// </summary>
		internal void SetOutputDirectory(ProjectType ProjectType, string path)
		{
			if (!Directory.Exists(path))
			{
				try
				{
					Directory.CreateDirectory(path);
				}
				catch (Exception)
				{
				}
			}
			this.outputDirectories[ProjectType] = path;
		}

		public void log(string s)
		{
			Utils.Log(s, new object[0]);
		}

		internal string AppDirectory
		{
			get
			{
				return this.appDirectory;
			}
		}

		internal string LastFolder
		{
			get
			{
				return this.lastFolder;
			}
			set
			{
				this.lastFolder = value;
			}
		}

		internal string LastProject
		{
			get
			{
				return this.lastProject;
			}
			set
			{
				this.lastProject = value;
			}
		}

		internal bool AddScriptDataToWatch
		{
			get
			{
				return this.addScriptDataToWatch;
			}
		}

		public bool UseFolding
		{
			get
			{
				return this.useFolding;
			}
			set
			{
				this.useFolding = value;
			}
		}

		public string FavoriteFunctions
		{
			get
			{
				return this.favoriteFunctions;
			}
			set
			{
				this.favoriteFunctions = value;
			}
		}

		internal int MaxHistory
		{
			get
			{
				return this.maxHistory;
			}
			set
			{
				// Negative values are ignored, so setting -1 keeps the previous value (10 by
				// default). Zero is accepted.
				if (value >= 0)
				{
					this.maxHistory = value;
				}
			}
		}

		/// <summary>
		/// Drops leading directory segments until the text fits, then marks the cut. For example,
		/// "C:\a\b\c\file.cs" with length 12 loses "\a", "\b" and "\c" and ends as "C:\file.cs" (10
		/// chars). That is still over the 9-char target, but it has only one backslash left, so the
		/// loop stops and the result becomes "C:\...\file.cs". The result can therefore be longer
		/// than length.
		/// </summary>
		internal static string ShortenFileName(string origFileName, int length)
		{
			string text = "\\";
			string text2 = origFileName;
			while (text2.Length > length - 3)
			{
				// Removes the text from the first backslash up to, but not including, the second
				// one. This keeps the drive part and the rest of the path. The loop stops once
				// fewer than two backslashes remain.
				int num = text2.IndexOf(text);
				int num2 = text2.IndexOf(text, num + 1);
				if (num == -1 || num2 == -1)
				{
					break;
				}
				text2 = text2.Remove(num, num2 - num);
			}
			if (text2 != origFileName)
			{
				// Only a colon followed by a backslash gets the ellipsis, so a shortened path with
				// no drive colon carries no marker.
				text2 = text2.Replace(":" + text, string.Concat(new string[]
				{
					":",
					text,
					"...",
					text
				}));
			}
			return text2;
		}

		/// <summary>
		/// Builds a new list on every read. Each entry's name is the key that callBack switches on,
		/// so renaming it on one side only stops that value from loading.
		/// </summary>
		public ArrayList Properties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				DynProperty dynProperty = null;
				string name = "property.Scripts";
				dynProperty = new DynProperty("builder.LastProject", this.lastProject, 17, "property.hidden");
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("builder.LastFolder", this.lastFolder, 170, "property.hidden");
				dynProperty.FileFolderSelectorType = FileFolderSelectorType.FolderSelector;
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("property.builder.UseFolding", this.useFolding, 4, "property.hidden");
				arrayList.Add(dynProperty);
				// Debug-only entries are exported only while debug features are on. callBack still
				// applies them whenever they appear in its input.
				if (Utils.DebugFeaturesEnabled)
				{
					dynProperty = new DynProperty("builder.AddScriptDataToWatch", this.addScriptDataToWatch, 4, name);
					dynProperty.SortIndex = 101;
					arrayList.Add(dynProperty);
					dynProperty = new DynProperty("builder.StopOnException", this.stopOnException, 4, name);
					dynProperty.SortIndex = 102;
					arrayList.Add(dynProperty);
					dynProperty = new DynProperty("property.builder.ViewLog", ScriptDebugLog.ViewLog, 4, name);
					dynProperty.SortIndex = 106;
					arrayList.Add(dynProperty);
				}
				dynProperty = new DynProperty("builder.FavoriteFunctions", this.favoriteFunctions, 3, "property.hidden");
				arrayList.Add(dynProperty);
				// The last-used project info values are read from and written to ProjectDefaults,
				// not to fields of this object.
				dynProperty = new DynProperty("builder.LastAuthor", ProjectDefaults.LastAuthor, 3, "property.hidden");
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("builder.LastComment", ProjectDefaults.LastComment, 3, "property.hidden");
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("builder.LastCompany", ProjectDefaults.LastCompany, 3, "property.hidden");
				arrayList.Add(dynProperty);
				dynProperty = new DynProperty("builder.LastCopyright", ProjectDefaults.LastCopyright, 3, "property.hidden");
				arrayList.Add(dynProperty);
				return arrayList;
			}
		}

		public void callBack(ArrayList v)
		{
			// The scripts directory is re-read from ApplicationInfo on every load rather than
			// taken from the property list.
			this.scriptsDirectory = ApplicationInfo.GetScriptsDirectory();
			foreach (DynProperty dynProperty in v)
			{
				string name;
				// Names that do not match a case are ignored. Boolean entries are unboxed with
				// (bool), so a null or non-boolean value throws. String casts let null through,
				// but the FavoriteFunctions case calls ToString and so needs a non-null value.
				switch (name = dynProperty.Name)
				{
				case "builder.LastProject":
					this.lastProject = (string)dynProperty.Value;
					break;
				case "builder.LastFolder":
					this.lastFolder = (string)dynProperty.Value;
					break;
				case "property.builder.UseFolding":
					this.UseFolding = (bool)dynProperty.Value;
					break;
				case "builder.AddScriptDataToWatch":
					this.addScriptDataToWatch = (bool)dynProperty.Value;
					break;
				case "builder.FavoriteFunctions":
					this.favoriteFunctions = dynProperty.Value.ToString();
					break;
				case "builder.LastAuthor":
					ProjectDefaults.LastAuthor = (string)dynProperty.Value;
					break;
				case "builder.LastComment":
					ProjectDefaults.LastComment = (string)dynProperty.Value;
					break;
				case "builder.LastCompany":
					ProjectDefaults.LastCompany = (string)dynProperty.Value;
					break;
				case "builder.LastCopyright":
					ProjectDefaults.LastCopyright = (string)dynProperty.Value;
					break;
				case "builder.StopOnException":
					this.stopOnException = (bool)dynProperty.Value;
					break;
				case "property.builder.ViewLog":
					ScriptDebugLog.ViewLog = (bool)dynProperty.Value;
					break;
				}
			}
		}

		public FrameworkVersion FrameworkVersion
		{
			get
			{
				return this.frameworkVersion;
			}
		}

		/// <summary>
		/// Reads six fields from getInfo and writes the edited values to setInfo, which may be a
		/// different object. When Dispatch returns false, setInfo is left untouched and the method
		/// returns false. Otherwise every field is copied back and the method returns true.
		/// </summary>
		internal static bool EditProjectInfo(IProjectModule getInfo, IWritableProjectModule setInfo)
		{
			ArrayList arrayList = new ArrayList();
			DynProperty dynProperty = null;
			dynProperty = new DynProperty("Name", getInfo.Name, 3, "property.appearance");
			dynProperty.PropertyComment = Localizer.GetString("builder.mainform.name");
			arrayList.Add(dynProperty);
			dynProperty = new DynProperty("Version", getInfo.Version, 3, "property.appearance");
			dynProperty.PropertyComment = Localizer.GetString("builder.mainform.version");
			arrayList.Add(dynProperty);
			dynProperty = new DynProperty("property.Author", getInfo.Author, 3, "property.appearance");
			dynProperty.PropertyComment = Localizer.GetString("builder.mainform.author");
			arrayList.Add(dynProperty);
			dynProperty = new DynProperty("property.Company", getInfo.Company, 3, "property.appearance");
			dynProperty.PropertyComment = Localizer.GetString("builder.mainform.company");
			arrayList.Add(dynProperty);
			dynProperty = new DynProperty("Comments", getInfo.Comments, 3, "property.appearance");
			dynProperty.PropertyComment = Localizer.GetString("builder.mainform.comments");
			arrayList.Add(dynProperty);
			dynProperty = new DynProperty("Copyright", getInfo.Copyright, 3, "property.appearance");
			dynProperty.PropertyComment = Localizer.GetString("builder.mainform.copyrights");
			arrayList.Add(dynProperty);
			DynPropertiesForm dynPropertiesForm = new DynPropertiesForm(arrayList);
			if (!ActionDispatcher.Dispatch(new ColumnsDialogRequest(arrayList, dynPropertiesForm, ColumnsDialogKind.Properties)))
			{
				return false;
			}
			foreach (DynProperty dynProperty2 in dynPropertiesForm.Properties)
			{
				string name;
				// Each field shown in the dialog is written back by its name.
				switch (name = dynProperty2.Name)
				{
				case "Name":
					setInfo.Name = (string)dynProperty2.Value;
					break;
				case "Version":
					setInfo.Version = (string)dynProperty2.Value;
					break;
				case "property.Author":
					setInfo.Author = (string)dynProperty2.Value;
					break;
				case "property.Company":
					setInfo.Company = (string)dynProperty2.Value;
					break;
				case "Comments":
					setInfo.Comments = (string)dynProperty2.Value;
					break;
				case "Copyright":
					setInfo.Copyright = (string)dynProperty2.Value;
					break;
				}
			}
			return true;
		}

		public string PCMMethod
		{
			get
			{
				return this.pcmMethod;
			}
			set
			{
				this.pcmMethod = value;
			}
		}

		/// <summary>
		/// These path tokens are resolved by GetRealPath. IsInSampleFolder builds its example path
		/// from the same program-folder token.
		/// </summary>
		public string PATH_PROGRAM_FOLDER
		{
			get
			{
				return "[%PROGRAM%]";
			}
		}

		public string PATH_APPLICATION_DATA_SCRIPTS
		{
			get
			{
				return "[%APP_DATA%]\\Scripts";
			}
		}

		public string PATH_MY_SCRIPTS
		{
			get
			{
				return ApplicationInfo.GetMyScriptsPath();
			}
		}

		/// <summary>
		/// Only the file's immediate folder is compared, case-insensitively, with the example macro
		/// folder and the Example project folder, so a file in a subfolder of either does not
		/// match. The trailing backslash is trimmed because Path.GetDirectoryName returns folders
		/// without one.
		/// </summary>
		internal bool IsInSampleFolder(string fileName)
		{
			string directoryName = Path.GetDirectoryName(fileName);
			string strB = this.GetRealPath("[%PROGRAM%]\\Examples\\Macroses");
			string strB2 = ApplicationInfo.GetProjectDirectory(ProjectType.Example).TrimEnd(new char[]
			{
				'\\'
			});
			return string.Compare(directoryName, strB, true) == 0 || string.Compare(directoryName, strB2, true) == 0;
		}

		/// <summary>
		/// Each call creates a new object; nothing is cached.
		/// </summary>
		public object GetCSharpClass()
		{
			return new CSharpScript();
		}

		public IPlatformApi GetPlatformClass()
		{
			return new PlatformApi();
		}

		public Font EditorFont
		{
			get
			{
				return this.editorFont;
			}
			private set
			{
				this.editorFont = value;
			}
		}

		internal static string FormatEncodingName(EncodingInfo encoding)
		{
			return string.Format("{0} ({1})", encoding.DisplayName, encoding.Name);
		}

		/// <summary>
		/// Produces "DisplayName (Name)" strings in encodings order. FindEncoding expects exactly
		/// these strings back.
		/// </summary>
		public List<string> GetEncodingNames()
		{
			return (from x in this.encodings
			select BuilderSettings.FormatEncodingName(x)).ToList<string>();
		}

		public EncodingInfo FindEncoding(string name)
		{
			// Returns null when no formatted name matches. A bare name such as "utf-8" does not
			// match, because the formatted form always has a parenthesised suffix.
			return this.encodings.Where((EncodingInfo x) => BuilderSettings.FormatEncodingName(x) == name).FirstOrDefault<EncodingInfo>();
		}

		public EncodingInfo DefaultEncoding
		{
			get
			{
				return this.defaultEncoding;
			}
			set
			{
				// Assigning the current reference does nothing and raises no event. Otherwise
				// EncodingChanging fires before the field changes, so handlers receive the new
				// value while DefaultEncoding still returns the old one.
				if (this.defaultEncoding == value)
				{
					return;
				}
				if (this.EncodingChanging != null)
				{
					this.EncodingChanging(value);
				}
				this.defaultEncoding = value;
			}
		}

		public event Action<EncodingInfo> EncodingChanging;

		public bool StopOnException
		{
			get
			{
				return this.stopOnException;
			}
			set
			{
				this.stopOnException = value;
			}
		}

		public bool ProfileEnabled
		{
			get
			{
				return this.profileEnabled;
			}
			set
			{
				this.profileEnabled = value;
			}
		}

		private string FormatFrameworkVersion(FrameworkVersion version)
		{
			// v40 is shown as the combined "v40-v45" label, and ParseFrameworkVersion maps that
			// label back. Other versions use their enum name.
			if (version == FrameworkVersion.v40)
			{
				return "v40-v45";
			}
			return version.ToString();
		}

		private FrameworkVersion ParseFrameworkVersion(string version)
		{
			if (version == "v40-v45")
			{
				return FrameworkVersion.v40;
			}
			// Other text is parsed case-insensitively as an enum name. Enum.Parse throws
			// ArgumentException for a name that is not defined.
			return (FrameworkVersion)Enum.Parse(typeof(FrameworkVersion), version, true);
		}
	}
}
