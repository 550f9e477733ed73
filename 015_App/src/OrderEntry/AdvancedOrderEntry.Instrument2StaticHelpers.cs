/*
 * Static helpers and a few instance methods that the advanced order-entry panel uses to fill its
 * combo boxes, choose which asset balance an order is measured against, decide which time-in-force
 * values and trailing stops are allowed, find and hand off the resting orders nearest the last
 * price, and build the stop-loss and take-profit price and risk texts. Each populate helper clears
 * its box before adding entries, so every call replaces what was there. CalculateSlTpRiskTexts
 * assigns all four out strings on every path, leaving a side empty when it is not requested or
 * throws, and calls itself twice for order type 10076. SetBlocked moves itself onto the control's
 * thread before it changes the blocked flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using ct;
using LorbeVik.Cache.Instruments;

namespace OrderEntry
{
    [ScreenName("AdvancedOE")]
    public partial class AdvancedOrderEntry : UserControl, IQuoteListener, Globals.__n53705e8fbd83fb672ab82f6b, Globals.IThemeLocalizable, Globals.ILocalizableScreen,
                               __n6a1868a0fd57a17d5e7a0a07.__ncee7b150aea0143ccc2c17bd<AdvancedComboBoxCommand>, __n6a1868a0fd57a17d5e7a0a07.__n5c339980d9ead08420fb0539, Globals.__ne9b17a32304386237736ec94, __n6a1868a0fd57a17d5e7a0a07.IMultiSelector, AccountDetails.IOrderEntryPanel
    {
        /// <summary>
        /// Returns null when either argument is null. CFD accounts use the balance named by the
        /// instrument's Exp2; every other account type uses the balance of the account's base
        /// currency, whatever the instrument.
        /// </summary>
        private static AssetBalance ResolveAssetBalance(Account account, Orders2.Instrument2 instrument)
        {
            if (account == null || instrument == null)
            {
                return null;
            }
            if (account.AccountType == AccountType.CFD)
            {
                return account.GetAssetBalanceByName(instrument.Exp2);
            }
            return account.GetAssetBalanceByName(account.BaseCurrency);
        }

        /// <summary>
        /// Same as ResolveAssetBalance except for CFD accounts, where the operation also counts.
        /// The Exp2 balance is used when Operation is 10000 or the instrument is a future or
        /// option; otherwise Exp1 is used. For example, a CFD stock instrument with Operation 10001
        /// resolves to Exp1, and the same instrument with Operation 10000 resolves to Exp2.
        /// </summary>
        protected static AssetBalance ResolveAssetBalanceForOperation(Account account, Orders2.Instrument2 instrument, int Operation)
        {
            if (account == null || instrument == null)
            {
                return null;
            }
            if (account.AccountType == AccountType.CFD)
            {
                return account.GetAssetBalanceByName(Operation == 10000 || instrument.isFutureOrOption() ? instrument.Exp2 : instrument.Exp1);
            }
            return account.GetAssetBalanceByName(account.BaseCurrency);
        }

        /// <summary>
        /// Callback passed by CancelNearestOrders; it forwards one member of the callback arguments
        /// to a Utils helper. It is static, so it does not depend on any panel instance.
        /// </summary>
        protected static void HandleNotification(OrderCallbackArgs parameter)
        {
            Utils.__nb94fef94c77fdf106a073e10(parameter.__n06f4d77b885a290909d93fc7);
        }

        internal static void PopulateComboBox(AdvancedComboBox receivedByCombobox)
        {
            // Cleared first so repeated calls do not add the same items twice.
            receivedByCombobox.Items.Clear();
            foreach (Utils.ComboItem item in Orders2.jgEB.jwEB())
            {
                receivedByCombobox.Items.Add(item);
            }
            // Selects the first entry, so the source is expected to yield at least one item.
            receivedByCombobox.SelectedIndex = 0;
        }

        internal static void PopulateCounterpartyCombo(AdvancedComboBox cmbox, Orders2.Instrument2 instr)
        {
            // Cleared before the early returns, so a group instrument or a route without
            // counterparties leaves the box empty instead of showing a previous instrument's list.
            cmbox.Items.Clear();

            if (instr == null || instr.InstrType == InstrumentTypeEnum.GROUP)
                return;

            // The route is found by the instrument's RouteId through its own data cache; a missing
            // cache or route yields null and stops here.
            Route route = ((Orders2.IInstrumentData)instr).DataCache?.__n85fe0363f069fdc562450a4a()?.fQQB(instr.RouteId);
            if (route == null || route.Counterparties.Count == 0)
                return;

            // A leading entry with empty text and a null value means no counterparty chosen, and
            // index 0 selects it by default.
            cmbox.Items.Add(new Utils.ComboItem(string.Empty, null));
            // Each counterparty string is used as both the shown text and the value.
            List<Utils.ComboItem> items = route.Counterparties.Select(c => new Utils.ComboItem(c, c)).ToList();
            cmbox.Items.AddRange(items.ToArray());
            cmbox.SelectedIndex = 0;
        }

        internal static void PopulatePowerOfAttorneyCombo(AdvancedComboBox powerOfAttorneyCombobox, Account account)
        {
            powerOfAttorneyCombobox.Items.Clear();
            // The first entry is the localized None with the value "-1", so callers can tell no
            // power of attorney from a real one by that value.
            powerOfAttorneyCombobox.Items.Add(new Utils.ComboItem(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("panel.newOrderEntry.PowerOfAttorney.None"), "-1"));
            foreach (KeyValuePair<string, string> entry in Orders2.XgEB.YAEB(account))
            {
                powerOfAttorneyCombobox.Items.Add(new Utils.ComboItem(entry.Key, entry.Value));
            }
            // The box is only enabled when at least one real entry was added after None.
            powerOfAttorneyCombobox.Enabled = (powerOfAttorneyCombobox.Items.Count > 1);
            powerOfAttorneyCombobox.SelectedIndex = 0;
        }
        /// <summary>
        /// Rewrites the text of the items whose value is 11003 or 11005 so the label shows the
        /// given expiry. Other items are left unchanged, and the items are never added or removed.
        /// </summary>
        internal static void UpdateTifExpiryText(DateTime dateTime, AdvancedComboBox comboBoxTIF)
        {
            // DateTime.MinValue means no expiry is set, so the current texts are kept.
            if (dateTime == DateTime.MinValue)
            {
                return;
            }
            for (int i = 0; i < comboBoxTIF.Items.Count; i++)
            {
                Utils.ComboItem ci = comboBoxTIF.Items[i] as Utils.ComboItem;
                if (ci != null)
                {
                    // Each ComboItem value is unboxed as an int, so every item in this box must
                    // carry an int value or the cast throws.
                    int value = (int)ci.value;
                    if (value == 11003 || value == 11005)
                    {
                        List<int> tifTypeIdsList = new List<int>(Globals.EnumLocalizer.TifCodes);
                        // TifCodes and the localization key array are parallel, so the position of
                        // the code in TifCodes picks its label key; a code not in TifCodes keeps
                        // its old text.
                        int index = tifTypeIdsList.IndexOf(value);
                        if (index != -1)
                        {
                            // 11003 shows only the short date, and 11005 shows the full date and
                            // time in the current culture. For example, an 11003 item becomes the
                            // localized label, a space and the short date.
                            string dt = value == 11003 ? dateTime.ToShortDateString() : dateTime.ToString();
                            ci.Text = Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f(Globals.EnumLocalizer.__nd9efc5df164ae651830adca4[index]) + " " + dt;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only acts when the selected item's value is 11003 or 11005. The chosen date is written
        /// back through expireTime and into the item's text, and the same short date or full
        /// date-time rule as UpdateTifExpiryText applies.
        /// </summary>
        public static void SelectExpiryDate(AdvancedComboBox tifsCombo, ref DateTime expireTime, Form ParentForm)
        {
            Utils.ComboItem item = tifsCombo?.SelectedItem as Utils.ComboItem;
            if (item == null)
                return;
            int tif = (int)item.value;
            switch (tif)
            {
                case 11003:
                case 11005:
                    // The combo's Location is relative to its parent, so it is converted through
                    // Parent.PointToScreen. The last argument is true only for 11005, the value
                    // shown with a time as well as a date.
                    DateTime result = ct.mh.gpy(expireTime, true, ParentForm, tifsCombo.Parent.PointToScreen(tifsCombo.Location), tif == 11005);
                    string dt = tif == 11003 ? result.ToShortDateString() : result.ToString();
                    // expireTime is updated before the text, so the caller's copy changes even if
                    // the code is missing from TifCodes and the label stays as it was.
                    expireTime = result;
                    List<int> tifTypeIdsList = new List<int>(Globals.EnumLocalizer.TifCodes);
                    int index = tifTypeIdsList.IndexOf(tif);
                    if (index != -1)
                                            item.Text = Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f(Globals.EnumLocalizer.__nd9efc5df164ae651830adca4[index]) + " " + dt;
                    // Refresh redraws the box, since changing the item's Text alone does not
                    // repaint the shown selection.
                    tifsCombo.Refresh();
                    break;
            }
        }
        /// <summary>
        /// Returns the values of the instrument rules that accept this account and instrument. A
        /// null account or a missing rule collection gives an empty list, and the list follows the
        /// order in which the rules are enumerated.
        /// </summary>
        public static List<int> GetAllowedTifs(Account account, Orders2.Instrument2 instrument, bool isProtectedOrdersMode = false, bool checkSession = true, Orders2.KgAB orderEntryPanelType = Orders2.KgAB.NORMAL)
        {
            if (account == null)
            {
                return new List<int>();
            }
            List<int> list = new List<int>();
            if (Session.AppContext.__n8ceecee6df540fa968839fd6().__nb87e3826dd43b45f072ac44d.__nd2f17c37c2ec592fd88d100a == null)
            {
                return list;
            }
            foreach (KeyValuePair<string, Orders2.IInstrumentRule> item in Session.AppContext.__n8ceecee6df540fa968839fd6().__nb87e3826dd43b45f072ac44d.__nd2f17c37c2ec592fd88d100a.__n07e2585b9116760800a42770())
            {
                // A new context is built for each rule, so every rule is tested with the same
                // account, instrument, panel type, protected mode and session flag.
                Orders2.OrderContext context = new Orders2.OrderContext { __ne4184997fea0ccb3309a3ce3 = account, __n57cc66735ab39ff2838e1c1a = instrument };
                context.GQAB(orderEntryPanelType);
                context.CgAB(isProtectedOrdersMode);
                context.__n89eece2e756cec97af58e219 = checkSession;
                // A rule that accepts the context adds its value; one that does not adds nothing.
                if (item.Value.__nb568eff27fa3540e69bc7229(context))
                {
                    list.Add(item.Value.__nc3c55c6ffc1498f39cd3700e());
                }
            }
            return list;
        }

        /// <summary>
        /// Finds the resting orders of this instrument, account and side whose price is closest to
        /// the last price and hands all of them off together. Ties are kept, so several orders at
        /// the same distance are all included.
        /// </summary>
        public static void CancelNearestOrders(Orders2.Instrument2 instrument, Account account, int buySell, PlacedFrom panel)
        {
            Orders2.Instrument2 inst = Orders2.NumberFormatter.__n33e4bcf4cf0a00345169ac35(instrument);
            // The instrument is first normalized by NumberFormatter; without a valid last price no
            // distance can be measured, so NaN ends the call.
            double lastPrice = inst.Level1.getLastPrice(account, true);
            if (double.IsNaN(lastPrice))
            {
                return;
            }
            // Each order is cast to Position3 to read its instrument, account, side and price, so
            // every cached order must be a Position3 or the cast throws.
            List<Orders2.Order2> list = (from order in (IEnumerable<Orders2.Order2>)Session.AppContext.__n8ceecee6df540fa968839fd6().__nb87e3826dd43b45f072ac44d.__nc5738c38711c48bf38d212a1().__n742fc9b205bc2d466990070e()
                                         where ((Orders2.Position3)order).__na4c459c828101668920746af() == inst && ((Orders2.Position3)order).__n1a4847ab647ae06113d3b4cd() == account && ((Orders2.Position3)order).__n18119b8ae9bc2128179683e5() == buySell
                                         select order).ToList();
            List<string> ids = new List<string>();
            if (list.Count > 0)
            {
                // The absolute distance from the last price seeds the running minimum. For
                // example, with a last price of 100 and orders at 98, 103 and 102, the distances
                // are 2, 3 and 2.
                double num = ((Orders2.Position3)list[0]).__n1b376f6c257ac2be69cefb09() > lastPrice ? ((Orders2.Position3)list[0]).__n1b376f6c257ac2be69cefb09() - lastPrice : lastPrice - ((Orders2.Position3)list[0]).__n1b376f6c257ac2be69cefb09();
                ids.Add(((Orders2.Position3)list[0]).__nc3c55c6ffc1498f39cd3700e());

                for (int i = 1; i < list.Count; i++)
                {
                    double num2 = ((Orders2.Position3)list[i]).__n1b376f6c257ac2be69cefb09() > lastPrice ? ((Orders2.Position3)list[i]).__n1b376f6c257ac2be69cefb09() - lastPrice : lastPrice - ((Orders2.Position3)list[i]).__n1b376f6c257ac2be69cefb09();
                    // A strictly closer order replaces all ids gathered so far and becomes the new
                    // minimum.
                    if (num2 < num)
                    {
                        ids.Clear();
                        ids.Add(((Orders2.Position3)list[i]).__nc3c55c6ffc1498f39cd3700e());
                        num = num2;
                        continue;
                    }

                    // An equal distance adds to the set, so in the example the orders at 98 and
                    // 102 both end up in ids.
                    if (num2 == num)
                    {
                        ids.Add(((Orders2.Position3)list[i]).__nc3c55c6ffc1498f39cd3700e());

                    }
                }

                // The ids, HandleNotification as the callback and the panel are passed to the
                // cache on a thread-pool task, so the caller does not wait for the result. Nothing
                // is sent when no order matched.
                Task.Run(() => Session.AppContext.__n8ceecee6df540fa968839fd6().__nb87e3826dd43b45f072ac44d.DCache.__n3c402e89c4f08407219701f4().__nf2a83f8f8292e584628cd379(ids, HandleNotification, null, panel));
            }
        }
        /// <summary>
        /// Returns true when the route and the validator allow order type 10034, or when
        /// permissions bypass the route. The route path needs a non-null instrument, a route found
        /// by RouteName, at least one TifCodes value the route accepts for 10034, and a passing
        /// validation request.
        /// </summary>
        public static bool IsTrailingStopAllowed(Orders2.Instrument2 instrument, Account account, ProductType productType)
        {
            bool isAllowableTif = false;
            bool isValidTif;
            Route route = (object)instrument != null ? Session.AppContext.__n8ceecee6df540fa968839fd6().__nb87e3826dd43b45f072ac44d.DCache.__n85fe0363f069fdc562450a4a().egQB(instrument.RouteName) : null;
            Session.ValidationRequest request;
            if (route != null)
            {
                // The search stops at the first accepted code, because any single one is enough.
                for (int j = 0; j < Globals.EnumLocalizer.TifCodes.Length; j++)
                {
                    int tif = Globals.EnumLocalizer.TifCodes[j];
                    if (route.IsAllowableTif(tif, 10034))
                    {
                        isAllowableTif = true;
                        break;
                    }
                }
            }

            // The request is always built, but because of the && it is only validated when a TIF
            // passed, so the validator never runs for a route that allows none.
            Session.ValidationRequest validationRequest = new Session.ValidationRequest(new List<Account> { account }, instrument, 10034, productType);
            validationRequest.__n0b37b59ecce0e7d6e0294bdd(true);
            request = validationRequest;
            isValidTif = (isAllowableTif && Session.OrderValidator.__nd5cef1557d39c7d1db9eb033(request).__n63dd7ef712d4d9ef401e4a34);
            // && binds tighter than ||, so there are three alternatives: the route result; a
            // non-null account holding both the route-bypass and the trailing-stop permissions; or
            // a null account with only the bypass permission checked against the application.
            return isValidTif || ((account != null) && account.DataCache.__nb08fda6291cad58c42b9c760().IsAllowed("FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER", account) && account.DataCache.__nb08fda6291cad58c42b9c760().IsAllowed("FUNCTION_TRAILING_STOP", account) ||
                   (account == null) && Session.AppContext.__n8ceecee6df540fa968839fd6().__nb87e3826dd43b45f072ac44d.__n44d298a5b458d98b86fc72cc("FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER", (Account)null));
        }
        /// <summary>
        /// Builds the price text and the risk text for the stop-loss side and the take-profit side
        /// of an order. currentPrice of -1 means no current price, so priceNumericValue is used in
        /// its place. When out_SLTPOrderPrice is given, it receives the signed tick value worked
        /// out for each side that is computed.
        /// </summary>
        public static void CalculateSlTpRiskTexts(
            bool updateSL, bool updateTP,
            int OrderType, bool isBuy, bool slNumericInOffset, bool tpNumericInOffset,
            decimal stopLossNumericValue, decimal takeProfitNumericValue,
            Orders2.Instrument2 lastInstrument, Account account, AssetBalance SelectedAssetBalance,
            decimal priceNumericValue, decimal stopPriceNumericValue, decimal volume,
            ProductType productType,
            out string slPriceRisk_priceText, out string slPriceRisk_riskText,
            out string tpPriceRisk_priceText, out string tpPriceRisk_riskText,
            decimal currentPrice = decimal.MinusOne, bool isViewRelativeSlTp = true,
            Globals.__nbce2b784ec76af3375e3096e out_SLTPOrderPrice = null, double openCrossPrice = -1d, bool addCurrencyForkRiskText = true,
            ArrayList orderTypeAdvancedParams = null, double? currentPriceForPositionSLTrailingStop = null, TriggerPrice? slTriggerPrice = null, TriggerPrice? tpTriggerPrice = null)
        {
            // Without an instrument nothing can be formatted, so every out text is empty.
            if (lastInstrument == null)
            {
                slPriceRisk_priceText = string.Empty;
                slPriceRisk_riskText = string.Empty;
                tpPriceRisk_priceText = string.Empty;
                tpPriceRisk_riskText = string.Empty;
                return;
            }

            // Order type 10076 is shown as two passes, one as 10030 and one as 10073, with
            // relative percentages turned off. Each recursive call uses a type other than 10076,
            // so the recursion stops after one level.
            if (OrderType == 10076)
            {
                isViewRelativeSlTp = false;
                string tempSLPriceText;
                string tempTPPriceText;
                string tempSLPriceRatioText;
                string tempSLPriceRiskText;
                string tempTPPriceRatioText;
                string tempTPPriceRiskText;

                // For each pass the entered values are converted to offsets for that order type,
                // and the recursive call treats them as offsets through its two true flags. The
                // stop-loss helper is negated when the entered stop-loss is negative, but the
                // take-profit helper is not.
                decimal slNumericValueHelper = Utils.__nc13af535b59ec1507091bd2d(SLTPOrder.STOPLOSS, stopLossNumericValue, lastInstrument, account, 10030, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);
                if (stopLossNumericValue < 0)
                    slNumericValueHelper = -slNumericValueHelper;
                decimal tpNumericValueHelper = Utils.__nc13af535b59ec1507091bd2d(SLTPOrder.TAKEPROFIT, takeProfitNumericValue, lastInstrument, account, 10030, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);

                CalculateSlTpRiskTexts(updateSL, updateTP,
                    10030, isBuy, true, true, slNumericValueHelper, tpNumericValueHelper,
                    lastInstrument, account, SelectedAssetBalance,
                    priceNumericValue, stopPriceNumericValue, volume, productType,
                    out tempSLPriceText, out tempSLPriceRiskText, out tempTPPriceText, out tempTPPriceRiskText, currentPrice, isViewRelativeSlTp, out_SLTPOrderPrice, openCrossPrice, true, orderTypeAdvancedParams);

                slNumericValueHelper = Utils.__nc13af535b59ec1507091bd2d(SLTPOrder.STOPLOSS, stopLossNumericValue, lastInstrument, account, 10073, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);
                if (stopLossNumericValue < 0)
                    slNumericValueHelper = -slNumericValueHelper;
                tpNumericValueHelper = Utils.__nc13af535b59ec1507091bd2d(SLTPOrder.TAKEPROFIT, takeProfitNumericValue, lastInstrument, account, 10073, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);

                // The out arguments are in a different order than in the first call, but the risk
                // strings still land by side: the stop-loss risk of this pass goes to
                // tempSLPriceRatioText and the take-profit risk to tempTPPriceRatioText. Both
                // price strings are discarded.
                CalculateSlTpRiskTexts(updateSL, updateTP,
                    10073, isBuy, true, true, slNumericValueHelper, tpNumericValueHelper,
                    lastInstrument, account, SelectedAssetBalance,
                    priceNumericValue, stopPriceNumericValue, volume, productType,
                    out tempTPPriceText, out tempSLPriceRatioText, out tempSLPriceText, out tempTPPriceRatioText, currentPrice, isViewRelativeSlTp, out_SLTPOrderPrice, openCrossPrice, true, orderTypeAdvancedParams);

                slPriceRisk_priceText = "---";
                tpPriceRisk_priceText = "---";
                // Each risk text becomes the 10030 result, a slash, then the 10073 result, while
                // both price texts show "---".
                slPriceRisk_riskText = tempSLPriceRiskText + "/" + tempSLPriceRatioText;
                tpPriceRisk_riskText = tempTPPriceRiskText + "/" + tempTPPriceRatioText;
                return;
            }

            // The stop-loss side is computed only when it is requested and there is an account;
            // otherwise both of its texts are empty.
            if (updateSL && account != null)
            {
                try
                {
                    decimal signedStopLossTick = decimal.MinusOne;
                    decimal curPrice;
                    // curPrice takes the position's trailing-stop price when one is given, while
                    // testPrice ignores it. The two differ only for a trailing stop, where
                    // curPrice anchors the stop and testPrice measures the distance.
                    if (currentPriceForPositionSLTrailingStop != null)
                        curPrice = (decimal)currentPriceForPositionSLTrailingStop;
                    else
                        curPrice = currentPrice != decimal.MinusOne ? currentPrice : priceNumericValue;
                    decimal testPrice = currentPrice != decimal.MinusOne ? currentPrice : priceNumericValue;
                    if (OrderType == 10076)
                    {
                        slPriceRisk_priceText = "---";
                    }
                    else
                    {
                        // An offset input is turned into an absolute level shown as a price. A
                        // price input is turned into a tick distance shown as an offset.
                        if (slNumericInOffset)
                        {
                            signedStopLossTick = Utils.__n4d94ffef1a7c1adbe4eab24a(OrderType, isBuy, slNumericInOffset, stopLossNumericValue, lastInstrument, account, curPrice, stopPriceNumericValue, orderTypeAdvancedParams);
                            slPriceRisk_priceText = lastInstrument.formatPrice((double)signedStopLossTick, true);
                        }
                        else
                        {
                            Quote1Message bidaskquotes = lastInstrument.GetLastValidQuote(OrderType);
                            // The reference price comes from the last valid bid and ask for this
                            // order type, or from priceNumericValue when there is no quote. The
                            // distance is negated for buys so that the tick count is signed by
                            // side.
                            double signedStopLossPrice = bidaskquotes != null ? (double)Utils.__n9c93a82db49902d6d04c0b6e(true, OrderType, isBuy, (decimal)bidaskquotes.Bid, (decimal)bidaskquotes.Ask, priceNumericValue, stopPriceNumericValue) : (double)priceNumericValue;
                            signedStopLossTick = lastInstrument.CaclulateTicks(signedStopLossPrice, Utils.__n1ca7ac191781e37385b3f4af(OrderType, isBuy, slNumericInOffset, stopLossNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams) * (isBuy ? -1 : 1), false);
                            slPriceRisk_priceText = lastInstrument.formatOffset(signedStopLossTick);
                            // With a trigger price the tick value is recomputed from the bid or
                            // ask to the entered stop level. The shown text is already set, so
                            // only the value written to out_SLTPOrderPrice changes.
                            if (slTriggerPrice != null)
                            {
                                double priceForTick = (double)priceNumericValue;
                                if (bidaskquotes != null)
                                    priceForTick = (slTriggerPrice.Value == TriggerPrice.Bid) ? bidaskquotes.Bid : bidaskquotes.Ask;
                                signedStopLossTick = lastInstrument.CaclulateTicks(priceForTick, stopLossNumericValue - (decimal)priceForTick, false);
                            }
                        }
                    }
                    if (out_SLTPOrderPrice != null)
                    {
                        out_SLTPOrderPrice.__nc1655e9c1dfe4f731dd8de42(signedStopLossTick);
                    }

                    decimal slAbsolutePriceDistance = Utils.__n1ca7ac191781e37385b3f4af(OrderType, isBuy, slNumericInOffset, stopLossNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
                    // For a position trailing stop the stop is placed at the offset from curPrice
                    // and measured from testPrice. For example, a buy with curPrice 100, a value
                    // of 3 and testPrice 101 puts the stop at 97, a distance of 4.
                    if (currentPriceForPositionSLTrailingStop != null)
                    {
                        decimal stopTmp = isBuy ? curPrice - stopLossNumericValue : curPrice + stopLossNumericValue;
                        slAbsolutePriceDistance = isBuy ? testPrice - stopTmp : stopTmp - testPrice;
                    }
                    bool funcPlInQuoteCurrencyEnabled = Session.AppContext.__n8ceecee6df540fa968839fd6().__nb87e3826dd43b45f072ac44d.__na7cd2765edd6ed4577605c29("FUNCTION_PL_IN_QUOTE_CURRENCY");
                    // The distance is passed positive for buys and negative for sells with the
                    // side code, volume and testPrice. The last argument is true only when
                    // quote-currency P/L is off.
                    decimal slPriceRisk = Utils.__n93dcd339db6ba7c8d644f3c3(lastInstrument, account, SelectedAssetBalance, isBuy ? 10000 : 10001, volume, (double)testPrice, isBuy ? slAbsolutePriceDistance : -slAbsolutePriceDistance, productType, openCrossPrice, funcPlInQuoteCurrencyEnabled == false);

                    // With quote-currency P/L the risk is formatted by the account's Exp2 balance
                    // when there is one, else it is shown as the raw number followed by the Exp2
                    // name. Otherwise it uses the selected balance's asset, or a bare number when
                    // addCurrencyForkRiskText is false.
                    if (funcPlInQuoteCurrencyEnabled)
                    {
                        AssetBalance accountAssetBalance = account != null ? account.GetAssetBalanceByName(lastInstrument.Exp2) : null;
                        slPriceRisk_riskText = accountAssetBalance != null ?
                                                accountAssetBalance.formatTruncatePrice((double)slPriceRisk) :
                                                (slPriceRisk + " " + lastInstrument.Exp2);
                    }
                    else
                    {
                        slPriceRisk_riskText = addCurrencyForkRiskText ? SelectedAssetBalance.Asset.formatTruncatePrice((double)slPriceRisk) : slPriceRisk.ToString();
                    }
                    if (slPriceRisk_priceText != "---" && isViewRelativeSlTp)
                    {

                        // The percentage is risk divided by account profit plus selected balance,
                        // rounded to two places, and a zero total gives 0. For example, risk 50
                        // with profit 200 and balance 800 appends " (5%)".
                        var Balance = account.Profit + SelectedAssetBalance.Balance;
                        var percentageRatio = Balance != 0 ?
                            ((double)slPriceRisk / Balance) * 100.0 : 0;
                        slPriceRisk_riskText += " (" + Math.Round(percentageRatio, 2).ToString() + "%)";
                    }
                }
                catch
                {
                    // Any exception in the block, such as a null SelectedAssetBalance reaching the
                    // formatting or the balance lookup, blanks this side without affecting
                    // take-profit.
                    slPriceRisk_priceText = "";
                    slPriceRisk_riskText = "";
                }
            }
            else
            {
                slPriceRisk_priceText = "";
                slPriceRisk_riskText = "";
            }
            // Same as the stop-loss side, with the signs reversed and no trailing-stop adjustment.
            // Offsets are resolved from priceNumericValue instead of curPrice.
            if (updateTP && account != null)
            {
                try
                {
                    decimal signedTakeProfitTick = decimal.MinusOne;

                    if (OrderType == 10076)
                    {
                        tpPriceRisk_priceText = "---";
                    }
                    else
                    {
                        if (tpNumericInOffset)
                        {
                            signedTakeProfitTick = Utils.__ndbbe0d414106f5f222be1046(OrderType, isBuy, tpNumericInOffset, takeProfitNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
                            tpPriceRisk_priceText = lastInstrument.formatPrice((double)signedTakeProfitTick, true);
                        }
                        else
                        {
                            Quote1Message bidaskquotes = lastInstrument.GetLastValidQuote(OrderType);
                            double signedTakeProfitPrice = bidaskquotes != null ? (double)Utils.__n9c93a82db49902d6d04c0b6e(false, OrderType, isBuy, (decimal)bidaskquotes.Bid, (decimal)bidaskquotes.Ask, priceNumericValue, stopPriceNumericValue) : (double)priceNumericValue;
                            // The distance is kept for buys and negated for sells, the reverse of
                            // the stop-loss tick sign.
                            signedTakeProfitTick = lastInstrument.CaclulateTicks(signedTakeProfitPrice, Utils.__n4565a91724a63498f97477ee(OrderType, isBuy, tpNumericInOffset, takeProfitNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams) * (isBuy ? 1 : -1), false);
                            tpPriceRisk_priceText = lastInstrument.formatOffset(signedTakeProfitTick);
                            // As for the stop-loss side, a trigger price only changes the tick
                            // value written to out_SLTPOrderPrice, not the shown text.
                            if (tpTriggerPrice != null)
                            {
                                double priceForTick = (double)priceNumericValue;
                                if (bidaskquotes != null)
                                    priceForTick = (tpTriggerPrice.Value == TriggerPrice.Bid) ? bidaskquotes.Bid : bidaskquotes.Ask;
                                signedTakeProfitTick = lastInstrument.CaclulateTicks(priceForTick, takeProfitNumericValue - (decimal)priceForTick, false);
                            }
                        }
                    }
                    if (out_SLTPOrderPrice != null)
                    {
                        out_SLTPOrderPrice.__n5212028b4333bc840052eef2(signedTakeProfitTick);
                    }
                    decimal tpAbsolutePriceDistance = Utils.__n4565a91724a63498f97477ee(OrderType, isBuy, tpNumericInOffset, takeProfitNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
                    decimal sim_currentPrice = currentPrice != decimal.MinusOne ? currentPrice : priceNumericValue;
                    bool funcPlInQuoteCurrencyEnabled = Session.AppContext.__n8ceecee6df540fa968839fd6().__nb87e3826dd43b45f072ac44d.__na7cd2765edd6ed4577605c29("FUNCTION_PL_IN_QUOTE_CURRENCY");
                    // The distance is passed negative for buys and positive for sells, the
                    // opposite of the stop-loss sign. The price used is currentPrice, or
                    // priceNumericValue when currentPrice is -1.
                    decimal tpPriceRisk = Utils.__n93dcd339db6ba7c8d644f3c3(lastInstrument, account, SelectedAssetBalance, isBuy ? 10000 : 10001, volume, (double)sim_currentPrice, isBuy ? -tpAbsolutePriceDistance : tpAbsolutePriceDistance, productType, openCrossPrice, funcPlInQuoteCurrencyEnabled == false);
                    if (funcPlInQuoteCurrencyEnabled)
                    {
                        AssetBalance accountAssetBalance = account != null ? account.GetAssetBalanceByName(lastInstrument.Exp2) : null;
                        tpPriceRisk_riskText = accountAssetBalance != null ?
                                                accountAssetBalance.formatTruncatePrice((double)tpPriceRisk) :
                                                (tpPriceRisk + " " + lastInstrument.Exp2);
                    }
                    else
                    {
                        tpPriceRisk_riskText = addCurrencyForkRiskText ? SelectedAssetBalance.Asset.formatTruncatePrice((double)tpPriceRisk) : tpPriceRisk.ToString();
                    }
                    if (tpPriceRisk_priceText != "---" && isViewRelativeSlTp)
                    {
                        // The same profit-plus-balance ratio as the stop-loss side, with 0 when
                        // the total is zero.
                        var Balance = account.Profit + SelectedAssetBalance.Balance;
                        var percentageRatio = Balance != 0 ?
                            ((double)tpPriceRisk / Balance) * 100.0 : 0;
                        tpPriceRisk_riskText += " (" + Math.Round(percentageRatio, 2).ToString() + "%)";
                    }
                }
                catch
                {
                    // An exception blanks only the take-profit texts; the stop-loss results are
                    // kept.
                    tpPriceRisk_priceText = "";
                    tpPriceRisk_riskText = "";
                }
            }
            else
            {
                tpPriceRisk_priceText = "";
                tpPriceRisk_riskText = "";
            }
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-invokes itself through Invoke,
        /// which blocks the caller until the update finishes.
        /// </summary>
        private void SetBlocked(bool block)
        {
            if (InvokeRequired)
            {
                Invoke((Delegate)new Action<bool>(SetBlocked), block);
                return;
            }
            // The flag is set before UpdateControls, so UpdateControls runs after the flag holds
            // the new value.
            abii = block;
            UpdateControls();
        }
        /// <summary>
        /// 10000 gives the Buy style and 10001 the Sell style. Any other value keeps the current
        /// style, but the button is still redrawn.
        /// </summary>
        private void UpdateSideButtonStyle(int side)
        {
            if (side == 10000)
            {
                abjy.Style = AdvancedButtonStyle.Buy;
            }
            else if (side == 10001)
            {
                abjy.Style = AdvancedButtonStyle.Sell;
            }
            abjy.Refresh();
        }

        /// <summary>
        /// Does nothing when abie is null; otherwise passes the current account, symbol, checkbox
        /// state and the other selections to abie.aeyv.
        /// </summary>
        private void PublishSelection()
        {
            if (abie != null)
            {
                abie.aeyv(SelectedAccount, abhq, abhr, SelectedSymbol, abjt.Checked, avor, avos, avot, avop.__n1649d3a91fa6b58ea9f9679b(), abih.awam);
            }
        }
    }
}
