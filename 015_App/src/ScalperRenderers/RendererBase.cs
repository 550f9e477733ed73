/*
 * Base for column renderers: it keeps a background brush that is rebuilt whenever BackgroundColor
 * is set, and Draw paints that brush over bounds. It also gives empty virtual hooks for theme,
 * language, input, cursor and property handling, which subclasses override and call first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DetailQuotes;
using Resources;

namespace ScalperRenderers
{
	internal abstract partial class RendererBase : SettingsElement, IPasswordEntry, IDisposable, IPropertyProvider
	{
		protected Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
				backgroundBrush = new SolidBrush(backgroundColor);
			}
		}

		/// <summary>
		/// Subclasses call this first, so the background sits under their content; nothing is
		/// painted until BackgroundColor has been set once.
		/// </summary>
		public virtual void Draw(Graphics gr)
		{
			if (backgroundBrush != null)
			{
				gr.FillRectangle(backgroundBrush, bounds);
			}
		}

		public virtual void ThemeChanged()
		{
		}

		public virtual void Localize()
		{
		}

		public virtual bool ProcessMouseWheel(MouseEventArgs e)
		{
			return false;
		}

		/// <summary>
		/// Every input hook here does nothing and returns false unless a subclass overrides it.
		/// </summary>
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
		/// A new list is built on each read, so overrides can append their own items to
		/// base.Properties without touching another renderer's list.
		/// </summary>
		public virtual ArrayList Properties => new ArrayList();

		public virtual void callBack(ArrayList properties)
		{
		}

		protected RendererBase()
		{
			visible = true;
		}
	}
}
