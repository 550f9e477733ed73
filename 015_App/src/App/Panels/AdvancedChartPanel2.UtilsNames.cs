using com.TalnoNor.Trading.util;

namespace App.Panels
{
    /// <summary>
    /// The user settings the chart panel and its alert screen read on Utils under other names:
    /// whether stop orders go out as stop-limit orders (UseStopLimit), whether actions ask for
    /// confirmation (the general "show confirmations" setting, isShowConfirms) and whether an order
    /// may execute outside trading hours by default (the DefaultOvernightExecution setting).
    /// </summary>
    public static class ChartPanelUtilsNames
    {
        extension(Utils)
        {

            public static bool ConfirmActions => Utils.isShowConfirms;

            public static bool DefaultAllowOthTrading => Utils.DefaultOvernightExecution;
        }
    }
}
