using System.Diagnostics;
using CommonLib.ExternalLinks;

namespace AccountLookup
{
    /// <summary>
    /// The commands of the "more" menu and the links of the panels: the broker's home page, the
    /// program's data folder, an external link (a trading tool, a chart plug-in).
    /// </summary>
    public partial class ActionRegistry
    {
        partial void RegisterMoreActions()
        {
            Register("MORE_HOME", (object parameter) => App.Panels.BrowserPanel.OpenUrl(Charting.ActiveTradeManager.CompanyUrl));
            Register("MORE_DATAFOLDER", (object parameter) => Process.Start(Charting.AppConfig.AppDataAppFolder));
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
