namespace Resources
{
    /// <summary>
    /// Which scripts the script lookup lists (and which kind of module a load/compile notice is about). The first
    /// four follow the lookup's filter combo (items 0..3).
    /// </summary>
    public enum ScriptLookupMode
    {
        All = 0,
        Indicator = 1,
        Strategy = 2,
        AutoBroker = 3,
        Indicators = 4,
        Macro = 5,
        CustomScript = 6,
        Compiled = 7,
    }
}
