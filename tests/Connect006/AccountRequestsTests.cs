using System.Collections.Generic;
using System.Linq;
using Charting3;
using com.TalnoNor.Trading.cache;
using Connections;
using Screens;
using Tests.Core018;
using TradeHistory;
using Transfers;
using Xunit;

namespace Tests.Connect006
{
    /// <summary>
    /// The account widget's requests about the user and its accounts against the stand-in trading server, sent as
    /// the program's windows send them: the password and trading-password changes (ChangePasswordDialog,
    /// ChangePasswordScreen) and a transfer between two accounts (TransferForm).
    /// </summary>
    public class AccountRequestsTests
    {
        /// <summary>
        /// The password change of the change-password dialog, on the current connection as the dialog takes it: the
        /// dialog's stored password is the one the user logged in with; the server refuses a wrong old password with
        /// its status and takes the right one, and the next logon needs the new password. The trading password
        /// starts as the login password: a wrong old one is rejected, the right one changed.
        /// </summary>
        [Fact]
        public void PasswordChangesCheckTheOldPasswordAndTheNextLogonNeedsTheNewOne()
        {
            using (StandInServer server = new StandInServer())
            {
                PositionTests.Connect(server.Address);
                try
                {
                    Connections.VendorConnection current = Charting.AppContext.Instance.GetCurrentConnection().TradingAccounts[0];
                    Assert.Equal("demo", Charting.DynProperty.FindProperty(current.Properties, "password").Value);
                    TradeSession stream = (TradeSession)current.VendorConnectionObject;

                    DialogPasswordChangeRequest wrong = Change(new DialogPasswordChangeRequest(), "wrong", "newpw1");
                    stream.SendMessageToVendor(wrong);
                    Assert.NotEqual(ChangeResult.Success, wrong.GetErr());
                    Assert.Equal("screen.changepass.wrongOldOrNewPassword", wrong.GetResult());
                    DialogPasswordChangeRequest right = Change(new DialogPasswordChangeRequest(), "demo", "newpw1");
                    stream.SendMessageToVendor(right);
                    Assert.Equal(ChangeResult.Success, right.GetErr());

                    TradingPasswordChangeRequest wrongTrading = Change(new TradingPasswordChangeRequest(), "xx", "aa11");
                    stream.SendMessageToVendor(wrongTrading);
                    Assert.NotNull(wrongTrading.GetError());
                    TradingPasswordChangeRequest rightTrading = Change(new TradingPasswordChangeRequest(), "newpw1", "aa11");
                    stream.SendMessageToVendor(rightTrading);
                    Assert.Null(rightTrading.GetError());

                    Assert.Equal(Connections.VendorConnection.DisconnectedStatus, Logon(server, "demo"));
                    Assert.Equal(Connections.VendorConnection.ConnectedOkStatus, Logon(server, "newpw1"));
                }
                finally
                {
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
        }

        /// <summary>
        /// After the dialog's password change the session logs on with the new password: a chart's history request (one
        /// minute bars of EUR/USD, asked of the first connection as the chart asks them) opens its stream with it and
        /// gets the server's bars.
        /// </summary>
        [Fact]
        public void HistoryAfterAPasswordChangeLogsOnWithTheNewPassword()
        {
            using (StandInServer server = new StandInServer())
            {
                PositionTests.Connect(server.Address);
                try
                {
                    Connections.VendorConnection current = Charting.AppContext.Instance.GetCurrentConnection().TradingAccounts[0];
                    DialogPasswordChangeRequest change = Change(new DialogPasswordChangeRequest(), "demo", "newpw1");
                    ((TradeSession)current.VendorConnectionObject).SendMessageToVendor(change);
                    Assert.Equal(ChangeResult.Success, change.GetErr());

                    HistoryRequest request = new HistoryRequest();
                    request.SetInstrument(TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                    request.EndTicks = System.DateTime.UtcNow.Ticks;
                    request.StartTicks = request.EndTicks - System.TimeSpan.FromHours(1).Ticks;
                    request.Options = new TimeFrameInfo(1, 1001);
                    List<BaseInterval> bars = TradeApplication.Instance.FirstConnection.GetHistory2(request);

                    Assert.NotNull(bars);
                    Assert.NotEmpty(bars);
                }
                finally
                {
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
        }

        /// <summary>
        /// The user's two accounts take part in transfers (the transfer window's list); a transfer sent through the
        /// connection's transfer manager, as the window's Execute sends it, takes the amount from one account's
        /// balance and gives it to the other's, as the account updates tell the program.
        /// </summary>
        [Fact]
        public void TransferMovesMoneyBetweenTheUsersAccounts()
        {
            using (StandInServer server = StandInServer.WithAccounts(2))
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                try
                {
                    List<Account> accounts = TransferForm.TransferableAccounts;
                    Assert.Equal(2, accounts.Count);
                    Account from = accounts[0], to = accounts[1];
                    double fromBalance = from.assetBalanceDefault.Balance, toBalance = to.assetBalanceDefault.Balance;

                    string answer = cache.GetTransferManager().PerformTransfer(from, to, -250, from.assetBalanceDefault.Asset);

                    Assert.Equal("", answer);
                    Assert.True(PositionTests.WaitFor(() => from.assetBalanceDefault.Balance == fromBalance - 250 && to.assetBalanceDefault.Balance == toBalance + 250),
                        "balances " + from.assetBalanceDefault.Balance + ", " + to.assetBalanceDefault.Balance);
                }
                finally
                {
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
        }

        private static T Change<T>(T request, string oldPassword, string newPassword) where T : PasswordChangeRequest
        {
            request.SetOldPassword(oldPassword);
            request.SetNewPassword(newPassword);
            return request;
        }

        /// <summary>
        /// The status of a logon of the user with the password on a connection of its own.
        /// </summary>
        private static string Logon(StandInServer server, string password)
        {
            Connections.VendorConnection connection = Connections.VendorConnection.Create("acct-logon", "PFSX I");
            connection.HostName = server.Address;
            connection.UserName = "demo";
            connection.Password = password;
            try
            {
                return connection.Connect();
            }
            finally
            {
                connection.Dispose();
            }
        }
    }
}
