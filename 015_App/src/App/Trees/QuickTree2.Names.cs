namespace App.Trees
{
    public partial class QuickTree2
    {
        /// <summary>
        /// Set around a batch of node changes: the tree skips its redraws meanwhile and redraws
        /// once when it is cleared (= IsDrawingSuspended).
        /// </summary>
        public bool IsUpdating
        {
            get { return IsDrawingSuspended; }
            set { IsDrawingSuspended = value; }
        }
    }
}
