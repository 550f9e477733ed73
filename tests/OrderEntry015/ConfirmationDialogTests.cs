using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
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

                com.TalnoNor.Trading.ThemeColors colors = Core2.AppContext2.Instance.ThemeColors.Colors;
                AdvancedLabel orderIdName = All(dialog).OfType<AdvancedLabel>().Single(l => l.Name == "OrderId");
                Assert.Equal(colors.TableVerticalNameForegroundColor, orderIdName.CustomForeColor);
                Assert.Equal(colors.TableVerticalValueForegroundColor, values[0].CustomForeColor);
                dialog.Close();
            }
        }
    }
}
