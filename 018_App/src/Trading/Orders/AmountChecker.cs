/*
 * Computes order-size limits, lot steps and volume display for instruments, and caches per-account
 * position aggregates. LotLimits resolves each limit by asking RiskPlan first for the account,
 * instrument and product type. It then falls back to the instrument's own MinimalLot, MaximalLot
 * or LotStep, and for the minimum finally to instrument-type settings. GetRoundedLotAmount,
 * GetMaxOrderLots and GetMinOrderLots replace a null account with the session's selected account,
 * while GetLotStepDouble and GetLotStepDecimal pass it on as given. FormatVolume takes its decimal
 * count from the lot step through GetRoundedLotAmount, and ValidateQuantity tests step
 * multiplicity through IsMultipleOf. AccountPositionCache stores copies of account-keyed
 * concurrent dictionaries and combines them in GetPriceRatio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Trading.Orders
{
    public static partial class LotLimits
    {
        /// <summary>
        /// Each message is fetched through Charting.Localization2.Translate on every read; none of
        /// them is cached.
        /// </summary>
        public static string WrongMinValue { get { return Charting.Localization2.Translate("general.trading.qtyLessMinValue"); } }
        public static string QtyMoreMaxValueMessage { get { return Charting.Localization2.Translate("general.trading.qtyMoreMaxValue"); } }
        public static string WrongAmountMultiplicity { get { return Charting.Localization2.Translate("general.trading.qtyNotMultiple"); } }
        public static string CashNotMultipleMessage { get { return Charting.Localization2.Translate("general.trading.cashNotMultiple"); } }

        /// <summary>
        /// Resolves the minimum lot in order of precedence: a positive RiskPlan value, then the
        /// instrument's MinimalLot whenever it is set (zero or negative included), then
        /// MinimalAmount from the instrument-type settings. A null instrument returns null before
        /// RiskPlan is asked.
        /// </summary>
        private static decimal? GetEffectiveMinLot(Account account, Trading.Orders.IInstrument instrument, ProductType productType)
        {
            if (instrument == null)
            {
                return null;
            }

            decimal? minLot = RiskPlan.GetMinLot(account, instrument, productType);
            if (minLot.HasValue && minLot.Value > 0)
            {
                return minLot.Value;
            }

            if (instrument.MinimalLot.HasValue)
            {
                return instrument.MinimalLot.Value;
            }

            return instrument.getInstrumentTypeSettings().MinimalAmount;
        }

        /// <summary>
        /// Resolves the maximum lot: a positive RiskPlan value wins, and a null instrument or a
        /// missing instrument MaximalLot returns the RiskPlan value as it is, possibly null or
        /// non-positive. Past that, the instrument's MaximalLot is returned when it is positive or
        /// when RiskPlan gave a non-positive number; a null RiskPlan value together with a
        /// non-positive instrument value falls through and returns null.
        /// </summary>
        private static int? GetEffectiveMaxLot(Account account, Trading.Orders.IInstrument instrument, ProductType productType)
        {
            int? maxLot = RiskPlan.GetMaxLot(account, instrument, productType);
            if (maxLot.HasValue && maxLot > 0 || instrument?.MaximalLot == null)
            {
                return maxLot;
            }

            // Reached only with a null or non-positive maxLot; the lifted comparison maxLot <= 0
            // is false when maxLot is null.
            if (instrument.MaximalLot.Value > 0 || maxLot <= 0)
            {
                return instrument.MaximalLot.Value;
            }

            return maxLot;
        }

        /// <summary>
        /// Returns the number of decimals of the lot step; FormatVolume uses it as the
        /// number of decimals.
        /// </summary>
        public static int GetRoundedLotAmount(Trading.Orders.IInstrument ins, bool showLots, ProductType productType, Account account = null)
        {
            if (ins == null)
            {
                return 0;
            }

            // A null account is replaced by the session's selected account before the lot step is
            // resolved.
            if (account is null)
            {
                account = TradeHistory.TradeApplication.Instance.Session.SelectedAccount;
            }

            var type = ins.InstrType;

            decimal minChange = GetLotStep(account, ins, productType);

            // Portfolios, and any instrument when showLots is set or it is a crypto currency, use
            // the decimals of the lot step itself; otherwise the step is scaled to units by
            // LotSize, e.g. LotSize 100 and step 0.01 give 1, so zero decimals.
            if (type == LorbeVik.Cache.Instruments.InstrumentTypeEnum.PORTFOLIO)
            {
                return Utils.GetDecimalPlaces(minChange);
            }
            else if (!showLots && type != LorbeVik.Cache.Instruments.InstrumentTypeEnum.CRYPTO_CCY)
            {
                return Utils.GetDecimalPlaces(ins.LotSize * minChange);
            }
            else
            {
                return Utils.GetDecimalPlaces(minChange);
            }
        }

        /// <summary>
        /// Returns 1 for a null instrument; the account is passed to GetLotStep as given, even when
        /// null, and the same holds for GetLotStepDecimal.
        /// </summary>
        public static double GetLotStepDouble(Trading.Orders.IInstrument ins, ProductType productType, Account account = null)
        {
            if (ins == null)
            {
                return 1;
            }

            return (double)GetLotStep(account, ins, productType);
        }

        public static decimal GetLotStepDecimal(Trading.Orders.IInstrument inst, ProductType productType, Account account = null)
        {
            if (inst == null)
            {
                return 1;
            }

            return GetLotStep(account, inst, productType);
        }

        /// <summary>
        /// With quantities in lots the amount is returned unchanged; otherwise it is divided by the
        /// lot size, e.g. 500 with LotSize 100 gives 5. A null instrument counts as lot size 1.
        /// </summary>
        public static double AmountInCash(double amount, Trading.Orders.IInstrument inst, TradeHistory.SessionSettings settings)
        {
            if (settings.IsQuantityInLots)
            {
                return amount;
            }
            else
            {
                return amount / GetLotSize(inst);
            }
        }

        /// <summary>
        /// Falls back to 1 so a null instrument never yields a zero divisor for AmountInCash.
        /// </summary>
        public static int GetLotSize(Trading.Orders.IInstrument inst)
        {
            if (inst == null)
            {
                return 1;
            }
            else
            {
                return inst.LotSize;
            }
        }

        /// <summary>The two-rendering form with a number formatter where the product type goes: the same text as the
        /// plain form (the amount rounded to the instrument's lot decimals), the formatter adding nothing to it.</summary>
        public static string FormatVolume(Trading.Orders.IInstrument instr, double volume, bool showLots, TradeHistory.NumberFormatter format)
        {
            return FormatVolume(instr, volume, showLots);
        }

        public static string FormatVolume(Trading.Orders.IInstrument instr, double volume, bool showLots, ProductType productType = ProductType.General)
        {
            // NaN yields the translated not-available text instead of a number.
            if (double.IsNaN(volume))
            {
                return Charting.Localization2.Translate("general.N_A");
            }

            double result;
            int decimals = 0;
            if (instr == null) // Incomplete data
            {
                // Without an instrument the value is rounded to three decimals and printed with
                // the default ToString, so trailing zeros are dropped and no group separators
                // appear.
                result = Math.Round(volume, 3);
            }
            else
            {
                // GetRoundedLotAmount is called without an account, so the lot step is resolved
                // for the session's selected account.
                decimals = GetRoundedLotAmount(instr, showLots, productType);
                result = Math.Round(volume, decimals);
            }

            if (instr == null)
            {
                return result.ToString();
            }
            else
            {
                // The N format pads to exactly the lot decimals and adds group separators, e.g.
                // step 0.01 gives N2 and 1234.5 prints as 1,234.50 in an English culture.
                return result.ToString("N" + decimals.ToString());
            }
        }

        /// <summary>
        /// Starts from the effective maximum lot, treating null or non-positive as unlimited
        /// (int.MaxValue). It then lowers that to the account's MaxOrderAmount divided by the
        /// instrument's LotSize when that cap is positive and smaller, e.g. effective max 500,
        /// MaxOrderAmount 10000 and LotSize 100 give 100. A null instrument returns int.MaxValue.
        /// </summary>
        public static double GetMaxOrderLots(Trading.Orders.IInstrument symbol, Account account, ProductType productType = ProductType.General)
        {
            int max = int.MaxValue;

            if (symbol == null)
            {
                return max;
            }

            if (account is null)
            {
                account = TradeHistory.TradeApplication.Instance.Session.SelectedAccount;
            }

            int? effectiveMaxLot = GetEffectiveMaxLot(account, symbol, productType);
            double? maxAmount = effectiveMaxLot.HasValue ? ((double)effectiveMaxLot.GetValueOrDefault()) : null;
            if (maxAmount == null || maxAmount <= 0)
            {
                maxAmount = max;
            }

            if (account != null && account.MaxOrderAmount > 0)
            {
                var accMaxValue = account.MaxOrderAmount / symbol.LotSize;

                if (accMaxValue < maxAmount)
                {
                    maxAmount = accMaxValue;
                }
            }
            return (double)maxAmount;
        }

        /// <summary>
        /// Returns the effective minimum lot, or 1 when the instrument is null or the resolved
        /// minimum is null, zero or negative.
        /// </summary>
        public static double GetMinOrderLots(Trading.Orders.IInstrument symbol, Account account, ProductType productType = ProductType.General)
        {
            int min = 1;

            if (symbol == null)
            {
                return min;
            }

            if (account is null)
            {
                account = TradeHistory.TradeApplication.Instance.Session.SelectedAccount;
            }

            decimal? effectiveMinLot = GetEffectiveMinLot(account, symbol, productType);
            double? minAmount = effectiveMinLot.HasValue ? ((double)effectiveMinLot.GetValueOrDefault()) : null;
            if (minAmount == null || minAmount <= 0)
            {
                return min;
            }

            return (double)minAmount;
        }

        public static double MaxAmount(Trading.Orders.IInstrument symbol, ProductType productType = ProductType.General)
        {
            // Always resolves against the session's selected account; GetMinLots below does the
            // same.
            return GetMaxOrderLots(symbol, TradeHistory.TradeApplication.Instance.Session.SelectedAccount, productType);
        }

        public static double GetMinLots(Trading.Orders.IInstrument symbol, ProductType productType = ProductType.General)
        {
            return GetMinOrderLots(symbol, TradeHistory.TradeApplication.Instance.Session.SelectedAccount, productType);
        }

        /// <summary>
        /// RiskPlan's step is used unless it is null or -1, so 0 or any other negative value from
        /// RiskPlan is returned as it is. The fallback reads instrument.LotStep directly, so the
        /// instrument must not be null; the callers shown check that first.
        /// </summary>
        public static decimal GetLotStep(Account account, Trading.Orders.IInstrument instrument, ProductType productType)
        {
            decimal? lotStep = RiskPlan.GetLotStep(account, instrument, productType);
            if (lotStep.HasValue && lotStep != -1)
            {
                return (decimal)lotStep;
            }

            return instrument.LotStep;
        }

        /// <summary>
        /// Returns an empty string when the quantity is a whole multiple of minChange, otherwise
        /// the quantity or cash message depending on isQtyInCash. The double quantity is converted
        /// to decimal before the test.
        /// </summary>
        public static string ValidateQuantity(decimal minChange, double quantity, bool isQtyInCash = false)
        {
            if (!IsMultipleOf((decimal)quantity, minChange))
            {
                if (!isQtyInCash)
                {
                    return WrongAmountMultiplicity;
                }
                else
                {
                    return CashNotMultipleMessage;
                }
            }
            return String.Empty;
        }

        public static bool IsMultipleOf(decimal value, decimal lotStep)
        {
            // Decimal remainder keeps steps like 0.1 exact: 0.3 % 0.1 is 0, while 0.25 % 0.1 is
            // 0.05. A zero lotStep throws DivideByZeroException.
            return value % lotStep == 0;
        }

        internal static bool IsPriceMustBeVisible(int orderTypeId)
        {
            // Only the three listed order type ids hide the price; every other id returns true.
            return orderTypeId switch
            {
                10070 or 10076 or -99999 => false,
                _ => true,
            };
        }
    }
    #region Class AccountPositionCache
    /// <summary>
    /// Holds per-account aggregates in seven dictionaries keyed by account id. Each setter replaces
    /// its dictionary with a new copy of the given concurrent dictionary, so later changes to the
    /// source are not seen until the setter runs again. ClearAll empties only these copies.
    /// </summary>
    public class AccountPositionCache
    {
        private Dictionary<string, decimal> _totalPositionAmounts = new Dictionary<string, decimal>();
        private Dictionary<string, decimal> _totalPositionTicks = new Dictionary<string, decimal>();
        private Dictionary<string, decimal> _averagePriceBuy = new Dictionary<string, decimal>();
        private Dictionary<string, decimal> _averagePriceSell = new Dictionary<string, decimal>();
        private Dictionary<string, decimal> _positionAmountBuy = new Dictionary<string, decimal>();
        private Dictionary<string, decimal> _positionAmountSell = new Dictionary<string, decimal>();
        private Dictionary<string, decimal> _totalProfitLoss = new Dictionary<string, decimal>();
        public void ClearAll()
        {
            _totalPositionAmounts.Clear();
            _totalPositionTicks.Clear();
            _averagePriceBuy.Clear();
            _averagePriceSell.Clear();
            _positionAmountBuy.Clear();
            _positionAmountSell.Clear();
            _totalProfitLoss.Clear();
        }
        public void SetTotalPositionAmounts(System.Collections.Concurrent.ConcurrentDictionary<string, decimal> inputAccountTotalPositionAmountDictionary)
        {
            // ToDictionary throws ArgumentNullException on a null input, leaving the previous copy
            // in place; the other setters behave the same.
            _totalPositionAmounts = inputAccountTotalPositionAmountDictionary.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
        public void SetTotalPositionTicks(System.Collections.Concurrent.ConcurrentDictionary<string, decimal> inputaccountTotalPositionTicksDictionary)
        {
            _totalPositionTicks = inputaccountTotalPositionTicksDictionary.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
        public void SetAveragePriceBuy(System.Collections.Concurrent.ConcurrentDictionary<string, decimal> inputAccountAveragePositionPriceWithAmountBuyDictionary)
        {
            _averagePriceBuy = inputAccountAveragePositionPriceWithAmountBuyDictionary.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
        public void SetAveragePriceSell(System.Collections.Concurrent.ConcurrentDictionary<string, decimal> inputAccountAveragePositionPriceWithAmountSellDictionary)
        {
            _averagePriceSell = inputAccountAveragePositionPriceWithAmountSellDictionary.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
        public void SetPositionAmountBuy(System.Collections.Concurrent.ConcurrentDictionary<string, decimal> inputAccountPositionAmountBuyDictionary)
        {
            _positionAmountBuy = inputAccountPositionAmountBuyDictionary.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
        public void SetPositionAmountSell(System.Collections.Concurrent.ConcurrentDictionary<string, decimal> inputAccountPositionAmountSellDictionary)
        {
            _positionAmountSell = inputAccountPositionAmountSellDictionary.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
        public void SetTotalProfitLoss(System.Collections.Concurrent.ConcurrentDictionary<string, decimal> inputAccountTotalProfitLossDictionary)
        {
            _totalProfitLoss = inputAccountTotalProfitLossDictionary.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
        public decimal? GetTotalPositionAmount(string accountId)
        {
            // An unknown account id gives null, and a null id throws ArgumentNullException from
            // TryGetValue; every getter below follows this pattern.
            if (_totalPositionAmounts.TryGetValue(accountId, out decimal returnValue))
            {
                return returnValue;
            }
            return null;
        }
        public decimal? GetTotalPositionTicks(string accountId)
        {
            if (_totalPositionTicks.TryGetValue(accountId, out decimal returnValue))
            {
                return returnValue;
            }
            return null;
        }
        public decimal? GetAveragePriceBuy(string accountId)
        {
            if (_averagePriceBuy.TryGetValue(accountId, out decimal returnValue))
            {
                return returnValue;
            }
            return null;
        }
        public decimal? GetAveragePriceSell(string accountId)
        {
            if (_averagePriceSell.TryGetValue(accountId, out decimal returnValue))
            {
                return returnValue;
            }
            return null;
        }
        public decimal? GetPositionAmountBuy(string accountId)
        {
            if (_positionAmountBuy.TryGetValue(accountId, out decimal returnValue))
            {
                return returnValue;
            }
            return null;
        }
        public decimal? GetPositionAmountSell(string accountId)
        {
            if (_positionAmountSell.TryGetValue(accountId, out decimal returnValue))
            {
                return returnValue;
            }
            return null;
        }
        public decimal? GetTotalProfitLoss(string accountId)
        {
            if (_totalProfitLoss.TryGetValue(accountId, out decimal returnValue))
            {
                return returnValue;
            }
            return null;
        }
        /// <summary>
        /// Picks a side from the sign of the total position amount: positive uses the buy value and
        /// buy amount, negative the sell ones, and the result is value divided by amount, e.g. 5000
        /// over 50 gives 100. A missing or zero total, or a zero or missing side amount, returns
        /// null. The account must not be null.
        /// </summary>
        public decimal? GetPriceRatio(com.TalnoNor.Trading.cache.Account account)
        {
            decimal? AveragePositionPriceForAccountWithDirection = null;
            decimal positionTicks = 0;
            // Reads the total position amount store; only its sign is used below.
            var AccountPositionTicks = GetTotalPositionAmount(account.AccountId);
            if (AccountPositionTicks.HasValue)
            {
                positionTicks = AccountPositionTicks.Value;
            }
            if (positionTicks > 0)
            {
                decimal Sum = 0;
                decimal totalAmount = 0;
                var AveragePositionPriceWithAmountBuy = GetAveragePriceBuy(account.AccountId);
                if (AveragePositionPriceWithAmountBuy.HasValue)
                {
                    Sum = AveragePositionPriceWithAmountBuy.Value;
                }
                var AccountPositionAmountBuy = GetPositionAmountBuy(account.AccountId);
                if (AccountPositionAmountBuy.HasValue)
                {
                    totalAmount = AccountPositionAmountBuy.Value;
                }
                if (totalAmount != 0)
                {
                    AveragePositionPriceForAccountWithDirection = Sum / totalAmount;
                }
            }

            if (positionTicks < 0)
            {
                decimal Sum = 0;
                decimal totalAmount = 0;
                var AveragePositionPriceWithAmountSell = GetAveragePriceSell(account.AccountId);
                if (AveragePositionPriceWithAmountSell.HasValue)
                {
                    Sum = AveragePositionPriceWithAmountSell.Value;
                }
                var AccountPositionAmountSell = GetPositionAmountSell(account.AccountId);
                if (AccountPositionAmountSell.HasValue)
                {
                    totalAmount = AccountPositionAmountSell.Value;
                }
                if (totalAmount != 0)
                {
                    AveragePositionPriceForAccountWithDirection = Sum / totalAmount;
                }
            }
            return AveragePositionPriceForAccountWithDirection;
        }
    }
    #endregion
}
