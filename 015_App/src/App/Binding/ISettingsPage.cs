namespace App.Binding
{
	/// <summary>
	/// A page of the settings form that keeps its own edits (the hotkeys page ...): the form
	/// applies them on OK and drops them on Cancel.
	/// </summary>
	public interface ISettingsPage
	{
		void ApplyChanges();

		void CancelChanges();
	}
}
