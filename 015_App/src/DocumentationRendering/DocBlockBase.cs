/*
 * Renders one XML documentation node as a standalone HTML page. Render picks a new concrete
 * generator from the node's element name. GeneratedHTMLView then sets the highlighter
 * configuration and calls the derived RenderNode, which appends HTML fragments to
 * documentationString through the protected Draw and Append helpers. Finally it wraps that body
 * with the CSS collected in styleString. Neither string is ever reset, so each instance is built
 * for a single page, and the factory creates a fresh one on every Render call.
 */
using AppPaths;
using System;
using System.Xml;
using System.Drawing;
using Highlight.Engines;
using Highlight;
using Highlight.Configuration;

namespace DocumentationRendering
{
    using TerminalN = Localization.Localizer;
    /// <summary>
    /// Base class that incapsulates boilerplate represent functions
    /// The derived classes are designed to be 1-to-1 to XMLDocumentation names of their binded tags
    /// </summary>
    public abstract class DocBlockBase
    {
        /// <summary>
        /// Shared by every AppendCode call; its Configuration is assigned once per page in
        /// GeneratedHTMLView before any content is built.
        /// </summary>
        private readonly Highlighter htmlHighlighter;

        // HTML docs strings to generate at the end
        private string documentationString = string.Empty;
        /// <summary>
        /// CSS text built up by AddStyleRule as "selector { decl;decl } " entries and emitted in
        /// the page's style element.
        /// </summary>
        private string styleString = string.Empty;

        #region custom page generation setups
        /// <summary>
        /// The base constructor runs before any derived constructor, so the theme rules come first
        /// in the stylesheet and rules added later by derived classes win equal-specificity
        /// conflicts.
        /// </summary>
        protected DocBlockBase()
        {
            SetupThemeCSSStrings();

            htmlHighlighter = new Highlighter(new HtmlEngine());
        }

        // Setups string for CSS to describe themes
        private void SetupThemeCSSStrings()
        {
            // The theme is read once, at construction; since every Render builds a new generator,
            // the next page picks up a changed theme.
            var theme = ThemeManager.GetCurrentTheme().ActiveTheme;

            // Colours go through FormatColor, so any alpha in the theme colour is dropped.
            AddStyleRule("#panel", $"color: {FormatColor(theme.Colors.AlgoNewDictionary_PanelTextColor)}");

            AddStyleRule("h1",
                "font-size: 25px",
                "font-weight: 700",
                "margin-top: 0",
                "margin-bottom: 0"
            );

            AddStyleRule("h2",
                $"color: {FormatColor(theme.Colors.AlgoNewDictionary_SubheaderColor)}",
                "font-size: 16px",
                "font-weight: normal",
                "margin-bottom: 5px",
                "margin-top: 20px",
                "letter-spacing: -0.015em"
            );

            AddStyleRule("pre",
                $"background-color: {FormatColor(theme.Colors.AlgoNewDictionary_MonoBlockBackgroudColor)}",
                "line-height: 17px",
                "margin: 0",
                "padding: 17px 10px",
                "corner-radius: 0px",
                "white-space: pre-wrap"
            );

            AddStyleRule("code",
                "padding: 0",
                "margin: 0",
                "white-space: pre-wrap",
                "font-size: 12px",
                "font-family: Menlo,Monaco,Consolas,monospace"
            );

            AddStyleRule("#header-type-name",
                $"color: {FormatColor(theme.Colors.AlgoNewDictionary_HeaderTypeNameColor)}",
                "font-style: italic"
            );

            AddStyleRule("#panel-heading",
                "padding-bottom: 10px",
                $"border-bottom: 1px dashed {FormatColor(theme.Colors.AlgoNewDictionary_PanelHeaderBorderColor)}"
            );

            AddStyleRule(".argument-block",
                "padding-bottom: 15px",
                "padding-left: 15px"
            );

            AddStyleRule(".argument-type",
                "font-weight: bold"
            );

            AddStyleRule(".argument-description",
                $"color: {FormatColor(theme.Colors.AlgoNewDictionary_ArgumentDescriptionTextColor)}",
                "line-height: 1em"
            );
        }

        /// <summary>
        /// Appends the content verbatim, without HTML escaping.
        /// </summary>
        protected void RawAppendHtml(string content)
        {
            documentationString += content;
        }

        protected void AddStyleRule(string ruleName, params string[] data)
        {
            // For example, AddStyleRule("h1", "font-size: 25px", "margin-top: 0") appends "h1 {
            // font-size: 25px;margin-top: 0 } ".
            styleString += $"{ruleName} {{ {string.Join(";", data)} }} ";
        }

        protected void DrawNodeName(string headerText)
        {
            // The localization key comes from the derived class's Kind.
            string nodeTypeLocalized = Charting.Localization2.Translate($"builder.dictionaryNew.types.{Kind}");

            // headerText is inserted unescaped, and the localized kind label is lower-cased under
            // it.
            documentationString += $@"
                <div id='panel-heading'>
                    <h1>{headerText}</h1>
                    <div id='header-type-name'>{nodeTypeLocalized.ToLower()}</div>
                </div>";
        }

