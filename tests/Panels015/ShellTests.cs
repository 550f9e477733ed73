using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    /// <summary>
    /// The main window's shell as the program joins it: the login screen, the workspaces, the full log
    /// panel, the window's saved bounds and its tables at exit.
    /// </summary>
    public class ShellTests
    {
        private static void Setup()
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
            _ = Screens.MainForm.Instance.Handle;
            // As the start does (Utils.Initialize): the date formats of the chosen language.
            com.TalnoNor.Trading.util.Utils.PrepareCulture();
        }

        /// <summary>
        /// The login screen's error label (where a rejected password is told) lies inside the form as the
        /// screen lays itself out.
        /// </summary>
        [Fact]
        public void LoginErrorLabelLiesInsideTheLoginScreen()
        {
            Setup();
            using (App.MutualClosing.LoginScreen login = App.MutualClosing.LoginScreen.CreateLoginScreen())
            {
                Control label = login.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).Single(c => c.Name == "ErrorLabel");
                Assert.True(label.Parent.Top + label.Bottom <= login.ClientSize.Height, "the error label ends at " + (label.Parent.Top + label.Bottom) + " in a form " + login.ClientSize.Height + " high");
            }
        }

        /// <summary>
        /// A recovery result that reaches the password recovery dialog after it was closed is dropped.
        /// </summary>
        [Fact]
        public void RecoveryResultAfterTheDialogClosedIsDropped()
        {
            Setup();
            using (PasswordRecovery.RecoveryPassForm form = new PasswordRecovery.RecoveryPassForm())
            {
                form.Show();
                form.Close();
            }
            typeof(PasswordRecovery.RecoveryPassForm).GetMethod("recoveryPassProcess", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new AccountMessages.RecoveryResult(BrokerResponses.RecoveryResultCode.Success, "x", "u") });
        }

        /// <summary>
        /// Two new workspaces (untranslated, their names hold a dot) are saved to files of their own, and
        /// closing the second (empty) one deletes its file only.
        /// </summary>
        [Fact]
        public void NewWorkspacesKeepFilesOfTheirOwn()
        {
            Setup();
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace first = workspaces.ActiveWorkspace;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace second = workspaces.ActiveWorkspace;
            try
            {
                Assert.NotEqual(first.FilePath, second.FilePath);
                Assert.Equal(second.Name, Path.GetFileNameWithoutExtension(second.FilePath));

                workspaces.CloseWorkspace(second, true);
                Assert.False(File.Exists(second.FilePath));
                Assert.True(File.Exists(first.FilePath));
            }
            finally
            {
                workspaces.CloseWorkspace(first, true);
            }
        }

        /// <summary>
        /// With the messages kept since the start ("collectmessages"), the full log panel's start of logging
        /// (its button) lists them first and ends the keeping.
        /// </summary>
        [Fact]
        public void FullLogStartListsTheMessagesKeptSinceTheStart()
        {
            Setup();
            App.Content2.CollectionSwitch.IsCollecting = true;
            try
            {
                App.Content2.ContentRegistry.ContentCreated(new App.Content2.MessageRecord { Code = 75, Side = com.TalnoNor.Trading.Util.FullLogs.FulLogMessageDirection.Input });
                using (App.Panels.FullLogsPanel panel = new App.Panels.FullLogsPanel())
                {
                    typeof(App.Panels.FullLogsPanel).GetMethod("logToggleButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { null, EventArgs.Empty });
                    QuickTableControls.QuickTable grid = (QuickTableControls.QuickTable)typeof(App.Panels.FullLogsPanel).GetField("logGrid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);

                    Assert.Single(grid.rows);
                    Assert.False(App.Content2.CollectionSwitch.IsCollecting);
                }
            }
            finally
            {
                App.Content2.CollectionSwitch.IsCollecting = false;
            }
        }

        /// <summary>
        /// The main window's place and size go with its saved settings and come back from them at the next
        /// start.
        /// </summary>
        [Fact]
        public void MainWindowBoundsAreSavedAndRestored()
        {
            Setup();
            Screens.MainForm main = Screens.MainForm.Instance;
            XmlDocument shipped = new XmlDocument();
            shipped.Load(Path.Combine(Tests.Startup019.ProgramRun.ProgramBin, "program.ini"));
            main.WorkspaceState = shipped.DocumentElement["properties"];
            main.WindowState = FormWindowState.Normal;
            main.Bounds = new Rectangle(30, 20, 500, 400);

            XmlNode saved = main.WorkspaceState.Clone();
            main.Bounds = new Rectangle(60, 50, 300, 200);
            main.WorkspaceState = saved;

            Assert.Equal(new Rectangle(30, 20, 500, 400), main.Bounds);
        }

        /// <summary>
        /// The main window's account widget takes the mouse leaving it before the first data refresh has made its
        /// details panel (as at the start, before the session's accounts have come).
        /// </summary>
        [Fact]
        public void AccountWidgetTakesTheMouseBeforeItsPanelIsMade()
        {
            Setup();
            using (OrderEntry2.AccountDetailsWidget widget = new OrderEntry2.AccountDetailsWidget())
            {
                MethodInfo leave = typeof(Control).GetMethod("OnMouseLeave", BindingFlags.Instance | BindingFlags.NonPublic);
                Exception error = Record.Exception(() => leave.Invoke(widget, new object[] { EventArgs.Empty }));
                Assert.Null(error?.InnerException ?? error);
            }
        }

        /// <summary>
        /// The account drop-down's badge names a funded account funded and a challenge account challenge, each in
        /// its own colour.
        /// </summary>
        [Fact]
        public void AccountBadgeNamesFundedAndChallengeAccounts()
        {
            Setup();
            AccountMenu.AccountTypeMenuItem.LoadAccountTypeLabels();
            DataCache2 cache = new DataCache2(new QuoteCache());
            com.TalnoNor.Trading.cache.Account funded = new com.TalnoNor.Trading.cache.Account(cache) { Type = com.TalnoNor.Trading.cache.AccountSeal.Funded };
            com.TalnoNor.Trading.cache.Account challenge = new com.TalnoNor.Trading.cache.Account(cache) { Type = com.TalnoNor.Trading.cache.AccountSeal.Challenge };
            Assert.Equal(Localization2.Translate("panel.accounts.accountDetails.DemoOrLive.Funded"), AccountMenu.AccountTypeMenuItem.GetAccountTypeText(funded));
            Assert.Equal(Localization2.Translate("panel.accounts.accountDetails.DemoOrLive.Challenge"), AccountMenu.AccountTypeMenuItem.GetAccountTypeText(challenge));
            FieldInfo fundedBrush = typeof(AccountMenu.AccountTypeMenuItem).GetField("fundedBrush", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Same(fundedBrush.GetValue(null), AccountMenu.AccountTypeMenuItem.GetAccountTypeBrush(funded));
        }

        /// <summary>
        /// In viewer mode (no deal-tickets panel) the status bar takes the interactive-resize prompt without throwing.
        /// </summary>
        [Fact]
        public void ViewerStatusBarTakesTheResizePrompt()
        {
            Setup();
            new OrderEntry2.StatusBarControl().Dispose();
            com.TalnoNor.Trading.util.Utils.IsReadOnlyMode = OrderEntry2.StatusBarOptions.InteractiveResizeEnabled = true;
            try
            {
                using (OrderEntry2.StatusBarControl bar = new OrderEntry2.StatusBarControl())
                {
                    bar.EnqueueTooltip(new OrderEntry2.TooltipContent("h", "t", Resources.TooltipType.PromoteInteractiveResize));
                }
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsReadOnlyMode = OrderEntry2.StatusBarOptions.InteractiveResizeEnabled = false;
            }
        }

        /// <summary>
        /// A table left to the finalizer (at exit, after the window system is gone) leaves its menus to
        /// their own finalizers instead of closing them through the window system.
        /// </summary>
        [Fact]
        public void TableFinalizedLeavesItsMenusAlone()
        {
            using (ContextMenuStrip menu = new ContextMenuStrip())
            {
                QuickTableControls.QuickTable table = new QuickTableControls.QuickTable { ContextMenuStrip = menu };
                typeof(QuickTableControls.QuickTable).GetMethod("Dispose", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool) }, null).Invoke(table, new object[] { false });
                Assert.False(menu.IsDisposed);
                table.Dispose();
            }
        }

        /// <summary>
        /// The console's copy of the settings (Save program.ini) clears the logins although the settings hold a comment.
        /// </summary>
        [Fact]
        public void IniCopyClearsLoginsBesideAComment()
        {
            XmlDocument ini = new XmlDocument();
            ini.LoadXml("<settings><!--note--><orders OrdersLogin=\"demo\" OrdersPassword=\"secret\" /></settings>");
            typeof(Screens.ConsoleForm).GetMethod("ClearIniData", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { ini });
            Assert.Equal("", ini.DocumentElement["orders"].GetAttribute("OrdersPassword"));
        }
    }
}
