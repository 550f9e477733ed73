using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Orders;
using OrderEntry2;
using Xunit;

namespace Tests.OrderEntry015
{
    public class ConfirmationDialogTests
    {
        private static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// The order confirmation the cancel and modify screens show (Screens.OrderActions is one): one
        /// name/value row for each parameter that has a value, in the parameters' order, none for an
        /// empty one; the rows take the theme's table colours when the built dialog is themed.
        /// </summary>
        [Fact]
        public void OrderConfirmationListsTheOrdersParameters()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;

            ConfirmationParams<OrderConfirmationParameter> parameters = new ConfirmationParams<OrderConfirmationParameter>();
            parameters.SetDictParameterText(new SortedDictionary<OrderConfirmationParameter, string>
            {
                { OrderConfirmationParameter.Amount, "1" },
                { OrderConfirmationParameter.OrderId, "42" },
                { OrderConfirmationParameter.PositionId, "" },
                { OrderConfirmationParameter.LimitPrice, "1.10500" },
            });

            using (ConfirmationDialog<OrderConfirmationParameter> dialog = new ConfirmationDialog<OrderConfirmationParameter>(parameters, "Cancel the order?", "Cancel order", MessageBoxButtons.YesNo))
            {
                // Themed again once built, as the cancel screen (OrderActions.ShowCancelConfirmation) does.
                dialog.ThemeChanged();
                dialog.StartPosition = FormStartPosition.Manual;
                dialog.Location = new Point(0, 0);
                dialog.Show();
                Application.DoEvents();

                List<AdvancedLabel> values = All(dialog).OfType<AdvancedLabel>().Where(l => l.Name.EndsWith("Value")).ToList();
                Assert.Equal(new[] { "OrderIdValue", "AmountValue", "LimitPriceValue" }, values.Select(l => l.Name));
                Assert.Equal(new[] { "42", "1", "1.10500" }, values.Select(l => l.Text));
                Assert.True(values[0].Top < values[1].Top && values[1].Top < values[2].Top);

                com.TalnoNor.Trading.ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
                AdvancedLabel orderIdName = All(dialog).OfType<AdvancedLabel>().Single(l => l.Name == "OrderId");
                Assert.Equal(colors.TableVerticalNameForegroundColor, orderIdName.CustomForeColor);
                Assert.Equal(colors.TableVerticalValueForegroundColor, values[0].CustomForeColor);
                dialog.Close();
            }
        }

