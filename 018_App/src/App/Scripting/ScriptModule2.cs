/*
 * Keeps one script module: its source text, descriptive metadata, chart line settings, function
 * settings, output paths and the other modules it references. Load reads a module file in one of
 * two layouts: a hex-encrypted XML metadata header followed by source, or plain source with an
 * optional .prj sidecar. When neither gives metadata, it falls back to the solution's base
 * information. Save writes the same header back, and the same XML element names are read by Load.
 * A change flag, shared with an attached editor document, drives NeedCompilation, RefreshSource
 * and the rewrite in Open2. Each add or remove of a reference rebuilds the cached descriptor
 * tables of all referenced modules.
 */
namespace App.Scripting
{
	using App.Security;
	using Bytecode;
	using Descriptors;
	using LanguageConfig;
	using global::Runtime.Shared;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Threading.Tasks;
	using System.Xml;

	public partial class ScriptModule2 : ProjectModule, IProjectInfo, IDisposable, IFunctionSettings
	{
		/// <summary>
		/// Full path of the compiled .pcm output, recomputed by GetExeFileName whenever the label,
		/// the output directory or the project name changes.
		/// </summary>
		protected string ExeFilePath;
		private IndicatorSettings chartLayout;
		/// <summary>
		/// Set by the OutputDirectory setter so other code can tell the output location was moved
		/// after construction.
		/// </summary>
		protected bool OutputPathChanged;
		private int maxBarsBack;
		private bool enableAlert;
		private bool enableComments;
		private bool updateValueIntrabar;
		/// <summary>
		/// Last source text taken into the module. When an editor is attached, RefreshSource copies
		/// the editor text into it only while IsChanged is true.
		/// </summary>
		protected string SourceCode;
		/// <summary>
		/// Module-level change flag; the IsChanged getter also reports the attached editor's own
		/// flag.
		/// </summary>
		private bool isChanged;
		private IEditorDocument textSource;
		/// <summary>
		/// Referenced modules keyed by their FileName, so one file can be referenced at most once.
		/// </summary>
		private Dictionary<string, ProjectModule> references;
		private EncodingInfo fileEncoding;
		protected const string MetadataStartTag = "<metadata>";
		protected const string MetadataEndTag = "</metadata>";
		internal bool notificationsEnabled;
		public LanguageDefinition LanguageInfo;
		/// <summary>
		/// Language stored under exanLang in the metadata; ExanLanguage returns it only when
		/// LanguageInfo is missing or is OLDLanguage.
		/// </summary>
		private ProgramLanguage exanLanguage;
		/// <summary>
		/// Per-referenced-module function descriptors, keyed by module Name and rebuilt by
		/// RebuildReferencedDescriptors.
		/// </summary>
		private Dictionary<string, DescriptorCollection> referencedFunctions;
		/// <summary>
		/// Per-referenced-module variables, inputs and constants combined into one collection per
		/// module Name.
		/// </summary>
		private Dictionary<string, DescriptorCollection> referencedMembers;
		/// <summary>
		/// Every descriptor of every referenced module, returned by GetReferencedDescriptors.
		/// </summary>
		private DescriptorCollection referencedDescriptors;
		internal string ModuleDirectory
		{
			get
			{
				return Path.GetDirectoryName(label);
			}
		}

		public override string ExeFileName
		{
			get
			{
				return this.ExeFilePath;
			}
		}

		/// <summary>
		/// Adds a trailing backslash to outputDirectory as a side effect before combining. For
		/// example, "C:\Out" with FileName "Trend.x" gives "C:\Out\Trend.pcm".
		/// </summary>
		protected virtual string GetExeFileName()
		{
			if (!this.outputDirectory.EndsWith("\\"))
			{
				this.outputDirectory = this.outputDirectory + "\\";
			}
			return Path.ChangeExtension(Path.Combine(this.outputDirectory, this.BaseFileName), ".pcm");
		}

		private string XmlFilePath
		{
			get
			{
				// Replaces every ".pcm" in the path, not only the extension.
				return this.ExeFileName.Replace(".pcm", ".xml");
			}
		}

		public string BaseFileName
		{
			get
			{
				return Path.GetFileNameWithoutExtension(this.FileName);
			}
		}

		public string QbrFilePath
		{
			get
			{
				// Same trailing-backslash normalisation as GetExeFileName, done here before plain
				// string concatenation.
				if (!this.outputDirectory.EndsWith("\\"))
				{
					this.outputDirectory = this.outputDirectory + "\\";
				}
				return this.outputDirectory + BaseFileName + ".qbr";
			}
		}

		public override bool NeedCompilation
		{
			get
			{
				// Recompiles when there is no compiled result, when there are unsaved changes, or
				// when the .pcm file is missing. TestModule is cleared by DropCompilationResult
				// and by GetCurrentText when the editor text differs.
				return TestModule == null || this.IsChanged || !File.Exists(this.ExeFileName);
			}
		}

		public IndicatorSettings ChartLayout
		{
			get
			{
				return chartLayout;
			}
		}

		public override string OutputDirectory
		{
			get
			{
				return base.OutputDirectory;
			}
			set
			{
				// The base setter runs first so that GetExeFileName builds the path from the new
				// directory.
				base.OutputDirectory = value;
				ExeFilePath = GetExeFileName();
				OutputPathChanged = true;
			}
		}

