/*
 * Represents one row of a time-and-sales table, holding a single trade or quote print: instrument,
 * time, price, size, bid/ask, sources, aggressor flag and row colors. A table reads it by column
 * index. getValue supplies raw values for columns 0 to 13, getColumnLabel turns those values into
 * display text, and GetDataType and GetColumnParams describe the same columns from two static
 * arrays kept in the same order. Colors are stored on the item and copied into the bound Row by
 * ResetColors, which does nothing while Row is null.
 */
using AccountSelection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using ITableItem2;
using Positions;
using Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using LorbeVik.Cache.Instruments;

namespace Accounts
{
	public partial class TimeSalesItem : TableItemBase, ITableItem
	{
		public TimeSalesItemType Kind
		{
			get
			{
				return this.kind;
			}
			set
			{
				this.kind = value;
			}
		}

		public double Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
			}
		}

		/// <summary>
		/// Items are not tied to any account, so callers always get null here.
		/// </summary>
		public override Account GetCurrentAccount()
		{
			return null;
		}

		public override IInstrument GetCurrentInstrument()
		{
			return this.instrument;
		}

		/// <summary>
		/// A null assignment is ignored. Because each constructor starts the field at "", AskSource
		/// never returns null.
		/// </summary>
		public string AskSource
		{
			get
			{
				return this.askSource;
			}
			set
			{
				if (value != null)
				{
					this.askSource = value;
				}
			}
		}

		public string BidSource
		{
			get
			{
				return this.bidSource;
			}
			set
			{
				if (value != null)
				{
					this.bidSource = value;
				}
			}
		}

		/// <summary>
		/// Builds an empty item with no session settings or instrument. aggressorFlag -1 makes the
		/// aggressor column read "None" until it is replaced.
		/// </summary>
		public TimeSalesItem() : base(null)
		{
			this.timeFormat = TimeSalesPanel.DefaultTimeFormat;
			this.aggressorFlag = -1;
			this.askSource = "";
			this.bidSource = "";
			this.listeners = new ArrayList();
			this.headerValues = new string[0];
			this.foreColor = Color.Empty;
			this.backColor = Color.Empty;
			this.Enabled = true;
		}

		/// <summary>
		/// The default format is set first and then overwritten by the argument, so the argument
		/// always wins.
		/// </summary>
		public TimeSalesItem(string timeFormat) : base(null)
		{
			this.timeFormat = TimeSalesPanel.DefaultTimeFormat;
			this.aggressorFlag = -1;
			this.askSource = "";
			this.bidSource = "";
			this.listeners = new ArrayList();
			this.headerValues = new string[0];
			this.foreColor = Color.Empty;
			this.backColor = Color.Empty;
			this.Enabled = true;
			this.timeFormat = timeFormat;
		}

		/// <summary>
		/// Main constructor. The defaults are assigned first and then overwritten by the arguments.
		/// Size goes through its property, while every other value is written straight to its
		/// field.
		/// </summary>
		public TimeSalesItem(string id, IInstrument instrument, DateTime time, string action, double Price, double Size, string Exchange, string annotation, double Ask, double Bid, string AskBidSize, SessionSettings sessionSettings, int agressorFlag, Color foreColor, Color backColor) : base(sessionSettings)
		{
			this.timeFormat = TimeSalesPanel.DefaultTimeFormat;
			this.aggressorFlag = -1;
			this.askSource = "";
			this.bidSource = "";
			this.listeners = new ArrayList();
			this.headerValues = new string[0];
			this.foreColor = Color.Empty;
			this.backColor = Color.Empty;
			this.id = id;
			this.instrument = instrument;
			this.time = time;
			this.action = action;
			this.price = Price;
			this.Size = Size;
			this.exchange = Exchange;
			this.annotation = annotation;
			this.ask = Ask;
			this.bid = Bid;
			this.askBidSize = AskBidSize;
			this.aggressorFlag = agressorFlag;
			this.foreColor = foreColor;
			this.backColor = backColor;
			this.Enabled = true;
		}

		/// <summary>
		/// Chains to the main constructor with empty colors, then sets the sources through their
		/// properties, so a null source leaves "" in place.
		/// </summary>
		public TimeSalesItem(string id, IInstrument instrument, DateTime time, string action, double Price, double Size, string Exchange, string annotation, double Ask, double Bid, string AskBidSize, string AskSource, string BidSource, SessionSettings sessionSettings, int agressorFlag) : this(id, instrument, time, action, Price, Size, Exchange, annotation, Ask, Bid, AskBidSize, sessionSettings, agressorFlag, Color.Empty, Color.Empty)
		{
			this.AskSource = AskSource;
			this.BidSource = BidSource;
		}

		/// <summary>
		/// Passes null as the exchange, so column 4 returns null from getValue and shows "" through
		/// the null fallback in getColumnLabel.
		/// </summary>
		public TimeSalesItem(string id, IInstrument instrument, DateTime time, string action, double Price, double Size, string buyerSource, string sellerSource, string annotation, double Ask, double Bid, string AskBidSize, SessionSettings sessionSettings, int agressorFlag, Color foreColor, Color backColor) : this(id, instrument, time, action, Price, Size, null, annotation, Ask, Bid, AskBidSize, sessionSettings, agressorFlag, foreColor, backColor)
		{
			this.buyerSource = buyerSource;
			this.sellerSource = sellerSource;
		}

		/// <summary>
		/// Any column past the end of dataTypes sorts as DOUBLE. For example, index 14 falls back
		/// to DOUBLE.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < TimeSalesItem.dataTypes.Length)
			{
				return TimeSalesItem.dataTypes[columnIndex];
			}
			return QuickTableComparingType.DOUBLE;
		}

		public string ItemId
		{
			get
			{
				return this.id;
			}
		}

		/// <summary>
		/// This is the length of columnParams, which holds 14 entries matching getValue's columns 0
		/// to 13.
		/// </summary>
		public int ColumnCount()
		{
			return TimeSalesItem.columnParams.Length;
		}

		/// <summary>
		/// The Contains check keeps a listener from being registered twice.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (!this.listeners.Contains(listener))
			{
				this.listeners.Add(listener);
			}
		}

		public void removeItemListener(IItemListener listener)
		{
			if (this.listeners.Contains(listener))
			{
				this.listeners.Remove(listener);
			}
		}

		/// <summary>
		/// Returns the raw cell value used for data and sorting. Unknown columns yield "". Several
		/// columns reach through the instrument's DataCache and fall back to "" or a null cache
		/// when either is missing.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				if (this.instrument == null)
				{
					return "";
				}
				return this.instrument.DisplayName;
			case 1:
				// Converts the stored time to local time, using the instrument's DataCache when
				// there is one and null otherwise.
				return SessionSettings.ToLocalTime(this.time, (this.instrument != null && ((CachedInstrument)this.instrument).DataCache != null) ? ((CachedInstrument)this.instrument).DataCache : null);
			case 2:
				return this.price;
			case 3:
				return this.Size;
			case 4:
				return this.exchange;
			case 5:
				if (this.instrument != null && ((CachedInstrument)this.instrument).DataCache != null)
				{
					// The type name is looked up by the instrument's GroupId, and the column stays
					// "" when no type matches.
					InstrumentType instrumentType = ((CachedInstrument)this.instrument).DataCache.InstrumentTypes.GetInstrumentType(this.instrument.GroupId);
					if (instrumentType != null)
					{
						return instrumentType.Name;
					}
				}
				return "";
			case 6:
				return this.bid;
			case 7:
				return this.ask;
			case 8:
				return this.askBidSize;
			case 9:
				return this.BidSource;
			case 10:
				return this.AskSource;
			case 11:
				// Maps the aggressor flag to text: -2 is blank, -1 or 255 is "None", 0 Buy, 1
				// Sell, 2 CrossTrade, 4 RLP, and any other value, such as 3, is "Auction".
				// getColumnLabel shows localized versions of the same names.
				if (this.aggressorFlag == -2)
				{
					return "";
				}
				if (this.aggressorFlag == -1 || this.aggressorFlag == 255)
				{
					return "None";
				}
				if (this.aggressorFlag == 0)
				{
					return "Buy";
				}
				if (this.aggressorFlag == 1)
				{
					return "Sell";
				}
				if (this.aggressorFlag == 2)
				{
					return "CrossTrade";
				}
				if (this.aggressorFlag == 4)
				{
					return "RLP";
				}
				return "Auction";
			case 12:
				// Quote items leave the buyer column blank. A source of null, "", "0" or "-1"
				// shows the localized not-available text.
				if (this.Kind == TimeSalesItemType.Quote)
				{
					return string.Empty;
				}
				if (this.buyerSource == null || this.buyerSource == "0" || this.buyerSource == "-1" || this.buyerSource == string.Empty)
				{
					return Charting.Localization2.Translate("general.N_A");
				}
				return this.buyerSource;
			case 13:
				if (this.Kind == TimeSalesItemType.Quote)
				{
					return string.Empty;
				}
				if (this.sellerSource == null || this.sellerSource == "0" || this.sellerSource == "-1" || this.sellerSource == string.Empty)
				{
					return Charting.Localization2.Translate("general.N_A");
				}
				return this.sellerSource;
			}
			return "";
		}

		/// <summary>
		/// Returns display text and, through o, the raw value from getValue. Columns without
		/// special handling show o.ToString(), or "" when o is null.
		/// </summary>
		public virtual string getColumnLabel(int column, out object o)
		{
			o = this.getValue(column);
			if (column == 1)
			{
				return ((DateTime)o).ToString(this.timeFormat);
			}
			if (column == 2)
			{
				// A zero price is shown as blank.
				if (this.price == 0.0)
				{
					return "";
				}
				if (this.instrument == null)
				{
					return this.price.ToString();
				}
				// If the price carries more digits than the instrument's precision, non-forex
				// instruments show the full decimal. For example, with precision 2, 1.2345 differs
				// from 1.23, so "1.2345" is shown, while 1.23 or any forex price goes through
				// formatPrice.
				decimal value = (decimal)this.price;
				bool hasExtraDigits = value != Math.Round(value, this.instrument.getPrecision());
				if (this.instrument.InstrType != InstrumentTypeEnum.FOREX && hasExtraDigits)
				{
					return value.ToString();
				}
				return this.instrument.formatPrice(this.price, true);
			}
			else if (column == 3)
			{
				// A non-zero bid or ask marks the row as a quote, so its size cell is left blank.
				if (this.bid != 0.0 || this.ask != 0.0)
				{
					return "";
				}
				if (double.IsNaN(this.Size))
				{
					return Charting.Localization2.Translate("general.N_A");
				}
				if (this.useSizePrecision)
				{
					// sizePrecision builds a fixed-point format. For example, precision 2 turns
					// 3.5 into "3.50".
					return this.Size.ToString("F" + this.sizePrecision);
				}
				// Sizes with a positive fractional part, such as 2.5, use the lot formatter when
				// an instrument with a DataCache is present. Whole sizes such as 3.0 are shown as
				// the integer 3.
				if (this.Size - (double)((int)this.Size) > 0.0 && this.instrument != null && ((CachedInstrument)this.instrument).DataCache != null)
				{
					return Trading.Orders.LotLimits.FormatVolume(this.instrument, this.Size, SessionSettings.IsQuantityInLots, Utils.DefaultProductType);
				}
				return Utils.GetNumberFormatter().FormatLong((long)this.Size);
			}
			else
			{
				if (column == 6)
				{
					// A zero bid is shown as blank. Without an instrument, the generic number
					// formatter is used instead of instrument formatting.
					if (this.bid != 0.0)
					{
						if (this.instrument != null)
						{
							return this.instrument.formatPrice(this.bid, true);
						}
						return Utils.GetNumberFormatter().FormatNumber(this.bid);
					}
					else
					{
						return "";
					}
				}
				else if (column == 7)
				{
					// Ask follows the same rules as bid: zero is blank, and instrument formatting
					// is used when an instrument is present.
					if (this.ask != 0.0)
					{
						if (this.instrument != null)
						{
							return this.instrument.formatPrice(this.ask, true);
						}
						return Utils.GetNumberFormatter().FormatNumber(this.ask);
					}
					else
					{
						return "";
					}
				}
				else if (column == 11)
				{
					// Same flag mapping as getValue, but the text comes from localization keys.
					if (this.aggressorFlag == -2)
					{
						return "";
					}
					if (this.aggressorFlag == -1 || this.aggressorFlag == 255)
					{
						return Charting.Localization2.Translate("panel.timeSales.AgressorFlag.None");
					}
					if (this.aggressorFlag == 0)
					{
						return Charting.Localization2.Translate("panel.timeSales.AgressorFlag.Buy");
					}
					if (this.aggressorFlag == 1)
					{
						return Charting.Localization2.Translate("panel.timeSales.AgressorFlag.Sell");
					}
					if (this.aggressorFlag == 2)
					{
						return Charting.Localization2.Translate("panel.timeSales.AgressorFlag.CrossTrade");
					}
					if (this.aggressorFlag == 4)
					{
						return Charting.Localization2.Translate("panel.timeSales.AgressorFlag.RLP");
					}
					return Charting.Localization2.Translate("panel.timeSales.AgressorFlag.Auction");
				}
				else
				{
					if (o == null)
					{
						return "";
					}
					return o.ToString();
				}
			}
		}

		protected virtual string GetHeaderValue(int column)
		{
			// Requires headerValues to hold an entry for the column. Each constructor leaves it as
			// an empty array.
			return this.headerValues[column];
		}

		protected virtual string GetHeaderColumnLabel(int column)
		{
			return Charting.Localization2.Translate(this.GetHeaderValue(column));
		}

		public bool Highlighted
		{
			get
			{
				return this.highlighted;
			}
			set
			{
				this.highlighted = value;
			}
		}

		public ColumnParams GetColumnParams(int i)
		{
			if (i == 5)
			{
				// Sets IsDynamic on the shared static entry for column 5, so the change applies to
				// every item, not just this one.
				TimeSalesItem.columnParams[i].IsDynamic = true;
			}
			return TimeSalesItem.columnParams[i];
		}

		/// <summary>
		/// Stores both colors and reapplies them to the whole row.
		/// </summary>
		public void SetColors(Color foreColor, Color backColor)
		{
			this.foreColor = foreColor;
			this.backColor = backColor;
			this.ResetColors(null);
		}

		public ColorPair GetColors()
		{
			return new ColorPair(this.foreColor, this.backColor);
		}

		/// <summary>
		/// A null list colors the whole row. Otherwise each listed cell below the row's cell count
		/// gets the back color as its fill and the fore color as its highlight, and out-of-range
		/// indices are skipped.
		/// </summary>
		public override void ResetColors(List<int> columnIndex = null)
		{
			if (this.Row == null)
			{
				return;
			}
			if (columnIndex == null)
			{
				this.Row.BackColor = this.backColor;
				this.Row.ForeColor = this.foreColor;
				return;
			}
			for (int i = 0; i < columnIndex.Count; i++)
			{
				int column = columnIndex[i];
				if (column < this.Row.Cells.Count)
				{
					this.Row.Cells[column, true].FillColor = this.backColor;
					this.Row.Cells[column, true].HighlightColor = this.foreColor;
				}
			}
		}

		/// <summary>
		/// Comparison type for each column, indexed like getValue. For example, index 1 (time)
		/// compares as LONG and index 2 (price) as DOUBLE.
		/// </summary>
		private static QuickTableComparingType[] dataTypes = new QuickTableComparingType[]
		{
			QuickTableComparingType.STRING,
			QuickTableComparingType.LONG,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.STRING,
			QuickTableComparingType.STRING,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.STRING,
			QuickTableComparingType.STRING,
			QuickTableComparingType.STRING,
			QuickTableComparingType.STRING,
			QuickTableComparingType.STRING,
			QuickTableComparingType.STRING
		};

		/// <summary>
		/// Column definitions in the same order as getValue and dataTypes. The first argument is a
		/// localization key for the header.
		/// </summary>
		private static ColumnParams[] columnParams = new ColumnParams[]
		{
			new ColumnParams("panel.timeSales.Instrument", 70, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.OBJECT_CODE, true),
			new ColumnParams("panel.timeSales.Time", 70, ColumnAlignment.TIME, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.Price", 70, ColumnAlignment.NUMBER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.Size", 70, ColumnAlignment.NUMBER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.Exchange", 70, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.Type", 70, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.bid", 70, ColumnAlignment.NUMBER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.ask", 70, ColumnAlignment.NUMBER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.AskBidSize", 70, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.BidSource", 70, ColumnAlignment.STRING, false, false, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.AskSource", 70, ColumnAlignment.STRING, false, false, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.Agressor flag", 70, ColumnAlignment.STRING, false, false, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.BuyerSource", 70, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true),
			new ColumnParams("panel.timeSales.SellerSource", 70, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true)
		};
	}
}
