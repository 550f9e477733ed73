namespace Trading.Orders
{
    /// <summary>
    /// Nine members numbered 0 to 8 in declaration order. Adding new ones at the end keeps the
    /// existing values.
    /// </summary>
    public enum OrderStateKind
    {
        OrderStateKindValue0,

        OrderStateKindValue1,

        OrderStateKindValue2,

        OrderStateKindValue3,

        OrderStateKindValue4,

        OrderStateKindValue5,

        OrderStateKindValue6,

        OrderStateKindValue7,

        OrderStateKindValue8,

        // The mode an order ticket is opened in, as OrderTypes.AlertKind names the same values.
        Open = OrderStateKindValue0,
        Modify = OrderStateKindValue1,
        XYEndpoints = OrderStateKindValue4
    }
}
