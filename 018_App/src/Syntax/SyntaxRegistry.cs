using System.Collections.Generic;
using Runtime.Shared;

namespace Syntax
{
    /// <summary>
    /// The script editor's syntaxes, one a language the program knows (LanguageConfig.LanguageRegistry), found by
    /// the language or by a file extension; null for one it does not know.
    /// </summary>
    public class SyntaxRegistry
    {
        private static readonly SyntaxRegistry current = new SyntaxRegistry();

        public static SyntaxRegistry Current()
        {
            return current;
        }

        public SyntaxInfo GetSyntaxInfo(ProgramLanguage language)
        {
            var definition = LanguageConfig.LanguageRegistry.Instance.AllLanguages.Find(x => x.Language == language);
            return definition != null ? new SyntaxInfo(definition) : null;
        }

        /// <summary>The syntax of a file extension (".cs"; case does not matter).</summary>
        public SyntaxInfo GetSyntaxInfo(string extension)
        {
            string ext = (extension ?? "").ToLower();
            var definition = LanguageConfig.LanguageRegistry.Instance.AllLanguages.Find(x => x.FileExtensions.Contains(ext));
            return definition != null ? new SyntaxInfo(definition) : null;
        }

        public List<string> GetExtensions()
        {
            return LanguageConfig.LanguageRegistry.Instance.AllExtensions;
        }
    }
}
