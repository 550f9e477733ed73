using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Binding
{
	/// <summary>
	/// A category of the settings form's left column: a button carrying its settings scheme in Tag; the
	/// category being shown is the selected one, drawn checked (only one is selected at a time).
	/// </summary>
	public class CategoryButton : AdvancedButton
	{
	}
}
