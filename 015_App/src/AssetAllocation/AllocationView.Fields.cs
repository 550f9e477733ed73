using com.TalnoNor.Trading.controls.AdvancedStyle;
using PortfolioModels;
using QuickTableControls;
using GroupAccount = global::App.Portfolio.PortfolioSnapshot;

namespace AssetAllocation
{
    /// <summary>
    /// The asset table view's state: the context and model it was made for (its constructor sets
    /// them) and the controls it builds (title, add button, the allocations table).
    /// </summary>
    internal partial class AllocationView
    {
        private System.ComponentModel.IContainer components;
        private Charting.AppContext context;
        private GroupAccount modelAccount;
        private AdvancedLabel titleLabel;
        private AdvancedButton addAssetButton;
        private QuickTable allocationTable;
    }

    /// <summary>The general settings view's state: context, model, title and its one settings table.</summary>
    internal partial class GeneralSettingsView
    {
        private System.ComponentModel.IContainer components;
        private Charting.AppContext context;
        private GroupAccount modelAccount;
        private AdvancedLabel titleLabel;
        private QuickTable generalTable;
    }

    /// <summary>The model overview's two views (general settings on top, the allocations below).</summary>
    internal partial class ModelOverviewView
    {
        private System.ComponentModel.IContainer components;
        private GeneralSettingsView generalView;
        private AllocationView allocationView;
    }
}
