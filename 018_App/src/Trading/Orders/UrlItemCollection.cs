/*
 * Holds a list of URL items that can be replaced, cloned and round-tripped through
 * MessageSerializer; replacing the list raises Changed.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using bq;
using fm;

namespace Trading.Orders
{
	public class UrlItemCollection
	{
		IList<UrlItem> items = new List<UrlItem>();

		public event ChangeHandler Changed;

		void OnChanged()
		{
			var evt = Changed;
			if (evt != null) evt();
		}

		public void SetItems(IList<UrlItem> newItems)
		{
			items = newItems;
			OnChanged();
		}

		public IList<UrlItem> CloneItems()
		{
			List<UrlItem> copiedList = new List<UrlItem>();
			try
			{
				// If an exception occurs partway, it is logged and the items cloned so far are
				// returned.
				foreach (var item in items)
				{
					copiedList.Add(item.Clone());
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return copiedList;
		}

		public string SerializeItems()
		{
			return MessageSerializer.Serialize(items);
		}

		public void DeserializeItems(string xml)
		{
			// Empty input or a null deserialization result leaves the list unchanged and raises no
			// Changed event.
			if (!string.IsNullOrEmpty(xml))
			{
				var tabs = MessageSerializer.Deserialize<IList<UrlItem>>(xml);
				if (tabs != null)
					SetItems(tabs);
			}
		}
	}
}
