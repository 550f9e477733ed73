/*
 * Holds the per-row data of the info window. Each item carries a label, a value, one brush for
 * each and cached label and value widths, which the window clamps and reuses when it lays out
 * rows. The colour setters replace the brush the item owns and dispose the old one first. The list
 * variant holds several values in one row. It measures the widest of them and stacks them
 * vertically when the window floats, so both its width and its height depend on the docking state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
	public partial class InfoWindow : ChartElement, Localization.IChartItem, IEditable, IPropertiesHolder
	{
		protected partial class InfoWindowItem
		{
			/// <summary>
			/// Disposes the previous value brush before creating the new one, so the item holds one
			/// value brush at a time.
			/// </summary>
			public Color ValueColor
			{
				set
				{
					if (ValueBrush != null)
					{
						ValueBrush.Dispose();
					}

					ValueBrush = new SolidBrush(value);
				}
			}

			/// <summary>
			/// Same brush replacement as ValueColor, but for the label brush.
			/// </summary>
			public Color LabelColor
			{
				set
				{
					if (LabelBrush != null)
					{
						LabelBrush.Dispose();
					}

					LabelBrush = new SolidBrush(value);
				}
			}

			public int LabelWidth
			{
				get
				{
					return labelWidth;
				}
			}

			/// <summary>
			/// Clamps the requested width to 10..300 pixels, so 4 becomes 10 and 350 becomes 300.
			/// With forceReset false the stored width only grows, which keeps the widest label seen
			/// so far. With the default true it is replaced on every call.
			/// </summary>
			public int FitLabelWidth(int newLabelWidth, bool forceReset = true)
			{
				int width = Math.Max(newLabelWidth, 10);
				width = Math.Min(width, 300);
				if (labelWidth < width | forceReset)
				{
					labelWidth = width;
				}

				return labelWidth;
			}

			public int ValueWidth
			{
				get
				{
					return valueWidth;
				}
			}

			public InfoWindowItem()
			{
				IsAvailable = (IsVisible = true);
			}

			/// <summary>
			/// Items always start available; the argument decides only whether the item starts
			/// visible.
			/// </summary>
			public InfoWindowItem(bool visible)
			{
				IsAvailable = (IsVisible = true);
				IsVisible = visible;
			}

			/// <summary>
			/// Returns the width of the value text in the item's font plus both indents. The
			/// docking state is not used here; only the list override uses it.
			/// </summary>
			public virtual int MeasureContentWidth(DockState docking, int leftIndent = 0, int rightIndent = 0)
			{
				return TextRenderer.MeasureText(Value, Font).Width + leftIndent + rightIndent;
			}

			/// <summary>
			/// Uses the same 10..300 clamp as labels but defaults to grow-only, so a value of 80
			/// measured after one of 120 keeps 120. It shrinks only when ClearItems forces a reset
			/// to 10.
			/// </summary>
			public virtual int FitValueWidth(int newValueWidth, bool forceReset = false)
			{
				int width = Math.Max(newValueWidth, 10);
				width = Math.Min(width, 300);
				if (valueWidth < width | forceReset)
				{
					valueWidth = width;
				}

				return valueWidth;
			}

			public virtual int GetItemHeight(DockState docking, int rowHeight)
			{
				return rowHeight;
			}
		}

		protected partial class InfoWindowListItem : InfoWindowItem
		{
			/// <summary>
			/// Disposes and discards every existing brush, then builds one brush per colour in
			/// order, so each brush index matches its colour index. A null list leaves no brushes.
			/// </summary>
			public List<Color> ListColors
			{
				get
				{
					return listColors;
				}
				set
				{
					listColors = value;
					if (listBrushes.Count > 0)
					{
						foreach (SolidBrush item in listBrushes)
						{
							item.Dispose();
						}

						listBrushes.Clear();
					}

					if (value != null)
					{
						foreach (Color item2 in value)
						{
							listBrushes.Add(new SolidBrush(item2));
						}
					}
				}
			}

			public InfoWindowListItem()
			{
				itemValues = new List<string>();
				itemWidths = new List<int>();
				itemFlags = new List<bool>();
				listBrushes = new List<SolidBrush>();
			}

			/// <summary>
			/// Measures the widest value. Docked top or bottom, all values share one row, so the
			/// width is multiplied by their count. For example, three values with a widest of 40
			/// and indents of 10 and 10 give (40+20)*3 = 180; floating gives 60.
			/// </summary>
			public override int MeasureContentWidth(DockState docking, int leftIndent = 0, int rightIndent = 0)
			{
				maxItemWidth = 0;
				foreach (string item in itemValues)
				{
					maxItemWidth = Math.Max(maxItemWidth, TextRenderer.MeasureText(item, Font).Width);
				}

				int width = maxItemWidth + leftIndent + rightIndent;
				if (docking != DockState.Floating)
				{
					width *= itemValues.Count;
				}

				return width;
			}

			/// <summary>
			/// Floating stacks one row per value, with a minimum of one row so an empty list still
			/// takes a line.
			/// </summary>
			public override int GetItemHeight(DockState docking, int rowHeight)
			{
				if (docking != DockState.Floating)
				{
					return rowHeight;
				}

				return rowHeight * Math.Max(1, itemValues.Count);
			}

			/// <summary>
			/// Unlike the base item, this always replaces the width and allows up to 400 pixels, so
			/// the list column follows the latest measurement.
			/// </summary>
			public override int FitValueWidth(int newValueWidth, bool forceReset = false)
			{
				int width = Math.Max(newValueWidth, 10);
				width = Math.Min(width, 400);
				valueWidth = width;
				return valueWidth;
			}
		}
	}
}
