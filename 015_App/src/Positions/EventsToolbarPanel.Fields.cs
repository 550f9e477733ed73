

namespace Positions
{
	/// <summary>
	/// The fields of EventsToolbarPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class EventsToolbarPanel
	{
		// The one popup (created by ShowAt) and the settings restored before it existed (applied by its constructor).
		private static EventsToolbarPanel popupInstance;
		private static System.Collections.ArrayList templatePropsTemp;
		private bool isPropertyInitialized;
		private bool initializing;
		private bool percentsOnContract;
		private bool priceCorrection;
		private bool persistLayout;
		private bool showTitleBar;
	}
}
