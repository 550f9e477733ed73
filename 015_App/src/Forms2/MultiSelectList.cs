using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// The settings form's list of switches (field type 214, a list of Charting.NamedFlag): a check box for
	/// each flag, one under another, showing its description (else its name) and checked while the flag is
	/// enabled. A click switches the flag and hands the whole list to SelectionChanged.
	/// </summary>
	public class MultiSelectList : UserControl
	{
		private const int RowHeight = 20;

		private readonly List<Charting.NamedFlag> items = new List<Charting.NamedFlag>();

		/// <summary>Called with the list after a flag was switched.</summary>
		public Action<MultiSelectList, List<Charting.NamedFlag>> SelectionChanged;

		public void SetItems(List<Charting.NamedFlag> flags)
		{
			items.Clear();
			Controls.Clear();
			if (flags != null)
			{
				items.AddRange(flags);
			}
			for (int i = 0; i < items.Count; i++)
			{
				Charting.NamedFlag flag = items[i];
				AdvancedCheckBox check = new AdvancedCheckBox
				{
					Text = string.IsNullOrEmpty(flag.Description) ? flag.Name : flag.Description,
					Checked = flag.Enabled,
					Tag = flag,
					Left = 0,
					Top = i * RowHeight,
					Width = Width,
					Height = RowHeight,
					Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top
				};
				check.CheckedChanged += OnCheckedChanged;
				Controls.Add(check);
			}
			Height = Math.Max(RowHeight, items.Count * RowHeight);
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			AdvancedCheckBox check = sender as AdvancedCheckBox;
			Charting.NamedFlag flag = check != null ? check.Tag as Charting.NamedFlag : null;
			if (flag == null)
			{
				return;
			}
			flag.Enabled = check.Checked;
			SelectionChanged?.Invoke(this, items);
		}
	}
}