        protected void DrawTableBegin(string headerText)
        {
            // For example, "syntax" is looked up as "builder.dictionaryNew.headers.syntax" and
            // shown upper-cased.
            string subheaderHeaderLocalised = Charting.Localization2.Translate($"builder.dictionaryNew.headers.{headerText}");

            documentationString += $@"
                <h2 class='sub-header'>
                    {subheaderHeaderLocalised.ToUpper()}
                </h2>";
        }

        protected void AppendCode(string code)
        {
            // The highlighted text is passed as a format argument, so braces inside the code are
            // not read as format items.
            string codeTemplate = "<pre class='code-pre-tag'><code class='code'>{0}</code></pre>";
            // The highlighter's configuration is only set in GeneratedHTMLView. AppendCode is
            // therefore meant to run from within RenderNode.
            documentationString += string.Format(codeTemplate, htmlHighlighter.Highlight("C#", code));
        }
        #endregion

        /// <summary>
        /// Suffix of the localization key that DrawNodeName uses for the type label under the page
        /// header.
        /// </summary>
        protected abstract string Kind { get; }

        /// <summary>
        /// Implementations write the page body by calling the Draw helpers; the order of those
        /// calls is the order of the sections in the HTML.
        /// </summary>
        protected abstract void RenderNode(XmlNode node);

        //
        // Final representation string
        private string GeneratedHTMLView(XmlNode inputXmlNode, IConfiguration highlighterConfiguration)
        {
            // This must come before RenderNode, because building the content highlights code
            // with this configuration.
            htmlHighlighter.Configuration = highlighterConfiguration;

            RenderNode(inputXmlNode);

            // styleString is read only after RenderNode has run, so rules added during rendering
            // are included.
            return $@"<html>
                    <head>
                        <style>{styleString}</style>
                    </head>
                    <body>
                        <div id='panel'>{documentationString}</div>
                    </body>
                </html>";
        }

        //
        // Static entry function for all kind of xml
        //  -> generates view of the passed node
        public static string Render(XmlNode inputXmlNode, IConfiguration highligherConfiguration)
        {
            // For example, "constructor" yields a MethodDocBlock with isConstructor true, and any
            // unlisted element name yields a DummyDocBlock.
            var generator = GetGeneratorOfXMLNodeWith(inputXmlNode.Name);

            return generator.GeneratedHTMLView(inputXmlNode, highligherConfiguration);
        }

        // Generators factory by type name
        private static DocBlockBase GetGeneratorOfXMLNodeWith(string nodeType)
        {
            switch (nodeType)
            {
                case "method":
                    return new MethodDocBlock(isConstructor: false);
                case "constructor":
                    return new MethodDocBlock(isConstructor: true);
                case "property":
                    return new PropertyDocBlock();
                case "event":
                    return new EventDocBlock();
                case "field":
                    return new FieldDocBlock();
                // fallthrough
                case "struct":
                // These four element names share TypeDocBlock, which receives the name itself to
                // tell them apart.
                case "class":
                case "interface":
                case "namespace":
                    return new TypeDocBlock(nodeType);
                case "enum":
                    return new EnumDocBlock();
                default:
                    return new DummyDocBlock();
            }
        }

        /// <summary>
        /// Each channel becomes two upper-case hex digits and alpha is ignored; for example, R=255,
        /// G=128, B=0 gives "#FF8000".
        /// </summary>
        protected string FormatColor(Color c)
        {
            string str = "#";

            str += c.R.ToString("X2");
            str += c.G.ToString("X2");
            str += c.B.ToString("X2");

            return str;
        }

        //
        // Optional generate parts by node existence
        //  -> are extensions could be simple if's
        protected void DrawAtrributes(XmlNode rootNode)
        {
            // Relative XPath that looks only at a direct child element; without one, neither the
            // header nor the code block is drawn.
            XmlNode syntaxNode = rootNode.SelectSingleNode("declaration");
            if (syntaxNode == null)
            {
                return;
            }

            DrawTableBegin("syntax");
            AppendCode(syntaxNode.InnerText);
        }

        protected void DrawBackground(XmlNode rootNode)
        {
            XmlNode exampleNode = rootNode.SelectSingleNode("example");
            if (exampleNode == null)
            {
                return;
            }

            DrawTableBegin("example");
            // Tabs are expanded to four spaces before highlighting; for example, "\tx" becomes "
            // x".
            string example = exampleNode.InnerText.Replace("\t", new String(' ', 4));
            AppendCode(example);
        }

        protected void DrawComment(XmlNode rootNode)
        {
            XmlNode summaryNode = rootNode.SelectSingleNode("summary");
            if (summaryNode == null)
            {
                return;
            }

            // InnerText flattens any nested tags to plain text, and the result is inserted without
            // escaping.
            documentationString += $@"
                <div class='summary-text'>
                    {summaryNode.InnerText}
                </div>";
        }

        protected void DrawParameterRow(string varName, string varType, string description = "")
        {
            // With the default empty description, the second line still renders, holding an empty
            // span.
            string elementTemplate = $@"
                <div class='argument-block'>
                    <div class='argument-block-line1'>
                        <span class='argument-type'>{varType}</span> — 
                        <span class='argument-name'>{varName}</span>
                    </div>
                    <div class='argument-block-line2'>
                        <span class='argument-description'>{description}</span>
                    </div>
                </div>";

            RawAppendHtml(elementTemplate);
        }
    }
}
