namespace App.AutoTrading
{
    /// <summary>The kind of script a strategy's module is: an indicator, or a strategy (a script that trades).</summary>
    public enum ScriptModuleType
    {
        Indicator,
        Strategy
    }
}
