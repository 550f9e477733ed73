using LorbeVik.Cache.Instruments;

namespace OrderTypes
{
	/// <summary>
	/// The positions table's columns read by these names. What the position message does not carry (the leverage of
	/// the opening order, the strategy id, the accrued interest) is null / empty: the row shows N/A or nothing.
	/// </summary>
	public partial class Position2
	{
		/// <summary>The id of the net (super) position this one is a leg of; its own id when it is none's.</summary>
		public string GetNetPositionId() => HasSuperPosition ? SuperPositionId : PositionId;

		/// <summary>The instrument has an expiry of its own other than a future's, an option's or a forward's (a bond's).</summary>
		public bool HasExpiration()
		{
			if (Instrument == null)
				return false;
			var type = Instrument.InstrType;
			if (type == InstrumentTypeEnum.FUTURES || type == InstrumentTypeEnum.OPTIONS || type == InstrumentTypeEnum.FORWARD)
				return false;
			return Instrument.ExpDate.Year > 2000;
		}

		/// <summary>The interest accrued on the position (a bond's); null: the position message carries none.</summary>
		public double? GetAccruedInterest() => null;
	}
}
