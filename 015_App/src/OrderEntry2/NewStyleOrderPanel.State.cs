namespace OrderEntry2
{
	partial class NewStyleOrderPanel
	{
		// Set while a cancel request of this panel is being processed; the submit button stays
		// blocked meanwhile.
		private bool cancelInProgress;
	}
}
