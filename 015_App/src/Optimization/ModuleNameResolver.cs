using System;
using System.IO;
using Runtime.Script;
using Runtime.Shared;

namespace Optimization
{
    /// <summary>
    /// What the command-line compile (ModuleBuilder.CompileModules) tells its solution about the module it opens:
    /// the module is named as given (the file's name) and, once the file is read (Init), takes the type its text
    /// shows, as the builder's new-module information reads it (ProjectWizard.NewModuleInfo.Init: a text naming
    /// "indicatorbuilder" is an indicator, "strategybuilder" a strategy, "customcolumn" a custom column, anything
    /// else a strategy). The descriptive fields stay empty; the language is not known beforehand.
    /// </summary>
    public class ModuleNameResolver : App.Scripting.IModuleLoader
    {
        private string name;
        private string directory = "";
        private ProjectType moduleType = ProjectType.Strategy;

        public ModuleNameResolver(string name)
        {
            this.name = name;
        }

        public bool Init(string fileName)
        {
            string text = File.ReadAllText(fileName).ToLower();
            if (text.Contains("indicatorbuilder"))
                moduleType = ProjectType.Indicator;
            else if (text.Contains("strategybuilder"))
                moduleType = ProjectType.Strategy;
            else if (text.Contains("customcolumn"))
                moduleType = ProjectType.CustomColumn;
            name = Path.GetFileNameWithoutExtension(fileName);
            directory = Path.GetDirectoryName(fileName);
            return true;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>The module's folder (the module information's FileName holds the folder).</summary>
        public string FileName
        {
            get { return directory; }
        }

        public ProgramLanguage ModuleLanguage
        {
            get { return ProgramLanguage.Unknown; }
        }

        public ProjectType ModuleType
        {
            get { return moduleType; }
        }

        public string ModuleTypeName
        {
            get { return moduleType.ToString(); }
        }

        public string Comments
        {
            get { return ""; }
        }

        public string Version
        {
            get { return "1.0"; }
        }

        public string Author
        {
            get { return ""; }
        }

        public string Company
        {
            get { return ""; }
        }

        public string Copyright
        {
            get { return ""; }
        }

        public DateTime DateOfCreation
        {
            get { return com.TalnoNor.Trading.util.Utils.ServerTime; }
        }

        /// <summary>Tick 0 stands for "no expiration".</summary>
        public DateTime ExpirationDate
        {
            get { return new DateTime(0L); }
        }

        public string Password
        {
            get { return ""; }
        }

        public PanelType PanelType
        {
            get { return PanelType.NotSpecified; }
        }

        public string AllItemsDescription
        {
            get { return null; }
        }

        public CustomColumnType CustomColumnType
        {
            get { return CustomColumnType.None; }
        }

        public CustomSortType CustomSortType
        {
            get { return CustomSortType.None; }
        }

        /// <summary>Any language (the module information of the builder answers the same).</summary>
        public ProgramLanguage ExanLanguage
        {
            get { return ProgramLanguage.All; }
            set { }
        }
    }
}
