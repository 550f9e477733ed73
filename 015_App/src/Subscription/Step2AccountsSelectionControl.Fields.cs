using System.Collections;
using System.ComponentModel;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using HotKeys;

namespace Subscription
{
    using StrategyModels;
    using TradingStrategy = global::TradingIdeas.TradingIdea;

    partial class Step2AccountsSelectionControl
    {
        private IContainer components;
        private string guid;

        // The strategy the wizard subscribes to and the account the page starts from (null: the current login).
        private TradingStrategy strategy;
        private Account account;

        // One percentage editor (a DynProperty named by the account login) per chosen account.
        private ArrayList amountProperties;

        // The controls InitializeComponent makes.
        private UserSelector userSelector;
        private ScrollablePanel panelAmountSelectors;
        private AdvancedLabel lblTooltip;
        private AdvancedLabel lblTitle;
        private AdvancedLabel lblAccounts;
    }
}
