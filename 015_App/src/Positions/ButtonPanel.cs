using System.Collections.ObjectModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;

namespace Positions
{
    /// <summary>
    /// The toolbar strip of the positions, orders and asset-balances panels: the controls added to
    /// <see cref="Buttons"/> stand in one row from the left, <see cref="LeftIndent"/> from the edge and
    /// <see cref="Spacing"/> apart, centred in the height of the strip; a control aligned Right (the
    /// scalper's toolbar: <see cref="SetToolbarPanelAlignment"/>) stands from the right edge instead, and a control
    /// of the row that does not fit before those is not shown.
    /// </summary>
    public class ButtonPanel : Panel
    {
        private readonly ButtonCollection buttons;
        private int leftIndent;
        private int spacing;
        private bool buttonsVisible = true;
        private static readonly ConditionalWeakTable<Control, object> rightAligned = new ConditionalWeakTable<Control, object>();

        public ButtonPanel()
        {
            buttons = new ButtonCollection(this);
            DoubleBuffered = true;
        }

        /// <summary>The controls of the strip, in their order from the left.</summary>
        public Collection<Control> Buttons
        {
            get { return buttons; }
        }

        /// <summary>Rows of the strip (the controls stand in one row).</summary>
        public int Rows { get; set; } = 1;

        /// <summary>Which edge of a toolbar strip the control stands at.</summary>
        public static void SetToolbarPanelAlignment(Control control, AutoHideToolstripPanelAlignment alignment)
        {
            rightAligned.Remove(control);
            if (alignment == AutoHideToolstripPanelAlignment.Right)
                rightAligned.Add(control, null);
            control.Parent?.PerformLayout();
        }

        public int LeftIndent
        {
            get { return leftIndent; }
            set
            {
                leftIndent = value;
                PerformLayout();
            }
        }

        public int Spacing
        {
            get { return spacing; }
            set
            {
                spacing = value;
                PerformLayout();
            }
        }

        /// <summary>Shows or hides every control of the strip at once.</summary>
        public bool ButtonsVisible
        {
            get { return buttonsVisible; }
            set
            {
                buttonsVisible = value;
                foreach (Control control in buttons)
                    control.Visible = value;
                PerformLayout();
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Rectangle area = DisplayRectangle;
            area = new Rectangle(area.Left + Padding.Left, area.Top + Padding.Top,
                area.Width - Padding.Horizontal, area.Height - Padding.Vertical);
            int x = area.Left + leftIndent;
            int right = area.Right;
            foreach (Control control in buttons)
            {
                if (!control.Visible || !rightAligned.TryGetValue(control, out _))
                    continue;
                right -= control.Margin.Horizontal + control.Width;
                control.Location = new Point(right + control.Margin.Left, area.Top + (area.Height - control.Height) / 2);
                right -= spacing;
            }
            foreach (Control control in buttons)
            {
                if (!control.Visible || rightAligned.TryGetValue(control, out _))
                    continue;
                // A control that does not fit before the right-aligned ones stands past the strip's edge (out of sight)
                // rather than over them.
                bool fits = x + control.Margin.Horizontal + control.Width <= right;
                control.Location = new Point(fits ? x + control.Margin.Left : area.Right + 1, area.Top + (area.Height - control.Height) / 2);
                x += control.Margin.Horizontal + control.Width + spacing;
            }
        }

        private sealed class ButtonCollection : Collection<Control>
        {
            private readonly ButtonPanel owner;

            public ButtonCollection(ButtonPanel owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, Control item)
            {
                base.InsertItem(index, item);
                owner.Controls.Add(item);
                item.SizeChanged += OnItemChanged;
                item.VisibleChanged += OnItemChanged;
                owner.PerformLayout();
            }

            protected override void RemoveItem(int index)
            {
                Control item = this[index];
                base.RemoveItem(index);
                Detach(item);
                owner.PerformLayout();
            }

            protected override void SetItem(int index, Control item)
            {
                Detach(this[index]);
                base.SetItem(index, item);
                owner.Controls.Add(item);
                item.SizeChanged += OnItemChanged;
                item.VisibleChanged += OnItemChanged;
                owner.PerformLayout();
            }

            protected override void ClearItems()
            {
                foreach (Control item in this)
                    Detach(item);
                base.ClearItems();
                owner.PerformLayout();
            }

            private void Detach(Control item)
            {
                item.SizeChanged -= OnItemChanged;
                item.VisibleChanged -= OnItemChanged;
                owner.Controls.Remove(item);
            }

            private void OnItemChanged(object sender, System.EventArgs e)
            {
                owner.PerformLayout();
            }
        }
    }
}