		public override bool IsSeries
		{
			get
			{
				return base.IsSeries;
			}
			set
			{
				// The flag is sticky: it is never cleared here. Setting the same value keeps the
				// current flag, and a different value turns it on. The same pattern is used by
				// every IFunctionSettings setter below.
				this.IsChanged = IsChanged || isSeries != value;
				isSeries = value;
			}
		}

		ScriptDataTypes IFunctionSettings.FunctionType
		{
			get
			{
				return functionType;
			}
			set
			{
				this.IsChanged = IsChanged || this.functionType != value;
				this.functionType = value;
			}
		}

		int IFunctionSettings.MaxBarsBack
		{
			get
			{
				return this.maxBarsBack;
			}
			set
			{
				// For example, 50 to 50 leaves the flag as it was, while 50 to 100 sets it to
				// true.
				this.IsChanged = IsChanged || this.maxBarsBack != value;
				this.maxBarsBack = value;
			}
		}

		bool IFunctionSettings.EnableAlert
		{
			get
			{
				return this.enableAlert;
			}
			set
			{
				this.IsChanged = IsChanged || this.enableAlert != value;
				this.enableAlert = value;
			}
		}

		bool IFunctionSettings.EnableComments
		{
			get
			{
				return this.enableComments;
			}
			set
			{
				this.IsChanged = IsChanged || this.enableComments != value;
				this.enableComments = value;
			}
		}

		bool IFunctionSettings.UpdateValueIntrabar
		{
			get
			{
				return this.updateValueIntrabar;
			}
			set
			{
				this.IsChanged = IsChanged || this.updateValueIntrabar != value;
				this.updateValueIntrabar = value;
			}
		}

		public string Source
		{
			get
			{
				return this.SourceCode;
			}
		}

