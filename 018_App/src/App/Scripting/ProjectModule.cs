using System;
using System.Collections;
using Runtime.Script;
using Runtime.Shared;
using Bytecode;
using ProjectModel;
using ModuleExports;
using Descriptors;
using LanguageConfig;
using App.Security;

namespace App.Scripting
{
    /// <summary>
    /// Это - общий класс для всех модулей - приложений, библиотек макросов и т.д.
    /// Он предоставляет всю функциональную общность для всех видов модулей
    /// </summary>
    public partial class ProjectModule : SolutionComponent, IModuleInfo, IFormatProvider, IDisposable
    {
        #region Declare variables
        // XmlDocument для хранения всего XML - содержимого файла
        protected System.Xml.XmlDocument xmlDocument;
        // Признак того, является ли модуль - рядом (индикатором)
        protected bool isSeries;
        public bool isEnabled;

        #region expert information
        protected PanelType panelType;
        protected CustomColumnType customColumnType;
        protected CustomSortType customSortType;
        #endregion//expert information

        private DescriptorCollection _exportableDescriptors;

        #region syslibrary map information
        // Имя проекта
        protected string projectName;
        protected bool isMacro;
        // Project Type
        protected ProjectType projectType;
        // Comments
        protected string comments;
        // Version
        protected string version;
        // Author
        protected string author;
        // Company
        protected string company;
        // Copyrights
        protected string copyrights;
        // Date of creation of the module
        protected DateTime dateOfCreation;
        // Expiration Date
        protected DateTime expirationDate;
        // Password
        protected string password;
        // Name of the directory Dir
        protected string outputDirectory;
        #endregion syslibrary map information
        #endregion Declare variables

        #region IModule Members
        /// <summary>
        /// The whole parsed project file. TestModule reads and writes the same field.
        /// </summary>
        public System.Xml.XmlDocument XmlDocument
        {
            get { return xmlDocument; }
        }

        /// <summary>
        /// Соответствует свойству IScript.TestModule.
        /// </summary>
        public virtual object TestModule
        {
            get { return xmlDocument; }
            // The cast throws for anything that is not an XmlDocument. Null is accepted, and
            // Dispose relies on that.
            set { xmlDocument = (System.Xml.XmlDocument)value; }
        }

        /// <summary>
        /// Initialize sets label to the derived .pcm path, and Load then replaces it with the path
        /// that was actually loaded.
        /// </summary>
        public virtual string ExeFileName
        {
            get { return label; }
        }

        /// <summary>
        /// Соответствует свойству IScript.FileName.
        /// </summary>
        public string FileNameOnly
        {
            get { return System.IO.Path.GetFileName(label); }
        }

        //Вспомогательный метод для Initialize(), доступа к runtimeOptions
        protected string ReadRuntimeOption(string name)
        {
            // Requires a runtimeOptions element; only the first one is read. A missing attribute
            // yields an empty string.
            System.Xml.XmlAttribute xa = xmlDocument.GetElementsByTagName("runtimeOptions")[0].Attributes[name];
            if (xa == null) return "";
            return xa.Value;
        }
        
        // Признак того, является ли индикатор - рядом
        // Переключается в true в методе Initialize
        public virtual bool IsSeries { get { return isSeries; } set {} }
        /// <summary>
        /// Нужна ли перекомпиляция для генерации EXE (переопределено в Module)
        /// </summary>
        public virtual bool IsChanged { get { return false; } set { } }
        /// <summary>
        /// True for Module and False for ProjectModule
        /// </summary>
        internal virtual bool IsMainModule { get { return false; } }
        /// <summary>
        /// Нужна ли перекомпиляция для генерации EXE (переопределено в Module)
        /// Такой же как и IsChanged, но доступно в IScript
        /// </summary>
        public virtual bool NeedCompilation { get { return false; } }
        /// <summary>
        /// Whether the module was last built for the debugger; the builder sets it to its own mode before a
        /// build and compares it to decide whether a module must be built again.
        /// </summary>
        public bool DebugMode { get; set; }
        /// <summary>
        /// Определяет, ссылается ли модуль на указанный модуль (через using)
        /// </summary>
        internal virtual bool ContainsReference(ProjectModule mod) { return false; }

