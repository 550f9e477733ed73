namespace Trading.Orders
{
    /// <summary>
    /// Nine members, implicitly 0 to 8. Reordering them changes their numbers.
    /// </summary>
    public enum GroupKind
    {
        GroupKindValue0,

        GroupKindValue1,

        GroupKindValue2,

        GroupKindValue3,

        GroupKindValue4,

        GroupKindValue5,

        GroupKindValue6,

        GroupKindValue7,

        GroupKindValue8
    }
}
