// Stand-in for the syntax highlighter library (see Configuration.cs). This file: the entry point, which colours a
// text by a definition of its configuration through its engine.
using Highlight.Configuration;
using Highlight.Engines;

namespace Highlight
{
    public class Highlighter
    {
        private readonly IEngine engine;

        public Highlighter(IEngine engine)
            : this(engine, new DefaultConfiguration())
        {
        }

        public Highlighter(IEngine engine, IConfiguration configuration)
        {
            this.engine = engine;
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; set; }

        /// <summary>The input coloured by the named definition; the input escaped when the configuration has no such definition.</summary>
        public string Highlight(string definitionName, string input)
        {
            Definition definition = null;
            if (Configuration != null && definitionName != null)
                Configuration.Definitions.TryGetValue(definitionName, out definition);
            return engine.Highlight(definition, input);
        }
    }
}
