/*
 * A WinForms control that displays an instrument through an info presenter. It forwards painting,
 * mouse, localization and theme events to that presenter and sizes itself to the presenter's
 * collapsed or expanded size. Clicks toggle the presenter, and when the toggle succeeds the
 * control resizes and pins itself to its parent's bottom edge. The presenter repaints the control
 * through the invalidate callbacks it is given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Positions
{
    internal partial class QuotePanel : Control, ILocalizable, Resources.IThemeable
    {
        public IInstrument Instrument
        {
            get => (presenter.Instrument);
            set
            {
                // The panel resizes only when TryApplyInstrument returns false, but visibility is
                // updated in both cases.
                if (!presenter.TryApplyInstrument(value))
                    UpdateSize();
                Visible = (presenter.IsAllowDataSource);
            }
        }

        public QuotePanel()
        {
            DoubleBuffered = true;
            presenter = new Charting.InfoPresenter(this);
            presenter.OnNewQuote += Invalidate;
            presenter.SetInvalidateCallback(Invalidate);
            // Bounds for both states must be set before the initial Size is taken from the
            // presenter.
            presenter.SetBounds(new Rectangle(new Point(0, 0), presenter.GetCollapsedSize()), new Rectangle(new Point(0, 0), presenter.GetExpandedSize()));
            Size = (presenter.IsExpanded() ? presenter.GetExpandedSize() : presenter.GetCollapsedSize());
        }

        public void Localize()
        {
            presenter.Localize();
        }

        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.DataSourceExpandedControlBackgroundColor;
            presenter.ThemeChanged();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            presenter.Draw(e.Graphics);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            presenter.MouseMove(e.X, e.Y);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            HandleClick();
        }

        private void HandleClick()
        {
            // Size and position are recomputed only when the toggle reports success.
            if (presenter.TryToggle(true))
                UpdateSize();
        }

        private void UpdateSize()
        {
            Size = (presenter.IsExpanded() ? presenter.GetExpandedSize() : presenter.GetCollapsedSize());
            AlignToParentBottom();
        }

        public void AlignToParentBottom()
        {
            // With no parent there is nothing to align against, so Location is left unchanged.
            if (null == Parent)
                return;
            // With a parent height of 400 and a panel height of 60, the panel is placed at y =
            // 340.
            Location = new Point(0, Parent.Height - Height);
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            presenter.ResetHover();
        }

        protected override void Dispose(bool disposing)
        {
            presenter.Dispose();
            base.Dispose(disposing);
        }

        public Font ItemFont
        {
            get => (presenter.Font);
            set
            {
                presenter.Font = value;
                // A new font can change both sizes, so the bounds are rebuilt before the resize.
                presenter.SetBounds(new Rectangle(new Point(0, 0), presenter.GetCollapsedSize()), new Rectangle(new Point(0, 0), presenter.GetExpandedSize()));
                UpdateSize();
            }
        }
    }
}
