/*
 * Keeps the ordered renderers of an info bar, each created from its bar settings by
 * InfoItemRenderer.CreateRenderer, and passes theme changes, drawing and disposal to every one.
 * LayoutRenderers places the items whose ItemWidth is nonzero from left to right, 2 pixels apart
 * and 36 pixels high. It re-measures them when given a Graphics and returns the total width. Items
 * with ItemWidth 0 keep their old bounds and take no space.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Instruments2;
using Resources;
using InfoBarItem = Trading.Orders.InfoBarGroup;

namespace BlotterRenderers
{
	public class RendererList : IDisposable, IThemeable
	{
		private readonly List<InfoItemRenderer> infoItemsList;
		private bool disposed;

		public int RendererCount
		{
			get
			{
				return infoItemsList.Count;
			}
		}

		public bool AllRenderersHidden
		{
			get
			{
				// Also true for an empty list.
				return !infoItemsList.Any((InfoItemRenderer r) => r.ItemWidth > 0);
			}
		}

		public RendererList()
		{
			infoItemsList = new List<InfoItemRenderer>();
		}

		public void AddRenderer(InfoBarItem settings)
		{
			InfoItemRenderer renderer = InfoItemRenderer.CreateRenderer(settings);
			// Settings for which no renderer is created are skipped without an error.
			if (renderer != null)
			{
				infoItemsList.Add(renderer);
			}
		}

		public void ClearRenderers()
		{
			// Unlike Dispose, this leaves the list usable for new AddRenderer calls.
			infoItemsList.ForEach(delegate(InfoItemRenderer renderer)
			{
				renderer.Dispose();
			});
			infoItemsList.Clear();
		}

		public void ThemeChanged()
		{
			infoItemsList.ForEach(delegate(InfoItemRenderer renderer)
			{
				renderer.ThemeChanged();
			});
		}

		public void DrawAll(Graphics gr)
		{
			foreach (InfoItemRenderer current in infoItemsList)
			{
				current.Draw(gr);
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					infoItemsList.ForEach(delegate(InfoItemRenderer renderer)
					{
						renderer.Dispose();
					});
					infoItemsList.Clear();
				}
				disposed = true;
			}
		}

		~RendererList()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public int LayoutRenderers(Graphics gr, int infoRectangleWidth)
		{
			int num = 0;
			foreach (InfoItemRenderer current in infoItemsList)
			{
				if (current.ItemWidth != 0)
				{
					// X is set before UpdateSize because the renderers' UpdateSize keeps Bounds.X
					// and only replaces the width; without a Graphics the previous width is kept.
					current.Bounds = new Rectangle(num, 0, current.Bounds.Width, 36);
					if (gr != null)
					{
						current.UpdateSize(gr);
					}
					// Running left edge of the next visible item.
					num += current.Bounds.Width + 2;
				}
			}
			// Total width counts the visible items and the 2-pixel gaps between them, e.g. widths 100 and 50
			// give 152; Max keeps it at 0 when no item is visible.
			int num2 = Math.Max(infoItemsList.Where((InfoItemRenderer i) => i.ItemWidth > 0).Select((InfoItemRenderer i) => i.Bounds.Width).Sum() + (infoItemsList.Count((InfoItemRenderer g) => g.ItemWidth > 0) - 1) * 2, 0);
			// The last item with a nonzero ItemWidth receives any spare bar width.
			InfoItemRenderer lastRenderer = infoItemsList.LastOrDefault((InfoItemRenderer r) => r.ItemWidth > 0);
			// When the items are narrower than the bar, the last visible item is stretched to the
			// bar's right edge, so the returned width is at least infoRectangleWidth.
			if (lastRenderer != null && num2 < infoRectangleWidth)
			{
				num2 = infoRectangleWidth;
				// For example, a bar 300 wide with items 100 and 50 wide puts the second item at x
				// 102 and widens it to 300 - 102 = 198.
				lastRenderer.Bounds = new Rectangle(lastRenderer.Bounds.Location, new Size(num2 - lastRenderer.Bounds.X, lastRenderer.Bounds.Height));
			}
			return num2;
		}
	}
}
