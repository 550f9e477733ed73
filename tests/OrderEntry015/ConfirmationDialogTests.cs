using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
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
    }
}
