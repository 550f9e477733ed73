using System.Drawing;

namespace OrderEntry2
{
	/// <summary>
	/// The small window the account details widget shows beside the cursor while one of its values is dragged: placed
	/// by screen position, showing the value's name and the value as the widget draws it, in the theme's font.
	/// </summary>
	public interface IAccountDetailsDragPreview
	{
		double Left { get; set; }

		double Top { get; set; }

		/// <summary>The font the dragged value is drawn in (the theme's default font, set by ThemeChanged).</summary>
		Font CurrentFont { get; }

		/// <summary>The value's name and its picture (the preview keeps its own copy of the picture).</summary>
		void SetDescription(string descriptionText, Bitmap image);

		void Show();

		void Hide();

		void ThemeChanged();
	}
}
