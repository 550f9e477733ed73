using System;

namespace Forms2
{
	/// <summary>
	/// The settings form's editor of a colour pair (field type 183, a Charting.ColorPair value): the chart
	/// settings' pair colour selector (ChartControls.PairColorSelector) under the names the form uses, its
	/// hint as the tooltip text and its colours-changed event as the value's change.
	/// </summary>
	public class AtgoEditor : ChartControls.PairColorSelector
	{
	}
}
