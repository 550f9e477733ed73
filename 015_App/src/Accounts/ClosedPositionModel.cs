/*
 * Presents one closed trading position as a row of a twelve-column table. Two static arrays fix
 * each column's sort type and display parameters, and both are indexed by the same column numbers
 * that getValue and getColumnLabel switch on. getValue yields the raw cell value, scaled by lot
 * size or converted to local time where settings allow. getColumnLabel calls getValue and turns
 * that value into display text. Columns past the fixed twelve are answered from ExtraValues, and
 * Dispose drops the position, after which the fixed columns return null.
 */
namespace Accounts
{
  using System;
  using AccountSelection;

  using com.TalnoNor.Trading.cache;

  public partial class ClosedPositionModel : TableItemBase, ITableItem2.ITableItem, IDisposable
  {
    /// <summary>
    /// Sort type for each column, in the same order as columns, so entry 3 (INTEGER) matches the
    /// parsed ticket number returned for column 3.
    /// </summary>
    private static readonly com.TalnoNor.Trading.util.QuickTableComparingType[] columnDataTypes;
    /// <summary>
    /// Display parameters for each column; its length is what ColumnCount reports and the boundary
    /// between fixed columns and extra columns in getValue.
    /// </summary>
    private static readonly ColumnParams[] columns;

    /// <summary>
    /// Fills both arrays once per type; adding or reordering a column means changing both arrays
    /// and the switch cases in getValue and getColumnLabel together, or sort types, labels and
    /// values will no longer line up.
    /// </summary>
    static ClosedPositionModel()
    {
      columnDataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[]
      {
        com.TalnoNor.Trading.util.QuickTableComparingType.STRING,
        com.TalnoNor.Trading.util.QuickTableComparingType.STRING,
        com.TalnoNor.Trading.util.QuickTableComparingType.DOUBLE,
        com.TalnoNor.Trading.util.QuickTableComparingType.INTEGER,
        com.TalnoNor.Trading.util.QuickTableComparingType.STRING,
        com.TalnoNor.Trading.util.QuickTableComparingType.DATE,
        com.TalnoNor.Trading.util.QuickTableComparingType.DOUBLE,
        com.TalnoNor.Trading.util.QuickTableComparingType.DATE,
        com.TalnoNor.Trading.util.QuickTableComparingType.DOUBLE,
        com.TalnoNor.Trading.util.QuickTableComparingType.DOUBLE,
        com.TalnoNor.Trading.util.QuickTableComparingType.DATE,
        com.TalnoNor.Trading.util.QuickTableComparingType.DATE
      };

      columns = new ColumnParams[]
      {
        new ColumnParams("panel.ClosePositionItem.Symbol", 75, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.Account", 75, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.Quantity", 75, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.ID", 75, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.Operation", 75, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.OpenTime", 75, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.OpenPrice", 75, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.CloseTime", 75, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.ClosePrice", 75, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.PNL", 75, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.OpenDate", 75, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Left, true),
        new ColumnParams("panel.ClosePositionItem.CloseDate", 75, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Left, true)
      };
    }

    public ClosedPositionModel(
      SessionSettings sessionSettings,
      ClosedPosition position) : base(
      sessionSettings)
    {
      // A null position is accepted; getValue then returns null for every fixed column and ItemId
      // returns null.
      closedPosition = position;
    }

    public override com.TalnoNor.Trading.util.QuickTableComparingType
      GetDataType(int columnIndex)
    {
      // Any index past the fixed types, such as an extra column 12 or higher, sorts as DOUBLE.
      if (columnIndex < columnDataTypes.Length)
      {
        return columnDataTypes[columnIndex];
      }
      else
      {
        return com.TalnoNor.Trading.util.QuickTableComparingType.DOUBLE;
      }
    }

    public string ItemId
    {
      get
      {
        if (closedPosition != null)
        {
          return closedPosition.ID;
        }
        else
        {
          return null;
        }
      }
    }

    public int ColumnCount()
    {
      return columns.Length;
    }

    public void addItemListener(IItemListener listener)
    {
    }

    public void removeItemListener(IItemListener listener)
    {
    }

    public object getValue(int column)
    {
      // Extra values are checked before the null test on the position, so extra columns keep
      // answering even after Dispose.
      if (column >= columns.Length && ExtraValues.ContainsKey(column))
      {
        return ExtraValues[column];
      }

      if (closedPosition == null)
      {
        return null;
      }

