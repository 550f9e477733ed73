using com.TalnoNor.Trading.util;

namespace Positions
{
	/// <summary>
	/// A request to cancel the working orders of one order group (the business entity is the group's id), for
	/// an instrument, from a place in the terminal; the data cache's request sender sends it.
	/// </summary>
	public class GroupCancelRequest
	{
		public GroupCancelRequest(PlacedFrom placedFrom)
		{
			PlacedFrom = placedFrom;
		}

		public PlacedFrom PlacedFrom { get; }

		public string BusinessEntity { get; private set; }

		public IInstrument Instrument { get; private set; }

		public LorbeVik.Cache.Instruments.InstrumentDescription InstrumentDescription { get; private set; }

		public void SetBusinessEntity(string groupId) { BusinessEntity = groupId; }

		public void SetInstrument(IInstrument instrument) { Instrument = instrument; }

		public void SetInstrumentDescription(LorbeVik.Cache.Instruments.InstrumentDescription description) { InstrumentDescription = description; }
	}
}
