using System.Drawing;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Controls2
{
    /// <summary>
    /// The quantity input's unit selector (quantity or volume, OrderEntry2.QuantityControl): the themed
    /// drop-down list, whose background the input sets to its own state colour.
    /// </summary>
    public class QuantityComboBox : AdvancedComboBox
    {
        public void SetBackColor(Color color)
        {
            BackColor = color;
            Invalidate();
        }
    }
}
