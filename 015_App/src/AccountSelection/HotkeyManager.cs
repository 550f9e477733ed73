/*
 * Hosts a settings page that shows hotkey assignments in a grouped, sorted table and lets the user
 * assign or clear keys and add, edit or remove custom indicator actions. The constructor takes a
 * backup of the given HotKeySettings, builds the grid, applies theme icons, localizes text and
 * fills the rows. Grid edit and button events write changes straight back into the settings and
 * raise SettingsChanged after hotkey edits and additions. CancelChanges restores the backup and
 * ApplyChanges saves the settings. UserActionRow supplies each row's column values: the group key,
 * the action name, the hotkey text, three blank button cells and a hidden sort index.
 */
using TableItems;
using Accounts;
using App.Panels;
using Bindings2;
using ChartTools;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Infrastructure;
using ITableItem2;
using Modules;
using PropertyEditing;
using QuickTableControls;
using Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using TableRow = QuickTableControls.TableRow;
using UserAction = AccountSelection.ActionInfo;
using ModuleBase = ProjectModel.ErrorReporter;
using PropertyHelper = Indicators.ScriptIndicator;

namespace AccountSelection
{
	[ScreenName("HotkeyManager")]
	public partial class HotkeyManager : UserControl, ITifManager, IThemeListener, ISettingsPage, CellBase
	{
		/// <summary>
		/// Returns the identifier created once in the constructor, so it stays fixed for the life
		/// of the page.
		/// </summary>
		public string Guid { get { return instanceId; } }
        #region ITifManager Members

		/// <summary>
		/// Maps the interface's Visible onto the control's own Visible property.
		/// </summary>
		bool ITifManager.Visible { get => Visible; set => Visible = value; }

		/// <summary>
		/// Raised with null sender and null arguments.
		/// </summary>
		public event System.EventHandler SettingsChanged;

        #endregion



		/// <summary>
		/// Both settings fields hold the same object, so the backup is taken of the very settings
		/// the page edits, and CancelChanges rolls that object back. ThemeChanged runs after
		/// CreateGrid but before FillGrid, so it only loads icons and finds no rows yet.
		/// </summary>
		public HotkeyManager(HotKeySettings hotKey)
		{
			instanceId = GuidFactory.NewGuid();
			InitializeComponent();
			hotKeySettings = hotKey;
			originalSettings = hotKey;
			originalSettings.CreateBackup();

			// The menu items are created by InitializeComponent but join the add button's
			// drop-down only here.
			addButton.DropDownItems.Add(addIndicatorItem);
			addButton.DropDownItems.Add(quickAddIndicatorItem);

			CreateGrid();

			ThemeChanged();

			LocalizeControls();
			FillGrid();

			if (FeatureToggles.IsRestrictedMode())
				addIndicatorItem.Available = quickAddIndicatorItem.Available = false;

            addButton.Visible = addButton.DropDownItems.Cast<ToolStripItem>().Any(item => item.Available);
            addButton.Visible = addIndicatorItem.Visible = quickAddIndicatorItem.Visible = false;
			infoPictureBox.Visible = false;
		}

		private void LocalizeControls()
		{
			userActionGroupName = Charting.Localization2.Translate("property.hotkeyManager.userAction");
			addIndicatorItem.Text = Charting.Localization2.Translate("property.hotkeyManager.addInd");
			quickAddIndicatorItem.Text = Charting.Localization2.Translate("property.hotkeyManager.quickAddInd");
			resetButton.Text = Charting.Localization2.Translate("property.hotkeyManager.butSetToDefault");
			TooltipTypes.ToolTipR.Instance().SetToolTip(resetButton, Charting.Localization2.Translate("property.hotkeyManager.butSetToDefault.ToolTip"), false, false);
			resetButton.Visible = false;
		}


