/*
 * Grid cell renderer that colours a tracked number by its last move. It draws nothing itself and
 * leaves IsHandled unset; it only changes the fore colour of the cell style.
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
	internal class ValueColorCellRenderer : IGridCellRenderer, IDisposable
	{
		public void DrawCell(Graphics gr, CellPaintEventArgs ev)
		{
			TrackedValue value = ev.Value as TrackedValue;
			if (value != null)
			{
				Double valueAsDouble = value.Value;
				var prevValue = value.PreviousValue;
                // If either the current or the previous value is NaN, the style is left as it is.
                if (!(double.IsNaN(valueAsDouble)) && !(double.IsNaN(prevValue)))
                {
                    Color textColor = value.CellStyle.ForeColor;
                    Color defaultColor = ev.Grid.columns[ev.ColumnIndex].ForeColor;

                    Color foreColorToSet;

                    // A rise takes the theme's up colour and a fall takes its down colour.
                    if (valueAsDouble > prevValue)
                    {
                        foreColorToSet = ThemeManager.GetCurrentTheme().ThemeBrushes.Colors.TableValueUpForeColor;
                    }
                    else if (valueAsDouble < prevValue)
                    {
                        foreColorToSet = ThemeManager.GetCurrentTheme().ThemeBrushes.Colors.TableValueDownForeColor;
                    }
                    else
                    {
                        // An unchanged value uses the cell's own fore colour, or the column's
                        // colour when the cell's is Color.Empty.
                        foreColorToSet = (textColor != Color.Empty) ? textColor : defaultColor;
                    }
                    // The colour goes into ev.Style, which the grid's own painting reads, rather
                    // than being drawn here.
                    ev.Style.ForeColor = foreColorToSet;
                }   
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
