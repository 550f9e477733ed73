namespace Charting
{
    /// <summary>
    /// The screens the chart asks its panel to open (ChartStyles.ChartPanelContext.ShowScreen), by
    /// name, over 018's placeholder enum Charting.ScreenType (Screen0..Screen18). The panel
    /// (015 App/Panels/AdvancedChartPanel2*.cs) switches on the same values.
    /// </summary>
    public static class ScreenTypeNames
    {
        extension(ScreenType)
        {
            /// <summary>The chart's settings dialog.</summary>
            public static ScreenType PanelSettings => ScreenType.Screen0;
            /// <summary>The properties of the selected object (study, drawing).</summary>
            public static ScreenType Properties => ScreenType.Screen1;
            /// <summary>The instrument lookup (change or add a symbol).</summary>
            public static ScreenType InstrumentLookup => ScreenType.Screen2;
            /// <summary>The object manager (studies and drawings of the chart).</summary>
            public static ScreenType ObjectManager => ScreenType.Screen3;
            /// <summary>Show/hide the panel's side options.</summary>
            public static ScreenType Panel => ScreenType.Screen4;
            public static ScreenType ScriptEditor => ScreenType.Screen5;
            public static ScreenType ScriptEditorAllowed => ScreenType.Screen6;
            /// <summary>Show/hide the chart's toolbar.</summary>
            public static ScreenType Toolbar => ScreenType.Screen7;
            /// <summary>The lookup of an overlay (a second instrument on the chart).</summary>
            public static ScreenType OverlayLookup => ScreenType.Screen8;
            public static ScreenType OverlaySettings => ScreenType.Screen9;
            /// <summary>A confirmation message box.</summary>
            public static ScreenType Confirmation => ScreenType.Screen10;
            /// <summary>Switch the chart's trading tool (visual trading) on/off.</summary>
            public static ScreenType TradingTool => ScreenType.Screen11;
            /// <summary>Synchronise the cursor of linked charts.</summary>
            public static ScreenType SyncCursor => ScreenType.Screen12;
            public static ScreenType ChangeSymbol => ScreenType.Screen13;
            public static ScreenType TimeFrameEditor => ScreenType.Screen14;
            public static ScreenType OrderEntry => ScreenType.Screen15;
            /// <summary>Change an order's amount.</summary>
            public static ScreenType ChangeAmount => ScreenType.Screen16;
            public static ScreenType HistoryPanel => ScreenType.Screen17;
            /// <summary>The SL/TP editor of an order or position (parameters "order", "rectArea").</summary>
            public static ScreenType SL_TP_CHANGE => ScreenType.Screen18;
            /// <summary>The settings of the info (data box) panel: the chart's settings dialog.</summary>
            public static ScreenType InfoPanelSettings => ScreenType.Screen0;
        }
    }
}
