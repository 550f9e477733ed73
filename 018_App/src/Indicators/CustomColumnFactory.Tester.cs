using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace Indicators
{
	public partial class CustomColumnFactory
	{
		/// <summary>
		/// The instruments the strategy trades (the list AddInstrumentFor fills); the back-tester adds the
		/// instruments of its test data.
		/// </summary>
		public List<InstrumentDescription> GetInstruments()
		{
			if (instruments == null)
				instruments = new List<InstrumentDescription>();
			return instruments;
		}

		private bool realTimeTrading;

		/// <summary>
		/// Whether a debugged run of the strategy trades in real time (the back tester sets it on a
		/// debug run).
		/// </summary>
		public void SetRealTimeTrading(bool realTimeTrading)
		{
			this.realTimeTrading = realTimeTrading;
		}

		/// <summary>The strategy has been initialised (Init has run) and takes quotes.</summary>
		public bool IsStarted
		{
			get { return InitDone; }
		}
	}
}
