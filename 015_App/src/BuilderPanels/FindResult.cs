namespace BuilderPanels
{
    /// <summary>
    /// One match of the builder's "find all": the editor tab it is in, its offset, column and length, and the
    /// text looked for. BuilderManager fills Panel and Text; the find-results panel reads them as Document and
    /// MatchText (the tab's title and line for the row, the match's range to select).
    /// </summary>
    public class FindResult
    {
        public EditorsPanel Panel;

        public string Text;

        public int Offset;

        public int Column;

        public int Length;
    }
}