      switch (column)
      {
        case 0: //Symbol
          {
            return closedPosition.Symbol;
          }

        case 1: //Account
          {
            return closedPosition.Account;
          }

        case 2: //Quantity
          {
            // In lot mode the stored quantity is returned unchanged; otherwise it is multiplied by
            // the instrument's lot size, e.g. 2 lots with LotSize 100 gives 200.
            if (SessionSettings.IsQuantityInLots)
            {
              return closedPosition.Quantity;
            }
            // The instrument is looked up only when the position has a DataCache; with no cache or
            // no instrument found, the unscaled quantity is returned.
            var a = closedPosition.DataCache != null
              ? global::Charting.UserSession.Current.GetInstrumentCache()
                .GetInstrumentByTradableRoute(closedPosition.TradableId, closedPosition.RouteId)
              : null;
            if (a != null)
            {
              return closedPosition.Quantity * a.LotSize;
            }
            else
            {
              return closedPosition.Quantity;
            }
          }

        case 3: //Ticket
          int id = 0;
          // A non-numeric ID gives 0, because TryParse sets id to 0 when parsing fails.
          Int32.TryParse(closedPosition.ID, out id);
          return id;

        case 4: //Operation
          return Charting.ActiveTradeManager.GetOrderSideName(closedPosition.OperationType);

        case 5:
          // Without settings or an FDataCache the stored time is returned as is, without
          // conversion to local time.
          if (SessionSettings == null || closedPosition.FDataCache == null)
          {
            return closedPosition.OpenTime;
          }
          else
          {
            return SessionSettings.ToLocalTime(closedPosition.OpenTime, closedPosition.FDataCache);
          }

        case 6:
          return closedPosition.OpenPrice;

        case 7:
          if (SessionSettings == null || closedPosition.FDataCache == null)
          {
            return closedPosition.CloseTime;
          }
          else
          {
            return SessionSettings.ToLocalTime(closedPosition.CloseTime, closedPosition.FDataCache);
          }

        case 8:
          return closedPosition.ClosedPrice;

        case 9:
          return closedPosition.PNL;

        case 10:
          // Uses the same conversion as column 5 but keeps only the calendar date, so rows can be
          // grouped and sorted by day.
          DateTime openTime;
          if (SessionSettings == null || closedPosition.FDataCache == null)
          {
            openTime = closedPosition.OpenTime;
          }
          else
          {
            openTime = SessionSettings.ToLocalTime(closedPosition.OpenTime, closedPosition.FDataCache);
          }
          return openTime.Date;

        case 11:
          DateTime closeTime;
          if (SessionSettings == null || closedPosition.FDataCache == null)
          {
            closeTime = closedPosition.CloseTime;
          }
          else
          {
            closeTime = SessionSettings.ToLocalTime(closedPosition.CloseTime, closedPosition.FDataCache);
          }
          return closeTime.Date;
      }

      // Column numbers outside 0 to 11 that are not in ExtraValues fall through to null.
      return null;
    }

    public string getColumnLabel(int column, out object value)
    {
      // A null value gives an empty label; extra columns reach the default branch and are shown
      // with ToString.
      value = getValue(column);

      if (value == null)
      {
        return "";
      }

      switch (column)
      {
        case 0:
          return (string) value;
        case 2:
          if (closedPosition.FDataCache != null)
          {
            // Formats through LotLimits with the same IsQuantityInLots flag that decided whether
            // getValue scaled the quantity, so the text matches the number.
            return Trading.Orders.LotLimits.FormatVolume(
              global::Charting.UserSession.Current.GetInstrumentCache()
                .GetInstrumentByTradableRoute(closedPosition.TradableId, closedPosition.RouteId),
              (double) value,
              SessionSettings.IsQuantityInLots,
              ProductType.General);
          }
          else
          {
            return value.ToString();
          }

        case 4:
          // The out value is replaced by the translated side name, so callers get the localized
          // text rather than the raw name from getValue; the translation key is "general.trading."
          // followed by that name.
          value = 
            Charting.Localization2.Translate(
              "general.trading." + Charting.ActiveTradeManager.GetOrderSideName(closedPosition.OperationType));
          return value.ToString();
        case 5:
        case 7:
          // Open and close times show only the time of day, because the dates are shown in columns
          // 10 and 11.
          return ((DateTime) value).ToShortTimeString();

        case 9:
          // Shows PNL with two decimals and group separators plus a fixed USD suffix, e.g. 1234.5
          // becomes "1,234.50 USD" under an English culture.
          return (((double) value).ToString("N2") + " USD");

        case 10:
        case 11:
          return ((DateTime) value).ToShortDateString();

        default:
          return value.ToString();
      }
    }

    public ColumnParams GetColumnParams(int i)
    {
      // i must be between 0 and ColumnCount() - 1, or the array access throws.
      return columns[i];
    }

    public void Dispose()
    {
      // Only the reference is released; after this ItemId returns null and getValue returns null
      // for the fixed columns.
      closedPosition = null;
    }
  }
}
