/*
 * Clock group of the info bar, offering one selectable item for each system time zone. The static
 * constructor loads and sorts the zone list once for the process, and every instance shares it.
 * The params constructor builds the items from that list and marks the given zones selected.
 * Removing or clearing only deselects clock items, so the full zone list stays in place.
 * Properties saves each item's sort index and selection under its zone Id, and callBack writes
 * them back onto items already present.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System.Linq;
using bq;

namespace Trading.Orders
{
	public class ClockInfoBarGroup : InfoBarGroup
	{
		public override InfoBarDataType Type { get { return InfoBarDataType.Clock; } }
		public override string Text { get { return Charting.Localization2.Translate("InfoBar.SettingsScreen.Group.Clock"); } }
		protected override InfoBarGroup Clone { get { return new ClockInfoBarGroup(SortIndex) { Visible = Visible }; } }

		private static List<TimeZoneInfo> clockZones;
		
		public static List<TimeZoneInfo> ClockZones 
		{ 
			get { return clockZones; } 
			private set { clockZones = value; }
		}

		public static List<TimeZoneInfo> DefaultTimeZones 
		{ 
			// Looks up three fixed zone Ids in ClockZones in the given order and drops any Id the
			// system lacks, so the result can hold fewer than three zones.
			get { return new List<string>() { "Eastern Standard Time", "GMT Standard Time", "Tokyo Standard Time" }.Select(id => ClockZones.FirstOrDefault(zone => zone.Id.Equals(id))).Where(tz => tz != null).ToList(); }
		}

		static ClockInfoBarGroup()
		{
			try
			{
				ClockZones = new List<TimeZoneInfo>(TimeZoneInfo.GetSystemTimeZones());
				ClockZones.Sort(new Charting.TimeZoneComparer());
			}
			catch (Exception e)
			{
				// On failure the error is logged and ClockZones keeps its default null.
				Utils.Log("ClockInfoBarGroupSettings", "static", OrderTypes.QuoteField2.Error);
				Utils.LogException(e);
			}
		}
		
		public ClockInfoBarGroup(int sortIndex) : base(sortIndex)
		{
		}
		
		public ClockInfoBarGroup(int sortIndex, params TimeZoneInfo[] selectedTimeZones) : this(sortIndex)
		{
			try
			{
				var index = 0;
				// Each item's sort index is its position in the sorted zone list, starting at 0
				// for the first zone.
				foreach(var timeZoneInfo in ClockZones)
				{
					var itemData = new ClockInfoBarItem(index++, timeZoneInfo);
					// Contains compares using TimeZoneInfo equality; zones not passed in start
					// deselected.
					itemData.Selected = selectedTimeZones.Contains(timeZoneInfo);
					Items.Add(itemData);
				}
			}
			catch (Exception e)
			{
				Utils.Log("ClockInfoBarGroupSettings", "ctor", OrderTypes.QuoteField2.Error);
				Utils.LogException(e);
			}
		}
		
		public override void RemoveItem(InfoBarItem item)
		{
			// Clock items stay in Items and are only deselected; other item types go through the
			// base removal.
			var offerTimeZoneInfoData = item as ClockInfoBarItem;
			if (null != offerTimeZoneInfoData)
			{
				offerTimeZoneInfoData.Selected = false;
			}
			else
			{
				base.RemoveItem(item);
			}
		}

		public override void Clear()
		{ 
			Items.ForEach(item => { (item as ClockInfoBarItem).Selected = false; });
		}

		public override ArrayList Properties
		{
			get
			{
				var properties = base.Properties;
				
				foreach (var offerTimeZone in Items.OfType<ClockInfoBarItem>())
				{
					properties.Add(new DynProperty($"InfoBarSettings.ClockItem.{offerTimeZone.TimeZone.Id}.SortIndex", offerTimeZone.SortIndex, 0, "property.hidden"));
					properties.Add(new DynProperty($"InfoBarSettings.ClockItem.{offerTimeZone.TimeZone.Id}.Selected", offerTimeZone.Selected, 4, "property.hidden"));
				}
				
				return properties;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			
			// Saved entries are matched by zone Id to existing items. A saved Id with no item is
			// ignored, and an item with no saved entry keeps its current values.
			foreach (var offerTimeZone in Items.OfType<ClockInfoBarItem>())
			{
				var infoBarSettingsPropertySortIndex = DynProperty.FindProperty(properties, $"InfoBarSettings.ClockItem.{offerTimeZone.TimeZone.Id}.SortIndex");
				if(infoBarSettingsPropertySortIndex != null)
				{
					offerTimeZone.SortIndex = (int)infoBarSettingsPropertySortIndex.Value;
				}
				var infoBarSettingsPropertySelected = DynProperty.FindProperty(properties, $"InfoBarSettings.ClockItem.{offerTimeZone.TimeZone.Id}.Selected");
				if (infoBarSettingsPropertySelected != null)
				{
					offerTimeZone.Selected = (bool)infoBarSettingsPropertySelected.Value;
				}
			}
		}
	}
}
