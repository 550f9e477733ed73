using System;

namespace Forms2
{
	/// <summary>
	/// The settings form's choice of several of a list of names (field type 128, kept as the chosen names
	/// joined by ';', or the "all" entry): the chart settings' period selector (ChartControls.PeriodSelector,
	/// a check box for each name and one for all of them), under the names the form uses.
	/// </summary>
	public class ObjectEditor : ChartControls.PeriodSelector
	{
	}
}
