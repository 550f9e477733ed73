/*
 * Draws a strip with the day's low price on the left, the day's high on the right and a bar
 * between them, with a marker placed where the current price falls in that range. The price texts
 * use the bid and ask colors from the general settings, and the bar and marker use theme brushes
 * built in ThemeChanged. A Visible flag, exposed through the property list, turns the whole strip
 * off. When the price font is larger than 24, the texts are left out and the row height is fixed
 * at 30.
 */
using System.Collections;
using System.Drawing;

namespace ScalperRenderers
{
	partial class HighLowRenderer : SettingsRendererBase
	{
		/// <summary>
		/// Each color setter disposes and rebuilds its brush, so brush and color stay paired.
		/// </summary>
		private Color HighLowBackColor
		{
			get => this.backColor;
			set
			{
				this.backColor = value;
				this.backBrush?.Dispose();
				this.backBrush = new SolidBrush(this.backColor);
			}
		}

		private Color SpreadColor
		{
			get => this.spreadColor;
			set
			{
				this.spreadColor = value;
				this.spreadBrush?.Dispose();
				this.spreadBrush = new SolidBrush(this.spreadColor);
			}
		}

		private Color BarColor
		{
			get => this.barColor;
			set
			{
				this.barColor = value;
				this.barBrush?.Dispose();
				this.barBrush = new SolidBrush(this.barColor);
			}
		}

		public HighLowRenderer(Scalper2.ScalperGeneralSettings settings, Scalper2.ScalperLadder model) : base(settings, model)
		{
		}

		public override void Draw(Graphics gr)
		{
			if (!this.Visible)
			{
				return;
			}
			base.Draw(gr);
			Rectangle pos = this.Bounds;
			if (this.backBrush != null)
			{
				gr.FillRectangle(this.backBrush, pos);
			}
			string text = this.Model.Instrument != null ? this.Model.Instrument.formatPrice(this.Model.DayLow, true) : this.Model.DayLow.ToString();
			string text2 = this.Model.Instrument != null ? this.Model.Instrument.formatPrice(this.Model.DayHigh, true) : this.Model.DayHigh.ToString();
			// Above size 24 the texts get empty sizes, so their boxes have zero width and the bar
			// takes the full width less margins.
			SizeF sizeF = (this.Settings.PriceFont.Size > 24f) ? Size.Empty : gr.MeasureString(text, this.Settings.PriceFont);
			SizeF sizeF2 = (this.Settings.PriceFont.Size > 24f) ? Size.Empty : gr.MeasureString(text2, this.Settings.PriceFont);
			double num = global::System.Math.Ceiling((double)sizeF.Width);
			double num2 = global::System.Math.Ceiling((double)sizeF2.Width);
			Rectangle rect = new Rectangle(pos.Left + 9, pos.Top + 9, (int)num, (int)sizeF.Height);
			Rectangle rect2 = new Rectangle(pos.Right - (int)num2 - 9, pos.Top + 9, (int)num2, (int)sizeF2.Height);
			if (this.Settings.PriceFont.Size <= 24f)
			{
				gr.FillRectangle(this.Settings.BidBackBrush, rect);
				gr.DrawString(text, this.Settings.PriceFont, this.Settings.BidForeBrush, rect);
			}
			// The bar starts 18 pixels right of the low text (9 margin, 9 gap) and is 6 pixels
			// high; its width leaves 36 pixels of margins and gaps beside the two texts.
			Rectangle rectangle = new Rectangle(pos.Left + (int)num + 18, pos.Top + 13, pos.Width - (int)num - (int)num2 - 36, 6);
			if (this.barBrush != null)
			{
				gr.FillRectangle(this.barBrush, rectangle);
			}
			Rectangle rectangle2 = new Rectangle(rectangle.Left, rectangle.Top, 4, rectangle.Height);
			gr.FillRectangle(this.Settings.BidBackBrush, rectangle2);
			// The marker tracks the best bid, or the best ask when there is no instrument or its
			// history type is 1000.
			double price = (this.Model.Instrument != null && this.Model.Instrument.HistoryType != 1000) ? this.Model.BestBid : this.Model.BestAsk;
			// The offset is the price's fraction of the low-to-high range times the bar width,
			// less 2 to center the 4-pixel marker: width 200, low 100, high 110 and price 105 give
			// 200 - 0.5 * 200 - 2 = 98.
			int num3 = (int)((double)rectangle.Width - (this.Model.DayHigh - price) / (this.Model.DayHigh - this.Model.DayLow) * (double)rectangle.Width) - 2;
			Rectangle rectangle3 = new Rectangle(rectangle.Left + num3, rectangle.Top, 4, rectangle.Height);
			// The marker is drawn only when it lies fully inside the bar, so prices outside the
			// day's range show none.
			if (rectangle.Contains(rectangle3))
			{
				gr.FillRectangle(this.spreadBrush, rectangle3);
			}
			Rectangle rectangle4 = new Rectangle(rectangle.Right - 4, rectangle.Top, 4, rectangle.Height);
			gr.FillRectangle(this.Settings.AskBackBrush, rectangle4);
			if (this.Settings.PriceFont.Size <= 24f)
			{
				gr.FillRectangle(this.Settings.AskBackBrush, rect2);
				gr.DrawString(text2, this.Settings.PriceFont, this.Settings.AskForeBrush, rect2);
			}
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			this.HighLowBackColor = AppContext2.Instance.ThemeColors.Colors.ScalperHighLowRendererBackColor;
			this.BarColor = AppContext2.Instance.ThemeColors.Colors.ScalperHighLowRendererBarColor;
			this.SpreadColor = AppContext2.Instance.ThemeColors.Colors.ScalperHighLowRendererSpreadColor;
		}
		public int RowHeight{
			get
			{
				// Row height is the price font height plus 15, never below 30: font height 20
				// gives 35, and height 12 gives 30.
				int num = this.Settings.PriceFont.Height + 15;
				if (this.Settings.PriceFont.Size > 24f)
				{
					return 30;
				}
				if (num < 30)
				{
					return 30;
				}
				return num;
			}
		}

		
		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				PropertyItem item = new PropertyItem("property.Scalper.ScalperHighLowRenderer.Visible", this.Visible, PropertyItem.PropertyType.CheckBoxType, "property.appearance");
				item.SortIndex = 45;
				item.Group = "#1#" + Charting.Localization2.Translate("property.SeparatorGroup.BaseSettings");
				properties.Add(item);
				return properties;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			// Only a bool value is applied; anything else leaves visibility unchanged.
			PropertyItem property = PropertyItem.Find(properties, "property.Scalper.ScalperHighLowRenderer.Visible");
			if (property != null && property.Value is bool)
			{
				this.Visible = (bool)property.Value;
			}
		}
	}
}
