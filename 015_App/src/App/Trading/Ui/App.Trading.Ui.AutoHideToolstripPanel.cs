/*
 * Lays child controls of ContentPanel out left to right. A child that does not fit is moved below
 * the panel's visible height, and any such child that is a ToolstripItemHost is offered as an item
 * in an overflow drop-down button pinned to the right edge. Children tagged Right through
 * SetAlignment are packed against the right edge instead. Resize, layout and each child's
 * visibility or size change all run the same sequence: ResizeStretchControls, then
 * ArrangeControls, then UpdateOverflowMenu only if needsMenuUpdate was set along the way. Tooltips
 * of drop-down items are mirrored onto the button strip.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Actions;
using Forms2;
using Theming;

namespace App.Trading.Ui
{
	public class AutoHideToolstripPanel : Panel
	{
		public AutoHideToolstripPanel()
		{
			DoubleBuffered = true;
			Padding = Margin = Padding.Empty;
			InitializeOverflowButton();
			ContentPanel.Margin = ContentPanel.Padding = new Padding(0, 0, overflowButton.Width, 0);
			ContentPanel.Dock = DockStyle.Fill;
			// Every child gets handlers as it is added, so its later visibility or size changes
			// re-run the arrangement.
			ContentPanel.ControlAdded += OnContentControlAdded;
			ContentPanel.ControlRemoved += OnContentControlRemoved;
			// Adding the strip before the content panel puts it higher in z-order, so the button
			// paints over the docked content panel.
			Controls.Add(overflowStrip);
			Controls.Add(ContentPanel);
			// ApplyTheme is also called directly once below, and Dispose unregisters this handler.
			ThemeManager.GetInstance().RegisterThemeHandler(ApplyTheme, false);
			ApplyTheme();
		}

		private void InitializeOverflowButton()
		{
			overflowStrip.Renderer = AutoHideToolstripRenderer.Instance;
			// The strip is not docked; OnChildChanged and OnResize move it to the top-right
			// corner, and it stays hidden until the menu has items.
			overflowStrip.Dock = DockStyle.None;
			overflowStrip.GripStyle = ToolStripGripStyle.Hidden;
			overflowStrip.Items.Add(overflowButton);
			overflowStrip.MinimumSize = new Size(15, 21);
			overflowStrip.Visible = false;

			overflowButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
			// Show it without the tooltip bother
			overflowButton.DropDown.ShowItemToolTips = false;
			// With AutoSize off the button keeps the fixed ButtonSize square, which is also the
			// width ArrangeControls reserves for it.
			overflowButton.AutoSize = false;
			overflowButton.Size = new Size(ButtonSize, ButtonSize);

			overflowButton.DropDown.ItemAdded += OnDropDownItemAdded;
			overflowButton.DropDown.ItemRemoved += OnDropDownItemRemoved;
			overflowButton.MouseDown += OnOverflowButtonMouseDown;
		}

		internal readonly PanelControl ContentPanel = new PanelControl();
		/// <summary>
		/// Rebuilt by every UpdateOverflowMenu; ResizeStretchControls and ArrangeControls read its
		/// count from the last rebuild.
		/// </summary>
		private List<Control> overflowControls = new List<Control>();
		private readonly ToolStrip overflowStrip = new ToolStrip();
		private readonly ToolStripDropDownButton overflowButton = new ToolStripDropDownButton();
		private Control firstOverflowControl;
		private Control lastVisibleControl;
		private string currentToolTip = string.Empty;

		public void ApplyTheme()
		{
			overflowStrip.BackColor = ThemeManager.GetInstance().ThemeBrushes.Colors.Window_BackgroundColor;
			overflowButton.BackColor = ThemeManager.GetInstance().ThemeBrushes.Colors.Window_BackgroundColor;
			overflowButton.DropDown.BackColor = ThemeManager.GetInstance().ThemeBrushes.Colors.Window_BackgroundColor;
		}

		public ControlCollection Children { get { return ContentPanel.Controls; } }
		public bool ContentEnabled { get { return ContentPanel.Enabled; } set { ContentPanel.Enabled = value; } }

		/// <summary>
		/// Stays -1 until the first OnResize; afterwards it holds the width at the end of the last
		/// resize.
		/// </summary>
		private int previousWidth = -1;
		/// <summary>
		/// ArrangeControls clears this and sets it again whenever a child's position change means
		/// the menu contents may differ.
		/// </summary>
		private bool needsMenuUpdate = true;
		private readonly List<Control> stretchControls = new List<Control>();
		public int ItemSpacing = 3;
		private void OnContentControlAdded(object sender, ControlEventArgs e)
		{
			e.Control.VisibleChanged += OnChildChanged;
			// Stretch controls get no SizeChanged handler, so the width changes
			// ResizeStretchControls makes to them do not raise OnChildChanged again.
			if (e.Control is MultiSelectBox || e.Control is InstrumentPicker)
				stretchControls.Add(e.Control);
			else
				e.Control.SizeChanged += OnChildChanged;
		}

		private void OnContentControlRemoved(object sender, ControlEventArgs e)
		{
			e.Control.VisibleChanged -= OnChildChanged;
			// Removing a SizeChanged handler that was never attached, as for stretch controls, has
			// no effect.
			e.Control.SizeChanged -= OnChildChanged;
			if (stretchControls.Contains(e.Control))
				stretchControls.Remove(e.Control);
		}

		private void OnOverflowButtonMouseDown(object sender, EventArgs e)
		{
			Select();
			bool hasDropDownItems = overflowButton.HasDropDownItems;
			// The menu is rebuilt on each press so it reflects the current layout. It is opened
			// here only when the rebuild turned an empty menu into a non-empty one.
			UpdateOverflowMenu();
			if (!hasDropDownItems && overflowButton.HasDropDownItems)
				overflowButton.ShowDropDown();
		}

		private void OnChildChanged(object sender, EventArgs e)
		{
			ResizeStretchControls();
			ArrangeControls();
			if (needsMenuUpdate)
				UpdateOverflowMenu();
			if (overflowStrip.Visible)
				overflowStrip.Location = new Point(ClientSize.Width - overflowButton.Width, 0);
		}

		/// <summary>
		/// Pass one collects visible ToolstripItemHost children whose bounds leave the content
		/// panel, as ArrangeControls does by setting Top to Height. Pass two turns them into menu
		/// items. The bounds comparison works because ContentPanel fills the panel from its origin
		/// with no padding, so both sets of coordinates share one origin.
		/// </summary>
		private void UpdateOverflowMenu()
		{
			overflowControls.Clear();
			overflowButton.DropDownItems.Clear();
			lastVisibleControl = null;
			for (int ii = 0; ii < Children.Count; ii++)
			{
				var control = Children[ii];

				// Exclude the space for drop down button
				if (control.Visible && control != overflowStrip)
				{
					if (!ContentPanel.Bounds.Contains(control.Bounds) && control is ToolstripItemHost)
					{
						overflowControls.Add(control);
						continue;
					}
				}

				// If any other item is to be left, mark the position
				if (control.Visible && control != overflowStrip)
					lastVisibleControl = control;
			}

			firstOverflowControl = overflowControls.Count > 0 ? overflowControls[0] : null;
			// The drop-down position is saved here and restored after the items are cleared and
			// refilled, so it stays where it was.
			var dropDownLocation = overflowButton.DropDown.Bounds.Location;
			int currentGroup = -1;
			for (int ii = 0; ii < overflowControls.Count; ii++)
			{
				// Add item to context menu
				if (overflowControls[ii] is ToolstripItemHost item)
				{
					var toolstripItem = item.GetToolstripItem();
					if (toolstripItem != null)
					{
						// Add a separator when there's a change in group index
						if (ii > 0 && currentGroup != item.ToolStripItemGroupIndex)
							overflowButton.DropDownItems.Add(new ToolStripSeparator());
						currentGroup = item.ToolStripItemGroupIndex;
						overflowButton.DropDownItems.Add(toolstripItem);
					}
				}
			}

			overflowButton.DropDown.Left = dropDownLocation.X;
			overflowButton.DropDown.Top = dropDownLocation.Y;
			// The strip, and with it the button, is shown only while the menu has at least one
			// item.
			overflowStrip.Visible = overflowButton.HasDropDownItems;
			if (!overflowButton.HasDropDownItems)
				firstOverflowControl = null;

			needsMenuUpdate = false;
		}

		/// <summary>
		/// Pass one places children not tagged Right from the left. The first visible child gets no
		/// leading spacing, and each placement keeps ButtonSize free at the right. Example: with
		/// Right 200 and widths 80, 80 and 20, the first goes to 0 and the second to 83. The third
		/// needs 163+3+20+24=210 &gt; 200, so it moves out of view. Because lastX still grows,
		/// every later child overflows too. Pass two packs the Right-tagged children.
		/// </summary>
		private void ArrangeControls()
		{
			needsMenuUpdate = false;
			if (Children.Count == 0)
				return;
			int itemWidth = ButtonSize;
			int lastX = Padding.Left;
			bool leftSet = false;
			var sharedError = com.TalnoNor.Trading.controls.element.AutoHideToolstripPanelAlignment.Right.ToString();
			List<Control> extender = new List<Control>();
			for (int ii = 0; ii < Children.Count; ii++)
			{
				if (Children[ii].Visible)
				{
					if (Children[ii].AccessibleDefaultActionDescription == null || !Children[ii].AccessibleDefaultActionDescription.Contains(sharedError))
					{
						int previousTop = Children[ii].Top;
						if (lastX + ((!leftSet && Children[ii].Visible) ? 0 : ItemSpacing) + Children[ii].Width + itemWidth > ContentPanel.Right)
						{
							Children[ii].Top = Height;
							extender.Add(Children[ii]);
						}
						else
							Children[ii].Top = Padding.Top;
						// Tells whether should call re-valuate controls on context menu
						if (previousTop != Children[ii].Top)
							needsMenuUpdate = true;
						if (!leftSet && Children[ii].Visible)
							leftSet = true;
						else
							lastX += ItemSpacing;
						Children[ii].Location = new Point(lastX, Children[ii].Top);
						lastX += Children[ii].Width;
					}
					else
						Children[ii].Top = Height;
				}
				else
					Children[ii].Top = Height;
			}

			// If anything overflowed, the method returns before pass two, so Right-tagged children
			// stay at Top = Height.
			if (extender.Count > 0)
			{
				if (!overflowStrip.Visible)
					needsMenuUpdate = true; // New element in context menu: Update!
				return;
			}

			// Nothing overflows now but the last rebuild had overflow items, so the menu must be
			// emptied.
			if (extender.Count == 0 && overflowControls.Count > 0)
				needsMenuUpdate = true;

			List<Control> rightControls = new List<Control>();
			List<Point> rightRelocation = new List<Point>();
			bool skipLocationSet = false;
			for (int ii = 0; ii < Children.Count; ii++)
			{
				bool ruleApplies = Children[ii].Visible && Children[ii].AccessibleDefaultActionDescription != null && Children[ii].AccessibleDefaultActionDescription.Contains(sharedError);
				if (ruleApplies)
				{
					// Reserves room for the button only while the menu has items.
					if (lastX > ContentPanel.Width - (overflowButton.HasDropDownItems ? itemWidth : 0) - Children[ii].Width - ItemSpacing)
					{
						Children[ii].Top = Height;
						skipLocationSet = true;
						needsMenuUpdate = true;
					}
					else
					{
						if (rightControls.Count > 0)
						{
							// Relocate all other elements
							for (int jj = 0; jj < rightControls.Count; jj++)
								rightRelocation[jj] = new Point(rightRelocation[jj].X - (Children[ii].Width + ItemSpacing), rightRelocation[jj].Y);
						}
						if (Children[ii].Top == Height)
							needsMenuUpdate = true;
						lastX += ItemSpacing + Children[ii].Width;
						rightControls.Add(Children[ii]);
						// Each new right control goes next to the button, and earlier ones were
						// just shifted left by its width plus spacing. Example: with width 300 and
						// A=50 then B=40, A ends at 183 and B at 236.
						rightRelocation.Add(new Point(ContentPanel.Width - itemWidth - Children[ii].Width, Padding.Top));
					}
				}
			}

			for (int ii = 0; ii < rightControls.Count; ii++)
			{
				// If no right control was hidden, the button's width is given back and the group
				// is shifted flush right. In the example, A moves to 207 and B to 260.
				if (!skipLocationSet)
					rightRelocation[ii] = new Point(rightRelocation[ii].X + itemWidth, rightRelocation[ii].Y);
				rightControls[ii].Location = rightRelocation[ii];
			}
		}

		/// <summary>
		/// Estimates the content width as 5 plus each visible child's width plus 3. It then either
		/// shrinks or grows the stretch controls, clamped at 100, and moves them to the front of
		/// the child order so they are laid out first.
		/// </summary>
		private void ResizeStretchControls()
		{
			if (stretchControls.Count == 0)
				return;
			int itemMaxWidth, itemMinWidth;
			itemMaxWidth = itemMinWidth = 100;
			int totalWidth = 5;
			for (int ii = 0; ii < Children.Count; ii++)
			{
				if (Children[ii].Visible)
					totalWidth += Children[ii].Width + 3;
			}

			// This branch runs when the panel got narrower and the content no longer fits.
			// Example: previous width 400, now 360, two stretch controls: each loses (40+5)/2=22,
			// so 150 becomes 128.
			if (previousWidth > ContentPanel.Width && totalWidth >= ContentPanel.Width)
			{
				int remove = ((previousWidth - ContentPanel.Width) + 5) / stretchControls.Count;
				for (int ii = 0; ii < stretchControls.Count; ii++)
				{
					if (Children.GetChildIndex(stretchControls[ii]) != ii)
						Children.SetChildIndex(stretchControls[ii], ii);
					stretchControls[ii].Width = stretchControls[ii].Width - remove < itemMinWidth ? itemMinWidth : stretchControls[ii].Width - remove;
				}
				return;
			}

			// This branch runs when the panel got wider and nothing overflows. The growth is split
			// evenly, limited to the free space, and capped at 100 per control. On the first call
			// previousWidth is -1, so this branch takes the free-space share.
			if (previousWidth < ContentPanel.Width && overflowControls.Count == 0)
			{
				int add;
				if ((totalWidth + (ContentPanel.Width - previousWidth)) > ContentPanel.Width)
					add = (ContentPanel.Width - totalWidth) / stretchControls.Count;
				else
					add = (ContentPanel.Width - previousWidth) / stretchControls.Count;
				for (int ii = 0; ii < stretchControls.Count; ii++)
				{
					if (Children.GetChildIndex(stretchControls[ii]) != ii)
						Children.SetChildIndex(stretchControls[ii], ii);
					stretchControls[ii].Width = stretchControls[ii].Width + add > itemMaxWidth ? itemMaxWidth : stretchControls[ii].Width + add + 1;
				}
				return;
			}

			// This branch runs when the width is unchanged but the content is still too wide. The
			// excess plus one pixel is taken from each control.
			if (totalWidth > ContentPanel.Width)
			{
				int remove = totalWidth - ContentPanel.Width;
				for (int ii = 0; ii < stretchControls.Count; ii++)
				{
					if (Children.GetChildIndex(stretchControls[ii]) != ii)
						Children.SetChildIndex(stretchControls[ii], ii);
					if (stretchControls[ii].Width - remove / stretchControls.Count > itemMinWidth)
						stretchControls[ii].Width -= (remove / stretchControls.Count) + 1;
					else
						stretchControls[ii].Width = itemMinWidth;
				}
			}
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			ResizeStretchControls();
			ArrangeControls();
			if (needsMenuUpdate)
				UpdateOverflowMenu();
			if (overflowStrip.Visible)
				overflowStrip.Location = new Point(ClientSize.Width - overflowButton.Width, 0);
			// This is recorded after arranging, so the next call compares against this size.
			// OnLayout leaves it unchanged.
			previousWidth = Width;
		}

		protected override void Dispose(bool disposing)
		{
			// This runs on every Dispose call, whatever the value of disposing.
			ThemeManager.GetInstance().UnRegisterThemeHandler(ApplyTheme);
			base.Dispose(disposing);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			ResizeStretchControls();
			ArrangeControls();
			if (needsMenuUpdate)
				UpdateOverflowMenu();
		}

		private const int ButtonSize = 24;
		private void SetOverflowToolTip(string toolTip)
		{
			// The tooltip is set only when it changes, and it goes on both the strip and the open
			// drop-down.
			if (currentToolTip != toolTip)
			{
				ToolTipService.GetInstance().SetToolTip(overflowStrip, toolTip, show_mouse_over_icon: true, ignore_locked_mode: false);
				ToolTipService.GetInstance().SetToolTip(overflowButton.DropDown, toolTip, show_mouse_over_icon: true, ignore_locked_mode: false);
				currentToolTip = toolTip;
			}
		}

		private void AttachToolTipHandlers(ToolStripItem item)
		{
			if (item != null)
			{
				item.MouseEnter += OnItemMouseEnter;
				item.MouseLeave += OnItemMouseLeave;
			}
		}

		private void DetachToolTipHandlers(ToolStripItem item)
		{
			if (item != null)
			{
				item.MouseEnter -= OnItemMouseEnter;
				item.MouseLeave -= OnItemMouseLeave;
			}
		}

		private void OnItemMouseLeave(object sender, EventArgs e)
		{
			if (sender is ToolStripItem)
				SetOverflowToolTip(string.Empty);
		}

		private void OnItemMouseEnter(object sender, EventArgs e)
		{
			if (sender is ToolStripItem)
				SetOverflowToolTip(((ToolStripItem)sender).ToolTipText);
		}

		private void OnDropDownItemRemoved(object sender, ToolStripItemEventArgs e)
		{
			// Uses the same test as when the item was added, so only items that received handlers
			// lose them.
			if (!string.IsNullOrEmpty(e.Item.ToolTipText))
				DetachToolTipHandlers(e.Item);
		}

		private void OnDropDownItemAdded(object sender, ToolStripItemEventArgs e)
		{
			if (!string.IsNullOrEmpty(e.Item.ToolTipText))
				AttachToolTipHandlers(e.Item);
		}

		/// <summary>
		/// Stores the alignment name in AccessibleDefaultActionDescription. ArrangeControls treats
		/// a child whose description contains the Right name as right-aligned and lays out every
		/// other child from the left.
		/// </summary>
		public static void SetAlignment(Control control, com.TalnoNor.Trading.controls.element.AutoHideToolstripPanelAlignment autoHideToolstripPanelAlignment)
		{
			control.AccessibleDefaultActionDescription = autoHideToolstripPanelAlignment.ToString();
		}
	}
}
