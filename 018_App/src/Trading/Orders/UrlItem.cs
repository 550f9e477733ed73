/*
 * A named URL with a checked flag, serialized to JSON as Checked, Name and Url; Clone returns a
 * new item with the same three values.
 */
using Newtonsoft.Json;
namespace Trading.Orders
{
	public class UrlItem
	{
		bool isChecked;
		string name;
		string url;
		[JsonProperty("Checked")]
		public bool IsChecked { get { return isChecked; } set { isChecked = value; } }
		[JsonProperty("Name")]
		public string Name { get { return name; } set { name = value; } }
		[JsonProperty("Url")]
		public string Url { get { return url; } set { url = value; } }

		public UrlItem Clone()
		{
			return new UrlItem
			{
				IsChecked = IsChecked,
				Name = Name,
				Url = Url
			};
		}
	}
}
