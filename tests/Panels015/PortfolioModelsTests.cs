using System.Linq;
using App.Runtime;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class PortfolioModelsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public PortfolioModelsTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A new model of the user's portfolio system, sent as the models panel sends it (CreateModelRequest
        /// through the session's data cache), is answered without an error and listed among the system's
        /// models; after connecting again it is listed again.
        /// </summary>
        [Fact]
        public void CreatedModelIsListedAndListedAgainAfterReconnecting()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Assert.True(PositionTests.WaitFor(() => cache.DepthCache.CurrentGroupId.HasValue), "no portfolio system");
                var request = new Connection.CreateModelRequest(cache.DepthCache.CurrentGroupId.Value, "GrowthFX", "two pairs");
                cache.SendToVendor(request);
                Assert.True(request.IsSuccessful(), "the model was not created: " + request.azpe);
                Assert.True(PositionTests.WaitFor(() => cache.DepthCache.CurrentModels.Any(x => x.Name == "GrowthFX")), "the new model is not listed");

                TradeApplication.Instance.Connections.DisconnectAll();
                cache = PositionTests.Connect(server.Address);
                Assert.True(PositionTests.WaitFor(() => cache.DepthCache.CurrentModels.Any(x => x.Name == "GrowthFX")), "the model is not listed after connecting again");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A model removed as the models panel removes it (ModelSelectionRequest of the system and the model) is
        /// no longer listed.
        /// </summary>
        [Fact]
        public void RemovedModelIsNoLongerListed()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Assert.True(PositionTests.WaitFor(() => cache.DepthCache.CurrentGroupId.HasValue), "no portfolio system");
                int systemId = cache.DepthCache.CurrentGroupId.Value;
                cache.SendToVendor(new Connection.CreateModelRequest(systemId, "Removed", string.Empty));
                Assert.True(PositionTests.WaitFor(() => cache.DepthCache.CurrentModels.Any(x => x.Name == "Removed")), "the new model is not listed");

                cache.SendToVendor(new Connection.ModelSelectionRequest(systemId, cache.DepthCache.CurrentModels.Single(x => x.Name == "Removed").PortfolioId));
                Assert.True(PositionTests.WaitFor(() => !cache.DepthCache.CurrentModels.Any(x => x.Name == "Removed")), "the removed model is still listed");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Each account of a user with two accounts is in his portfolio system: the accounts the PM Accounts panel's add
        /// button offers (the free accounts of the current group) are both.
        /// </summary>
        [Fact]
        public void EachAccountOfTheUserCanBeAdded()
        {
            using (StandInServer twoAccounts = StandInServer.WithAccounts(2))
            {
                try
                {
                    DataCache2 cache = PositionTests.Connect(twoAccounts.Address);
                    Assert.True(PositionTests.WaitFor(() => cache.DepthCache.CurrentGroup != null), "no portfolio system");
                    string[] accounts = cache.AccountCache.FindUserByLogin("demo").Accounts.Select(x => x.AccountId).OrderBy(x => x).ToArray();
                    Assert.Equal(2, accounts.Length);
                    Assert.True(PositionTests.WaitFor(() => cache.GetFreeAccounts().GetAccounts().Select(x => x.AccountId).OrderBy(x => x).SequenceEqual(accounts)),
                        "offered: " + string.Join(", ", cache.GetFreeAccounts().GetAccounts().Select(x => x.AccountId)));
                }
                finally
                {
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
        }

        /// <summary>
        /// A model chosen in a group's model cell (the groups panel's table edit) marks that group as needing a
        /// rebalance, not the group that was selected before.
        /// </summary>
        [Fact]
        public void ModelChosenForAGroupMarksThatGroup()
        {
            App.PortfolioManagement.PortfolioGroupsPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Assert.True(PositionTests.WaitFor(() => cache.DepthCache.CurrentGroup != null), "no portfolio system");
                string first = cache.DepthCache.CurrentGroup.EventSource.AddNumberedGroup().Id.ToString();
                string second = cache.DepthCache.CurrentGroup.EventSource.AddNumberedGroup().Id.ToString();
                panel = new App.PortfolioManagement.PortfolioGroupsPanel(Charting.AppContext.Instance);
                panel.SelectedAccountProvider += () => null;
                panel.populate();
                QuickTableControls.TableRow selected = panel.PositionStore.FindRow(first), edited = panel.PositionStore.FindRow(second);
                panel.PositionStore.SelectRow(selected);

                typeof(App.PortfolioManagement.PortfolioGroupsPanel).GetMethod("SearchControlOnOnTotalChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(panel, new object[] { panel.PositionStore, edited.Item, 2, 7, -1 });

                Assert.Equal(System.Drawing.Color.FromArgb(255, 179, 0), edited.BackColor);
                Assert.NotEqual(System.Drawing.Color.FromArgb(255, 179, 0), selected.BackColor);
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A group added to the user's portfolio system (as the PM Accounts panel's add button adds it) is
        /// saved on the server and listed again after connecting again.
        /// </summary>
        [Fact]
        public void AddedGroupIsListedAgainAfterReconnecting()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Assert.True(PositionTests.WaitFor(() => cache.DepthCache.CurrentGroup != null), "no portfolio system");
                string name = cache.DepthCache.CurrentGroup.EventSource.AddNumberedGroup().Name;
                // The groups are sent on the thread pool (PortfolioCache.RequestAccountGroups), with nothing answering.
                System.Threading.Thread.Sleep(2000);

                TradeApplication.Instance.Connections.DisconnectAll();
                cache = PositionTests.Connect(server.Address);
                Assert.True(PositionTests.WaitFor(() => cache.DepthCache.CurrentGroup?.EventSource.GetGroups().Any(x => x.Name == name) == true), "the group is not listed after connecting again");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
