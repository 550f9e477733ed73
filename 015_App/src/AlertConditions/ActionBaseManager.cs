/*
 * A user control that shows one alert's actions in a table and lets the user add, enable or
 * disable, edit and remove them. LoadAlerts binds an alert and fills one row per action; the add
 * button's drop-down, filled by AddActionMenuItems, creates new actions on that bound alert. The
 * edit and remove buttons in each row and a click on the state cell change the alert's Actions
 * list or the action itself, then raise ChangesPending. Add clicks are ignored until LoadAlerts
 * has bound a non-null alert.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AlertConditions
{
	public partial class ActionBaseManager : UserControl, ILocalizable, Localization.IChangeNotifier
	{
		/// <summary>
		/// The setter resolves the key into the table's empty text at once, and Localize resolves
		/// it again later, but only when the key is not null or empty.
		/// </summary>
		public string TextKey
		{
			get
			{
				return textKey;
			}
			set
			{
				textKey = value;
				table.EmptyText = Localization.Localizer.GetText(textKey);
			}
		}

		public ActionBaseManager()
		{
			InitializeComponent();
			addButton.ShowSubItems = true;
			addButton.AutoExpandOnClick = true;
			// The table is built here rather than in InitializeComponent. The model row is an
			// ActionRow with no action, so the table gets its six-column layout from ActionRow's
			// column parameters.
			table = new QuickTables.QuickTable2();
			table.SetModel(new ActionRow(), null);
			table.ShowGridLines = false;
			table.AllowColumnReorder = false;
			table.HeaderVisible = false;
			table.FullRowSelect = true;
			table.AutoSizeLastColumn = true;
			// Columns 0 (id) and 3 (description) are hidden, which leaves the state, name, edit
			// and remove columns visible.
			table.tableColumns[0].Visible = false;
			table.tableColumns[3].Visible = false;
			table.SelectionMode = QuickTables.SelectionMode.SingleRow;
			table.SelectionChanged += OnTableSelectionChanged;
			table.AfterButton += OnAfterButton;
			table.AfterEdit += OnAfterEdit;
			// The table starts at y 25, just below the 21-pixel button and label strip.
			table.Bounds = new Rectangle(0, 25, 433, 186);
			Controls.Add(table);
			Localize();
			ThemeChanged();
		}

		private void OnAfterEdit(object sender, GridItem item, int index, object value, int comboIndex)
		{
			// Only the state column reacts. It flips Enabled whatever value the editor passes, so
			// two edits restore the original state.
			if (index == 1)
			{
				((ActionRow)item).ActionItem.Enabled = !((ActionRow)item).ActionItem.Enabled;
				((ActionRow)item).Row.RefreshAllCells(item);
				RaiseChangesPending();
			}
		}

		/// <summary>
		/// The action number is stored in each item's Tag so that OnAddActionClick can tell which
		/// action to create. Calling this twice adds duplicate menu items.
		/// </summary>
		public void AddActionMenuItems(int[] actions)
		{
			for (int i = 0; i < actions.Length; i++)
			{
				ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
				toolStripMenuItem.Text = Alerts.AlertAction2.GetActionName(actions[i]);
				toolStripMenuItem.Click += OnAddActionClick;
				toolStripMenuItem.Tag = actions[i];
				addButton.DropDownItems.Add(toolStripMenuItem);
			}
		}

		private void OnAddActionClick(object sender, EventArgs e)
		{
			if (currentAlert == null)
			{
				return;
			}
			Calendar.ActionBase action = currentAlert.CreateActionInstance((int)((ToolStripMenuItem)sender).Tag, currentAlert);
			// When CreateActionInstance returns null, nothing is added and no change is raised.
			if (action != null)
			{
				currentAlert.Actions.Add(action);
				ActionRow obj = new ActionRow(action, AppContext2.AppContext.CurrentUser().GetSessionSettings());
				QuickTables.TreeRow row = table.AddItem(obj);
				// If AddItem yields no row, the action still stays in the alert and the change is
				// still raised.
				if (row != null)
				{
					SetupRow(row);
					table.ClearSelection();
					table.SelectRow(row);
					table.ScrollToSelection();
				}
				RaiseChangesPending();
			}
		}

		private void OnAfterButton(GridItem item, int index)
		{
			switch (index)
			{
			// Edit button: a colorize action gets this control's colorizeTarget before the columns
			// dialog opens on its properties.
			case 4:
			{
				Calendar.ActionBase action = ((ActionRow)item).ActionItem;
				if (action is Alerts.ColorizeRowAction)
				{
					((Alerts.ColorizeRowAction)action).Target = colorizeTarget;
				}
				Ui3.ActionDispatcher.Dispatch(new Ui2.ColumnsDialogRequest(action.Properties, action, Ui2.ColumnsDialogKind.Edit), null);
				break;
			}
			// Remove button: the action is disposed, dropped from the alert, and its row is
			// removed by the row's own id.
			case 5:
				((ActionRow)item).ActionItem.Dispose();
				currentAlert.Actions.Remove(((ActionRow)item).ActionItem);
				table.RemoveItem(item.ItemId);
				break;
			}
			// This is raised for any button index, including indexes other than 4 and 5.
			RaiseChangesPending();
		}

		private void OnTableSelectionChanged(object sender, EventArgs e)
		{
			this.SelectionChanged?.Invoke(this, e);
		}

		public void LoadAlerts(Calendar.Alert alert)
		{
			currentAlert = alert;
			// A null alert clears the table and unbinds the control, so later add clicks do
			// nothing.
			table.IsLoading = true;
			table.Clear();
			AppContext2.SessionSettings sessionSettings = AppContext2.AppContext.CurrentUser().GetSessionSettings();
			if (alert != null)
			{
				foreach (Calendar.ActionBase item in alert.Actions)
				{
					ActionRow obj = new ActionRow(item, sessionSettings);
					QuickTables.TreeRow row = table.AddItem(obj);
					if (row != null)
					{
						SetupRow(row);
					}
				}
				if (table.Rows.Count > 0)
				{
					// When the alert has actions, the first row starts selected.
					table.SelectRow(table.Rows[0]);
				}
			}
			table.IsLoading = false;
		}

		/// <summary>
		/// Column 1 gets style 4. Columns 4 and 5 become non-editable button cells with edit and
		/// remove icons. ThemeChanged later replaces these icons and reads Format on rows that have
		/// an item, which relies on each such row having been passed through here.
		/// </summary>
		private void SetupRow(QuickTables.TreeRow row)
		{
			row.Cells[1].Format = new QuickTables.CellFormat();
			row.Cells[1].Format.Style = 4;
			row.Cells[1].Editable = false;
			row.Cells[4].Format = new QuickTables.CellFormat();
			row.Cells[4].Format.Style = 174;
			row.Cells[4].Editable = false;
			row.Cells[4].Format.Image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_edit_default.png", addToCache: false);
			row.Cells[4].Format.HoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_edit_hover.png", addToCache: false);
			row.Cells[5].Format = new QuickTables.CellFormat();
			row.Cells[5].Format.Style = 174;
			row.Cells[5].Editable = false;
			row.Cells[5].Format.Image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", addToCache: false);
			row.Cells[5].Format.HoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", addToCache: false);
		}

		public void ThemeChanged()
		{
			BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			addButton.Image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", addToCache: false);
			table.ThemeChanged();
			foreach (QuickTables.TreeRow item in table.Rows)
			{
				// Rows without an item are skipped when the icons are reloaded.
				if (item.Item != null)
				{
					item.Cells[4].Format.Image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_edit_default.png", addToCache: false);
					item.Cells[4].Format.HoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_edit_hover.png", addToCache: false);
					item.Cells[5].Format.Image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", addToCache: false);
					item.Cells[5].Format.HoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", addToCache: false);
				}
			}
		}

		private void RaiseChangesPending()
		{
			this.ChangesPending?.Invoke();
		}

		public event EventHandler SelectionChanged;

		public event Localization.ActionCallback ChangesPending;

		public void Localize()
		{
			if (!string.IsNullOrEmpty(textKey))
			{
				table.EmptyText = Localization.Localizer.GetText(textKey);
			}
			actionsLabel.Text = Localization.Localizer.GetText("propertyScreen.alerts.Actions");
			addButton.Tooltip = Localization.Localizer.GetText("propertyScreen.alerts.AddActions.tooltip");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			addButton = new AdvancedButton();
			actionsLabel = new AdvancedLabel();
			((System.ComponentModel.ISupportInitialize)addButton).BeginInit();
			SuspendLayout();
			addButton.AccessibleRole = AccessibleRole.PushButton;
			addButton.Checked = false;
			addButton.Cursor = Cursors.Default;
			addButton.DialogResult = DialogResult.Cancel;
			addButton.Image = null;
			addButton.ImageAlign = ContentAlignment.MiddleLeft;
			addButton.Location = new Point(0, 0);
			addButton.MinimumDropDownSize = new Size(0, 0);
			addButton.Name = "butAddOrder";
			addButton.Size = new Size(45, 21);
			addButton.TabIndex = 113;
			addButton.AdvancedButtonStyle = AdvancedButtonStyle.Tool;
			addButton.Tooltip = null;
			actionsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			actionsLabel.CustomBackColor = Color.Empty;
			actionsLabel.CustomForeColor = Color.Empty;
			actionsLabel.Location = new Point(48, 0);
			actionsLabel.Name = "actionsLabel";
			actionsLabel.Size = new Size(177, 21);
			actionsLabel.TabIndex = 114;
			actionsLabel.TextAlign = ContentAlignment.MiddleCenter;
			actionsLabel.TextAlignment = StringAlignment.Center;
			actionsLabel.TextLineAlignment = StringAlignment.Center;
			base.AutoScaleMode = AutoScaleMode.None;
			Controls.Add(actionsLabel);
			Controls.Add(addButton);
			base.Name = "ActionBaseManager";
			base.Size = new Size(228, 172);
			((System.ComponentModel.ISupportInitialize)addButton).EndInit();
			ResumeLayout(false);
		}
	}
}
