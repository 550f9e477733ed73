namespace App.Grid
{
    /// <summary>
    /// The tag of a grid row's cell: the caption the labelled check box cells draw to the right
    /// of the box (cleared when the box is unchecked), and the text last typed into an editable
    /// list cell.
    /// </summary>
    public class RowTag
    {
        public string Name;

        public string Text;
    }
}
