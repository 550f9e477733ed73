/*
 * Renders an enum node as an "enum" block: its name attribute as the title, then its attributes,
 * then a fields table. The table has one row per "entry" child, giving that entry's name and value
 * and an empty description.
 */
using System.Xml;

namespace DocumentationRendering
{
    public class EnumDocBlock : DocBlockBase
    {
        protected override string Kind
        {
            get { return "enum"; }
        }

        protected override void RenderNode(XmlNode node)
        {
            DrawNodeName(node.Attributes["name"].Value);
            DrawAtrributes(node);
            DrawTableBegin("fields");
            // loop over enum options
            foreach (XmlNode child in node)
            {
                // skip if not enum option
                if (child.Name != "entry")
                    continue;

                string name = child.Attributes["name"].InnerText;
                string value = child.Attributes["value"].InnerText;
                DrawParameterRow(name, value, "");
            }
        }
    }
}
