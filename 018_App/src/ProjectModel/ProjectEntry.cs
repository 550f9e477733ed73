/*
 * Describes one loaded script for the registry and for a grid. It keeps the compiled object or XML
 * behind the script, its file paths and names, and the project name, type, panel, column and sort
 * settings that the constructor reads from the description XML. Every value is fixed once
 * construction ends, except Tag2. Equality and hashing follow the exact file name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Charting;
using Runtime.Script;
using Runtime.Shared;

namespace ProjectModel
{
    public class ProjectEntry : IGridColumn
    {
        private object tag;

        private readonly object document;

        private readonly string fileName;

        public readonly string VisibleName;

        public readonly XmlDocument Description;

        private readonly string originalFileName;

        public readonly string BaseName;

        private readonly string projectName;

        public readonly string GroupName;

        public readonly ProjectType Kind;

        public readonly bool IsBuiltIn;

        public readonly PanelType Panel;

        private readonly CustomColumnType columnType;

        private readonly CustomSortType sortType;

        private string lowerPath;

        /// <summary>
        /// SortType2 and ColumnType2 keep the enum default when the description lacks the setting
        /// or names a value outside the enum.
        /// </summary>
        public CustomSortType SortType2
        {
            get
            {
                return this.sortType;
            }
        }

        public CustomColumnType ColumnType2
        {
            get
            {
                return this.columnType;
            }
        }

        public string FileName
        {
            get
            {
                return this.fileName;
            }
        }

        public string OriginalFileName
        {
            get
            {
                return this.originalFileName;
            }
        }

        public string ProjectName
        {
            get
            {
                return this.projectName;
            }
        }

        public object Document
        {
            get
            {
                return this.document;
            }
        }

        // IGridColumn: the script as a table column (file name, compiled document, the column's fields).
        string IGridColumn.Caption => this.fileName;

        object IGridColumn.Tag => this.document;

        object IGridColumn.Value => this.tag;

        public object Tag2
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        /// <summary>
        /// fileName must not be null, because its lower-case form is taken unconditionally; an
        /// empty name makes BaseName fall back to visibleName.
        /// </summary>
        public ProjectEntry(string visibleName, string fileName, object xmlDoc, XmlDocument descr, string originalFileName, string groupName = null)
        {
            this.fileName = fileName;
            this.document = xmlDoc;
            this.VisibleName = visibleName;
            this.Description = descr;
            this.originalFileName = originalFileName;
            this.GroupName = groupName;

            if (!string.IsNullOrEmpty(fileName))
            {
                this.BaseName = Path.GetFileNameWithoutExtension(fileName);
            }
            else
            {
                this.BaseName = visibleName;
            }

            // LowerPath is the key the registry stores this entry under, lower-cased with the
            // current culture.
            this.lowerPath = this.fileName.ToLower();
            if (descr != null)
            {
                this.projectName = (string)ProjectRegistry.GetXmlValue(descr, "projectName", false);
                try
                {
                    string value = (string)ProjectRegistry.GetXmlValue(descr, "projectType", false);
                    // A missing projectType makes Enum.Parse throw on null, and a name outside the
                    // enum throws too; both cases land on Indicator.
                    this.Kind = (ProjectType)Enum.Parse(typeof(ProjectType), value);
                }
                catch (Exception)
                {
                    this.Kind = ProjectType.Indicator;
                }

                // Each of the three optional settings below sits in its own try, so one absent or
                // unparsable value leaves that field at its default without stopping the others.
                try
                {
                    string text = (string)ProjectRegistry.GetXmlValue(descr, "PanelType", false);
                    if (text != null)
                    {
                        this.Panel = (PanelType)Enum.Parse(typeof(PanelType), text);
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    string text2 = (string)ProjectRegistry.GetXmlValue(descr, "CustomColumnType", false);
                    if (text2 != null)
                    {
                        this.columnType = (CustomColumnType)Enum.Parse(typeof(CustomColumnType), text2);
                    }
                }
                catch
                {
                }

                try
                {
                    string text3 = (string)ProjectRegistry.GetXmlValue(descr, "CustomSortType", false);
                    if (text3 != null)
                    {
                        this.sortType = (CustomSortType)Enum.Parse(typeof(CustomSortType), text3);
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Without a description the visible name doubles as the project name, and Kind
                // stays at the enum's default value.
                this.projectName = visibleName;
            }

            // Entries whose file lies under the directory of the running assembly count as
            // built-in; the prefix match ignores case and requires a full directory component.
            string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string directoryPrefix = directoryName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // With the assembly in a folder named App, App\Scripts\x.class counts as built-in
            // while AppData\x.class does not, because the prefix ends in a separator.
            if (fileName != null && fileName.StartsWith(directoryPrefix, StringComparison.OrdinalIgnoreCase))
            {
                this.IsBuiltIn = true;
            }
        }

        /// <summary>
        /// Hash and equality compare the exact file name, so two entries that differ only in case
        /// are unequal here even though the registry stores them under the same lower-case key.
        /// </summary>
        public override int GetHashCode()
        {
            return this.fileName.GetHashCode();
        }

        public override string ToString()
        {
            return this.VisibleName;
        }

        public override bool Equals(object obj)
        {
            ProjectEntry other = obj as ProjectEntry;
            return other != null && this.fileName == other.fileName;
        }

        public string LowerPath
        {
            get
            {
                return this.lowerPath;
            }
        }

        /// <summary>
        /// Looks up the translation on every read; nothing is cached.
        /// </summary>
        public string NormalizedBaseName
        {
            get
            {
                return Localization2.Translate(this.BaseName);
            }
        }

        public string NormalizedProjectName
        {
            get
            {
                return Localization2.Translate(this.ProjectName);
            }
        }
    }
}
