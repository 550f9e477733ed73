namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        // The row keys under the names GetInstrumentItems and its helpers (.6) use: the key of the same row in
        // InstrumentDetailsPanel2.cs where that list has it, else a key of its own in the same form.
        // Rows that repeat per item (commissions, margins, variable ticks) append "^*^" and the item, as
        // ParseCommissionIndex and DrawTwoColumnText split them.
        private const string GuiSeparator = comissionSplitter;
        private static string Description => _DESCRIPTION;
        private static string InstrumentType => _ASSET_CLASS;
        private static string Exchange => _EXCHANGE_TRADING;
        private static string Isin => _ISIN;
        private const string ExchangeTicker = "InstrumentDetailsPanel.ExchangeTicker";
        private const string ShortName = "InstrumentDetailsPanel.ShortName";
        private const string Section = "InstrumentDetailsPanel.Section";
        private const string InstrumentId = "InstrumentDetailsPanel.InstrumentId";
        private const string IssueCountry = "InstrumentDetailsPanel.IssueCountry";
        private const string SettlementType = "InstrumentDetailsPanel.SettlementType";
        private const string TradingCurrency = "InstrumentDetailsPanel.TradingCurrency";
        private const string QuotingTypeKey = "InstrumentDetailsPanel.QuotingTypeKey";
        private const string QuotingBasis = "InstrumentDetailsPanel.QuotingBasis";
        private const string MinQuoteIncrement = "InstrumentDetailsPanel.MinQuoteIncrement";
        private const string ListingLevel = "InstrumentDetailsPanel.ListingLevel";
        private const string PriceType = "InstrumentDetailsPanel.PriceType";
        private const string ExchangeTimeZone = "InstrumentDetailsPanel.ExchangeTimeZone";
        private const string UserTimeZone = "InstrumentDetailsPanel.UserTimeZone";
        private const string ForIis = "InstrumentDetailsPanel.ForIis";
        private const string InstrumentIdCode = "InstrumentDetailsPanel.InstrumentIdCode";
        private const string SendToBroker = "InstrumentDetailsPanel.SendToBroker";
        private const string DurationInfo = "InstrumentDetailsPanel.DurationInfo";
        private const string OrderPriceExpirationTime = "InstrumentDetailsPanel.OrderPriceExpirationTime";
        private const string OrderPriceValidationRange = "InstrumentDetailsPanel.OrderPriceValidationRange";
        private const string IssueSize = "InstrumentDetailsPanel.IssueSize";
        private const string BasicRiskRate = "InstrumentDetailsPanel.BasicRiskRate";
        private const string VariableRiskRate = "InstrumentDetailsPanel.VariableRiskRate";
        private const string DefaultPointCost = "InstrumentDetailsPanel.DefaultPointCost";
        private const string ExpirationDate = "InstrumentDetailsPanel.ExpirationDate";
        private const string Exerciseremark = "InstrumentDetailsPanel.Exerciseremark";
        private const string DayPosCalcFmtType = "InstrumentDetailsPanel.DayPosCalcFmtType";
        private const string VmPosCalcType = "InstrumentDetailsPanel.VmPosCalcType";
        private const string Uin = "InstrumentDetailsPanel.Uin";
        private const string StockBorrowRate = "InstrumentDetailsPanel.StockBorrowRate";
        private const string PutOfferDate = "InstrumentDetailsPanel.PutOfferDate";
        private const string PretradeRiskRow1 = "InstrumentDetailsPanel.PretradeRiskRow1";
        private const string PretradeRiskRow2 = "InstrumentDetailsPanel.PretradeRiskRow2";
        private const string OverPosCalcFmtType = "InstrumentDetailsPanel.OverPosCalcFmtType";
        private const string OverPlanChildrenCount = "InstrumentDetailsPanel.OverPlanChildrenCount";
        private const string OrdPosCalcFmtType = "InstrumentDetailsPanel.OrdPosCalcFmtType";
        private const string OrdPlanChildrenCount = "InstrumentDetailsPanel.OrdPlanChildrenCount";
        private const string OptionType = "InstrumentDetailsPanel.OptionType";
        private const string OfferDate = "InstrumentDetailsPanel.OfferDate";
        private const string LeverageTable = "InstrumentDetailsPanel.LeverageTable";
        private const string KsuiCode = "InstrumentDetailsPanel.KsuiCode";
        private const string IssueDate = "InstrumentDetailsPanel.IssueDate";
        private const string FundType = "InstrumentDetailsPanel.FundType";
        private const string CustodialTable = "InstrumentDetailsPanel.CustodialTable";
        private const string CouponType = "InstrumentDetailsPanel.CouponType";
        private const string CouponPeriod = "InstrumentDetailsPanel.CouponPeriod";
        private const string CouponFrequency = "InstrumentDetailsPanel.CouponFrequency";
        private const string CalendarProfileHaircuts = "InstrumentDetailsPanel.CalendarProfileHaircuts";
        private const string BuybackDate = "InstrumentDetailsPanel.BuybackDate";
        private const string BasisPosCalcFmtType = "InstrumentDetailsPanel.BasisPosCalcFmtType";
        private const string BasisPlanChildrenCount = "InstrumentDetailsPanel.BasisPlanChildrenCount";
        private const string BasisOvernightPosCalcFmtType = "InstrumentDetailsPanel.BasisOvernightPosCalcFmtType";
        private const string BasisOvernightPlanChildrenCount = "InstrumentDetailsPanel.BasisOvernightPlanChildrenCount";
        private const string AmortizationType = "InstrumentDetailsPanel.AmortizationType";
        private const string product_type_position = "InstrumentDetailsPanel.ProductType.Position";
        private const string product_type_transaction = "InstrumentDetailsPanel.ProductType.Transaction";
        private const string MarginAvailableKey = "InstrumentDetailsPanel.MarginAvailable";
        private const string ChangeMarginModesKey = "InstrumentDetailsPanel.ChangeMarginModes";
        private const string SkipStopAndProfitKey = "InstrumentDetailsPanel.SkipStopAndProfit";
        private const string SkipEntryRateKey = "InstrumentDetailsPanel.SkipEntryRate";

        /// <summary>
        /// The general-information rows BuildPanelItemGroups (.2) lays out from sort index 70: the .cs keys of the
        /// instrument's descriptive fields, in the order the older details panel lists its general group.
        /// </summary>
        private static string[] AllCategories => new[]
        {
            _SYMBOL, _DESCRIPTION, _EXCHANGE_TRADING, _EXCHANGE_MARKET_DATA, _ASSET_CLASS, _UNDERLIER, _DELIVERY_METHOD,
            _CONTACT_MONTH, _FIRST_TRADE_DATE, _LAST_TRADE_DATE, _NOTICE_DATE, _SETTLEMENT_DATE, _STRIKE_PRICE,
            _TRADING_BALANCE, _MATURITY_DATE, _FACE_VALUE, _COUPON_RATE, _COUPON_CYCLE, _YTM, _ACCRUED_INTEREST,
            _PREVIOUS_PAYMENT_DATE, _NEXT_PAYMENT_DATE, _EXP1, _YIELD, _ISIN, _INSTRUMENT_INDUSTRY, _INSTRUMENT_SECTOR,
            _OPTION_EXERCISE_STYLE
        };

        // The fee group's side and currency rows (.2 puts them after the fee rows).
        private const string FeeSideLabel = "InstrumentDetailsPanel.Fees.Side";
        private const string FeeCurrencyLabel = "InstrumentDetailsPanel.Fees.Currency";

        /// <summary>
        /// The charge rows (.cs calls their map ExchangeCommission): the commission kinds the commission model shows
        /// (CommissionItem's show order) that the Fee list does not hold.
        /// </summary>
        private static string[] Charges => new[]
        {
            "InstrumentDetailsPanel.PerOrderVolume",
            "InstrumentDetailsPanel.VolumeWithMinPD",
            "InstrumentDetailsPanel.OptionExercise"
        };

        /// <summary>
        /// The other charge rows (.cs: Extension): the commission kinds the commission model knows by key that
        /// neither the Fee list nor Charges holds.
        /// </summary>
        private static string[] OtherCharges => new[]
        {
            "InstrumentDetailsPanel.Volume",
            "InstrumentDetailsPanel.OrderVolume"
        };

        // The postfixes of a row key's intraday (short day) and overnight (long day) variants, which
        // ResolveProductTypeKey (.4) strips before it reads the value, and the session row it reads for the first
        // product type available (the .cs trading-session row). No key list names them; spelled from the names.
        private const string dayShortPostfix = ".DayShort";
        private const string dayLongPostfix = ".DayLong";

        /// <summary>The keys whose rows repeat per price band of a variable tick size.</summary>
        private static string[] VariableTickProperties => new[] { _TICK_COST, _TICK_SIZE };
    }
}
