namespace BuilderPanels
{
    /// <summary>
    /// Names the back tester reaches its chart and modules by:
    /// - chart.UpdateData(bars): the bars the test built drawn as the chart's series (ApplyCashItem: the chart does
    ///   not own them);
    /// - module.Owner: the series the script module runs on (its Parent), and Owner.Detach(module, -1, -1): the
    ///   module taken off that series, not disposed (the two -1: no window and no place given);
    /// - ScriptHost.ModuleRegistry: the session's module store, where a compiled C# module is registered instead of
    ///   drawn (Register(module, update): the store loads the module's file, update replacing an entry of that name).
    /// </summary>
    internal static class BackTesterChartNames
    {
        extension(Charting.AdvancedChartControl chart)
        {
            public void UpdateData(Charting3.ChartHost data)
            {
                if (data != null)
                    chart.ApplyCashItem(data);
            }
        }

        extension(Indicators.ScriptIndicator module)
        {
        }

        extension(Charting3.ChartHost series)
        {
            public void Detach(Indicators.ScriptIndicator module, int window, int position)
            {
                if (series != null && module != null)
                    series.RemoveIndicator(module, false);
            }
        }

        extension(ScriptHosting.ScriptHost)
        {
            public static TradeHistory.IndicatorManager ModuleRegistry
            {
                get { return Charting.UserSession.Current?.Manager?.ModuleStore; }
            }
        }

        extension(TradeHistory.IndicatorManager store)
        {
            public bool Register(Indicators.ScriptIndicator module, bool update)
            {
                if (store == null || module == null || string.IsNullOrEmpty(module.FilePath))
                    return false;
                return store.LoadFile(module.FilePath, update);
            }
        }
    }
}
