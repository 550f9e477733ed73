/*
 * Stacks a strip of metric cards, a thin splitter and a hosted PortfolioGrowthPanel, and keeps a
 * list of chosen metrics that decides which cards are built. populate fetches values for the whole
 * list from a MetricsCalculator over the session data cache, rebuilds the cards, then populates
 * the growth panel. The add button appends metrics picked in a selection form and adds only their
 * cards, while closing a card drops its metric from the list. The list is saved as a hidden
 * serialized property and restored in callBack, and ApplyAccount pushes a new account to both
 * views before repopulating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.ModelCards;
using App.Panels;
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;
using com.TalnoNor.Trading.cache;
using Controls2;
using Resources;
using __nc3ca25a93c7434f8a9ab41bd;
using __n935ad9ce1e4426bf3d7ce147;
// One computed metric of the account (value + metric), what the cards are made from.
using PortfolioStatisticsBaseMessage = App.Portfolio.PortfolioMetricValue;

namespace PortfolioViews
{
    partial class PortfolioMetricsPanel : ApplicationPanelBase
    {
        #region Constructor

        public PortfolioMetricsPanel(Charting.AppContext app)
            : base(app)
        {
            cardsList = new CardsListControl<MetricCardControl, MetricCardModel>();
            horizontalSplitter = new AdvancedSplitter();
            // These four metrics are the card set until callBack restores a saved list or the user
            // adds or removes cards.
            defaultMetrics = new List<PortfolioMetrics>
            {
                PortfolioMetrics.PortfolioGrowth,
                PortfolioMetrics.RealizedGainLoss,
                PortfolioMetrics.DividendYield,
                PortfolioMetrics.MarketCashValue
            };
            TopLevel = false;
            Dock = DockStyle.Fill;
            isFooterShown = isInfoPanelShown = false;
            isCloseMenuItemVisible = false;
            isLinkEnabled = false;
            isGroupEnabled = false;
            IsInitialized = false;
            AllowMaximize = false;
            Visible = true;
            IsDockable = true;
            FormBorderStyle = FormBorderStyle.None;
            CanBeHidden = true;
            CanBeSelected = false;
            // Pointer presence over the splitter is reported to the card list through HasMouse.
            horizontalSplitter.MouseEnter += (sender, eventArgs) => { cardsList.HasMouse = true; };
            horizontalSplitter.MouseLeave += (sender, eventArgs) => { cardsList.HasMouse = false; };
            assignControlManager();
            ThemeChanged();
            Localize();

        }

        private void assignControlManager()
        {
            SuspendLayout();
            //Add Portfolio panel as a child.
            portfolioGrowthPercentPaneIInstance = new PortfolioGrowthPanel(Core);
            // Added first so that, with the two Top-docked controls added after it, the cards dock
            // at the very top, the splitter below them, and the growth panel fills the rest.
            Controls.Add(portfolioGrowthPercentPaneIInstance);
            //horizontalSplitter
            horizontalSplitter.Name = "horizontalSplitter";
            horizontalSplitter.Dock = DockStyle.Top;
            horizontalSplitter.Height = 5;
            Controls.Add(horizontalSplitter);
            //cardsList
            cardsList.Name = "cardsList";
            cardsList.Dock = DockStyle.Top;
            cardsList.Height = 110;
            cardsList.CardSize = new Size(170, 80);
            cardsList.AddButtonClicked += showPortfolioByPortFolioValue;
            cardsList.RemoveCardRequested += cardClosePressed;
            Controls.Add(cardsList);
            ResumeLayout(true);
        }

        private void cardClosePressed(MetricCardModel metricModel)
        {
            // Only PortfolioCard models carry a metric, so any other model leaves the list
            // unchanged.
            if (!(metricModel is PortfolioCard card))
            {
                return;
            }
            if (defaultMetrics.Contains(card.PortfolioMetrics))
            {
                // Remove drops only the first matching entry, so a metric listed twice keeps one
                // entry.
                defaultMetrics.Remove(card.PortfolioMetrics);
            }
        }

        private async void showPortfolioByPortFolioValue()
        {
            // The form gets a copy, so it cannot change defaultMetrics directly; only the returned
            // metrics are appended below.
            List<PortfolioMetrics> metricsToPopulate = AddMetricsForm.ShowForSelection(ListUtils.Copy(defaultMetrics));
            foreach (var metric in new List<PortfolioMetrics>(metricsToPopulate))
            {
                defaultMetrics.Add(metric);
            }
            // Clear is false here, so only cards for the new metrics are added after the existing
            // ones.
            await populateMetricsFromLocalCacheOrServer(metricsToPopulate, false);
        }

        #endregion Constructor

        #region Control overrides

        public async override void populate()
        {
            base.populate();
            // This refers to the same list, not a copy.
            List<PortfolioMetrics> localdefaultMetrics = defaultMetrics;
            await populateMetricsFromLocalCacheOrServer(localdefaultMetrics, true);
            portfolioGrowthPercentPaneIInstance?.populate();
        }

        private async Task populateMetricsFromLocalCacheOrServer(List<PortfolioMetrics> metricsToPopulate, bool clear = false)
        {
            // The fetch is awaited before any clearing, so the old cards stay visible until new
            // values arrive; each returned entry becomes one card.
            var allMetrics = await performGetFromPortfolioManagementServerAsync(metricsToPopulate, accountFiltered);
            if (clear)
            {
                cardsList.ClearCards();
            }
            foreach (var cardData in allMetrics)
            {
                cardsList.AddModel(new PortfolioCard(cardData));
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (cardsList != null)
            {
                cardsList.ThemeChanged();
                // Color.Empty makes the card list take its parent's background after its own theme
                // is applied.
                cardsList.BackColor = Color.Empty;
            }
            portfolioGrowthPercentPaneIInstance?.ThemeChanged();
            horizontalSplitter?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            cardsList?.Localize();
            portfolioGrowthPercentPaneIInstance?.Localize();
        }

        #endregion Control overrides

        #region Methods

        public void ApplyAccount(Account account)
        {
            accountFiltered = account;
            // The growth panel gets the account first, so its reload and the card rebuild in
            // populate use the same account.
            portfolioGrowthPercentPaneIInstance.SetAccount(account);
            populate();
        }

        #endregion Methods

        #region IPersistablePanel
        public override ArrayList Properties
        {
            set
            {
                base.Properties = value;
            }
            get
            {
                ArrayList property = base.Properties;
                // defaultMetrics is appended to the base properties under the DefaultMetrics key
                // so the chosen card set is saved with the panel.
                property.Add(new PropertyItem("DefaultMetrics", SettingsSerializer.Serialize(defaultMetrics), 3, "property.hidden"));
                return property;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem propertyModel = PropertyItem.Find(properties, "DefaultMetrics");
            // A missing property, a non-string value or a failed deserialize leaves the current
            // list unchanged, since the exception is caught and ignored.
            if (propertyModel != null)
            {
                if (propertyModel.Value is string jsonString)
                {
                    try
                    {
                        defaultMetrics = SettingsSerializer.Deserialize<List<PortfolioMetrics>>(jsonString);
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region PortfolioManagement
        public override void SaveDeafaultSettings(bool applySettings = true)
        {
            base.SaveDeafaultSettings(applySettings);
            portfolioGrowthPercentPaneIInstance?.SaveDeafaultSettings(applySettings);
        }
        private async Task<List<PortfolioStatisticsBaseMessage>> performGetFromPortfolioManagementServerAsync(List<PortfolioMetrics> metrics, Account account)
        {
            // An absent Core, cache or service gives an empty list, so the caller just shows no
            // cards.
            // The metrics are computed by the data cache's portfolio metrics calculator (the statistics requests of the
            // account, formatted for the cards).
            var dataCache = (Core == null ? null : global::Charting.UserSession.Current.DCache);
            if (dataCache == null)
            {
                return new List<PortfolioStatisticsBaseMessage>();
            }
            // A new calculator is built over the cache for each call, and its result is returned
            // unchanged.
            return await new global::App.Portfolio.MetricsCalculator(dataCache).CalculateMetricsAsync(metrics, account);
        }
        #endregion PortfolioManagement
    }
}
