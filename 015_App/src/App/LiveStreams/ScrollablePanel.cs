namespace App.LiveStreams
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The live-stream panel's list: the program's scrollable panel holding the stream cards in one
	/// column, each added below the last with a fixed gap between them. The number it is made with is
	/// how far one step of the scroll bar or the mouse wheel moves the list.
	/// </summary>
	internal class ScrollablePanel : AdvancedControls.AdvancedScrollablePanel
	{
		private int itemSpacing;

		public ScrollablePanel(int scrollStep)
		{
			ContentPanel.VerticalScroll.SmallChange = scrollStep;
		}

		/// <summary>The gap between two cards; the cards already in the list move to it.</summary>
		public void SetItemSpacing(int spacing)
		{
			itemSpacing = spacing;
			ArrangeItems();
		}

		/// <summary>Adds a card below the last one.</summary>
		public void AddControl(Control control)
		{
			GetContentControls().Add(control);
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			// Positions in a scrolled panel are relative to what is shown, so the scroll offset is added.
			int y = ContentScrollPosition.Y;
			foreach (Control control in GetContentControls())
			{
				control.Location = new Point(0, y);
				y += control.Height + itemSpacing;
			}
		}
	}
}
