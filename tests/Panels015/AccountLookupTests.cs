using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AccountLookup;
using App.Trees;
using com.TalnoNor.Trading.cache;
using Screens;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;
using AccountList = AccountLookup.AccountLookupComboBox<com.TalnoNor.Trading.cache.Account>.AccountLookupForm;

namespace Tests.Panels015
{
    public class AccountLookupTests
    {
        /// <summary>
        /// The transfer window's From box with the user's two accounts (a box that shows the account's name): its list
        /// (the drop-down button's popup) stays open when an account is clicked, the click marks it, and a double-click
        /// chooses it; the list opens again, shown on the screen (its X window viewable), and chooses the other account
        /// the same way.
        /// </summary>
        [Fact]
        public void ClickedAccountIsChosenAndTheListOpensAgain()
        {
            using (StandInServer server = StandInServer.WithAccounts(2))
            {
                MarketPanelsTests.SetUpThemes();
                App.Runtime.ThemeManager.Menus = new App.Runtime.ResourceExistsCheck(Localization.Localizer.IsHidden);
                PositionTests.Connect(server.Address);
                _ = MainForm.Instance.Handle;
                com.TalnoNor.Trading.util.Utils.StartQuickTableProcessor();
                TransferForm form = null;
                try
                {
                    List<Account> accounts = TransferForm.TransferableAccounts;
                    Assert.Equal(2, accounts.Count);
                    form = new TransferForm(accounts[0]);
                    form.Show();
                    Application.DoEvents();
                    AccountLookup2 from = form.Controls.OfType<AccountLookup2>().Single(x => x.Name == "usersLookup");
                    // A box of a user with one account draws the account's type before its name, over the name in this width.
                    Assert.Equal(ComboBoxStyle.DropDown, from.DropDownStyle);
                    AccountList list = AccountList.Instance;
                    foreach (Account wanted in new[] { accounts[1], accounts[0] })
                    {
                        Action open = () => typeof(AccountLookup2).GetMethod("OnDropDownButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(from, new object[] { new MouseEventArgs(MouseButtons.Left, 1, from.Width - 10, 10, 0) });
                        open();
                        QuickTree2 tree = (QuickTree2)typeof(AccountList).GetField("accountTree", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                        Assert.True(Until(() => list.Visible && tree.Nodes.Count == 2), "the list did not open with the two accounts");
                        Assert.True(Viewable(list), "the list's window is not viewable");

                        // The click is made again at the row's place while the list still lays its rows out anew, and the
                        // list is opened again where a late loss of the window focus (the transfer window's showing) hid it.
                        IntPtr at = IntPtr.Zero;
                        Assert.True(Until(() =>
                        {
                            if (!list.Visible)
                                open();
                            if ((at = NodePoint(tree, wanted)) == IntPtr.Zero || !list.Visible)
                                return false;
                            Send(tree, 0x201, at);
                            Send(tree, 0x202, at);
                            Application.DoEvents();
                            return list.Visible && ((ObjectInfo)tree.SelectedNode?.Object)?.Object == wanted;
                        }), "a click on " + wanted + " did not mark it in the open list");

                        Send(tree, 0x203, at);
                        Send(tree, 0x202, at);
                        Application.DoEvents();
                        Assert.False(list.Visible, "the double-click left the list open");
                        Assert.Same(wanted, from.SelectedItem);
                    }
                }
                finally
                {
                    form?.Close();
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
            // The session's caches keep the second account until a user of one account logs on again.
            using (StandInServer one = new StandInServer())
            {
                DataCache2 cache = PositionTests.Connect(one.Address);
                PositionTests.WaitFor(() => cache.AccountCache.FindUserByLogin("demo").Accounts.Count == 1);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The basket's order dialog (modal) opened again, after its account list was shown in the first one: a click on
        /// the user's second account in the list, made through the window system, marks it, and a double-click chooses it
        /// for the dialog's order (the list, an open form of the earlier showing, was left disabled by the modal dialog).
        /// </summary>
        [Fact]
        public void BasketOrderDialogsListTakesAClickWhenShownAgain()
        {
            using (StandInServer server = StandInServer.WithAccounts(2))
            {
                MarketPanelsTests.SetUpThemes();
                App.Runtime.ThemeManager.Menus = new App.Runtime.ResourceExistsCheck(Localization.Localizer.IsHidden);
                DataCache2 cache = PositionTests.Connect(server.Address);
                _ = MainForm.Instance.Handle;
                com.TalnoNor.Trading.util.Utils.StartQuickTableProcessor();
                App.Panels.BasketPanel panel = null;
                Timer dialogDriver = new Timer { Interval = 200 };
                try
                {
                    List<Account> accounts = TransferForm.TransferableAccounts;
                    Assert.Equal(2, accounts.Count);
                    Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                    panel = (App.Panels.BasketPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BASKETPANEL");
                    panel.Show();
                    panel.SetPanelMode(null);
                    panel.populate();
                    Application.DoEvents();
                    AccountList list = AccountList.Instance;
                    QuickTree2 tree = (QuickTree2)typeof(AccountList).GetField("accountTree", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                    int shown = 0;
                    bool opened = false;
                    object marked = null;
                    // (in each dialog the user opens the account list; in the first he closes it again, in the second he
                    // clicks the second account and double-clicks it; then he picks the symbol and presses the dialog's button)
                    dialogDriver.Tick += (sender, e) =>
                    {
                        OrderEntry.AdvancedOrderEntry entry = Application.OpenForms.OfType<AccountPerformance.ResizableDialog>()
                            .SelectMany(Descendants).OfType<OrderEntry.AdvancedOrderEntry>().FirstOrDefault();
                        if (entry == null)
                            return;
                        dialogDriver.Stop();
                        shown++;
                        AccountLookup2 box = Descendants(entry).OfType<AccountLookup2>().First();
                        typeof(AccountLookup2).GetMethod("OnDropDownButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, box.Width - 10, 10, 0) });
                        opened = Until(() => list.Visible && tree.Nodes.Count == 2);
                        if (opened && shown == 1)
                            list.HideForm();
                        else if (opened)
                        {
                            IntPtr at = IntPtr.Zero;
                            Until(() =>
                            {
                                if ((at = NodePoint(tree, accounts[1])) == IntPtr.Zero || !list.Visible)
                                    return false;
                                XClick(tree, at);
                                Application.DoEvents();
                                return (marked = ((ObjectInfo)tree.SelectedNode?.Object)?.Object) == accounts[1];
                            });
                            Send(tree, 0x203, at);
                            Send(tree, 0x202, at);
                            Application.DoEvents();
                        }
                        entry.SetSymbol(eurUsd);
                        entry.SubmitOrder();
                    };
                    foreach (int dialog in new[] { 1, 2 })
                    {
                        dialogDriver.Start();
                        panel.GetMenuCommandById("panel.BasketOrder.menu.AddBasket").PerformClick();
                        Assert.True(opened, "the account list of dialog " + dialog + " did not open");
                    }
                    Assert.Same(accounts[1], marked);
                    QuickTableControls.QuickTable grid = Descendants(panel).OfType<QuickTableControls.QuickTable>().Single();
                    Assert.Equal(new[] { accounts[0].ToString(), accounts[1].ToString() },
                        grid.Rows.Cast<QuickTableControls.TableRow>().Select(r => ((Accounts.BasketOrderItem)r.Item).Order.GetAccountName()).OrderBy(n => n));
                }
                finally
                {
                    dialogDriver.Dispose();
                    foreach (Form open in Application.OpenForms.OfType<AccountPerformance.ResizableDialog>().ToList())
                        open.Dispose();
                    panel?.Dispose();
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
            using (StandInServer one = new StandInServer())
            {
                DataCache2 cache = PositionTests.Connect(one.Address);
                PositionTests.WaitFor(() => cache.AccountCache.FindUserByLogin("demo").Accounts.Count == 1);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The asset balances panel opened (as the account widget opens it) for the user's two accounts lists both: the
        /// lookup's own choice of its first account while the panel fills it filters nothing. The user's choice in the
        /// lookup's list filters the table: a double-click on the second account shows its row alone, and OK over all the
        /// accounts checked shows both again.
        /// </summary>
        [Fact]
        public void AssetBalancesFilterToTheAccountsTheUserChose()
        {
            using (StandInServer server = StandInServer.WithAccounts(2))
            {
                MarketPanelsTests.SetUpThemes();
                App.Runtime.ThemeManager.Menus = new App.Runtime.ResourceExistsCheck(Localization.Localizer.IsHidden);
                DataCache2 cache = PositionTests.Connect(server.Address);
                _ = MainForm.Instance.Handle;
                com.TalnoNor.Trading.util.Utils.StartQuickTableProcessor();
                Positions.AssetBalancesPanel panel = null;
                try
                {
                    List<Account> accounts = cache.AccountCache.FindUserByLogin("demo").Accounts.ToList();
                    Assert.Equal(2, accounts.Count);
                    // As the panel factory makes it (PanelManager.CreateAssetBalancesPanel).
                    panel = new Positions.AssetBalancesPanel(Charting.AppContext.Instance) { Size = new System.Drawing.Size(800, 300) };
                    panel.SetPanelMode(null);
                    panel.populate();
                    AccountLookup2 lookup = (AccountLookup2)typeof(Positions.AssetBalancesPanel).GetField("accountLookup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                    Func<string> shown = () => string.Join(",", PositionTests.RowsOf(panel.PositionStore).Where(row => row.Visible)
                        .Select(row => ((Accounts.AccountRow)row.Item).GetCurrentAccount().AccountLogin).OrderBy(login => login));
                    string both = string.Join(",", accounts.Select(account => account.AccountLogin).OrderBy(login => login));
                    Assert.True(Until(() => panel.PositionStore.Rows.Count == 2 && lookup.SelectedItem != null), "the panel was not filled");
                    System.Threading.Thread.Sleep(300);
                    Assert.True(Until(() => shown() == both), "the opened panel shows " + shown());

                    AccountList list = AccountList.Instance;
                    QuickTree2 tree = (QuickTree2)typeof(AccountList).GetField("accountTree", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                    Action open = () => typeof(AccountLookup2).GetMethod("OnDropDownButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(lookup, new object[] { new MouseEventArgs(MouseButtons.Left, 1, lookup.Width - 10, 10, 0) });
                    open();
                    IntPtr at = IntPtr.Zero;
                    Assert.True(Until(() =>
                    {
                        if ((at = NodePoint(tree, accounts[1])) == IntPtr.Zero || !list.Visible)
                            return false;
                        Send(tree, 0x201, at);
                        Send(tree, 0x202, at);
                        return ((ObjectInfo)tree.SelectedNode?.Object)?.Object == accounts[1];
                    }), "the lookup's list did not open with " + accounts[1]);
                    Send(tree, 0x203, at);
                    Send(tree, 0x202, at);
                    Assert.True(Until(() => shown() == accounts[1].AccountLogin), "a double-click on " + accounts[1] + " shows " + shown());

                    // (the list is filled anew, its nodes made again, as it opens)
                    object earlier = tree.Nodes[0];
                    open();
                    Assert.True(Until(() => list.Visible && tree.Nodes.Count == 2 && tree.Nodes[0] != earlier && tree.SelectedNode != null), "the lookup's list did not open again");
                    Func<string, CheckBox> box = name => (CheckBox)typeof(AccountList).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                    box("multiSelectCheckBox").Checked = true;
                    box("selectAllCheckBox").Checked = true;
                    typeof(AccountList).GetMethod("OnOkClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { null, EventArgs.Empty });
                    Assert.True(Until(() => shown() == both), "OK over all the accounts shows " + shown());
                }
                finally
                {
                    AccountList.Instance.HideForm();
                    panel?.Dispose();
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
            using (StandInServer one = new StandInServer())
            {
                DataCache2 cache = PositionTests.Connect(one.Address);
                PositionTests.WaitFor(() => cache.AccountCache.FindUserByLogin("demo").Accounts.Count == 1);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>
        /// A left click at the client point of the control's window made through the X server (a button press and release
        /// sent to its window), so that Mono's driver hands it on as it hands on the pointer's: a disabled window's input
        /// goes to its nearest enabled parent.
        /// </summary>
        private static void XClick(Control control, IntPtr point)
        {
            Assembly forms = typeof(Control).Assembly;
            Type driver = forms.GetType("System.Windows.Forms.XplatUIX11");
            Type hwndType = forms.GetType("System.Windows.Forms.Hwnd");
            Type eventType = forms.GetType("System.Windows.Forms.XEvent");
            Type buttonType = forms.GetType("System.Windows.Forms.XButtonEvent");
            BindingFlags member = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            object hwnd = hwndType.GetMethod("ObjectFromHandle", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new object[] { control.Handle });
            IntPtr window = (IntPtr)hwndType.GetProperty("ClientWindow", member).GetValue(hwnd);
            IntPtr display = (IntPtr)driver.GetField("DisplayHandle", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            foreach (string kind in new[] { "ButtonPress", "ButtonRelease" })
            {
                object button = Activator.CreateInstance(buttonType);
                buttonType.GetField("type", member).SetValue(button, Enum.Parse(forms.GetType("System.Windows.Forms.XEventName"), kind));
                buttonType.GetField("display", member).SetValue(button, display);
                buttonType.GetField("window", member).SetValue(button, window);
                buttonType.GetField("x", member).SetValue(button, (int)point & 0xffff);
                buttonType.GetField("y", member).SetValue(button, (int)point >> 16);
                buttonType.GetField("button", member).SetValue(button, 1);
                buttonType.GetField("same_screen", member).SetValue(button, true);
                object xevent = Activator.CreateInstance(eventType);
                eventType.GetField("ButtonEvent", member).SetValue(xevent, button);
                driver.GetMethod("XSendEvent", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { display, window, false, IntPtr.Zero, xevent });
            }
            driver.GetMethod("XFlush", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { display });
        }

        /// <summary>
        /// The client point (as a mouse message's lParam) of the account's row, once the tree has laid it out; none while
        /// the list's loader job fills the tree anew.
        /// </summary>
        private static IntPtr NodePoint(QuickTree2 tree, Account account)
        {
            try
            {
                for (int y = 0; y < tree.Height; y++)
                    for (int x = 0; x < tree.Width; x += 4)
                    {
                        NodeTree<FunctionNode>.HitTestInfo2 hit = tree.HitTest(x, y);
                        if (hit.Area == HitArea.Node && (hit.Node.Object as ObjectInfo)?.Object == account)
                            return (IntPtr)((y << 16) | x);
                    }
            }
            catch (Exception e) when (e is NullReferenceException || e is ArgumentOutOfRangeException || e is InvalidOperationException)
            {
            }
            return IntPtr.Zero;
        }

        /// <summary>A mouse message as the window system hands it to the control (its window procedure).</summary>
        internal static void Send(Control control, int msg, IntPtr point)
        {
            object message = Message.Create(control.Handle, msg, (IntPtr)(msg == 0x202 ? 0 : 1), point);
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new[] { message });
        }

        private static bool Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 10000)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Whether the form's X window is viewable (mapped, and every parent of it mapped), asked of Mono's X11 driver.</summary>
        private static bool Viewable(Form form)
        {
            Assembly forms = typeof(Control).Assembly;
            Type driver = forms.GetType("System.Windows.Forms.XplatUIX11");
            Type hwndType = forms.GetType("System.Windows.Forms.Hwnd");
            Type attributesType = forms.GetType("System.Windows.Forms.XWindowAttributes");
            object hwnd = hwndType.GetMethod("ObjectFromHandle", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new object[] { form.Handle });
            IntPtr window = (IntPtr)hwndType.GetProperty("WholeWindow", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(hwnd);
            IntPtr display = (IntPtr)driver.GetField("DisplayHandle", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            object[] arguments = { display, window, Activator.CreateInstance(attributesType) };
            driver.GetMethod("XGetWindowAttributes", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, arguments);
            return (int)attributesType.GetField("map_state", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(arguments[2]) == 2;
        }
    }
}
