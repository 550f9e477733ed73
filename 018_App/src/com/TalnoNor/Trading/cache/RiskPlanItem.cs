namespace com.TalnoNor.Trading.cache
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represent RiskPlanItem
    /// </summary>
    [Serializable]
    public partial class RiskPlanItem
    {
        /// <summary>
        /// ProductType for RiskPlanItem
        /// </summary>
        public ProductType ProductType;

        /// <summary>
        /// CalculateMarginType for RiskPlanItem
        /// </summary>
        public MarginTypes? CalculateMarginType;

        /// <summary>
        /// MarginMode for RiskPlanItem
        /// </summary>
        public MarginModes? MarginMode;

        /// <summary>
        /// UseSameCrossPriceForOpenClose for RiskPlanItem
        /// </summary>
        public bool? UseSameCrossPriceForOpenClose;

        /// <summary>
        /// HedgedMarginCallSize for RiskPlanItem
        /// </summary>
        public double? HedgedMarginCallSize;

        /// <summary>
        /// HedgedMarginCallCoeff for RiskPlanItem
        /// </summary>
        public double? HedgedMarginCallCoeff;

        /// <summary>
        /// UseOvernightMargin for RiskPlanItem
        /// </summary>
        public bool? UseOvernightMargin;

        /// <summary>
        /// UseLongShortMargin for RiskPlanItem
        /// </summary>
        public bool? UseLongShortMargin;

        /// <summary>
        /// MarginCoefficient for RiskPlanItem
        /// </summary>
        public double? MarginCoefficient;

        /// <summary>
        /// UseOpenPriceInMargin for RiskPlanItem
        /// </summary>
        public bool? UseOpenPriceInMargin;

        /// <summary>
        /// UseUnsettledProfitAndOpenProfitInMarginAvailable for RiskPlanItem
        /// </summary>
        public bool? UseUnsettledProfitAndOpenProfitInMarginAvailable;

        /// <summary>
        /// UseUnsettledCashForStocksInMarginAvailable for RiskPlanItem
        /// </summary>
        public bool? UseUnsettledCashForStocksInMarginAvailable;

        /// <summary>
        /// UseUnsettledNegativeStockOperationInWA for RiskPlanItem
        /// </summary>
        public bool? UseUnsettledNegativeStockOperationInWA;

        /// <summary>
        /// UseUnsettledPositiveStockOperationInWA for RiskPlanItem
        /// </summary>
        public bool? UseUnsettledPositiveStockOperationInWA;

        /// <summary>
        /// UseUnsettledProfitInWA for RiskPlanItem
        /// </summary>
        public bool? UseUnsettledProfitInWA;

        /// <summary>
        /// IsShortable for RiskPlanItem
        /// </summary>
        public bool? IsShortable;

        /// <summary>
        /// IsPositionCloseOnly for RiskPlanItem
        /// </summary>
        public bool? IsPositionCloseOnly;

        /// <summary>
        /// MaxLot for RiskPlanItem
        /// </summary>
        public int? MaxLot;

        /// <summary>
        /// MinLot for RiskPlanItem
        /// </summary>
        public decimal? MinLot;

        /// <summary>
        /// MaxPositionQtyPerSymbol for RiskPlanItem
        /// </summary>
        public int? MaxPositionQtyPerSymbol;

        /// <summary>
        /// AllowToWithdrawUnrealizedProfit for RiskPlanItem
        /// </summary>
        public bool? AllowToWithdrawUnrealizedProfit { get; set; }

        /// <summary>
        /// UseUnsettledCollateralInMA for RiskPlanItem
        /// </summary>
        public bool? UseUnsettledCollateralInMA;

        /// <summary>
        /// UseUnsettledCollateralInWA for RiskPlanItem
        /// </summary>
        public bool? UseUnsettledCollateralInWA;

        /// <summary>
        /// MarginCoefficients for RiskPlanItem
        /// </summary>
        public List<MarginCoefficients> MarginCoeficientList { get; private set; } = new List<MarginCoefficients>();

        /// <summary>
        /// AllowOvernightTrading for RiskPlanItem
        /// </summary>
        public bool? AllowOvernightTrading;
    }
}
