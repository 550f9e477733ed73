/*
 * Turns one trade record into a row of a sortable quick table with 37 fixed columns, plus any
 * extra columns held in extraValues and extraLabels. The Trade setter caches two assets, gyk and
 * gyl, looked up from the instrument's Exp1 and Exp2, and the label and currency helpers reuse
 * them. For each cell the table asks getValue for the raw value used in comparing and
 * getColumnLabel for display text. getColumnLabel calls getValue first and then formats the result
 * per column, often through FormatInAccountCurrency, ProfitLossAsset or DisplayAsset. The static
 * tables gyp, gyr and gys are built once and share the column index with getValue. Listeners
 * registered on the row are called through NotifyItemListeners.
 */
using System.Collections.Generic;

namespace AccountsPanel
{
    public partial class TradeGridRow : ItemBase, Contracts.IQuickTableItem, System.IDisposable, HotKeys.IQuickTableModel
    {
        /// <summary>
        /// Every assignment, including the null that Dispose sets, re-runs both asset lookups
        /// below, so gyk and gyl always match the current trade.
        /// </summary>
        public Calendar.TradeRecord Trade
        {
            get
            {
                return gyj;
            }
            set
            {
                // gyj is stored first because the lookups below read the instrument back through
                // the Trade getter.
                gyj = value;
                // gyk is the asset that the current user's DCache finds for the instrument's Exp1.
                // It is null when there is no trade, when the trade has no instrument, or when
                // DCache is null. A null trade short-circuits the condition before CurrentUser()
                // is ever called.
                gyk = gyj == null || gyj.__nf336c0eb44f336e168950616 == null || AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache == null ? null : AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n4fcb0a7929ec81e8afe2fbd6(Trade.__nf336c0eb44f336e168950616.Exp1);
                // gyl is the same lookup keyed by Exp2. Labels for columns 15, 20, 21 and 27 to
                // 29, and ProfitLossAsset, use it as the formatter and append the raw Exp2 text
                // when it is null.
                gyl = gyj == null || gyj.__nf336c0eb44f336e168950616 == null || AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache == null ? null : AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n4fcb0a7929ec81e8afe2fbd6(Trade.__nf336c0eb44f336e168950616.Exp2);

            }
        }

        /// <summary>
        /// Builds the per-row state in an order the setter relies on, and ends by assigning the
        /// trade through the property.
        /// </summary>
        public TradeGridRow(AppContext2.SessionSettings sessionSettings, Calendar.TradeRecord trade)
            : base(sessionSettings)
        {
            // gym starts true. getValue then takes crossPrice from the instrument's best-ask cross
            // price, and DisplayAsset uses the cache's __n7052c4515a6a25f9b6b656bc asset instead
            // of ProfitLossAsset.
            gym = true;
            // The listener list must exist before any addItemListener or NotifyItemListeners call.
            gyq = new List<HotKeys.IItemListener>();
            gyn = new AppContext2.__n88a560bbf3161629a2054995();
            // Assigned last and through the property, so the setter fills gyk and gyl.
            Trade = trade;
        }

        public override com.TalnoNor.Trading.cache.Account GetCurrentAccount()
        {
            // Null when no trade is set; otherwise the trade's __n7776d8fe66385814418a1066
            // account, which the currency helpers below also read.
            return Trade?.__n7776d8fe66385814418a1066;
        }

        public override Calendar.Instrument2 GetCurrentInstrument()
        {
            // Null when no trade is set; otherwise the trade's __nf336c0eb44f336e168950616
            // instrument, the same object most columns below read directly.
            return Trade?.__nf336c0eb44f336e168950616;
        }

        /// <summary>
        /// Get type of the column  
        /// So can be applied appropriate comparator
        /// </summary>
        /// <param name="columnIndex">index/number of the column which type we want to know</param>
        /// <returns>Type of the column for comparing</returns>
        public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
        {
            // gyp has 37 entries, one per fixed column. Any index from 37 upward, such as an extra
            // column, compares as Other.
            return columnIndex < gyp.Length ? gyp[columnIndex] : com.TalnoNor.Trading.util.QuickTableComparingType.Other;
        }

        public string ItemId
        {
            get
            {
                // Null when there is no trade or its id is null. Unlike column 0, the full id text
                // is returned, including any part after '-'.
                return Trade?.__n0958a5ca242aea5b27be2b64?.ToString();
            }
        }

        public int ColumnCount()
        {
            // Counts only the 37 fixed columns in gyr; extra columns served from extraValues are
            // not included.
            return gyr.Length;
        }

        public void addItemListener(HotKeys.IItemListener listener)
        {
            // Duplicate registrations are ignored, so each listener gets one updateItem per
            // notification.
            if (!gyq.Contains(listener))
            {
                gyq.Add(listener);
            }
        }

        public void removeItemListener(HotKeys.IItemListener listener)
        {
            // Removing a listener that was never registered does nothing.
            if (gyq.Contains(listener))
            {
                gyq.Remove(listener);
            }
        }

        public void NotifyItemListeners()
        {
            // Calls listeners in registration order and reads Count again on every pass.
            for (int i = 0; i < gyq.Count; i++)
            {
                gyq[i].updateItem(this);
            }
        }

