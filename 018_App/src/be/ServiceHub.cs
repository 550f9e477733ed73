namespace be
{
	/// <summary>
	/// The application context (Charting.AppContext) as these files reach it.
	/// </summary>
	public static class ServiceHub
	{
		public static global::Trading.Core.AppContext axom
		{
			get
			{
				return Charting.AppContext.Instance;
			}
		}
	}
}
