namespace Heatmap2
{
	/// <summary>
	/// Internal to the assembly; exposes only a read-only IsOpen.
	/// </summary>
	internal interface IMarketState
	{
		bool IsOpen
		{
			get;
		}
	}

}
