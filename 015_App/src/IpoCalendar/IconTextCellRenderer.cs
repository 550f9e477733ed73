/*
 * Grid cell renderer that paints a currency cell as a flag icon followed by the currency code. It
 * gives no tooltip and handles no mouse input.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Theming;
using GridToolTips;
using GridCellEditors;

namespace IpoCalendar
{
	using GridRow = QuickTableControls.TableRow;
	using CellPaintEventArgs = QuickTableControls.CellPaintEventArgs;
	internal class IconTextCellRenderer : IGridCellRenderer, IDisposable
	{
		public void DrawCell(Graphics gr, CellPaintEventArgs ev)
		{
			IconTextValue value = ev.Value as IconTextValue;
			if (value != null && value.Currency != null)
            {
                Image icon = IconStore.GetIcon(value.Currency.IconName, IconKind.Flag);
                string currency = value.Currency.Code;
                // The 20x15 icon is centred vertically, so in a cell 25 high it starts 5 below the
                // top.
                Rectangle iconRect = new Rectangle(ev.CellBounds.X, (ev.CellBounds.Y + ((ev.CellBounds.Height - 15) / 2)), 20, 15);
                // The text starts 4 pixels right of the icon and takes the rest of the cell width.
                Rectangle viewRect = new Rectangle(iconRect.Right + 4, ev.CellBounds.Y, ev.CellBounds.Width - (iconRect.Width + 4), ev.CellBounds.Height);

                if (icon != null)
                {
                    gr.DrawImageUnscaledAndClipped(icon, iconRect);
                }
                if (!string.IsNullOrEmpty(currency))
                {
                    gr.DrawString(currency, ev.CellFont, ev.CellBrush, viewRect, ev.ContentFormat);
                }
                // Only cells holding an IconTextValue that carries a currency are marked handled;
                // for any other value IsHandled is left untouched.
                ev.IsHandled = true;
            }
		}

		/// <summary>
		/// No tooltip and no mouse handling: every mouse method returns false.
		/// </summary>
		public ToolTipPrams GetToolTipPrams(GridRow row)
		{
			return null;
		}

		public bool ProcessMouseDown(GridRow row, MouseEventArgs e)
		{
			return false;
		}

		public bool ProcessMouseEnter()
		{
			return false;
		}

		public bool ProcessMouseLeave()
		{
			return false;
		}

		public bool ProcessMouseMove(GridRow row, Point lastMouseMove)
		{
			return false;
		}
		public void Dispose()
		{
		}
	}
}