        /// <summary>
        /// The expiry date pop-up of an order's good-till-date-and-time validity (AdvancedOrderEntry.ApplyExpireTimeToTif
        /// opens it) gives back the date it was given when its Cancel button closes it after the date was changed.
        /// </summary>
        [Fact]
        public void GtdDatePopupCancelKeepsTheGivenDate()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
            com.TalnoNor.Trading.util.Utils.PrepareCulture();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            System.DateTime given = System.DateTime.Today.AddDays(3).AddHours(12);
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    DateSelector.GtdDateSelectorPopup popup = Application.OpenForms.OfType<DateSelector.GtdDateSelectorPopup>().FirstOrDefault();
                    if (popup == null || !popup.Visible)
                    {
                        return;
                    }
                    timer.Stop();
                    ((AdvancedDateTimePicker)typeof(DateSelector.GtdDateSelectorPopup).GetField("datePicker", flags).GetValue(popup)).Value = given.AddDays(1);
                    Control cancel = (Control)typeof(DateSelector.GtdDateSelectorPopup).GetField("cancelButton", flags).GetValue(popup);
                    typeof(Control).GetMethod("OnClick", flags).Invoke(cancel, new object[] { System.EventArgs.Empty });
                };
                timer.Start();

                Assert.Equal(given, DateSelector.GtdDateSelectorPopup.SelectDate(given, true, null, new Point(0, 0), true));
            }
        }

        /// <summary>
        /// An order confirmation with a warning (OCO with swapped prices) keeps its height when its texts are set again
        /// (the warnings the order's checks add later), and its Yes/No buttons lie inside the form below the warning.
        /// </summary>
        [Fact]
        public void WarningConfirmationKeepsItsButtonsInside()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;

            ConfirmationParams<OrderConfirmationParameter> parameters = new ConfirmationParams<OrderConfirmationParameter>();
            parameters.SetDictParameterText(new SortedDictionary<OrderConfirmationParameter, string>
            {
                { OrderConfirmationParameter.Amount, "0.01" },
                { OrderConfirmationParameter.LimitPrice, "1.08700" },
            });

            using (ConfirmationDialog<OrderConfirmationParameter> dialog = new ConfirmationDialog<OrderConfirmationParameter>(parameters, "Place the order?", "Place order", MessageBoxButtons.YesNo))
            {
                // As ConfirmationDialog.ShowConfirmation sets them.
                dialog.CommissionInfo = "";
                dialog.AdditionalErrors = null;
                dialog.Warnings = "general.trading.limitBuyLessAsk";
                int height = dialog.Height;
                dialog.Warnings = "general.trading.limitBuyLessAsk";
                dialog.AdditionalErrors = null;
                Assert.Equal(height, dialog.Height);

                dialog.StartPosition = FormStartPosition.Manual;
                dialog.Location = new Point(0, 0);
                dialog.Show();
                Application.DoEvents();
                Control warning = All(dialog).Single(c => c.Name == "additionalErrorPanel");
                Control yes = All(dialog).Single(c => c.Name == "okButton");
                Rectangle yesBounds = dialog.RectangleToClient(yes.RectangleToScreen(yes.ClientRectangle));
                Assert.True(dialog.ClientRectangle.Contains(yesBounds), "the Yes button lies at " + yesBounds + ", outside " + dialog.ClientRectangle);
                Assert.False(dialog.RectangleToClient(warning.RectangleToScreen(warning.ClientRectangle)).IntersectsWith(yesBounds), "the warning covers the Yes button");
                dialog.Close();
            }
        }

        /// <summary>
        /// With confirmations turned off (the box's "show next time" unticked), the positions panel's question
        /// (ConfirmAction, as the chart's breakeven action asks it) answers Yes without a dialog, so the action goes on.
        /// </summary>
        [Fact]
        public void ConfirmActionWithConfirmationsOffAnswersYes()
        {
            bool shown = com.TalnoNor.Trading.util.Utils.ShowConfirmation;
            com.TalnoNor.Trading.util.Utils.ShowConfirmation = false;
            try
            {
                Assert.Equal(DialogResult.Yes, Positions.PositionsPanel.ConfirmAction("Move the stop to breakeven?", "Breakeven"));
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.ShowConfirmation = shown;
            }
        }

        /// <summary>
        /// The order confirmation's "show next time" box, unticked, stays unticked after a restart: the main window's
        /// saved settings carry it and give it back when they are read at the next start.
        /// </summary>
        [Fact]
        public void UntickedOrderConfirmationIsKeptAfterARestart()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeHistory.TradeApplication app = TradeHistory.TradeApplication.Instance ?? new TradeHistory.TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            Screens.MainForm main = Screens.MainForm.Instance;
            _ = main.Handle;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                XmlDocument shipped = new XmlDocument();
                shipped.Load(Path.Combine(Tests.Startup019.ProgramRun.ProgramBin, "program.ini"));
                main.WorkspaceState = shipped.DocumentElement["properties"];
                // The box unticked in the confirmation (OrderTicket.Confirm keeps the box's state).
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;

                XmlNode saved = main.WorkspaceState.Clone();
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = true;
                main.WorkspaceState = saved;

                Assert.False(com.TalnoNor.Trading.util.Utils.SilentConfirmation);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
            }
        }

        /// <summary>
        /// The confirmation the order ticket builds for a market buy (Utils.CreateConfirmation, then its bracket
        /// settings applied, as OrderTicket does) lists a stop loss given as an offset as an offset, and one given
        /// as trailing as a trailing stop.
        /// </summary>
        [Fact]
        public void BracketStopLossIsConfirmedAsTheKindItWasGivenAs()
        {
            TradeHistory.TradeApplication app = TradeHistory.TradeApplication.Instance ?? new TradeHistory.TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
            com.TalnoNor.Trading.message.InstrumentMessage message = new com.TalnoNor.Trading.message.InstrumentMessage { Name = "EURUSD", Descr = "Euro", Precision = 5, PointSize = 0.00001, LotSize = 1, InstrType = LorbeVik.Cache.Instruments.InstrumentTypeEnum.FOREX };
            Trading.Orders.IInstrument eurUsd = new Trading.Orders.CachedInstrument(app.TradeManager.ActiveCache, app.TradeManager.DCache, message, "1001", 1);

            OrderTypes.OrderConfirmation offset = com.TalnoNor.Trading.util.Utils.CreateConfirmation(10031, 10000, 1, 0, string.Empty, string.Empty, "demo", eurUsd, com.TalnoNor.Trading.cache.ProductType.General, null, false, null, false, null);
            new HistoryRequests2.OrderTriggerState { StopPrice = 20, StopTriggerType = App.Alerts.OffsetType.Offset }.ApplyToConfirmation(offset, eurUsd, com.TalnoNor.Trading.util.OffsetModeView.Points);
            SortedDictionary<OrderConfirmationParameter, string> offsetRows = offset.CollectParameters();
            Assert.True(offsetRows.ContainsKey(OrderConfirmationParameter.SLOffset), "the offset stop loss is not confirmed as an offset");
            Assert.False(offsetRows.ContainsKey(OrderConfirmationParameter.SLTrailing), "the offset stop loss is confirmed as trailing");

            OrderTypes.OrderConfirmation trailing = com.TalnoNor.Trading.util.Utils.CreateConfirmation(10031, 10000, 1, 0, string.Empty, string.Empty, "demo", eurUsd, com.TalnoNor.Trading.cache.ProductType.General, null, false, null, false, null);
            new HistoryRequests2.OrderTriggerState { StopPrice = 20, StopTriggerType = App.Alerts.OffsetType.Trailing }.ApplyToConfirmation(trailing, eurUsd, com.TalnoNor.Trading.util.OffsetModeView.Points);
            SortedDictionary<OrderConfirmationParameter, string> trailingRows = trailing.CollectParameters();
            Assert.True(trailingRows.ContainsKey(OrderConfirmationParameter.SLTrailing), "the trailing stop loss is not confirmed as trailing");
            Assert.False(trailingRows.ContainsKey(OrderConfirmationParameter.SLOffset), "the trailing stop loss is confirmed as an offset");
        }
    }
}
