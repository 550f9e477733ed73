namespace OptionCharts
{
	/// <summary>A chart hosted in a panel: the panel it belongs to (the owner of the windows it opens).</summary>
	public interface IChartStyle
	{
		App.Panels.ApplicationPanelBase OwnerPanel { get; set; }
	}
}
