namespace Charting
{
	/// <summary>
	/// What AppConfig's folders are named after: the product folder under Documents and AppData, the
	/// name ActiveTradeManager reads from the profile or the terminal config.
	/// </summary>
	public static class AppInfo
	{
		public static string ProductFolderName
		{
			get
			{
				return ActiveTradeManager.ProductName;
			}
		}
	}
}
