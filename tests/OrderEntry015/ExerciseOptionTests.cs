using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.OrderEntry015
{
    public class ExerciseOptionTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ExerciseOptionTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A bought call listed in the positions panel offers the exercise item; the item opens the exercise
        /// screen, whose Exercise sends the exercise: the server settles the option at its intrinsic value
        /// (none for this call, its strike above the underlying's price), so the position closes and the
        /// balance loses what the call cost; the screen's notice tells that the position was exercised.
        /// </summary>
        [Fact]
        public void ExercisedCallClosesAtItsIntrinsicValue()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Menus = new ResourceExistsCheck(Localization.Localizer.IsHidden);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            Positions.PositionsPanel panel = null;
            // Takes the notice of the exercised position (a modal message box) and closes it.
            string notice = null;
            Timer answer = new Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                foreach (OrderEntry2.AdvancedMessageBox box in Application.OpenForms.OfType<OrderEntry2.AdvancedMessageBox>().ToList())
                {
                    notice = string.Join(" ", Descendants(box).Select(c => c.Text));
                    box.DialogResult = DialogResult.OK;
                }
            };
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument call = cache.Instruments.GetInstrumentByTradableRoute("2009", 1);
                Assert.NotNull(call);
                panel = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable grid = panel.PositionStore;

                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, call, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return grid.Rows.Count == 1; }), "the call is not listed");
                OrderTypes.Position2 position = positions.Positions2.Single();
                double balance = account.Balance;

                grid.SelectRow(PositionTests.RowsOf(grid)[0]);
                panel.OnPopupOpening(panel, new CancelEventArgs());
                ToolStripMenuItem exercise = (ToolStripMenuItem)typeof(Positions.PositionsPanel).GetField("exerciseOptionMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                Assert.True(exercise.Available, "the call offers no exercise");
                exercise.PerformClick();
                Screens.ExerciseOptionForm screen = Application.OpenForms.OfType<Screens.ExerciseOptionForm>().Single();
                answer.Start();
                Descendants(screen).OfType<AdvancedButton>().First(b => b.Text == Localization2.Translate("screen.exerciseOption.Exercise")).PerformClick();

                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return positions.Positions2.Count == 0 && grid.Rows.Count == 0; }), "the exercised call stayed open");
                Assert.True(PositionTests.WaitFor(() => Math.Abs(account.Balance - (balance - position.Price * 2 * 100)) < 0.005), "the balance is not settled at the intrinsic value: " + account.Balance);
                string exercised = string.Format(Localization2.Translate("screen.exerciseOption.ReceivedStatusMessage"), position.GetId(), position.GetInstrument());
                Assert.True(notice != null && notice.Contains(exercised), "no notice of the exercised position: " + notice);
            }
            finally
            {
                answer.Dispose();
                foreach (Form open in Application.OpenForms.OfType<Screens.ExerciseOptionForm>().ToList())
                    open.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }
    }
}
