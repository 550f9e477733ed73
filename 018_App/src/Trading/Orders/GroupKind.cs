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

        GroupKindValue8,

        // The categories of an event-log entry under the names EventLogger.GetCategory uses, in
        // the order it checks them.
        EXPIRY = GroupKindValue0,
        CLOSEOUT = GroupKindValue1,
        COMMENT = GroupKindValue2,
        ERROR = GroupKindValue3,
        FILL = GroupKindValue4,
        NEW_ORDER = GroupKindValue5,
        CHANGED_ORDER = GroupKindValue6,
        CANCEL_ORDER = GroupKindValue7,
        INFO = GroupKindValue8
    }
}
