using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradeHistory;
using Xunit;
using ApiResponse = ClientApi.api.ResponseModel.ApiResponse;
using Command = Model.Command;

namespace Tests.ClientApi004
{
    public class PanelMenuCommandTests
    {
        /// <summary>A panel with the menu the program's panels build (BuildPopupMenu), counting its Find command.</summary>
        private class FindPanel : App.Panels.ApplicationPanelBase
        {
            public int Finds;

            public FindPanel()
                : base(Charting.AppContext.Instance, false)
            {
                BuildPopupMenu(false);
            }

            public override void clickFind(object sender, EventArgs e)
            {
                Finds++;
                base.clickFind(sender, e);
            }
        }

        /// <summary>
        /// panels/action/menu/click clicks the point of an open panel's menu by its command id (the panel's Find
        /// command runs); a point the panel has disabled is refused and not clicked, and one the menu lacks is an
        /// error.
        /// </summary>
        [Fact]
        public void MenuClickRunsThePanelsCommand()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            // The control the panels send their refreshes to (the main window, in the program): one of this thread.
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            var form = new Form { ShowInTaskbar = false };
            using (var panel = new FindPanel { TopLevel = false, Dock = DockStyle.Fill })
            {
                string guid = Guid.NewGuid().ToString();
                typeof(App.Panels.ApplicationPanelBase).GetField("sessionGuid", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, guid);
                form.Controls.Add(panel);
                form.Show();
                try
                {
                    var tree = new List<Command> { new Model.RootCommand() };
                    string click = "panels/action/menu/click({\"GUID\":\"" + guid + "\",\"menuPoint\":\"";

                    ApiResponse r = Command.Execute(tree, click + "panel.menu.filter.Find\"})");
                    Assert.True(r.Success, r.Message);
                    Assert.Equal(1, panel.Finds);

                    panel.GetMenuCommandById("panel.menu.filter.Find").Enabled = false;
                    r = Command.Execute(tree, click + "panel.menu.filter.Find\"})");
                    Assert.False(r.Success);
                    Assert.Equal(1, panel.Finds);

                    r = Command.Execute(tree, click + "panel.menu.none\"})");
                    Assert.False(r.Success);
                }
                finally
                {
                    form.Close();
                    form.Dispose();
                    Bindings2.ComboBoxHelper.UiThreadControl = previous;
                    uiThread.Dispose();
                }
            }
        }

        /// <summary>A window of the main window's class name, which mainwindow/click/menu takes for the main window.</summary>
        private class MainForm : Form
        {
        }

        /// <summary>
        /// mainwindow/click/menu with no menu named clicks the point in the main window's menus, whose click runs its
        /// command (Level 2), not the like-named button of the window's hidden toolbar, added before the menus as the main
        /// window adds them (InitializeToolbars, InitializeMenuStrip).
        /// </summary>
        [Fact]
        public void MainWindowMenuClickWithoutMenuRunsTheMenusCommand()
        {
            AdvancedForm.myDesignMode = false;
            AccountLookup.RibbonCommand level2 = AccountLookup.RibbonCommand.commandsById["PANELS_LEVEL2PANEL"];
            var toolbar = new AccountLookup.AdvancedToolStrip { Visible = false, ButtonKeys = new List<string> { level2.Id } };
            var terminal = new AccountLookup.MenuGroup("Terminal", "ribbon.tradingTerminal");
            terminal.Items.Add(level2);
            var menus = new AccountLookup.GroupedMenuStrip { Groups = new List<AccountLookup.MenuGroup> { terminal } };
            var run = new List<string>();
            toolbar.ButtonClicked += command => run.Add(command.Id);
            menus.ButtonClicked += command => run.Add(command.Id);
            var window = new MainForm { ShowInTaskbar = false };
            window.Controls.Add(toolbar);
            window.Controls.Add(menus);
            window.Show();
            try
            {
                var tree = new List<Command> { new Model.RootCommand() };
                ApiResponse r = Command.Execute(tree, "mainwindow/click/menu({\"menuPoint\":\"" + Localization2.Translate(level2.TitleKey) + "\"})");
                Assert.True(r.Success, r.Message);
                Assert.Equal(new[] { level2.Id }, run);
            }
            finally
            {
                window.Close();
                window.Dispose();
            }
        }
    }
}
