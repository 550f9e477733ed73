using System;
using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>
    /// Lays out the lookups of the account selectors in the width they have.
    /// </summary>
    public static class SelectorLayout
    {
        /// <summary>
        /// The combo (a multi-select lookup) takes the width left of the optional control beside it,
        /// at most maxWidth and at least minWidth; the other control follows it on the right.
        /// </summary>
        public static void SetMultiModeComboBoxPosition(int width, Control comboBox, Control nextControl, int maxWidth, int minWidth)
        {
            if (comboBox == null)
            {
                return;
            }
            int available = width - (nextControl != null && nextControl.Visible ? nextControl.Width : 0);
            comboBox.Width = Math.Max(minWidth, Math.Min(maxWidth, available));
            if (nextControl != null)
            {
                nextControl.Left = comboBox.Right;
            }
        }
    }
}
