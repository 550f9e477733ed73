namespace EntitlementSubscriptions
{
    /// <summary>Which of the user's products a calendar lists: all of them, the single products, or the packages.</summary>
    public enum EntitlementScope
    {
        All,
        Products,
        Packages
    }

    /// <summary>Whether the dividends calendar's exchange list includes the options' exchanges (the products name no option exchanges apart here).</summary>
    public enum IncludeOption
    {
        No,
        Yes
    }
}
