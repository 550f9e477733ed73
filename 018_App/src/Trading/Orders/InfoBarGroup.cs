/*
 * Base for info bar groups: it owns the item list, the group's sort index, and the collapsed and
 * visible flags. It also saves and restores the sort index and collapsed state for every group.
 * Subclasses supply Type, display text and a Clone that carries their own settings; GetCopy then
 * adds item copies. Properties and callBack key their values by the Type name. Subclasses extend
 * the list returned by base.Properties and call base.callBack first.
 */
using IInfoBarSource = Charting.ActionBase;
using System;
using System.Collections.Generic;
using System.Collections;
using com.TalnoNor.Trading.cache;
using bq;

namespace Trading.Orders
{
	public abstract class InfoBarGroup : ISortable, IInfoBarSource
	{
		private List<InfoBarItem> items;
		private int sortIndex;
		private bool nodeCollapsed;
		private bool visible;

		public List<InfoBarItem> Items
		{
			get { return items; }
			set { items = value; }
		}

		public int SortIndex
		{
			get { return sortIndex; }
			set { sortIndex = value; }
		}

		public bool NodeCollapsed
		{
			get { return nodeCollapsed; }
			set { nodeCollapsed = value; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public abstract InfoBarDataType Type { get; }
		public abstract string Text { get; }
		protected abstract InfoBarGroup Clone { get; }

		protected InfoBarGroup(int sortIndex)
		{
			SortIndex = sortIndex;
			Items = new List<InfoBarItem>();
			Visible = true;
		}

		public void AddItem(InfoBarItem item)
		{
			// -1 marks an item without a position; it is placed after the existing ones, so in a
			// group of three items it gets 3.
			if (item.SortIndex == -1)
			{
				item.SortIndex = Items.Count;
			}

			Items.Add(item);
		}

		public virtual void RemoveItem(InfoBarItem item)
		{
			if (Items != null && item != null)
			{
				Items.Remove(item);
			}
		}
		
		public virtual InfoBarGroup GetCopy()
		{
			var infoBarSettings = Clone;
			// Clone does not carry NodeCollapsed or items, so both are set here; each item is
			// copied by its own GetCopy.
			infoBarSettings.NodeCollapsed = NodeCollapsed;
			
			foreach (var item in Items)
			{
				infoBarSettings.Items.Add(item.GetCopy());
			}

			return infoBarSettings;
		}

		public virtual void Clear()
		{
			Items.Clear();
		}
		
		public virtual void Update()
		{
			Items.ForEach(d => d.Update());
		}

		public virtual ArrayList Properties
		{
			get
			{
				var properties = new ArrayList();

				// Keys take the form InfoBarSettings.Clock.SortIndex, so two groups of the same
				// Type write the same keys.
				var propertyIndex = new DynProperty($"InfoBarSettings.{Type.ToString()}.SortIndex", SortIndex, 0, "property.hidden");
				properties.Add(propertyIndex);
				
				var propertyCollapsed = new DynProperty($"InfoBarSettings.{Type.ToString()}.NodeCollapsed", NodeCollapsed, 4, "property.hidden");
				properties.Add(propertyCollapsed);

				return properties;
			}
		}

		public virtual void callBack(ArrayList properties)
		{
			var propertySortIndex = DynProperty.FindProperty(properties, $"InfoBarSettings.{Type.ToString()}.SortIndex");
			// An absent entry or a value of the wrong type leaves the current state unchanged
			// instead of throwing.
			if (propertySortIndex != null && propertySortIndex.Value is int)
			{
				SortIndex = (int) propertySortIndex.Value;
			}

			var propertyCollapsed = DynProperty.FindProperty(properties, $"InfoBarSettings.{Type.ToString()}.NodeCollapsed");
			if (propertyCollapsed != null && propertyCollapsed.Value is bool)
			{
				NodeCollapsed = (bool) propertyCollapsed.Value;
			}
		}
	}
}
