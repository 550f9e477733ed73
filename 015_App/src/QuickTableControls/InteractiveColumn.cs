using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>A column handler whose cells can be checked with a click anywhere on them.</summary>
    public abstract class InteractiveColumn : ColumnHandler
    {
        public abstract bool IsCheckable { get; }

        public abstract bool HandleMouseDown(MouseEventArgs e);
    }
}
