using System;

namespace Charting
{
	public partial class AppContext
	{
		/// <summary>An instrument tree (the symbol lookup's) is being rebuilt from the session's instruments.</summary>
		public event Action InstrumentTreeRebuilt;

		/// <summary>Tells the listeners that an instrument tree is being rebuilt (the symbol drop-down calls it as it starts).</summary>
		public void InstrumentTreeChanged() => InstrumentTreeRebuilt?.Invoke();
	}
}
