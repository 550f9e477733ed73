/*
 * Renders a method or constructor node as a documentation block. The constructor flag picks the
 * Kind label and decides whether a return section is drawn. The constructor also registers two
 * style rules for that section. RenderNode draws the title with its signature, the attributes, the
 * comment and a parameters table, then the return section for methods only, then the background.
 */
using System;
using System.Net;
using System.Xml;
using Themes;

namespace DocumentationRendering
{
    /// <summary>
    /// Represents the html chart for selected method node.
    /// e.g. return XmlNode and parameteris. etc.
    /// </summary>
    public class MethodDocBlock : DocBlockBase
    {
        private readonly bool isConstructor;

        protected override string Kind
        {
            get
            {
                if (isConstructor)
                    return "constructor";

                return "method";
            }
        }

        public MethodDocBlock(bool isConstructor)
        {
            this.isConstructor = isConstructor;
            InitializeCss();
        }

        private void InitializeCss()
        {
            _ = ThemeManager.GetCurrent().ActiveTheme;

            AddStyleRule("#method-result-block", "padding-left: 15px");
            AddStyleRule("#method-return-type", "font-weight: bold");
        }
        
        protected override void RenderNode(XmlNode node)
        {
            DrawNodeName(GetNameLabel(node));
            DrawAtrributes(node);
            DrawComment(node);
            DrawMethodParameters(node);
            if (!isConstructor)
                DrawMethodReturn(node);
            DrawBackground(node);
        }

        private void DrawMethodParameters(XmlNode rootNode)
        {
            // A node without a parameters child gets no parameters table at all, not an empty one.
            XmlNode parameters = rootNode.SelectSingleNode("parameters");
            if (parameters == null)
                return;

            DrawTableBegin("parameters");

            foreach (XmlNode node in parameters)
            {
                string name = node.Attributes["name"].InnerText;
                string type = node.Attributes["type"].InnerText;
                // The comment attribute is optional and becomes an empty description when absent,
                // while name and type must be present.
                string comment = node.Attributes["comment"] == null ? String.Empty : node.Attributes["comment"].InnerText;
                DrawParameterRow( name, type, comment);
            }
        }

        private string GetNameLabel(XmlNode rootNode)
        {
            // Example: a node named Add with parameters of types int and string gives the label
            // "Add (int, string)".
            string className = rootNode.Attributes["name"].Value + " " + SignatureFormatter.FormatSignature(rootNode);
            return className;
        }

        private void DrawMethodReturn(XmlNode rootNode)
        {
            DrawTableBegin("return");

            // A missing return attribute throws here, which is why constructors never reach this
            // method.
            string returnType = rootNode.Attributes["return"].InnerText;
            XmlNode returns = rootNode.SelectSingleNode("returns");
            // An absent returns child leaves the description empty while the type still shows.
            string returnMsg = returns != null ? returns.InnerText : String.Empty;

            // The return type and description are HTML-encoded before being inserted into the HTML.
            string html = String.Format(@"
                <div id='method-result-block'>
                    <span id='method-return-type'>{0}</span> 
                    <span id='method-return-description'>{1}</span>
                </div>",
                WebUtility.HtmlEncode(returnType), WebUtility.HtmlEncode(returnMsg));

            // The html is added as raw markup, so its ids pick up the method-result-block and
            // method-return-type rules registered in InitializeCss.
            RawAppendHtml(html);
        }
    }
}
