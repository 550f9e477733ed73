/*
 * Builds a bracketed parameter list from a node's "parameters" child. Each child's type attribute
 * is joined with a comma and a space. A node without a "parameters" child gives "()".
 */
using System.Xml;
using System.Linq;

namespace DocumentationRendering
{
    public static class SignatureFormatter
    {
        public static string FormatSignature(XmlNode rootNode)
        {
            XmlNode parameters = rootNode.SelectSingleNode("parameters");
            if (parameters == null)
                return "()";

            // Every child of parameters needs a type attribute, or the selection throws while
            // joining.
            var parametersTypes = parameters.ChildNodes.OfType<XmlNode>()
                .Select(n => n.Attributes["type"].InnerText);
            return string.Format("({0})", string.Join(", ", parametersTypes));
        }
    }
}
