/*
 * Paints the size column of a scalper ladder. For each level with a positive size it writes the
 * formatted volume and, unless the bar type is the enum's zero value, fills a bar whose width is
 * that size relative to a maximum. When antagonistic is on, levels whose kind is non-zero are
 * anchored to the right edge and the rest to the left. Fill mode chooses between full-height cells
 * and thin 4-pixel strips. Colours sit behind setters that rebuild their brushes, and Properties
 * and callBack round-trip the settings by name key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Drawing2;
using MarketDepth;
using Positions;
using Resources;
using Scalper2;
using EditorKind = ChartStyles.PropertyEditorKind;

namespace ScalperRenderers
{
	internal partial class ScalperSizeRenderer : ColumnRenderer
	{
		private Color AskFontColor
		{
			get
			{
				return askFontColor;
			}
			set
			{
				askFontColor = value;
				askFontBrush?.Dispose();
				askFontBrush = new SolidBrush(askFontColor);
			}
		}

		private Color BidFontColor
		{
			get
			{
				return bidFontColor;
			}
			set
			{
				bidFontColor = value;
				bidFontBrush?.Dispose();
				bidFontBrush = new SolidBrush(bidFontColor);
			}
		}

		private Color SizeBarColor
		{
			get
			{
				return sizeBarColor;
			}
			set
			{
				sizeBarColor = value;
				sizeBarBrush?.Dispose();
				sizeBarBrush = new SolidBrush(sizeBarColor);
			}
		}

		public override string ColumnId => "Size";

		/// <summary>
		/// The defaults are the custom bar type, a custom maximum of 1000 (scaled by the
		/// instrument's lot size when it is used) and antagonistic alignment.
		/// </summary>
		public ScalperSizeRenderer(ScalperGeneralSettings settings, ScalperLadder model)
			: base(settings, model)
		{
			sizeBarType = SizeBarType.Custom;
			customMaxVolume = 1000.0;
			antagonistic = true;
		}

		public override void Draw(Graphics gr)
		{
			base.Draw(gr);
			if (Model == null)
			{
				return;
			}
			for (int i = 0; i < Model.Levels.Count; i++)
			{
				Level2Item level = Model.Levels[i];
				int num = bounds.Y + i * Model.rowHeight;
				Rectangle layoutRectangle = new Rectangle(bounds.X, num, bounds.Width, Model.rowHeight);
				// The animation fill is drawn before the size check, so an animated row is
				// highlighted even when it has no size.
				if (level.amgv == LevelKind.Animate)
				{
					gr.FillRectangle(Settings.AnimationBrush, layoutRectangle);
				}
				if (!(level.amgu > 0.0))
				{
					continue;
				}
				string text = Level2QuoteItem.FormatVolume(level.amgu, default(LotsMode), false, 0, Model.Instrument);
				// Only VolumeUsingMaxVolumeSize uses the custom maximum times the lot size; every
				// other type uses the model's largest level size. For example, size 250 against a
				// maximum of 1000 in an 80-pixel column gives a 20-pixel bar, and a size above the
				// maximum is clamped to the full width.
				double num2 = ((sizeBarType == SizeBarType.VolumeUsingMaxVolumeSize) ? (customMaxVolume * Model.Instrument.LotSize) : Model.MaxLevelSize);
				int width = (int)(level.amgu / num2 * (double)bounds.Width);
				if (width > bounds.Width)
				{
					width = bounds.Width;
				}
				StringFormat format;
				Rectangle layoutRectangle2;
				Brush brush = null;
				// With the zero bar type no bar is filled, so from this branch only the brush and
				// text alignment take effect.
				if (sizeBarType == 0)
				{
					if (level.amgv == 0 || !antagonistic)
					{
						brush = bidFontBrush;
						format = bidFormat;
						layoutRectangle2 = new Rectangle(bounds.Left, num, width, Model.rowHeight);
					}
					else
					{
						brush = askFontBrush;
						format = askFormat;
						layoutRectangle2 = new Rectangle(bounds.Right - width, num, width, Model.rowHeight);
					}
				}
				else if (fillMode == CellFillMode.FullCells)
				{
					if (level.amgv == 0 || !antagonistic)
					{
						brush = bidFontBrush;
						format = bidFormat;
						layoutRectangle2 = new Rectangle(bounds.Left, num, width, Model.rowHeight);
					}
					else
					{
						brush = askFontBrush;
						format = askFormat;
						layoutRectangle2 = new Rectangle(bounds.Right - width, num, width, Model.rowHeight);
					}
				}
				else if (level.amgv == 0 || !antagonistic)
				{
					brush = bidFontBrush;
					format = bidBarFormat;
					layoutRectangle2 = new Rectangle(bounds.Left, num + Model.rowHeight - 4, width, 4);
				}
				else
				{
					brush = askFontBrush;
					format = askBarFormat;
					layoutRectangle2 = new Rectangle(bounds.Right - width, num + 1, width, 4);
				}
				if (sizeBarType != 0)
				{
					gr.FillRectangle(sizeBarBrush, layoutRectangle2);
				}
				// The text is laid out in the whole row rather than in the bar rectangle, and it
				// is drawn after the bar so it stays on top.
				gr.DrawString(text, Settings.PriceFont, brush, layoutRectangle, format);
			}
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			askFormat = RenderResources.FarFormat;
			bidFormat = RenderResources.NearFormat;
			// The bar formats are created anew on each theme change; the bid format copies the ask
			// format's flags, which already include NoWrap.
			askBarFormat = new StringFormat();
			askBarFormat.Alignment = StringAlignment.Far;
			askBarFormat.LineAlignment = StringAlignment.Far;
			askBarFormat.FormatFlags |= StringFormatFlags.NoWrap;
			bidBarFormat = new StringFormat();
			bidBarFormat.Alignment = StringAlignment.Near;
			bidBarFormat.LineAlignment = StringAlignment.Near;
			bidBarFormat.FormatFlags = askBarFormat.FormatFlags | StringFormatFlags.NoWrap;
			// Ask and bid text share one theme colour until they are edited separately.
			AskFontColor = (BidFontColor = AppContext2.Instance.ThemeColors.Colors.ScalperSizeRendererFontColor);
			SizeBarColor = AppContext2.Instance.ThemeColors.Colors.ScalperSizeRendererSizeBarColor;
		}

		public override void Localize()
		{
			base.Localize();
			Title = (Title = Charting.Localization2.Translate("property.size"));
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				string text = "#1#" + Charting.Localization2.Translate("property.SeparatorGroup.BaseSettings");
				PropertyItem item = new PropertyItem("property.Scalper.ScalperSizeRenderer.FullCellsBars", fillMode == CellFillMode.FullCells, 4, "property.appearance")
				{
					SortIndex = 25,
					Group = text
				};
				properties.Add(item);
				item = new PropertyItem("property.Scalper.ScalperSizeRenderer.Antagonistic", antagonistic, 4, "property.appearance")
				{
					SortIndex = 20,
					Group = text
				};
				properties.Add(item);
				text = "#6#" + Charting.Localization2.Translate("property.SeparatorGroup.SizeBarColors");
				// The combo offers values 1 and 2 and lists CustomMaxVolumeSize as its dependent.
				item = new PropertyItem("property.Scalper.ScalperSizeRenderer.SizeBarType", (int)sizeBarType, 185, "property.colors_param")
				{
					DefaultIndex = 0,
					SortIndex = 1,
					EditorKind = default(EditorKind),
					DependentNames = new List<string>
					{
						"property.Scalper.ScalperSizeRenderer.CustomMaxVolumeSize"
					},
					Items = new List<com.TalnoNor.Trading.util.Utils.ComboItem>
					{
						new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.enum.SizeRendererBarsType.RelativeByVolume"), 1),
						new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.enum.SizeRendererBarsType.RelativeByMaxVolume"), 2)
					}.ToArray(),
					Group = text
				};
				properties.Add(item);
				// The maximum is shown truncated to an int with a floor of 1, and it is enabled
				// only for VolumeUsingMaxVolumeSize, tied to combo value 2.
				item = new PropertyItem("property.Scalper.ScalperSizeRenderer.CustomMaxVolumeSize", (int)customMaxVolume, 0, "property.colors_param")
				{
					SortIndex = 2,
					CompareValue = new int[1] { 2 },
					Enabled = (sizeBarType == SizeBarType.VolumeUsingMaxVolumeSize),
					Group = text
				};
				item.MinValue = 1.0;
				properties.Add(item);
				// The font colours are offered as foreground-only pairs with an empty second
				// colour, and callBack reads only the first colour.
				string name = "Scalper.ScalperSizeRenderer.AskSizeBarsFontColor";
				ColorPair pair = new ColorPair(askFontColor, Color.Empty);
				pair.SetForegroundOnly(true);
				item = new PropertyItem(name, pair, 183, "property.colors_param")
				{
					SortIndex = 3,
					Group = text
				};
				properties.Add(item);
				string name2 = "Scalper.ScalperSizeRenderer.BidSizeBarsFontColor";
				ColorPair pair2 = new ColorPair(bidFontColor, Color.Empty);
				pair2.SetForegroundOnly(true);
				item = new PropertyItem(name2, pair2, 183, "property.colors_param")
				{
					SortIndex = 4,
					Group = text
				};
				properties.Add(item);
				return properties;
			}
		}

		public override void callBack(ArrayList properties)
		{
			// Each item is applied only if it is found with the expected value type. The
			// full-cells switch maps true to FullCells and false to Bars, and the bar type integer
			// is cast straight to the enum.
			base.callBack(properties);
			PropertyItem item = PropertyItem.Find(properties, "property.Scalper.ScalperSizeRenderer.FullCellsBars");
			if (item?.Value is bool)
			{
				fillMode = (((bool)item.Value) ? CellFillMode.FullCells : CellFillMode.Bars);
			}
			item = PropertyItem.Find(properties, "property.Scalper.ScalperSizeRenderer.Antagonistic");
			if (item?.Value is bool)
			{
				antagonistic = (bool)item.Value;
			}
			// This bar colour key is not among the items this class's Properties adds, so it only
			// changes the colour when the incoming list carries it as an ARGB integer.
			item = PropertyItem.Find(properties, "property.Scalper.ScalperSizeRenderer.SizeBarColor");
			if (item?.Value is int)
			{
				SizeBarColor = Color.FromArgb((int)item.Value);
			}
			item = PropertyItem.Find(properties, "property.Scalper.ScalperSizeRenderer.SizeBarType");
			if (item?.Value is int)
			{
				sizeBarType = (SizeBarType)(int)item.Value;
			}
			item = PropertyItem.Find(properties, "property.Scalper.ScalperSizeRenderer.CustomMaxVolumeSize");
			if (item != null)
			{
				// The maximum comes back as an int and is stored as a double.
				customMaxVolume = (int)item.Value;
			}
			item = PropertyItem.Find(properties, "Scalper.ScalperSizeRenderer.AskSizeBarsFontColor");
			ColorPair pair = item?.Value as ColorPair;
			if (pair != null)
			{
				AskFontColor = pair.FirstColor;
			}
			item = PropertyItem.Find(properties, "Scalper.ScalperSizeRenderer.BidSizeBarsFontColor");
			pair = item?.Value as ColorPair;
			if (pair != null)
			{
				BidFontColor = pair.FirstColor;
			}
		}
	}
}