		/// <summary>
		/// Reloads every icon from the current theme and pushes the new images into the existing
		/// rows. Columns 3, 4 and 5 hold the clear, edit and remove buttons. Rows with no Item are
		/// skipped because only item rows carry those button cells.
		/// </summary>
		public void ThemeChanged()
		{
			BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			addButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
			removeIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			removeHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
			clearIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_clear_default.png", false);
			clearHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_clear_hover.png", false);
			editIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_edit_default.png", false);
			editHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_edit_hover.png", false);

			if (grid != null)
			{
				grid.ThemeChanged();

				foreach (TableRow row in grid.Rows)
				{
					if (row.Item != null)
					{
						row.Cells[3, true].Style.Image = clearIcon;
						row.Cells[3, true].Style.HoverImage = clearHoverIcon;

						row.Cells[4, true].Style.Image = editIcon;
						row.Cells[4, true].Style.HoverImage = editHoverIcon;

						row.Cells[5, true].Style.Image = removeIcon;
						row.Cells[5, true].Style.HoverImage = removeHoverIcon;
					}
				}

				grid.UpdateAllItems(false);
			}
		}

        /// <summary>
        /// A newly built delegate for ThemeChanged on this instance compares equal to any other
        /// delegate made the same way, so removal by value can match a matching handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
			ThemeManager.Instance.RemoveThemeChangedHandler(new ThemeChangedHandler(ThemeChanged));

