namespace AccountSelection
{
    partial class GroupedDataGridView
    {
        /// <summary>The grid paints through a back buffer (the control's DoubleBuffered), as the watch panels ask.</summary>
        public bool UseDoubleBuffering
        {
            get { return DoubleBuffered; }
            set { DoubleBuffered = value; }
        }
    }
}
