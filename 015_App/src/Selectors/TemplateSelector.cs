using System;
using System.Drawing;
using TradingIdeas2;

namespace Selectors
{
	/// <summary>
	/// A strip of algorithm templates to pick from (the market consensus panel's filter of consensus algorithms):
	/// the carousel's item strip, one selected at a time, with the template look-up by id. ShowEditButton and
	/// AllowNew say whether the strip offers editing the selected template and typing a new one; TextBox_BackColor /
	/// TextBox_ForeColor are the brushes of that text box.
	/// </summary>
	public class TemplateSelector<T> : CarouselControl<T>
		where T : Algorithms.AlgorithmInfo
	{
		public bool ShowEditButton { get; set; }

		public bool AllowNew { get; set; }

		public Brush TextBox_BackColor { get; set; }

		public Brush TextBox_ForeColor { get; set; }

		/// <summary>The entry of the template with this id, or null.</summary>
		public Items.IListItem<T> FindItem(long id)
		{
			foreach (Items.IListItem<T> item in ItemList)
			{
				if (item.Type != null && item.Type.Id == id)
					return item;
			}
			return null;
		}

		/// <summary>No template selected.</summary>
		public void ResetSelection()
		{
			foreach (Items.IListItem<T> item in ItemList)
				item.Selected = false;
			SelectItem(null);
		}
	}
}
