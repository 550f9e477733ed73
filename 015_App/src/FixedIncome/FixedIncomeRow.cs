/*
 * Shows one fixed-income security as a row in a quick table. Column metadata lives in two static
 * arrays, COLUMNS and _orderingTypes, which are indexed by column number in the same order as the
 * cases in getValue. getValue returns the raw value for a column, and getColumnLabel turns that
 * value into display text, with special handling for the coupon, maturity, fractional and country
 * columns. GetCurrentInstrument maps the row's tradable id to an instrument in the session
 * instrument cache.
 */
using System;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using EnumHelper;
using FixedIncomeLookups;
using FixedIncomeModel;
using Instruments2;
using ITableItem2;
using Resources;

namespace FixedIncome
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    internal partial class FixedIncomeRow : TableItemBase, ITableItem
    {
        /// <summary>
        /// Shared by every row; the constructor reads it and then increments it, so ids follow
        /// creation order.
        /// </summary>
        private static int CURRENT_ITEM_ID = 0;

        /// <summary>
        /// Backed by the base class's SourceItemId, so the base sees the same id.
        /// </summary>
        public string ItemId {
            get { return SourceItemId; }
            private set { SourceItemId = value; }
        }

        public string TradableId
        {
            get { return Item.GetTradableId(); }
        }

        public int TradableKind
        {
            get { return Item.GetTradableKind(); }
        }

        public FixedIncomeRow(Core2.SessionSettings sessionSettings, FixedIncomeSecurity item)
            : base(sessionSettings)
        {
            // The id is read before the increment, so the first row gets "0" and the counter moves
            // to 1.
            ItemId = CURRENT_ITEM_ID.ToString();
            CURRENT_ITEM_ID++;
            Item = item;
        }

        /// <summary>
        /// Returns null when the tradable id does not parse as a long, for example "ABC" or null.
        /// Otherwise it asks the instrument cache for the best non-fixed match for that id and
        /// kind.
        /// </summary>
        public override Instrument GetCurrentInstrument()
        {
            long tradableId;
            if (!long.TryParse(TradableId, out tradableId))
            {
                return null;
            }
            var instrCache = (InstrumentCache)Core2.AppContext.AppSession().FeatureFlags.GetInstrumentCache();
            return instrCache.GetBestMatchNonFixedInstrumentByTradableId(tradableId, TradableKind);
        }

        #region
        /// <summary>
        /// Listener registration is accepted but ignored, so this row never raises item
        /// notifications.
        /// </summary>
        public void addItemListener(IItemListener listener) { }

        public void removeItemListener(IItemListener listener) { }


        public int ColumnCount()
        {
            return COLUMNS.Length;
        }

        public ColumnParams GetColumnParams(int i)
        {
            return COLUMNS[i];
        }

        #endregion



        /// <summary>
        /// Sort type per column, in the same order as COLUMNS: index 3 (coupon) sorts as a decimal,
        /// index 4 (maturity) as a date, and the rest as strings. Both arrays have ten entries and
        /// must stay aligned with getValue.
        /// </summary>
        private static readonly QuickTableComparingType[] _orderingTypes = new[]
                                                                               {
                                                                                   QuickTableComparingType.StringType,
                                                                                   QuickTableComparingType.StringType,
                                                                                   QuickTableComparingType.StringType,
                                                                                   QuickTableComparingType.DecimalType,
                                                                                   QuickTableComparingType.DateType,
                                                                                   QuickTableComparingType.StringType,
                                                                                   QuickTableComparingType.StringType,
                                                                                   QuickTableComparingType.StringType,
                                                                                   QuickTableComparingType.StringType,
                                                                                   QuickTableComparingType.StringType,
                                                                               };
        /// <summary>
        /// Throws for a column index outside 0..9, because it indexes the array directly.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return _orderingTypes[columnIndex];
        }

        /// <summary>
        /// Each entry starts with a resource key for the header and a width of 65. Only the Symbol
        /// column uses ColumnAlignment2.TICKER.
        /// </summary>
        private static readonly ColumnParams[] COLUMNS =
            new[] {   new ColumnParams("panel.FixedIncome.Symbol", 65, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.TICKER),
                new ColumnParams("panel.FixedIncome.Description", 65, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE),
                new ColumnParams("panel.FixedIncome.Issuer", 65, ColumnAlignment.LEFT, false, true, true, false, false, 0d, 30, ColumnAlignment2.NONE),
                new ColumnParams("panel.FixedIncome.CouponRatePercent", 65, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE),
                new ColumnParams("panel.FixedIncome.MaturityDate", 65, ColumnAlignment.CENTER, false, true, true, false, false, 0d, 30, ColumnAlignment2.NONE),
                new ColumnParams("panel.FixedIncome.Type", 65, ColumnAlignment.LEFT, false, true, true, false, false, 0d, 30, ColumnAlignment2.NONE),  
                new ColumnParams("panel.FixedIncome.SubType", 65, ColumnAlignment.LEFT, false, true, true, false, false, 0d, 30, ColumnAlignment2.NONE),  
                new ColumnParams("panel.FixedIncome.Fractional", 65, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE),  
                new ColumnParams("panel.FixedIncome.Country", 65, ColumnAlignment.LEFT, false, true, true, false, false, 0d, 30, ColumnAlignment2.NONE),  
                new ColumnParams("panel.FixedIncome.ISIN", 65, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.NONE),
        };

        /// <summary>
        /// Returns null when there is no security or when the column is outside 0..9.
        /// </summary>
        public object getValue(int column)
        {
            if (Item == null)
                return null;
            switch (column)
            {
                case 0:
                    return Item.GetSymbol();
                case 1:
                    return Item.GetDescription();
                case 2:
                    return Item.GetIssuer();
                case 3:
                    return Item.GetCouponRatePercent();
                case 4:
                    return Item.GetMaturityDate();
                case 5:
                    return InstrumentFormatter.Format(Item.GetInstrumentType());
                case 6:
                    return InstrumentFormatter.Format(Item.GetSubType());
                case 7:
                    return Item.GetFractional();
                case 8:
                    return Item.GetCountry();
                case 9:
                    return Item.GetIsin();
                default:
                    return null;
            }
        }
        /// <summary>
        /// The out value is always filled from getValue before the label is built, so callers get
        /// both the raw value and the text.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                // A NaN coupon shows as blank. Any other value uses float.ToString, so 4.25f
                // becomes "4.25" in the current culture.
                case 3:
                    if (!float.IsNaN(Item.GetCouponRatePercent()))
                        return Item.GetCouponRatePercent().ToString();
                    return "";
                case 4:
                    // A value that is not a DateTime, or that equals DateTime.MinValue, counts as
                    // "no maturity" and shows as blank.
                    object obj = value;
                    if (!(obj is DateTime))
                        return string.Empty;
                    DateTime date = (DateTime)obj;
                    if (!(date != DateTime.MinValue))
                        return string.Empty;
                    return date.ToShortDateString();
                case 7:
                    // Shows the fractional enum through its localized text rather than its raw
                    // name.
                    return Localizer.GetString(EnumText.GetLocalizationKey<FractionalType>(Item.GetFractional()));
                case 8:
                    string result;
                    // The country code is looked up in the name map; a code with no entry shows as
                    // blank rather than the raw code.
                    if (FixedIncomeCountries.GetNames().TryGetValue(Item.GetCountry(), out result))
                    {
                        return result;
                    }
                    return string.Empty;
            }
            // The other columns fall back to ToString, and a null value becomes empty.
            if (value != null)
                return value.ToString();
            return string.Empty;
        }
    }
}
