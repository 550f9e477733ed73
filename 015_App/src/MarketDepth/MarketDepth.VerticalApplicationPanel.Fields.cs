using com.TalnoNor.Trading.controls.cache;
using Resources;
using VerticalPanelProviders;

namespace MarketDepth
{
    /// <summary>
    /// The vertical panel's state: the settings its rows are formatted with (set by the constructor) and
    /// its data provider, which the derived panel creates in InitializeDataProvider. The derived panels
    /// name the provider DataProvider (instrument details) and mVerticalPanelDataProvider (account
    /// details); all three names are the one provider.
    /// </summary>
    public partial class VerticalApplicationPanel
    {
        protected SessionSettings anyk;

        protected VerticalPanelDataProvider2 anyj;
    }
}
