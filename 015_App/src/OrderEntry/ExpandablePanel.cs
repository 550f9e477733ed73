using System.Windows.Forms;

namespace OrderEntry
{
	/// <summary>
	/// A section of the order entry that opens and closes (the side column beside the inputs, the advanced
	/// editor): open, it takes its own width at the entry's right edge; closed, none.
	/// </summary>
	public class ExpandablePanel : Panel
	{
		private bool isExpanded;
		private int expandedWidth = 200;

		public bool IsExpanded
		{
			get { return isExpanded; }
			set
			{
				isExpanded = value;
				Visible = value;
			}
		}

		/// <summary>Places the section at the right edge of an entry of the given width (a read-only entry keeps it closed).</summary>
		public void UpdateLayout(int ownerWidth, bool readOnly)
		{
			if (readOnly)
				IsExpanded = false;
			Width = IsExpanded ? System.Math.Min(expandedWidth, ownerWidth) : 0;
			Left = ownerWidth - Width;
		}

		/// <summary>Commits the edit in progress (the form validates its active input, which writes the value back).</summary>
		public void ApplyChanges()
		{
			FindForm()?.Validate();
		}

		public void ThemeChanged()
		{
			BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
		}

		public void Localize()
		{
		}
	}
}
