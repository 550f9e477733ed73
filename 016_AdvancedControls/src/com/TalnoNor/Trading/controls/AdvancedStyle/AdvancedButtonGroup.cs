/*
 * Keeps a set of AdvancedButtons acting as one segmented, radio-style group: membership sets each
 * button's Group, a click checks one button and unchecks the rest, and every change in membership
 * recomputes which button draws as First, Middle, Last or None. TooltipStripButtonsGroup builds
 * such a group inside a panel hosted in a ToolStrip. It creates one button per id, using the id as
 * the button's Tag. It lays the buttons out left to right and reports the id of a newly checked
 * button through its CheckedChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using AdvancedControls;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class AdvancedButtonGroup
	{
		/// <summary>
		/// When false, ClickButton does nothing, so the group stops changing checked states.
		/// </summary>
		public bool HandleClick;
		readonly List<AdvancedButton> buttons = new List<AdvancedButton>();

		/// <summary>
		/// Each button is pointed back at this group, and group locations are computed once all
		/// buttons are added.
		/// </summary>
		public AdvancedButtonGroup(IEnumerable<AdvancedButton> buttons)
		{
			this.HandleClick = true;

			foreach (var b in buttons)
			{
				this.buttons.Add(b);
				b.Group = this;
			}

			this.UpdateButtonsGroupLocation();
		}

		/// <summary>
		/// Duplicates are ignored, so a button appears in the list at most once.
		/// </summary>
		public void AddToGroup(AdvancedButton button)
		{
			if (this.buttons.Contains(button))
				return;

			this.buttons.Add(button);
			button.Group = this;

			this.UpdateButtonsGroupLocation();
		}		

		/// <summary>
		/// Recomputes the drawing position of each button from the visibility of its neighbours;
		/// call it again after visibility changes, because the code only runs it when buttons are
		/// added.
		/// </summary>
		public void UpdateButtonsGroupLocation()
		{
			if (this.buttons == null || this.buttons.Count == 0)
				return;

			// A lone button has no neighbours and is drawn without group edges.
			if (this.buttons.Count == 1)
			{
				this.buttons[0].MainButtonGroupLocation = AdvancedButtonGroupLocation.None;
				return;
			}

			bool firstFound = false;
			bool lastFound = false;

			int i = 0;
			for (i = 0; i < this.buttons.Count; i++)
			{
				this.buttons[i].MainButtonGroupLocation = AdvancedButtonGroupLocation.None;
			}

			// The search for First stops before the last index, so the last button can only be
			// marked Last.
			for (i = 0; !firstFound && i < this.buttons.Count - 1; i++)
				if (this.buttons[i].Visible)
				{
					this.buttons[i].MainButtonGroupLocation = AdvancedButtonGroupLocation.First;
					firstFound = true;
				}

			for (i = this.buttons.Count - 1; !lastFound && i >= 0; i--)
				if (this.buttons[i].Visible)
				{
					this.buttons[i].MainButtonGroupLocation = AdvancedButtonGroupLocation.Last;
					lastFound = true;
				}

			// Every button not marked First or Last, hidden ones included, becomes Middle: with
			// three buttons and the first hidden, [1] is First, [2] is Last and [0] is Middle.
			for (i = 0; i < this.buttons.Count; i++)
			{
				if (this.buttons[i].MainButtonGroupLocation != AdvancedButtonGroupLocation.First &&
					this.buttons[i].MainButtonGroupLocation != AdvancedButtonGroupLocation.Last)
					this.buttons[i].MainButtonGroupLocation = AdvancedButtonGroupLocation.Middle;
			}
		}

		/// <summary>
		/// Radio-style selection: the given button ends checked and all others unchecked; buttons
		/// outside the group are ignored.
		/// </summary>
		public void ClickButton(AdvancedButton button)
		{
			if (!this.HandleClick || !this.buttons.Contains(button))
				return;

			foreach (var b in this.buttons)
			{
				if (b != button)
					b.Checked = false;
				else
					b.Checked = true;
			}
		}
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class TooltipStripButtonsGroup : ToolStripControlHost
	{		
		private readonly AdvancedButton[] buttons;
		private readonly AdvancedButtonGroup buttonsGroup;

		/// <summary>
		/// Width applied to all buttons only when ButtonsWidth is set; the constructor does not
		/// apply it.
		/// </summary>
		int buttonsWidth = 100;
		public int ButtonsWidth
		{
			get { return this.buttonsWidth; }
			set
			{
				this.buttonsWidth = value;

				for (int i = 0; i < this.buttons.Length; i++)
					this.buttons[i].Width = this.buttonsWidth;

				this.UpdateButtonsLocation();
			}
		}

		/// <summary>
		/// Getter returns the Tag of the first checked button, or null when none is checked. Setter
		/// routes through the group, so HandleClick and group membership still apply.
		/// </summary>
		public string CheckedId
		{
			get { return this.buttons?.FirstOrDefault(button => button.Checked)?.Tag?.ToString(); }

			set
			{
				var b = this.buttons?.FirstOrDefault(button => button.Tag.ToString() == value);
				if (b != null && this.buttonsGroup != null)
					this.buttonsGroup.ClickButton(b);
			}
		}

		public AdvancedButton GetButtonById(string id)
		{
			return this.buttons?.FirstOrDefault(button => button.Tag?.ToString() == id);
		}

		public event Action<string> CheckedChanged;

		/// <summary>
		/// Each id gives one 26-pixel-high group button whose Tag is the id; the buttons are added
		/// to the hosted panel before the group is built so their group locations are set.
		/// </summary>
		public TooltipStripButtonsGroup(params string[] Ids) : base(new AdvancedPanel())
		{
			this.buttons = new AdvancedButton[Ids.Length];

			for (int i = 0; i < this.buttons.Length; i++)
			{
				this.buttons[i] = new AdvancedButton
				{
					Style = AdvancedButtonStyle.GroupButton,
					Height = 26
				};

				this.buttons[i].Tag = Ids[i];
				this.buttons[i].CheckedChanged += this.TooltipStripButtonsGroup_CheckedChanged;
			}

			this.Control.Controls.AddRange(this.buttons);

			this.buttonsGroup = new AdvancedButtonGroup(this.buttons);
			this.UpdateButtonsLocation();
		}

		protected override void OnBoundsChanged()
		{
			base.OnBoundsChanged();
			this.UpdateButtonsLocation();
		}

		/// <summary>
		/// The first button is centred vertically in the host (height 30 and button 26 give y = 2),
		/// and each following one starts at the previous button's Right on the same Top. The null
		/// check covers any call arriving before the constructor has assigned the array.
		/// </summary>
		private void UpdateButtonsLocation()
		{
			if (this.buttons == null)
				return;

			for (int i = 0; i < this.buttons.Length; i++)
			{
				if (i == 0)
				{
					this.buttons[i].Location = new Point(0, (this.Height - this.buttons[i].Height) / 2);
				}
				else
				{
					this.buttons[i].Location = new Point(this.buttons[i - 1].Right, this.buttons[i - 1].Top);
				}
			}
		}

		/// <summary>
		/// Unchecking a button raises nothing; only the button that becomes checked reports its
		/// string id.
		/// </summary>
		private void TooltipStripButtonsGroup_CheckedChanged(object sender, System.EventArgs e)
		{
			if (sender is AdvancedButton button && button.Checked)
			{
				if (button.Tag is string id)
					this.CheckedChanged?.Invoke(id);
			}
		}

		/// <summary>
		/// Handlers attached in the constructor are detached before the base disposes the control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			for (int i = 0; i < this.buttons.Length; i++)
				this.buttons[i].CheckedChanged -= this.TooltipStripButtonsGroup_CheckedChanged;

			base.Dispose(disposing);
		}
	}	
}