        /// <summary>
        /// Returns the raw value of a cell, used for comparing; getColumnLabel turns it into text.
        /// A column past the fixed ones is served from extraValues only when its key exists.
        /// Otherwise a missing trade gives null, and an unknown column reaches the default branch
        /// and also gives null.
        /// </summary>
        public virtual object getValue(int column)
        {
            if (column >= gyr.Length && extraValues.ContainsKey(column))
            {
                return extraValues[column];
            }
            if (Trade == null)
            {
                return null;
            }
            Calendar.Instrument2 instrument = null;
            // crossPrice is the factor that the money columns multiply by. With no instrument, or
            // with gym false, it is the trade's own __n0d3879e8f3abfc05880431d5. Otherwise it is
            // the BEST_ASK cross price from the instrument's DataCache. It is computed once per
            // call before the switch, even for columns that never use it.
            double crossPrice = Trade.__nf336c0eb44f336e168950616 == null || !gym ? (double)Trade.__n0d3879e8f3abfc05880431d5 :
                ((Calendar.__n0ce9f1bb822788dcca55e969)Trade.__nf336c0eb44f336e168950616).DataCache.__n8ab96ee93b28a8d6f429de0e.GetCrossPrice(Trade.__nf336c0eb44f336e168950616, Calendar.PriceType.BEST_ASK);

            switch (column)
            {
                case 0:
                    // Column 0 parses the part of the id before the first '-': "1234-5" gives
                    // 1234. Text that does not parse leaves id at 0, because TryParse writes 0 on
                    // failure.
                    int id;
                    int.TryParse(Trade.__n0958a5ca242aea5b27be2b64.Split(new char[] { '-' })[0], out id);
                    return id;
                case 1:
                    return Trade.__n68c1693a3a96014952bda0cb;
                case 2:
                    // The instrument's display name is used when the instrument is known.
                    // Otherwise __nc10f11dc7c9b315de62c7af6 is used when it is non-empty, and
                    // __n0891f75ab759097e5a62e2d0 when it is not.
                    if (Trade.__nf336c0eb44f336e168950616 != null)
                    {
                        return Trade.__nf336c0eb44f336e168950616.DisplayName;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(Trade.__nc10f11dc7c9b315de62c7af6))
                        {
                            return Trade.__nc10f11dc7c9b315de62c7af6;
                        }
                        else
                        {
                            return Trade.__n0891f75ab759097e5a62e2d0;
                        }
                    }
                case 3:
                    {
                        // Looks up the account by the string form of __n2ab18202ae125dad697dabcf
                        // in the trade's DataCache. A miss yields an empty string rather than
                        // null, so the column still sorts as text.
                        com.TalnoNor.Trading.cache.Account account = ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)Trade).DataCache.__n3d81d068e3257c14fb59f8d2().__n6add634bebbca2dfd4810b44(Trade.__n2ab18202ae125dad697dabcf.ToString());
                        return account == null ? "" : account.ToString();
                    }
                case 4:
                    // Side 10000 shows the localized Buy text and 10001 the Sell text. Any other
                    // side value goes to the localization helper __n8f87332dafaa5e857e416f7c.
                    if (Trade.__n7ee6e531f5edc2966ac3d6a1 == 10000) return Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.watchlist.Buy", DateFormatter.__ncdc5944de0b5e10a735c4cdf);
                    if (Trade.__n7ee6e531f5edc2966ac3d6a1 == 10001) return Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.watchlist.Sell", DateFormatter.__ncdc5944de0b5e10a735c4cdf);
                    return Localization.__n0bf6d335e1f3f8dfaf516803.__n8f87332dafaa5e857e416f7c(Trade.__n7ee6e531f5edc2966ac3d6a1);
                case 5:
                    // The amount is signed by side: 10000 keeps it positive and every other side
                    // makes it negative. The lot size multiplies it unless
                    // DateFormatter.__n19a550423512f3220f3ffab1() is true or there is no
                    // instrument. For example, 2 with lot size 100 on side 10001 gives -200.
                    int digit = Trade.__n7ee6e531f5edc2966ac3d6a1 == 10000 ? 1 : -1;
                    return (DateFormatter.__n19a550423512f3220f3ffab1() || Trade.__nf336c0eb44f336e168950616 == null ? Trade.__nb7adcb254f11f797f8b3bcd6
                        : Trade.__nb7adcb254f11f797f8b3bcd6 * Trade.__nf336c0eb44f336e168950616.LotSize) * digit;
                case 6:
                    // The Price value passes through Utils.__n40283d4d4c0cfb13fd7f0779 with 0.
                    // getColumnLabel later casts this result to double for formatting.
                    return com.TalnoNor.Trading.util.Utils.__n40283d4d4c0cfb13fd7f0779(Trade.__n28d3e54eac3a40a6eb5beca3, 0);
                case 7:
                    // The commission is converted by crossPrice (see CalculateCommission) and
                    // truncated to DisplayAsset's precision. With no DisplayAsset, the untruncated
                    // double is returned.
                    var pl = CalculateCommission(crossPrice);
                    return DisplayAsset?.TruncatePrice(pl) ?? pl;
                case 8:
                    // The realized figure is __n273e887dfa6aec42ce1d5602 times crossPrice,
                    // multiplied in decimal and then converted to double. For example, 50 at a
                    // cross of 1.2 gives 60.
                    var realizedPl = (double)(Trade.__n273e887dfa6aec42ce1d5602 * (decimal)crossPrice);
                    return DisplayAsset?.TruncatePrice(realizedPl) ?? realizedPl;
                case 9:
                    // Columns 9 and 10 return the same formatted __n81a45d805e05f83160c284ff. The
                    // formatter uses the current user's DCache when __n9da5bb750a8199ca7dc13853 is
                    // set, and the trade's own DataCache otherwise. getColumnLabel casts column
                    // 9's value to DateTime.
                    return DateFormatter.__n0c231d86fdd684fd7a8c3817(Trade.__n81a45d805e05f83160c284ff, AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853 != null ? AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache : ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)Trade).DataCache);
                case 10:
                    return DateFormatter.__n0c231d86fdd684fd7a8c3817(Trade.__n81a45d805e05f83160c284ff, AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853 != null ? AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache : ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)Trade).DataCache);
                // ExtID (11) and ExternalTradeNo (31) both read __n97b7eb9067df5dcf02db8b59.
                case 11:
                case 31:
                    return Trade.__n97b7eb9067df5dcf02db8b59;
                case 12:
                    return Trade.__ncfd4c4b66c6b5ad1378eddf0;
                case 13:
                    // Looks up the route by __nd2dcf67b67ece8e25b693ae4 and shows its name, or the
                    // raw id text when no route matches.
                    var route = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n51702b6ec81595b96701775c().__n818449bd7e3af35ccc695cdb(Trade.__nd2dcf67b67ece8e25b693ae4);
                    if (route == null)
                    {
                        return Trade.__nd2dcf67b67ece8e25b693ae4.ToString();
                    }
                    else
                    {
                        return route.Name;
                    }
                case 14:
                    return Trade.__n1be1771deb6735d1b6cbebf7;
                case 15:
                    // The PurchasePrice value is the trade volume converted by crossPrice and
                    // truncated the same way as column 7.
                    var tradePl = CalculateVolume(crossPrice);
                    return DisplayAsset?.TruncatePrice(tradePl) ?? tradePl;
                case 16:
                    // The ?? covers both a missing instrument and a null TradingExchange, falling
                    // back to the trade's __n7d11251378fb91713bb1411c.
                    return Trade.__nf336c0eb44f336e168950616?.TradingExchange ?? Trade.__n7d11251378fb91713bb1411c;
                case 17:
                    // A zero value gives empty text instead of going through OrderFormatter.
                    if (Trade.__n4592f984f14e1ac8155aca57 != 0)
                    {
                        return Calendar.OrderFormatter.__nd3c38f4e40cef7778ec2251f(Trade.__n4592f984f14e1ac8155aca57);
                    }
                    return "";
                case 18:
                    // The type text needs both the instrument and the trade's DataCache; without
                    // them the text is empty.
                    if (Trade != null && Trade.__nf336c0eb44f336e168950616 != null && ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)Trade).DataCache != null)
                    {
                        return com.TalnoNor.Trading.util.Utils.__nc000bd0fc2e43628722e75ed(Trade.__nf336c0eb44f336e168950616, DateFormatter);
                    }
                    return "";
                case 19:
                    // Net is CalculateNet times a factor picked by the
                    // FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY check.
                    // True picks __n0d3879e8f3abfc05880431d5 and false picks crossPrice. With a
                    // net of 10, a field of 1.1 and a cross of 1.2, the result is 11 or 12.
                    var net = (double)(CalculateNet(Trade) * (AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nb961f9c3f98c7ace7eb4e4cb(
                        "FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY", (com.TalnoNor.Trading.cache.Account)null) ? Trade.__n0d3879e8f3abfc05880431d5 : (decimal)crossPrice));
                    return DisplayAsset?.TruncatePrice(net) ?? net;
                case 20:
                    // Bought (20) and Sold (21) mirror each other by side. For side 10000, column
                    // 20 holds the plain amount, multiplied by the lot size only for Perunit
                    // quoting. For other sides it holds amount times the Price field times either
                    // the lot size (Perunit) or IPosition.__nbd4a506b826e5eee2a061304 of the
                    // instrument. For example, amount 2 with lot size 100, Perunit quoting and
                    // side 10000 gives 200.
                    instrument = Trade.__nf336c0eb44f336e168950616;
                    if (instrument != null)
                    {
                        if (Trade.__n7ee6e531f5edc2966ac3d6a1 == 10000)
                        {
                            return Trade.__nb7adcb254f11f797f8b3bcd6 * (instrument.QuotingType == com.TalnoNor.Trading.cache.QuotingType.Perunit ? instrument.LotSize : 1);
                        }
                        return Trade.__nb7adcb254f11f797f8b3bcd6 * Trade.__n28d3e54eac3a40a6eb5beca3 *
                            (instrument.QuotingType == com.TalnoNor.Trading.cache.QuotingType.Perunit ? instrument.LotSize :
                            Calendar.IPosition.__nbd4a506b826e5eee2a061304(instrument));
                    }
                    else if (Trade != null)
                    {
                        // Without an instrument, the trade's nullable
                        // __n3d0d430a91d920426f68928f() supplies the number, and 0.0 is returned
                        // when it has no value.
                        if (Trade.__n3d0d430a91d920426f68928f().HasValue)
                            return (double)Trade.__n3d0d430a91d920426f68928f().Value;
                    }

                    return 0.0;
                case 21:
                    // Uses the same formulas as column 20 with the sides swapped: side 10000 gets
                    // the priced product here, and every other side gets the plain amount.
                    instrument = Trade.__nf336c0eb44f336e168950616;
                    if (instrument != null)
                    {
                        if (Trade.__n7ee6e531f5edc2966ac3d6a1 == 10000)
                        {
                            return Trade.__nb7adcb254f11f797f8b3bcd6 * Trade.__n28d3e54eac3a40a6eb5beca3 *
                                (instrument.QuotingType == com.TalnoNor.Trading.cache.QuotingType.Perunit ? instrument.LotSize :
                                Calendar.IPosition.__nbd4a506b826e5eee2a061304(instrument));
                        }
                        return Trade.__nb7adcb254f11f797f8b3bcd6 * (instrument.QuotingType == com.TalnoNor.Trading.cache.QuotingType.Perunit ? instrument.LotSize : 1);
                    }
                    else if (Trade != null)
                    {
                        // Without an instrument, the nullable __n8bf5c1672fde83fdab644ae6() is
                        // used, or 0.0 when it has no value.
                        if (Trade.__n8bf5c1672fde83fdab644ae6().HasValue)
                            return (double)Trade.__n8bf5c1672fde83fdab644ae6().Value;
                    }

                    return 0.0;
                case 22:
                    // Rebates are __nd7eae557e378499ac8d9cf71 times crossPrice, computed in double
                    // arithmetic rather than decimal.
                    var tdCost = Trade.__nd7eae557e378499ac8d9cf71 * crossPrice;
                    return DisplayAsset?.TruncatePrice(tdCost) ?? tdCost;
                case 23:
                    // Only positive values pass. Zero or a negative value gives 0.0, which
                    // getColumnLabel shows as empty text.
                    if (Trade != null && Trade.__nd5fe302ad85c937819bc625f() > 0)
                    {
                        return Trade.__nd5fe302ad85c937819bc625f();
                    }
                    return 0.0;
                case 24:
                    var expired = System.DateTime.MinValue;
                    // TBills and Bonds use MaturityDate, and every other instrument type uses
                    // ExpDateReal. With no instrument the date stays at DateTime.MinValue.
                    if (Trade != null && Trade.__nf336c0eb44f336e168950616 != null)
                    {
                        expired = Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.TBills
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.Bonds
                            ? Trade.__nf336c0eb44f336e168950616.MaturityDate : Trade.__nf336c0eb44f336e168950616.ExpDateReal;
                    }
                    // A MinValue date is returned as a bare DateTime so that getColumnLabel can
                    // recognise it and print nothing.
                    if (expired != System.DateTime.MinValue)
                    {
                        return DateFormatter.__n0c231d86fdd684fd7a8c3817(expired, ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)Trade).DataCache);
                    }
                    return System.DateTime.MinValue;
                case 25:
                    if (Trade == null)
                    {
                        return "";
                    }
                    return Trade.__n55d0d631ee80ebab6641dbbe();
                case 26:
                    int tradeId;
                    // Column 26 parses the leading number of __n0d2aeaa4c14cf8b1c72ee634 when that
                    // text is non-empty, and of the trade id otherwise. A parse failure gives 0.
                    if (string.IsNullOrEmpty(Trade.__n0d2aeaa4c14cf8b1c72ee634))
                    {
                        int.TryParse(Trade.__n0958a5ca242aea5b27be2b64.Split(new char[] { '-' })[0], out tradeId);
                    }
                    else
                    {
                        int.TryParse(Trade.__n0d2aeaa4c14cf8b1c72ee634.Split(new char[] { '-' })[0], out tradeId);
                    }
                    return tradeId;
                case 27:
                    // Column 27 shows __n7e7e6ad16d5a67aa3fe705fa negated.
                    return -Trade.__n7e7e6ad16d5a67aa3fe705fa;
                case 28:
                    return Trade.__n3ce7f7c1a033c9eb9b277dcf;
                case 29:
                    // Column 29 is __n3ce7f7c1a033c9eb9b277dcf minus __n7e7e6ad16d5a67aa3fe705fa
                    // plus __nba370fe86b2ec9e90fc2c4b0. With 100, 5 and 2 the result is 97.
                    return Trade != null ? (double)(Trade.__n3ce7f7c1a033c9eb9b277dcf - Trade.__n7e7e6ad16d5a67aa3fe705fa + (decimal)Trade.__nba370fe86b2ec9e90fc2c4b0) : 0.0;
                case 30:
                    if (Trade.__nf336c0eb44f336e168950616 != null)
                    {
                        // Formats __n03edf7b580e819c67cc4b68d through NumberFormat for the
                        // instrument; without an instrument the text is empty.
                        return Calendar.NumberFormat.__naad36e8fa32a165bdab91389(Trade.__nf336c0eb44f336e168950616, Trade.__n03edf7b580e819c67cc4b68d);
                    }
                    return "";
                case 32:
                    // The cost base is the volume minus CalculateCommission. Because that method
                    // returns the commission negated, the commission is effectively added: a
                    // volume of 1000 and a commission of 3 at cross 1 give 1003. Unlike columns 7
                    // and 15, the result is not truncated.
                    return CalculateVolume(crossPrice) - CalculateCommission(crossPrice);
                // Columns 33 and 35 always return empty text.
                case 33:
                    return "";
                case 34:
                    return Trade.__n5a0f21c91ffd806dbbe89461();
                case 35:
                    return "";
                case 36:
                    return Trade.__nf5490b024b738f63f5cbc3d1();
                // Any other column number, including an extra column with no extraValues entry,
                // gives null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns __n273e887dfa6aec42ce1d5602 minus the commission __n0a131c5454b35d161ffd3530
        /// plus __nba370fe86b2ec9e90fc2c4b0, in decimal, or zero for a null trade. For example, 50
        /// - 3 + 1.5 gives 48.5. No cross price is applied here, so callers multiply the result
        /// themselves.
        /// </summary>
        private static decimal CalculateNet(Calendar.TradeRecord trade)
        {
            return trade != null ? trade.__n273e887dfa6aec42ce1d5602 - trade.__n0a131c5454b35d161ffd3530 + (decimal)trade.__nba370fe86b2ec9e90fc2c4b0 : decimal.Zero;
        }

        /// <summary>
        /// Chooses among three formulas. With an instrument: Price field times amount times lot
        /// size times IPosition.__nbd4a506b826e5eee2a061304, then times crossPrice. Without one but
        /// with a positive __n160e9b849a56867091b66cb4: that value times crossPrice. Otherwise:
        /// Price times amount times crossPrice. For example, 1.25 × 2 × 100 × 1 at cross 1 gives
        /// 250.
        /// </summary>
        private double CalculateVolume(double crossPrice)
        {
            var instrument = Trade.__nf336c0eb44f336e168950616;
            if (instrument != null)
            {
                return (double)(Trade.__n28d3e54eac3a40a6eb5beca3 * Trade.__nb7adcb254f11f797f8b3bcd6 * instrument.LotSize
                    * Calendar.IPosition.__nbd4a506b826e5eee2a061304(instrument)) * crossPrice;
            }
            if (Trade.__n160e9b849a56867091b66cb4 > 0)
            {
                return Trade.__n160e9b849a56867091b66cb4 * crossPrice;
            }
            return (double)(Trade.__n28d3e54eac3a40a6eb5beca3 * Trade.__nb7adcb254f11f797f8b3bcd6) * crossPrice;
        }

        private double CalculateCommission(double crossPrice)
        {
            // decimal.MaxValue marks a commission that is not available. It is returned without
            // sign or conversion, and getColumnLabel shows the N_A text for it in column 7.
            if (Trade.__n0a131c5454b35d161ffd3530 == decimal.MaxValue)
            {
                return (double)Trade.__n0a131c5454b35d161ffd3530;
            }
            // The commission is a cost, so it is negated: 3.5 at a cross of 2 gives -7.
            return -(double)(Trade.__n0a131c5454b35d161ffd3530 * (decimal)crossPrice);
        }

        /// <summary>
        /// Produces the display text of a cell and returns the raw value through value. Extra
        /// columns take their text from extraLabels and their value from extraValues. With no trade
        /// the text is empty and value is null. Every other column fills value through getValue and
        /// then formats it; a column without a branch below uses value.ToString(), or empty text
        /// when value is null.
        /// </summary>
        public virtual string getColumnLabel(int column, out object value)
        {
            if (column >= gyr.Length && extraLabels.ContainsKey(column))
            {
                value = extraValues[column];
                return extraLabels[column];
            }
            if (Trade == null)
            {
                value = null;
                return "";
            }
            // getValue runs before the per-column branches because they cast value to the type
            // getValue returns for that column.
            value = getValue(column);
            if (column == 0)
            {
                // Column 0 compares on the parsed integer but displays the full id string, suffix
                // included.
                return Trade.__n0958a5ca242aea5b27be2b64;
            }
            if (column == 5)
            {
                // The amount is rebuilt here as in getValue but without the side sign, so the text
                // carries no minus sign even though value does.
                var amount = DateFormatter.__n19a550423512f3220f3ffab1() || Trade.__nf336c0eb44f336e168950616 == null ? Trade.__nb7adcb254f11f797f8b3bcd6
                        : Trade.__nb7adcb254f11f797f8b3bcd6 * Trade.__nf336c0eb44f336e168950616.LotSize;
                // With FDataCache present, the amount is formatted for the instrument and
                // __n03edf7b580e819c67cc4b68d; otherwise plain ToString is used.
                if (((com.TalnoNor.Trading.cache.DataCacheBusinessObject)Trade).FDataCache != null)
                {
                    return ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)Trade).FDataCache.__n177c2ccbe72c56f5c7c290ab(Trade.__nf336c0eb44f336e168950616, amount, DateFormatter.__n19a550423512f3220f3ffab1(), Trade.__n03edf7b580e819c67cc4b68d);
                }
                else
                {
                    return amount.ToString();
                }
            }
            if (column == 6) // Price
            {
                // A NaN price shows nothing. Otherwise the instrument's price precision is used,
                // or plain ToString when there is no instrument.
                if (double.IsNaN(Trade.__n28d3e54eac3a40a6eb5beca3))
                {
                    return string.Empty;
                }
                else
                {
                    var instrument = Trade.__nf336c0eb44f336e168950616;
                    if (instrument != null)
                        return instrument.formatPricePrecision((double)value);
                    else
                    {
                        return value.ToString();
                    }
                }
            }
            if (column == 7) // Commission
            {
                // The decimal.MaxValue marker shows the N_A text. Otherwise the negated commission
                // is multiplied by __n0d3879e8f3abfc05880431d5, so the text uses that field even
                // though value used crossPrice.
                if (Trade.__n0a131c5454b35d161ffd3530 == decimal.MaxValue)
                {
                    return  Localization.Localizer.__n8d65d341c7c2363f50df522e("general.N_A");
                }
                return FormatInAccountCurrency((double)(-Trade.__n0a131c5454b35d161ffd3530 * Trade.__n0d3879e8f3abfc05880431d5));
            }
            if (column == 8) // RealizedProfitLoss
            {
                // A value of double.MaxValue shows N_A. Otherwise the text comes from
                // __n273e887dfa6aec42ce1d5602 times __n0d3879e8f3abfc05880431d5, not from value.
                if ((double)value == double.MaxValue)
                {
                    return Localization.Localizer.__n8d65d341c7c2363f50df522e("general.N_A");
                }
                return FormatInAccountCurrency((double)(Trade.__n273e887dfa6aec42ce1d5602 * Trade.__n0d3879e8f3abfc05880431d5));
            }
            if (column == 9) // Time
            {
                // value is a DateTime here, and only its time part is shown.
                return ((System.DateTime)value).ToLongTimeString();
            }
            if (column == 14)
            {
                var price = (double)value;
                // Both -1.0 and 0.0 show empty text.
                if (price == -1.0 || price == 0.0)
                {
                    return "";
                }
                var instrument = Trade.__nf336c0eb44f336e168950616;
                if (instrument != null)
                    return instrument.formatPrice(price, true);
                else
                {
                    return value.ToString();
                }
            }
            if (column == 15) // PurchasePrice
            {
                // PurchasePrice needs the trade's account; without one the text is empty. Take a
                // MarginOptions account with an instrument, where the context's
                // __nda3550863e4d923591d45535() is null or the account cache's
                // __nb0d86294ef84a58da636c9cb() differs from its __n9da5bb750a8199ca7dc13853.
                // There the volume is left unconverted (crossPrice 1) and formatted with gyl, or
                // shown as value plus Exp2. Every other case formats the volume times
                // __n0d3879e8f3abfc05880431d5 with the account.
                if (Trade != null && Trade.__n7776d8fe66385814418a1066 != null)
                {
                    if (Trade.__n7776d8fe66385814418a1066.AccountType == com.TalnoNor.Trading.cache.AccountType.MarginOptions && Trade.__nf336c0eb44f336e168950616 != null)
                    {
                        if (AppContext2.AppContext.__nda3550863e4d923591d45535() == null ||
                            ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)Trade.__n7776d8fe66385814418a1066).DataCache.__nb0d86294ef84a58da636c9cb()
                            != ((AppContext2.AppContext)AppContext2.AppContext.__nda3550863e4d923591d45535()).__n9da5bb750a8199ca7dc13853)
                        {
                            if (gyl == null)
                            {
                                return value.ToString() + " " + Trade.__nf336c0eb44f336e168950616.Exp2;
                            }
                            else
                            {
                                return gyl.formatPrice(CalculateVolume(1));
                            }
                        }
                    }
                    return Trade.__n7776d8fe66385814418a1066.formatTruncatePrice(CalculateVolume((double)Trade.__n0d3879e8f3abfc05880431d5));
                }
                return "";
            }
            if (column == 19) // Net
            {
                // A value of double.MaxValue shows N_A. Otherwise the text is CalculateNet times
                // __n0d3879e8f3abfc05880431d5, whichever factor getValue chose.
                if ((double)value == double.MaxValue)
                {
                    return Localization.Localizer.__n8d65d341c7c2363f50df522e("general.N_A");
                }
                return FormatInAccountCurrency((double)(CalculateNet(Trade) * Trade.__n0d3879e8f3abfc05880431d5));
            }
            if (column == 20)
            {
                // Bought text for side 10000 depends on the instrument type. The listed futures
                // and option types get the contract word, Spreadbet gets the bet word, CFD and
                // SpreadbetSyn get the instrument name, and Securities gets the securities word.
                // Any other type is formatted with gyk, or shown as value plus Exp1. Other sides
                // hold the priced figure, which gyl formats.
                if (Trade != null && Trade.__nf336c0eb44f336e168950616 != null)
                {
                    if (Trade.__n7ee6e531f5edc2966ac3d6a1 == 10000)
                    {
                        if (Trade.__nf336c0eb44f336e168950616.isFutureOrOption()
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.Options
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.LFX
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.Warrant
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.SyntheticBetOption
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.SyntheticBetContract)
                            return value.ToString() + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("Instrument.Futures.contract", DateFormatter.__ncdc5944de0b5e10a735c4cdf);


                        if (Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.Spreadbet)
                            return value.ToString() + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("Instrument.Spreadbet.bet", DateFormatter.__ncdc5944de0b5e10a735c4cdf);

                        if (Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.CFD || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.SpreadbetSyn)
                            return value.ToString() + " " + Trade.__nf336c0eb44f336e168950616.DisplayName;

                        if (Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.Securities)
                            return value.ToString() + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("Instrument.Corporate.Securities");

                        if (gyk == null)
                        {
                            return value.ToString() + " " + Trade.__nf336c0eb44f336e168950616.Exp1;
                        }
                        return gyk.formatTruncatePrice((double)value);
                    }
                    if (gyl == null)
                    {
                        return value.ToString() + " " + Trade.__nf336c0eb44f336e168950616.Exp2;
                    }
                    return gyl.formatTruncatePrice((double)value);
                }
                // With no instrument, the trade's own __n6b6cb430992d782ee4b6aced() text is used
                // when it is non-empty.
                if (Trade != null && !string.IsNullOrEmpty(Trade.__n6b6cb430992d782ee4b6aced()))
                {
                    return Trade.__n6b6cb430992d782ee4b6aced();
                }
                return value.ToString();
            }
            if (column == 21)
            {
                // Sold text mirrors Bought: side 10000 is the priced figure formatted with gyl,
                // and other sides get the per-type unit words used in column 20.
                if (Trade != null && Trade.__nf336c0eb44f336e168950616 != null)
                {
                    if (Trade.__n7ee6e531f5edc2966ac3d6a1 == 10000)
                    {
                        if (gyl == null)
                        {
                            return value.ToString() + " " + Trade.__nf336c0eb44f336e168950616.Exp2;
                        }
                        return gyl.formatTruncatePrice((double)value);
                    }
                    else
                    {
                        if (Trade.__nf336c0eb44f336e168950616.isFutureOrOption()
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.Options
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.LFX
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.Warrant
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.SyntheticBetOption
                            || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.SyntheticBetContract)
                            return value.ToString() + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("Instrument.Futures.contract", DateFormatter.__ncdc5944de0b5e10a735c4cdf);

                        if (Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.Spreadbet)
                            return value.ToString() + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("Instrument.Spreadbet.bet", DateFormatter.__ncdc5944de0b5e10a735c4cdf);

                        if (Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.CFD || Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.SpreadbetSyn)
                            return value.ToString() + " " + Trade.__nf336c0eb44f336e168950616.DisplayName;

                        if (Trade.__nf336c0eb44f336e168950616.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.Securities)
                            return value.ToString() + " " + Localization.Localizer.__n8d65d341c7c2363f50df522e("Instrument.Corporate.Securities");

                        if (gyk == null)
                        {
                            return value.ToString() + " " + Trade.__nf336c0eb44f336e168950616.Exp1;
                        }
                        return gyk.formatTruncatePrice((double)value);
                    }
                    
                }
                // With no instrument, the trade's own __nae301c1ffbc43fe0660ac7d6() text is used
                // when it is non-empty.
                if (Trade != null && !string.IsNullOrEmpty(Trade.__nae301c1ffbc43fe0660ac7d6()))
                {
                    return Trade.__nae301c1ffbc43fe0660ac7d6();
                }
                return value.ToString();
            }
            if (column == 22)
            {
                // The rebates text multiplies by __n0d3879e8f3abfc05880431d5, not by crossPrice,
                // before formatting in account currency.
                return FormatInAccountCurrency(Trade.__nd7eae557e378499ac8d9cf71 * (double)Trade.__n0d3879e8f3abfc05880431d5);
            }
            if (column == 23)
            {
                // Only positive strike values are shown, using the instrument's price format when
                // the instrument is known.
                if ((double)value > 0)
                {
                    if (Trade != null && Trade.__nf336c0eb44f336e168950616 != null)
                    {
                        return Trade.__nf336c0eb44f336e168950616.formatPrice((double)value, true);
                    }
                    return value.ToString();
                }
                return "";
            }
            if (column == 24)
            {
                // MinValue from getValue shows empty text; any other date is shown as a short
                // date.
                if ((System.DateTime)value != System.DateTime.MinValue)
                {
                    return ((System.DateTime)value).ToShortDateString();
                }
                return "";
            }
            if (column == 26)
            {
                // Column 26 displays the full __n0d2aeaa4c14cf8b1c72ee634 text, falling back to
                // the trade id, then to empty text.
                return Trade.__n0d2aeaa4c14cf8b1c72ee634 ??
                    Trade.__n0958a5ca242aea5b27be2b64 ??
					string.Empty;
            }
            if (column == 27 || column == 28 || column == 29)
            {
                // All three of these columns get a double from getValue.
                var price = (double)value;

                if (column == 27)
                {
                    // Column 27 prefers the asset that the instrument's DataCache finds for
                    // __n84482f9427aad424ebf8ca4b.__n5137ec7981b5218724e7f4b8. When that lookup
                    // misses, it prints the plain number and does not fall through to gyl.
                    if (Trade.__n84482f9427aad424ebf8ca4b != null && Trade.__n84482f9427aad424ebf8ca4b.__n5137ec7981b5218724e7f4b8 != null)
                    {
                        var quotingAsset = Trade.__nf336c0eb44f336e168950616 != null ? ((Calendar.__n0ce9f1bb822788dcca55e969)Trade.__nf336c0eb44f336e168950616).DataCache.__n4ef7acf682999116b17e20ff(Trade.__n84482f9427aad424ebf8ca4b.__n5137ec7981b5218724e7f4b8.Value) : null;
                        if (quotingAsset != null)
                        {
                            return quotingAsset.formatPrice(price);
                        }
                        else
                        {
                            return price.ToString();
                        }
                    }
                }

                // The remaining cases use gyl, or show value plus Exp2. Without an instrument the
                // N2 pattern is used; for 1234.5 that gives "1,234.50" in an en-US culture.
                var instrument = GetCurrentInstrument();
                if (instrument != null)
                {
                    if (gyl == null)
                    {
                        return value.ToString() + " " + Trade.__nf336c0eb44f336e168950616.Exp2;
                    }
                    return gyl.formatPrice(price);
                }
                return string.Format("{0:N2}", value);
            }
            if (column == 32)
            {
                // The cost base text formats the value exactly as computed, with crossPrice
                // already applied.
                return FormatInAccountCurrency((double)value);
            }
            if (value != null)
            {
                return value.ToString();
            }
            return "";
        }

        /// <summary>
        /// Formats an already converted number with an asset chosen as in ProfitLossAsset. One case
        /// differs: a MarginOptions account with an instrument, under the missing or mismatched
        /// context condition, uses the asset of the balance named by
        /// CommissionPlan.GetTargetCurrency for the instrument and side. With no asset at all, the
        /// number gets two decimals with group separators.
        /// </summary>
        private string FormatInAccountCurrency(double valueCrossPr)
        {
            var account = Trade.__n7776d8fe66385814418a1066;
            var baseCurrency = ProfitLossAsset;
            if (account != null && account.AccountType == com.TalnoNor.Trading.cache.AccountType.MarginOptions)
            {

                if (AppContext2.AppContext.__nda3550863e4d923591d45535() == null ||
                ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)account).DataCache.__nb0d86294ef84a58da636c9cb() != ((AppContext2.AppContext)AppContext2.AppContext.__nda3550863e4d923591d45535()).__n9da5bb750a8199ca7dc13853)
                {
                    if (Trade.__nf336c0eb44f336e168950616 != null)
                    {
                        // 0x2710 equals 10000, the side value that getValue labels Buy.
                        baseCurrency = Trade.__n7776d8fe66385814418a1066.GetAssetBalanceByName(com.TalnoNor.Trading.cache.Comissions.CommissionPlan.GetTargetCurrency(account, Trade.__nf336c0eb44f336e168950616, Trade.__n7ee6e531f5edc2966ac3d6a1 == 0x2710)).Asset;
                        if (baseCurrency == null)
                        {
                            return string.Format("{0:N2}", valueCrossPr);
                        }
                        return baseCurrency.formatTruncatePrice(valueCrossPr);
                    }
                }
            }
            if (baseCurrency != null)
            {
                return baseCurrency.formatTruncatePrice(valueCrossPr);
            }
            return string.Format("{0:N2}", valueCrossPr);
        }

        /// <summary>
        /// To show it at the beginning of the NetPL column to suggest for the trader which currency is used
        /// </summary>
        public string AssetName
        {
            get
            {
                // Null when ProfitLossAsset finds no asset.
                var asset = ProfitLossAsset;
                return asset?.Name;
            }
        }

        /// <summary>
        /// to display in the title of the 'Net_PL'(NEW_TRADES_LOSS) column which currency used for PL calculating in.
        /// </summary>
        private com.TalnoNor.Trading.cache.Asset ProfitLossAsset
        {
            get
            {
                // Reads Trade directly, so a trade must be set. A MarginOptions account under the
                // same context condition as FormatInAccountCurrency returns gyl, or a fresh Exp2
                // lookup when gyl is null. All other accounts return the default balance's asset
                // or null, and no account gives null.
                var account = Trade.__n7776d8fe66385814418a1066;
                com.TalnoNor.Trading.cache.Asset baseCurrency = null;

                if (account != null)
                {
                    if (account.AccountType == com.TalnoNor.Trading.cache.AccountType.MarginOptions)
                    {
                        if (AppContext2.AppContext.__nda3550863e4d923591d45535() == null ||
                            ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)account).DataCache.__nb0d86294ef84a58da636c9cb()
                            != ((AppContext2.AppContext)AppContext2.AppContext.__nda3550863e4d923591d45535()).__n9da5bb750a8199ca7dc13853)
                        {
                            if (Trade.__nf336c0eb44f336e168950616 != null)
                            {
                                if (gyl == null)
                                {
                                    return AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853?.DCache?.__n4fcb0a7929ec81e8afe2fbd6(Trade.__nf336c0eb44f336e168950616.Exp2);
                                }
                                return gyl;
                            }
                        }
                    }
                    baseCurrency = account.assetBalanceDefault?.Asset;
                }


                return baseCurrency;
            }
        }

        public com.TalnoNor.Trading.cache.Asset DisplayAsset
        {
            get
            {
                // With gym true, the asset is looked up by the cache's
                // __n7052c4515a6a25f9b6b656bc; otherwise ProfitLossAsset is used. getValue
                // truncates columns 7, 8, 15, 19 and 22 with this asset.
                return gym ? AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n4fcb0a7929ec81e8afe2fbd6(AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n7052c4515a6a25f9b6b656bc) : ProfitLossAsset;
            }
        }

        /// <summary>
        /// add quote asset name on formatting depending on the report column.
        /// 
        /// as of this moment trader simply wants to see what currency is used in NetPL, so we should add some 
        /// label to total NetPL results
        /// </summary>
        /// <param name="result">truncated PLNet value</param>
        /// <param name="column">supposed to be NetPL column by default</param>
        /// <returns>Net PL value label to display</returns>
        public override string FormatTotal(double result, int column)
        {
            // For columns 7, 8, 15, 19 and 22, the asset returned by gyo formats the total. Since
            // ?? binds looser than +, a null gyo or null asset gives the base text, a space and
            // the cache's __n7052c4515a6a25f9b6b656bc. Other columns use only the base format.
            return column == 7 || column == 8 || column == 15 || column == 19 || column == 22 ? gyo?.Invoke()?.formatTruncatePrice(result) ?? base.FormatTotal(result, column) + " " + AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n7052c4515a6a25f9b6b656bc : base.FormatTotal(result, column);
        }

        public virtual HotKeys.ColumnParams GetColumnParams(int i)
        {
            // Takes the static gyr entry for column i, sets irm from gys order and adjusts iri
            // from permissions and flags. i must be below 37, or the array index throws.
            var column = gyr[i];
            // A header missing from gys gets 1000, which is past every index of its 26 entries.
            column.irm = GetMenuIndex(column.ira);
            if (i == 14)
            {
                var broker = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nefbe6b9d27fea1ffda0de3a4();
                // Column 14 gets iri true when there is no broker, or when the broker does not
                // have the broker role.
                column.iri = broker == null || !broker.IsRoleBroker();
            }
            if (i == 13) // route
            {
                // The route's iri is true only when the FUNCTION_POSITIONSADMIN check fails and
                // the branding flag __n2ae09ab3596a3c2e706aa2a1() is false.
                column.iri = !AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_POSITIONSADMIN", (com.TalnoNor.Trading.cache.Account)null)
                    && !AppContext2.BrandingSettings.__n2ae09ab3596a3c2e706aa2a1();
            }
            if (i == 22 || i == 12 || i == 11 || i == 19 || i == 7) // rebates, login, external id, NET pl after commission, commission
            {
                // This block can only set iri to true; when the flag is false it leaves the value
                // that gyr already holds.
                if (com.TalnoNor.Trading.util.Utils.__na1114268e938e041d10061c0)
                {
                    column.iri = true;
                }
            }
            // Runs after the block above, so for column 11 the admin check alone decides iri.
            if (i == 11)
            {
                com.TalnoNor.Trading.cache.User user = null;
                // The user checked is DateFormatter's __nc8ee54cd68e7e25dea6232a1 when
                // DateFormatter exists, and the current cache's user otherwise.
                if (DateFormatter == null)
                    user = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__nc8ee54cd68e7e25dea6232a1;
                else
                    user = DateFormatter.__nc8ee54cd68e7e25dea6232a1;

                bool admin = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nfad4f8bcff13180e0375ff4f("FUNCTION_USERSADMIN", user);

                column.iri = !admin;
            }
            if (i == 30)
            {
                // Column 30's iri is the negation of Utils.__n323633f29f83ae2f03517336.
                column.iri = !com.TalnoNor.Trading.util.Utils.__n323633f29f83ae2f03517336;
            }
            if (i == 9) // Time
            {
                column.iri = true;
            }
            if (i == 33)
            {
                column.iri = true; // SpreadId
            }
            if (i == 35)
            {
                column.iri = true; // SpreadName
            }
            // Column 34 uses __n83c54a18d2cbbdeeab854ca9 for FUNCTION_POSITIONSADMIN, which is a
            // different check from the route column's __nb961f9c3f98c7ace7eb4e4cb.
            if (i == 34)
            {
                column.iri = !AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n83c54a18d2cbbdeeab854ca9("FUNCTION_POSITIONSADMIN"); // Execution venue
            }
            return column;
        }

        public bool NeedSortMenu
        {
            get
            {
                return true;
            }
        }

        public int GetMenuIndex(string headerKey)
        {
            // "panel.NewTrades.Account" gives 0; "panel.NewTrades.CostBase", which is not in the
            // list, gives 1000.
            if (gys.Contains(headerKey))
            {
                return gys.IndexOf(headerKey);
            }
            return 1000;
        }

        public void Dispose()
        {
            // Goes through the setter, which also clears gyk and gyl. Registered listeners are
            // kept.
            Trade = null;
        }

        
        public override string ToString()
        {
			// Uses the trade's __n68c1693a3a96014952bda0cb, the same field that column 1 shows.
			if (Trade != null)
				return Trade.__n68c1693a3a96014952bda0cb;
			return base.ToString();
        }

        /// <summary>
        /// Builds the three shared tables once for all rows. gyp and gyr hold 37 entries each, and
        /// their positions must stay aligned with getValue's case numbers. Adding a column needs a
        /// matching entry in both and a case in getValue.
        /// </summary>
        static TradeGridRow()
        {
            // Comparing type per column: 0 is Int; 9, 10 and 24 are DateTime; numeric columns such
            // as 5 to 8 use Other.
            gyp = new com.TalnoNor.Trading.util.QuickTableComparingType[]
            {
                com.TalnoNor.Trading.util.QuickTableComparingType.Int,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.DateTime,
                com.TalnoNor.Trading.util.QuickTableComparingType.DateTime,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.DateTime,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.Other,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String,
                com.TalnoNor.Trading.util.QuickTableComparingType.String
            };
            // Column parameters in column order; GetColumnParams reads these entries and adjusts
            // irm and iri on them.
            gyr = new HotKeys.ColumnParams[]
            {
                new HotKeys.ColumnParams("panel.NewTrades.TradeID", 75, HotKeys.ColumnAlignment.Left, false, false, false, false, true, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.OrderId", 75, HotKeys.ColumnAlignment.Left, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.Instrument", 75, HotKeys.ColumnAlignment.Left, false, true, true, false, true, 0d, 30, HotKeys.ColumnFormat.Instrument, true),
                new HotKeys.ColumnParams("panel.NewTrades.Account", 75, HotKeys.ColumnAlignment.Left, false, false, true, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.Operation", 75, HotKeys.ColumnAlignment.Left, false, true, true, false, false, 0d, 30, HotKeys.ColumnFormat.Side, true),
                new HotKeys.ColumnParams("panel.NewTrades.Amount", 75, HotKeys.ColumnAlignment.Right, true, true, false, false, false, 0d, 30, HotKeys.ColumnFormat.Amount, true),
                new HotKeys.ColumnParams("panel.NewTrades.Price", 75, HotKeys.ColumnAlignment.Right, false, true, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, false),
                new HotKeys.ColumnParams("panel.NewTrades.Commission", 75, HotKeys.ColumnAlignment.Right, true, true, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.RealizedProfitLoss", 75, HotKeys.ColumnAlignment.Right, true, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.ProfitLoss, true),
                new HotKeys.ColumnParams("panel.NewTrades.Time", 75, HotKeys.ColumnAlignment.Center, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.Date", 70, HotKeys.ColumnAlignment.Center, true, true, true, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.ExtID", 75, HotKeys.ColumnAlignment.Left, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.Login", 75, HotKeys.ColumnAlignment.Left, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.Route", 75, HotKeys.ColumnAlignment.Left, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.ExternalPrice", 75, HotKeys.ColumnAlignment.Right, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, false),
                new HotKeys.ColumnParams("panel.NewTrades.PurchasePrice", 75, HotKeys.ColumnAlignment.Right, true, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.ExchangeTrading", 75, HotKeys.ColumnAlignment.Left, false, true, true, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.OrderType", 65, HotKeys.ColumnAlignment.Left, false, false, true, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.instrType", 70, HotKeys.ColumnAlignment.Left, false, true, true, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.Net_PL", 75, HotKeys.ColumnAlignment.Right, true, true, false, false, false, 0d, 30, HotKeys.ColumnFormat.ProfitLoss, true),
                new HotKeys.ColumnParams("panel.NewTrades.Bought", 75, HotKeys.ColumnAlignment.Right, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, false),
                new HotKeys.ColumnParams("panel.NewTrades.Sold", 75, HotKeys.ColumnAlignment.Right, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, false),
                new HotKeys.ColumnParams("panel.NewTrades.Rebates", 75, HotKeys.ColumnAlignment.Right, true, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.StrikePrice", 75, HotKeys.ColumnAlignment.Right, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, false),
                new HotKeys.ColumnParams("panel.NewTrades.ExpirationDate", 70, HotKeys.ColumnAlignment.Center, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.ExternalOrderId", 75, HotKeys.ColumnAlignment.Left, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.TradeIDLabel", 75, HotKeys.ColumnAlignment.Left, false, true, false, false, true, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.Commission.InInstrumentQuotingCurrency", 75, HotKeys.ColumnAlignment.Right, false, true, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.RealizedProfitLoss.InInstrumentQuotingCurrency", 75, HotKeys.ColumnAlignment.Right, false, true, false, false, false, 0d, 30, HotKeys.ColumnFormat.ProfitLoss, true),
                new HotKeys.ColumnParams("panel.NewTrades.Net_PL.InInstrumentQuotingCurrency", 75, HotKeys.ColumnAlignment.Right, false, true, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.ProductType", 75, HotKeys.ColumnAlignment.Left, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.ExternalTradeNo", 75, HotKeys.ColumnAlignment.Left, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.CostBase", 75, HotKeys.ColumnAlignment.Right, true, true, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.SpreadId", 75, HotKeys.ColumnAlignment.Left, false, false, true, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.Executionvenue", 75, HotKeys.ColumnAlignment.Left, false, false, false, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.SpreadName", 75, HotKeys.ColumnAlignment.Left, false, false, true, false, false, 0d, 30, HotKeys.ColumnFormat.None, true),
                new HotKeys.ColumnParams("panel.NewTrades.Description", 75, HotKeys.ColumnAlignment.Left, false, false, true, false, false, 0d, 30, HotKeys.ColumnFormat.None, true)
            };
            // Gives the sort-menu order, which differs from the column order: Account is first
            // here although it is column 3. Headers left out of this list, such as CostBase or
            // SpreadId, get index 1000.
            gys = new List<string>
            {
                "panel.NewTrades.Account",
                "panel.NewTrades.Login",
                "panel.NewTrades.Route",
                "panel.NewTrades.Instrument",
                "panel.NewTrades.instrType",
                "panel.NewTrades.TradeID",
                "panel.NewTrades.OrderId",
                "panel.NewTrades.ExtID",
                "panel.NewTrades.ExternalTradeNo",
                "panel.NewTrades.Operation",
                "panel.NewTrades.OrderType",
                "panel.NewTrades.Price",
                "panel.NewTrades.Amount",
                "panel.NewTrades.Date",
                "panel.NewTrades.Time",
                "panel.NewTrades.Commission",
                "panel.NewTrades.Rebates",
                "panel.NewTrades.RealizedProfitLoss",
                "panel.NewTrades.Net_PL",
                "panel.NewTrades.PurchasePrice",
                "panel.NewTrades.Bought",
                "panel.NewTrades.Sold",
                "panel.NewTrades.StrikePrice",
                "panel.NewTrades.ExpirationDate",
                "panel.NewTrades.ExternalOrderId",
                "panel.NewTrades.Executionvenue"
            };
        }
    }
}
