using System.Diagnostics;
using System.Linq;
using CommonLib.ExternalLinks;

namespace AccountLookup
{
    /// <summary>
    /// The commands of the "more" menu and the links of the panels: the broker's home page, the
    /// program's data folder, the trading tools window (the server's trading tool links), an external
    /// link (a trading tool, a chart plug-in).
    /// </summary>
    public partial class ActionRegistry
    {
        partial void RegisterMoreActions()
        {
            Register("MORE_HOME", (object parameter) => App.Panels.BrowserPanel.OpenUrl(Charting.ActiveTradeManager.CompanyUrl));
            Register("MORE_DATAFOLDER", (object parameter) => Process.Start(Charting.AppConfig.AppDataAppFolder));
            Register("EXTERNAL_TRADING_TOOLS", (object parameter) => AccountPerformance.ExternalTradingToolsForm.ShowForm(mainForm,
                Charting.ActiveTradeManager.CurrentSession.GetExternalLinks().Where(link => link.Type == ExternalLinkType.TradingCentral || link.Type == ExternalLinkType.Autochartist).ToList()));
            Register("EXTERNAL_LINK", (object parameter) =>
            {
                ExternalLinkBase link = parameter as ExternalLinkBase;
                if (link != null)
                {
                    App.Panels.BrowserPanel.OpenUrl(link.Url, link.UseInternalBrowser);
                }
            });
        }
    }
}
