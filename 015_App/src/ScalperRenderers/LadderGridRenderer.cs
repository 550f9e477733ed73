/*
 * Draws the ladder's grid lines: vertical lines at each column's right edge and horizontal lines
 * at the top of each price level row. A grid type, which defaults to both, chooses which lines
 * appear. The grid color and grid type are exposed as editable properties and read back in
 * callBack, and ThemeChanged resets the color from the theme.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using static com.TalnoNor.Trading.util.Utils;

namespace ScalperRenderers
{
	partial class LadderGridRenderer : ScalperRendererBase
	{
		/// <summary>
		/// Setting the color disposes the previous pen and creates a 1-pixel one, so the pen always
		/// matches the color.
		/// </summary>
		private global::System.Drawing.Color GridColor { get { return this.gridColor; } set { this.gridColor = value; this.gridPen?.Dispose (); this.gridPen = new global::System.Drawing.Pen (this.gridColor, 1f); } }
		
		public LadderGridRenderer (Scalper2.ScalperLadder model) : base (model)
		{
			this.columns = new global::System.Collections.Generic.List<ColumnRenderer> ();
			this.gridType = GridDrawType.VerticalHorizontal; //Default
		}
		
		public override void Draw (global::System.Drawing.Graphics gr)
		{
			base.Draw (gr);
			if (this.gridType == GridDrawType.Vertical || this.gridType == GridDrawType.VerticalHorizontal)
			{
				// Each vertical line spans the renderer's full height, however many rows are
				// filled.
				for (global::System.Int32 i = 0; i < this.columns.Count; i++)
				{
					ColumnRenderer c = this.columns[i];
					if (this.gridPen != null)
					{
						gr.DrawLine (this.gridPen, c.Bounds.Right, this.Bounds.Top, c.Bounds.Right, this.Bounds.Bottom);
					}
				}
			}
			if (this.gridType == GridDrawType.Horizontal || this.gridType == GridDrawType.VerticalHorizontal)
			{
				// There is one line per level at the top of its row, at Y + i * rowHeight: with
				// rowHeight 18 the third line sits 36 pixels down. No line is drawn under the last
				// row.
				for (global::System.Int32 i = 0; i < this.Model.Levels.Count; i++)
				{
					global::System.Int32 y = this.Bounds.Y + i * this.Model.rowHeight;
					// As in the vertical pass, the line is skipped while the pen is still null.
					if (this.gridPen != null)
						gr.DrawLine (this.gridPen, this.Bounds.Left, y, this.Bounds.Right, y);
				}
			}
		}
		
		public override void ThemeChanged ()
		{
			base.ThemeChanged ();
			// A theme change replaces any grid color set through the properties.
			this.GridColor = AppContext2.Instance.ThemeColors.Colors.ScalperGridColor;
		}

		public override global::System.Collections.ArrayList Properties
		{
			get {
				global::System.Collections.ArrayList arr = base.Properties;

				// The color travels as an ARGB int, which callBack turns back into a color with
				// Color.FromArgb.
				PropertyItem p = new PropertyItem ("property.Scalper.LadderViewGridRenderer.GridColor", this.GridColor.ToArgb (), PropertyItem.PropertyType.ColorType, "property.colors_param");
				p.SortIndex = 8;
				p.Group = "#1#" + Charting.Localization2.Translate ("property.SeparatorGroup.TableColors");
				arr.Add(p);
				p = new PropertyItem ("property.Scalper.LadderViewGridRenderer.GridType", (int)this.gridType, PropertyItem.PropertyType.ComboType, "property.appearance");
				p.ValueType = 0;
				// Each combo item pairs a translated label with the grid type's int value, which
				// callBack casts back to the enum.
				p.ArgAsObject = new object[]{new ComboItem (Charting.Localization2.Translate("property.Scalper.LadderViewGridRenderer.GridType.comboPopTypeItem.VerticalHorizontal"), (int)GridDrawType.VerticalHorizontal), new ComboItem (Charting.Localization2.Translate("property.Scalper.LadderViewGridRenderer.GridType.comboPopTypeItem.Horizontal"), (int)GridDrawType.Horizontal), new ComboItem (Charting.Localization2.Translate("property.Scalper.LadderViewGridRenderer.GridType.comboPopTypeItem.Vertical"), (int)GridDrawType.Vertical), new ComboItem (Charting.Localization2.Translate("property.Scalper.LadderViewGridRenderer.GridType.comboPopTypeItem.None"), (int)GridDrawType.None)};
				p.SortIndex = 10;
				p.Group = "#1#" + Charting.Localization2.Translate ("property.SeparatorGroup.BaseSettings");
				arr.Add(p);

				return arr;
			}
		}

		public override void callBack (global::System.Collections.ArrayList properties)
		{
			base.callBack (properties);

			PropertyItem p = PropertyItem.Find (properties, "property.Scalper.LadderViewGridRenderer.GridColor");
			if (p != null)
			{
				if (p.Value is int)
				{
					GridColor = global::System.Drawing.Color.FromArgb ((int)p.Value);;
				}
			}
			
			p = PropertyItem.Find (properties, "property.Scalper.LadderViewGridRenderer.GridType");
			if (p != null)
			{
				if (p.Value is int)
				{
					// Any int is accepted. A value that matches none of Vertical, Horizontal or
					// VerticalHorizontal makes Draw skip both passes, as None does.
					gridType = (GridDrawType)p.Value;;
				}
			}
		}
	}
}
