using System;

namespace OrderTypes
{
    /// <summary>
    /// The accessor forms the MAM panels use for the member's account, and the figures the MAM manager
    /// works out per member for the order being allocated (quantity, margins, funds after the trade), which
    /// its account rows show.
    /// </summary>
    public partial class MamAccountSettings
    {
        private double quantity;

        /// <summary>The quantity allocated to the member, in lots.</summary>
        public double GetQuantity() => quantity;

        public void SetQuantity(double value) => quantity = value;

        /// <summary>The performance fee, in percent.</summary>
        public double PerformanceFee;

        /// <summary>The maintenance margin of the member's part of the order.</summary>
        public double MaintenanceMargin;

        /// <summary>How much the trade changes the member's available funds.</summary>
        public double ImpactOnPortfolio;

        /// <summary>The member's available funds after the trade (the manager warns when below zero).</summary>
        public double AfterTradeFunds;

        public double MarginReleased;

        /// <summary>The manager's check of the member failed; ErrorText says why (null when it passed).</summary>
        public bool HasError;

        public string ErrorText;

        /// <summary>The member's own warning the manager shows under its table: the error text while the check failed.</summary>
        public string WarningText => HasError ? ErrorText : null;

        /// <summary>Clears what the manager worked out for the member (quantity, margins, funds, check result) before the
        /// group's settings are loaded again.</summary>
        public void Reset()
        {
            quantity = 0;
            MarginRequirement = 0;
            MarginReleased = 0;
            MaintenanceMargin = 0;
            ImpactOnPortfolio = 0;
            AfterTradeFunds = 0;
            HasError = false;
            ErrorText = null;
        }

        /// <summary>The member is left out of the group's orders (the MAM confirmation's "exclude" button).</summary>
        public bool IsExcluded { get; set; }

    }
}
