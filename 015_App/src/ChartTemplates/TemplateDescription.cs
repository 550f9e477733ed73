namespace ChartTemplates
{
    /// <summary>
    /// One saved chart template as the template store lists it: the name shown in the chart's
    /// template menu, and the path the store loads its main and instrument settings from.
    /// </summary>
    public class TemplateDescription
    {
        public string name;
        public string path;
    }
}
