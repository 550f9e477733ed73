namespace QuickTableControls
{
    /// <summary>The result of a search in a table: how many rows match, and which of them is selected (1-based).</summary>
    public class SearchMatchResult
    {
        public SearchMatchResult(int count, int position)
        {
            Count = count;
            Position = position;
        }

        public int Count { get; private set; }

        public int Position { get; private set; }
    }
}
