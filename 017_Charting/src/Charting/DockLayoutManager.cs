/*
 * Docks renderers around a rectangle and gives what remains to the main window. ArrangeDockables
 * walks the layout elements in list order; each docked renderer takes a strip from the current
 * zone and shrinks it. layoutWindow then repeats this for the main window's own children inside
 * that window's rectangle. Draw first gives each price scale the width PreDraw returns, lays
 * everything out again when a width changes, then recalculates the main window's scales before
 * base drawing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Charting
{
	public class DockLayoutManager : WindowContainer
	{
		public DockLayoutManager()
		{
		}

		public override void LayoutWindows()
		{
			Rectangle availableWindow = this.rect;
			this.LayoutWindows(availableWindow);
		}

		protected virtual void LayoutWindows(Rectangle layoutZone)
		{
			// List order decides stacking: two Bottom renderers of height 20 in a zone with Y 0
			// and height 300 end at Y 280 and Y 260, leaving height 260.
			layoutZone = DockLayoutManager.ArrangeDockables(layoutZone, this.layoutElements);
			DockLayoutManager.layoutWindow(this.mainWindow, layoutZone);
            SetRenderMode();
        }

		public static Rectangle ArrangeDockables(Rectangle layoutZone, List<ChartElement> renderers)
		{
			foreach (ChartElement item in renderers)
			{
				DockableRenderer dockableRenderer = item as DockableRenderer;
				if (dockableRenderer != null)
				{
					layoutZone = DockLayoutManager.ArrangeDockable(layoutZone, dockableRenderer);
				}
			}
			return layoutZone;
		}

		/// <summary>
		/// Fill gives the renderer the whole zone but returns it unchanged, so later renderers
		/// overlap it; any style outside the five cases leaves the renderer's rectangle untouched.
		/// </summary>
		public static Rectangle ArrangeDockable(Rectangle layoutZone, DockableRenderer dockableRenderer)
		{
			Size size = dockableRenderer.Size;
			switch (dockableRenderer.Docking)
			{
				case DockStyle.Top:
					dockableRenderer.Rectangle = new Rectangle(layoutZone.X, layoutZone.Y, layoutZone.Width, size.Height);
					return new Rectangle(layoutZone.X, layoutZone.Y + size.Height, layoutZone.Width, layoutZone.Height - size.Height);
				case DockStyle.Bottom:
					dockableRenderer.Rectangle = new Rectangle(layoutZone.X, layoutZone.Y + layoutZone.Height - size.Height, layoutZone.Width, size.Height);
					return new Rectangle(layoutZone.X, layoutZone.Y, layoutZone.Width, layoutZone.Height - size.Height);
				case DockStyle.Left:
					dockableRenderer.Rectangle = new Rectangle(layoutZone.X, layoutZone.Y, size.Width, layoutZone.Height);
					return new Rectangle(layoutZone.X + size.Width, layoutZone.Y, layoutZone.Width - size.Width, layoutZone.Height);
				case DockStyle.Right:
					dockableRenderer.Rectangle = new Rectangle(layoutZone.X + layoutZone.Width - size.Width, layoutZone.Y, size.Width, layoutZone.Height);
					return new Rectangle(layoutZone.X, layoutZone.Y, layoutZone.Width - size.Width, layoutZone.Height);
				case DockStyle.Fill:
					dockableRenderer.Rectangle = layoutZone;
					return layoutZone;
				default:
					return layoutZone;
			}
		}

		private static void layoutWindow(ChartWindow2 window, Rectangle layoutZone)
		{
			// The window takes the full zone left after outer docking, and its children dock
			// inside that same rectangle; the reduced local zone is then discarded.
			window.rect = layoutZone;
			foreach (ChartElement item in window.children)
			{
				DockableRenderer dockableRenderer = item as DockableRenderer;
				if (dockableRenderer != null)
				{
					layoutZone = DockLayoutManager.ArrangeDockable(layoutZone, dockableRenderer);
				}
			}
		}

		public override void Draw(Graphics gr, object advParams = null)
		{
			foreach (PriceScale item in this.layoutElements.OfType<PriceScale>())
			{
				// The value from PreDraw becomes the scale's width; the scale is handed its own
				// window, or the main window when it has none.
				int num = item.PreDraw(gr, item.OwnerWindow ?? this.mainWindow);
                Size size = item.Size;
                if (size.Width != num)
                {
                    item.Size = new Size(num, size.Height);
                    // A width change lays out all windows again before the remaining scales are
                    // checked, so later scales and CalcScales see the new zones.
                    this.LayoutWindows();
                }
            }
            if (this.mainWindow != null)
            {
                this.mainWindow.CalcScales();
            }
            base.Draw(gr, advParams);
        }
	}
}
