/*
 * Provides a header bar for choosing between named basket order lists: a drop-down button lists
 * the names, with an add button and a place-all button beside it. Populate fills the drop-down
 * from caller-supplied menu items and wires each item's click, rename and remove handlers;
 * selecting a name goes through SelectCurrentList, which checks the matching item, copies its Tag
 * to the drop-down and raises SelectedNameListChanged. Rename, remove, add-new and save requests
 * go to RenameList, RemoveList, CreateNewList and VirtSaveList. The separator and "Add new.."
 * entry are kept at the end of the drop-down by every sort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using ChartActionMenuItem = App.Panels.ChartActionMenuItem;

namespace OrderEntry2
{
	public abstract partial class BasketOrderListCtrl : UserControl, Resources.IThemeable
	{
		/// <summary>
		/// Set only while RefreshList runs VirtSaveList; while true, PopulateDropDown fills the
		/// items but skips SelectCurrentList, so no selection-changed event is raised.
		/// </summary>
		private bool isSavingList;
		/// <summary>
		/// Created once and re-added after the name items by PopulateDropDown and
		/// SortDropDownItems, so it always ends up last but one.
		/// </summary>
		private ToolStripSeparator addNewSeparator;
		private ChartActionMenuItem addNewItem;
		/// <summary>
		/// Localization key rather than text, so Localize can translate the add button tooltip
		/// again whenever the language changes.
		/// </summary>
		private string addButtonTooltipKey;
		private IContainer components;
		private AdvancedControls.AdvancedPanel panelTop;
		private AdvancedButton comboList;
		private AdvancedButton butAddOrder;
		private AdvancedButton placeAllActiveOrdersButton;

		public string SelectedListName
		{
			get
			{
				// A trailing '*' on the shown text is not part of the name; '*' is also one of the
				// characters the rename dialog refuses, so a real name cannot end with it.
				return comboList.Text.TrimEnd('*');
			}
			set
			{
				// Ignore trailing '*'
				if (SelectedListName != value)
				{
					comboList.Text = value;
					SelectCurrentList();
				}
			}
		}

		public bool PlaceAllEnabled
		{
			get
			{
				return placeAllActiveOrdersButton.Enabled;
			}
			set
			{
				placeAllActiveOrdersButton.Enabled = value;
			}
		}
		public bool PlaceAllVisible
		{
			get
			{
				return placeAllActiveOrdersButton.Visible;
			}
			set
			{
				placeAllActiveOrdersButton.Visible = value;
			}
		}
		/// <summary>
		/// RefreshHandler is invoked with no arguments, so listeners must read SelectedListName or
		/// the drop-down Tag themselves.
		/// </summary>
		public event RefreshHandler SelectedNameListChanged;

		public event RefreshHandler AddButtonClick;

		public event RefreshHandler PlaceAllActiveOrders;

		/// <summary>
		/// Sorts before returning, so reading this property reorders the live item list as a side
		/// effect.
		/// </summary>
		public List<ToolStripItem> DropDownItems
		{
			get
			{
				SortDropDownItems();
				return comboList.DropDownItems;
			}
		}
		public BasketOrderListCtrl(string tooltipKeyForAddButton)
		{
			InitializeComponent();
			addButtonTooltipKey = tooltipKeyForAddButton;
			butAddOrder.ImageAlign = ContentAlignment.MiddleCenter;
			comboList.AllowDrop = true;
			comboList.AutoExpandOnClick = true;
			comboList.ShowSubItems = true;
			comboList.StandartContextMenuBehaviour = true;
			comboList.MinimumDropDownSize = new Size(200, 0);
			addNewSeparator = new ToolStripSeparator();
			// The add-new entry has the same width as the drop-down minimum (200), so it fills the
			// smallest popup.
			addNewItem = new ChartActionMenuItem(Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Add new.."));
			addNewItem.AutoSize = false;
			addNewItem.Height = 22;
			addNewItem.Width = comboList.MinimumDropDownSize.Width;
			addNewItem.Click += new EventHandler(OnAddNewClick);
			// Sorting just before the popup opens keeps items added or renamed since the last
			// populate in order.
			comboList.PopupOpening += delegate(object obj, EventArgs e)
			{
				SortDropDownItems();
			};
			// Localize and ThemeChanged come last because they set tooltips, text and images on
			// controls created by InitializeComponent.
			Localize();
			ThemeChanged();
		}

		/// <summary>
		/// The width tiers set the combo to 200 above 360 pixels and to 98 below that; the add
		/// button is hidden only at 160 or less while the combo is shown. For example, at width 300
		/// the combo is 98 wide and starts at 29, so place-all moves to 29 + 98 + 5 = 132.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (panelTop.Width > 360)
			{
				butAddOrder.Visible = true;
				comboList.Width = 200;
			}
			else if (panelTop.Width > 260)
			{
				butAddOrder.Visible = true;
				comboList.Width = 98;
			}
			else if (panelTop.Width > 160)
			{
				butAddOrder.Visible = true;
				comboList.Width = 98;
			}
			else if (comboList.Visible)
			{
				butAddOrder.Visible = false;
				comboList.Width = 98;
			}
			else
			{
				butAddOrder.Visible = true;
			}
			placeAllActiveOrdersButton.Left = comboList.Right + 5;
		}

		public void ThemeChanged()
		{
			var theme = AppContext2.Instance.ThemeColors;
			var imgSet1 = AdvancedControls.ButtonStyleMap.CreateFromStyle(AdvancedButtonStyle.NumericButton);
			var img1 = theme.GetBitmap("components.select.numericbutton_standard_default.png", global::App.Runtime.ScaleMode.Default);
			var img2 = theme.GetBitmap("components.select.numericbutton_standard_disabled.png", global::App.Runtime.ScaleMode.Default);
			var img3 = theme.GetBitmap("components.select.splitbutton_standard_checked.png", global::App.Runtime.ScaleMode.Default);
			// The checked image fills both middle state slots, so the combo looks the same when
			// hovered and pressed.
			imgSet1.SetImages(img1, img3, img3, img2);
			comboList.ApplyStyles(imgSet1);
			// The style table (016 ButtonStyleMap) has no list or trading button styles: the toolbar's image
			// button style for the add button, the trading hot buttons' for the place-all button.
			var imgSet2 = AdvancedControls.ButtonStyleMap.CreateFromStyle(AdvancedButtonStyle.ToolBar);
			var img4 = theme.GetBitmap("common_icons.16x16_icon_add.png", global::App.Runtime.ScaleMode.Default);
			var img5 = theme.GetBitmap("common_icons.16x16_icon_add_disabled.png", global::App.Runtime.ScaleMode.Default);
			var img6 = theme.GetBitmap("common_icons.16x16_icon_add_hovered.png", global::App.Runtime.ScaleMode.Default);
			imgSet2.SetImages(img4, img6, img6, img5);
			butAddOrder.ApplyStyles(imgSet2);
			var imgSet3 = AdvancedControls.ButtonStyleMap.CreateFromStyle(AdvancedButtonStyle.ToolbarHotButtons);
			placeAllActiveOrdersButton.ApplyStyles(imgSet3);

			// Main Panel
			var themeColors = theme.Colors;
			BackColor = themeColors.Window_BackgroundColor;
			panelTop.BackColor = themeColors.Window_BackgroundColor;
		}

		public virtual void Localize()
		{
			// Toolstrip Properties
			comboList.Tooltip = Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Combo.tooltip");
			Forms2.ToolTipService.Instance().SetToolTip(butAddOrder, Charting.Localization2.Translate(addButtonTooltipKey), false, false);

			// Only name items get rename and remove tooltips; the separator is not a
			// ChartActionMenuItem and is skipped.
			for (var i = 0; i < comboList.DropDownItems.Count; i++)
			{
				if (comboList.DropDownItems[i] is ChartActionMenuItem item)
				{
					item.ChangeNameToolTip = Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Rename");
					item.DeleteNameToolTip = Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Remove");
				}
			}
			addNewItem.Text = Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Add new..");
			placeAllActiveOrdersButton.Text = Charting.Localization2.Translate("panel.BasketOrder.placeAllOrder");
		}

		private void OnListItemClick(object sender, EventArgs e)
		{
			try
			{
				if (sender is ChartActionMenuItem item)
				{
					SelectedListName = item.Text;
				}
				// Closes the popup even when the sender is not a name item.
				comboList.ActionHideDropDown();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "BasketOrderListCtrl::click(object sender, EventArgs e)");
			}
		}

		public void Populate(List<ChartActionMenuItem> listNames)
		{
			try
			{
				PopulateDropDown(listNames);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "BasketOrderListCtrl::Populate");
			}
		}
		/// <summary>
		/// Clears and rebuilds the drop-down, then keeps the previous selection if a new item has
		/// the same text, else falls back to the first item, else clears the text. With names
		/// present the first item is always a name, because the separator and add-new entry are
		/// added after them.
		/// </summary>
		protected void PopulateDropDown(List<ChartActionMenuItem> listNames)
		{
			// May be null if form was closed and events are fired late
			if (comboList != null)
			{
				comboList.DropDownItems.Clear();

				// Read after Clear because the combo text is separate from the item list and still
				// holds the old name.
				var restoreName = SelectedListName;

				// With a null or empty list the separator and add-new entry are not added either,
				// so the drop-down ends up empty and its text null.
				if (listNames != null && listNames.Count > 0)
				{
					foreach (ChartActionMenuItem item in listNames)
					{
						// A name item shows no image of its own at the left, only its remove and
						// rename buttons at the right.
						item.ShowIcon = false;
						item.AutoSize = false;
						item.Height = 22;
						item.Width = 1000;
						item.ChangeNameToolTip = Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Rename");
						item.DeleteNameToolTip = Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Remove");
						// Pre-checks the item that will be restored so the check mark is right
						// even when SelectCurrentList is skipped during a save.
						item.Checked = item.Text == restoreName;
						item.Click += OnListItemClick;
						item.RightIconClick(new EventHandler(OnRenameClick));
						item.IconRectClick(new EventHandler(OnRemoveClick));
						comboList.DropDownItems.Add(item);
					}
					comboList.DropDownItems.Add(addNewSeparator);
					comboList.DropDownItems.Add(addNewItem);
				}

				var idx = -1;
				if (!String.IsNullOrEmpty(restoreName))
				{
					idx = comboList.DropDownItems.FindIndex(delegate (ToolStripItem i)
					{
						return i.Text == restoreName;
					});
				}

				if (idx >= 0 && comboList.DropDownItems.Count > idx)
				{
					comboList.Text = comboList.DropDownItems[idx].Text;
				}
				else if (comboList.DropDownItems.Count > 0)
				{
					comboList.Text = comboList.DropDownItems[0].Text;
				}
				else
				{
					comboList.Text = null;
				}

				// An empty text means nothing to select, so no event is raised for an empty
				// drop-down.
				if (!String.IsNullOrEmpty(comboList.Text) && !isSavingList)
				{
					SelectCurrentList();
				}
			}
		}

		/// <summary>
		/// Returns null when the dialog is cancelled or returns empty, or when the new name already
		/// exists in the session's basket lists; returns the old name unchanged when it was kept,
		/// and only then skips RenameList. Note the argument order: new name first, old name
		/// second.
		/// </summary>
		private string RenameListName(string oldName)
		{
			var str2 = App.ConnectionSetup.RenameDialog.ShowRenameDialog(oldName, false, Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Rename"), Charting.Localization2.Translate("Panels.BasketPanel.NameListOfBasketOrders"), new char[4]
			{
				'*',
				'$',
				':',
				';'
			}, ValidateListName);
			if (string.IsNullOrEmpty(str2))
			{
				return null;
			}
			if (str2 != oldName)
			{
				if (global::Charting.UserSession.Current.Manager.BasketLists.ContainsKey(str2))
				{
					AdvancedMessageBox.ShowWithFocus(string.Format(Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.alredy exists.."), str2), Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Rename Failed"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Default, true);
					return null;
				}
				RenameList(str2, oldName);
			}
			return str2;
		}

		private void OnRenameClick(object sender, EventArgs e)
		{
			try
			{
				if (sender is ToolStripMenuItem item && !string.IsNullOrEmpty(item.Text))
				{
					// Captured before renaming, because afterwards the item text no longer matches
					// the selected name.
					var restore = item.Text == SelectedListName;
					var newText = RenameListName(item.Text);

					if (!string.IsNullOrEmpty(newText))
					{
						item.Text = newText;
						if (restore)
						{
							// Sets the text directly rather than through SelectedListName, so
							// SelectCurrentList does not run and no selection-changed event fires
							// for a rename.
							comboList.Text = newText;
						}
					}
				}
				comboList.ActionHideDropDown();
			}
			catch (Exception ex1)
			{
				Utils.LogException(ex1, "BasketOrderListCtrl::rename(object sender, EventArgs e)");
			}
		}

		private void OnRemoveClick(object sender, EventArgs e)
		{
			try
			{
				// Three items means one name plus the separator and add-new entry, so the last
				// remaining list cannot be removed.
				if (comboList.DropDownItems.Count == 3)
				{
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.LastListRemove"), Charting.Localization2.Translate("general.MessageBox.error"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Default, true);
					return;
				}
				if (sender is ToolStripMenuItem item && AdvancedMessageBox.ShowWithFocus(Localization.Localizer.GetString("panels.BasketOrder.BasketOrderListCtrl.want to remove?", new string[1]
{
					item.Text
}, null), Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Remove"), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Default, true) == DialogResult.Yes)
				{
					RemoveList(item.Text);
					comboList.DropDownItems.Remove(item);

					// More than two items means at least one name is left; if the removed list was
					// selected, the first item (a name, since the trailing pair stays last)
					// becomes the selection.
					if (comboList.DropDownItems.Count > 2)
					{
						if (item.Text == SelectedListName)
						{
							SelectedListName = comboList.DropDownItems[0].Text;
						}
					}
				}
				comboList.ActionHideDropDown();
			}
			catch (Exception ex1)
			{
				Utils.LogException(ex1, "BasketOrderListCtrl::remove(object sender, EventArgs e)");
			}
		}

		private void OnAddNewClick(object sender, EventArgs e)
		{
			try
			{
				CreateNewList(false);
			}
			catch (Exception ex1)
			{
				Utils.LogException(ex1, "BasketOrderListCtrl::AddNewBasketList(object sender, EventArgs e)");
			}
		}

		/// <summary>
		/// Marshals itself onto the UI thread with BeginInvoke, so a call from another thread
		/// returns before the save runs.
		/// </summary>
		public void RefreshList()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(RefreshList));
				return;
			}
			isSavingList = true;
			VirtSaveList();
			isSavingList = false;
		}

		private void OnAddButtonClick(object sender, EventArgs e)
		{
			this.AddButtonClick?.Invoke();
		}
		private void OnPlaceAllClick(object sender, EventArgs e)
		{
			this.PlaceAllActiveOrders?.Invoke();
		}
		/// <summary>
		/// Marks only the item whose text equals the selected name and returns without any event
		/// when none matches, so a name not in the list never changes the Tag or notifies
		/// listeners. On a match it copies that item's Tag to the combo, raises
		/// SelectedNameListChanged and, when hosted in an application panel with a command handler,
		/// calls one of two handler methods chosen by a handler flag.
		/// </summary>
		private void SelectCurrentList()
		{
			var compareText = SelectedListName;

			var found = false;
			foreach (ToolStripItem page in comboList.DropDownItems)
			{
				if (page is ToolStripMenuItem listName)
				{
					var flag = listName.Text == compareText;
					listName.Checked = flag;
					if (flag)
					{
						found = true;
					}
				}
			}
			if (!found)
			{
				return;
			}

			comboList.Text = compareText;

			var index = comboList.DropDownItems.FindIndex(delegate (ToolStripItem i)
			{
				return i.Text == compareText;
			});

			comboList.Tag = null;
			if (index != -1 && index < comboList.DropDownItems.Count)
			{
				comboList.Tag = comboList.DropDownItems[index].Tag;
			}

			this.SelectedNameListChanged?.Invoke();

			if (this.Parent is App.Panels.ApplicationPanelBase panel)
			{
				if (panel.CommandHandler != null)
				{
					if (panel.CommandHandler.axny)
					{
						panel.CommandHandler.ahto();
					}
					else
					{
						panel.CommandHandler.ahtp();
					}
				}
			}
		}

		/// <summary>
		/// Removing the separator and add-new entry first keeps them out of the comparison;
		/// re-adding them afterwards puts them back at the end.
		/// </summary>
		private void SortDropDownItems()
		{
			comboList.DropDownItems.Remove(addNewItem);
			comboList.DropDownItems.Remove(addNewSeparator);
			comboList.DropDownItems.Sort(delegate (ToolStripItem x, ToolStripItem y)
			{
				// Items whose Tags are both FavoriteListTag are ordered by list type rank first;
				// all other pairs and equal ranks fall back to an ordinal-culture text comparison.
				if (x.Tag is App.Panels.FavoriteListTag apiX && y.Tag is App.Panels.FavoriteListTag apiY)
				{
					var listTypeComparison = CompareListTypes(apiX.awmi, apiY.awmi);
					if (listTypeComparison != 0)
						return listTypeComparison;
				}
				return x.Text.CompareTo(y.Text);
			});
			comboList.DropDownItems.Add(addNewSeparator);
			comboList.DropDownItems.Add(addNewItem);
		}

		private int CompareListTypes(ugsB.FavoriteListType x, ugsB.FavoriteListType y)
		{
			return GetListTypeOrder(x).CompareTo(GetListTypeOrder(y));
		}

		public void SetComboVisible(bool visible)
		{
			comboList.Visible = visible;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Positions here are starting values; OnSizeChanged later sets the combo width and moves
		/// the place-all button next to the combo.
		/// </summary>
		private void InitializeComponent()
		{
			panelTop = new AdvancedControls.AdvancedPanel();
			comboList = new AdvancedButton();
			butAddOrder = new AdvancedButton();
			placeAllActiveOrdersButton = new AdvancedButton
			{
				IsTradingButton = true
			};
			panelTop.SuspendLayout();
			this.SuspendLayout();
			panelTop.Controls.Add(comboList);
			panelTop.Controls.Add(butAddOrder);
			panelTop.Controls.Add(placeAllActiveOrdersButton);
			panelTop.Name = "panelTop";
			panelTop.Height = 26;
			panelTop.Dock = DockStyle.Top;
			panelTop.TabIndex = 103;
			comboList.DialogResult = DialogResult.None;
			comboList.ImageAlign = ContentAlignment.MiddleLeft;
			comboList.Location = new Point(29, 0);
			comboList.Name = "comboList";
			comboList.Size = new Size(200, 25);
			comboList.StandartContextMenuBehaviour = true;
			comboList.TabIndex = 112;
			comboList.MainButtonGroupLocation = AdvancedButtonGroupLocation.Left;
			butAddOrder.AccessibleRole = AccessibleRole.PushButton;
			butAddOrder.MainButtonGroupLocation = AdvancedButtonGroupLocation.Left;
			butAddOrder.DialogResult = DialogResult.Cancel;
			butAddOrder.ImageAlign = ContentAlignment.MiddleCenter;
			butAddOrder.Location = new Point(1, 0);
			butAddOrder.Name = "butAddOrder";
			butAddOrder.Size = new Size(25, 25);
			butAddOrder.StandartContextMenuBehaviour = false;
			butAddOrder.TabIndex = 111;
			butAddOrder.Click += OnAddButtonClick;
			placeAllActiveOrdersButton.Name = "placeAllActiveOrdersButton";
			placeAllActiveOrdersButton.Click += OnPlaceAllClick;
			placeAllActiveOrdersButton.MinimumSize = new Size(20, 24);
			placeAllActiveOrdersButton.MaximumSize = new Size(150, 24);
			placeAllActiveOrdersButton.AutoSize = true;
			placeAllActiveOrdersButton.Location = new Point(236, 0);
			placeAllActiveOrdersButton.TextAlign = ContentAlignment.MiddleCenter;
			base.Controls.Add(panelTop);
			Name = "BasketOrderListCtrl";
			Size = new Size(618, 26);
			panelTop.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Ranks list types for sorting: the first named value ranks 1, the second 2 and every
		/// other type 3, so those two types come before all others in the drop-down.
		/// </summary>
		internal static int GetListTypeOrder(ugsB.FavoriteListType listType)
		{
			return listType switch
			{
				ugsB.FavoriteListType.brk80WavesSearchResult => 1,
				ugsB.FavoriteListType.brk81IssuesSelection => 2,
				_ => 3
			};
		}
	}
}
