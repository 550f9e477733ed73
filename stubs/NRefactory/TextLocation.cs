// Stand-in for the parts of the C# syntax tree library (an NRefactory-style AST) that the program's script
// debugger and profiler use (018 App/Scripting/DebugCallInjector.cs, ProfilerInstrumenter.cs): no package serves
// it. The program names its pieces in the namespaces Visuals (the nodes, beside the program's own IVisualNode and
// Visual* enums), cm (the base visitor) and Trading.Parser (the visitor contract and source positions).
// This file: a position in the script's source.
namespace Trading.Parser
{
    public struct TextLocation
    {
        public static readonly TextLocation Empty = new TextLocation(0, 0);

        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        /// <summary>1-based line; 0 for a node that did not come from the source (one the instrumentation made).</summary>
        public int Line { get; }

        public int Column { get; }

        public bool IsEmpty
        {
            get { return Line <= 0; }
        }

        public override string ToString()
        {
            return "(" + Line + ", " + Column + ")";
        }
    }
}
