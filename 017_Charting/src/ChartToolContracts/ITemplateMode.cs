namespace ChartToolContracts
{
    /// <summary>
    /// A drawing that can be edited as a template (the default settings of its kind).
    /// </summary>
    public interface ITemplateMode : Charting.ISchemeStore
    {
    }
}
