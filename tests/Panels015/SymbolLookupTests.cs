using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradeHistory;
using Xunit;
using AccountLookupDialog = AccountLookup.AccountLookupComboBox<com.TalnoNor.Trading.cache.Account>;

namespace Tests.Panels015
{
    public class SymbolLookupTests
    {
        private static void Setup()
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
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
        }

        /// <summary>
        /// The symbol box keeps what the user typed when its drop-down list opens for the typed text (the delayed
        /// search shows SymbolLookup.SymbolLookupForm for the box): the list does not take the focus, so the box does
        /// not fall back to its last symbol; the text is held upper-cased, as the box's text box gives it.
        /// </summary>
        [Fact]
        public void TypedTextStaysWhenTheDropDownOpens()
        {
            Setup();
            // The list's loading marks are set through the main window (MainForm.Instance.BeginInvoke).
            _ = Screens.MainForm.Instance.Handle;
            using (Form form = new Form())
            {
                AccountLookup.AdvancedSymbolLookup lookup = new AccountLookup.AdvancedSymbolLookup((UserSession)null, SubscriptionFlags.InstrumentLookup, null);
                lookup.Location = new Point(10, 10);
                form.Controls.Add(lookup);
                form.Show();
                Application.DoEvents();
                lookup.Focus();
                lookup.Text = "eur";
                Application.DoEvents();
                SymbolLookup.SymbolLookupForm dropDown = SymbolLookup.SymbolLookupForm.Instance2;
                try
                {
                    Assert.True(lookup.ContainsFocus, "the box did not take the focus");
                    dropDown.ShowForm(Point.Empty, lookup);
                    // The list shows once its instruments are loaded (ShowForm awaits them).
                    System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                    while (!dropDown.IsShown && lookup.Text == "EUR" && watch.ElapsedMilliseconds < 10000)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                    Application.DoEvents();
                    Assert.Equal("EUR", lookup.Text);
                    Assert.True(dropDown.IsShown, "the drop-down list did not open");
                    Assert.Same(lookup, dropDown.ActiveLookup);
                }
                finally
                {
                    dropDown.HideForm(null);
                }
            }
        }

        /// <summary>
        /// The accounts lookup shown as a dialog (the portfolio accounts panel's add button) leaves the window
        /// it was opened over taking clicks once it is dismissed: the modal run disabled the open forms, and the
        /// dialog only hides.
        /// </summary>
        [Fact]
        public void FormsTakeClicksAfterTheAccountsLookupDialog()
        {
            Setup();
            _ = Screens.MainForm.Instance.Handle;
            using (Form form = new Form())
            using (Timer timer = new Timer { Interval = 100 })
            {
                form.Show();
                Application.DoEvents();
                AccountLookupDialog.AccountLookupForm dialog = AccountLookupDialog.AccountLookupForm.Instance;
                bool shown = false;
                // Cancel and Escape hide the dialog.
                timer.Tick += (sender, e) => { if (dialog.Visible) { shown = true; dialog.HideForm(); } };
                timer.Start();
                Assert.Empty(AccountLookupDialog.ShowLookupDialog(new List<com.TalnoNor.Trading.cache.Account>(), form, true));
                timer.Stop();
                Assert.True(shown, "the dialog did not show");
                Assert.True(form.Enabled, "the window stays disabled");
            }
        }
    }
}
