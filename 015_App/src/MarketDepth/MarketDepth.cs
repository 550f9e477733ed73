/*
 * Builds the rows shown in three grids: level 2 market depth, imported account operations and
 * imported positions. Each item class keeps a static ColumnParams array that fixes its own
 * columns, and any column index past that array is served from ExtraLabels and ExtraValues. A
 * table reads ColumnCount and GetColumnParams, then calls getColumnLabel, which calls getValue for
 * the raw cell value and turns it into display text. Level2QuoteItem checks its Quote2Message
 * first and then aoah, and it reads the lot size, size and asset that its Instrument and Quote
 * setters cache. The two import items each wrap one data object and read its fields by column.
 */
namespace MarketDepth
{
	using System;
	using NAMB = global::Trading.Orders.PortfolioInstrument;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using ITableItem2;
	using AccountSelection;
	using Accounts;
	using com.TalnoNor.Trading.cache;
	using com.TalnoNor.Trading.message;
	using com.TalnoNor.Trading.util;
	using Positions;
	using Instruments2;
	using Resources;
	using Import;
	using Core2;

	public partial class Level2QuoteItem : TableItemBase, ITableItem
	{
		/// <summary>
		/// Setting the quote also caches its Size in aoak, and a null quote resets aoak to 1.0, so
		/// Size never keeps the value of an earlier quote.
		/// </summary>
		public Quote2Message Quote
		{
			get
			{
				return aoag;
			}
			set
			{
				aoag = value;
				if (aoag != null)
				{
					aoak = aoag.Size;
				}
				else
				{
					aoak = 1.0;
				}
			}
		}

		public override Trading.Orders.IInstrument GetCurrentInstrument()
		{
			return Instrument;
		}

		public Trading.Orders.IInstrument Instrument
		{
			get
			{
				return aoai;
			}
			set
			{
				// The lot size and asset are fetched again only when a different instrument is
				// assigned. Setting null resets aoaj to 1 but leaves aoat as it was.
				if (aoai != value)
				{
					aoai = value;
					if (aoai != null)
					{
						aoaj = aoai.LotSize;
						// aoat is the asset found in the session's DCache by the instrument's
						// Exp2; the labels of columns 9 and 10 use it to format their value
						// amounts.
						aoat = global::Charting.UserSession.Current.DCache.FindAssetByName(aoai.Exp2);
					}
					else
					{
						aoaj = 1;
					}
				}
			}
		}

		public double Size
		{
			get
			{
				return aoak;
			}
		}

		public Level2QuoteItem() : this(Charting.AppContext.Instance.GetSettings())
		{
		}

		/// <summary>
		/// aoad is static, so each new item takes the next number as its ItemId. The static
		/// constructor starts it at 0, so the first item gets "1" and the third gets "3".
		/// </summary>
		public Level2QuoteItem(SessionSettings sett) : base(sett)
		{
			aoaj = 1;
			aoak = 1d;
			aoas = -1;
			aoad += 1L;
			aoac = Convert.ToString(aoad);
		}

		public string ItemId
		{
			get
			{
				return aoac;
			}
		}

		/// <summary>
		/// Only the built-in columns are counted; extra columns are reached through indices at or
		/// past this count.
		/// </summary>
		public virtual int ColumnCount()
		{
			return aobh.Length;
		}

		public void addItemListener(IItemListener listener)
		{
		}

		public void removeItemListener(IItemListener listener)
		{
		}

