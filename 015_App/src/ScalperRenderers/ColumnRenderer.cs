/*
 * Base for ladder columns. It scrolls the model on the mouse wheel and, during a resize, turns
 * mouse moves into Resized events that carry the requested width. The control that owns the
 * columns handles Resized and sets the new widths; mouse up ends the resize and releases the
 * cursor clip.
 */
namespace ScalperRenderers
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Scalper2;

    internal abstract partial class ColumnRenderer : SettingsRendererBase
    {
        public virtual bool ResizeTempDisabled => resizeTempDisabled;

        /// <summary>
        /// Turning resize on confines the cursor to the billet rectangle minus 3 pixels on the
        /// right. Turning it off sets Cursor.Clip to Rectangle.Empty, which releases the clip.
        /// </summary>
        private bool IsResizing
        {
            get => isResizing;
            set
            {
                isResizing = value;
                Rectangle clip = new Rectangle(Model.BilletRectangle.X, Model.BilletRectangle.Y,
                    Model.BilletRectangle.Width - 3, Model.BilletRectangle.Height);
                Cursor.Clip = value ? clip : Rectangle.Empty;
            }
        }

        public event Action<ResizeEventArgs> Resized;

        public ColumnRenderer(ScalperGeneralSettings settings, ScalperLadder model)
            : base(settings, model)
        {
            Title = string.Empty;
            // Every column starts with true here; the owner may clear it.
            SpaceCoefficientNeg = true;
        }

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            return base.ProcessMouseDown(e);
        }

        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            // Both checks pass the move to base when no resize is in progress. During a resize the
            // move is handled here, even when the pointer is outside the bounds.
            if (!Bounds.Contains(e.Location) && !IsResizing)
            {
                return base.ProcessMouseMove(e);
            }

            if (!IsResizing)
            {
                return base.ProcessMouseMove(e);
            }

            int x = e.X;
            // Clamping keeps the width from going negative. Example: with Left at 100, X of 160
            // gives 60 and X of 80 gives 0.
            if (e.X < Bounds.Left)
            {
                x = Bounds.Left;
            }

            // The clamped x offset from the column's left edge is passed on as the requested width.
            int newWidth = x - Bounds.Left;
            Resized?.Invoke(new ResizeEventArgs(this, newWidth));
            return true;
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (!IsResizing)
            {
                return base.ProcessMouseUp(e);
            }

            IsResizing = false;
            return true;
        }

        public override bool ProcessMouseWheel(MouseEventArgs e)
        {
            if (!Bounds.Contains(e.Location))
            {
                return base.ProcessMouseWheel(e);
            }

            // Integer division by the system wheel step gives the number of rows: two notches of
            // 120 scroll 2. A delta smaller than one step gives 0, so nothing scrolls, but the
            // event is still consumed.
            int absDelata = Math.Abs(e.Delta / SystemInformation.MouseWheelScrollDelta);
            if (e.Delta < 0)
            {
                Model.ScrollDown(absDelata);
            }
            else if (e.Delta > 0)
            {
                Model.ScrollUp(absDelata);
            }
            return true;
        }

        public override Cursor GetCursor(Point location)
        {
            return base.GetCursor(location);
        }

        public bool IsNearRightEdge(int x)
        {
            // True when x is within 3 pixels of the right edge on either side, so a Right of 200
            // accepts 197 through 203.
            return Bounds.Right - 3 <= x && !(Bounds.Right + 3 < x);
        }

        /// <summary>
        /// Lets code outside the column raise Resized with arguments of its own.
        /// </summary>
        public void RaiseResized(ResizeEventArgs args)
        {
            Resized?.Invoke(args);
        }
    }
}
