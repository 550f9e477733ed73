/*
 * Holds a named set of per-account settings for group trading and turns one order size into
 * per-account lots. Membership changes raise Recalculated, while edits to sizing properties such
 * as Quantity, Weight and Rate raise Changed. Recalculate first sums balance, equity and free
 * margin over active accounts that have a linked account. It then passes Allocation, Instrument,
 * Quantity and the accounts to the static CalculateLots, which writes each account's Equity and
 * Percent and the group's Minimum and Maximum order bounds. DistributeLots does the step-aligned
 * split that the proportional modes rely on, and Properties and callBack move the name, allocation
 * and ratios to and from a DynProperty editor list.
 */
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using TradeHistory;
using System;
using System.Collections;
using System.Collections.Generic;


namespace OrderTypes
{
    public partial class AccountGroup : ActionBase, IAccountGroupItem
    {
        #region Variables

        /// <summary>
        /// The group owns this list of member settings, and the constructor starts it empty.
        /// Lookups compare each entry's ToString() with the account string they are given.
        /// </summary>
        List<MamAccountSettings> accounts = null;

        public string Name { get { return name; } set { name = value; } }
        /// <summary>
        /// Minimum and Maximum stay at -1 until Recalculate runs CalculateLots, which writes them
        /// through out parameters.
        /// </summary>
        public double Minimum { get { return minimum; } }
        public double Maximum { get { return maximum; } }
        /// <summary>
        /// Replacing the whole list raises Recalculated but does not push the current Instrument or
        /// Scale onto the new entries.
        /// </summary>
        public List<MamAccountSettings> Accounts { get { return accounts; } set { accounts = value; RaiseRecalculated(); } }

        string name = "";
        double minimum = -1;
        double maximum = -1;

        /// <summary>
        /// Allocation selects the CalculateLots branch. Only LotMultiplayer, LotAllocation,
        /// ProportionalByBalance and ProportionalByEquity are sized there; any other value ends in
        /// the catch with zero bounds.
        /// </summary>
        public AllocationType Allocation = AllocationType.LotMultiplayer;

        /// <summary>
        /// Recalculate fills these totals from active, linked accounts and resets them to zero at
        /// the start of each run.
        /// </summary>
        public double TotalBalance;
        public double TotalEquity;
        public double TotalFreeMargin;
        int maxValue = 10031;
        int minValue = 10000;
        double quantity = 1d;
        double weight = 0d;
        double rate = 0d;
        int scale = 10000;

        public int OperationType;
        public int OrderType;
        public bool IsSelected;
        public string Comment;

        Action changed = null;
        Action recalculated = null;

        #endregion

        #region Events

