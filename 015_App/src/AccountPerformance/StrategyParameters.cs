using System.Windows.Forms;
using App.Panels;
using QuickTableControls;

namespace AccountPerformance
{
    /// <summary>
    /// The trading system list (the tools menu's auto trader, panel "AUTOTRADINGPANEL"): one row a strategy the
    /// session runs on its accounts (App.Panels.AutoTradingItem: name, settings, start / stop, edit, remove), read
    /// again each time the panel is filled.
    /// </summary>
    [Controls2.ScreenNameAttribute("AutoTradingPanel")]
    public class StrategyParameters : ApplicationPanelBase
    {
        private readonly QuickTable strategiesTable;

        public StrategyParameters()
            : base(Core2.AppContext.AppSession())
        {
            strategiesTable = new QuickTable();
            strategiesTable.BindTable(new AutoTradingItem(null, null), this);
            strategiesTable.Dock = DockStyle.Fill;
            strategiesTable.AllowSorting = false;
            Controls.Add(strategiesTable);
        }

        public override string PanelHeader
        {
            get { return global::Localization.Localizer.GetString("ribbon.technicalAnalysis.tradingSystemList"); }
        }

        public override string ToString()
        {
            return "AUTOTRADINGPANEL";
        }

        public override void populate()
        {
            base.populate();
            strategiesTable.ResetRows();
            foreach (Performance.IAccountPerformItems strategy in Screens.MainFormPerformNames.GetPerformItems(Core2.AppContext.AppSession().AccountData))
            {
                strategiesTable.GetOrCreateRow(new AutoTradingItem(FeatureToggles.CurrentSessionSettings, strategy));
            }
        }
    }
}
