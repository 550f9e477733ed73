/*
 * Renders a type node with just its name attribute as the title and its attributes. The Kind label
 * is whatever string the constructor received.
 */
using System.Xml;

namespace DocumentationRendering
{
    public class TypeDocBlock : DocBlockBase
    {
        private readonly string type;
        protected override string Kind
        {
            get { return type; }
        }

        public TypeDocBlock(string typeName)
        {
            this.type = typeName;
        }

        protected override void RenderNode(XmlNode node)
        {
            DrawNodeName(node.Attributes["name"].Value);
            DrawAtrributes(node);
        }
    }
}
