namespace TableItems
{
	/// <summary>
	/// The tag of an editor the parameter layout (AdvancedLayoutHelper) builds: the order type's parameter it edits
	/// (panelData, also read as Property).
	/// </summary>
	public class AutoRowLayout
	{
		public ChartStyles.PropertyItem panelData;

		public AutoRowLayout(ChartStyles.PropertyItem property)
		{
			panelData = property;
		}
	}
}
