/*
 * Reads one project-type XML node into an immutable value. The "name" attribute is required and
 * parsed case-insensitively into a ProjectType; "title" falls back to that enum name, and an
 * unparseable "hidden" counts as false. The "icon" element sets Icon, and each child of "entries"
 * is loaded as a function descriptor into Entries, which Templates exposes. Other elements are
 * ignored.
 */
using System;
using System.Xml;

namespace LanguageConfig
{
    public struct ProjectTypeDefinition
    {
        public readonly string Title;
        public readonly Runtime.Shared.ProjectType Type;
        public readonly string Icon;
        internal readonly Descriptors.DescriptorCollection Entries;
        public readonly bool Hidden;
        /// <summary>
        /// Returns the same collection object as Entries, not a copy.
        /// </summary>
        internal Descriptors.DescriptorCollection Templates { get => Entries; }

        internal ProjectTypeDefinition(XmlNode typeNode)
        {
            Type = (Runtime.Shared.ProjectType)Enum.Parse(typeof(Runtime.Shared.ProjectType), typeNode.Attributes["name"].Value, true);
            Title = typeNode.Attributes["title"] != null ? typeNode.Attributes["title"].Value : Type.ToString();
            var hiddenA = typeNode.Attributes["hidden"];
            bool hidden = false;
            if (hiddenA != null)
                bool.TryParse(hiddenA.Value, out hidden);
            Hidden = hidden;
            Entries = new Descriptors.DescriptorCollection();
            Icon = "";
            foreach (XmlNode node in typeNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "icon":
                        Icon = node.InnerText;
                        break;
                    case "entries":
                        foreach (XmlNode section in node.ChildNodes)
                        {
                            // Each entry is loaded with "platform" passed to LoadFromXml.
                            Descriptors.FunctionDescriptor adata = Descriptors.FunctionDescriptor.LoadFromXml(section, "platform");
                            var textA = section.Attributes["text"];
                            if (textA != null)
                                adata.Tag = textA.Value.Replace(@"\n", "\n");//text
                            Entries.Add(adata);
                        }
                        break;
                }
            }
        }
    }
}
