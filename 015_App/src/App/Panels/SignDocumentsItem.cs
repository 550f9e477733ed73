namespace App.Panels
{
	/// <summary>
	/// A document a product asks the user to sign before it subscribes him: its name (the screen's caption), the
	/// page shown for it, and what the user filled in on that page (the page as he left it), which goes back with
	/// the subscription.
	/// </summary>
	public class SignDocumentsItem
	{
		private readonly string name;
		private readonly string htmlContent;
		private string userData;

		public SignDocumentsItem(string name, string htmlContent)
		{
			this.name = name;
			this.htmlContent = htmlContent;
		}

		public string GetName() => name;

		public string GetHtmlContent() => htmlContent;

		public void SetUserData(string data)
		{
			userData = data;
		}

		/// <summary>What the user filled in on the page (null before the screen saved it).</summary>
		public string GetUserData() => userData;
	}
}
