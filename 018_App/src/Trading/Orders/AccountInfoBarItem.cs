/*
 * Account info bar entry that shows the translated header key, or N/A when the key is null or
 * empty; setting HeaderKey refreshes the text at once.
 */
using bq;

namespace Trading.Orders
{
	public class AccountInfoBarItem : InfoBarItem
	{
		private string headerKeyValue;

		public string HeaderKey
		{
			get { return headerKeyValue; }
			set
			{
				headerKeyValue = value;
				Update();
			}
		}

		public AccountInfoBarItem(int sortIndex, string headerKey = "") : base(sortIndex)
		{
			HeaderKey = headerKey;
			Update();
		}

		public override InfoBarItem GetCopy()
		{
			// The constructor recomputes the text from the key, then the copied DisplayText
			// overwrites it.
			return new AccountInfoBarItem(SortIndex, HeaderKey) {DisplayText = DisplayText};
		}

		public override void Update()
		{
			DisplayText = string.IsNullOrEmpty(HeaderKey) ? "N/A" : Charting.Localization2.Translate(HeaderKey);
		}
	}
}
