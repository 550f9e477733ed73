namespace App.Trees
{
    public partial class QuickTree2
    {
        /// <summary>The user may reorder the tree's columns (the script lookup turns it off); held - the tree shows one column.</summary>
        public bool AllowColumnReorder { get; set; }

        /// <summary>Which expanded states of its nodes the tree remembers (the script lookup asks Remember); held with the tree.</summary>
        public ExpandMemoryMode ExpandMemory { get; set; }

        /// <summary>The nodes show their expand buttons (the script lookup sets it on); held - the tree draws its expanders.</summary>
        public bool ShowExpandButtons { get; set; } = true;
    }
}