		public override bool IsChanged
		{
			get
			{
				// True if either this module or the attached editor document reports a change.
				return this.isChanged || this.textSource != null && this.textSource.IsChanged;
			}
			set
			{
				// Acts only on a real change. Only a true value is pushed to the editor, so
				// clearing this flag leaves the editor's own flag alone, and the getter can still
				// report true. Exceptions from the editor are swallowed.
				try
				{
					if (isChanged != value)
					{
						isChanged = value;
						if (value && textSource != null)
						{
							textSource.SetChanged(isChanged);
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public void MarkChanged()
		{
			IsChanged = true;
		}

		public virtual void DropCompilationResult()
		{
			TestModule = null;
		}

		public bool HasLineBreak(int line)
		{
			return false;
		}

		public IEditorDocument TextSource
		{
			get
			{
				return this.textSource;
			}
			set
			{
				this.textSource = value;
			}
		}

		private string GetCurrentText()
		{
			// Reading from the editor discards the compiled result whenever its text differs from
			// the cached SourceCode, which makes NeedCompilation return true.
			if (textSource != null)
			{
				string text = textSource.GetText();
				if (this.SourceCode != text)
				{
					TestModule = null;
				}
				return text;
			}
			return this.SourceCode;
		}

		public void RefreshSource()
		{
			// Copies editor text into SourceCode only when a change is flagged; otherwise the
			// cached text is kept.
			if (IsChanged)
			{
				this.SourceCode = this.GetCurrentText();
			}
		}

		public event FileNameValidator FileCheckRequested;

		private bool RaiseFileCheckRequested(string fileName)
		{
			// With no subscriber this returns false, so Save goes on to write the file.
			return FileCheckRequested != null && FileCheckRequested(fileName);
		}

		public List<ProjectModule> ReferencedModules
		{
			get
			{
				// Returns a copy, so changing the list does not change the reference table.
				return new List<ProjectModule>(this.references.Values);
			}
		}

		internal override bool ContainsReference(ProjectModule mod)
		{
			if (mod == null)
			{
				return false;
			}
			// Matches by FileName, the same key that AddReference uses.
			return references.ContainsKey(mod.FileName);
		}

		internal ProjectModule FindReferencedModule(string fileName)
		{
			if (!this.references.ContainsKey(fileName))
			{
				return null;
			}
			return this.references[fileName];
		}

		public bool AddReference(string fileName)
		{
			// References are kept only for languages that use platform execution. For other
			// languages every add is refused.
			if (!this.LanguageInfo.UsesPlatformExecution)
			{
				return false;
			}
			// The table is keyed by the opened module's FileName, not by the argument, so two
			// spellings of one path are stored once when Open normalises them.
			ProjectModule module = ProjectModule.Open(fileName, solution);
			if (module != null && !this.references.ContainsKey(module.FileName))
			{
				this.references[module.FileName] = module;
				// Descriptor caches are rebuilt from all references before listeners are told, so
				// handlers see up-to-date descriptors.
				RebuildReferencedDescriptors();
				RaiseReferenceAdded(this, module.FileName);
				return true;
			}
			return false;
		}

		public bool RemoveReference(ProjectModule module)
		{
			if (module != null && this.references.ContainsKey(module.FileName))
			{
				this.references.Remove(module.FileName);
				RebuildReferencedDescriptors();
				RaiseReferenceRemoved(this, module.FileName);
				return true;
			}
			return false;
		}

		public event ModuleEventHandler ReferenceAdded;

		internal void RaiseReferenceAdded(ProjectModule module, string referenceName)
		{
			if (this.ReferenceAdded != null)
			{
				this.ReferenceAdded(module, new NameEventArgs(referenceName));
			}
		}

		public event ModuleEventHandler ReferenceRemoved;

		internal void RaiseReferenceRemoved(ProjectModule module, string referenceName)
		{
			if (this.ReferenceRemoved != null)
			{
				this.ReferenceRemoved(module, new NameEventArgs(referenceName));
			}
		}

		/// <summary>
		/// Treats any zero byte as a sign of UTF-16 (Encoding.Unicode). The loop stops before the
		/// last byte, so that byte is never examined. An empty or one-byte array returns the
		/// default.
		/// </summary>
		public static Encoding DetectEncoding(byte[] bytes, Encoding defaultEncoding)
		{
			for (int i = 0; i < bytes.Length - 1; i++)
			{
				if (bytes[i] == 0)
				{
					return Encoding.Unicode;
				}
			}
			return defaultEncoding;
		}

		public static Encoding DetectEncoding(string text, Encoding defaultEncoding)
		{
			// Round-trips the text through the default encoding. If any character is lost, the
			// text needs UTF-16. For example, text the default code page can hold comes back equal
			// and keeps the default.
			byte[] bytes = defaultEncoding.GetBytes(text);
			string @string = defaultEncoding.GetString(bytes);
			if (text == @string)
			{
				return defaultEncoding;
			}
			return Encoding.Unicode;
		}

		public EncodingInfo FileEncoding
		{
			get
			{
				return this.fileEncoding;
			}
			set
			{
				this.fileEncoding = value;
			}
		}

		/// <summary>
		/// Order of precedence: the module's own encoding, then the solution default, then the
		/// system default. Save does not call this; it picks its encoding from the source text
		/// through DetectEncoding.
		/// </summary>
		public Encoding GetEncoding()
		{
			if (fileEncoding != null)
			{
				return fileEncoding.GetEncoding();
			}
			if (solution != null)
			{
				return solution.Settings.DefaultEncoding.GetEncoding();
			}
			return Encoding.Default;
		}

		public virtual bool Save(string fileName)
		{
			try
			{
				// Editor text is pulled in first so the file gets the current source.
				this.RefreshSource();
				// Saving under a new name re-registers the module with the solution under the new
				// label, and the output path follows it.
				if (label != fileName)
				{
					solution.RemoveModule(this);
					label = fileName;
					solution.AddModule(this);
				}
				ExeFilePath = GetExeFileName();
				// A subscriber returning true ends the save with success before anything is
				// written, and the change flag is left as it was.
				if (RaiseFileCheckRequested(fileName))
				{
					return true;
				}
				XmlDocument xmlDocument = new XmlDocument();
				// The version attribute written in this literal is followed by a second version
				// attribute holding the module's own version.
				xmlDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?><module version=\"2\"/>");
				XmlNode xmlNode = xmlDocument.GetElementsByTagName("module")[0];
				xmlNode.Attributes.Append((XmlAttribute)xmlDocument.ImportNode(ScriptUtilities.CreateAttribute("version", this.version), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("name", this.projectName), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("type", this.projectType), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("language", this.LanguageInfo.Language), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("author", this.author), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("company", this.company), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("comments", this.comments), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("copyrights", this.copyrights), true));
				// Dates are written as dd.MM.yyyy; Load parses expDate back with exactly this
				// pattern in the invariant culture.
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("dateOfCreation", this.dateOfCreation.ToString("dd.MM.yyyy")), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("expDate", this.expirationDate.ToString("dd.MM.yyyy")), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("password", this.password), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("exanLang", this.exanLanguage.ToString()), true));
				XmlNode xmlNode2 = xmlDocument.ImportNode(ScriptUtilities.CreateElement("references", ""), true);
				foreach (string text in this.references.Keys)
				{
					// Reference paths are stored in the solution's abstract form; Load turns them
					// back with GetRealPath.
					string text2 = solution.Settings.GetAbstractPath(text);
					xmlNode2.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("reference", text2), true));
				}
				xmlNode.AppendChild(xmlNode2);
				xmlNode.AppendChild(xmlDocument.ImportNode(chartLayout.ToXmlNode(xmlDocument), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("series", this.IsSeries), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("retType", this.functionType), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("maxBarsBack", this.maxBarsBack), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("enableAlerts", this.enableAlert), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("enableCmtry", this.enableComments), true));
				xmlNode.AppendChild(xmlDocument.ImportNode(ScriptUtilities.CreateElement("enableIntrabar", this.updateValueIntrabar), true));
				// The file encoding is chosen from the source text itself: the system default if
				// it holds every character, otherwise UTF-16.
				Encoding encoding = DetectEncoding(this.SourceCode, Encoding.Default);
				using (StreamWriter streamWriter = new StreamWriter(fileName, false, encoding))
				{
				// One language gets the bare source with no metadata header; every other language
				// gets the encrypted XML header between the metadata tags.
				if (LanguageInfo.Language == ProgramLanguage.MIKAEL_NOV)
				{
					streamWriter.Write(this.SourceCode);
				}
				else
				{
					streamWriter.Write("<metadata>\n" + CryptoHelper.EncryptToHex(xmlDocument.OuterXml) + "\n</metadata>\n" + this.SourceCode);
				}
				streamWriter.Close();
				}
				IsChanged = false;
				return true;
			}
			catch (Exception)
			{
				// Any failure leaves the module flagged as changed so the unsaved state is not
				// lost, and returns false.
				IsChanged = true;
				return false;
			}
		}