        /// <summary>
        /// Subscribing uses a compare-and-swap loop. It builds the combined delegate from the value
        /// it read and retries if another thread replaced the field in between, so concurrent adds
        /// and removes are not lost. Recalculated uses the same pattern.
        /// </summary>
        public event Action Changed
        {
            add
            {
                Action current = changed;
                Action previous;

                do
                {
                    previous = current;
                    Action combined = (Action)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref changed, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                Action current = changed;
                Action previous;

                do
                {
                    previous = current;
                    Action combined = (Action)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref changed, combined, previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// RaiseRecalculated invokes this event, and AddAccount, RemoveAccount and the Accounts
        /// setter call RaiseRecalculated after membership changes.
        /// </summary>
        public event Action Recalculated
        {
            add
            {
                Action current = recalculated;
                Action previous;

                do
                {
                    previous = current;
                    Action combined = (Action)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref recalculated, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                Action current = recalculated;
                Action previous;

                do
                {
                    previous = current;
                    Action combined = (Action)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref recalculated, combined, previous);
                }
                while (current != previous);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each of these setters raises Changed only when the new value differs, so assigning the
        /// same value is silent.
        /// </summary>
        public int MaxValue
        {
            get { return maxValue; }
            set { if (maxValue != value) { maxValue = value; NotifyChanged(); } }
        }
        public int MinValue
        {
            get { return minValue; }
            set { if (minValue != value) { minValue = value; NotifyChanged(); } }
        }

        public double Quantity
        {
            get { return quantity; }
            set { if (quantity != value) { quantity = value; NotifyChanged(); } }
        }

        public double Weight
        {
            get { return weight; }
            set { if (weight != value) { weight = value; NotifyChanged(); } }
        }

        public double Rate
        {
            get { return rate; }
            set { if (rate != value) { rate = value; NotifyChanged(); } }
        }

        public IInstrument Instrument
        {
            get { return instrument; }
            // The instrument is copied to every account even when it is unchanged, but Changed
            // fires only on an actual change.
            set { bool tf = instrument != value; instrument = value; PropagateInstrument(); if (tf) NotifyChanged(); }
        }
        /// <summary>
        /// Writes the group's instrument into each member setting, so it relies on accounts being
        /// non-null.
        /// </summary>
        internal void PropagateInstrument()
        {
            for (int i = 0; i < accounts.Count; i++)
                accounts[i].Instrument = instrument;
        }

        IInstrument instrument;

        /// <summary>
        /// This setter has no equality check and raises no event; it always overwrites the Scale of
        /// every account.
        /// </summary>
        public int Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                for (int i = 0; i < accounts.Count; i++)
                    accounts[i].Scale = scale;
            }
        }
        #endregion

        public ProductType Product;

        public AccountGroup()
        {
            accounts = new List<MamAccountSettings>();
        }

        /// <summary>
        /// Copies the name, allocation, totals, quantity and instrument. The copy gets its own list
        /// filled with Clone() of each account setting. Quantity and Instrument setters run on the
        /// new object before any handler can be attached, so their Changed calls reach no one.
        /// </summary>
        public AccountGroup Clone()
        {
            AccountGroup result = new AccountGroup();
            result.Name = Name;
            result.Allocation = Allocation;
            result.TotalBalance = TotalBalance;
            result.TotalEquity = TotalEquity;
            result.TotalFreeMargin = TotalFreeMargin;
            result.Quantity = Quantity;
            result.Instrument = Instrument;
            result.accounts = new List<MamAccountSettings>();
            for (int i = 0; i < accounts.Count; i++)
                result.accounts.Add(accounts[i].Clone());
            return result;
        }

        /// <summary>
        /// The account is added only if FindAccount finds no match, so duplicates are ignored and
        /// raise no event. fireEvent=false lets batch callers raise Recalculated once at the end.
        /// </summary>
        public void AddAccount(string account, bool fireEvent = true)
        {
            if (FindAccount(account) == null)
            {
                accounts.Add(new MamAccountSettings(account));
                if (fireEvent)
                    RaiseRecalculated();
            }
        }

        /// <summary>
        /// Adds the specified account object to the group
        /// </summary>
        /// <param name="correctAccount">correct account</param>
        /// <param name="fireEvent">fire event after</param>
        public void AddAccount(Account correctAccount, bool fireEvent = true)
        {
            if (FindAccount(correctAccount.AccountLogin) == null)
            {
                accounts.Add(new MamAccountSettings(correctAccount));
                if (fireEvent)
                    RaiseRecalculated();
            }
        }

        /// <summary>
        /// An unknown account is ignored; an actual removal raises Recalculated.
        /// </summary>
        public void RemoveAccount(string account)
        {
            var ac = FindAccount(account);
            if (ac != null)
            {
                accounts.Remove(ac);
                RaiseRecalculated();
            }
        }

        /// <summary>
        /// Returns the account's Ratio, or -1 when the account is not in the group.
        /// AccountGroupManager.GetAccountRatio returns 1 in that case instead.
        /// </summary>
        public double GetAccountValue(string account)
        {
            var ac = FindAccount(account);
            if (ac != null)
                return ac.Ratio;
            return -1;
        }

        /// <summary>
        /// Updates only Ratio and raises no event, so lots do not follow until Recalculate runs.
        /// </summary>
        public void SetAccountValue(string account, double value)
        {
            var ac = FindAccount(account);
            if (ac != null)
                ac.Ratio = value;
        }

        /// <summary>
        /// A linear search returns the first entry whose ToString() equals the string, or null.
        /// </summary>
        public MamAccountSettings FindAccount(string account)
        {
            for (int i = 0; i < accounts.Count; i++)
                if (accounts[i].ToString() == account)
                    return accounts[i];
            return null;
        }

        public void RaiseRecalculated()
        {
            if (recalculated != null)
                recalculated();
        }

        /// <summary>
        /// Passing needRecalculate=false refreshes only the three totals. Minimum, Maximum and the
        /// per-account lots then keep their previous values.
        /// </summary>
        public void Recalculate(bool needRecalculate = true)
        {
            // Основной расчет
            var dataManager = TradeApplication.Instance.TradeManager;
            // Only active accounts that have a linked account count toward the totals. The
            // multi-asset path reads AssetBalance without a null check.
            TotalBalance = TotalEquity = TotalFreeMargin = 0;
            for (int i = 0; i < Accounts.Count; i++)
            {
                MamAccountSettings ac = Accounts[i];
                if (ac.LinkedAccount != null && ac.IsActive)
                {
                    // Balance prefers the asset balance in cross price. Without one, it takes the
                    // raw balance in single-vendor mode and the cross-price balance otherwise.
                    TotalBalance += ac.AssetBalance != null ? ac.AssetBalance.BalanceCrossPrice : dataManager.isSingleVendorMode ? ac.LinkedAccount.Balance : ac.LinkedAccount.BalanceCrossPrice;

                    // For a single strategy the balance-plus-MTM value is summed as it is;
                    // otherwise it is converted by the asset's or the account's cross price.
                    if (dataManager.StrategyInfo.IsSingle)
                        TotalEquity += Utils.GetAccountValue(HotKeyAction.BalancePlusMtm, ac.LinkedAccount, ac.AssetBalance, null);
                    else
                        TotalEquity += Utils.GetAccountValue(HotKeyAction.BalancePlusMtm, ac.LinkedAccount, ac.AssetBalance, null) * (ac.AssetBalance != null ? ac.AssetBalance.getCrossPrice() : ac.LinkedAccount.getCrossPrice());

                    // Free margin is balance plus all risks, minus maintenance margin and
                    // order-blocked funds. Multi-asset accounts use the asset balance converted by
                    // cross price, single-vendor mode uses raw values, and other cases use the
                    // cross-price variants. Without an asset balance, only the balance term
                    // counts.
                    TotalFreeMargin += ac.LinkedAccount.AccountType == AccountType.MultiAsset ?
                        (ac.AssetBalance.BalancePlusAllRisks - (ac.AssetBalance.MaintanceMargin + ac.AssetBalance.BlockedForOrders)) * ac.AssetBalance.getCrossPrice() :
                        dataManager.isSingleVendorMode ? ac.LinkedAccount.BalancePlusAllRisks - (ac.AssetBalance != null ? ac.AssetBalance.MaintanceMargin + ac.AssetBalance.BlockedForOrders : 0) :
                        ac.LinkedAccount.BalancePlusAllRisksCrossPrice - (ac.AssetBalance != null ? ac.AssetBalance.MaintMarginForPositionCrossPrice + ac.AssetBalance.BlockedForOrdersCrossPrice : 0);
                }
            }

            if (needRecalculate)
                CalculateLots(Allocation, Instrument, Quantity, Accounts, out minimum, out maximum, Product);
        }

        /// <summary>
        /// The method is static, so it can size any account list. It writes Equity (the lot size)
        /// and Percent on the passed settings and returns the order-size bounds. Any exception,
        /// including NotSupportedException for an unsupported allocation, sets both bounds to zero
        /// and is logged, possibly after some accounts were already updated.
        /// </summary>
        public static void CalculateLots(AllocationType AllocationType, IInstrument Instrument, double QuantityTotal, List<MamAccountSettings> Accounts, out double numericMinimum, out double numericMaximum, ProductType productType)
        {
            try
            {
                // Without an instrument there are no lot limits, so the bounds default to 0..1 and
                // the accounts are left untouched.
                if (Instrument == null)
                {
                    numericMinimum = 0d;
                    numericMaximum = 1;
                    return;
                }

                double maxLot = Trading.Orders.LotLimits.MaxAmount(Instrument, productType);
                decimal minLot = (decimal)Trading.Orders.LotLimits.GetMinLots(Instrument, productType);
                decimal minLotStep = Instrument.LotStep;
                // Each account trades QuantityTotal times its own Ratio, rounded to the lot step;
                // for example, quantity 2 with ratio 1.5 gives 3 lots. A result below the minimum
                // lot becomes 0, and every active account gets Percent 100.
                if (AllocationType == AllocationType.LotMultiplayer)
                {
                    for (int k = 0; k < Accounts.Count; k++)
                    {
                        MamAccountSettings klc = Accounts[k];
                        // Inactive or unlinked accounts get Percent 0 but keep their previous
                        // Equity here, unlike the proportional branch, which also zeros Equity.
                        if (klc.LinkedAccount == null || !klc.IsActive)
                        {
                            klc.Percent = 0d;
                            continue;
                        }

                        // The group maximum shrinks to the smallest per-order limit among the
                        // active accounts.
                        maxLot = Math.Min(maxLot, Trading.Orders.LotLimits.GetMaxOrderLots(Instrument, klc.LinkedAccount, productType));

                        klc.Equity = QuantityTotal * klc.Ratio;

                        if (Instrument != null)
                        {
                            klc.Equity = (double)Utils.RoundToTick((decimal)klc.Equity, minLotStep);

                            if (klc.Equity < (double)minLot)
                                klc.Equity = 0;

                        }

                        klc.Percent = 100d;

                    }

                    numericMinimum = (double)minLot;
                    numericMaximum = maxLot;
                }
                else if (AllocationType == AllocationType.LotAllocation || AllocationType == AllocationType.ProportionalByBalance || AllocationType == AllocationType.ProportionalByEquity)
                {
                    // totalKoef sums the weight of each active account. The weight is the Ratio,
                    // the balance rounded to the account's point digits, or the MarketValue.
                    // Accounts1 keeps only those accounts.
                    decimal totalKoef = 0;
                    List<MamAccountSettings> Accounts1 = new List<MamAccountSettings>();
                    for (int k = 0; k < Accounts.Count; k++)
                    {
                        MamAccountSettings klc = Accounts[k];
                        if (klc.LinkedAccount == null || !klc.IsActive)
                        {
                            klc.Percent = 0d;
                            klc.Equity = 0d;
                            continue;
                        }

                        if (AllocationType == AllocationType.LotAllocation)
                            totalKoef += (decimal)klc.Ratio;
                        else if (AllocationType == AllocationType.ProportionalByBalance)
                        {
                            if (klc.AssetBalance != null)
                                totalKoef += (decimal)Math.Round(klc.AssetBalance.BalanceCrossPrice, klc.LinkedAccount.point);
                            else
                                totalKoef += (decimal)Math.Round(klc.LinkedAccount.BalanceCrossPrice, klc.LinkedAccount.point);
                        }
                        else if (AllocationType == AllocationType.ProportionalByEquity)
                            totalKoef += (decimal)Math.Round(klc.MarketValue, klc.LinkedAccount != null ? klc.LinkedAccount.point : 2);

                        Accounts1.Add(klc);
                    }

                    // The descending sort by weight, with ties broken by MarketValue descending,
                    // matters because lstKoef, the lots array and Accounts1 share this order.
                    // DistributeLots hands leftover steps to the front first, and the Percent
                    // rounding remainder goes to Accounts1[0].
                    Accounts1.Sort(delegate (MamAccountSettings x, MamAccountSettings y)
                    {
                        int tk = 0;
                        if (AllocationType == AllocationType.LotAllocation)
                            tk = y.Ratio.CompareTo(x.Ratio);
                        else if (AllocationType == AllocationType.ProportionalByBalance)
                        {
                            decimal xa = y.AssetBalance != null ? (decimal)y.AssetBalance.BalanceCrossPrice : (decimal)y.LinkedAccount.BalanceCrossPrice;
                            tk = xa.CompareTo(x.AssetBalance != null ? (decimal)x.AssetBalance.BalanceCrossPrice : (decimal)x.LinkedAccount.BalanceCrossPrice);
                        }
                        else if (AllocationType == AllocationType.ProportionalByEquity)
                            tk = y.MarketValue.CompareTo(x.MarketValue);

                        if (tk == 0)
                            tk = y.MarketValue.CompareTo(x.MarketValue);

                        return tk;
                    });

                    // A zero total becomes 1 so that the later decimal divisions by totalKoef
                    // cannot throw.
                    if (totalKoef == 0)
                        totalKoef = 1;

                    List<decimal> lstKoef = new List<decimal>();
                    decimal minKoef = decimal.MaxValue;
                    double tkk = 0;
                    for (int k = 0; k < Accounts1.Count; k++)
                    {
                        var klc = Accounts1[k];

                        double tLotAj = 0;
                        if (AllocationType == AllocationType.LotAllocation)
                            tLotAj = klc.Ratio;
                        else if (AllocationType == AllocationType.ProportionalByBalance)
                            tLotAj = klc.AssetBalance != null ? klc.AssetBalance.BalanceCrossPrice : klc.LinkedAccount.BalanceCrossPrice;
                        else if (AllocationType == AllocationType.ProportionalByEquity)
                            tLotAj = klc.MarketValue;

                        tLotAj = Math.Round(tLotAj, klc.LinkedAccount != null ? klc.LinkedAccount.point : 2);

                        minKoef = Math.Min(minKoef, (decimal)tLotAj);
                        decimal cLotsMax = (decimal)Trading.Orders.LotLimits.GetMaxOrderLots(Instrument, klc.LinkedAccount, productType);
                        // Each account caps the group total at its per-order maximum times
                        // totalKoef over its weight, which is the size whose share would just
                        // reach that maximum. For example, a maximum of 50 lots with weight 100 of
                        // 400 gives 200. The cap is rounded down to the lot step.
                        maxLot = Utils.RoundDownToStep(Math.Min(maxLot, (double)cLotsMax * (double)totalKoef / tLotAj), (double)minLotStep);
                        lstKoef.Add((decimal)tLotAj);
                    }
                    // numericMinimum is the smallest total that still gives the lightest account
                    // minLot: totalKoef/minKoef*minLot, ceiled to whole lot steps. For example,
                    // weights 300 and 100 with minLot 0.5 and step 0.5 give 4*0.5 = 2, which is 4
                    // steps, so the minimum is 2 before the final RoundToNearestStep.
                    if (minKoef > 0)
                    {
                        numericMinimum = Convert.ToDouble(totalKoef / minKoef) * Convert.ToDouble(minLot);
                        numericMinimum = minLotStep < 1 ? numericMinimum / (double)minLotStep : (numericMinimum * (double)minLotStep);
                        numericMinimum = Math.Ceiling(numericMinimum);
                        numericMinimum = minLotStep < 1 ? numericMinimum * (double)minLotStep : numericMinimum / (double)minLotStep;
                        numericMinimum = Utils.RoundToNearestStep(numericMinimum, (double)minLotStep);
                    }
                    else
                    {
                        // A zero smallest weight falls back to the instrument's minimum lot.
                        numericMinimum = (double)minLot;
                    }
                    numericMaximum = maxLot;
                    // DistributeLots returns null for a non-positive quantity, weight total,
                    // minimum lot or step, or for an empty list. The accounts then keep their
                    // previous Equity and Percent.
                    decimal[] lots = DistributeLots(lstKoef, totalKoef, (decimal)QuantityTotal, minLot, minLotStep);
                    if (lots != null)
                    {
                        for (int k = 0; k < Accounts1.Count; k++)
                        {
                            MamAccountSettings klc = Accounts1[k];
                            klc.Equity = (double)lots[k];

                            // Percent is the account's share of QuantityTotal, rounded to two
                            // decimals.
                            double ting = Math.Round(klc.Equity * 100 / QuantityTotal, 2);
                            klc.Percent = ting;
                            tkk += ting;
                        }

                        // If rounding leaves the sum off 100, the first and heaviest account takes
                        // the difference. For example, three equal shares of 33.33 sum to 99.99,
                        // so the first becomes 33.34.
                        if (tkk != 100 && Accounts1.Count > 0)
                        {
                            Accounts1[0].Percent = 100 - (tkk - Accounts1[0].Percent);
                        }
                    }
                }
                else
                    throw new NotSupportedException();
            }
            catch (Exception ex)
            {
                numericMinimum = 0d;
                numericMaximum = 0d;
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Splits amount across the weights in list order and returns lots aligned with listKoef,
        /// or null on invalid input or on any exception.
        /// </summary>
        public static decimal[] DistributeLots(List<decimal> listKoef, decimal totalK, decimal amount, decimal minVal,
           decimal minLotStep)
        {
            try
            {
                if (listKoef == null || listKoef.Count == 0 || amount <= 0 || minVal <= 0 || minLotStep <= 0 ||
                    totalK <= 0) return null;

                decimal[] result = new decimal[listKoef.Count];

                decimal allLots = 0;
                decimal lots1;
                for (int i = 0; i < result.Length; i++)
                {
                    // The long cast truncates each share down to a whole number of lot steps, and
                    // shares below minVal become 0. For example, weights 2 and 1 of 3, with amount
                    // 1 and step 0.1, give 0.6 and 0.3.
                    lots1 = (long)((listKoef[i] * amount / totalK) / minLotStep) *
                                  minLotStep;

                    if (lots1 < minVal)
                        lots1 = 0;

                    result[i] = lots1;
                    allLots += result[i];
                }

                // The leftover (0.1 in that example) is handed out one step at a time from the
                // first account onward, so the first gets 0.7. A pass stops at the first account
                // whose share is below minVal, so that account and those after it get nothing. Any
                // remainder below one step stays unallocated.
                decimal dif = amount - allLots;

                bool isOk = true;
                while (isOk && dif >= minLotStep)
                {
                    isOk = false;
                    for (int i = 0; i < listKoef.Count && dif >= minLotStep && result[i] >= minVal; i++)
                    {
                        result[i] += minLotStep;
                        dif -= minLotStep;
                        isOk = true;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return null;
            }
        }

        #region Overrides

        /// <summary>
        /// AccountGroupManager strips this bracketed form with TrimStart('[') and TrimEnd(']') when
        /// FindGroup, GroupExists and similar lookups search by name.
        /// </summary>
        public override string ToString()
        {
            return "[" + Name + "]";
        }

        #endregion

        /// <summary>
        /// In Persentage mode every Ratio is scaled so the ratios sum to 100; for example, 1 and 3
        /// become 25 and 75. An all-zero sum leaves the ratios unchanged, and other modes do
        /// nothing.
        /// </summary>
        public void NormalizePercentages()
        {
            if (Allocation == AllocationType.Persentage)
            {
                double sf = 0;
                for (int i = 0; i < accounts.Count; i++)
                    sf += accounts[i].Ratio;
                sf /= 100d;
                for (int i = 0; i < accounts.Count; i++)
                    if (sf != 0)
                        accounts[i].Ratio = (accounts[i].Ratio / sf);
            }
        }

        public void NotifyChanged()
        {
            if (changed != null)
                changed();
        }

        /// <summary>
        /// Builds the editor list: Name, then Allocation shown as the label at the enum's integer
        /// index, then one Double entry per account keyed by its ToString(), with range 0 to 100
        /// and step 1. callBack reads the entries back by the same keys.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                var allocationTypesMassiv = new object[] { "Fixed", "Percentage", "By Balance" };

                AccountGroup mgr = this;
                ArrayList pr = new ArrayList();
                pr.Add(new DynProperty("Name", mgr.Name, DynPropertyType.String, "property.General"));
                pr.Add(new DynProperty("Allocation", allocationTypesMassiv[(int)mgr.Allocation], (DynPropertyType.Enum | DynPropertyType.EditMask), "property.General", allocationTypesMassiv));

                string str1 = "Account Ratio";
                for (int i = 0; i < mgr.Accounts.Count; i++)
                {
                    var pr1 = new DynProperty(mgr.Accounts[i].ToString(), mgr.Accounts[i].Ratio, DynPropertyType.Double, str1);
                    pr1.MinValue = 0d;
                    pr1.MaxValue = 100d;
                    pr1.Increment = 1d;
                    pr1.DecimalPlaces = 2;

                    pr.Add(pr1);
                }

                return pr;
            }
        }

        /// <summary>
        /// The Allocation label is matched against four labels and maps to Fixed, Persentage,
        /// Balance or Margin; with no match, Allocation stays unchanged. Each account's ratio is
        /// then written through SetAccountValue, which raises no events.
        /// </summary>
        public void callBack(ArrayList v)
        {
            AccountGroup mgr = this;
            var allocationTypesMassiv = new object[] { "Fixed", "Percentage", "By Balance", "By Margin" };

            mgr.Name = (string)DynProperty.GetValue(v, "Name");
            string AT = (string)DynProperty.GetValue(v, "Allocation");

            if (AT == allocationTypesMassiv[0].ToString())
                mgr.Allocation = AllocationType.Fixed;
            if (AT == allocationTypesMassiv[1].ToString())
                mgr.Allocation = AllocationType.Persentage;
            if (AT == allocationTypesMassiv[2].ToString())
                mgr.Allocation = AllocationType.Balance;
            if (AT == allocationTypesMassiv[3].ToString())
                mgr.Allocation = AllocationType.Margin;

            for (int i = 0; i < mgr.Accounts.Count; i++)
                mgr.SetAccountValue(mgr.Accounts[i].ToString(), (double)DynProperty.GetValue(v, mgr.Accounts[i].ToString()));
        }
    }
}
