// Stand-in for the third-party syntax highlighter library (namespaces Highlight, Highlight.Configuration,
// Highlight.Engines), which no package serves: the builder's function documentation (DocumentationRendering)
// shows code samples as HTML coloured by it, and the function lookup panel sets the colours of its C# patterns
// from the theme. Only what the program calls: a configuration of language definitions made of named regular
// expression patterns with their colours, and an HTML engine that colours a text by them.
// This file: the configuration.
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Highlight.Configuration
{
    public interface IConfiguration
    {
        /// <summary>The language definitions by name ("C#").</summary>
        IDictionary<string, Definition> Definitions { get; }
    }

    /// <summary>A fore and a back colour.</summary>
    public class ColorPair
    {
        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }
    }

    public class Style
    {
        public Style(Color foreColor)
        {
            Colors = new ColorPair { ForeColor = foreColor, BackColor = Color.Empty };
        }

        public ColorPair Colors { get; }
    }

    /// <summary>One kind of token of a language (keywords, strings, comments ...): its regular expression and style.</summary>
    public class Pattern
    {
        public Pattern(string name, string expression, Color foreColor)
        {
            Name = name;
            Expression = expression;
            Style = new Style(foreColor);
        }

        public string Name { get; }

        public string Expression { get; }

        public Style Style { get; }
    }

    /// <summary>A language: its default style and its patterns in the order they are tried.</summary>
    public class Definition
    {
        private readonly Dictionary<string, Pattern> patterns = new Dictionary<string, Pattern>();
        private readonly List<Pattern> order = new List<Pattern>();

        public Definition(string name, Color foreColor)
        {
            Name = name;
            Style = new Style(foreColor);
        }

        public string Name { get; }

        public Style Style { get; }

        public IDictionary<string, Pattern> Patterns
        {
            get { return patterns; }
        }

        /// <summary>The patterns in the order they were added, which is the order a match is tried in.</summary>
        public IList<Pattern> OrderedPatterns
        {
            get { return order; }
        }

        public void Add(Pattern pattern)
        {
            patterns[pattern.Name] = pattern;
            order.Add(pattern);
        }
    }

    /// <summary>The built-in configuration: a C# definition with the patterns the function lookup panel colours.</summary>
    public class DefaultConfiguration : IConfiguration
    {
        private readonly Dictionary<string, Definition> definitions = new Dictionary<string, Definition>();

        public DefaultConfiguration()
        {
            Definition cs = new Definition("C#", Color.Black);
            cs.Add(new Pattern("MultiLineComment", @"/\*[\s\S]*?\*/", Color.Green));
            cs.Add(new Pattern("Comment", @"//[^\r\n]*", Color.Green));
            cs.Add(new Pattern("VerbatimString", @"@""(?:[^""]|"""")*""", Color.Brown));
            cs.Add(new Pattern("String", @"""(?:\\.|[^""\\\r\n])*""|'(?:\\.|[^'\\\r\n])*'", Color.Brown));
            cs.Add(new Pattern("PreprocessorDirective", @"(?m)^[ \t]*#[a-z]+[^\r\n]*", Color.Gray));
            cs.Add(new Pattern("Namespace", Words("namespace using"), Color.Blue));
            cs.Add(new Pattern("Modifier", Words("public private protected internal static readonly const abstract virtual override sealed extern unsafe volatile async partial"), Color.Blue));
            cs.Add(new Pattern("Statement", Words("if else for foreach while do switch case default break continue return throw try catch finally goto lock yield await"), Color.Blue));
            cs.Add(new Pattern("ValueType", Words("bool byte sbyte char decimal double float int uint long ulong short ushort void enum struct"), Color.Blue));
            cs.Add(new Pattern("ReferenceType", Words("class interface delegate object string dynamic event"), Color.Blue));
            cs.Add(new Pattern("MethodParameter", Words("ref out params in"), Color.Blue));
            cs.Add(new Pattern("Keyword", Words("as base checked explicit implicit false true fixed is new null operator sizeof stackalloc this typeof unchecked var get set value"), Color.Blue));
            cs.Add(new Pattern("Operator", @"[+\-*/%&|^!~=<>?:]+", Color.Black));
            definitions[cs.Name] = cs;
        }

        public IDictionary<string, Definition> Definitions
        {
            get { return definitions; }
        }

        private static string Words(string words)
        {
            return @"\b(?:" + string.Join("|", words.Split(' ')) + @")\b";
        }
    }
}
