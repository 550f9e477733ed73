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
    }

    public enum FeeVariant
    {
        Variant0 = 0,
        Variant1 = 1,
        Variant2 = 2,
    }
}
