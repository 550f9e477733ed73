

namespace Positions
{
	/// <summary>
	/// The fields of EventsToolbarPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class EventsToolbarPanel
	{
		private EventsToolbarPanel popupInstance;
		private bool initializing;
		private bool percentsOnContract;
		private bool priceCorrection;
		private bool persistLayout;
		private bool showTitleBar;
	}
}
