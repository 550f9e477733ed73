namespace QuickTableControls
{
    public partial class QuickTableCell
    {
        private CellButton button;

        /// <summary>The cell's button (created on first use); its pictures replace the style's in an image cell.</summary>
        public CellButton Button
        {
            get
            {
                if (button == null)
                {
                    button = new CellButton();
                }
                return button;
            }
            set { button = value; }
        }

        /// <summary>The cell's button when one was made, else null (the painter reads it without creating one).</summary>
        internal CellButton ExistingButton
        {
            get { return button; }
        }
    }
}
