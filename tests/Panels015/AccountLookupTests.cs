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
                        typeof(AccountLookup2).GetMethod("OnDropDownButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(from, new object[] { new MouseEventArgs(MouseButtons.Left, 1, from.Width - 10, 10, 0) });
                        QuickTree2 tree = (QuickTree2)typeof(AccountList).GetField("accountTree", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                        Assert.True(Until(() => list.Visible && tree.Nodes.Count == 2), "the list did not open with the two accounts");
                        Assert.True(Viewable(list), "the list's window is not viewable");

                        // The click is made again at the row's place while the list still lays its rows out anew.
                        IntPtr at = IntPtr.Zero;
                        Assert.True(Until(() =>
                        {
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
                PositionTests.Connect(one.Address);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The client point (as a mouse message's lParam) of the account's row, once the tree has laid it out.</summary>
        private static IntPtr NodePoint(QuickTree2 tree, Account account)
        {
            for (int y = 0; y < tree.Height; y++)
                for (int x = 0; x < tree.Width; x += 4)
                {
                    NodeTree<FunctionNode>.HitTestInfo2 hit = tree.HitTest(x, y);
                    if (hit.Area == HitArea.Node && (hit.Node.Object as ObjectInfo)?.Object == account)
                        return (IntPtr)((y << 16) | x);
                }
            return IntPtr.Zero;
        }

        /// <summary>A mouse message as the window system hands it to the control (its window procedure).</summary>
        private static void Send(Control control, int msg, IntPtr point)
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
