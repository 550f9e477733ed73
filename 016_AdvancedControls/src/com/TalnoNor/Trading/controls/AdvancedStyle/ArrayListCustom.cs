using System;
using System.Collections;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    /// <summary>
    /// The item list of an AdvancedComboBox: an ArrayList that tells its owner when it is
    /// cleared, so the combo can drop its selection.
    /// </summary>
    public class ArrayListCustom : ArrayList
    {
        public event EventHandler ClearEvent;

        public override void Clear()
        {
            base.Clear();
            ClearEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
