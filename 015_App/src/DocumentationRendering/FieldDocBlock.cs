/*
 * Renders a field node as a "field" block: the title from its lowercase name attribute, then its
 * attributes, comment and background, in that order.
 */
using System.Xml;

namespace DocumentationRendering
{
    public class FieldDocBlock : DocBlockBase
    {
        protected override string Kind
        {
            get { return "field"; }
        }

        protected override void RenderNode(XmlNode node)
        {
            DrawNodeName(node.Attributes["name"].Value);
            DrawAtrributes(node);
            DrawComment(node);
            DrawBackground(node);
        }
    }
}
