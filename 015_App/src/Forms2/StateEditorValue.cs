using System;

namespace Forms2
{
	/// <summary>
	/// The settings form's editor of the scalper's trading modes (field type 191, a list of
	/// ScalperTradingModel): the scalper settings' trading mode control (ChartControls.ScalperTradingModeControl,
	/// a tab for each mode with its volume and offset), under the names the form uses; the edited setting is its
	/// State, whose value is the list of modes.
	/// </summary>
	public class StateEditorValue : ChartControls.ScalperTradingModeControl
	{
		public StateEditorValue(ChartStyles.PropertyItem prop)
			: base(prop)
		{
		}
	}
}
