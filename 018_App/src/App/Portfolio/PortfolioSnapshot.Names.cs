using System;
using System.Collections.Generic;

namespace App.Portfolio
{
    /// <summary>
    /// The names the asset-allocation rows read a model portfolio by.
    /// </summary>
    public sealed partial class PortfolioSnapshot
    {
        // The model's edit view writes the same fields back.
        public void SetName(string name) => Name = name;

        public void SetDescription(string description) => Currency = description;

        public void SetTolerance(double percent) => RebalanceThreshold = percent;

        public void SetCashAllocation(double percent) => CashBalance = percent;
    }
}