		/// <summary>
		/// Extra columns take their text from ExtraLabels and their value from ExtraValues, so a
		/// key in ExtraLabels needs the same key in ExtraValues. Other columns get the raw value
		/// from getValue and then format it by case. A quote row is handled first, then an aoah
		/// row, and any case not matched falls back to value.ToString(), or "" when the value is
		/// null.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			if (column >= aobh.Length && ExtraLabels.ContainsKey(column))
			{
				value = ExtraValues[column];
				return ExtraLabels[column];
			}
			value = getValue(column);
			if (aoag != null)
			{
				switch (column)
				{
				// Any quote type other than the three checked here shows the text "invalid quote
				// type".
				case 1:
					// Only a market maker's priced quote shows its price in this column. Auction
					// rows show the indicative auction price with a localized suffix, or "-" while
					// that price is NaN. Priceless session quotes show "-".
					if (aoag.QuoteType == Leve2QuoteType.MMMQUOTE)
					{
						return aoai.formatPrice(aoag.Price, true);
					}
					if (aoag.QuoteType == Leve2QuoteType.AUCTIONQUOTE)
					{
						if (!double.IsNaN(Instrument.Level1.getIndicativeAuctionPrice))
						{
							return Instrument.Level1.strIndicativeAuctionPrice + " " + Charting.Localization2.Translate("panel.level2.Auction");
						}
						else
						{
							return "-";
						}
					}
					else if (aoag.QuoteType == Leve2QuoteType.SESSIONMMQUOTE)
					{
						return "-";
					}
					else
					{
						return "invalid quote type";
					}
				case 2:
					// The raw size aoak goes to FormatVolume together with this row's lots mode,
					// rounding flag and precision. FormatVolume does its own lots conversion, so
					// the lots-adjusted number from getValue is not used here.
					return FormatVolume(aoak, aoap, aoar, aoaq, aoai);
				case 3:
					return ((DateTime)value).ToLongTimeString();
				case 4:
					// aoam is formatted with the instrument's price precision.
					return aoai.formatPricePrecision(aoam);
				case 5:
					// The value from getValue is already divided by the lot size when quantities
					// are shown in lots.
					return Trading.Orders.LotLimits.FormatVolume(aoai, (double)value, SessionSettings.IsQuantityInLots, Utils.DefaultProductType);
				case 8:
					if (Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
					{
						return Trading.Orders.LotLimits.FormatVolume(aoai, (double)value, SessionSettings.IsQuantityInLots, Utils.DefaultProductType);
					}
					// Outside lots mode the day trade volume is cut to an int and printed through
					// the instrument's price formatter.
					return aoai.formatPrice((int)aoag.DayTradeVolume);
				case 9:
					// The quote value column is filled only for a market maker's priced quote;
					// every other quote type shows "-".
					if (aoag.QuoteType == Leve2QuoteType.MMMQUOTE)
					{
						return aoat.formatPrice((double)value);
					}
					return "-";
				// Column 10 is formatted with the asset whatever the quote type is, unlike column
				// 9.
				case 10:
					return aoat.formatPrice((double)value);
				case 11:
					// The custom "hh" specifier gives the hours within a day, so an age of 1 day
					// and 2 hours shows as 02:00:00.
					return ((TimeSpan)value).ToString(@"hh\:mm\:ss");
				case 12:
					return aoag.NumberOfOrders.ToString();
				}
			}
			else if (aoah != null)
			{
				// Aggregated aoah rows have no market maker, average price, total volume, source
				// or value figures, so those columns show "-".
				switch (column)
				{
				case 0:
				case 4:
				case 5:
				case 6:
				case 8:
				case 9:
				case 10:
					return "-";
				case 1:
					// The price is rounded to the instrument's precision before it is formatted.
					return aoai.formatPrice(Math.Round(aoah.Price, Instrument.getPrecision()), true);
				case 2:
					// LimitQuantity is counted in lots, so it is multiplied by the lot size to get
					// the real size that FormatVolume expects. FormatVolume divides it again when
					// lots are shown.
					return FormatVolume(aoah.LimitQuantity * aoai.LotSize, aoap, aoar, aoaq, aoai);
				case 3:
					return ((DateTime)value).ToLongTimeString();
				}
			}
			if (value != null)
			{
				return value.ToString();
			}
			return "";
		}

