namespace BuilderPanels
{
    public partial class FindPanel
    {
        /// <summary>The solution the panel was opened to search (the builder's solution when the panel is made).</summary>
        private App.Scripting.Solution lastSearchSettings;
    }
}
