namespace App.Panels
{
    /// <summary>
    /// Where a chart panel is used: a floating panel of its own (Default: sized and centred on its owner), docked, or
    /// embedded in another panel (a grid cell, the stocks/news panel, a template preview); embedded kinds but the
    /// template preview show the chart in compact mode.
    /// </summary>
    internal enum PanelKind
    {
        Default,
        Docked,
        Template,
        GridPanel,
        stocks,
        Builder,
    }
}
