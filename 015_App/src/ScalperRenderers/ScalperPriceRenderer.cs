/*
 * Paints the price column of a scalper ladder. Each entry of Model.Levels gets a strip one row
 * high, and its flags choose a cell fill, a font brush and an optional short label. The formatted
 * price is drawn centred, with the label just left of it. Every colour is stored in a field paired
 * with a SolidBrush that its property setter rebuilds, so ThemeChanged and callBack only need to
 * assign colours. Properties exposes the colours and visibility switches under name keys, and
 * callBack reads the same keys back after editing.
 */
using System;
using System.Collections;
using System.Drawing;
using Drawing2;
using Resources;
using Scalper2;

namespace ScalperRenderers
{
	internal partial class ScalperPriceRenderer : ColumnRenderer
	{
		/// <summary>
		/// Each colour setter disposes the previous brush before creating a new one, so Draw always
		/// uses a brush that matches the stored colour; the same pattern repeats for every colour
		/// property below.
		/// </summary>
		private Color PriceFontColor
		{
			get
			{
				return priceFontColor;
			}
			set
			{
				priceFontColor = value;
				priceFontBrush?.Dispose();
				priceFontBrush = new SolidBrush(priceFontColor);
			}
		}

		private Color BestBidFontColor
		{
			get
			{
				return bestBidFontColor;
			}
			set
			{
				bestBidFontColor = value;
				bestBidFontBrush?.Dispose();
				bestBidFontBrush = new SolidBrush(bestBidFontColor);
			}
		}

		private Color BestAskFontColor
		{
			get
			{
				return bestAskFontColor;
			}
			set
			{
				bestAskFontColor = value;
				bestAskFontBrush?.Dispose();
				bestAskFontBrush = new SolidBrush(bestAskFontColor);
			}
		}

		private Color BestBidCellColor
		{
			get
			{
				return bestBidCellColor;
			}
			set
			{
				bestBidCellColor = value;
				bestBidCellBrush?.Dispose();
				bestBidCellBrush = new SolidBrush(bestBidCellColor);
			}
		}

		private Color BestAskCellColor
		{
			get
			{
				return bestAskCellColor;
			}
			set
			{
				bestAskCellColor = value;
				bestAskCellBrush?.Dispose();
				bestAskCellBrush = new SolidBrush(bestAskCellColor);
			}
		}

		private Color SettlementCellColor
		{
			get
			{
				return settlementCellColor;
			}
			set
			{
				settlementCellColor = value;
				settlementCellBrush?.Dispose();
				settlementCellBrush = new SolidBrush(settlementCellColor);
			}
		}

		private Color SettlementFontColor
		{
			get
			{
				return settlementFontColor;
			}
			set
			{
				settlementFontColor = value;
				settlementFontBrush?.Dispose();
				settlementFontBrush = new SolidBrush(settlementFontColor);
			}
		}

		private Color PrevSettlementCellColor
		{
			get
			{
				return prevSettlementCellColor;
			}
			set
			{
				prevSettlementCellColor = value;
				prevSettlementCellBrush?.Dispose();
				prevSettlementCellBrush = new SolidBrush(prevSettlementCellColor);
			}
		}

		private Color PrevSettlementFontColor
		{
			get
			{
				return prevSettlementFontColor;
			}
			set
			{
				prevSettlementFontColor = value;
				prevSettlementFontBrush?.Dispose();
				prevSettlementFontBrush = new SolidBrush(prevSettlementFontColor);
			}
		}

		public override string ColumnId => "Price";

