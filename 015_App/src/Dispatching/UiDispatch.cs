namespace Dispatching
{
	/// <summary>
	/// Where a window is to be shown from: the provider of the program's main UI thread (the thread of its first
	/// open window, the main window), or null while no window is open.
	/// </summary>
	public static class UiDispatch
	{
		public static UiContextProvider CurrentContextProvider()
		{
			System.Windows.Forms.FormCollection forms = System.Windows.Forms.Application.OpenForms;
			return forms.Count > 0 ? new UiContextProvider(forms[0]) : null;
		}
	}
}
