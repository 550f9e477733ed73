using Runtime.Shared;

namespace Syntax
{
    /// <summary>
    /// How the script editor shows a language: its colour scheme and whether its text folds. Read from the
    /// language's definition (LanguageConfig.LanguageDefinition).
    /// </summary>
    public class SyntaxInfo
    {
        internal SyntaxInfo(LanguageConfig.LanguageDefinition definition)
        {
            OfficialLanguage = definition.Language;
            SupportsFolding = definition.AllowFolding;
            HighlightingName = definition.ColorScheme;
        }

        public ProgramLanguage OfficialLanguage { get; }
        public bool SupportsFolding { get; }
        /// <summary>The name of the highlighting (the language's colour scheme).</summary>
        public string HighlightingName { get; }
    }
}