		/// <summary>
		/// All four display switches start on.
		/// </summary>
		public ScalperPriceRenderer(ScalperGeneralSettings settings, ScalperLadder model)
			: base(settings, model)
		{
			showHighLow = true;
			showBestPrices = true;
			showSettlement = true;
			showPrevSettlement = true;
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
				// Row i starts i row heights below the top of bounds; for example, with bounds.Y
				// 10 and rowHeight 18, row 3 starts at 64.
				int num = bounds.Y + i * Model.rowHeight;
				Rectangle rectangle = new Rectangle(bounds.X, num, bounds.Width, Model.rowHeight);
				Brush brush = priceFontBrush;
				string text = string.Empty;
				// Only the first matching flag in this chain applies, so a level that is both best
				// bid and session high gets the best-bid colours and no "H:" label. If flags are
				// set but none of them passes its switch, the cell fill stays transparent and the
				// plain price brush is kept.
				if (level.amgw != 0)
				{
					Brush brush2 = Brushes.Transparent;
					if (level.amgw.HasFlag(LevelFlags.HighestBid))
					{
						brush2 = bestBidCellBrush;
						brush = bestBidFontBrush;
					}
					else if (level.amgw.HasFlag(LevelFlags.LowestOffer))
					{
						brush2 = bestAskCellBrush;
						brush = bestAskFontBrush;
					}
					else if (level.amgw.HasFlag(LevelFlags.HighestPrice) && showHighLow)
					{
						text = "H:";
						brush2 = Settings.HighPriceCellBrush;
						brush = Settings.HighPriceFontBrush;
					}
					else if (level.amgw.HasFlag(LevelFlags.LowestPrice) && showHighLow)
					{
						text = "L:";
						brush2 = Settings.LowPriceCellBrush;
						brush = Settings.LowPriceFontBrush;
					}
					else if (level.amgw.HasFlag(LevelFlags.SettlementPrice) && showSettlement)
					{
						text = "S:";
						brush2 = settlementCellBrush;
						brush = settlementFontBrush;
					}
					else if (level.amgw.HasFlag(LevelFlags.PreviousSettlementPrice) && showPrevSettlement)
					{
						text = "Ps:";
						brush2 = prevSettlementCellBrush;
						brush = prevSettlementFontBrush;
					}
					gr.FillRectangle(brush2, rectangle);
				}
				string text2 = Model.Instrument.formatPrice(level.amgt, true);
				// The animation fill goes over the cell colour and under the text, so the price
				// stays readable during the animation.
				if (level.amgv == LevelKind.Animate)
				{
					gr.FillRectangle(Settings.AnimationBrush, rectangle);
				}
				gr.DrawString(text2, Settings.PriceFont, brush, rectangle, priceFormat);
				if (!string.IsNullOrEmpty(text))
				{
					int num2 = (int)gr.MeasureString(text2, Settings.PriceFont).Width;
					int num3 = (int)gr.MeasureString(text, Settings.PriceFont).Width;
					// The centred price starts (Width - priceWidth) / 2 from the left edge, and
					// the label is drawn only if it fits in that gap with more than 3 pixels to
					// spare. For example, width 100 and a 40-pixel price leave a gap of 30, so a
					// 15-pixel label is placed at X+15; a 28-pixel label would leave only 2 and is
					// skipped.
					if ((rectangle.Width - num2) / 2 - num3 > 3)
					{
						Rectangle layoutRectangle = new Rectangle(rectangle.X + (rectangle.Width - num2) / 2 - num3, rectangle.Y, num3 + 2, rectangle.Height);
						gr.DrawString(text, Settings.PriceFont, brush, layoutRectangle, labelFormat);
					}
				}
			}
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			priceFormat = RenderResources.CenterFormat;
			labelFormat = RenderResources.NearFormat;
			// The theme sets the best ask, settlement and previous settlement font colours from
			// the theme's best-ask entry, and the best bid from the best-bid entry. Line 225 then
			// overwrites both settlement font colours with the price font colour.
			BestAskFontColor = (settlementFontColor = (prevSettlementFontColor = AppContext2.Instance.ThemeColors.Colors.ScalperPriceRendererBestAskFontColor));
			BestBidFontColor = AppContext2.Instance.ThemeColors.Colors.ScalperPriceRendererBestBidFontColor;
			BestAskCellColor = AppContext2.Instance.ThemeColors.Colors.ScalperPriceRendererBestAskCellColor;
			BestBidCellColor = AppContext2.Instance.ThemeColors.Colors.ScalperPriceRendererBestBidCellColor;
			// These chained assignments run right to left through the property setters, so every
			// brush here, including both settlement font brushes, is rebuilt.
			PriceFontColor = (SettlementFontColor = (PrevSettlementFontColor = AppContext2.Instance.ThemeColors.Colors.ScalperPriceRendererPriceFontColor));
			// The two settlement cell colours are fixed RGB values and do not follow the theme.
			SettlementCellColor = Color.FromArgb(93, 129, 18);
			PrevSettlementCellColor = Color.FromArgb(165, 116, 0);
		}

		public override void Localize()
		{
			base.Localize();
			Title = Charting.Localization2.Translate("property.price");
		}

