using System;

namespace App.Trading.Ui
{
    /// <summary>The event the combo raises when its split (drop-down) button is clicked.</summary>
    public partial class SplitButtonComboBox
    {
        public event Action<SplitButtonComboBox> DropDownPressed;
    }
}
