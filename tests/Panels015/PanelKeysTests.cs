using System.Reflection;
using System.Windows.Forms;
using AccountSelection;
using App.Panels;
using Xunit;

namespace Tests.Panels015
{
    /// <summary>
    /// The keys reach the panel the user works in: focus entering a panel's control, or a press on
    /// the panel or its header, makes it the workspace's active panel, and a hotkey pressed in the
    /// chart runs the chart's function for the bound action.
    /// </summary>
    public class PanelKeysTests : IClassFixture<Tests.Connect006.StandInServer>
    {
        private readonly Tests.Connect006.StandInServer server;

        public PanelKeysTests(Tests.Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>A global action bound to a key, with no work of its own.</summary>
        private class BoundAction : ActionInfo
        {
            private readonly int id;

            public BoundAction(int id, string key)
            {
                this.id = id;
                HotKey = key;
            }

            public override void Action(ApplicationPanelBase panel)
            {
            }

            public override int GetID()
            {
                return id;
            }

            public override string GetName()
            {
                return "test";
            }
        }

        /// <summary>
        /// Two panels in the main window's workspace: focus entering a control of the one not active
        /// makes it the active panel, the one the main window's hotkeys go to.
        /// </summary>
        [Fact]
        public void FocusEnteringAPanelMakesItTheActivePanel()
        {
            AssertMakesTheSecondPanelActive((form, first, second) =>
            {
                TextBox box = new TextBox();
                second.Controls.Add(box);
                SideBySide(form, first, second);
                return () => box.Focus();
            });
        }

        /// <summary>
        /// A press on a label, which takes no focus, reaches the panel as the window system hands a
        /// child's press to its parents (WM_PARENTNOTIFY), and makes the panel the active one.
        /// </summary>
        [Fact]
        public void PressOnALabelMakesItsPanelTheActivePanel()
        {
            AssertMakesTheSecondPanelActive((form, first, second) =>
            {
                Label label = new Label { Text = "label" };
                second.Controls.Add(label);
                SideBySide(form, first, second);
                return () =>
                {
                    object windowSystem = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetField("driver", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    windowSystem.GetType().GetMethod("SendParentNotify", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(windowSystem, new object[] { label.Handle, System.Enum.ToObject(typeof(Control).Assembly.GetType("System.Windows.Forms.Msg"), 0x201), 2, 2 });
                };
            });
        }

        /// <summary>
        /// A press on the header of a docked panel, its tab in the pane's strip, makes it the active one.
        /// </summary>
        [Fact]
        public void PressOnAPanelsHeaderMakesItTheActivePanel()
        {
            AssertMakesTheSecondPanelActive((form, first, second) =>
            {
                Docking2.ChartEventSource dock = new Docking2.ChartEventSource { Dock = DockStyle.Fill };
                form.Controls.Add(dock);
                dock.BringToFront();
                first.Show(dock, WeifenLuo.WinFormsUI.Docking.DockState.DockLeft);
                second.Show(dock, WeifenLuo.WinFormsUI.Docking.DockState.DockRight);
                return () =>
                {
                    Control strip = second.Pane.TabStripControl;
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(strip, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, strip.Height / 2, 0) });
                };
            });
        }

        private static void SideBySide(Form form, AdvancedChartPanel2 first, AdvancedChartPanel2 second)
        {
            first.TopLevel = second.TopLevel = false;
            first.Dock = DockStyle.Left;
            second.Dock = DockStyle.Right;
            first.Width = second.Width = 300;
            form.Controls.Add(first);
            form.Controls.Add(second);
            first.Show();
            second.Show();
        }

        /// <summary>
        /// Opens two chart panels in the active workspace, placed on a form by place, makes the first
        /// active and runs the user's action that place returns.
        /// </summary>
        private void AssertMakesTheSecondPanelActive(System.Func<Form, AdvancedChartPanel2, AdvancedChartPanel2, System.Action> place)
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            TalnoNor.Workspaces.Workspace added = null;
            if (workspaces.ActiveWorkspace == null)
            {
                workspaces.AddNewWorkspace();
                added = workspaces.ActiveWorkspace;
            }
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            ApplicationPanelBase before = workspace.ActivePanel;
            Form form;
            Tests.Chart017.ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 first = null, second = null;
            try
            {
                first = new AdvancedChartPanel2(Charting.AppContext.Instance, false);
                second = new AdvancedChartPanel2(Charting.AppContext.Instance, false);
                System.Action userAction = place(form, first, second);
                Application.DoEvents();
                workspace.ActivePanel = first;
                userAction();
                Application.DoEvents();

                Assert.Same(second, workspace.ActivePanel);
            }
            finally
            {
                workspace.ActivePanel = before;
                Tests.Chart017.ChartMenuTests.ClosePanel(first);
                Tests.Chart017.ChartMenuTests.ClosePanel(second);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                if (added != null)
                    workspaces.CloseWorkspace(added, false);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A key bound to the 1-minute time frame's action, pressed in a 5-minute chart, switches the
        /// chart to 1 minute through the chart panel's hotkey function.
        /// </summary>
        [Fact]
        public void ChartHotkeyRunsTheChartsFunctionForTheBoundAction()
        {
            Form form;
            Tests.Chart017.ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            BoundAction oneMinute = new BoundAction(65, "Ctrl+Shift+F9");
            KeyGestureParser.Instance().Actions.Add(oneMinute);
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Chart.ApplyCashItem(new Tests.Chart017.ChartTests.InstrumentBars(Tests.Chart017.ChartTests.Bars(60, 0.5), Tests.Chart017.ChartTests.EurUsd()));
                panel.Chart.ViewSettings.Instrument = Tests.Chart017.ChartTests.EurUsd();
                panel.Chart.ViewSettings.CurrentSelection = new Charting3.TimeFrameInfo(5, -1);
                Application.DoEvents();

                Assert.True(KeyGestureParser.Instance().TryProcess(new KeyEventArgs(Keys.F9 | Keys.Control | Keys.Shift), panel));
                Application.DoEvents();

                Assert.Equal(1, panel.Chart.ViewSettings.CurrentSelection.Period);
            }
            finally
            {
                KeyGestureParser.Instance().Actions.Remove(oneMinute);
                Tests.Chart017.ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }
    }
}
