/*
 * Asset type record; Marker starts as the string "-1", and the nullable Level, LowerBound and
 * UpperBound stay null until set.
 */
using com.TalnoNor.Trading.message;
using CommonLib;


namespace App.Alerts
{
	public class AssetTypeMessage : Message
	{
		public int MinValue;
		public int MaxValue;
		public string Name;
		public string Description;
		public double Rate;
		public string Marker = "-1";

		public int? Level;
        public double? LowerBound;
        public double? UpperBound;

		public AssetTypeMessage()
		{
			this.Code = CODE_ASSET_TYPE_MESSAGE;
		}
	}
}
