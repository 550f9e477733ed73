/*
 * Gives scalper column renderers their default behaviour. Draw fills _Bounds with a solid brush
 * made from Color. Every mouse and key handler returns false, so the event is left for other
 * handlers. GetCursor returns null, and Properties is an empty list that callBack ignores. The
 * derived renderers shown override only what they need and call the base members first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Localization;
using OrderEntry;

namespace App.Scalper.Rendering
{
    internal abstract class ScalperRendererBase : IBaseScalperRenderer, ILocalizable, IDisposable, IThemeable
    {
        protected bool _visible;

        protected internal Rectangle _Bounds;

        private Color _backgroundColor;

        private Brush _backgroundBrush;

        /// <summary>
        /// Setting Color is the only way a brush is created, so until it is set _backgroundBrush
        /// stays null and Draw paints no background.
        /// </summary>
        protected Color Color
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                _backgroundBrush = new SolidBrush(_backgroundColor);
            }
        }

        public virtual void Draw(Graphics gr)
        {
            if (_backgroundBrush != null)
                gr.FillRectangle(_backgroundBrush, _Bounds);
        }

        public virtual void ThemeChanged()
        {
        }

        public virtual void Localize()
        {
        }

        /// <summary>
        /// Renderers start visible; a subclass can reset this in its own constructor, as
        /// VisualTradingOverlay does.
        /// </summary>
        protected ScalperRendererBase()
        {
            _visible = true;
        }

        public virtual bool ProcessMouseWheel(MouseEventArgs e)
        {
            return false;
        }

        public virtual bool ProcessMouseMove(MouseEventArgs e)
        {
            return false;
        }

        public virtual bool ProcessMouseDown(MouseEventArgs e)
        {
            return false;
        }

        public virtual bool ProcessMouseUp(MouseEventArgs e)
        {
            return false;
        }

        public virtual bool ProcessMouseClick(MouseEventArgs e)
        {
            return false;
        }

        public virtual bool ProcessMouseLeave(EventArgs e)
        {
            return false;
        }

        public virtual void Dispose()
        {
        }

        public virtual bool OnModifierKeyPressed(Keys key, bool isKeyDown)
        {
            return false;
        }

        public virtual Cursor GetCursor(Point location)
        {
            return null;
        }

        /// <summary>
        /// Each get returns a new list, so overrides can append their items to the base result
        /// without touching any shared list.
        /// </summary>
        public virtual ArrayList Properties => new ArrayList();

        public virtual void callBack(ArrayList properties)
        {
        }
    }
}
