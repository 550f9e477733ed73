/*
 * A documentation block of kind "dummy" whose RenderNode draws nothing for any node.
 */
using System.Xml;

namespace DocumentationRendering
{
    public class DummyDocBlock : DocBlockBase
    {
        protected override void RenderNode(XmlNode node)
        {
        }

        protected override string Kind
        {
            get { return "dummy"; }
        }
    }
}