        public LanguageDefinition LanguageProfile { get { return LanguageRegistry.Instance.FindByLanguage(ModuleLanguage); } }

        public bool IsOldLanguage { get { return ModuleLanguage == ProgramLanguage.OLDLanguage; } }
        #endregion IModule Members

        #region PUBLIC constructor
        /// <summary>
        /// Modules are created only through Open or by derived classes.
        /// </summary>
        internal ProjectModule(Solution parent) : base(parent) {}
        #endregion PUBLIC constructor

        #region PUBLIC static methods
        /// <summary>
        /// This method creates a new module and attempts to load it with Load.
        /// </summary>
        /// <returns> 
        /// The module if it was loaded, otherwise null.
        /// </returns>
        internal static ProjectModule Open(string fileName, Solution parent)
        {
            // Never returns a partly loaded module: if Load fails, the caller gets null.
            ProjectModule module = new ProjectModule(parent);
            if (!module.Load(fileName, false))
            {
                return null;
            }
            return module;
        }
        #endregion PUBLIC static methods

        #region PUBLIC virtual methods
        /// <summary>
        /// Сохраняет модуль
        /// Переопределено в классе Module
        /// </summary>
        virtual public bool Save()
        {
            return true;
        }

        /// <summary>
        /// Возвращает тип панели для экспертов
        /// </summary>
        public PanelType PanelType { get { return panelType; } }
        /// <summary>
        /// Возвращает тип пользовательской колонки для экспертов
        /// </summary>
        public CustomColumnType CustomColumnType { get { return customColumnType; } }
        /// <summary>
        /// Возвращает тип сортировки для экспертов
        /// </summary>
        public CustomSortType CustomSortType { get { return customSortType; } }

        public string AllItemsDescription { get {return null;} }
        
        #endregion PUBLIC virtual methods