			if( disposing && components != null )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Binds the table to the UserActionRow column layout. Rows are grouped by column 0 (the
		/// group key) and ordered by the hidden column 6, which holds each action's SortIndex.
		/// Column 2, the hotkey text, is centred.
		/// </summary>
		private void CreateGrid()
		{
			grid = new QuickTable();
			grid.BindTable(new UserActionRow(), null);
			grid.AllowMultiSelect = false;
			grid.AllowGrouping = true;
			grid.FullRowSelect = true;
			gridPanel.Controls.Add(grid);
			grid.Dock = DockStyle.Fill;
			grid.SortColumnIndex2 = 0;
			grid.AllowColumnResize = false;
			grid.SortColumnIndex = 6;
			grid.AutoSizeColumns = true;
			grid.ShowHorizontalGridLines = true;
			grid.GroupTextProvider = GetGroupCaption;
			grid.CollapsibleGroups = true;
			grid.PopupMenu = new ChartActionToolStrip();
			grid.ShowColumnMenu = false;
			grid.tableColumns[6].Hidden = true;
			grid.tableColumns[2].CellAlignment = DataGridViewContentAlignment.MiddleCenter;
			grid.AfterButtonItem += OnGridButtonClick;
			grid.AfterEditItem += OnGridAfterEdit;
		}

		/// <summary>
		/// "#useraction#" is the group key for custom actions and is shown with its localized
		/// caption. Any other key is shown unchanged.
		/// </summary>
		private string GetGroupCaption(string groupValue)
		{
			if (groupValue == "#useraction#")
				return userActionGroupName;

			return groupValue;
		}

		/// <summary>
		/// Runs after the hotkey cell is edited. The localized "none" text is what getValue shows
		/// for an empty hotkey, so choosing it, or a null value, clears the key. A real key is
		/// stored only if TryAssignHotKey accepts it. Otherwise the old key stays, but the row is
		/// still refreshed and SettingsChanged is still raised.
		/// </summary>
		private void OnGridAfterEdit(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			UserActionRow userActionItem = item as UserActionRow;
			if (userActionItem == null)
				return;

			if (value != null && value.ToString() != Charting.Localization2.Translate("property.hotkeyManager.noneHotkey"))
			{
				if (hotKeySettings.TryAssignHotKey(userActionItem.ActionPair.Action, value.ToString(), null))
				{
					userActionItem.ActionPair.Action.HotKey = value.ToString();
					// Same convention as FillGrid: a row whose action has a hotkey gets IsEnabled
					// false on its clear cell.
					userActionItem.Row.Cells[3, true].IsEnabled = false;
				}
			}
			else
			{
				userActionItem.ActionPair.Action.HotKey = null;
			}
				

			userActionItem.Row.RefreshColumns(userActionItem);
			grid.RequestRepaint();

			if (SettingsChanged != null)
			{
				SettingsChanged(null, null);
			}
		}

		private void OnGridButtonClick(ITableItem item, int index)
		{
			UserActionRow userActionItem = item as UserActionRow;
			switch (index)
			{
				// Clear button: drops the hotkey and returns the clear cell to the no-hotkey state
				// FillGrid uses.
				case 3:
					{
						
						userActionItem.ActionPair.Action.HotKey = null;
						userActionItem.Row.Cells[3, true].IsEnabled = true;
						userActionItem.Row.RefreshColumns(userActionItem);
					}
					break;
				case 4: // edit
				{
					// Only IndicatorUserAction actions can be edited or removed. Clicks on rows
					// holding other actions do nothing.
					if( userActionItem != null && userActionItem.ActionPair.Action is IndicatorUserAction )
					{
						(( IndicatorUserAction )userActionItem.ActionPair.Action).Edit( );
						userActionItem.Row.RefreshColumns(userActionItem);
					}
					break;
				}
				case 5: // remove
				{
					if( userActionItem != null && userActionItem.ActionPair.Action is IndicatorUserAction )
					{
						// The action is removed from the settings first and then its row is
						// dropped by ItemId, so the grid and the settings stay in step.
						hotKeySettings.RemoveUserAction(( IndicatorUserAction )userActionItem.ActionPair.Action );
						grid.RemoveRow(userActionItem.ItemId);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Each button cell gets its own CellStyle instance. The clear, edit and remove cells share
		/// one Kind value, while the hotkey cell gets a different Kind and a tooltip with the
		/// action's name.
		/// </summary>
		private void InitRowImages(TableRow row)
		{
			CellStyle image;
			image = new CellStyle();
			image.Image = clearIcon;
			image.HoverImage = clearHoverIcon;
			image.Kind = 174;
			row.Cells[3, true].Style = image;

			image = new CellStyle();
			if (row.Item != null && ((UserActionRow)row.Item).ActionPair != null && ((UserActionRow)row.Item).ActionPair.Action != null)
				row.Cells[2, true].TooltipText = ((UserActionRow)row.Item).ActionPair.Action.GetName();

			row.Cells[2, true].Style = image;
			row.Cells[2, true].IsEnabled = false;
			image.Kind = 29;

			image = new CellStyle();
			row.Cells[4, true].Style = image;
			image.Kind = 174;
			image.Image = editIcon;
			image.HoverImage = editHoverIcon;

			image = new CellStyle();
			row.Cells[5, true].Style = image;
			image.Kind = 174;
			image.Image = removeIcon;
			image.HoverImage = removeHoverIcon;
		}

		/// <summary>
		/// Rebuilds every row from the settings. ResetRows runs first so a refill, as after a
		/// reset, does not duplicate rows. Each group entry that is a non-empty list adds one pair
		/// per action under that group's key: a group holding three actions and one holding an
		/// empty list give three pairs.
		/// </summary>
		private void FillGrid()
		{
			grid.ResetRows();

			List<UserActionPair> ls = new List<UserActionPair>();
			IndexedHashtable hotkeyList = hotKeySettings.GetActionGroups();

			// add main hotkeys
            for ( int i = 0;  i < hotkeyList.Count;  ++i )
			{
				List<UserAction> shortcutList = hotkeyList.GeByIndex(i) as List<UserAction>;

				if (shortcutList != null && shortcutList.Count > 0)
				{
					for ( int j = 0;  j < shortcutList.Count;  ++j )
						ls.Add(new UserActionPair(hotkeyList.KeyOfIndex(i).ToString(), shortcutList[j]));
				}
			}

			// add user hotkeys
			if( global::Charting.UserSession.Current.IsFunctionAllowed( "FUNCTION_TRADING", (Account)null ) )
			{
				// Custom actions appear only when the session allows the trading function, and
				// they all share the "#useraction#" group.
				List<IndicatorUserAction> userActionList = hotKeySettings.GetUserActions();
				for ( int i = 0;  i < userActionList.Count;  ++i )
					ls.Add(new UserActionPair("#useraction#", userActionList[i]));
			}

			foreach (UserActionPair pair in ls)
			{
				UserActionRow item = new UserActionRow(pair);
				grid.GetOrCreateRow(item);
				InitRowImages(item.Row);

				// The clear button works only when there is a hotkey to clear.
				if (string.IsNullOrEmpty(item.ActionPair.Action.HotKey))
				{
					item.Row.Cells[3, true].IsEnabled = true;
				}
				else
				{
					item.Row.Cells[3, true].IsEnabled = false;
				}

				// Edit and remove buttons are set only for custom actions; built-in rows keep the
				// disabled state their cells otherwise have.
				if (item.ActionPair.GroupKey == "#useraction#")
				{
					item.Row.Cells[4, true].IsEnabled = !item.ActionPair.Action.IsEditable;
					item.Row.Cells[5, true].IsEnabled = false;
				}
			}

			grid.ExpandAllGroups();
			// Sorting runs after all rows exist, so the SortIndex order from column 6 applies to
			// the full set.
			grid.SortRowsAsync(true);
		}

		/// <summary>
		/// Undoes every change made through this page by restoring the backup taken in the
		/// constructor.
		/// </summary>
		public void CancelChanges()
		{
			if (originalSettings != null)
				originalSettings.RestoreBackup();
		}

		public void ApplyChanges()
		{
			HotKeySettings.Save(hotKeySettings);
		}

		/// <summary>
		/// Rebuilds the whole grid after the reset because any row, including custom actions, may
		/// have changed.
		/// </summary>
		public void OnResetClicked(object sender, EventArgs e) // reset to default
		{
			hotKeySettings.ResetToDefault();
			FillGrid();
		}

		/// <summary>
		/// The picker reports a cancel as both name and guid empty. When a guid comes back it is
		/// appended in parentheses, so name "Trend" and guid "abc" give "Trend (abc)". The new
		/// ScriptAction has no parameters.
		/// </summary>
		private void OnAddIndicatorClicked(object sender, EventArgs e) // add indicator
		{
			string indicatorName, guid;
			string id = ScriptsLookupScreen.ShowScriptPickerWithNames( ScriptLookupMode.Indicators, true, true, out guid, out indicatorName );

			if (string.IsNullOrEmpty(indicatorName) && string.IsNullOrEmpty(guid))
				return;

			string name = indicatorName + (!string.IsNullOrEmpty(guid) ? " (" + guid + ")" : string.Empty);
			ArrayList list = null;

			ScriptAction userIndicator = new ScriptAction(null);
			userIndicator.ScriptId = id;
			userIndicator.Name = name;
			userIndicator.Parameters = list;
            
			hotKeySettings.AddUserAction(userIndicator);
			AddUserAction(userIndicator);
		}

		/// <summary>
		/// Unlike the plain add, this loads the indicator's module so the user can set its
		/// properties first. Cancelling that dialog aborts the add. The module is disposed on every
		/// path where one was returned, and only its property list is kept as the action's
		/// parameters.
		/// </summary>
		private void OnQuickAddIndicatorClicked(object sender, EventArgs e) // quick add indicator
		{
			string indicatorName, guid;
            string id = ScriptsLookupScreen.ShowScriptPickerWithNames( ScriptLookupMode.Indicators, true, true, out guid, out indicatorName );

			if (string.IsNullOrEmpty(indicatorName) && string.IsNullOrEmpty(guid))
				return;

			string name = indicatorName + (!string.IsNullOrEmpty(guid) ? " (" + guid + ")" : string.Empty);
			ArrayList list = null;
			ModuleBase dm = global::Charting.UserSession.Current.GetIndicatorModule(id);
			if (dm is PropertyHelper)
			{
				if (!App.Binding.PropertiesForm.ShowModal(new ObjectEditRequest(((PropertyHelper)dm).Properties, (PropertyHelper)dm, EditMode.Default)))
				{
					dm.Dispose();
					return;
				}

				list = ((PropertyHelper)dm).Properties;
				dm.Dispose();
			}
			else if (dm != null)
				dm.Dispose();

			IndicatorAction userIndicator = new IndicatorAction(null);
			userIndicator.IndicatorId = id;
			userIndicator.Name = name;
			userIndicator.Parameters = list;
			hotKeySettings.AddUserAction(userIndicator);
			AddUserAction(userIndicator);
		}

		/// <summary>
		/// Appends one row under the custom-action group without refilling the grid. It gives that
		/// row the same edit and remove cell states that FillGrid sets for custom actions, then
		/// scrolls to it and selects it.
		/// </summary>
		private void AddUserAction(UserAction newUserAction)
		{
			UserActionRow userActionItem = new UserActionRow(new UserActionPair("#useraction#", newUserAction));
			grid.GetOrCreateRow(userActionItem);
			userActionItem.Row.RefreshColumns(userActionItem);

			InitRowImages(userActionItem.Row);

			userActionItem.Row.Cells[2, true].IsEnabled = false;
			userActionItem.Row.Cells[4, true].IsEnabled = !newUserAction.IsEditable;
			userActionItem.Row.Cells[5, true].IsEnabled = false;

			grid.ScrollToRow(userActionItem.Row);
			grid.ClearSelectedItems();
			grid.SelectItem(userActionItem.Row);

			if (SettingsChanged != null)
			{
				SettingsChanged(null, null);
			}
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer layout. The two menu items are wired to their add handlers here and the reset
		/// button to OnResetClicked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container( );
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HotkeyManager));
			this.infoPictureBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox();
			this.addIndicatorItem = new System.Windows.Forms.ToolStripMenuItem();
			this.quickAddIndicatorItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.resetButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.gridPanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.infoPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.addButton)).BeginInit();
			this.SuspendLayout();
			// 
			// gridPanel
			// 
			this.gridPanel.Location = new System.Drawing.Point(0, 0);
			this.gridPanel.Size = new System.Drawing.Size(445, 390);
			// 
			// pictureBox1
			// 
			this.infoPictureBox.BackColor = System.Drawing.Color.Transparent;
			this.infoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.infoPictureBox.Location = new System.Drawing.Point(8, 316);
			this.infoPictureBox.Name = "pictureBox1";
			this.infoPictureBox.Size = new System.Drawing.Size(19, 18);
			this.infoPictureBox.TabIndex = 20;
			this.infoPictureBox.TabStop = false;
			// 
			// addIndicatorItem
			// 
			this.addIndicatorItem.Name = "addIndicatorItem";
			this.addIndicatorItem.Size = new System.Drawing.Size(207, 22);
			this.addIndicatorItem.Text = "Add Indicator";
			this.addIndicatorItem.Click += new System.EventHandler(this.OnAddIndicatorClicked);
			// 
			// quickAddIndicatorItem
			// 
			this.quickAddIndicatorItem.Name = "quickAddIndicatorItem";
			this.quickAddIndicatorItem.Size = new System.Drawing.Size(207, 22);
			this.quickAddIndicatorItem.Text = "Quick add Indicator";
			this.quickAddIndicatorItem.Click += new System.EventHandler(this.OnQuickAddIndicatorClicked);
			// 
			// addButton
			// 
			this.addButton.Checked = false;
			this.addButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.addButton.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.addButton.Image = null;
			this.addButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.addButton.Location = new System.Drawing.Point(0, 0);
			this.addButton.MinimumDropDownSize = new System.Drawing.Size(0, 5);
			this.addButton.StandartContextMenuBehaviour = true;
			this.addButton.TabIndex = 21;
			this.addButton.TabStop = true;
			this.addButton.Tooltip = null;
			this.addButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
			this.addButton.ShowSubItems = true;
			this.addButton.AutoExpandOnClick = true;
			this.addButton.AutoSize = false;
			this.addButton.Size = new System.Drawing.Size(48, 21);
			this.addButton.Text = "";
			// 
			// resetButton
			// 
			this.resetButton.Location = new System.Drawing.Point(324, 0);
			this.resetButton.TabIndex = 21;
			this.resetButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
			this.resetButton.AutoSize = false;
			this.resetButton.Size = new System.Drawing.Size(98, 21);
			this.resetButton.Text = "Reset to default";
			this.resetButton.Name = "butSetToDefault";
			this.resetButton.Click += new System.EventHandler(this.OnResetClicked);
			// 
			// HotkeyManager
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.resetButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.infoPictureBox);
			this.Controls.Add(this.gridPanel);
			this.Name = "HotkeyManager";
			this.Size = new System.Drawing.Size(435, 342);
			((System.ComponentModel.ISupportInitialize)(this.infoPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.addButton)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}


	public partial class UserActionRow : TableItemBase, ITableItem, System.IDisposable
	{
		/// <summary>
		/// Indexes the seven-entry type table, so columnIndex must be 0 to 6. Column 6 compares as
		/// Other because it holds the numeric SortIndex.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			return columnDataTypes[columnIndex];
		}

		public string ItemId { get { return itemId; } }

		public int ColumnCount()
		{
			return columns.Length;
		}

		/// <summary>
		/// Ignores a listener that is already registered, so each listener is held at most once.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (itemListeners.Contains(listener))
				return;

			itemListeners.Add(listener);
		}

