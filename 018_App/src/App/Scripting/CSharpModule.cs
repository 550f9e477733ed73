using Runtime.Script;
using Runtime.Shared;
using ScriptHosting;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace App.Scripting
{
    internal class CSharpModule : ProjectModule
    {
        private ICSharpScript testModule;

        internal CSharpModule(Solution parent) : base(parent) { }

        public override ProgramLanguage ModuleLanguage => ProgramLanguage.CSharp;

        public override object TestModule
        {
            get => testModule;
            set => testModule = (ICSharpScript)value;
        }

        public override string ExeFileName => label;

        /// <summary>
        /// Opens a c# script
        /// </summary>
        /// <param name="fileName"></param>
        internal override bool Load(string fileName, bool isTestingMode = false)
        {
            // Takes the first constructor found. When none is found, Load returns false.
            List<ConstructorInfo> constructors = ScriptHost.FindScriptConstructors(fileName, false, isTestingMode);
            if (constructors.Count > 0)
            {
                Exception ex = null;
                var constructor = constructors[0];
                testModule = ScriptHost.CreateScript(constructor, out ex);
            }
            else
                return false;

            if (testModule == null)
                return false;

            // Copies project type and credential fields from the script. This runs after label is
            // set, so outputDirectory comes from the new file name.
            label = fileName;
            ApplyCredentials(testModule);
            return true;
        }
        /// <summary>
        /// Before a test: the script is loaded again from its library, so the test runs the
        /// library as it is on disk now (it may have been built again since it was opened). A
        /// library that is gone leaves the loaded script.
        /// </summary>
        internal void Prepare()
        {
            if (!string.IsNullOrEmpty(label) && File.Exists(label))
                Load(label, true);
        }

        internal void ApplyCredentials(ICSharpScript moduleText)
        {
            projectType = moduleText.ProjectType;

            company = moduleText.Credentials.Company;
            copyrights = moduleText.Credentials.Copyrights;
            version = moduleText.Credentials.Version;
            author = moduleText.Credentials.Author;
            projectName = moduleText.Credentials.ProjectName;
            dateOfCreation = moduleText.Credentials.DateOfCreation;
            expirationDate = moduleText.Credentials.ExpirationDate;
            password = moduleText.Credentials.Password;

            // An empty or null label leaves outputDirectory unchanged.
            if (!string.IsNullOrEmpty(label))
            {
                outputDirectory = Path.GetDirectoryName(label);
            }
        }
    }
}
