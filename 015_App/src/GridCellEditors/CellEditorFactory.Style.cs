using QuickTableControls;

namespace GridCellEditors
{
	public partial class CellEditorFactory
	{
		/// <summary>
		/// The cell style a table cell takes for this editor description (the forms hand a cell's Editor an editor
		/// description): the same kind number, its images, its list of choices and its number range.
		/// </summary>
		public static implicit operator CellStyle(CellEditorFactory info)
		{
			if (info == null)
				return null;
			CellStyle style = new CellStyle
			{
				Kind = info.EditorKind,
				Image = info.ImageNormal,
				HoverImage = info.ImageHover,
				Items = info.ItemLabels,
				ItemObjects = info.ItemValues,
				Minimum = info.MinimumValue,
				Maximum = info.MaximumValue,
				Increment = info.Increment,
				DecimalPlaces = info.DecimalPlaces
			};
			return style;
		}
	}
}
