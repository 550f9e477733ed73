using System.IO;
using System.Xml;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class InfoBarSettingsSaveTests
    {
        /// <summary>
        /// The info bar, shown from the general settings, goes with the main window's saved settings and is
        /// shown again when they are read back at the next start.
        /// </summary>
        [Fact]
        public void ShownInfoBarIsSavedAndRestoredWithTheMainWindow()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            Screens.MainForm main = Screens.MainForm.Instance;
            _ = main.Handle;
            XmlDocument shipped = new XmlDocument();
            shipped.Load(Path.Combine(Tests.Startup019.ProgramRun.ProgramBin, "program.ini"));
            main.WorkspaceState = shipped.DocumentElement["properties"];
            main.AdminPanelVisible = true;

            XmlNode saved = main.WorkspaceState.Clone();
            main.AdminPanelVisible = false;
            main.WorkspaceState = saved;

            Assert.True(main.AdminPanelVisible);
        }
    }
}
