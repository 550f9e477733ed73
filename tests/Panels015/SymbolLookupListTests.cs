using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using App.Runtime;
using App.Trees;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using VendorServices = com.TalnoNor.Trading.VendorServices;

namespace Tests.Panels015
{
    /// <summary>
    /// The symbol box's drop-down list against the stand-in trading server, logged in as the program logs in (the
    /// connection list from a settings node, the active connection connected until the session's data is ready).
    /// </summary>
    public class SymbolLookupListTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public SymbolLookupListTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Text typed in the symbol box opens its drop-down (SymbolLookup.SymbolLookupForm, as the delayed search shows
        /// it) with the instruments that match: of the stand-in's EUR/USD, GBP/USD and USD/JPY, "eur" lists EUR/USD,
        /// and the list is as high as its rows.
        /// </summary>
        [Fact]
        public void DropDownListsTheMatchingInstruments()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            Connect();
            // The list's loading marks are set through the main window (MainForm.Instance.BeginInvoke).
            _ = Screens.MainForm.Instance.Handle;
            SymbolLookup.SymbolLookupForm dropDown = SymbolLookup.SymbolLookupForm.Instance2;
            try
            {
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
                    dropDown.ShowForm(Point.Empty, lookup);
                    System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                    while (!dropDown.IsShown && watch.ElapsedMilliseconds < 20000)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    Assert.True(dropDown.IsShown, "the drop-down list did not open");

                    InstrumentQuickTree tree = (InstrumentQuickTree)typeof(AccountLookup.AdvancedSymbolLookupDropDownForm)
                        .GetField("quickTree", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dropDown);
                    List<InstrumentTreeNode> rows = tree.VisibleNodes;
                    Assert.Equal(new[] { "EUR/USD" }, rows.Select(node => node.Title).ToArray());
                    Assert.Equal(rows.Sum(node => node.Height) + dropDown.Padding.Vertical, dropDown.Height);
                    Assert.True(rows[0].Height > 0);
                    // The rows show alone: no filter, info or button strip takes the list's room.
                    Assert.Equal(rows.Sum(node => node.Height), tree.Height);
                }
            }
            finally
            {
                dropDown.HideForm(null);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The drop-down is seen each time it opens, not only the first: once it was closed (and taken from the box's
        /// form, its owner), the screen shows its list again where it opens.
        /// </summary>
        [Fact]
        public void DropDownIsSeenAgainAfterItClosed()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            Connect();
            _ = Screens.MainForm.Instance.Handle;
            SymbolLookup.SymbolLookupForm dropDown = SymbolLookup.SymbolLookupForm.Instance2;
            try
            {
                using (Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) })
                {
                    AccountLookup.AdvancedSymbolLookup lookup = new AccountLookup.AdvancedSymbolLookup((UserSession)null, SubscriptionFlags.InstrumentLookup, null);
                    lookup.Location = new Point(10, 10);
                    form.Controls.Add(lookup);
                    form.Show();
                    Application.DoEvents();
                    lookup.Focus();
                    lookup.Text = "eur";
                    Application.DoEvents();

                    Color first = OpenAndLookAt(dropDown, lookup);
                    dropDown.HideForm(null);
                    Pump(300);
                    Assert.NotEqual(first, ScreenAt(dropDown.Bounds));
                    Assert.Equal(first, OpenAndLookAt(dropDown, lookup));
                }
            }
            finally
            {
                dropDown.HideForm(null);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The list's tree folds every node on CollapseAll (its collapse-all button) and opens them on ExpandAll.</summary>
        [Fact]
        public void ListTreeCollapseAllFoldsAndExpandAllOpensEveryNode()
        {
            using (InstrumentQuickTree tree = new InstrumentQuickTree(false))
            {
                InstrumentTreeNode exchange = new InstrumentTreeNode("NYSE") { IsExpanded = true };
                InstrumentTreeNode type = new InstrumentTreeNode("Stocks") { IsExpanded = true };
                exchange.Childs.Add(type);
                tree.RootNodes.Add(exchange);

                tree.CollapseAll();
                Assert.False(exchange.IsExpanded || type.IsExpanded, "CollapseAll left a node open");
                tree.ExpandAll();
                Assert.True(exchange.IsExpanded && type.IsExpanded, "ExpandAll left a node folded");
            }
        }

        /// <summary>
        /// Keys typed in the symbol box reach its open list (the list's keyboard hook): Escape closes it.
        /// </summary>
        [Fact]
        public void EscapeInTheBoxClosesTheList()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            Connect();
            _ = Screens.MainForm.Instance.Handle;
            SymbolLookup.SymbolLookupForm dropDown = SymbolLookup.SymbolLookupForm.Instance2;
            try
            {
                using (Form form = new Form())
                {
                    AccountLookup.AdvancedSymbolLookup lookup = new AccountLookup.AdvancedSymbolLookup((UserSession)null, SubscriptionFlags.InstrumentLookup, null);
                    form.Controls.Add(lookup);
                    form.Show();
                    lookup.Focus();
                    lookup.Text = "usd";
                    OpenAndLookAt(dropDown, lookup);
                    // The key as the message loop hands it to the message filters before the box gets it.
                    Message key = Message.Create(lookup.Controls.OfType<TextBox>().Single().Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
                    Assert.True(Application.FilterMessage(ref key), "the list's keyboard hook did not take the key");
                    Pump(300);
                    Assert.False(dropDown.IsShown, "the list stayed open");
                }
            }
            finally
            {
                dropDown.HideForm(null);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static Color OpenAndLookAt(SymbolLookup.SymbolLookupForm dropDown, AccountLookup.AdvancedSymbolLookup lookup)
        {
            dropDown.ShowForm(Point.Empty, lookup);
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (!dropDown.IsShown && watch.ElapsedMilliseconds < 20000)
                Pump(10);
            Assert.True(dropDown.IsShown, "the drop-down list did not open");
            Pump(500);
            return ScreenAt(dropDown.Bounds);
        }

        /// <summary>The colour the screen shows a few pixels into the drop-down's top right corner.</summary>
        private static Color ScreenAt(Rectangle bounds)
        {
            using (Bitmap pixel = new Bitmap(1, 1))
            {
                using (Graphics graphics = Graphics.FromImage(pixel))
                    graphics.CopyFromScreen(bounds.Right - 4, bounds.Top + 4, 0, 0, new Size(1, 1));
                return pixel.GetPixel(0, 0);
            }
        }

        private static void Pump(int milliseconds)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// A symbol box reset once the session's instruments are loaded (as the depth panel's header does when it is
        /// populated) is not empty, so a symbol linked in later is taken at once; its arrows step through the
        /// stand-in's instruments.
        /// </summary>
        [Fact]
        public void ResetSymbolBoxHoldsTheInstrumentsItsArrowsStepThrough()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            Connect();
            // The box's selection reaches its text through the main window's thread (ComboBoxHelper.UiThreadControl).
            _ = Screens.MainForm.Instance.Handle;
            try
            {
                using (AccountLookup.AdvancedSymbolLookup lookup = new AccountLookup.AdvancedSymbolLookup((UserSession)null, SubscriptionFlags.InstrumentLookup, null))
                {
                    lookup.ResetLookup(null, false);
                    Assert.False(lookup.IsEmpty);

                    lookup.MoveSelection(-1);
                    string first = lookup.SelectedInstrument?.DisplayName;
                    lookup.MoveSelection(-1);
                    string second = lookup.SelectedInstrument?.DisplayName;
                    Assert.NotNull(first);
                    Assert.NotNull(second);
                    Assert.NotEqual(first, second);
                }
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Finding an instrument that neither the symbol box's list nor the server knows finds none: the result's list
        /// is empty.
        /// </summary>
        [Fact]
        public void FindingAnUnknownInstrumentFindsNone()
        {
            Connect();
            try
            {
                using (Actions.InstrumentSelector selector = new Actions.InstrumentSelector(UserSession.Current.GetInstrumentCache()))
                {
                    var unknown = LorbeVik.Cache.Instruments.InstrumentDescription.CreateInstrumentDescription(LorbeVik.Cache.Instruments.InstrumentTypeEnum.EQUITIES, "9999", "NONE", "9999", 1);
                    Actions.Toggle found = System.Threading.Tasks.Task.Run(() => selector.FindInstrumentAsync(unknown)).Result;
                    Assert.Empty(found.LookupedInstruments);
                }
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The program's start steps that a login needs: the vendor plug-in found beside the program, the
        /// application set up, its connection list from the settings' connection node, the active one
        /// connected; waits until the session's data is loaded.
        /// </summary>
        private void Connect()
        {
            LoadVendors();
            if (TradeApplication.Instance == null)
                new TradeApplication();
            // The replaced trade manager's folder watchers are turned off, as in PositionTests.Connect.
            TradeApplication.Instance.TradeManager?.ModuleStore.SetWatchersEnabled(false);
            TradeApplication.Instance.Initialize();
            XmlDocument settings = new XmlDocument();
            settings.LoadXml(
                "<connectionList activeConnection=\"Local\"><connection name=\"Local\"><properties>" +
                "<property name=\"name\" group=\"hidden\" type=\"3\" value=\"Local\" />" +
                "<property name=\"hostName\" group=\"hidden\" type=\"3\" value=\"" + server.Address + "\" />" +
                "<property name=\"useSSL\" group=\"hidden\" type=\"4\" value=\"False\" />" +
                "<property name=\"user\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "<property name=\"password\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "</properties></connection></connectionList>");
            TradeApplication.Instance.LoadConnections(settings.DocumentElement);
            TradeApplication.Instance.Connections.ReconnectActive();
            Assert.True(WaitFor(() => UserSession.Current.IsReady), "the session's data was not loaded");
        }

        /// <summary>
        /// VendorServices.LoadVendors over the tests' folder (where the build puts VeldeVo.dll, as beside
        /// the program), with the start-up hook's rule (an exported type deriving from the vendor base)
        /// applied in this domain.
        /// </summary>
        private static void LoadVendors()
        {
            if (VendorServices.VendorsNames.Contains("PFSX I"))
                return;
            var previous = VendorServices.CheckAssemblies;
            VendorServices.CheckAssemblies = (storage, baseType, files) =>
            {
                foreach (FileInfo file in files)
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFrom(file.FullName);
                        if (!assembly.GetExportedTypes().Any(t => t.BaseType == baseType))
                            continue;
                        foreach (string name in VendorServices.GetVendorNames(assembly) ?? new string[0])
                            if (!storage.ContainsKey(name))
                                storage.Add(name, assembly);
                    }
                    catch (Exception)
                    {
                    }
                }
            };
            try
            {
                VendorServices.LoadVendors(Path.GetDirectoryName(typeof(SymbolLookupListTests).Assembly.Location));
            }
            finally
            {
                VendorServices.CheckAssemblies = previous;
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
