/*
 * Gathers the string keys for parameters as internal constants, so each key text is written once
 * and code within the assembly refers to it by name. Most values are camelCase and often differ
 * from the constant name, so the value, not the name, is the key text.
 */
namespace ClientApi.Parameters
{
    internal class ParameterKeys
    {
        /// <summary>
        /// Unlike the other guid keys, this value is all upper case with no prefix.
        /// </summary>
        internal const string Guid = "GUID";
        internal const string PanelGuid = "panelGUID";
        internal const string PanelNames = "panelNames";
        internal const string Path = "path";
        internal const string PanelState = "panelState";
        internal const string QuickTableGuid = "quickTableGUID";
        internal const string ColumnGuid = "columnGUID";
        internal const string ColumnKey = "columnKey";
        internal const string ItemName = "itemName";
        internal const string ItemIndex = "itemIndex";
        internal const string Visible = "visible";
        internal const string RowGuid = "rowGUID";
        internal const string CellGuid = "cellGUID";
        internal const string TimeFrame = "timeFrame";
        internal const string TimeFrameName = "timeFrameName";
        internal const string ControlGuid = "controlGUID";
        internal const string OnlyVisible = "onlyVisible";
        internal const string MouseButton = "mouseButton";
        internal const string ClickNumber = "clickNumber";
        internal const string MouseWheelDelta = "mouseWheelDelta";
        internal const string Group = "group";
        internal const string Text = "text";
        internal const string Action = "action";
        internal const string MenuName = "menuName";
        internal const string MenuPoint = "menuPoint";
        internal const string HotKey = "hotKey";
        internal const string Keys = "keys";
        /// <summary>
        /// The two coordinate keys are single letters, "x" here and "y" below.
        /// </summary>
        internal const string XCoordinate = "x";
        internal const string YCoordinate = "y";
        internal const string Key = "key";
        internal const string Value = "value";
        internal const string Locale = "locale";
        internal const string Node = "node";
        internal const string NodesParam = "nodesParam";
        internal const string Selected = "selected";
        internal const string Collapsed = "collapsed";
        internal const string Checked = "checked";
        internal const string Period = "period";
        internal const string HistoryType = "historyType";
        /// <summary>
        /// The constant carries a Value suffix, but the key text is just "dateTime", matching the
        /// From and To keys that follow.
        /// </summary>
        internal const string DateTimeValue = "dateTime";
        internal const string DateTimeFrom = "dateTimeFrom";
        internal const string DateTimeTo = "dateTimeTo";
        internal const string RouteId = "routeId";
        internal const string TradableId = "tradableId";
        internal const string IndicatorGuid = "indicatorGUID";
        internal const string TemplateName = "templateName";
        /// <summary>
        /// This value starts with an upper-case letter and matches the constant name exactly,
        /// unlike the camelCase keys around it.
        /// </summary>
        internal const string MainWindowActions = "MainWindowActions";
        internal const string ToolName = "toolName";
        internal const string Button = "button";
        internal const string All = "all";
        internal const string FilterType = "filterType";
        internal const string Number = "number";
        /// <summary>
        /// Here the value is spelled "mapGuid", not with the "GUID" ending the other guid keys use,
        /// so keep this casing when writing the key text.
        /// </summary>
        internal const string MapGuid = "mapGuid";
        internal const string LocalizationKey = "localizationKey";
    }
}
