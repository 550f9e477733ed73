using System;

namespace App.Alerts
{
    public enum CommissionPlanType
    {
        Kind0 = 0,
        Kind1 = 1,
        Commission = Kind0,
        Standard = Kind0,
        Spread = Kind1,
    }

    /// <summary>
    /// The byte underlying type limits values to 0–255.
    /// </summary>
    public enum CommissionLevel : byte
    {
        Priority0 = 0,
        Priority1 = 1,
        Priority2 = 2,
        Priority3 = 3,
    }

    public enum ConnectionErrorCode
    {
        Type0 = 0,
        Type1 = 1,
        Type2 = 2,
        Type3 = 3,
        Type4 = 4,
        Type5 = 5,
        Type6 = 6,
        Type7 = 7,
        Type8 = 8,
        Type9 = 9,
        Type10 = 10,
        Success = Type0,
        Error = Type1,
        ERR_CANT_CONNECT = Type2,
        MultiLoginPolicy = Type3,
        MultiPolicyLastIsValid = Type4,
    }

    public enum ModelKind
    {
        State0 = 0,
        State1 = 1,
        State2 = 2,
        Created = State0,
        Updated = State1,
        Removed = State2,
    }

    public enum AccountStatus
    {
        State0 = 0,
        State1 = 1,
        State2 = 2,
        State3 = 3,
        Include = State0,
        Exclude = State1,
        Rejected = State2,
        Error = State3,
    }

    /// <summary>
    /// No member is zero, so default(AccountVisibility) has no name.
    /// </summary>
    [Flags]
    public enum AccountVisibility
    {
        Flag1 = 1,
        Flag2 = 2,
        Flag4 = 4,
        Flag8 = 8,
        Mam = Flag1,
        Linked = Flag2,
        InLinkedWorkspace = Flag4,
        Masked = Flag8,
    }

    public enum ConfigurationSettings
    {
        Status0 = 0,
        Status1 = 1,
        Status2 = 2,
        Status3 = 3,
        Status4 = 4,
    }

    public enum QuoteLevel
    {
        Level0 = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
    }

    /// <summary>
    /// Flag3 equals Flag1 | Flag2 and is not a separate bit.
    /// </summary>
    [Flags]
    public enum ReportFilter
    {
        Flag1 = 1,
        Flag2 = 2,
        Flag3 = 3,
        InstantReport = Flag1,
        TechnicalReport = Flag2,
    }

    public enum MetadataClass
    {
        State0 = 0,
        State1 = 1,
        State2 = 2,
        State3 = 3,
        Common = State0,
        User = State1,
    }

    /// <summary>
    /// The only member is 75, so default(MetadataScope), which is 0, is not a defined value.
    /// </summary>
    public enum MetadataScope
    {
        Code75 = 75,
        PortfolioGroup = Code75,
        PortfolioManagement = Code75,
    }

    /// <summary>
    /// How a stop-loss or take-profit price is given: as the price itself, as an offset level, as
    /// a distance in points, or trailing.
    /// </summary>
    public enum OffsetType
    {
        State0 = 0,
        State1 = 1,
        State2 = 2,
        State3 = 3,
        Price = State0,
        Absolute = State0,
        AbsolutePrice = State0,
        Offset = State1,
        OFFSET = State1,
        POINTS = State2,
        POINTS_OFFSET = State2,
        Trailing = State3,
        TrailingOffset = State3,
        TrailingStop = State3,
        PRICE = State0,
        TRAILING = State3,
        // The offset of a hidden (discretion) order.
        HiddenOffset = 4,
        // The scalper's names: a distance in ticks is an offset; Limit is the stop-limit leg's
        // distance (passed as the SL/TP kind when SL/TP are off).
        Default = State1,
        Ticks = State1,
        UsingTicks = State1,
        Points = State2,
        Limit = 5,
        // A distance in percent of the base price (the order entries' SL/TP percent mode).
        Percent = 6,
        OFFSET_PERCENT = Percent,
    }
}
