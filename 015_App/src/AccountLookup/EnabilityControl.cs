using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AccountLookup
{
    /// <summary>
    /// A check button that switches an input on and off: the linked control (the SL/TP price input,
    /// the quantity to modify) sits to the right of the button, inside this control, and is
    /// enabled while the button is checked. An optional second button (the activation button)
    /// stands between them. Without the check button (IsEnabilityVisible false) the input fills
    /// the control.
    /// </summary>
    public class EnabilityControl : UserControl
    {
        private readonly AdvancedButton checkBox;
        private readonly AdvancedButton activationButton;
        private Control linkedControl;
        private bool showActivatingButton;
        private bool isEnabilityVisible = true;
        private bool readOnly;
        private bool autoEnable = true;

        public EnabilityControl()
        {
            checkBox = new AdvancedButton { AutoCheckOnClick = true };
            activationButton = new AdvancedButton { AutoCheckOnClick = true, Visible = false };
            checkBox.CheckedChanged += OnCheckedChanged;
            Controls.Add(checkBox);
            Controls.Add(activationButton);
        }

        /// <summary>The check button (its Checked, Text, border pen and tooltip are set by the owner).</summary>
        public AdvancedButton CheckBox => checkBox;

        /// <summary>The second button beside the check button, shown with <see cref="ShowActivatingButton"/>.</summary>
        public AdvancedButton ActivationButton => activationButton;

        /// <summary>The input this control switches on and off; it is placed inside this control.</summary>
        public Control LinkedControl
        {
            get { return linkedControl; }
            set
            {
                if (linkedControl == value)
                    return;
                if (linkedControl != null)
                    Controls.Remove(linkedControl);
                linkedControl = value;
                if (linkedControl != null)
                    Controls.Add(linkedControl);
                UpdateLinkedControl();
                ArrangeControls();
            }
        }

        /// <summary>Whether the linked control is enabled only while the button is checked.</summary>
        public bool AutoEnable
        {
            get { return autoEnable; }
            set { autoEnable = value; UpdateLinkedControl(); }
        }

        public bool ShowActivatingButton
        {
            get { return showActivatingButton; }
            set { showActivatingButton = value; activationButton.Visible = value; ArrangeControls(); }
        }

        /// <summary>Whether the check button is shown; without it the input is always on.</summary>
        public bool IsEnabilityVisible
        {
            get { return isEnabilityVisible; }
            set { isEnabilityVisible = value; checkBox.Visible = value; UpdateLinkedControl(); ArrangeControls(); }
        }

        /// <summary>The buttons cannot be switched by the user.</summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; checkBox.Enabled = activationButton.Enabled = !value; }
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            UpdateLinkedControl();
        }

        private void UpdateLinkedControl()
        {
            if (linkedControl != null && autoEnable)
                linkedControl.Enabled = !isEnabilityVisible || checkBox.Checked;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ArrangeControls();
        }

        /// <summary>The buttons are squares of the control's height at its left; the input takes the rest.</summary>
        private void ArrangeControls()
        {
            int x = 0;
            int side = Height;
            if (isEnabilityVisible)
            {
                checkBox.Bounds = new Rectangle(x, 0, side, side);
                x += side;
            }
            if (showActivatingButton)
            {
                activationButton.Bounds = new Rectangle(x, 0, side, side);
                x += side;
            }
            if (linkedControl != null)
                linkedControl.Bounds = new Rectangle(x, 0, Math.Max(0, Width - x), Height);
        }
    }
}
