/*
 * Renders a property node as a "property" block: the title from its capitalised Name attribute,
 * then its attributes, comment and background, in that order.
 */
using System.Xml;

namespace DocumentationRendering
{
    public class PropertyDocBlock : DocBlockBase
    {
        protected override string Kind
        {
            get { return "property"; }
        }

        protected override void RenderNode(XmlNode node)
        {
            DrawNodeName(node.Attributes["Name"].Value);
            DrawAtrributes(node);
            DrawComment(node);
            DrawBackground(node);
        }
    }
}
