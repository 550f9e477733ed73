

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

		// The toolbar items the popup keeps (preparePopup hides the others): the event log's clear item; the
		// filter, search and options items of the toolbar rendering, which this panel's toolbar does not create.
		private System.Windows.Forms.ToolStripItem filterButton;
		private System.Windows.Forms.ToolStripItem searchBox;
		private System.Windows.Forms.ToolStripItem optionsButton;
		private System.Windows.Forms.ToolStripItem clearButton => clearMenuItem;

		// The toolbar button that opens the popup, drawn pressed while it is open (OnDeactivate releases it).
		// The status bar item opens this rendering and reads IsOpen instead, so no button is attached here.
		private PopupToolbarButton toolbarButton;

		// The popup's settings as saved with the status bar (SavedProperties): its property list.
		private EventsToolbarPanel propertyList => this;
	}
}
