namespace Heatmap2
{
	/// <summary>
	/// Internal to the assembly; exposes only a read-only IsVisible.
	/// </summary>
	internal interface IMarketState
	{
		bool IsVisible
		{
			get;
		}
	}

}