		public override bool Save()
		{
			// Saved is raised only on success and only through this overload, not when
			// Save(fileName) is called directly.
			bool saved = this.Save(label);
			if (saved && this.Saved != null)
			{
				this.Saved(this, EventArgs.Empty);
			}
			return saved;
		}

		/// <summary>
		/// Raised after the module was written to its file (Save); the editor drops its error markers then.
		/// </summary>
		public event EventHandler Saved;

		/// <summary>
		/// A bare name is placed under Packages and its extension is forced to .pcm. For example,
		/// "Core" becomes "[%PROGRAM%]\Packages\Core.pcm" before GetRealPath resolves it.
		/// </summary>
		protected string ResolveModulePath(string refName)
		{
			if (refName.IndexOf("\\") == -1)
			{
				refName = "Packages\\" + refName;
			}
			refName = Path.ChangeExtension(refName, ".pcm");
			return solution.Settings.GetRealPath("[%PROGRAM%]\\" + refName);
		}

		/// <summary>
		/// Returns the source after the closing tag and puts the trimmed text between the tags into
		/// xml. For example, "&lt;metadata&gt;\nABC\n&lt;/metadata&gt;\r\nsrc" gives xml "ABC" and
		/// returns "src".
		/// </summary>
		internal static string SplitMetadata(string loadedData, out string xml)
		{
			if (loadedData.StartsWith("<metadata>"))
			{
				int num = loadedData.IndexOf("</metadata>");
				string text = loadedData.Substring(num + "</metadata>".Length);
				// At most one CR and then one LF are removed, which undoes the single "\n" that
				// Save writes after the closing tag.
				if (text.StartsWith("\r"))
				{
					text = text.Remove(0, 1);
				}
				if (text.StartsWith("\n"))
				{
					text = text.Remove(0, 1);
				}
				// If the closing tag is missing, num is -1, the length below is negative and
				// Substring throws; Load catches this and returns false.
				int num2 = loadedData.IndexOf("<metadata>") + "<metadata>".Length;
				xml = loadedData.Substring(num2, num - num2);
				xml = xml.Trim();
				return text;
			}
			xml = "";
			return loadedData;
		}

