/*
 * Computes a revenue commission from a list of value items, one per operation type and amount
 * band. GetItemByType maps a CommissionTypes value to a concrete subclass tied to the parent entry
 * item. GetComission walks the value items, keeps those whose operation type matches the settings
 * and whose band contains BaseRate, and adds up what GetValue returns for each. Subclasses differ
 * in the amount they hand to the value item's GetFixedCommissionValue and in the tuple
 * GetShowFormat returns, which the display-related properties derive from the operation types and
 * values of the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Trading.CommissionSettings;

namespace com.TalnoNor.Trading.cache.Comissions.ComissionItems
{
    [Serializable]
    public abstract class RevenueCommissionItem
    {
        /// <summary>
        /// Its AssetID, compared with -2, becomes the isInstrumentQuotingCCY argument of every
        /// GetFixedCommissionValue call.
        /// </summary>
        protected RevenueCommissionEntryItem _parent;
        public CommissionPaymentType PaymentType;
        public abstract CommissionTypes Type { get; }
        /// <summary>
        /// Starts empty, so GetComission returns 0 until items are added; the setter is private, so
        /// callers fill the list rather than replace it.
        /// </summary>
        public List<RevenueCommissionValueItem> CommissionValueItems { get; private set; } = new List<RevenueCommissionValueItem>();
        public int CounterAccountID;
        public bool IsSetIB;
        public string ApplyOperationType;

        protected RevenueCommissionItem(RevenueCommissionEntryItem parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Covers ten types; any other value returns null, which callers must check before use.
        /// </summary>
        public static RevenueCommissionItem GetItemByType(CommissionTypes type, RevenueCommissionEntryItem parent)
        {
            switch (type)
            {
                case CommissionTypes.FillPerLot:
                    return new RevenueCommissionItemFillPerLot(parent);
                case CommissionTypes.PerFill:
                    return new RevenueCommissionItemPerFill(parent);
                case CommissionTypes.PerTrancaction:
                    return new RevenueCommissionItemPerTransaction(parent);
                case CommissionTypes.PerPhoneTrancaction:
                    return new RevenueCommissionItemPerPhoneTrans(parent);
                case CommissionTypes.VAT:
                    return new RevenueCommissionItemVat(parent);
                case CommissionTypes.Volume:
                    return new RevenueCommissionItemFillVolume(parent);
                case CommissionTypes.OrderVolume:
                    return new RevenueCommissionItemOrderVolume(parent);
                case CommissionTypes.VolumeWithMinPd:
                    return new RevenueCommissionItemFillVolumeWithMinPd(parent);
                case CommissionTypes.OrderPerLot:
                    return new RevenueCommissionItemOrderPerLot(parent);
                case CommissionTypes.OptionExercise:
                    return new RevenueCommissionItemOptionExercise(parent);

            }
            return null;
        }

        /// <summary>
        /// Example with one item in band From 0 To 10: BaseRate 9.7 truncates to 9, which is below
        /// 10, so it counts; BaseRate 10.2 truncates to 10 and is excluded. Every matching item is
        /// added, so overlapping bands sum.
        /// </summary>
        internal double GetComission(CommissionSettings2 par)
        {
            double result = 0.0;
            foreach (RevenueCommissionValueItem item in CommissionValueItems)
            {
                // Settings of type ALL match every item, and items of type ALL match any settings,
                // but both only when IsEnabled is set; an exact type match counts even when
                // IsEnabled is false.
                bool ok = (par.OperationType == CommissionOpearationType.ALL && par.IsEnabled) || ((item.OperationType == CommissionOpearationType.ALL) && par.IsEnabled) ||
                          (item.OperationType == par.OperationType);
                if (ok)
                {
                    // The lower bound compares the full double and is inclusive; the upper bound
                    // compares the truncated value, is exclusive, and ToAmount -1 removes it.
                    if (par.BaseRate >= item.FromAmount)
                    {
                        if((int)par.BaseRate < item.ToAmount || item.ToAmount == -1)
                            result += GetValue(item, par);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Default passes the item's own Value; OptionExercise, PerPhoneTrans, PerTransaction and
        /// Vat inherit this.
        /// </summary>
        protected virtual double GetValue(RevenueCommissionValueItem valItem, CommissionSettings2 par)
        {
            return valItem.GetFixedCommissionValue(valItem.Value, _parent.AssetID == -2, par);
        }

        /// <summary>
        /// With more than two items, true when any operation type differs from the first; with
        /// exactly two, true only when both the types and the values differ. Example: BUY 1.5 and
        /// SELL 1.5 give false; zero or one item gives false.
        /// </summary>
        public virtual bool NeedDifferent_BuySell_Short
        {
            get
            {
                if (CommissionValueItems.Count > 2 && CommissionValueItems.Any(x=> x.OperationType != CommissionValueItems[0].OperationType))
                    return true;
                if (CommissionValueItems.Count == 2 && (CommissionValueItems[0].OperationType != CommissionValueItems[1].OperationType) && (CommissionValueItems[0].Value != CommissionValueItems[1].Value))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Order matters: only OPEN first and CLOSE second with equal values count, and only for
        /// the four per-lot and volume types, so CLOSE then OPEN gives false.
        /// </summary>
        public virtual bool AreEqualBuyOpenCloseValues
        {
            get
            {
                if (CommissionValueItems != null && CommissionValueItems.Count == 2)
                {
                    if (Type == CommissionTypes.FillPerLot || Type == CommissionTypes.OrderPerLot || Type == CommissionTypes.Volume || Type == CommissionTypes.OrderVolume)
                    {
                        if (CommissionValueItems[0].OperationType== CommissionOpearationType.OPEN  && CommissionValueItems[1].OperationType == CommissionOpearationType.CLOSE && CommissionValueItems[0].Value == CommissionValueItems[1].Value)
                        {
                            return true;
                        }
                    }

                }

                return false;
            }
        }

        public bool ContainsShort
        {
            get
            {
                return CommissionValueItems.Any(x => x.OperationType == CommissionOpearationType.SHORT);
            }
        }

        public virtual bool ContainsOpenClose
        {
            get {
                // A single item never counts as open/close here, even if it is OPEN.
                if (CommissionValueItems.Count>1)
                    return CommissionValueItems.Any(x => x.OperationType == CommissionOpearationType.OPEN || x.OperationType == CommissionOpearationType.CLOSE);
                return false;
            }
        }

        public bool ContainsBuySellShort
        {
            get
            {
                return CommissionValueItems.Any(x => x.OperationType == CommissionOpearationType.SHORT
                    || x.OperationType == CommissionOpearationType.BUY ||x.OperationType == CommissionOpearationType.SELL);
            }
        }

        /// <summary>
        /// AreEqualBuyOpenCloseValues is applied last and overrides the earlier steps. Example for
        /// FillPerLot with OPEN 2 and CLOSE 2: NeedDifferent_BuySell_Short is false, so showAll
        /// stays true, then the equality check gives (false, true); with OPEN 2 and CLOSE 3,
        /// NeedDifferent is true and ContainsOpenClose is true, also giving (false, true).
        /// </summary>
        public virtual (bool showAll, bool showOpenClose) GetShowFormat()
        {
            bool showAll = true;
            bool showOpenClose = false;
            if (NeedDifferent_BuySell_Short)
            {
                showAll = false;
            }
            if (!showAll && ContainsOpenClose)
            {
                showOpenClose = true;
            }
            if (AreEqualBuyOpenCloseValues)
            {
                showAll = false;
                showOpenClose = true;
            }

            return (showAll,showOpenClose);
        }
    }

    [Serializable]
    public class RevenueCommissionItemFillPerLot : RevenueCommissionItem
    {
        public override CommissionTypes Type
        {
            get
            {
                return CommissionTypes.FillPerLot;
            }
        }

        public RevenueCommissionItemFillPerLot(RevenueCommissionEntryItem parent): base(parent)
        {
        }

        /// <summary>
        /// Scales the item's Value by PriceFactor before the value item applies its bounds;
        /// FillVolume, OrderPerLot and OrderVolume do the same.
        /// </summary>
        protected override double GetValue(RevenueCommissionValueItem valItem, CommissionSettings2 par)
        {
            return valItem.GetFixedCommissionValue(par.PriceFactor * valItem.Value, _parent.AssetID == -2, par);
        }
    }

    [Serializable]
    public class RevenueCommissionItemFillVolume : RevenueCommissionItem
    {
        public override CommissionTypes Type
        {
            get
            {
                return CommissionTypes.Volume;
            }
        }

        public RevenueCommissionItemFillVolume(RevenueCommissionEntryItem parent) : base(parent)
        {
        }

        protected override double GetValue(RevenueCommissionValueItem valItem, CommissionSettings2 par)
        {
            return valItem.GetFixedCommissionValue(par.PriceFactor * valItem.Value, _parent.AssetID == -2, par);
        }
    }


    [Serializable]
    internal class RevenueCommissionItemFillVolumeWithMinPd : RevenueCommissionItem
    {
        public override CommissionTypes Type
        {
            get
            {
                return CommissionTypes.VolumeWithMinPd;
            }
        }

        public RevenueCommissionItemFillVolumeWithMinPd(RevenueCommissionEntryItem parent) : base(parent)
        {
        }

        /// <summary>
        /// Passes PriceFactor alone, so any use of the item's Value is left to the value item's own
        /// GetFixedCommissionValue.
        /// </summary>
        protected override double GetValue(RevenueCommissionValueItem valItem, CommissionSettings2 par)
        {
            return valItem.GetFixedCommissionValue(par.PriceFactor, _parent.AssetID == -2, par);
        }

        /// <summary>
        /// Same steps as the base without the equal open/close step.
        /// </summary>
        public override (bool showAll, bool showOpenClose) GetShowFormat()
        {
            bool showAll = true;
            bool showOpenClose = false;

            if (NeedDifferent_BuySell_Short)
            {
                showAll = false;
            }

            if (!showAll && ContainsOpenClose)
            {
                showOpenClose = true;
            }

            return (showAll, showOpenClose);
        }
    }

    [Serializable]
    internal class RevenueCommissionItemOptionExercise : RevenueCommissionItem
    {
        public RevenueCommissionItemOptionExercise(RevenueCommissionEntryItem parent) : base(parent)
        {
        }

        /// <summary>
        /// Keeps the base GetValue, which passes Value unscaled, and the base GetShowFormat.
        /// </summary>
        public override CommissionTypes Type => CommissionTypes.OptionExercise;
    }

    [Serializable]
    public class RevenueCommissionItemOrderPerLot : RevenueCommissionItem
    {
        public override CommissionTypes Type
        {
            get
            {
                return CommissionTypes.OrderPerLot;
            }
        }

        public RevenueCommissionItemOrderPerLot(RevenueCommissionEntryItem parent) : base(parent)
        {
        }

        protected override double GetValue(RevenueCommissionValueItem valItem, CommissionSettings2 par)
        {
            return valItem.GetFixedCommissionValue(par.PriceFactor * valItem.Value, _parent.AssetID == -2, par);
        }
    }

    [Serializable]
    public class RevenueCommissionItemOrderVolume : RevenueCommissionItem
    {
        public override CommissionTypes Type
        {
            get
            {
                return CommissionTypes.OrderVolume;
            }
        }

        public RevenueCommissionItemOrderVolume(RevenueCommissionEntryItem parent) : base(parent)
        {
        }

        protected override double GetValue(RevenueCommissionValueItem valItem, CommissionSettings2 par)
        {
            return valItem.GetFixedCommissionValue(par.PriceFactor * valItem.Value, _parent.AssetID == -2, par);
        }
    }

    [Serializable]
    internal class RevenueCommissionItemPerFill : RevenueCommissionItem
    {
        public override CommissionTypes Type
        {
            get
            {
                return CommissionTypes.PerFill;
            }
        }

        public RevenueCommissionItemPerFill(RevenueCommissionEntryItem parent) : base(parent)
        {
        }

        /// <summary>
        /// Passes PriceFactor alone, like VolumeWithMinPd; the display format is fixed to show all.
        /// </summary>
        protected override double GetValue(RevenueCommissionValueItem valItem, CommissionSettings2 par)
        {
            return valItem.GetFixedCommissionValue(par.PriceFactor, _parent.AssetID == -2, par);
        }

        public override (bool showAll, bool showOpenClose) GetShowFormat()
        {
            return (true, false);
        }
    }

    [Serializable]
    public class RevenueCommissionItemPerPhoneTrans : RevenueCommissionItem
    {
        public override CommissionTypes Type
        {
            get
            {
                return CommissionTypes.PerPhoneTrancaction;
            }
        }

        public RevenueCommissionItemPerPhoneTrans(RevenueCommissionEntryItem parent) : base(parent)
        {
        }

        /// <summary>
        /// Fixed to show all, whatever the value items contain; PerTransaction and Vat do the same.
        /// </summary>
        public override (bool showAll, bool showOpenClose) GetShowFormat()
        {
            return (true, false);
        }
    }

    [Serializable]
    public class RevenueCommissionItemPerTransaction : RevenueCommissionItem
    {
        public override CommissionTypes Type
        {
            get
            {
                return CommissionTypes.PerTrancaction;
            }
        }

        public RevenueCommissionItemPerTransaction(RevenueCommissionEntryItem parent) : base(parent)
        {
        }

        public override (bool showAll, bool showOpenClose) GetShowFormat()
        {
            return (true, false);
        }
    }

    [Serializable]
    public class RevenueCommissionItemVat : RevenueCommissionItem
    {
        public override CommissionTypes Type
        {
            get
            {
                return CommissionTypes.VAT;
            }
        }

        public RevenueCommissionItemVat(RevenueCommissionEntryItem parent) : base(parent)
        {
        }
        public override (bool showAll, bool showOpenClose) GetShowFormat()
        {
            return (true, false);
        }
    }
}
