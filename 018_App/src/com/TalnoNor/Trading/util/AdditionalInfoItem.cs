/*
 * A serializable record of one additional-information entry: its group, sort index, name and
 * tooltip keys, data type, value, visibility, API key, colour flag and group weight. Update
 * overwrites every one of these in place with the values of the given item, which must not be
 * null.
 */
using System;

namespace com.TalnoNor.Trading.util {
	[Serializable]
	public class AdditionalInfoItem {
		public string GroupInfo;
		public int SortIndex;
		public string NameKey;
		public string ToolTipKey;
		public QuickTableComparingType DataType;
		public object Value;
		public bool Visible;
		public string APIKey;
		public bool UseColor;

		public string GroupWeight { get; set; }

		public virtual void Update(AdditionalInfoItem item) {
			this.GroupInfo = item.GroupInfo;
			this.SortIndex = item.SortIndex;
			this.NameKey = item.NameKey;
			this.ToolTipKey = item.ToolTipKey;
			this.DataType = item.DataType;
			this.Value = item.Value;
			this.Visible = item.Visible;
			this.UseColor = item.UseColor;
			this.APIKey = item.APIKey;
			this.GroupWeight = item.GroupWeight;
		}
	}
}
