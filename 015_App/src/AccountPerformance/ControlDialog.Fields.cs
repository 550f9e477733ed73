using TradePanel = App.Panels.ApplicationPanelBase;

namespace AccountPerformance
{
	partial class ControlDialog
	{
		/// <summary>The panel the dialog shows.</summary>
		protected TradePanel zrb;
	}
}
