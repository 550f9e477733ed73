/*
 * A named link with a checked flag, serialized under fixed JSON property names. Clone copies the
 * three values into a new instance.
 */
using Charting;
using Newtonsoft.Json;

namespace OrderTypes
{
	public class LinkItem
	{
		private bool isChecked;

		private string name;

		private string url;

		[JsonProperty("Checked")]
		public bool Checked
		{
			get { return isChecked; }
			set { isChecked = value; }
		}

		[JsonProperty("Name")]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[JsonProperty("Url")]
		public string Url
		{
			get { return url; }
			set { url = value; }
		}

		public LinkItem Clone() {
			return new LinkItem() {
				Checked = this.Checked,
				Name = this.Name,
				Url = this.Url
			};
		}
	}
}
