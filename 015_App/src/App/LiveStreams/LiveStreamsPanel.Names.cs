namespace App.LiveStreams
{
	using App.Panels;

	/// <summary>
	/// The panel-base state under the names the live-stream panel's setup (openLiveStream) uses; the
	/// notifications panel's CreatePanel takes the same steps under the base's own names.
	/// </summary>
	internal partial class LiveStreamsPanel
	{
		/// <summary>Set while the panel is created, populated and given its default settings (IsInitializing).</summary>
		private bool shouldSaveSettingsAfterSizeChanged
		{
			get { return IsInitializing; }
			set { IsInitializing = value; }
		}

		/// <summary>The panel was restored from saved settings (HasSavedSettings); else its defaults are saved.</summary>
		private bool isLoadedDefaultSettings
		{
			get { return HasSavedSettings; }
		}
	}
}