		internal override bool Load(string fileName, bool isTestingMode = false)
		{
			// The label is set before parsing, so it keeps the requested path even when loading
			// fails.
			this.xmlDocument = null;
			this.label = fileName;
			try
			{
				byte[] bytes = File.ReadAllBytes(fileName);
				Encoding encoding = DetectEncoding(bytes, Encoding.Default);
				// A leading byte-order mark is trimmed so the metadata tag check can match.
				string @string = encoding.GetString(bytes).TrimStart('\uFEFF');
				// This branch runs when the file starts exactly with the tag. Leading whitespace
				// sends the file to the .prj branch.
				if (@string.StartsWith("<metadata>"))
				{
					string text;
					SourceCode = SplitMetadata(@string, out text);
					XmlDocument metadataDocument = new XmlDocument();
					// With no resolver, the decrypted XML cannot pull in external entities or
					// files.
					metadataDocument.XmlResolver = null;
					metadataDocument.LoadXml(CryptoHelper.DecryptFromHex(text));
					XmlNode xmlNode = metadataDocument.GetElementsByTagName("module")[0];
					this.version = xmlNode.Attributes["version"].Value;
					// Unknown element names are ignored. References need LanguageInfo, because
					// AddReference reads it, and Save writes language before references, which
					// keeps that order.
					foreach (XmlNode xmlNode2 in xmlNode.ChildNodes)
					{
						switch (xmlNode2.Name)
						{
							case "name":
								this.projectName = xmlNode2.InnerText;
								break;
							case "language":
								this.LanguageInfo = LanguageRegistry.Instance.FindByLanguage((ProgramLanguage)Enum.Parse(typeof(ProgramLanguage), xmlNode2.InnerText, true));
								break;
							case "type":
								this.projectType = (ProjectType)Enum.Parse(typeof(ProjectType), xmlNode2.InnerText, true);
								break;
							case "author":
								this.author = xmlNode2.InnerText;
								break;
							case "company":
								this.company = xmlNode2.InnerText;
								break;
							case "comments":
								this.comments = xmlNode2.InnerText;
								break;
							case "copyrights":
								this.copyrights = xmlNode2.InnerText;
								break;
							case "dateOfCreation":
								this.dateOfCreation = ScriptUtilities.ParseDate(xmlNode2.InnerText);
								break;
							case "expDate":
								this.expirationDate = DateTime.ParseExact(xmlNode2.InnerText, "dd.MM.yyyy", CultureInfo.InvariantCulture);
								break;
							case "password":
								this.password = xmlNode2.InnerText;
								break;
							case "references":
								foreach (XmlNode xmlNode3 in xmlNode2.ChildNodes)
								{
									// An entry naming the module itself is skipped, so a module
									// never references itself.
									if (xmlNode3.InnerText != this.projectName)
									{
										string text2 = solution.Settings.GetRealPath(xmlNode3.InnerText);
										// Paths that stay relative after abstract-path expansion
										// are treated as package names and resolved under
										// Packages.
										if (!Path.IsPathRooted(text2))
										{
											text2 = this.ResolveModulePath(text2);
										}
										this.AddReference(text2);
									}
								}
								break;
							case "indicatorOptions":
								this.chartLayout.LoadFromXml(xmlNode2);
								break;
							case "exanLang":
								this.exanLanguage = (ProgramLanguage)Enum.Parse(typeof(ProgramLanguage), xmlNode2.InnerText, true);
								break;
							case "series":
								// Goes through the IsSeries setter, which can raise the change
								// flag; the flag is cleared after the loop.
								this.IsSeries = bool.Parse(xmlNode2.InnerText);
								break;
							case "retType":
								this.functionType = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xmlNode2.InnerText);
								break;
							case "maxBarsBack":
								this.maxBarsBack = int.Parse(xmlNode2.InnerText);
								break;
							case "enableAlerts":
								this.enableAlert = bool.Parse(xmlNode2.InnerText);
								break;
							case "enableCmtry":
								this.enableComments = bool.Parse(xmlNode2.InnerText);
								break;
							case "enableIntrabar":
								this.updateValueIntrabar = bool.Parse(xmlNode2.InnerText);
								break;
						}
					}
					// Makes sure the language's core module is referenced even when the metadata
					// did not list it, except when this module is that core module.
					string text3 = this.LanguageInfo.FileName;
					string fileName2 = ResolveModulePath(text3);
					if (this.LanguageInfo.UsesPlatformExecution && !this.references.ContainsKey(fileName2) && this.projectName != text3)
					{
						this.AddReference(fileName2);
					}
					// Loading from a file is not an edit, so any flag raised while parsing is
					// cleared.
					IsChanged = false;
				}
				else
				{
					bool flag2 = true;
					// No metadata header: looks for a sibling .prj file with the same base name.
					string text4 = fileName.Replace(Path.GetExtension(fileName), ".prj");
					if (File.Exists(text4))
					{
						XmlDocument xmlDocument2 = new XmlDocument();
						xmlDocument2.XmlResolver = null;
						try
						{
							xmlDocument2.Load(text4);
						}
						catch (XmlException)
						{
							flag2 = false;
						}
						if (flag2)
						{
							try
							{
								XmlNode xmlNode4 = xmlDocument2.GetElementsByTagName("project")[0];
								// Only .prj files without a version attribute are parsed here. A
								// versioned one sets flag2 to false and falls back to the
								// solution's base information.
								if (xmlNode4.Attributes["version"] == null)
								{
									XmlNode xmlNode5 = ScriptUtilities.FindChildNode(xmlNode4, "projectLanguage");
									XmlNode xmlNode6 = ScriptUtilities.FindChildNode(xmlNode4, "projectType");
									// A legacy .prj without projectType ends the load with failure
									// at once, without the fallback.
									if (xmlNode6 == null)
									{
										return false;
									}
									ProjectType projectType = (ProjectType)Enum.Parse(typeof(ProjectType), xmlNode6.InnerText, true);
									// A missing projectLanguage element means OLDLanguage.
									ProgramLanguage programLanguage = (xmlNode5 == null) ? ProgramLanguage.OLDLanguage : ((ProgramLanguage)Enum.Parse(typeof(ProgramLanguage), xmlNode5.InnerText, true));
									this.projectType = projectType;
									this.LanguageInfo = LanguageRegistry.Instance.FindByLanguage(programLanguage);
									IProjectInfo info = this;
									// Version is built from the major and minor attributes with a
									// space, e.g. "1 2". A missing attribute throws, is caught
									// below and triggers the fallback.
									info.Version = xmlNode4.Attributes["major"].Value + " " + xmlNode4.Attributes["minor"].Value;
									// Cleared by isDemo so that a later expDate cannot overwrite
									// the zero expiration date.
									bool flag3 = true;
									foreach (XmlNode xmlNode7 in xmlNode4.ChildNodes)
									{
										switch (xmlNode7.Name)
										{
											case "projectName":
												info.Name = xmlNode7.InnerText;
												break;
											case "projectType":
												Hashtable hashtable = new Hashtable();
												if (xmlNode7.Attributes.Count > 0)
												{
													foreach (XmlAttribute xmlAttribute in xmlNode7.Attributes)
													{
														int num4;
														bool flag4;
														// Each attribute value is typed in order: int, then
														// bool (case-insensitive), then kept as a string.
														// The casts below rely on this, e.g. "-16777216"
														// becomes an int for Color.FromArgb.
														if (int.TryParse(xmlAttribute.InnerText, out num4))
														{
															hashtable.Add(xmlAttribute.Name, num4);
														}
														else if (bool.TryParse(xmlAttribute.InnerText.ToLower(CultureInfo.InvariantCulture), out flag4))
														{
															hashtable.Add(xmlAttribute.Name, flag4);
														}
														else
														{
															hashtable.Add(xmlAttribute.Name, xmlAttribute.InnerText);
														}
													}
													IndicatorSettings settings = this.chartLayout;
													Hashtable hashtable2 = new Hashtable();
													foreach (string text5 in hashtable.Keys)
													{
														if (text5 == "separateWindow")
														{
															this.chartLayout.SeparateWindow = (bool)hashtable[text5];
														}
														else if (text5 != "linesCount")
														{
															// Keys are expected as line.property, e.g.
															// "Line1.Width". A key without a dot makes array[1]
															// throw, which is caught and turns on the fallback.
															string[] array = text5.Split('.');
															string text6 = array[0];
															string text7 = array[1];
															// If a line can neither be found nor added, the
															// break leaves the attribute loop and the remaining
															// attributes are skipped.
															if (!settings.ContainsLine(text6) && settings.AddNamedLine(text6) == null)
															{
																break;
															}
															if (text7 == "Color")
															{
																settings[text6].color = System.Drawing.Color.FromArgb((int)hashtable[text5]);
															}
															else if (text7 == "Style")
															{
																settings[text6].style = (int)hashtable[text5];
															}
															else if (text7 == "Width")
															{
																settings[text6].width = (int)hashtable[text5];
															}
															else if (text7 == "Name")
															{
																// Names are collected and applied only after all
																// colour, style and width values are set, so every
																// lookup in the first pass still uses the
																// attribute's line key.
																hashtable2[text6] = (string)hashtable[text5];
															}
														}
													}
													foreach (string text8 in hashtable2.Keys)
													{
														settings[text8].name = (string)hashtable2[text8];
													}
												}
												break;
											case "author":
												info.Author = xmlNode7.InnerText;
												break;
											case "isDemo":
												// isDemo forces the expiration to zero ticks
												// whatever order it has relative to expDate.
												info.ExpirationDate = new DateTime(0L);
												flag3 = false;
												break;
											case "company":
												info.Company = xmlNode7.InnerText;
												break;
											case "expDate":
												if (flag3)
												{
													// expDate in this legacy format is a tick count, not
													// a formatted date.
													info.ExpirationDate = new DateTime(long.Parse(xmlNode7.InnerText));
												}
												break;
											case "comments":
												info.Comments = xmlNode7.InnerText;
												break;
											case "password":
												// In the .prj format this field is stored
												// hex-encrypted and is decrypted on load.
												info.Password = CryptoHelper.DecryptFromHex(xmlNode7.InnerText);
												break;
											case "copyrights":
												info.Copyright = xmlNode7.InnerText;
												break;
											case "dateOfCreation":
												info.DateOfCreation = ScriptUtilities.ParseDate(xmlNode7.InnerText);
												break;
										}
									}
								}
								else
								{
									flag2 = false;
								}
							}
							catch (Exception)
							{
								flag2 = false;
							}
						}
					}
					else
					{
						flag2 = false;
					}
					// When no usable metadata was found, the module is described from the
					// solution's base information for this file; the language is inferred from the
					// file extension.
					if (!flag2 && this.solution != null)
					{
						this.solution.BaseInformation.Init(fileName);
						string extension = Path.GetExtension(fileName);
						this.LanguageInfo = LanguageRegistry.Instance.FindByExtension(extension);
						this.projectType = this.solution.BaseInformation.ModuleType;
						// Macros are loaded as strategies marked with isMacro.
						if (this.projectType == ProjectType.Macros)
						{
							this.projectType = ProjectType.Strategy;
							this.isMacro = true;
						}
						this.InitializeFromInfo(this.solution.BaseInformation);
					}
					// Without a metadata header, the whole file text is the source.
					this.SourceCode = @string;
					if (this.LanguageInfo.UsesPlatformExecution)
					{
						this.AddReference(this.ResolveModulePath(this.LanguageInfo.CoreFilePath));
					}
				}
				// The output directory and exe path are recomputed for both branches once the
				// project type is known.
				if (this.solution != null && this.solution.Settings != null)
				{
					this.outputDirectory = this.GetOutputDirectoryPath();
				}
				this.ExeFilePath = GetExeFileName();
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns dir when it exists, or unchanged when there are no solution settings. If it has
		/// invalid path characters or cannot be created, the module's default output directory is
		/// returned instead.
		/// </summary>
		internal string EnsureDirectory(string dir)
		{
			if (Directory.Exists(dir))
			{
				return dir;
			}
			if (Solution == null || Solution.Settings == null)
			{
				return dir;
			}
			if (dir.IndexOfAny(Path.GetInvalidPathChars()) > -1)
			{
				return this.GetOutputDirectoryPath();
			}
			try
			{
				Directory.CreateDirectory(dir);
			}
			catch (Exception)
			{
				return this.GetOutputDirectoryPath();
			}
			return dir;
		}

		/// <summary>
		/// Opens a module from disk. A module still flagged as changed after loading is saved at
		/// once, so the file is rewritten in the metadata-header format.
		/// </summary>
		public static ScriptModule2 Open2(string fileName, Solution parent)
		{
			ScriptModule2 module = new ScriptModule2(parent);
			if (module.Load(fileName, false))
			{
				module.TouchLanguageRegistry();
				if (module.IsChanged)
				{
					module.Save();
				}
				return module;
			}
			return null;
		}

		private ScriptDataTypes functionType = ScriptDataTypes.Double;

		/// <summary>
		/// LanguageInfo is not set here; Load or the two-argument InitializeFromInfo must set it
		/// before anything reads ModuleLanguage or adds references.
		/// </summary>
		protected ScriptModule2(Solution parent) : base(parent)
		{
			this.SourceCode = string.Copy("");
			if (parent != null && parent.Settings != null)
			{
				// Starts with the solution's Package output directory; Load and InitializeFromInfo
				// later replace it with GetOutputDirectoryPath.
				this.outputDirectory = parent.Settings.GetOutputDirectory(ProjectType.Package);
			}
			else
			{
				this.outputDirectory = string.Copy("");
			}
			this.chartLayout = new IndicatorSettings();
			this.references = new Dictionary<string, ProjectModule>();
			this.isChanged = false;
			this.referencedFunctions = new Dictionary<string, DescriptorCollection>();
			this.referencedMembers = new Dictionary<string, DescriptorCollection>();
			this.referencedDescriptors = new DescriptorCollection();
			this.notificationsEnabled = true;
			this.exanLanguage = ProgramLanguage.OLDLanguage;
		}

		/// <summary>
		/// Expects LanguageInfo and projectType to be set already, because they are used for the
		/// label, the core reference and the indicator line.
		/// </summary>
		protected void InitializeFromInfo(IModuleInfo information)
		{
			projectName = information.Name;
			comments = information.Comments;
			version = information.Version;
			author = information.Author;
			company = information.Company;
			copyrights = information.Copyright;
			dateOfCreation = information.DateOfCreation;
			expirationDate = information.ExpirationDate;
			password = information.Password;
			// Each invalid file-name character is replaced by '#' and its code. For example, "A/B"
			// becomes "A#47B". The loop ends because '#' and digits are valid.
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			int num = projectName.IndexOfAny(invalidFileNameChars);
			while (num >= 0)
			{
				char c = projectName[num];
				projectName = projectName.Replace(c.ToString(), "#" + ((int)c).ToString());
				num = projectName.IndexOfAny(invalidFileNameChars);
			}
			// An existing file is used as the label. An empty name gives a relative label from the
			// project name and the first language extension. Any other name is treated as a
			// directory to put the file in.
			if (File.Exists(information.FileName))
			{
				this.label = information.FileName;
			}
			else if (String.IsNullOrEmpty(information.FileName))
			{
				this.label = this.projectName + this.LanguageInfo.FileExtensions[0];
			}
			else
			{
				// The first language extension is used only when label is null; a label without an
				// extension gives an empty extension.
				string extension = Path.GetExtension(label) ?? LanguageInfo.FileExtensions[0];
				this.label = information.FileName.TrimEnd(new char[]{'\\'}) + "\\" + this.projectName + extension;
			}
			try
			{
				string directoryName = Path.GetDirectoryName(this.label);
				// Directory creation failures are ignored; the later Save reports the failure.
				if (!String.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
			}
			catch (Exception)
			{
			}
			if (this.LanguageInfo.UsesPlatformExecution)
			{
				this.AddReference(this.ResolveModulePath(this.LanguageInfo.CoreFilePath));
			}
			if (this.ModuleType == ProjectType.Indicator)
			{
				// New indicators start with one line so the chart layout is never empty.
				this.chartLayout.AddNamedLine("Line 1");
			}
			if (this.solution != null && this.solution.Settings != null)
			{
				this.outputDirectory = this.GetOutputDirectoryPath();
			}
		}

		protected void InitializeFromInfo(IModuleInfo information, bool save)
		{
			// Language and type are set first because the single-argument overload reads them.
			this.LanguageInfo = LanguageRegistry.Instance.FindByLanguage(information.ModuleLanguage);
			this.projectType = information.ModuleType;
			if (this.projectType == ProjectType.Macros)
			{
				this.projectType = ProjectType.Strategy;
				this.isMacro = true;
			}
			this.exanLanguage = information.ExanLanguage;
			this.InitializeFromInfo(information);
			// A freshly created module is flagged changed, so it counts as unsaved and needs
			// compilation until saved.
			IsChanged = true;
			this.TouchLanguageRegistry();
			// Builds a comment header describing the project, followed by every template of the
			// chosen project type, each followed by a blank line.
			this.SourceCode = "//---------------------------------------------------\n";
			this.SourceCode = this.SourceCode + "// Project: " + this.projectName + "\n";
			this.SourceCode = this.SourceCode + "// Language: " + ModuleLanguage.ToString() + "\n";
			this.SourceCode = this.SourceCode + "// Type: " + information.ModuleTypeName + "\n";
			this.SourceCode = this.SourceCode + "// Author: " + this.author + "\n";
			this.SourceCode = this.SourceCode + "// Company: " + this.company + "\n";
			this.SourceCode = this.SourceCode + "// Copyright: " + this.copyrights + "\n";
			this.SourceCode = this.SourceCode + "// Created: " + this.dateOfCreation.ToShortDateString() + "\n";
			this.SourceCode += "//---------------------------------------------------\n";
			// Indicators in one specific language get an extra directive line after the header.
			if (this.ModuleLanguage == ProgramLanguage.MIKAEL_NOV && information.ModuleType == ProjectType.Indicator)
			{
				this.SourceCode += "#property indicator_chart_window\n";
			}
			this.SourceCode += "\n";
			foreach (FunctionDescriptor descriptor in this.LanguageInfo.FindProjectTypeByTitle(information.ModuleTypeName).Templates)
			{
				this.SourceCode = this.SourceCode + descriptor.Tag + "\n\n";
			}
			if (save)
			{
				this.Save();
			}
		}

		public ScriptModule2(IModuleInfo information, Solution parent, bool save) : this(parent)
		{
			this.InitializeFromInfo(information, save);
		}

		internal bool NotificationsEnabled
		{
			get
			{
				return this.notificationsEnabled;
			}
			set
			{
				this.notificationsEnabled = value;
			}
		}

		public event EventHandler ProjectChanged;

		protected void RaiseChanged()
		{
			if (this.ProjectChanged != null)
			{
				this.ProjectChanged(this, EventArgs.Empty);
			}
			// ProjectChanged always fires; the solution is told only while notifications are
			// enabled.
			if (this.solution != null && this.notificationsEnabled)
			{
				this.solution.RaiseModuleChanged(this);
			}
		}

		public event ItemEventHandler ModuleStatusChanged;

		internal void RaiseModuleEvent(CompilerResult cea)
		{
			if (this.ModuleStatusChanged != null)
			{
				this.ModuleStatusChanged(this, cea);
			}
			// Same rule as RaiseChanged: local subscribers always, the solution only while
			// notifications are enabled.
			if (this.solution != null && this.notificationsEnabled)
			{
				this.solution.RaiseModuleMessage(this, cea);
			}
		}

		private void TouchLanguageRegistry()
		{
			LanguageRegistry.Instance.FindByLanguage(ProgramLanguage.OLDLanguage);
		}

		internal void OnCompileProgress(object sender, int percent)
		{
			// Maps compiler progress 0 to 100 into the second half of the overall bar with integer
			// division: 0 becomes 50, 40 becomes 70, 100 stays 100.
			percent = (100 + percent) / 2;
			if (this.notificationsEnabled)
			{
				this.solution.ReportProgress(this, percent);
			}
		}

		protected ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes GenerateCode(string progText, out string scriptText, out string[] expected)
		{
			scriptText = null;
			expected = null;
			return ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.EntryPointDuplicated;
		}

		internal virtual async Task<bool> Compile()
		{
			return await Task.FromResult(true);
		}

		public override ProgramLanguage ModuleLanguage
		{
			get
			{
				return LanguageInfo.Language;
			}
		}

		public override ProgramLanguage ExanLanguage
		{
			get
			{
				// The main language wins unless it is missing or is OLDLanguage, in which case the
				// stored exanLang value is used.
				if (LanguageInfo != null && LanguageInfo.Language != ProgramLanguage.OLDLanguage)
				{
					return LanguageInfo.Language;
				}
				return exanLanguage;
			}
			set
			{
				exanLanguage = value;
			}
		}

		string IProjectInfo.Name
		{
			set
			{
				this.projectName = value;
				// The output path is refreshed whenever the name is set.
				this.ExeFilePath = GetExeFileName();
			}
		}

		string IProjectInfo.Comments
		{
			set
			{
				this.comments = value;
			}
		}

		string IProjectInfo.Version
		{
			set
			{
				this.version = value;
			}
		}

		string IProjectInfo.Author
		{
			set
			{
				this.author = value;
			}
		}

		string IProjectInfo.Company
		{
			set
			{
				this.company = value;
			}
		}

		string IProjectInfo.Copyright
		{
			set
			{
				this.copyrights = value;
			}
		}

		DateTime IProjectInfo.DateOfCreation
		{
			set
			{
				this.dateOfCreation = value;
			}
		}

		DateTime IProjectInfo.ExpirationDate
		{
			set
			{
				this.expirationDate = value;
			}
		}

		string IProjectInfo.Password
		{
			set
			{
				this.password = value;
			}
		}

		protected override IEnumerable GetLocalDescriptors()
		{
			return new DescriptorCollection();
		}

		protected internal override IEnumerable GetExportableDescriptors()
		{
			return new DescriptorCollection();
		}

		protected override IEnumerable GetReferencedDescriptors()
		{
			return referencedDescriptors;
		}

		private void RebuildReferencedDescriptors()
		{
			// All three caches are cleared and rebuilt from every current reference, so a removed
			// module leaves nothing behind.
			referencedDescriptors.Clear();
			referencedFunctions.Clear();
			referencedMembers.Clear();
			foreach (ProjectModule module in references.Values)
			{
				IEnumerable descriptors = module.GetDescriptors(ViewFlags.All);
				referencedDescriptors.AddRange(descriptors);
				// Per-module tables are keyed by module Name. Two references with the same Name
				// share one entry, and the last one processed wins, while referencedDescriptors
				// keeps both.
				referencedFunctions[module.Name] = (DescriptorCollection)FilterDescriptors(descriptors, DescriptorSelector.Functions);
				referencedMembers[module.Name] = (DescriptorCollection)FilterDescriptors(descriptors, DescriptorSelector.Variables);
				// Members combine variables, then inputs, then constants into one collection per
				// module.
				referencedMembers[module.Name].AddRange((DescriptorCollection)FilterDescriptors(descriptors, DescriptorSelector.Inputs));
				referencedMembers[module.Name].AddRange((DescriptorCollection)FilterDescriptors(descriptors, DescriptorSelector.Constants));
			}
		}

		public override void Dispose()
		{
			// Exceptions during teardown are swallowed, so Dispose does not throw.
			try
			{
				if (chartLayout != null)
				{
					chartLayout.Dispose();
					chartLayout = null;
				}
				textSource = null;
				references.Clear();
				referencedFunctions.Clear();
				referencedMembers.Clear();
				referencedDescriptors.Clear();
				base.Dispose();
			}
			catch (Exception)
			{
			}
		}
	}
}
