using System.Diagnostics;
using System.Linq;
using CommonLib.ExternalLinks;

namespace AccountLookup
{
    /// <summary>
    /// The commands of the "more" menu and the links of the panels: the broker's home page, the
    /// program's data folder, its log and a package of its logs, the on-boarding tour, the broker information and about windows, the trading tools window (the server's trading tool links), an external
    /// link (a trading tool, a chart plug-in).
    /// </summary>
    public partial class ActionRegistry
    {
        partial void RegisterMoreActions()
        {
            Register("MORE_HOME", (object parameter) => App.Panels.BrowserPanel.OpenUrl(Charting.ActiveTradeManager.CompanyUrl));
            Register("MORE_DATAFOLDER", (object parameter) => Process.Start(Charting.AppConfig.AppDataAppFolder));
            // The newest log file, in the program the system opens it with.
            Register("MORE_VIEWLOG", (object parameter) =>
            {
                string log = Charting.AppConfig.GetLatestFiles(Charting.AppConfig.AppDataLogsFolder, 1).FirstOrDefault();
                if (log != null)
                    Process.Start(log);
            });
            // The log files packed into one archive in the data folder, which is then shown.
            Register("MORE_GENERATE_LOGS_PACKAGE", (object parameter) =>
            {
                string package = System.IO.Path.Combine(Charting.AppConfig.AppDataAppFolder, "logs-" + System.DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                if (Charting.AppConfig.CreateArchive(package, Charting.AppConfig.GetLatestFiles(Charting.AppConfig.AppDataLogsFolder, int.MaxValue).ToArray()))
                    Process.Start(Charting.AppConfig.AppDataAppFolder);
            });
            Register("MORE_ONBOARDING", (object parameter) => com.TalnoNor.Trading.controls.element.OnBoarding.OnBoardingWindow.ShowWindow());
            Register("MORE_BROKER_INFO", (object parameter) => com.TalnoNor.Trading.controls.screen.BrokerInfoScreenWPF.ShowScreen());
            Register("MORE_ABOUT", (object parameter) => ShowAbout());
            Register("EXTERNAL_TRADING_TOOLS", (object parameter) => AccountPerformance.ExternalTradingToolsForm.ShowForm(mainForm,
                Charting.ActiveTradeManager.CurrentSession.GetExternalLinks().Where(link => link.LinkType == ExternalLinkType.TradingCentral || link.LinkType == ExternalLinkType.Autochartist).ToList()));
            Register("EXTERNAL_LINK", (object parameter) =>
            {
                ExternalLinkBase link = parameter as ExternalLinkBase;
                if (link != null)
                {
                    App.Panels.BrowserPanel.OpenUrl(link.Url, link.UseInternalBrowser);
                }
            });
        }

        // The about window's caption names the program.
        private static void ShowAbout()
        {
            com.TalnoNor.Trading.controls.screen.AboutSceenWPF.ShowDialog(Charting.ActiveTradeManager.GetProductName());
        }
    }
}
