/*
 * Declares an application panel whose constructor starts all its handler flags and the inherited
 * IsInitialized flag as false.
 */
using App.Panels;

namespace OrderEntry2
{
	public class SpreadControlOptions : ApplicationPanelBase
	{
		private bool HasHandlers;
		private bool HasBidHandler;
		private bool HasAskHandler;
		private bool HasSellHandler;

		public SpreadControlOptions()
		{
			HasHandlers = false;
			HasBidHandler = false;
			HasAskHandler = false;
			IsInitialized = false;
			HasSellHandler = false;
		}
	}
}
