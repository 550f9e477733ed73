/*
 * Base class for info-bar item renderers. It holds the item data, bounds, visibility, theme
 * brushes and fonts, and a list of measured text widths. Subclasses fill that list in UpdateSize
 * and read it back in Draw. The constructor calls the virtual ThemeChanged, so an override runs
 * before the body of the subclass constructor has set that subclass's own fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Core2;
using Resources;

namespace BlotterRenderers
{
	public class DataRenderer<TData> : IThemeable, IDisposable
	{
		protected TData itemData;
		private Rectangle bounds;
		protected Brush labelBrush;
		protected Brush valueBrush;
		protected Brush highlightBrush;
		protected Font labelFont;
		protected Font valueFont;
		protected Font secondaryValueFont;
		protected StringFormat format;
		protected SizeF fSize;
		/// <summary>
		/// Measured widths, filled in the order the subclass draws its strings; base UpdateSize
		/// empties it.
		/// </summary>
		protected List<int> itemDataSizes;

		public Rectangle Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}

		public bool Visible
		{
			get; set;
		}

		public DataRenderer(TData data)
		{
			itemData = data;
			itemDataSizes = new List<int>();
			format = new StringFormat(StringFormatFlags.LineLimit);
			// An unbounded layout size, so MeasureString returns each text's natural single-run
			// width.
			fSize = new SizeF(float.MaxValue, float.MaxValue);
			Visible = true;
			ThemeChanged();
		}

		public virtual void Draw(Graphics gr)
		{
		}

		/// <summary>
		/// Frees only the StringFormat; the brushes and fonts come from the theme and are not
		/// disposed here.
		/// </summary>
		public virtual void Dispose()
		{
			if (format != null)
			{
				format.Dispose();
				format = null;
			}
		}

		public virtual void ThemeChanged()
		{
			labelFont = AppContext2.Instance.GetFonts().GetSmallFont();
			valueFont = AppContext2.Instance.GetFonts().GetControlFont();
			secondaryValueFont = AppContext2.Instance.GetFonts().GetSmallFont();
		}

		public virtual void UpdateSize(Graphics gr)
		{
			// Overrides call this first so the widths of an earlier layout never add up with the
			// new ones.
			itemDataSizes.Clear();
		}
	}
}
