namespace Builder
{
    /// <summary>
    /// The groups of a back-test's settings that BackTestSettings.GetPropertiesByType hands out: the general
    /// settings, the modelling settings (general ones included), the optimizer's settings and the script's inputs.
    /// </summary>
    public enum PropertyGroup
    {
        General,
        Model,
        Optimization,
        Input
    }
}