		/// <summary>
		/// Gives null without an instrument, and portfolio instruments (NAMB) are formatted by the
		/// portfolio calculator before any other check. Otherwise mdLotsMode overrides the global
		/// IsQuantityInLots setting: Lots forces lots, RealSize forces real size, and any other
		/// mode keeps the setting. A NaN size gives the localized "N/A" text.
		/// </summary>
		public static string FormatVolume(double size, LotsMode mdLotsMode, bool RoundedPrecision, int RoundedPrecisionValue, Trading.Orders.IInstrument Instrument)
		{
			if (Instrument == null)
			{
				return null;
			}

			if (Instrument is NAMB)
			{
				return PortfolioLevel1Calculator.getFormatVolumePortfolio(size);
			}
			double amount = size;
			bool inLots = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
			if (mdLotsMode == LotsMode.Lots)
			{
				inLots = true;
			}
			else if (mdLotsMode == LotsMode.RealSize)
			{
				inLots = false;
			}
			string result = "";
			if (double.IsNaN(amount))
			{
				return Charting.Localization2.Translate("general.N_A");
			}
			if (inLots)
			{
				// With rounding on, the lot count is printed with a fixed number of decimals. For
				// example, 1500 with lot size 100 and precision 2 gives "15.00".
				if (RoundedPrecision)
				{
					size = amount / Instrument.LotSize;
					result = size.ToString("F" + RoundedPrecisionValue);
				}
				else
				{
					size = amount / Instrument.LotSize;
					// The lot count is compared with the truncated amount divided by the lot size.
					// When the count is larger, the shared volume formatter is used; otherwise the
					// count is cut to an int and printed.
					if (Math.Abs(size) > (int)amount / Instrument.LotSize)
					{
						result = Trading.Orders.LotLimits.FormatVolume(Instrument, size, inLots, Utils.DefaultProductType);
					}
					else
					{
						result = Instrument.formatPrice((int)size);
					}
				}
			}
			else
			{
				// In real-size mode the amount is printed as is: with fixed decimals when rounding
				// is on, otherwise through the shared volume formatter with lots off.
				size = amount;
				if (RoundedPrecision)
				{
					result = size.ToString("F" + RoundedPrecisionValue);
				}
				else
				{
					result = Trading.Orders.LotLimits.FormatVolume(Instrument, amount, inLots, Utils.DefaultProductType);
				}
			}
			return result;
		}

