namespace AccountSelection
{
	/// <summary>The dialogs the hotkeys page opens: the property editor over a list of properties.</summary>
	public static class DialogService
	{
		/// <summary>Shows the properties in the settings form's editor, modal; true when closed with OK.</summary>
		public static bool ShowEditDialog(ObjectEditRequest request)
		{
			return App.Binding.PropertiesForm.ShowModal(request);
		}
	}
}
