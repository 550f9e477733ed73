namespace be
{
	/// <summary>
	/// The application context (Charting.AppContext) as these files reach it.
	/// </summary>
	public static class ServiceHub
	{
		public static global::Charting.AppContext Context
		{
			get
			{
				return Charting.AppContext.Instance;
			}
		}
	}
}
