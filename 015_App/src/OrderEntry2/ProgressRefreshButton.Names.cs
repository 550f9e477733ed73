namespace OrderEntry2
{
    /// <summary>
    /// The refresh button's shown value under the name the account performance panel sets it by
    /// (its seconds towards the next automatic refresh).
    /// </summary>
    public partial class ProgressRefreshButton
    {
        public float Progress
        {
            get { return Elapsed; }
            set { Elapsed = value; }
        }
    }
}
