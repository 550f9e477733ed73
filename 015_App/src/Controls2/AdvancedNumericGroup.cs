using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Controls2
{
    /// <summary>
    /// A number input with the parts the order entry puts beside it: a button at its right (the SL
    /// input's trailing-stop switch), and a unit label (the risk input's "%" or asset) that, as a
    /// unit selector, opens a menu of the units to choose from (fixed cash or percent). The group
    /// passes its settings on to the number input, which the callers also reach directly.
    /// </summary>
    public class AdvancedNumericGroup : UserControl
    {
        private const int UnitWidth = 40;

        private readonly AdvancedNumeric numeric;
        private readonly AdvancedButton button;
        private readonly AdvancedLabel unitLabel;
        private readonly ContextMenuStrip unitMenu;
        private bool buttonVisible;
        private bool buttonAllowed = true;
        private bool showUnitSelector;
        private EventHandler unitClickHandlers;

        public AdvancedNumericGroup()
        {
            numeric = new AdvancedNumeric();
            button = new AdvancedButton { Visible = false };
            unitLabel = new AdvancedLabel { Visible = false, TextAlign = ContentAlignment.MiddleCenter };
            unitMenu = new ContextMenuStrip();
            unitLabel.Click += OnUnitLabelClick;
            Controls.Add(numeric);
            Controls.Add(button);
            Controls.Add(unitLabel);
        }

        public AdvancedNumeric GetNumeric() => numeric;

        /// <summary>The button at the right of the input.</summary>
        public AdvancedButton GetButton() => button;

        public AdvancedLabel GetUnitLabel() => unitLabel;

        public void SetButtonVisible(bool visible)
        {
            buttonVisible = visible;
            UpdateButton();
        }

        public bool IsButtonVisible => button.Visible;

        /// <summary>Whether the button may be shown at all (it shows only while allowed and set visible).</summary>
        public void SetButtonAllowed(bool allowed)
        {
            buttonAllowed = allowed;
            UpdateButton();
        }

        public bool IsButtonAllowed() => buttonAllowed;

        /// <summary>The input's own up/down buttons.</summary>
        public bool ShowButtons
        {
            get { return showButtons; }
            set
            {
                showButtons = value;
                if (!value)
                    numeric.HideUpDownButtons();
            }
        }

        private bool showButtons = true;

        /// <summary>Whether the unit label is shown and opens the unit menu when clicked.</summary>
        public bool ShowUnitSelector
        {
            get { return showUnitSelector; }
            set
            {
                showUnitSelector = value;
                unitLabel.Visible = value;
                ArrangeControls();
            }
        }

        /// <summary>The decimals the input shows.</summary>
        public decimal LengthAfterPoint
        {
            get { return numeric.DecimalPlaces; }
            set { numeric.DecimalPlaces = (int)value; }
        }

        /// <summary>
        /// The units of the selector: each text with the value its menu item carries (the Tag the
        /// click handlers read); <paramref name="selectedText"/> is the one checked.
        /// </summary>
        public void SetItems(Dictionary<string, object> items, string selectedText)
        {
            unitMenu.Items.Clear();
            foreach (var pair in items)
            {
                var item = new ToolStripMenuItem(pair.Key) { Tag = pair.Value, Checked = pair.Key == selectedText };
                item.Click += OnUnitItemClick;
                unitMenu.Items.Add(item);
            }
        }

        /// <summary>Called with the clicked menu item (its Tag the unit) when a unit is chosen.</summary>
        public void AddCalculationTypeClickHandler(EventHandler handler)
        {
            unitClickHandlers += handler;
        }

        public void SetValue(decimal value) => AdvancedNumeric.SetNumericValue(numeric, value);

        public decimal GetValue() => numeric.Value;

        public void SetMinimum(decimal value) => numeric.Minimum = value;

        public decimal GetMinimum() => numeric.Minimum;

        public void SetMaximum(decimal value) => numeric.Maximum = value;

        public void SetIncrement(decimal value) => numeric.Increment = value;

        /// <summary>The step the value is rounded to.</summary>
        public void SetStep(decimal value) => numeric.RoundToValue = value;

        public void SetDecimalPlaces(int value) => numeric.DecimalPlaces = value;

        public void SetCtrlInc(decimal value) => numeric.CtrlInc = value;

        public void SetAltInc(decimal value) => numeric.AltInc = value;

        public void SetCoefficient(decimal value) => numeric.Coefficient = value;

        public void SetReadOnly(bool value) => numeric.ReadOnly = value;

        public void AddFocusChanged(EventHandler handler)
        {
            numeric.GotFocus += handler;
            numeric.LostFocus += handler;
        }

        public void ThemeChanged()
        {
            numeric.ThemeChanged();
            button.Refresh();
            unitLabel.Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ArrangeControls();
        }

        private void UpdateButton()
        {
            button.Visible = buttonVisible && buttonAllowed;
            ArrangeControls();
        }

        /// <summary>The unit label and the button take the right side (a square of the height for the button); the input the rest.</summary>
        private void ArrangeControls()
        {
            int right = Width;
            if (button.Visible)
            {
                right -= Height;
                button.Bounds = new Rectangle(right, 0, Height, Height);
            }
            if (unitLabel.Visible)
            {
                right -= UnitWidth;
                unitLabel.Bounds = new Rectangle(right, 0, UnitWidth, Height);
            }
            numeric.Bounds = new Rectangle(0, 0, Math.Max(0, right), Height);
        }

        private void OnUnitLabelClick(object sender, EventArgs e)
        {
            if (showUnitSelector && unitMenu.Items.Count > 0)
                unitMenu.Show(unitLabel, new Point(0, unitLabel.Height));
        }

        private void OnUnitItemClick(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in unitMenu.Items)
            {
                if (item is ToolStripMenuItem menuItem)
                    menuItem.Checked = menuItem == sender;
            }
            unitClickHandlers?.Invoke(sender, e);
        }
    }
}
