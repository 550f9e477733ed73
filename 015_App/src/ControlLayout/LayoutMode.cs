namespace ControlLayout
{
	/// <summary>
	/// Where a settings row puts its label against its editor (LabelLayoutSettings.LabelPosition):
	/// beside it on the left, above or below it, with the editors in one aligned column and the
	/// label hidden, or stacked under the label with the row advancing past the editor.
	/// </summary>
	public enum LayoutMode
	{
		Left,
		Top,
		Bottom,
		Aligned,
		Stacked
	}
}
