/*
 * Docks renderers into a rectangle the way WinForms docking does. Each DockableRenderer, taken in
 * list order, claims a strip of the current zone and passes the rest on. LayoutWindows docks the
 * layout's own gal renderers first, then gives the remainder to the gan window and its renderers,
 * and finally calls gbd. Draw resizes auto-size renderers to their measured width and runs the
 * layout again whenever a width changes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace App.Charting
{
	public class DockLayout : LayoutBase
	{
		public DockLayout()
		{
		}

		public override void LayoutWindows()
		{
			Rectangle rectangle = this.gak;
			this.LayoutWindows(rectangle);
		}

		protected virtual void LayoutWindows(Rectangle layoutZone)
		{
			layoutZone = DockLayout.ApplyDocking(layoutZone, this.gal);
			this.DockWindowRenderers(this.gan, layoutZone);
			this.gbd();
		}

		/// <summary>
		/// Order matters, because an earlier renderer takes its strip from a larger zone. Example:
		/// zone (0,0,800,600) with a Top renderer of height 30 gives that renderer (0,0,800,30) and
		/// returns (0,30,800,570) for the next one.
		/// </summary>
		public static Rectangle ApplyDocking(Rectangle layoutZone, List<Renderer> renderers)
		{
			foreach (Renderer renderer in renderers)
			{
				DockableRenderer dockable = renderer as DockableRenderer;
				if (dockable != null)
				{
					layoutZone = DockLayout.DockRenderer(layoutZone, dockable);
				}
			}
			return layoutZone;
		}

		public static Rectangle DockRenderer(Rectangle layoutZone, DockableRenderer dockableRenderer)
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
			// Fill gives the renderer the whole zone but returns the zone unshrunk, so any
			// renderer docked after it overlaps it.
			case DockStyle.Fill:
				dockableRenderer.Rectangle = layoutZone;
				return layoutZone;
			}
			// Any other style, such as None, leaves the renderer's Rectangle untouched and the
			// zone unchanged.
			return layoutZone;
		}

		private void DockWindowRenderers(DockContainer window, Rectangle layoutZone)
		{
			// fhs receives the zone before the window's own renderers take strips from it. The
			// zone left over after them is not stored anywhere.
			window.fhs = layoutZone;
			foreach (Renderer renderer in window.fhv)
			{
				DockableRenderer dockable = renderer as DockableRenderer;
				if (dockable != null)
				{
					layoutZone = DockLayout.DockRenderer(layoutZone, dockable);
				}
			}
		}

		public override void Draw(Graphics gr, object advParams = null)
		{
			foreach (AutoSizeRenderer autoSize in from o in this.gal
			where o is AutoSizeRenderer
			select o as AutoSizeRenderer)
			{
				// Width is measured against cnx, or against gan when cnx is null. A change
				// triggers a full re-layout inside the loop, so the layout can run once for every
				// renderer whose width changed.
				int width = autoSize.cnz(gr, autoSize.cnx ?? this.gan);
				Size size = autoSize.Size;
				if (size.Width != width)
				{
					autoSize.Size = new Size(width, size.Height);
					this.LayoutWindows();
				}
			}
			if (this.gan != null)
			{
				this.gan.CalcScales();
			}
			base.Draw(gr, advParams);
		}
	}
}
