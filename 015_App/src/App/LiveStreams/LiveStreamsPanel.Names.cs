namespace App.LiveStreams
{
	using App.Panels;

	/// <summary>
	/// The panel-base state under the names the live-stream panel's setup (openLiveStream) uses; the
	/// notifications panel's CreatePanel takes the same steps under the base's own names.
	/// </summary>
	internal partial class LiveStreamsPanel
	{

		/// <summary>The panel's size when it is not docked (the base's detached size, SetDetachedSize).</summary>
		internal System.Drawing.Size PopupSize
		{
			set { SetDetachedSize(value); }
		}
	}
}
