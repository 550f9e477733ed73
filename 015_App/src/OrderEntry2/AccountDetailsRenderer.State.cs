using System.Drawing;

namespace OrderEntry2
{
	/// <summary>
	/// Where the renderer reads the account values from, the theme brushes it colours them with and
	/// the "not available" text a value without data shows.
	/// </summary>
	partial class AccountDetailsRenderer
	{
		private AccountDetailsProvider detailsProvider;
		private SolidBrush defaultBrush;
		private SolidBrush upBrush;
		private SolidBrush downBrush;
		private string notAvailableText;
	}
}