        #region INTERNAL methods
        internal virtual bool Load(string fileName, bool isTestingMode = false)
        {
            // A return value of 0 from LoadXmlDocument means the document loaded.
            if (ScriptUtilities.LoadXmlDocument(fileName, ref xmlDocument) == 0)
            {
                // A non-empty directory is passed with a trailing backslash because Initialize combines it
                // with the project name. outputDirectory is derived inside Initialize, before
                // label is overwritten below.
                string dirName = System.IO.Path.GetDirectoryName(fileName);
                Initialize(String.IsNullOrEmpty(dirName) ? "" : dirName + @"\", xmlDocument);
                label = fileName;
                return true;
            }
            return false;
        }

        internal void Initialize(string dirName, System.Xml.XmlDocument xmlDoc)
        {
            // Get the loaded XmlDocument
            xmlDocument = xmlDoc;
            // projectName must be read first: the label here and the owner name of exported
            // functions both depend on it.
            projectName = (string)ProjectRegistry.GetXmlValue(xmlDocument, "projectName", false);
            // For dirName "mods\" and projectName "Alpha" this gives "mods\Alpha.pcm".
            label = System.IO.Path.ChangeExtension(System.IO.Path.Combine(dirName, projectName), ".pcm");

            // Case-sensitive parse, so the stored text must match a ProjectType member exactly.
            projectType = (ProjectType)Enum.Parse(typeof(ProjectType), (string)ProjectRegistry.GetXmlValue(xmlDocument, "projectType", false), false);
            comments = (string)ProjectRegistry.GetXmlValue(xmlDocument, "comments", false);
            version = (string)ProjectRegistry.GetXmlValue(xmlDocument, "version", false);
            author = (string)ProjectRegistry.GetXmlValue(xmlDocument, "author", false);
            company = (string)ProjectRegistry.GetXmlValue(xmlDocument, "company", false);
            copyrights = (string)ProjectRegistry.GetXmlValue(xmlDocument, "copyrights", false);
            dateOfCreation = ScriptUtilities.ParseDate((string)ProjectRegistry.GetXmlValue(xmlDocument, "dateOfCreation", false));
            // expDate holds a tick count, not a formatted date; "0" gives DateTime.MinValue. A
            // missing or non-numeric value makes Int64.Parse throw.
            expirationDate = new DateTime(Int64.Parse((string)ProjectRegistry.GetXmlValue(xmlDocument, "expDate", false)));
            password = CryptoHelper.DecryptFromHex((string)ProjectRegistry.GetXmlValue(xmlDocument, "password", false));
            outputDirectory = System.IO.Path.GetDirectoryName(label);

            //PanelTypes
            object objPanelType = ProjectRegistry.GetXmlValue(xmlDocument, "PanelType", false);
            // panelType keeps its default when the element is absent. The unboxing cast requires a
            // boxed PanelType or its underlying integer type.
            if(objPanelType != null)
                panelType = (PanelType)objPanelType;

            // Определение, является ли индикатор - рядом
            // Метод ReadRuntimeOption - это вспомогательный метод, который обеспечивает
            // доступ к элементу runtimeOptions
            bool result = false;
            string resBool = ReadRuntimeOption("series");
            // A missing or unparsable value leaves result false, so the module is treated as not a
            // series.
            bool.TryParse(resBool, out result);
            isSeries = result;
            // Built once per Initialize. Later edits to xmlDocument are not reflected until
            // Initialize runs again.
            _exportableDescriptors = CreateExportableDescriptorsCollection();
        }

        internal virtual bool TryAttachDLL()
        {
            return false;
        }

        /// <summary>
        /// Relies on a fixed document shape: sections are children of the first child of the fourth
        /// top-level node, and declarations and comments count as nodes. Returns the first matching
        /// section, or null when xmlDoc is null.
        /// </summary>
        protected static System.Xml.XmlNode FindSectionNode(System.Xml.XmlDocument xmlDoc, string nodeName)
        {
            if (xmlDoc != null)
            {
                foreach (System.Xml.XmlNode xn in xmlDoc.ChildNodes[3].ChildNodes[0].ChildNodes)
                    if (xn.Name == nodeName)
                        return xn;
            }
            return null;
        }


        #endregion INTERNAL methods

        #region PROTECTED virtual methods
        protected virtual IEnumerable GetLocalDescriptors()
        {
            DescriptorCollection coll = new DescriptorCollection();
            return coll;
        }

        protected internal virtual IEnumerable GetExportableDescriptors()
        {
            return _exportableDescriptors;
        }

        /// <summary>
        /// Sections are read in this order: functions, variables, input parameters, constants.
        /// Absent sections are skipped.
        /// </summary>
        private DescriptorCollection CreateExportableDescriptorsCollection()
        {
            DescriptorCollection coll = new DescriptorCollection();
            System.Xml.XmlNode xn;
            xn = FindSectionNode(xmlDocument, "expFunc");
            if (xn != null)
            {
                foreach (System.Xml.XmlNode aux in xn.ChildNodes)
                {
                    ExportedFunction ex = ExportedFunction.FromXmlNode(aux);
                    coll.Add(ex.ToDescriptor(Name));
                }
            }

            xn = FindSectionNode(xmlDocument, "expVars");
            if (xn != null)
            {
                foreach (System.Xml.XmlNode aux in xn.ChildNodes)
                {
                    ExportedVariable evar = new ExportedVariable(aux);
                    coll.Add(evar.ToDescriptor());
                }
            }

            xn = FindSectionNode(xmlDocument, "inputParams");
            if (xn != null)
            {
                foreach (System.Xml.XmlNode aux in xn.ChildNodes)
                {
                    InputItem inputVar = InputItem.FromXml(null, aux, false);
                    coll.Add(ScriptVariable.FromDescriptor(inputVar));
                }
            }

            xn = FindSectionNode(xmlDocument, "expConst");
            if (xn != null)
            {
                foreach (System.Xml.XmlNode aux in xn.ChildNodes)
                {
                    ExportedConstant econst = ExportedConstant.FromXmlNode(aux);
                    coll.Add(econst.ToDescriptor());
                }
            }

            return coll;
        }

        protected System.Collections.IEnumerable GetRuntimeDescriptors()
        {
            DescriptorCollection coll = new DescriptorCollection();
            LanguageDefinition rules = LanguageRegistry.Instance.FindByLanguage(ModuleLanguage);
            coll.AddRange(rules.Variables);
            coll.AddRange(rules.Functions);
            return coll;
        }
        protected virtual IEnumerable GetReferencedDescriptors()
        {
            DescriptorCollection coll = new DescriptorCollection();
            return coll;
        }
        #endregion PROTECTED virtual methods

        #region PUBLIC methods
        /// <summary>
        /// Flags combine. Results come in the order local, exportable, built-in, referenced, with
        /// no de-duplication. Passing no flags gives an empty collection.
        /// </summary>
        public IEnumerable GetDescriptors(ViewFlags DescriptorSource)
        {
            DescriptorCollection coll = new DescriptorCollection();
            if ((DescriptorSource & ViewFlags.Native) != 0)
            {
                coll.AddRange(GetLocalDescriptors());
            }
            if ((DescriptorSource & ViewFlags.Exportable) != 0)
            {
                coll.AddRange(GetExportableDescriptors());
            }
            if ((DescriptorSource & ViewFlags.Builtin) != 0)
            { 
                coll.AddRange(GetRuntimeDescriptors());
            }
            if ((DescriptorSource & ViewFlags.Referenced) != 0)
            {
                coll.AddRange(GetReferencedDescriptors());
            }
            return coll;
        }

        /// <summary>
        /// Keeps only exact DescriptorType matches, in a new collection.
        /// </summary>
        internal IEnumerable FilterDescriptors(IEnumerable descriptors, DescriptorSelector type)
        {
            DescriptorCollection coll = new DescriptorCollection();
            foreach (Descriptor d in descriptors)
            {
                if (d.DescriptorType == type)
                    coll.Add(d);
            }
            return coll;
        }

        public IEnumerable GetDescriptorsOfType(ViewFlags descriptorSource, DescriptorSelector type)
        {
            IEnumerable coll = GetDescriptors(descriptorSource);
            return FilterDescriptors(coll, type);
        }

        #endregion PUBLIC methods

        #region PUBLIC things
        public string Name { get { return projectName; } }

        public string FileName { get { return label; } }

        public virtual ProgramLanguage ModuleLanguage { get { return ProgramLanguage.OLDLanguage; } }
        
        public bool IsMacro { get { return isMacro; } }

        public ProjectType ModuleType { get { return projectType; } }

        protected string GetOutputDirectoryPath()
        {
            // Macro modules always use the Macros output directory, whatever their project type.
            ProjectType t = isMacro ? ProjectType.Macros : ModuleType;
            return solution.Settings.GetOutputDirectory(t);
        }

        public string ModuleTypeName { get { return projectType.ToString(); } }

        public string Comments { get { return comments; } }

        public string Version { get { return version; } }

        public string Author { get { return author; } }

        public string Company { get { return company; } }

        public string Copyright { get { return copyrights; } }

        public DateTime DateOfCreation { get { return dateOfCreation; } }

        public DateTime ExpirationDate { get { return expirationDate; } }

        public string Password { get { return password; } }

        virtual public string OutputDirectory { get { return outputDirectory; } set { outputDirectory = value; } }

        /// <summary>
        /// По умолчанию - OldLanguage.
        /// </summary>
        public virtual ProgramLanguage ExanLanguage { get { return ProgramLanguage.OLDLanguage; } set {} }

        #endregion

        #region IFormatProvider Members

        object IFormatProvider.GetFormat(Type formatType)
        {
            // Returns the same date pattern string whatever formatType is requested.
            return "dd.MM.yyyy";
        }
        #endregion

        public override void Dispose()
        {
            // Goes through the virtual setter, so overrides of TestModule also run on dispose.
            TestModule = null;
            if(_exportableDescriptors != null)
                _exportableDescriptors.Clear();
            base.Dispose();
        }
    }
}
