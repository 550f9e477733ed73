using System;
using System.Collections.Generic;

namespace App.Portfolio
{
    /// <summary>
    /// The names the asset-allocation rows read a model portfolio by.
    /// </summary>
    public sealed partial class PortfolioSnapshot
    {
        public int GetModelId() => PortfolioId;

        public string GetModelName() => Name;

        /// <summary>The model message's description (ApplyMessage keeps it in Currency).</summary>
        public string GetModelDescription() => Currency;

        /// <summary>The rebalance (liquidation) threshold in percent.</summary>
        public double GetLiquidation() => RebalanceThreshold;

        public DateTime GetCreationDate() => Timestamp;

        /// <summary>The cash line's share of the model, in percent.</summary>
        public double GetCashAllocation() => CashBalance;

        /// <summary>The overview's names: the model's cash share (= CashBalance) and its instrument allocations (= GetAllocations()).</summary>
        public double GetCashPercentage() => CashBalance;

        // The model's edit view writes the same fields back.
        public void SetName(string name) => Name = name;

        public void SetDescription(string description) => Currency = description;

        public void SetTolerance(double percent) => RebalanceThreshold = percent;

        public void SetCashAllocation(double percent) => CashBalance = percent;
    }
}
