using System;
using System.Xml;
using System.Linq;
using Themes;
using ToolbarControls;

namespace DocumentationRendering
{
    /// <summary>
    /// This class used to build the hierarchical list of data to display on the intellisense control
    /// </summary>
    public class NamespaceTreeBuilder
    {

        #region Members
        private readonly XmlDocument xml;
        #endregion // Members

        #region .ctor
        /// <summary>
        /// Instance the NamespaceTreeBuilder
        /// </summary>
        /// <param name="inputXml">Xml document to build the list data from</param>
        public NamespaceTreeBuilder(XmlDocument inputXml)
        {
            xml = inputXml;
        }
        #endregion // .ctor

        /// <summary>
        /// Builds the namespace → type → member tree. A member is kept when its label contains the
        /// filter text, ignoring case. A type is kept when its own label matches or any member
        /// survived. A namespace is kept only if it has at least one type. With a null or empty
        /// filter, everything is kept except empty namespaces.
        /// </summary>
        /// <remarks>The nodes are the program's tree nodes (ConnectionNode = App.Trees.FunctionNode): the
        /// written label (Overload) is the node's Text, its XML element (XmlNode) the object the node
        /// stands for (Data, which the function lookup panel renders) and its icon (ImageSource) the
        /// node's Image; the list is the tree's node list (App.Trees.NodeCollection).</remarks>
        public App.Trees.NodeCollection<App.Trees.FunctionNode> FilterTree(string filterString)
        {
            App.Trees.NodeCollection<App.Trees.FunctionNode> list = new App.Trees.NodeCollection<App.Trees.FunctionNode>();

            // With no document, an empty list is returned rather than throwing.
            if (xml == null)
                return list;

            foreach (XmlNode namespaceNode in xml.DocumentElement)
            {
                if (namespaceNode.Name != "namespace")
                    continue;

                App.Trees.FunctionNode nsItem = CreateNamespaceItem(namespaceNode);
                // Types and members are ordered by XML element name, such as "class" or "method",
                // not by their name attribute. So all classes come before all structs, and so on.
                foreach (XmlNode node in namespaceNode.ChildNodes.OfType<XmlNode>().OrderBy(n => n.Name))
                {
                    if (!IsTypeNode(node))
                        continue;

                    App.Trees.FunctionNode classItem = CreateClassLikeItem(node);
                    foreach (XmlNode childNode in node.ChildNodes.OfType<XmlNode>().OrderBy(n => n.Name))
                    {
                        if (!IsMemberNode(childNode))
                            continue;

                        App.Trees.FunctionNode memberItem = CreateMemberItem(childNode);
                        // If filter is null or empty then we did not filter items
                        if (string.IsNullOrEmpty(filterString) || memberItem.Text.IndexOf(filterString, StringComparison.OrdinalIgnoreCase) >= 0)
                            classItem.Children.Add(memberItem);
                    }
                    // add every class with his members
                    if (string.IsNullOrEmpty(filterString) || classItem.Text.IndexOf(filterString, StringComparison.OrdinalIgnoreCase) >= 0 || classItem.Children.Count > 0)
                        nsItem.Children.Add(classItem);
                }
                // Add only Namespaces with Items
                if (nsItem.Children.Count > 0)
                    list.Add(nsItem);
            }

            return list;
        }

        private App.Trees.FunctionNode CreateNamespaceItem(XmlNode node)
        {
            return new App.Trees.FunctionNode(node.Attributes["name"].Value)
            {
                Object = node,
                Image = ThemeManager.GetCurrent().ActiveTheme.GetBitmap("j_evocode.intellisence.Icons.16x16.NameSpace.png", false)
            };
        }

        private App.Trees.FunctionNode CreateClassLikeItem(XmlNode node)
        {
            return new App.Trees.FunctionNode(node.Attributes["name"].Value)
            {
                Object = node,
                Image = ThemeManager.GetCurrent().ActiveTheme.GetBitmap(GetTypeIconKey(node.Name), false)
            };
        }

        private App.Trees.FunctionNode CreateMemberItem(XmlNode node)
        {
            // Properties and events store their name in "Name", while other members use "name";
            // both spellings must stay in step with the XML.
            string nameAttributeName = node.Name == "property" || node.Name == "event" ? "Name" : "name";
            string name = node.Attributes[nameAttributeName].Value;

            if (node.Name == "method" || node.Name == "constructor")
                name += " " + SignatureFormatter.FormatSignature(node);

            return new App.Trees.FunctionNode(name)
            {
                Object = node,
                Image = ThemeManager.GetCurrent().ActiveTheme.GetBitmap(GetMemberIconKey(node.Name), false),
            };
        }

        #region IsTypeNode

        /// <summary>
        /// Only these four element kinds become type entries; anything else under a namespace is
        /// skipped.
        /// </summary>
        private bool IsTypeNode(XmlNode node)
        {
            switch (node.Name)
            {
                case "class":
                case "struct":
                case "enum":
                case "interface":
                    return true;

                default:
                    return false;
            }
        }

        #endregion // IsTypeNode

        #region IsMemberNode

        /// <summary>
        /// Methods are listed only when "isOperator" is exactly "false"; a missing attribute hides
        /// the method. ToString, Equals and GetHashCode are always hidden.
        /// </summary>
        private bool IsMemberNode(XmlNode node)
        {
            switch (node.Name)
            {
                case "method":
                    var name = node.Attributes["name"]?.Value;
                    var isOperator = node.Attributes["isOperator"]?.Value;
                    return name != "ToString" && name != "Equals" && name != "GetHashCode" && isOperator == "false";
                case "field":
                case "property":
                case "constructor":
                case "event":
                    return true;

                default:
                    return false;
            }
        }

        #endregion // IsMemberNode

        /// <summary>
        /// Unknown type kinds fall back to the class icon.
        /// </summary>
        private string GetTypeIconKey(string nodeType)
        {
            switch (nodeType)
            {
                case "class":
                    return "j_evocode.intellisence.Icons.16x16.Class.png";
                case "struct":
                    return "j_evocode.intellisence.Icons.16x16.Struct.png";
                case "interface":
                    return "j_evocode.intellisence.Icons.16x16.Interface.png";
                case "enum":
                    return "j_evocode.intellisence.Icons.16x16.Enum.png";
                default:
                    return "j_evocode.intellisence.Icons.16x16.Class.png";
            }
        }

        /// <summary>
        /// Constructors and unknown member kinds use the method icon.
        /// </summary>
        private string GetMemberIconKey(string nodeType)
        {
            switch (nodeType)
            {
                case "method":
                    return "j_evocode.intellisence.Icons.16x16.Method.png";
                case "property":
                    return "j_evocode.intellisence.Icons.16x16.Property.png";
                case "field":
                    return "j_evocode.intellisence.Icons.16x16.Field.png";
                case "constructor":
                    return "j_evocode.intellisence.Icons.16x16.Method.png";
                case "event":
                    return "j_evocode.intellisence.Icons.16x16.Event.png";
                default:
                    return "j_evocode.intellisence.Icons.16x16.Method.png";
            }
        }
    }
}
