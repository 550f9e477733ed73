/*
 * Info bar entry for one time zone, holding the zone, its standard name, the current time there
 * and a label with the UTC offset; assigning TimeZone recomputes all of these through Update.
 */
using System;
using com.TalnoNor.Trading.util;
using bq;

namespace Trading.Orders
{
	public class ClockInfoBarItem : InfoBarItem
	{
		private bool selected;
		private string timeZoneName;
		private TimeZoneInfo timeZone;
		private DateTime localTime;

		public bool Selected
		{
			get
			{
			   return selected;
			}
			
			set
			{
			   selected = value;
			}
		}
		
		public string TimeZoneName
		{
			get
			{
			   return timeZoneName;
			}
			
			set
			{
			   timeZoneName = value;
			}
		}
		
		public TimeZoneInfo TimeZone
		{
			get
			{
			   return timeZone;
			}
			
			set
			{
			   timeZone = value;
				Update();
			}
		}
		
		public DateTime LocalTime
		{
			get
			{
			   return localTime;
			}
			
			set
			{
			   localTime = value;
			}
		}
		
		public ClockInfoBarItem(int sortIndex, TimeZoneInfo timeZoneInfo) : base(sortIndex)
		{
			TimeZone = timeZoneInfo;
			Update();
		}
		
		public override InfoBarItem GetCopy()
		{
			return new ClockInfoBarItem(SortIndex, TimeZone) {DisplayText = DisplayText, Selected = Selected};
		}

		public override void Update()
		{
			try
			{
				if(TimeZone != null)
				{
					// StandardName and BaseUtcOffset do not follow daylight saving, so the label
					// shows the standard name and offset all year.
					TimeZoneName = timeZone.StandardName;
					// LocalTime is converted from Utils.ServerTime at this moment and changes only
					// when Update runs again.
					LocalTime = TimeZoneInfo.ConvertTime(Utils.ServerTime, TimeZone);
					var offset = TimeZone.BaseUtcOffset;
					// Sign comes from the whole offset and both parts are shown unsigned, so
					// -3:30 prints -03:30, while +5:30 prints +05:30.
					DisplayText = string.Format("{0} (UTC {1}{2}:{3})", TimeZoneName, offset < TimeSpan.Zero ? "-" : "+", Math.Abs(offset.Hours).ToString("D2"), Math.Abs(offset.Minutes).ToString("D2"));
				}
			}
			catch(Exception e)
			{
				// Failures are logged and swallowed, leaving the previous DisplayText, which is
				// empty for a new item.
				Utils.Log(string.Format("ClockInfoBarItemData::Update::DateTimeNow {0}::TimeZone {1}::{2}", Utils.ServerTime, TimeZone, e.Message));
			}
		}
	}
}
