/*
 * Defines grid rows for three panels: a dividend-calendar row, a most-traded row and a one-column
 * market-consensus row. It also defines a filter list entry and a custom cell painter for the
 * consensus table. Each row class exposes its columns through a static ColumnParams array and maps
 * a column index to a raw value with getValue. getColumnLabel turns that value into display text,
 * and GetDataType tells the grid how to compare the column when sorting. Row ids come from a
 * static counter in each class, so they are unique only within one row type. The consensus painter
 * reads the row's data field directly and scales its bars against MaximumValue, which the owner
 * sets through the internal setter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using BasketInterfaces;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.DividendsCalendar;
using com.TalnoNor.Trading.util;
using Globals;
using Grid;
using ListViews;
using Orders2;
using TradeSelectors;
using QuickTableRowBase = global::Accounts.TableItemBase;
using LocaleProvider = Localization.Localizer;
using GridCellEventArgs = QuickTableControls.CellPaintEventArgs;
using IQuickTableColumnExtension = GridCellEditors.IGridCellRenderer;
using DividendsData = App.Calendar.DividendCalendarEntry;

namespace Dividends
{
	using GridRow = QuickTableControls.TableRow;
	using InstrumentsCache = global::App.DataSource.InstrumentCache;
	/// <summary>
	/// One row of the dividends calendar wrapping a single calendar entry: columns 0–2 are text,
	/// 3–7 are dates, 8 is the amount and 9 is the rate.
	/// </summary>
	internal class DividendsTableItem : QuickTableRowBase, ITableItem2.ITableItem, IDisposable
	{
		/// <summary>
		/// Shared by every dividend row; each constructor reads it as the new row's id and then
		/// increments it.
		/// </summary>
		private static int arrItemKeyGenerator;

		/// <summary>
		/// The position of each entry is the column index used by getValue, getColumnLabel and
		/// GetDataType, so reordering entries means changing all three switches. Only the Symbol
		/// column is marked FIXED.
		/// </summary>
		public readonly static ColumnParams[] colsParamsDefinition = new ColumnParams[10]
		{
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Symbol", 65, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.FIXED, false),
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Description", 65, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, false),
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Exchange", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, false),
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.AnnouncementDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, false),
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.DeclarationDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, false),
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.EXDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, false),
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.RecordDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, false),
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.PaymentDate", 65, ColumnAlignment.CENTER, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, false),
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Dividends", 65, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, false),
			new ColumnParams("panel.DividendsCalendar.DividendsTableItem.Taxation", 65, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, false)
		};

		private InstrumentsCache instrumentsCache;

		private string itemId;

		private DividendsData dividendsItem;

		private bool disposed;

		public string ItemId => itemId;

		public DividendsTableItem(InstrumentsCache instrumentsCache, DividendsData dividendsItem, TradeHistory.SessionSettings sessionSettings)
			: base(sessionSettings)
		{
			// The id is taken before the increment, so the first row gets "0", the next "1", and
			// so on.
			itemId = arrItemKeyGenerator.ToString();
			arrItemKeyGenerator++;
			this.instrumentsCache = instrumentsCache;
			this.dividendsItem = dividendsItem;
		}

		/// <summary>
		/// Sort type per column: 0–2 compare as text, 3–7 as dates and 8 as a decimal amount.
		/// Column 9 (the rate) and any index outside 0–8 fall through to STRING.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			switch (columnIndex)
			{
			case 0:
			case 1:
			case 2:
				return QuickTableComparingType.STRING;
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
				return QuickTableComparingType.DATE;
			case 8:
				return QuickTableComparingType.DECIMAL;
			default:
				return QuickTableComparingType.STRING;
			}
		}

		/// <summary>
		/// Rows send no change notifications; registration is accepted and no listener is stored.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
		}

		public void removeItemListener(IItemListener listener)
		{
		}

		public override Trading.Orders.IInstrument GetCurrentInstrument()
		{
			if (dividendsItem == null)
			{
				return null;
			}
			// Gets every instrument for the entry's identifier, passed as a string, and takes the
			// first whose TradingExchange equals the entry's Remarks. Remarks is the value shown
			// in the Exchange column and tested by MatchesFilter. Yields null when nothing
			// matches.
			return instrumentsCache.GetInstrumentsByTradableId(dividendsItem.Identifier.ToString()).FirstOrDefault((Trading.Orders.IInstrument instrument) => instrument.TradingExchange == dividendsItem.Remarks);
		}

		/// <summary>
		/// No bounds check: i must be 0–9, or the array access throws IndexOutOfRangeException.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			return colsParamsDefinition[i];
		}

		public int ColumnCount()
		{
			return colsParamsDefinition.Length;
		}

		/// <summary>
		/// Returns the display text and passes the raw value from getValue back through the out
		/// parameter, so the caller gets both from one call.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			switch (column)
			{
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			{
				// Columns 3–7 always hold DateTime values, so this unbox holds. DateTime.MinValue
				// marks a missing date and shows the localized N/A text. Any other date prints day
				// first, as two-digit day, two-digit month and four-digit year.
				DateTime dateTime = (DateTime)value;
				if (dateTime == DateTime.MinValue)
				{
					return Charting.Localization2.Translate("general.N_A");
				}
				return dateTime.ToString("dd/MM/yyyy");
			}
			case 8:
				// The amount text comes from the calendar entry type together with the entry's
				// currency, not from the boxed raw value.
				return DividendsData.FormatAmount(dividendsItem.Amount, dividendsItem.Currency);
			case 9:
				// Rate is nullable; a missing rate shows N/A instead of an empty cell.
				if (dividendsItem.Rate.HasValue)
				{
					return dividendsItem.Rate.Value.ToString();
				}
				return Charting.Localization2.Translate("general.N_A");
			default:
			{
				// Text columns: a null Symbol, company name or Remarks becomes an empty string.
				string obj = value?.ToString() ?? "";
				return obj ?? "";
			}
			}
		}

		/// <summary>
		/// Raw values in column order, used for sorting and label building. An unknown index yields
		/// null, which getColumnLabel shows as empty text.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return dividendsItem.Symbol;
			case 1:
				return dividendsItem.CompanyName;
			case 2:
				return dividendsItem.Remarks;
			case 3:
				return dividendsItem.AnnouncementDate;
			case 4:
				return dividendsItem.DeclarationDate;
			case 5:
				return dividendsItem.ExDate;
			case 6:
				return dividendsItem.RecordDate;
			case 7:
				return dividendsItem.PaymentDate;
			case 8:
				return dividendsItem.Amount;
			case 9:
				return dividendsItem.Rate;
			default:
				return null;
			}
		}

		/// <summary>
		/// A row passes when its Remarks value is in allowedExchanges and, if a weekday is given,
		/// the date picked by dividendsDayType falls on that weekday. For example, type Ex with
		/// Friday keeps only rows whose ExDate is a Friday. A null dayOfWeek skips the weekday
		/// test, so only the exchange test applies.
		/// </summary>
		public bool MatchesFilter(List<string> allowedExchanges, DividendsDayType dividendsDayType, DayOfWeek? dayOfWeek)
		{
			bool flag = allowedExchanges.Contains(dividendsItem.Remarks);
			DateTime dateTime;
			switch (dividendsDayType)
			{
			case DividendsDayType.Announcement:
				dateTime = dividendsItem.AnnouncementDate;
				break;
			case DividendsDayType.Declaration:
				dateTime = dividendsItem.DeclarationDate;
				break;
			case DividendsDayType.Ex:
				dateTime = dividendsItem.ExDate;
				break;
			case DividendsDayType.Payment:
				dateTime = dividendsItem.PaymentDate;
				break;
			default:
				// Day types not listed above fall back to default(DateTime), which is a Monday.
				// With a weekday filter set, such rows therefore pass only for Monday.
				dateTime = default(DateTime);
				break;
			}
			bool flag2 = !dayOfWeek.HasValue || dateTime.DayOfWeek == dayOfWeek.Value;
			return flag && flag2;
		}

		/// <summary>
		/// Clears the entry and cache references once; the disposed flag makes later calls do
		/// nothing. Afterwards GetCurrentInstrument returns null.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				dividendsItem = null;
				instrumentsCache = null;
				disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
namespace MostTraded
{
	/// <summary>
	/// Row for the most-traded list: symbol, trade count, percent change and last price. getValue
	/// reads each of these from the wrapped MostTradedData on every call.
	/// </summary>
	internal class MostTradedTableItem : QuickTableRowBase, ITableItem2.ITableItem
	{
		/// <summary>
		/// Sort types indexed by column; GetDataType returns STRING for indices past the end of
		/// this array.
		/// </summary>
		private static readonly QuickTableComparingType[] columnTypes = new QuickTableComparingType[4]
		{
			QuickTableComparingType.STRING,
			QuickTableComparingType.LONG,
			QuickTableComparingType.DECIMAL,
			QuickTableComparingType.DECIMAL
		};

		private static int arrItemKeyGenerator;

		/// <summary>
		/// Four columns in the same order as columnTypes and the getValue switch.
		/// </summary>
		public readonly static ColumnParams[] colsParamsDefinition = new ColumnParams[4]
		{
			new ColumnParams("AdditionalProperty.Instrument", 105, ColumnAlignment.LEFT, false, true, true, false, false, 0d, 30, ColumnAlignment2.NONE, true),
			new ColumnParams("AdditionalProperty.Trades", 105, ColumnAlignment.RIGHT, false, true, true, false, false, 0d, 30, ColumnAlignment2.NONE, true),
			new ColumnParams("AdditionalProperty.ChangePR", 105, ColumnAlignment.RIGHT, false, true, true, false, false, 0d, 30, ColumnAlignment2.NONE, true),
			new ColumnParams("AdditionalProperty.Last", 105, ColumnAlignment.RIGHT, false, true, true, false, false, 0d, 30, ColumnAlignment2.NONE, true)
		};

		private MostTradedData mostTradedData;

		public string ItemId { get; private set; }

		/// <summary>The list entry the row shows (the most-traded panel reads its symbol and instrument).</summary>
		public MostTradedData Data => mostTradedData;

		public MostTradedTableItem(TradeHistory.SessionSettings sessionSettings, MostTradedData mostTradedData)
			: base(sessionSettings)
		{
			// Post-increment: the row takes the old counter value, so ids start at "0" and are
			// unique only among most-traded rows.
			int num = arrItemKeyGenerator++;
			ItemId = num.ToString();
			this.mostTradedData = mostTradedData;
		}

		public int ColumnCount()
		{
			return colsParamsDefinition.Length;
		}

		public ColumnParams GetColumnParams(int i)
		{
			return colsParamsDefinition[i];
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < columnTypes.Length)
			{
				return columnTypes[columnIndex];
			}
			return QuickTableComparingType.STRING;
		}

		public override Trading.Orders.IInstrument GetCurrentInstrument()
		{
			if (mostTradedData == null)
			{
				return null;
			}
			// Resolves the instrument through the current user session's instrument cache, using
			// the entry's tradable id and route id; returns null when no data is attached.
			return global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByIds(mostTradedData.GetTradableId(), mostTradedData.GetRouteId());
		}

		/// <summary>
		/// An unknown column returns an empty string rather than null, so its label is blank.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return mostTradedData.GetSymbol();
			case 1:
				return mostTradedData.GetTradesCount();
			case 2:
				return mostTradedData.GetChangePercent();
			case 3:
				return mostTradedData.GetLastPrice();
			default:
				return string.Empty;
			}
		}

		public string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			return value?.ToString() ?? string.Empty;
		}

		public void addItemListener(IItemListener listener)
		{
		}

		public void removeItemListener(IItemListener listener)
		{
		}
	}
}
namespace MarketConsensus
{
	using MarketConsensusAlgorithm = Algorithms.AlgorithmInfo;
	using MarketConsensusData = Algorithms.InstrumentRoute;
	using GridRow = QuickTableControls.TableRow;
	/// <summary>
	/// Selectable entry in the consensus filter strip, one per algorithm. Equality is by algorithm
	/// Id, ordering is by display name, and selection is held in Selected.
	/// </summary>
	public sealed class MarketConsensusFilter : global::Items.IListItem<MarketConsensusAlgorithm>, IComparable<global::Items.IListItem<MarketConsensusAlgorithm>>, IEquatable<global::Items.IListItem<MarketConsensusAlgorithm>>
	{
		/// <summary>
		/// Shared by every filter entry. Both brushes stay null until LoadBrushes runs, so GetBrush
		/// returns null before that.
		/// </summary>
		private static Brush defaultBrush;

		private static Brush selectedBrush;

		/// <summary>
		/// Starts at 1 for each new filter.
		/// </summary>
		public int Count { get; set; } = 1;


		public MarketConsensusAlgorithm Type { get; private set; }

		public bool Selected { get; set; }

		public int SelectedLineThickness => 2;

		public string Text => Type.Name;

		public MarketConsensusFilter(MarketConsensusAlgorithm algorithm)
		{
			Type = algorithm;
		}

		/// <summary>
		/// Rebuilds both shared brushes from the active theme's colours. It must be called again
		/// after a theme change for the filters to pick up new colours.
		/// </summary>
		public static void LoadBrushes()
		{
			ThemeColors colors = App.Runtime.ThemeManager.GetInstance().ActiveTheme.Colors;
			defaultBrush = BrushFactory.CreateSolidBrush(colors.MarketConsensusPanel_FilterPanelForegroundDefaultColor);
			selectedBrush = BrushFactory.CreateSolidBrush(colors.MarketConsensusPanel_FilterPanelForegroundSelectedColor);
		}

		/// <summary>
		/// Orders by algorithm name with string.CompareTo, which is culture-sensitive. Any item
		/// that is not a MarketConsensusFilter compares as equal (0).
		/// </summary>
		public int CompareTo(global::Items.IListItem<MarketConsensusAlgorithm> other)
		{
			if (other is MarketConsensusFilter marketConsensusFilter)
			{
				return Text.CompareTo(marketConsensusFilter.Text);
			}
			return 0;
		}

		/// <summary>
		/// Two filters are equal when their algorithm Ids are equal, even if their names differ. An
		/// item of any other type is never equal.
		/// </summary>
		public bool Equals(global::Items.IListItem<MarketConsensusAlgorithm> other)
		{
			if (other is MarketConsensusFilter marketConsensusFilter)
			{
				return Type.Id.Equals(marketConsensusFilter.Type.Id);
			}
			return false;
		}

		/// <summary>
		/// Hover and selection use the same highlight brush.
		/// </summary>
		public Brush GetBrush(bool isSelected, bool isHovered)
		{
			if (isSelected || isHovered)
			{
				return selectedBrush;
			}
			return defaultBrush;
		}

		/// <summary>
		/// Filter entries show text only; no image is supplied.
		/// </summary>
		public Image GetImage(bool isHovered)
		{
			return null;
		}
	}
	/// <summary>
	/// Single-column consensus row showing one route's percentage. isLong chooses the header text,
	/// so long and short tables can use the same column array.
	/// </summary>
	public class MarketConsensusTableItem : QuickTableRowBase, ITableItem2.ITableItem
	{
		private static readonly QuickTableComparingType[] columnTypes = new QuickTableComparingType[1]
		{
			QuickTableComparingType.DECIMAL
		};

		private static int arrItemKeyGenerator;

		public readonly static ColumnParams[] colsParamsDefinition = new ColumnParams[1]
		{
			new ColumnParams("", 105, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE, true)
		};

		private bool isLong;

		/// <summary>
		/// Internal so the renderer in this file can read Percent, IsExpertChoice and InstrumentRef
		/// directly while painting.
		/// </summary>
		internal MarketConsensusData marketConsensusData;

		/// <summary>The consensus route the row was made from (the consensus panel reads its instrument and ids).</summary>
		public MarketConsensusData Entry => marketConsensusData;

		public string ItemId { get; private set; }

		/// <summary>
		/// Passes null session settings to the base row.
		/// </summary>
		public MarketConsensusTableItem(bool isLong, MarketConsensusData marketConsensusData)
			: base(null)
		{
			int num = arrItemKeyGenerator++;
			ItemId = num.ToString();
			this.isLong = isLong;
			this.marketConsensusData = marketConsensusData;
		}

		/// <summary>
		/// Creates a row with no data; getValue then reports NaN and GetCurrentInstrument returns
		/// null.
		/// </summary>
		public MarketConsensusTableItem(bool isLong)
			: this(isLong, null)
		{
		}

		public int ColumnCount()
		{
			return colsParamsDefinition.Length;
		}

		/// <summary>
		/// The header text depends on the row's isLong flag: the TopLong key for long tables and
		/// the TopShort key otherwise.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			ColumnParams result = colsParamsDefinition[i];
			if (isLong)
			{
				result.HeaderKey = "panel.Algorithm.MarketConsensus.TopLong";
			}
			else
			{
				result.HeaderKey = "panel.Algorithm.MarketConsensus.TopShort";
			}
			return result;
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < columnTypes.Length)
			{
				return columnTypes[columnIndex];
			}
			return QuickTableComparingType.STRING;
		}

		public override Trading.Orders.IInstrument GetCurrentInstrument()
		{
			if (marketConsensusData == null)
			{
				return null;
			}
			// A null or empty tradable id ends the lookup with null.
			string tradableId = marketConsensusData.TradableId;
			if (string.IsNullOrEmpty(tradableId))
			{
				return null;
			}
			// First tries the tradable id as a string key together with the route id.
			Trading.Orders.IInstrument instrumentByTradableIdRouteId = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(marketConsensusData.TradableId, marketConsensusData.RouteId);
			// If that finds nothing and the id parses as a long, for example "12345" → 12345, it
			// retries with the numeric lookup by ids. A non-numeric id that misses the first
			// lookup yields null.
			if (instrumentByTradableIdRouteId == null && long.TryParse(tradableId, out var result))
			{
				instrumentByTradableIdRouteId = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByIds(result, marketConsensusData.RouteId);
			}
			return instrumentByTradableIdRouteId;
		}

		public object getValue(int column)
		{
			if (column == 0)
			{
				// A row without data yields double.NaN, which still sorts under the DECIMAL type.
				// Every column other than 0 yields an empty string.
				return marketConsensusData?.Percent ?? double.NaN;
			}
			return string.Empty;
		}

		public string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			// getValue never returns null, so no null check is made before ToString.
			return value.ToString();
		}

		public void addItemListener(IItemListener listener)
		{
		}

		public void removeItemListener(IItemListener listener)
		{
		}
	}
	/// <summary>
	/// Custom painter for the consensus column. It draws a rounded bar scaled against MaximumValue,
	/// the formatted percentage near the right edge, an optional expert-choice icon and the
	/// instrument name. It also builds tooltips for the icon and the percentage from the hover
	/// state recorded by ProcessMouseMove.
	/// </summary>
	public class MarketConsensusItemRenderer : IQuickTableColumnExtension, IDisposable, IThemeLocalizable, ILocalizableScreen
	{
		/// <summary>
		/// Ten theme colours shared by every renderer instance; rows cycle through them by row
		/// index.
		/// </summary>
		private static List<Brush> fillBrushes = new List<Brush>();

		private bool isLong;

		private Image expertChoiceImage;

		private StringFormat percentFormat;

		private StringFormat nameFormat;

		private Brush nameBrush;

		private Brush percentBrush;

		private string expertChoiceText;

		private string percentLongTooltip;

		private string percentShortTooltip;

		private bool mouseInPercent;

		private bool mouseInExpertChoice;

		private bool disposed;

		private double maximumValue;

		public double MaximumValue
		{
			get
			{
				return maximumValue;
			}
			internal set
			{
				maximumValue = value;
			}
		}

		public MarketConsensusItemRenderer(bool isLong)
		{
			this.isLong = isLong;
			// The shared TableDrawing formats are cloned, so changing trimming and flags here
			// leaves the originals as they were.
			percentFormat = (StringFormat)TableDrawing.StringFormats.StringFormat_MiddleLeft.Clone();
			percentFormat.Trimming = StringTrimming.EllipsisCharacter;
			nameFormat = (StringFormat)TableDrawing.StringFormats.StringFormat_MiddleLeftLineLimit.Clone();
			nameFormat.Trimming = StringTrimming.EllipsisCharacter;
			nameFormat.FormatFlags = StringFormatFlags.LineLimit;
			// The image, brushes and localized strings are loaded once here. After that they
			// change only when ThemeChanged or Localize is called again.
			ThemeChanged();
			Localize();
		}

		static MarketConsensusItemRenderer()
		{
			// Registers LoadBrushes for theme changes and fills the list at once, so fillBrushes
			// is populated before any instance draws.
			App.Runtime.ThemeManager.GetInstance().AddThemeChangedHandler(new Session.ThemeChangedHandler(LoadBrushes), true);
			LoadBrushes();
		}

		private static void LoadBrushes()
		{
			ThemeColors colors = App.Runtime.ThemeManager.GetInstance().ActiveTheme.Colors;
			// Cleared first so a theme switch replaces the colours instead of appending to them.
			fillBrushes.Clear();
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color1));
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color2));
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color3));
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color4));
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color5));
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color6));
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color7));
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color8));
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color9));
			fillBrushes.Add(BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_FillPercentage_Color10));
		}

		public void ThemeChanged()
		{
			Theme theme = App.Runtime.ThemeManager.GetInstance().ActiveTheme;
			expertChoiceImage = theme.GetBitmap("market_consensus.expert_choice.png", Session.IconSize.Normal);
			ThemeColors colors = theme.Colors;
			nameBrush = BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_NameForeColor);
			percentBrush = BrushFactory.CreateSolidBrush(colors.MarketConsensusItem_PercentForeColor);
		}

		public void Localize()
		{
			expertChoiceText = Charting.Localization2.Translate("panel.Algorithm.MarketConsensus.ExpertChoice");
			percentLongTooltip = Charting.Localization2.Translate("panel.Algorithm.MarketConsensus.PercentLongTooltip");
			percentShortTooltip = Charting.Localization2.Translate("panel.Algorithm.MarketConsensus.PercentShortTooltip");
		}

		public void DrawCell(Graphics gr, GridCellEventArgs ev)
		{
			if (ev.Item is MarketConsensusTableItem marketConsensusTableItem)
			{
				MarketConsensusData marketConsensusData = marketConsensusTableItem.marketConsensusData;
				Rectangle cellBounds = ev.Bounds;
				Rectangle rectangle = new Rectangle(cellBounds.X + 4, cellBounds.Y, cellBounds.Width - 4, cellBounds.Height);
				// Scales the row's percent against MaximumValue on a 0–100 scale. With Percent 30
				// and MaximumValue 60, num is 50, and a 116-pixel-wide cell gives a bar width of
				// (116 − 16) / 100 × 50 = 50 pixels.
				double num = marketConsensusData.Percent / MaximumValue * 100.0;
				int width = (int)((double)(cellBounds.Width - 16) / 100.0 * num);
				// The bar is 22 pixels tall and centred vertically: in a 30-pixel cell it starts
				// (30 − 22) / 2 = 4 pixels down.
				Rectangle rectangle2 = new Rectangle(cellBounds.X, cellBounds.Y + (cellBounds.Height - 22) / 2, width, 22);
				GraphicsPath graphicsPath = App.Runtime.ThemeManager.CreateRoundedPath(rectangle2, 9, Session.RoundType.RT_ALL, true);
				// Row 12 uses brush 12 % 10 = 2, the third theme colour.
				int index = ev.RowIndex % fillBrushes.Count;
				Brush brush = fillBrushes[index];
				// A bar of zero or negative width is not filled.
				if (rectangle2.Width > 0)
				{
					gr.FillPath(brush, graphicsPath);
				}
				double percentage = marketConsensusTableItem.marketConsensusData.Percent;
				// Percent is stored on a 0–100 scale, so it is divided by 100 for the P format
				// string. The number of decimals comes from Utils.GetDecimalPlaces applied to the
				// value.
				string text = (percentage / 100.0).ToString(string.Format("P{0}", com.TalnoNor.Trading.util.Utils.GetDecimalPlaces((decimal)percentage)));
				int num2 = (int)gr.MeasureString(text, ev.Font).Width + 1;
				// The percentage text ends 18 pixels before the cell's right edge. Its width is
				// then taken off the area left for the name.
				Rectangle rectangle3 = new Rectangle(cellBounds.Right - num2 - 18, cellBounds.Y, num2, cellBounds.Height);
				gr.DrawString(text, ev.Font, percentBrush, rectangle3, percentFormat);
				rectangle.Width -= rectangle3.Width;
				if (marketConsensusData.IsExpertChoice)
				{
					// The icon rectangle comes from GetExpertChoiceBounds, the same rectangle the
					// hover test uses, so the drawn icon and its tooltip area line up.
					Rectangle rectangle4 = GetExpertChoiceBounds(ev.Table.Rows[ev.RowIndex]);
					gr.DrawImageUnscaledAndClipped(expertChoiceImage, rectangle4);
				}
				// A further 16 pixels are reserved at the right. The instrument name is trimmed
				// with an ellipsis if it does not fit what remains.
				rectangle.Width -= 16;
				gr.DrawString(marketConsensusData.InstrumentRef.DisplayName, ev.Font, nameBrush, rectangle, nameFormat);
				// Marks the cell as fully painted by this renderer.
				ev.Handled = true;
			}
		}

		/// <summary>
		/// The expert-choice tooltip takes priority over the percent tooltip; both flags come from
		/// the last ProcessMouseMove. The percent tooltip reads the cell value back as a double,
		/// which is getValue's column 0, and puts the formatted percentage into the localized long
		/// or short template.
		/// </summary>
		public MyCustomToolTip.ToolTipParams GetToolTipPrams(GridRow row)
		{
			MyCustomToolTip.ToolTipParams result = null;
			if (mouseInExpertChoice)
			{
				result = new MyCustomToolTip.ToolTipParams(expertChoiceText, PanelNameAttribute.TooltipColor.NotifyLineColor, GetExpertChoiceBounds(row));
			}
			else if (mouseInPercent)
			{
				double num = (double)row.Cells[0, true].Value;
				string arg = (num / 100.0).ToString(string.Format("P{0}", com.TalnoNor.Trading.util.Utils.GetDecimalPlaces((decimal)num)));
				result = new MyCustomToolTip.ToolTipParams(string.Format(isLong ? percentLongTooltip : percentShortTooltip, arg), PanelNameAttribute.TooltipColor.NotifyLineColor, GetPercentBounds(row));
			}
			return result;
		}

		public bool ProcessMouseEnter()
		{
			return false;
		}

		public bool ProcessMouseLeave()
		{
			return false;
		}

		public bool ProcessMouseDown(GridRow row, MouseEventArgs e)
		{
			return false;
		}

		public bool ProcessMouseMove(GridRow row, Point lastMouseMove)
		{
			// Remembers the old expert-choice state before both hover flags are recomputed.
			bool result = mouseInExpertChoice;
			mouseInExpertChoice = IsMouseInExpertChoice(row, lastMouseMove);
			mouseInPercent = MouseInChangeColumnCellInner(row, lastMouseMove);
			// Returns true only when the expert-choice hover state flips, for example when the
			// pointer enters or leaves the icon. A change in percent hover alone returns false.
			return result != mouseInExpertChoice;
		}

		private bool MouseInChangeColumnCellInner(GridRow row, Point mouseLocation)
		{
			return GetPercentBounds(row).Contains(mouseLocation);
		}

		/// <summary>
		/// Hit area for the percentage text: the cell narrowed by the table spacing on both sides,
		/// then cut down to the text width and aligned to the right edge.
		/// </summary>
		private Rectangle GetPercentBounds(GridRow row)
		{
			Rectangle bounds = row.Cells[0, true].Bounds;
			bounds.Inflate(-row.Table.SpacingWidth, 0);
			double percentage = ((MarketConsensusTableItem)row.Item).marketConsensusData.Percent;
			// The text is measured with TextRenderer using the same format string as DrawCell,
			// plus one pixel.
			int width = System.Windows.Forms.TextRenderer.MeasureText((percentage / 100.0).ToString(string.Format("P{0}", com.TalnoNor.Trading.util.Utils.GetDecimalPlaces((decimal)percentage))), row.Table.Font).Width + 1;
			return new Rectangle(bounds.Right - width, bounds.Top, width, bounds.Height);
		}

		private bool IsMouseInExpertChoice(GridRow row, Point mouseLocation)
		{
			// Only rows marked as expert choice have an icon to hover over.
			if (row.Item is MarketConsensusTableItem marketConsensusTableItem && marketConsensusTableItem.marketConsensusData.IsExpertChoice)
			{
				return GetExpertChoiceBounds(row).Contains(mouseLocation);
			}
			return false;
		}

		/// <summary>
		/// A 16×16 box ending 4 pixels before the cell's right edge and centred vertically.
		/// DrawCell and the hover test both use it.
		/// </summary>
		private Rectangle GetExpertChoiceBounds(GridRow row)
		{
			Rectangle rectangle = row.Cells[0, true].Bounds;
			int x = rectangle.Right - 16 - 4;
			int y = rectangle.Y + (rectangle.Height - 16) / 2;
			return new Rectangle(x, y, 16, 16);
		}

		/// <summary>
		/// Marks the renderer disposed; repeated calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