		public override ArrayList Properties
		{
			get
			{
				// Items are appended to the list returned by the base, and the group strings are
				// rebuilt from translated titles on every read.
				ArrayList properties = base.Properties;
				string text = "#1#" + Charting.Localization2.Translate("property.SeparatorGroup.BaseSettings");
				string text2 = "#2#" + Charting.Localization2.Translate("property.SeparatorGroup.Level1Colors");
				// Each ColorPair holds the font colour first and the cell colour second, which is
				// the order callBack unpacks them in. The name strings are lookup keys and must
				// match the ones in callBack exactly, prefixes included.
				PropertyItem item = new PropertyItem("property.Scalper.ScalperPriceRenderer.BestAskColor", new ColorPair(BestAskFontColor, BestAskCellColor), 183, "property.colors_param")
				{
					SortIndex = 0,
					Group = text2
				};
				properties.Add(item);
				item = new PropertyItem("Scalper.ScalperPriceRenderer.BestBidColor", new ColorPair(BestBidFontColor, BestBidCellColor), 183, "property.colors_param")
				{
					SortIndex = 5,
					Group = text2
				};
				properties.Add(item);
				item = new PropertyItem("Scalper.ScalperPriceRenderer.SettlementVisible", showSettlement, 4, "property.appearance")
				{
					SortIndex = 52,
					Group = text
				};
				properties.Add(item);
				item = new PropertyItem("Scalper.ScalperPriceRenderer.PreviousSettlementVisible", showPrevSettlement, 4, "property.appearance")
				{
					SortIndex = 53,
					Group = text
				};
				properties.Add(item);
				string text3 = "#3#" + Charting.Localization2.Translate("property.SeparatorGroup.Extension");
				item = new PropertyItem("Scalper.ScalperPriceRenderer.SettlementPriceColor", new ColorPair(SettlementFontColor, SettlementCellColor), 183, "property.colors_param")
				{
					SortIndex = 1,
					Group = text3
				};
				properties.Add(item);
				item = new PropertyItem("Scalper.ScalperPriceRenderer.PrevSettlementPriceColor", new ColorPair(PrevSettlementFontColor, PrevSettlementCellColor), 183, "property.colors_param")
				{
					SortIndex = 1,
					Group = text3
				};
				properties.Add(item);
				return properties;
			}
		}

		public override void callBack(ArrayList properties)
		{
			// Each setting is looked up on its own. A missing item, or a value of the wrong type,
			// leaves the current setting untouched. Colour changes go through the setters, so the
			// brushes are rebuilt.
			base.callBack(properties);
			PropertyItem item = PropertyItem.Find(properties, "property.Scalper.ScalperPriceRenderer.BestAskColor");
			ColorPair pair = item?.Value as ColorPair;
			if (pair != null)
			{
				BestAskFontColor = pair.FirstColor;
				BestAskCellColor = pair.SecondColor;
			}
			item = PropertyItem.Find(properties, "Scalper.ScalperPriceRenderer.BestBidColor");
			pair = item?.Value as ColorPair;
			if (pair != null)
			{
				BestBidFontColor = pair.FirstColor;
				BestBidCellColor = pair.SecondColor;
			}
			// This switch is read under a key that this class's Properties does not add, so it
			// only changes when the incoming list carries that item.
			item = PropertyItem.Find(properties, "property.Scalper.ScalperHighLowRenderer.Visible");
			if (item?.Value is bool)
			{
				showHighLow = (bool)item.Value;
			}
			item = PropertyItem.Find(properties, "Scalper.ScalperPriceRenderer.SettlementVisible");
			if (item?.Value is bool)
			{
				showSettlement = (bool)item.Value;
			}
			item = PropertyItem.Find(properties, "Scalper.ScalperPriceRenderer.PreviousSettlementVisible");
			if (item?.Value is bool)
			{
				showPrevSettlement = (bool)item.Value;
			}
			item = PropertyItem.Find(properties, "Scalper.ScalperPriceRenderer.SettlementPriceColor");
			pair = item?.Value as ColorPair;
			if (pair != null)
			{
				SettlementFontColor = pair.FirstColor;
				SettlementCellColor = pair.SecondColor;
			}
			item = PropertyItem.Find(properties, "Scalper.ScalperPriceRenderer.PrevSettlementPriceColor");
			pair = item?.Value as ColorPair;
			if (pair != null)
			{
				PrevSettlementFontColor = pair.FirstColor;
				PrevSettlementCellColor = pair.SecondColor;
			}
		}
	}
}
