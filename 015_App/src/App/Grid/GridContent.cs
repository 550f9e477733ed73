/*
 * Custom Windows Forms grid cells. BarTextCell paints its numeric Value as a horizontal bar, or
 * paints its Label text in three pieces with the middle piece in an accent font and brush. The
 * bar's divisor comes from a row callback, from another row of the same column, or from a fixed
 * number. SetValue colours the cell by rise, fall or sign and refreshes the text pieces. Each
 * check box cell class shares one static check box control, renders it into a static 16×16 bitmap
 * on every paint, and draws that bitmap either centred or followed by the row's name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace App.Grid
{
	/// <summary>
	/// Text cell that can draw its value as a bar or with its last digits highlighted.
	/// </summary>
	public partial class BarTextCell : DataGridViewTextBoxCell
	{
		/// <summary>
		/// Backing store for Label. GetFormattedValue returns it whatever the value is, so the cell
		/// shows this text rather than its Value converted to text.
		/// </summary>
		private string innerValue;

		public string Label
		{
			get
			{
				return innerValue;
			}
			set
			{
				innerValue = value;
			}
		}

		/// <summary>
		/// When Coloured, SetValue recolours the cell style on each new value according to
		/// ColouringMode.
		/// </summary>
		public ValueFormat ColouringSwitch;
		public com.TalnoNor.Trading.gui.element.ColouringModes ColouringMode;
		/// <summary>
		/// Switches Paint from bar drawing to the three-piece text held in numberParts. SetValue
		/// refills the pieces only while this is set.
		/// </summary>
		public bool UseTextParts;
		/// <summary>
		/// Chooses where Paint takes the bar's divisor: TotalInRow calls RowValueProvider, Own
		/// reads this column at row ValueColumn, and any other value uses FixedValue.
		/// </summary>
		private PriceDisplayMode chartCellType;
		/// <summary>
		/// Divisor used when BarSource is neither TotalInRow nor Own.
		/// </summary>
		private double maximumValue;

		/// <summary>
		/// Row index read in this cell's own column when BarSource is Own.
		/// </summary>
		private int maximumIndex;

		private ValueDisplayType cellType;

		/// <summary>
		/// Shared by all instances and built once by the first constructor: left-aligned,
		/// vertically centred, single line, trimmed with an ellipsis.
		/// </summary>
		private static StringFormat stringFormatBalanceSeries;

		/// <summary>
		/// Typographic clone used only to measure the text pieces, so the advance from one piece to
		/// the next carries no built-in padding.
		/// </summary>
		private static StringFormat stringFormatSpaces;

		/// <summary>
		/// Brush and font for the middle text piece. The cell keeps them, and Paint does not
		/// dispose them.
		/// </summary>
		public SolidBrush AccentBrush;

		public Font AccentFont;

		/// <summary>
		/// Small font for the label drawn on or beside bars.
		/// </summary>
		private Font SpaceFont;

		/// <summary>
		/// Called with the row's source index to get the bar divisor in TotalInRow mode.
		/// </summary>
		public ValueGetter RowValueProvider;

		private object obj;

		/// <summary>
		/// Exists only while DisplayMode is Values. The other modes clear it and set it to null.
		/// </summary>
		public Queue<double> History;

		public int HistoryCapacity;

		/// <summary>
		/// Pieces of Label filled by SplitTextParts: leading text, highlighted part and trailing
		/// character, with empty strings for unused pieces.
		/// </summary>
		private string[] numberParts;

		public PriceDisplayMode BarSource
		{
			get
			{
				return chartCellType;
			}
			set
			{
				chartCellType = value;
			}
		}

		public double FixedValue
		{
			get
			{
				return maximumValue;
			}
			set
			{
				maximumValue = value;
			}
		}

		public int ValueColumn
		{
			get
			{
				return maximumIndex;
			}
			set
			{
				maximumIndex = value;
			}
		}

		public ValueDisplayType DisplayMode
		{
			get
			{
				return cellType;
			}
			set
			{
				cellType = value;
				// Switching into Values always starts a new, empty queue and drops any earlier
				// history.
				if (cellType == ValueDisplayType.Values)
				{
					History = new Queue<double>();
					return;
				}
				if (History != null)
				{
					History.Clear();
					History = null;
				}
			}
		}

		public BarTextCell()
		{
			AccentBrush = new SolidBrush(Color.FromArgb(0, 0, 192));
			AccentFont = new Font("Arial", 10f, FontStyle.Regular);
			SpaceFont = new Font("Arial", 7f, FontStyle.Regular);
			HistoryCapacity = 50;
			numberParts = new string[3];
			// While the cell is not yet in a grid this is null, so SetValue looks the grid up
			// again when it needs it.
			grid = DataGridView as ColouringGrid;
			// Only the first instance builds the static formats. Both are assigned together, so
			// testing one of them is enough.
			if (stringFormatBalanceSeries == null)
			{
				stringFormatBalanceSeries = new StringFormat();
				stringFormatBalanceSeries.Alignment = StringAlignment.Near;
				stringFormatBalanceSeries.LineAlignment = StringAlignment.Center;
				stringFormatBalanceSeries.Trimming = StringTrimming.EllipsisCharacter;
				stringFormatBalanceSeries.FormatFlags = StringFormatFlags.NoWrap;
				stringFormatSpaces = (StringFormat)StringFormat.GenericTypographic.Clone();
			}
		}

		/// <summary>
		/// Requires DisplayMode to be Values, because History is null otherwise. Trimming runs
		/// before the enqueue, so the queue can hold capacity + 1 items: with capacity 2 and two
		/// items queued, nothing is removed and a third is added. A capacity of zero or less
		/// ignores the value.
		/// </summary>
		public void AddHistoryValue(double value, int capacity)
		{
			if (capacity > 0)
			{
				while (History.Count > capacity)
				{
					History.Dequeue();
				}
				History.Enqueue(value);
			}
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// When the row's Tag is an int, it replaces the row index passed to RowValueProvider,
			// so a grid row can map to a different source index.
			int num = rowIndex;
			if (DataGridView != null && DataGridView.Rows[rowIndex].Tag is int)
			{
				num = (int)DataGridView.Rows[rowIndex].Tag;
			}
			if (!UseTextParts)
			{
				// String and Values modes paint as a plain text cell.
				if (DisplayMode == ValueDisplayType.String || DisplayMode == ValueDisplayType.Values)
				{
					base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
					return;
				}
				double num2 = 0.0;
				if (chartCellType == PriceDisplayMode.TotalInRow)
				{
					if (RowValueProvider != null)
					{
						num2 = RowValueProvider(num);
					}
					else
					{
						return;
					}
				}
				else if (chartCellType == PriceDisplayMode.Own)
				{
					// Reads the value at row ValueColumn in this same column. A type other than
					// double, int or long leaves the divisor at 0.
					obj = DataGridView[base.ColumnIndex, maximumIndex].Value;
					if (obj is double)
					{
						num2 = (double)obj;
					}
					else if (obj is int)
					{
						num2 = (int)obj;
					}
					else if (obj is long)
					{
						num2 = (long)obj;
					}
				}
				else
				{
					num2 = maximumValue;
				}
				// A zero divisor leaves nothing to scale against, so only background, border and
				// selection are painted.
				if (num2 == 0.0)
				{
					base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground);
					return;
				}
				double result;
				// The cell's own Value is parsed from its text form. Anything that is not numeric
				// gets the empty background.
				if (base.Value == null || !double.TryParse(base.Value.ToString(), out result))
				{
					base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground);
					return;
				}
				double num3 = result;
				// Bar length in pixels, relative to the usable width (cell width minus 6).
				// Example: width 106, value 25 and divisor 50 give 25 * 100 / 50 = 50 pixels. The
				// cast truncates toward zero, so any result between -1 and 1 becomes 0.
				int num4 = (int)(num3 * (double)(cellBounds.Width - 6) / num2);
				// A zero length is raised to 1 so a tiny value still shows. This also sends tiny
				// negative values into the positive branch.
				if (num4 == 0)
				{
					num4 = 1;
				}
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground);
				if (num4 > 0)
				{
					// The bar fits: one green bar starting 3 pixels in, inset 4 pixels top and
					// bottom and raised by one pixel.
					if (num4 <= cellBounds.Width)
					{
						Rectangle rect = cellBounds;
						rect.X += 3;
						rect.Y--;
						rect.Inflate(0, -4);
						rect.Width = num4;
						using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.Green, Color.FromArgb(128, 255, 128), LinearGradientMode.Horizontal))
							graphics.FillRectangle(brush, rect);
						graphics.DrawRectangle(Pens.Green, rect);
						if (cellType == ValueDisplayType.PercentagesWithSpace)
						{
							rect.Y++;
							string text = Label;
							// The label goes in white inside the bar when it fits, otherwise in
							// green across the whole cell.
							if (graphics.MeasureString(text, SpaceFont).Width <= (float)rect.Width)
							{
								graphics.DrawString(text, SpaceFont, Brushes.White, rect, stringFormatBalanceSeries);
							}
							else
							{
								graphics.DrawString(text, SpaceFont, Brushes.Green, cellBounds, stringFormatBalanceSeries);
							}
						}
					}
					else
					{
						// The value exceeds the divisor, so the green part shrinks in proportion
						// to the excess and red fills the rest. Example: width 106 and length 200
						// give a ratio of 0.53, a green part of 53 pixels at x+3, and a red part
						// from x+58 that is 100 - 53 - 3 = 44 pixels wide.
						Rectangle rect2 = cellBounds;
						rect2.X += 3;
						rect2.Y--;
						rect2.Inflate(0, -4);
						double num5 = (double)cellBounds.Width / (double)num4;
						rect2.Width = (int)((double)(cellBounds.Width - 6) * num5);
						if (rect2.Width == 0)
						{
							rect2.Width = 1;
						}
						using (LinearGradientBrush brush2 = new LinearGradientBrush(rect2, Color.Green, Color.FromArgb(128, 255, 128), LinearGradientMode.Horizontal))
							graphics.FillRectangle(brush2, rect2);
						graphics.DrawRectangle(Pens.Green, rect2);
						bool flag = false;
						string text2 = null;
						// flag records whether the label fit inside the green part. If it did not,
						// the label is drawn across the cell after the red part, so the red does
						// not cover it.
						if (cellType == ValueDisplayType.PercentagesWithSpace)
						{
							rect2.Y++;
							text2 = Label;
							if (graphics.MeasureString(text2, SpaceFont).Width <= (float)rect2.Width)
							{
								graphics.DrawString(text2, SpaceFont, Brushes.White, rect2, stringFormatBalanceSeries);
								flag = true;
							}
							// Restores Y so the red part lines up with the green one.
							rect2.Y--;
						}
						rect2.X += rect2.Width + 2;
						rect2.Width = cellBounds.Width - 6 - rect2.Width - 3;
						if (rect2.Width == 0)
						{
							rect2.Width = 1;
						}
						using (LinearGradientBrush brush3 = new LinearGradientBrush(rect2, Color.FromArgb(255, 128, 128), Color.Red, LinearGradientMode.Horizontal))
							graphics.FillRectangle(brush3, rect2);
						graphics.DrawRectangle(Pens.Red, rect2);
						if (cellType == ValueDisplayType.PercentagesWithSpace && !flag)
						{
							graphics.DrawString(text2, SpaceFont, Brushes.White, cellBounds, stringFormatBalanceSeries);
						}
					}
				}
				else
				{
					// Very large negative lengths are clamped to -10,000,000 before the width
					// arithmetic below.
					if (num4 < -10000000)
					{
						num4 = -10000000;
					}
					// A negative bar that fits is blue and anchored near the right edge. Example:
					// width 106 and length -40 give X = x + 61 and width 41, so the bar ends at x
					// + 102.
					if (Math.Abs(num4) < cellBounds.Width)
					{
						Rectangle rect3 = cellBounds;
						rect3.X -= 5;
						rect3.X += rect3.Width + num4;
						rect3.Y--;
						rect3.Inflate(0, -4);
						rect3.Width = -num4 + 1;
						if (rect3.Width == 0)
						{
							rect3.Width = 1;
						}
						using (LinearGradientBrush brush4 = new LinearGradientBrush(rect3, Color.LightSteelBlue, Color.Blue, LinearGradientMode.Horizontal))
							graphics.FillRectangle(brush4, rect3);
						graphics.DrawRectangle(Pens.Blue, rect3);
						if (cellType == ValueDisplayType.PercentagesWithSpace)
						{
							string text3 = Label;
							// The label goes in white inside the blue bar when it fits, otherwise
							// in blue across the cell.
							if (graphics.MeasureString(text3, SpaceFont).Width <= (float)rect3.Width)
							{
								graphics.DrawString(text3, SpaceFont, Brushes.White, rect3, stringFormatBalanceSeries);
							}
							else
							{
								graphics.DrawString(text3, SpaceFont, Brushes.Blue, cellBounds, stringFormatBalanceSeries);
							}
						}
					}
					else
					{
						// The negative value goes beyond the divisor: red on the left and blue on
						// the right, with the blue share equal to cell width divided by the
						// length. Example: width 100 and length -200 give 0.5, a red part of 50
						// pixels at x+3, and a blue part of 50 - 8 = 42 pixels at x+55.
						Rectangle rect4 = cellBounds;
						rect4.X += 3;
						rect4.Y--;
						rect4.Inflate(0, -4);
						double num6 = (double)cellBounds.Width / (double)num4 * -1.0;
						rect4.Width = (int)((double)cellBounds.Width - (double)cellBounds.Width * num6);
						if (rect4.Width == 0)
						{
							rect4.Width = 1;
						}
						using (LinearGradientBrush brush5 = new LinearGradientBrush(rect4, Color.Red, Color.FromArgb(255, 128, 128), LinearGradientMode.Horizontal))
							graphics.FillRectangle(brush5, rect4);
						graphics.DrawRectangle(Pens.Red, rect4);
						rect4.X += rect4.Width + 2;
						rect4.Width = (int)((double)cellBounds.Width * num6) - 8;
						if (rect4.Width == 0)
						{
							rect4.Width = 1;
						}
						using (LinearGradientBrush brush6 = new LinearGradientBrush(rect4, Color.LightSteelBlue, Color.Blue, LinearGradientMode.Horizontal))
							graphics.FillRectangle(brush6, rect4);
						graphics.DrawRectangle(Pens.Blue, rect4);
						if (cellType == ValueDisplayType.PercentagesWithSpace)
						{
							string text4 = Label;
							// In this case the label is drawn in white in the blue part without
							// measuring whether it fits.
							graphics.DrawString(text4, SpaceFont, Brushes.White, rect4, stringFormatBalanceSeries);
						}
					}
				}
				return;
			}
			// Text-parts mode: the base paints only background, border and selection, and the
			// pieces are drawn on top.
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground);
			if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0)
			{
				// Clipping to the cell keeps long pieces from spilling into neighbouring cells.
				// The caller's clip is restored afterwards.
				graphics.SetClip(cellBounds);
				SolidBrush brush7 = AccentBrush;
				SolidBrush brush8 = new SolidBrush(cellStyle.ForeColor);
				if (AccentFont != null)
				{
					_ = AccentFont;
				}
				else
				{
					_ = cellStyle.Font;
				}
				Rectangle rect5 = cellBounds;
				rect5.X += 2;
				// Each piece starts where the previous one ends, as measured without typographic
				// padding, plus a 2 pixel gap. The middle piece uses AccentFont and AccentBrush;
				// the outer pieces use the cell style's font and colour.
				graphics.DrawString(numberParts[0], cellStyle.Font, brush8, rect5, stringFormatBalanceSeries);
				rect5.X += (int)graphics.MeasureString(numberParts[0], cellStyle.Font, cellBounds.Width, stringFormatSpaces).Width + 2;
				graphics.DrawString(numberParts[1], AccentFont, brush7, rect5, stringFormatBalanceSeries);
				rect5.X += (int)graphics.MeasureString(numberParts[1], AccentFont, cellBounds.Width, stringFormatSpaces).Width + 2;
				graphics.DrawString(numberParts[2], cellStyle.Font, brush8, rect5, stringFormatBalanceSeries);
				// Only the brush created for this paint is disposed, because AccentBrush belongs
				// to the cell.
				brush8.Dispose();
				graphics.SetClip(clipBounds);
			}
		}

		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			// The value is ignored, so the text the base class paints is always Label.
			return Label;
		}

		protected override bool SetValue(int rowIndex, object value)
		{
			if (ColouringSwitch == ValueFormat.Coloured)
			{
				if (grid == null)
				{
					// Looked up here because the constructor can run before the cell is in a grid.
					// Coloured mode reads its up and down colours from a ColouringGrid.
					grid = DataGridView as ColouringGrid;
				}
				if (value != null)
				{
					if (ColouringMode == com.TalnoNor.Trading.gui.element.ColouringModes.Previous)
					{
						// Compares the outgoing Value with the incoming one, both cast to double.
						// A rise gets the up colours, a fall the down colours, and no change
						// resets both to Color.Empty so the inherited style shows. While Value is
						// still null, the style is left as it is.
						if (base.Value != null)
						{
							if ((double)base.Value < (double)value)
							{
								Style.BackColor = grid.UpBackColor;
								Style.ForeColor = grid.UpForeColor;
							}
							else if ((double)base.Value > (double)value)
							{
								Style.BackColor = grid.DownBackColor;
								Style.ForeColor = grid.DownForeColor;
							}
							else
							{
								Style.BackColor = Color.Empty;
								Style.ForeColor = Color.Empty;
							}
						}
					}
					else if (ColouringMode == com.TalnoNor.Trading.gui.element.ColouringModes.Signed)
					{
						// Signed mode looks only at the new value: negative gets the down colours,
						// positive the up colours, and zero the inherited style.
						if ((double)value < 0.0)
						{
							Style.BackColor = grid.DownBackColor;
							Style.ForeColor = grid.DownForeColor;
						}
						else if ((double)value > 0.0)
						{
							Style.BackColor = grid.UpBackColor;
							Style.ForeColor = grid.UpForeColor;
						}
						else
						{
							Style.BackColor = Color.Empty;
							Style.ForeColor = Color.Empty;
						}
					}
				}
			}
			// SplitTextParts reads Label, not the incoming value, so Label must be set before the
			// value for the pieces to match.
			if (UseTextParts)
			{
				SplitTextParts();
			}
			return base.SetValue(rowIndex, value);
		}

		public void SplitTextParts()
		{
			if (Label == null)
			{
				return;
			}
			string text = Label;
			if (text != null)
			{
				// Text that does not start with a digit or a minus sign is kept whole in the first
				// piece.
				if (text.Length > 0 && !char.IsNumber(text[0]) && text[0] != '-')
				{
					numberParts[0] = text;
					numberParts[1] = "";
					numberParts[2] = "";
					return;
				}
				// Counts the characters after the decimal separator, preferring a comma. With no
				// separator, IndexOf returns -1 and the count is the whole length.
				int num = text.Contains(",") ? (text.Length - text.IndexOf(',') - 1) : (text.Length - text.IndexOf('.') - 1);
				if (text.Length > 3)
				{
					// An even count highlights the last two characters. An odd count highlights
					// the two before the last and leaves the last one trailing. For example,
					// "1.2345" gives "1.23", "45", "" and "1.23456" gives "1.23", "45", "6".
					if (num % 2 == 0)
					{
						numberParts[0] = text.Substring(0, text.Length - 2);
						numberParts[1] = text.Substring(text.Length - 2);
						numberParts[2] = "";
					}
					else
					{
						numberParts[0] = text.Substring(0, text.Length - 3);
						numberParts[1] = text.Substring(text.Length - 3, 2);
						numberParts[2] = text.Substring(text.Length - 1, 1);
					}
				}
				else
				{
					// Texts of three characters or fewer, the empty string included, stay whole.
					numberParts[0] = text;
					numberParts[1] = "";
					numberParts[2] = "";
				}
			}
		}
	}

	/// <summary>
	/// Check box cell that paints its check box as an image.
	/// </summary>
	public partial class CheckBoxImageCell : DataGridViewCheckBoxCell
	{
		/// <summary>
		/// Image of the check box used when painting.
		/// </summary>
		private static Bitmap checkBoxImage;

		/// <summary>
		/// Static constructor.
		/// </summary>
		static CheckBoxImageCell()
		{
			// One control and one bitmap serve every cell of this class, so each paint re-renders
			// the control before drawing the image.
			checkBoxControl = new AdvancedCheckBox();
			checkBoxControl.Width = (checkBoxControl.Height = 16);
			checkBoxImage = new Bitmap(checkBoxControl.Width, checkBoxControl.Height);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckBoxImageCell"/> class.
		/// </summary>
		/// <param name="threeState">if set to <c>true</c> [three state].</param>
		public CheckBoxImageCell(bool threeState) : base(threeState)
		{
		}

		/// <summary>
		/// Paints the cell.
		/// </summary>
		/// <param name="graphics">The Graphics.</param>
		/// <param name="clipBounds">The Rectangle over which the graphics may be painted.</param>
		/// <param name="cellBounds">The Rectangle that contains the bounds of the cell being painted.</param>
		/// <param name="rowIndex">The zero-based index of the current row.</param>
		/// <param name="elementState">The state of the cell.</param>
		/// <param name="value">The data of the cell.</param>
		/// <param name="formattedValue">The formatted data of the cell.</param>
		/// <param name="errorText">The error message for the cell.</param>
		/// <param name="cellStyle">A DataGridViewCellStyle that contains formatting and style information about the cell.</param>
		/// <param name="advancedBorderStyle">A DataGridViewAdvancedBorderStyle that specifies the borders of the cell.</param>
		/// <param name="paintParts">A bitwise combination of DataGridViewPaintParts values that specifies the parts of the cell to paint.</param>
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// Any exception while painting is swallowed, leaving whatever was drawn so far.
			try
			{
				// ContentForeground is left out so the base class does not draw its own check box
				// under the image.
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
				// The back colour follows selection so the image blends with a highlighted cell. A
				// read-only cell shows a disabled box.
				checkBoxControl.BackColor = (Selected ? cellStyle.SelectionBackColor : cellStyle.BackColor);
				checkBoxControl.Enabled = !ReadOnly;
				// A value that is not a bool, such as null or an indeterminate state, is shown
				// unchecked.
				if (value is bool)
				{
					checkBoxControl.Checked = (bool)value;
				}
				else
				{
					checkBoxControl.Checked = false;
				}
				// The shared bitmap is redrawn for this cell just before it is drawn.
				checkBoxControl.DrawToBitmap(checkBoxImage, checkBoxControl.Bounds);
				// Centres the image in the cell. Example: a 100×22 cell at (0,0) places it at
				// (42,3).
				Rectangle destRect = new Rectangle(cellBounds.X + cellBounds.Width / 2 - checkBoxImage.Width / 2, cellBounds.Y + cellBounds.Height / 2 - checkBoxImage.Height / 2, checkBoxImage.Width, checkBoxImage.Height);
				graphics.DrawImageUnscaled(checkBoxImage, destRect);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Check box cell that paints its check box as an image followed by a label.
	/// </summary>
	public partial class LabelledCheckCell : LabeledCheckBoxCell
	{
		/// <summary>
		/// Image of the check box used when painting.
		/// </summary>
		private static Bitmap checkBoxImage;

		/// <summary>
		/// Static constructor.
		/// </summary>
		static LabelledCheckCell()
		{
			// As in CheckBoxImageCell, one 16-pixel control and one bitmap are shared by every
			// cell of this class.
			checkBoxControl = new AdvancedCheckBox();
			checkBoxControl.Width = (checkBoxControl.Height = 16);
			checkBoxImage = new Bitmap(checkBoxControl.Width, checkBoxControl.Height);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelledCheckCell"/> class.
		/// </summary>
		public LabelledCheckCell()
		{
		}

		/// <summary>
		/// Paints the cell.
		/// </summary>
		/// <param name="graphics">The Graphics.</param>
		/// <param name="clipBounds">The Rectangle over which the graphics may be painted.</param>
		/// <param name="cellBounds">The Rectangle that contains the bounds of the cell being painted.</param>
		/// <param name="rowIndex">The zero-based index of the current row.</param>
		/// <param name="elementState">The state of the cell.</param>
		/// <param name="value">The data of the cell.</param>
		/// <param name="formattedValue">The formatted data of the cell.</param>
		/// <param name="errorText">The error message for the cell.</param>
		/// <param name="cellStyle">A DataGridViewCellStyle that contains formatting and style information about the cell.</param>
		/// <param name="advancedBorderStyle">A DataGridViewAdvancedBorderStyle that specifies the borders of the cell.</param>
		/// <param name="paintParts">A bitwise combination of DataGridViewPaintParts values that specifies the parts of the cell to paint.</param>
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			try
			{
				// ContentForeground is left out so the base class does not paint its own content
				// under the image and label.
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
				checkBoxControl.BackColor = (Selected ? cellStyle.SelectionBackColor : cellStyle.BackColor);
				checkBoxControl.Enabled = !ReadOnly;
				if (value is bool)
				{
					checkBoxControl.Checked = (bool)value;
				}
				else
				{
					checkBoxControl.Checked = false;
				}
				checkBoxControl.DrawToBitmap(checkBoxImage, checkBoxControl.Bounds);
				// The image sits at the cell's top-left, one pixel down. The label area starts 20
				// pixels to the right, leaving a 4 pixel gap after the 16 pixel box.
				Rectangle rect = cellBounds;
				rect.Y++;
				graphics.DrawImageUnscaled(checkBoxImage, rect);
				rect.Y--;
				rect.Width -= 20;
				rect.X += 20;
				string text = string.Empty;
				// The name comes from the cell's Tag as a RowTag. With no Tag the label is empty.
				// A Tag of another type throws into the catch, so no label is drawn.
				if (Tag != null)
				{
					text = ((RowTag)Tag).Name;
				}
				// The text colour follows the Selected state in elementState.
				using (SolidBrush textBrush = new SolidBrush((elementState & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor))
					graphics.DrawString(text, cellStyle.Font, textBrush, rect, LabeledCheckBoxCell.textFormat);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Pairs a level with an index.
	/// </summary>
	internal class LevelIndex
	{
		public int Level;

		/// <summary>
		/// Starts at -1, but the class's only constructor always overwrites it.
		/// </summary>
		public int Index = -1;

		/// <summary>
		/// Initializes a new instance of the <see cref="LevelIndex"/> class.
		/// </summary>
		/// <param name="level">The level.</param>
		/// <param name="index">The index.</param>
		public LevelIndex(int level, int index)
		{
			Level = level;
			Index = index;
		}
	}
}
