using System;
using System.Drawing;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderEntry2;
using TradeHistory;
using Xunit;

namespace Tests.OrderEntry015
{
    public class QuantityBoxTests
    {
        /// <summary>
        /// The order entry's quantity box as OrderEntry.AdvancedOrderEntry creates it (new QuantityControl
        /// in its form), after the start has handed ThemeManager its loaders and made the application
        /// object.
        /// </summary>
        private static QuantityControl OpenBox(out Form form)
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
            form = new Form { Size = new Size(300, 120), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
            QuantityControl box = new QuantityControl { Dock = DockStyle.Fill };
            form.Controls.Add(box);
            form.Show();
            Application.DoEvents();
            return box;
        }

        /// <summary>
        /// A quantity typed into the box is the order's quantity and is remembered as the last amount
        /// (the entry starts the next order from it); a size the position-size calculator works out is
        /// rounded to the box's decimals, then to its step.
        /// </summary>
        [Fact]
        public void TypedQuantityIsKeptAndCalculatedSizeIsRounded()
        {
            QuantityControl box = OpenBox(out Form form);
            try
            {
                box.Quantity = 7;
                Assert.Equal(7m, box.Quantity);
                Assert.Equal(7m, box.StoredQuantity);

                box.DecimalPlaces = 2;
                box.Step = 0.05m;
                Assert.Equal(1.25, box.RoundQuantity(1.2351), 10);
                Assert.Equal(1.20, box.RoundQuantity(1.2149), 10);
                Assert.True(double.IsPositiveInfinity(box.RoundQuantity(double.PositiveInfinity)));
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The box's check of a quantity against its limits: below the minimum or above the maximum is
        /// refused with the limit in the text (the minimum checked first), a size that could not be
        /// worked out (infinity) is refused as a calculation error, a size within the limits passes.
        /// </summary>
        [Fact]
        public void QuantityOutsideLimitsIsRefused()
        {
            QuantityControl box = OpenBox(out Form form);
            try
            {
                box.DecimalPlaces = 2;
                box.MinAllowed = 0.1m;
                box.MaxAllowed = 50m;

                Assert.True(box.ValidateQuantity(10).IsAllowed);
                Assert.True(box.ValidateQuantity(0.1).IsAllowed);

                var low = box.ValidateQuantity(0.05);
                Assert.False(low.IsAllowed);
                Assert.EndsWith("(0.1)", low.Message);

                var high = box.ValidateQuantity(51);
                Assert.False(high.IsAllowed);
                Assert.EndsWith("(50)", high.Message);
                Assert.NotEqual(low.Message, high.Message);

                var infinite = box.ValidateQuantity(double.PositiveInfinity);
                Assert.False(infinite.IsAllowed);
                Assert.DoesNotContain("(", infinite.Message);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A limit with more digits than the box has decimals is named in full in the refusal (not in
        /// exponent notation): a maximum of 100000 shows as "100000".
        /// </summary>
        [Fact]
        public void LargeLimitIsNamedInFull()
        {
            QuantityControl box = OpenBox(out Form form);
            try
            {
                box.DecimalPlaces = 2;
                box.MinAllowed = 0.1m;
                box.MaxAllowed = 100000m;

                Assert.EndsWith("(100000)", box.ValidateQuantity(200000).Message);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// Switching the quantity type from Quantity to Volume puts the amount input in lots mode (its
        /// drop-down lists lots).
        /// </summary>
        [Fact]
        public void SwitchToVolumeSetsLotsMode()
        {
            QuantityControl box = OpenBox(out Form form);
            try
            {
                var hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                box.QuantityMode = QuantityEnums.QuantityMode.QuantityControlWithEstimatedQty;
                ((Controls2.QuantityComboBox)typeof(QuantityControl).GetField("quantityTypeCombo", hidden).GetValue(box)).SelectedIndex = 1;

                Assert.True(((NumericComboCtrl)typeof(QuantityControl).GetField("amountNumeric", hidden).GetValue(box)).UseCustomLots);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
