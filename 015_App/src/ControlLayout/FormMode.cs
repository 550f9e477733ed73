namespace ControlLayout
{
	/// <summary>
	/// How a settings form shows its buttons and what they do (ButtonBarInfo.ButtonLayout,
	/// PropertiesForm.ButtonLayout): OK + Cancel or Save + Cancel placed from the right edge, the
	/// buttons as designed (Default); Normal applies the changes on OK, Preview only asks about
	/// unsaved changes on Cancel.
	/// </summary>
	public enum FormMode
	{
		Default,
		OkCancel,
		SaveCancel,
		Normal,
		Preview
	}
}
