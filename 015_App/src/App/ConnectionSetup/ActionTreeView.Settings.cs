namespace App.ConnectionSetup
{
    /// <summary>
    /// The connection tree's settings that the connection manager gives it under hashed names (its constructor
    /// and designer part); no readable member of the node tree stands for them, so they are kept here as given.
    /// </summary>
    internal partial class ActionTreeView
    {
        public bool fkl { get; set; }

        public int fkm { get; set; }

        public bool fkg { get; set; }

        /// <summary>The order the tree's rows are sorted in.</summary>
        public ko aqea { get; set; }

        public kb fkn { get; set; }

        public bool fpt { get; set; }

        public int fiv { get; set; }
    }

    /// <summary>The sort direction of the connection tree's rows (the manager sorts them ascending).</summary>
    internal enum ko
    {
        Ascending
    }

    /// <summary>A mode of the connection tree that the manager turns off.</summary>
    internal enum kb
    {
        Disabled
    }
}
