using System.Windows.Forms;

namespace AccountLookup
{
    /// <summary>
    /// The strip along the top of the instruments-defaults lookup that holds its search box and its
    /// add button side by side (docked at the top, 25 px high): a double-buffered panel the lookup lays
    /// its header controls on.
    /// </summary>
    public class UnifiedControl : Panel
    {
        public UnifiedControl()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
