using System;

namespace DdeNative2
{
	/// <summary>
	/// What a SenderArgsHandler reports: a selection made by the sender. It carries nothing beyond the event itself.
	/// </summary>
	public class SelectionEventArgs : EventArgs
	{
	}
}
