/*
 * Renders an event node as an "event" block: the title from its capitalised Name attribute, then
 * its attributes, comment and background, in that order.
 */
using System.Xml;

namespace DocumentationRendering
{
    public class EventDocBlock : DocBlockBase
    {
        protected override string Kind
        {
            get { return "event"; }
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
