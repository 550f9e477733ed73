using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Positions
{
    /// <summary>
    /// The toolbar strip of the positions, orders and asset-balances panels: the controls added to
    /// <see cref="Buttons"/> stand in one row from the left, <see cref="LeftIndent"/> from the edge and
    /// <see cref="Spacing"/> apart, centred in the height of the strip.
    /// </summary>
    public class ButtonPanel : Panel
    {
        private readonly ButtonCollection buttons;
        private int leftIndent;
        private int spacing;
        private bool buttonsVisible = true;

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
            foreach (Control control in buttons)
            {
                if (!control.Visible)
                    continue;
                int y = area.Top + (area.Height - control.Height) / 2;
                control.Location = new Point(x + control.Margin.Left, y);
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