		/// <summary>
		/// Extra columns come first. Without an instrument every column gives its default, because
		/// the cases below need the lot size, precision and data cache. Cases not listed, and an
		/// aoah time with no orders, also fall back to GetDefaultValue.
		/// </summary>
		public object getValue(int column)
		{
			if (column >= aobh.Length && ExtraValues.ContainsKey(column))
			{
				return ExtraValues[column];
			}
			if (aoai == null)
			{
				return GetDefaultValue(column);
			}
			if (aoag != null)
			{
				switch (column)
				{
				case 0:
					return aoan;
				case 1:
					// Math.Round(double, int) rounds midpoints to even. With precision 2, 1.23456
					// becomes 1.23.
					return Math.Round(aoag.Price, Instrument.getPrecision());
				case 2:
					// This resolves the lots mode the same way FormatVolume does. In lots, a size
					// of 500 with lot size 100 gives 5.
					bool inLots = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
					if (aoap == LotsMode.Lots)
					{
						inLots = true;
					}
					else if (aoap == LotsMode.RealSize)
					{
						inLots = false;
					}
					double size = 0.0;
					if (inLots)
					{
						size = aoak / (double)aoaj;
					}
					else
					{
						size = aoak;
					}
					return size;
				case 3:
					// The cast needs aoai to be a CachedInstrument, whose DataCache is used to
					// convert cTime to local time.
					return Charting.AppContext.Instance.GetSettings().ToLocalTime(aoag.cTime, ((CachedInstrument)aoai).DataCache);
				case 4:
					return aoam;
				case 5:
					// This column follows only the global lots setting, not aoap. For example,
					// 2000 with lot size 100 gives 20.
					return aoao / (double)(Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? aoaj : 1);
				case 6:
					return aoag.Source;
				case 7:
					return aoal;
				case 8:
					if (Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
					{
						// When the volume in lots would be under 0.01, the raw volume is returned
						// instead. For example, 5 with lot size 1000 gives 0.005 lots, so 5 is
						// shown.
						if ((double)aoag.DayTradeVolume / aoaj < 0.01)
						{
							return aoag.DayTradeVolume;
						}
						return (double)aoag.DayTradeVolume / aoaj;
					}
					return (int)aoag.DayTradeVolume;
				case 9:
					// The quote value is price times raw size times the instrument's contract
					// factor. For example, 10 × 200 × 1 gives 2000.
					return aoag.Price * aoak * OrderTypes.Position2.GetContractFactor(aoai);
				case 10:
					return aoao * aoam * OrderTypes.Position2.GetContractFactor(aoai);
				case 11:
					// The age is the server UTC time minus the quote's cTime.
					return Utils.ServerUtcTime - aoag.cTime;
				case 12:
					return aoag.NumberOfOrders;
				}
			}
			else if (aoah != null)
			{
				// aoah quantities are held in lots. They are returned as they are in lots mode;
				// otherwise they are multiplied by the lot size, so 3 with lot size 100 gives 300.
				switch (column)
				{
				case 1:
					return aoah.Price;
				case 2:
					bool inLots = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
					if (aoap == LotsMode.Lots)
					{
						inLots = true;
					}
					else if (aoap == LotsMode.RealSize)
					{
						inLots = false;
					}
					double size = 0.0;
					if (inLots)
					{
						size = aoah.LimitQuantity;
					}
					else
					{
						size = aoah.LimitQuantity * (double)aoaj;
					}
					return size;
				case 3:
					// The time shown is the creation time of the last entry in LimitOrders. An
					// empty list leaves the switch and gives the default value.
					if (aoah.LimitOrders.Count > 0)
					{
						return Charting.AppContext.Instance.GetSettings().ToLocalTime(aoah.LimitOrders[aoah.LimitOrders.Count - 1].GetCreationTime(), ((CachedInstrument)aoai).DataCache);
					}
					break;
				case 7:
					return aoal;
				}
			}
			return GetDefaultValue(column);
		}

		/// <summary>
		/// Indices past aoax, including extra columns, sort as Double.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < aoax.Length)
			{
				return aoax[columnIndex];
			}
			return QuickTableComparingType.Double;
		}

		private string NormalizeMarketMakerId(string sMMID)
		{
			int num = sMMID.IndexOf(':');
			if (num != -1)
			{
				string text = sMMID.Substring(0, num);
				switch (text)
				{
				case "INET":
				case "ISLD":
					return "INETBK";

				case "ARCA":
					return "ARCHIP";
				default:
					return text;
				}
			}
			return sMMID;
		}

		/// <summary>
		/// The index is used directly, so an index past the built-in columns throws
		/// IndexOutOfRangeException.
		/// </summary>
		public virtual ColumnParams GetColumnParams(int i)
		{
			return aobh[i];
		}

		/// <summary>
		/// aoax and aobh both hold 13 entries in the same column order. The column numbers in
		/// getValue, getColumnLabel and GetDataType depend on that order, so the three must be
		/// changed together.
		/// </summary>
		static Level2QuoteItem()
		{
			aoad = 0L;
			aoax = new QuickTableComparingType[] {
				QuickTableComparingType.String,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.NaturalTime,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.String,
				QuickTableComparingType.Int,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Int
			};
			aobh = new ColumnParams[] {
				new ColumnParams("panel.Level2.MPID", 70, ColumnAlignment.Text, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.Price", 55, ColumnAlignment.Number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.Size", 105, ColumnAlignment.Number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.Time", 70, ColumnAlignment.Time, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.AvgPrice", 70, ColumnAlignment.Number, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.TotalVol", 70, ColumnAlignment.Number, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.Source", 70, ColumnAlignment.Text, false, false, false, false, false, 0.0, 300, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.Number", 70, ColumnAlignment.Number, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.DayTradeVolume", 70, ColumnAlignment.Number, false, false, false, true, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.Contr. CCY value", 70, ColumnAlignment.Number, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.Contr. CCY Total value", 70, ColumnAlignment.Number, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.Age", 70, ColumnAlignment.Number, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.Level2.NumberOfOrders", 70, ColumnAlignment.Number, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Left, true)
			};
		}
	}
}

