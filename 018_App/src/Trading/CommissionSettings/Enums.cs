namespace Trading.CommissionSettings
{
    /// <summary>
    /// Both enums start at zero, so default(InstantDeliveryTool) is Tool0 and default(FeeVariant)
    /// is Variant0.
    /// </summary>
    public enum InstantDeliveryTool
    {
        Tool0 = 0,
        Tool1 = 1,
        Tool2 = 2,
        Tool3 = 3,

        // The money lines of the order entry's info block the tools stand for, in their order
        // (net receive, gross receive, net pay, gross pay; CommissionItem).
        INSTANTMONEYNETFORECIVE = Tool0,
        INSTANTMONEYGROSSFORECIVE = Tool1,
        INSTANTMONEYNETFORPAYMENT = Tool2,
        INSTANTMONEYGROSSFORPAYMENT = Tool3,
    }

    public enum FeeVariant
    {
        Variant0 = 0,
        Variant1 = 1,
        Variant2 = 2,

        // What a fee tier's bounds measure (CommissionItem.GetFeeString: 0 the amount, 1 the
        // price, 2 the price or the last price).
        Money = Variant0,
        PRICE = Variant1,
        PRICEorLAST = Variant2,
    }
}
