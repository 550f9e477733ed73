namespace AccountSelection
{
	/// <summary>The dialogs the hotkeys page and the info bar settings open: the property editor over a list of properties.</summary>
	public static class DialogService
	{
		/// <summary>Shows the properties in the settings form's editor, modal; true when closed with OK.</summary>
		public static bool ShowEditDialog(ObjectEditRequest request)
		{
			return App.Binding.PropertiesForm.ShowModal(request);
		}

		/// <summary>
		/// Shows the properties in the settings form's editor, modal, opened at the given screen point over the owner
		/// (PropertiesForm.ShowAtLocation); warnOnClose asks before unsaved edits are dropped. True when closed with OK.
		/// </summary>
		public static bool ShowEditor(ObjectEditRequest request, System.Windows.Forms.Form owner, System.Drawing.Point location, bool warnOnClose)
		{
			return App.Binding.PropertiesForm.ShowAtLocation(request, owner, location, warnOnClose);
		}
	}
}