namespace Accounts
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using AccountSelection;
	using com.TalnoNor.Trading.cache;
	using com.TalnoNor.Trading.message;
	using com.TalnoNor.Trading.util;
	using Positions;
	using ITableItem2;
	using Instruments2;
	using Resources;
	using Import;
	using Core2;

	public partial class ImportAccountOperationItem : TableItemBase, ITableItem
	{
		/// <summary>
		/// The wrapped import record that every column value is read from.
		/// </summary>
		public AccountOperationItemData Data
		{
			get
			{
				return aocd;
			}
		}

		/// <summary>
		/// The id comes from the wrapped data, so two items over the same record share an ItemId.
		/// </summary>
		public string ItemId
		{
			get
			{
				return Data.GetId().ToString();
			}
		}

		public ImportAccountOperationItem(AccountOperationItemData accountOperationImportItemData, SessionSettings sessionSettings) : base(sessionSettings)
		{
			aoce = new List<IItemListener>();
			aocd = accountOperationImportItemData;
		}

		/// <summary>
		/// A listener that is already registered is not added a second time.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (!aoce.Contains(listener))
			{
				aoce.Add(listener);
			}
		}

		public void removeItemListener(IItemListener listener)
		{
			if (aoce.Contains(listener))
			{
				aoce.Remove(listener);
			}
		}

		public ColumnParams GetColumnParams(int i)
		{
			return aocf[i];
		}

		public int ColumnCount()
		{
			return aocf.Length;
		}

		/// <summary>
		/// Extra columns use ExtraLabels for text and ExtraValues for the value. All other columns
		/// show their string value, and a null value shows as an empty string.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			if (column >= aocf.Length && ExtraLabels.ContainsKey(column))
			{
				value = ExtraValues[column];
				return ExtraLabels[column];
			}
			value = getValue(column);
			object obj = value;
			return ((obj != null) ? obj.ToString() : null) ?? string.Empty;
		}

		/// <summary>
		/// Each column from 0 to 13 reads one string getter of Data in the order of aocf, and any
		/// other index gives an empty string.
		/// </summary>
		public object getValue(int column)
		{
			if (column >= aocf.Length && ExtraValues.ContainsKey(column))
			{
				return ExtraValues[column];
			}
			string result;
			switch (column)
			{
			case 0:
				result = Data.GetAccount();
				break;
			case 1:
				result = Data.GetOperationLabelId();
				break;
			case 2:
				result = Data.GetSumm();
				break;
			case 3:
				result = Data.GetAccountOperationBasisRowId();
				break;
			case 4:
				result = Data.GetCounterAccount();
				break;
			case 5:
				result = Data.GetCounterSumm();
				break;
			case 6:
				result = Data.GetCreatedAt();
				break;
			case 7:
				result = Data.GetSettlementDate();
				break;
			case 8:
				result = Data.GetOrderRawId();
				break;
			case 9:
				result = Data.GetTradeRowId();
				break;
			case 10:
				result = Data.GetSettlementSystemRawId();
				break;
			case 11:
				result = Data.GetSessionRowId();
				break;
			case 12:
				result = Data.GetPositionRowId();
				break;
			case 13:
				result = Data.GetDetails();
				break;
			default:
				result = string.Empty;
				break;
			}
			return result;
		}

		/// <summary>
		/// The 14 column definitions must stay in the order of the getValue switch.
		/// </summary>
		static ImportAccountOperationItem()
		{
			aocf = new ColumnParams[]
			{
				new ColumnParams("screen.ImportAccountOperations.Account", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.OperationLabel", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.SummLabel", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.BasisLabel", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.CounterAccountLabel", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.CounterSummLabel", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.CreatedAtLabel", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.SettlementDateLabel", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.OrderIdLabel", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.TradeIdLabel", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.SettlementSystem", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.SessionId", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.PositionId", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportAccountOperations.Details", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true)
			};
		}
	}
}

