/*
 * Presents one universe contract record as a five-column row of a gainers/losers table. Columns
 * run, in order, instrument, change, volume, exchange and last price. Values come from getValue,
 * display text from getColumnLabel, and sort types and layout from static arrays built once. All
 * of these use the same column index. Each instance takes a sequence number as its id.
 */
using System;
using av;
using ay;
using ay.@internal;
using ay.u9;
using com.TalnoNor.Trading.util;
using App.GainersLosers;

namespace App.GainersLosers {
    public class GainersLosersItem : bix, ItemModel {
        public string ItemId 
            => itemNumber.ToString();

        /// <summary>
        /// Shared by all instances. Each constructor reads it and then increments it, so the first
        /// item's ItemId is "0" and the next is "1".
        /// </summary>
        private static long itemCounter = 0;
        private static QuickTableComparingType[] comparingTypes;
        private static QuickTableColumnParams[] columnParams;


        static GainersLosersItem() {
            // Entry i sets how column i is compared, so this order must match the cases in
            // getValue and the columnParams order.
            comparingTypes = new[] {
                QuickTableComparingType.DEFAULT,
                QuickTableComparingType.NUMERIC,
                QuickTableComparingType.NUMERIC,
                QuickTableComparingType.DEFAULT,
                QuickTableComparingType.NUMERIC
            };

            columnParams = new[] {
                new QuickTableColumnParams("general.Instrument", 40, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, RendererType.DEFAULT, true),
                new QuickTableColumnParams("Externalpanels.GainersLosersList.Item.Change", 40, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, RendererType.NUMBER, true), 
                new QuickTableColumnParams("Externalpanels.GainersLosersList.Item.Volume", 40, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, RendererType.DEFAULT, true), 
                new QuickTableColumnParams("AdditionalProperty.Exchange", 40, ColumnAlignment.LEFT, false, false, true, true, false, 0d, 30, RendererType.DEFAULT, true), 
                new QuickTableColumnParams("Externalpanels.GainersLosersList.Item.Last", 40, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, RendererType.PRICE, true),
            };
        }

        private UniverseContractDTO sourceRow;
        private long itemNumber;

        public GainersLosersItem(UniverseContractDTO contractDTO) : base(null) {
            this.itemNumber = itemCounter;
            itemCounter++;
            sourceRow = contractDTO;
        }

        public object getValue(int column) {
            switch (column) {
                case 0: return sourceRow.getInstrument();
                // A missing change or price becomes NaN, so these columns always yield a boxed
                // double, which getColumnLabel checks for.
                case 1: return sourceRow.getDailyChange() ?? Double.NaN;
                case 2: return sourceRow.getVolume();
                case 3: return sourceRow.gePrimaryExchange();
                case 4: return sourceRow.getMarketPrice() ?? Double.NaN;
                // Indexes outside 0–4 return an empty string here, while GetColumnParams and
                // GetDataType throw for them.
                default: return String.Empty;
            }
        }

        public string getColumnLabel(int column, out object value) {
            value = getValue(column);

            switch (column) {
            	case 1:
                	// Double.Equals treats NaN as equal to NaN, so this test works where == would
                	// not. "N" gives culture-formatted digits, e.g. 1234.5 becomes "1,234.50" in
                	// en-US.
                	if (!value.Equals(double.NaN)) {
                    	return ((double) value).ToString("N");
                	} else {
                    	return LocalizationHelper.GetString("general.N_A");
                	}
				case 4:
					if (!value.Equals(double.NaN)) {
						return value.ToString();
					} else {
						return LocalizationHelper.GetString("general.N_A");
					}
				default:
					return value.ToString();
			}
		}

		/// <summary>
		/// Listeners are ignored, so rows never signal changes.
		/// </summary>
		public void addItemListener(ItemListener listener){}

		public void removeItemListener(ItemListener listener){}

		public int ColumnCount() => columnParams.Length;
		public QuickTableColumnParams GetColumnParams(int i) => columnParams[i];
		public override QuickTableComparingType GetDataType(int columnIndex) => comparingTypes[columnIndex];
	}
}
