namespace Charting
{
    /// <summary>
    /// How the chart maps and shows values: which price of a bar a drawing follows
    /// (strgBarPriceType*), the kind of price scale (linear, logarithmic, percent, ...), the value
    /// shown (price, points, yield, ...). Regular is the plain price scale. The price scale
    /// types have several names here (linear, logarithmic, inverse logarithmic, relative), one
    /// value each.
    /// </summary>
    public enum DataMode
    {
        WITHOUT_TRANSFORMATION = Regular,
        FRONTEND_WITH_SUPPRESSION_CALCULATION = Logarithmic,
        PARSER_WITH_SUPPRESSION_CALCULATION = Relative,
        Regular = 0,
        strgBarPriceTypeFirstValue = Regular,
        strgBarPriceTypeSecondValue = Logarithmic,
        strgBarPriceTypeThirdValue = Relative,
        Currency = 4,
        Percent = 5,
        Dollars = 6,
        Linear = Regular,
        Logarithmic = 8,
        InverseLogarithmic = 9,
        Log2 = InverseLogarithmic,
        RelativeToSelectedPrice = Relative,
        RelativeToMiddlePrice = Logarithmic,
        // The cross-hair's names of the series price modes: the price, its change in percent, its
        // increment in points (PRICES, PERCENTS, POINTS).
        StockPrice = Regular,
        StockPriceChange = Relative,
        StockPriceIncrement = Logarithmic,
        FakeByVolume = 15,
        PRICES = Regular,
        PERCENTS = Relative,
        POINTS = Logarithmic,
        Relative = 19,
        Price = Regular,
        Percentage = Relative,
        Basis = 22,
        Prices = Regular,
        Profit = Relative,
        Ticks = 25,
        Absolute = Regular,
        LogLinear = Logarithmic,
        LogLog = InverseLogarithmic,
        // The scale switches' name of the plain scale (LevelsTool, VerticalLinesTool, PriceRangeMeasure,
        // VisualTradingChartTool test the scale's mode against it): the mode the scale reports.
        Normal = Regular,
        // The seasonality's names of the scale modes it converts its values with: plain,
        // logarithmic, percent (the order of the three strgBarPriceType names).
        Open = Regular,
        High = Logarithmic,
        Low = Relative,
        DEFAULT = 33,
        Spread = Relative,
        Yield = Logarithmic,
        CandleChart = 36,
        BarChart = 37,
        Log = Logarithmic,
        Value = Regular,
        Para = Relative,
        month = Regular,
        log = Logarithmic,
        percent = Relative,
        Multiply = 44,
        Divide = 45,
        candle = Regular,
        charLine = Logarithmic,
        lineBar = Relative,
        // The level drawings' names of the price scale modes: plain, logarithmic, percent
        // (relative), the modes CashItemSettings converts with.
        irfDefault = Regular,
        irfTick = Logarithmic,
        irfScale = Relative,
        ckx = 52,
        gre = 53,
        absolute = 54,
        absolute_percent = 55,
    }
}