namespace Accounts
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using AccountSelection;
	using com.TalnoNor.Trading.cache;
	using com.TalnoNor.Trading.message;
	using com.TalnoNor.Trading.util;
	using Positions;
	using ITableItem2;
	using Instruments2;
	using Resources;
	using Import;
	using Core2;
	using ExecutionOptions = OrderTypes.OrderExecutionHelper;

	public partial class ImportPositionItem : TableItemBase, ITableItem
	{
		/// <summary>
		/// The wrapped imported position that every column reads.
		/// </summary>
		public ImportedPosition ImportedPosition
		{
			get
			{
				return aoff;
			}
		}

		public string ItemId
		{
			get
			{
				return ImportedPosition.Id.ToString();
			}
		}

		public ImportPositionItem(ImportedPosition importedPosition, SessionSettings sessionSettings) : base(sessionSettings)
		{
			aofg = new List<IItemListener>();
			aoff = importedPosition;
		}

		public void addItemListener(IItemListener listener)
		{
			if (!aofg.Contains(listener))
			{
				aofg.Add(listener);
			}
		}

		public void removeItemListener(IItemListener listener)
		{
			if (aofg.Contains(listener))
			{
				aofg.Remove(listener);
			}
		}

		public ColumnParams GetColumnParams(int i)
		{
			return aofh[i];
		}

		public int ColumnCount()
		{
			return aofh.Length;
		}

		/// <summary>
		/// A null value returns an empty string before any formatting, so the cases below only ever
		/// see non-null values. Cases not listed use value.ToString().
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			if (column >= aofh.Length && ExtraLabels.ContainsKey(column))
			{
				value = ExtraValues[column];
				return ExtraLabels[column];
			}
			value = getValue(column);
			if (value == null)
			{
				return string.Empty;
			}
			switch (column)
			{
			// The value is the trading account object, but its login is what gets shown.
			case 0:
				return ImportedPosition.TradingAccount.AccountLogin;
			case 3:
			{
				// Without a resolved instrument the open price is printed with two decimals;
				// otherwise the instrument's price formatting is used.
				Trading.Orders.IInstrument halksymb = ImportedPosition.GetInstrument();
				if (halksymb == null)
				{
					return CachedInstrument.FormatPriceText(ImportedPosition.OpenPrice, 2);
				}
				return halksymb.formatPrice(ImportedPosition.OpenPrice, true);
			}
			case 4:
				// DateTime.MinValue stands for an unset open time and is shown as blank.
				return (((DateTime)value != DateTime.MinValue) ? ((DateTime)value).ToString() : string.Empty);
			case 5:
				// The operation name from getValue becomes part of a localization key under
				// "general.trading.".
				return Charting.Localization2.Translate("general.trading." + value);
			case 8:
				// The cast needs ManualAlgo to be a boxed int.
				return ((int)value).ToString();
			case 9:
				// Finds the login of the on-behalf-of user whose id equals ManualUserId. When no
				// user matches, the cell is blank.
				return (from x in ExecutionOptions.GetOnBehalfOfUsers()
				where x.id == ImportedPosition.ManualUserId
				select x).FirstOrDefault()?.login ?? string.Empty;
			case 10:
				if (ImportedPosition.ExecutionAlgorithm == null)
				{
					return string.Empty;
				}
				return global::Core.Enums.EnumDescriptionExtensions.GetDescription(ImportedPosition.ExecutionAlgorithm.Value);
			case 12:
				return FormatSpread(ImportedPosition.ManualSpreadPlan);
			case 13:
				return ImportedPosition.CounterpartyName ?? string.Empty;
			case 14:
				return ImportedPosition.ExchangeName ?? string.Empty;
			case 15:
				if (ImportedPosition.OpenCrossRatePrice == null)
				{
					return string.Empty;
				}
				// The cross rate is printed with the largest number of decimals CachedInstrument
				// allows.
				return CachedInstrument.FormatPriceText((double)ImportedPosition.OpenCrossRatePrice, CachedInstrument.MaxDecimalPlaces);
			}
			return value.ToString() ?? string.Empty;
		}

		/// <summary>
		/// Columns 0 to 16 return the raw fields in the order of aofh. Any other index without an
		/// extra value gives an empty string.
		/// </summary>
		public object getValue(int column)
		{
			if (column >= aofh.Length && ExtraValues.ContainsKey(column))
			{
				return ExtraValues[column];
			}
			switch (column)
			{
			case 0:
				return ImportedPosition.TradingAccount;
			case 1:
				return ImportedPosition.InstrumentName;
			case 2:
				return ImportedPosition.RouteName;
			case 3:
				return ImportedPosition.OpenPrice;
			case 4:
				return ImportedPosition.OpenTime;
			case 5:
				return global::Charting.ActiveTradeManager.GetOperationName(ImportedPosition.PositionType);
			case 6:
				return ImportedPosition.Amount;
			case 7:
				return ImportedPosition.PowerOfAttorney;
			case 8:
				return ImportedPosition.ManualAlgo;
			case 9:
				return ImportedPosition.ManualUserId;
			case 10:
				return ImportedPosition.ExecutionAlgorithm;
			case 11:
				return ImportedPosition.ManualCommissionPlanType;
			case 12:
				return ImportedPosition.ManualSpreadPlan;
			case 13:
				return ImportedPosition.CounterpartyName;
			case 14:
				return ImportedPosition.ExchangeName;
			case 15:
				return ImportedPosition.OpenCrossRatePrice;
			case 16:
				return ImportedPosition.Comment;
			}
			return string.Empty;
		}

		/// <summary>
		/// A null spread gives an empty string and a plan spread gives "plan". Otherwise the result
		/// is the value, a bar and the measure word; a missing or unlisted measure leaves the word
		/// empty. A null Value joins as empty text, so Value 5 in Ticks gives "5|ticks" and a null
		/// Value in Price gives "|price".
		/// </summary>
		private string FormatSpread(ManualSpread spreadForManual)
		{
			if (spreadForManual == null)
			{
				return string.Empty;
			}
			if (spreadForManual.Type == ManualSpread.SpreadType.Plan)
			{
				return "plan";
			}
			string empty = string.Empty;
			ManualSpread.SpreadMeasure? measure = spreadForManual.Measure;
			if (measure != null)
			{
				switch (measure.GetValueOrDefault())
				{
				case ManualSpread.SpreadMeasure.Ticks:
					empty = "ticks";
					break;
				case ManualSpread.SpreadMeasure.BasisPoints:
					empty = "basis points";
					break;
				case ManualSpread.SpreadMeasure.Price:
					empty = "price";
					break;
				}
			}
			double? num = spreadForManual.Value;
			return num + "|" + empty;
		}

		/// <summary>
		/// The 17 column definitions must follow the case order used in getValue and
		/// getColumnLabel.
		/// </summary>
		static ImportPositionItem()
		{
			aofh = new ColumnParams[]
			{
				new ColumnParams("screen.ImportPositions.Account", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Symbol", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Route", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Price", 100, ColumnAlignment.Number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.OpenTime", 100, ColumnAlignment.Time, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Side", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Amount", 100, ColumnAlignment.Number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.PowerOfAttorney", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.OrderAlgorithm", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.OnBehalfOf", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.ReceivedBy", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Commission", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Spread", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Counterparty", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Exchange", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.CrossRate", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
				new ColumnParams("screen.ImportPositions.Comment", 100, ColumnAlignment.Text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true)
			};
		}
	}
}
