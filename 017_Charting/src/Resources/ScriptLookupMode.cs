namespace Resources
{
    /// <summary>
    /// Which scripts the script lookup lists (and which kind of module a load/compile notice is about). The
    /// lookup tests a mode as flags (whether it holds Indicator, Strategy, AutoBroker, Macro); All lists every kind.
    /// </summary>
    public enum ScriptLookupMode
    {
        All = Indicator | Strategy | AutoBroker | Macro,
        Indicator = 1,
        Strategy = 2,
        AutoBroker = 4,
        Indicators = Indicator,
        Macro = 8,
        CustomScript = 16,
        Compiled = 32,
    }
}