		public void removeItemListener(IItemListener listener)
		{
			if (itemListeners.Contains(listener))
				itemListeners.Remove(listener);
		}

		/// <summary>
		/// The label is the ToString of the same value getValue returns.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			return value.ToString();
		}

		/// <summary>
		/// Column 1 uses the action's ToString for indicator actions and GetName for the rest.
		/// Columns 3 to 5 are empty because they show only button images.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
				case 0:
					return ActionPair.GroupKey;
				case 1:
					if (ActionPair.Action is IndicatorUserAction)
						return ActionPair.Action.ToString();
					return ActionPair.Action.GetName();
				case 2:
					if (string.IsNullOrEmpty(ActionPair.Action.HotKey))
						return Charting.Localization2.Translate("property.hotkeyManager.noneHotkey");
					else
						return ActionPair.Action.HotKey;
				case 3:
					return "";
				case 4:
					return "";
				case 5:
					return "";
				case 6:
					return ActionPair.Action.SortIndex;
				default:
					return "";
			}
		}

		/// <summary>
		/// Columns 3 to 6 are reported read-only whatever their table entry says.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			ColumnParams er = columns[i];
			if (i == 3 || i == 4 || i == 5 || i == 6)
				er.ReadOnly = true;

			return er;
		}

		private static readonly int defaultRowIndex = 0;

		public void Dispose()
		{
		}

		private static readonly QuickTableComparingType[] columnDataTypes =
		{
			QuickTableComparingType.Text,
			QuickTableComparingType.Text,
			QuickTableComparingType.Text,
			QuickTableComparingType.Text,
			QuickTableComparingType.Text,
			QuickTableComparingType.Text,
			QuickTableComparingType.Other
		};

		/// <summary>
		/// Seven entries, one per getValue case. Their order must match columnDataTypes and the
		/// indices HotkeyManager uses: 3 for clear, 4 for edit, 5 for remove and 6 for sort.
		/// </summary>
		private static readonly ColumnParams[] columns =
		{
			new ColumnParams("Properties.HotKeyManager.Group", 0, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Custom, true),
			new ColumnParams("Properties.HotKeyManager.Action", 200, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Custom, true),
			new ColumnParams("Properties.HotKeyManager.HotKey", 100, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Custom, true),
			new ColumnParams("", 30, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Custom, true),
			new ColumnParams("", 30, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Custom, true),
			new ColumnParams("", 30, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Custom, true),
			new ColumnParams("", 30, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Custom, true)
		};
	}
}
