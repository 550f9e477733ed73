/*
 * Holds an editable list of link entries and raises ItemsChanged whenever the whole list is
 * replaced. Entries round-trip through JSON text via JsonHelper. Callers receive independent
 * copies from CloneItems rather than the stored entries.
 */
using System;
using System.Collections.Generic;
using Charting;
using Core.Json;

namespace OrderTypes
{
	public class LinkCheckList
	{
		private IList<LinkItem> items = new List<LinkItem>();

		public event SettingsChangedHandler ItemsChanged;

		private void OnItemsChanged() {
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot cause a null invocation.
			SettingsChangedHandler callback = this.ItemsChanged;
			if(callback != null)
				callback();
		}

		public void SetItems(IList<LinkItem> newItems) {
			// The caller's list is stored as given, so later changes made through that reference
			// show up here without raising ItemsChanged.
			this.items = newItems;
			this.OnItemsChanged();
		}

		public IList<LinkItem> CloneItems() {
			List<LinkItem> result = new List<LinkItem>();

			try {
				foreach(LinkItem item in this.items) {
					result.Add(item.Clone());
				}
			} catch(Exception ex) {
				com.TalnoNor.Trading.util.Utils.LogException(ex);
			}

			return result;
		}

		public string ToXml() {
			return JsonHelper.Serialize(this.items);
		}

		public void LoadFromXml(string xml) {
			if(string.IsNullOrEmpty(xml))
				return;
            // Null or empty input leaves the current list unchanged, and so does text that
            // deserializes to null.
            IList<LinkItem> obj = JsonHelper.DeserializeOrFallback<IList<LinkItem>>(xml);
            if (obj != null)
                this.SetItems(obj);
        }
    }
}
