/*
 * Hosts a grid that lists the actions of one alert and lets the user add, toggle, edit and remove
 * them. LoadAlert stores the alert and builds one ActionRow per action, and the add button's
 * drop-down builds new actions from the kinds given to AddActionMenuItems. Clicks on the State
 * cell and the edit and remove buttons change the alert's Actions list in place. Each such change
 * then raises ActionsChanged. ActionRow exposes an action's ID, state and ToString text to the
 * grid as columns, and styling and theme code address those cells by column index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading.tabBars;

using Core2;
using com.TalnoNor.Trading.util;
using Instruments2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.AdvancedStyle.menu;
using TableItems;
using Bindings2;
using AccountSelection;
using QuickTableControls;
using TableAlerts;
using Accounts;
using Resources;
using ITableItem2;
using Alert = OrderTypes.Alert;
using ActionBase = OrderTypes.AlertAction2;
namespace AlertActions
{
	public class ActionBaseManager : UserControl, ILocalizable, IThemeable
	{
		/// <summary>
		/// The setter also translates the new caption into the grid title right away, so a caption
		/// set after construction shows without waiting for the next Localize call.
		/// </summary>
		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
                actionGrid.Title = Charting.Localization2.Translate(caption);
            }
		}
		public ActionBaseManager()
		{
			InitializeComponent();
			addButton.ShowSubItems = true;
			addButton.AutoExpandOnClick = true;

            actionGrid = new QuickTable();
            // The parameterless ActionRow is only a template from which the grid takes its column
            // layout; it holds no action and no ItemId.
            actionGrid.BindTable(new ActionRow(), null);
            actionGrid.AllowColumnReorder = false;
            actionGrid.AllowColumnResize = false;
            actionGrid.HeaderVisible = false;

            actionGrid.AutoSizeColumns = true;
            actionGrid.ShowRowBorders = true;

            // Columns 0 (ID) and 3 (Description) are hidden, so each row shows only the state
            // toggle, the name and the edit and remove buttons.
            actionGrid.tableColumns[0].Visible = false;
            actionGrid.tableColumns[3].Visible = false;

            actionGrid.DisplayMode = TableSelectionMode.FullRowSelect;

            actionGrid.SelectionChanged += new System.EventHandler(OnGridSelectionChanged);
            actionGrid.AfterButtonItem += new QuickTable.AfterButtonHandler(OnAfterButtonItem);
            actionGrid.AfterEditItem += new QuickTable.AfterEditHandler(OnAfterEditItem);

            // Top at 25 places the grid just below the 21-pixel-high add button and label, which
            // sit at y 0.
            actionGrid.Bounds = new System.Drawing.Rectangle(0, 25, 433, 186);
            this.Controls.Add(actionGrid);

            // Both calls write to actionGrid, so they must run after the grid is created above.
            Localize();
            ThemeChanged();

        }

        /// <summary>
        /// Only column 1 (State) is handled, and it flips Enabled whatever value the editor passes;
        /// the row is then redrawn so the toggle shows the new state.
        /// </summary>
        private void OnAfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            if (index == 1)
            {
                ((ActionRow)item).actionInstance.Enabled = !((ActionRow)item).actionInstance.Enabled;
                ((ActionRow)item).Row.RefreshColumns(item);
                RaiseActionsChanged();
            }
        }

        /// <summary>
        /// Each menu item stores its action kind in Tag, and OnAddActionClick reads it back as an
        /// int.
        /// </summary>
        /// <summary>The headers of the table's columns the colouring actions may colour.</summary>
        public List<string> ColumnHeaders
        {
            get { return columnHeaders; }
            // A null assignment is replaced by an empty list, so columnHeaders is never null when
            // it is handed to a colouring action.
            set { columnHeaders = value ?? new List<string>(); }
        }

        /// <summary>
        /// Each call appends items and never clears the drop-down, so calling it twice with the
        /// same kinds lists them twice.
        /// </summary>
        public void AddActionMenuItems(int[] actions)
        {
            for (int i = 0; i < actions.Length; i++)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                menuItem.Text = AlertAction2.GetActionLabel(actions[i]);
                menuItem.Click += new EventHandler(OnAddActionClick);
                menuItem.Tag = actions[i];
                addButton.DropDownItems.Add(menuItem);
            }
        }

        private void OnAddActionClick(object sender, EventArgs e)
        {
            // With no alert loaded there is no list to add to, so the click is ignored.
            if (alert == null)
            {
                return;
            }
            ActionBase actionBase = alert.CreateActionInstance((int)((ToolStripMenuItem)sender).Tag, alert);
            // A kind for which CreateActionInstance returns null adds nothing and raises no event.
            if (actionBase != null)
            {
                alert.Actions.Add(actionBase);
                ActionRow row = new ActionRow(actionBase, Charting.AppContext.Instance.GetSettings());
                TableRow activatedRow = actionGrid.GetOrCreateRow(row);
                // The new row is styled like loaded rows and becomes the only selected row, so the
                // user sees what was added.
                if (activatedRow != null)
                {

                   ApplyRowStyles(activatedRow);
                    actionGrid.ClearSelectedItems();
                    actionGrid.SelectItem(activatedRow);
                    actionGrid.RefreshOnUiThread();
                }
                RaiseActionsChanged();
            }
        }
        /// <summary>
        /// Index 4 is the Edit column and 5 the Remove column, matching the ColumnParams order in
        /// ActionRow.
        /// </summary>
        private void OnAfterButtonItem(ITableItem item, int index)
        {
            if (index == 4)
            {
                ActionBase action = ((ActionRow)item).actionInstance;
                if (action is ColoringAlert)
                {
                    ((ColoringAlert)action).ColumnHeaders = columnHeaders;
                }
                // The property editor (OK / Cancel) applies the edited values to the action
                // through its callBack.
                App.Binding.PropertiesForm.ShowModal(new ControlLayout.ButtonBarInfo(action.Properties, new ActionSettings(action), ControlLayout.FormMode.OkCancel));
            }
            else if (index == 5)
            {
                ((ActionRow)item).actionInstance.Dispose();
                // The action is disposed first, then dropped from the alert and its grid row is
                // removed by the ItemId the row got when it was built.
                alert.Actions.Remove(((ActionRow)item).actionInstance);
                actionGrid.RemoveRow(item.ItemId);

            }
            // This runs for a click on any button column, including one that changed nothing.
            RaiseActionsChanged();
        }
        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }
        /// <summary>
        /// Passing null clears the grid and leaves nothing selected, and later add clicks do
        /// nothing until a real alert is loaded.
        /// </summary>
        public void LoadAlert(Alert alert)
        {
            this.alert = alert;
            // Live updating is held on only while the rows are rebuilt and is switched off at the
            // end.
            actionGrid.IsLiveUpdating = true;
            actionGrid.ResetRows();

            SessionSettings sessionSettings = Charting.AppContext.Instance.GetSettings();
            if (alert != null)
            {

                foreach (ActionBase actionBase in alert.Actions)
                {
                    ActionRow row = new ActionRow(actionBase, sessionSettings);
                    TableRow rowActivate = actionGrid.GetOrCreateRow(row);
                    if (rowActivate != null)
                    {
                        ApplyRowStyles(rowActivate);
                    }
                }
                // The first action is selected after loading, which raises SelectionChanged
                // through the grid if it fires on selection.
                if (actionGrid.Rows.Count > 0)
                {
                    actionGrid.SelectItem(actionGrid.Rows[0]);
                }

            }
            actionGrid.IsLiveUpdating = false;
        }
        /// <summary>
        /// Each row gets fresh styles on its State, Edit and Remove cells; the kind numbers choose
        /// how the grid draws those cells, and the Edit and Remove cells get their icons from the
        /// current theme.
        /// </summary>
        private void ApplyRowStyles(TableRow row)
        {
            row.Cells[1, true].Style = new CellStyle();
            row.Cells[1, true].Style.Kind = 4;
            row.Cells[1, true].IsEnabled = false;

            row.Cells[4, true].Style = new CellStyle();
            row.Cells[4, true].Style.Kind = 174;
            row.Cells[4, true].IsEnabled = false;
            row.Cells[4, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_edit_default.png");
            row.Cells[4, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_edit_hover.png");

            row.Cells[5, true].Style = new CellStyle();
            row.Cells[5, true].Style.Kind = 174;
            row.Cells[5, true].IsEnabled = false;
            row.Cells[5, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png");
            row.Cells[5, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png");
        }
        public void ThemeChanged()
        {
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            addButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png");
            actionGrid.ThemeChanged();
            // Only the icons are swapped here, so this relies on ApplyRowStyles having already
            // given cells 4 and 5 of each row a style.
            foreach (TableRow row in actionGrid.Rows)
            {
                if (row.Item != null)
                {
                    row.Cells[4, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_edit_default.png");
                    row.Cells[4, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_edit_hover.png");
                    row.Cells[5, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png");
                    row.Cells[5, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png");
                }
            }
		}

		#region Server Events
		private void HandleServerEvent(object sender, EventArgs e)
		{

		}
		#endregion

		#region Events
		/// <summary>
		/// With no subscriber, changes to the actions are silent.
		/// </summary>
		private void RaiseActionsChanged()
		{
			if(ActionsChanged != null)
			{
				ActionsChanged();
			}
		}
		public event RefreshHandler ActionsChanged;
		public event EventHandler SelectionChanged;
		#endregion
		#region localization
		/// <summary>
		/// An empty caption leaves the grid title untouched.
		/// </summary>
		public void Localize()
		{
            if (!string.IsNullOrEmpty(caption))
            {
                actionGrid.Title = Charting.Localization2.Translate(caption);
            }
			actionsLabel.Text = Charting.Localization2.Translate("propertyScreen.alerts.Actions");
			addButton.Tooltip =Charting.Localization2.Translate("propertyScreen.alerts.AddActions.tooltip");
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			addButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
		  actionsLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
		  ((System.ComponentModel.ISupportInitialize)(this.addButton)).BeginInit();
		  this.SuspendLayout();
		  // 
		  // butAddOrder
		  // 
		  this.addButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
		  this.addButton.Checked = false;
		  this.addButton.Cursor = System.Windows.Forms.Cursors.Default;
		  this.addButton.Image = null;
		  this.addButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
		  this.addButton.Location = new System.Drawing.Point(0, 0);
		  this.addButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
		  this.addButton.Name = "butAddOrder";
		  this.addButton.Size = new System.Drawing.Size(45, 21);
		  this.addButton.TabIndex = 113;
		  this.addButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
		  this.addButton.Tooltip = null;
		  // 
		  // actionsLabel
		  // 
		  this.actionsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			  | System.Windows.Forms.AnchorStyles.Right)));
		  this.actionsLabel.CustomBackColor = System.Drawing.Color.Empty;
		  this.actionsLabel.CustomForeColor = System.Drawing.Color.Empty;
		  this.actionsLabel.Location = new System.Drawing.Point(48, 0);
		  this.actionsLabel.Name = "actionsLabel";
		  this.actionsLabel.Size = new System.Drawing.Size(177, 21);
		  this.actionsLabel.TabIndex = 114;
		  this.actionsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		  this.actionsLabel.TextAlignment = System.Drawing.StringAlignment.Center;
		  this.actionsLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
		  // 
		  // ActionBaseManager
		  // 
		  this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		  this.Controls.Add(this.actionsLabel);
		  this.Controls.Add(this.addButton);
		  this.Name = "ActionBaseManager";
		  this.Size = new System.Drawing.Size(228, 172);
		  ((System.ComponentModel.ISupportInitialize)(this.addButton)).EndInit();
		  this.ResumeLayout(false);
		  }
		#endregion

		/// <summary>An action as the property editor's settings group: its properties and its callBack.</summary>
		private class ActionSettings : AppPaths.ISettingsGroup
		{
			private readonly ActionBase action;

			public ActionSettings(ActionBase action)
			{
				this.action = action;
			}

			/// <summary>
			/// The property editor reads the action's own properties and writes the edited ones
			/// back through callBack, so OK changes the action in place.
			/// </summary>
			public System.Collections.ArrayList Properties => action.Properties;

			public void callBack(System.Collections.ArrayList properties)
			{
				action.callBack(properties);
			}
		}

		#region table members
		private QuickTable actionGrid;
		private Alert alert;
		// The headers of the table's columns (the settings screen hands them in); a colouring
		// action gets them before it is edited, to offer the columns it may colour.
		private List<string> columnHeaders = new List<string>();
		private System.ComponentModel.IContainer components = null;
		private AdvancedButton addButton;
		private AdvancedLabel actionsLabel;
		#endregion

		#region localization memebers
		private string caption = "";
		#endregion
	}

	public class ActionRow : TableItemBase,ITableItem
	{
		public string ItemId
		{
			get
			{
				return itemId;
			}
		}
        /// <summary>
        /// The template row has a null itemId and no action.
        /// </summary>
        public ActionRow() : base(null)
        {
            
        }
        public ActionRow(ActionBase actionBase,SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            // IDs come from one static counter that is never reset, so they keep rising across
            // loads: the first row built gets "0", the next "1", and so on, and RemoveRow can find
            // a row by its ID.
            itemId = ActionRow.nextItemId++.ToString();
            actionInstance = actionBase;
        }
       
        public int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// Indices follow the ColumnParams array: 0 ID, 1 State, 2 Name, 3 Description, 4 Edit, 5
        /// Remove. The button columns return empty text so only their icons show.
        /// </summary>
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        return itemId;

                    case 1:
                        return actionInstance.Enabled;

                    case 2:
                        return actionInstance.ToString();

                    case 3:
                        return "ds";
                    case 4:
                        return "";
                    case 5:
                        return "";
                    default:
                        return "";
                }
            }
            catch (Exception e)
            {
                // A failure while reading the action is logged and shows as empty text, so the
                // grid still draws.
                Utils.LogException(e);
                return "";
            }
        }

        /// <summary>
        /// The raw value goes out through o and the label is its ToString text, with null shown as
        /// "".
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            if (o == null)
            {
                return "";
            }
            return o.ToString();
        }

        /// <summary>
        /// Every pair compares equal, so sorting leaves rows in the order they were added.
        /// </summary>
        public virtual int compareTo(int column, object obj)
        {
            return 0;
        }
        public void addItemListener(IItemListener listener)
        {

        }

        public void removeItemListener(IItemListener listener)
        {

        }
        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return columnTypes[columnIndex];
        }
        #region Members
        private static int nextItemId;
        private string itemId;
        public ActionBase actionInstance;
        /// <summary>
        /// The array is never filled, so every column reports the enum's default value as its data
        /// type.
        /// </summary>
        private static QuickTableComparingType[] columnTypes = new QuickTableComparingType[6];
        /// <summary>
        /// Its length, six, is what ColumnCount returns, and its order sets the cell indices used
        /// by getValue, the event handlers and the styling code.
        /// </summary>
        public static ColumnParams[] columns = new ColumnParams[] 
		{
            new ColumnParams("ID", 25,ColumnAlignment.Left,false,true, false, false, false, 0,30,ColumnAlignment2.Left,true),
			new ColumnParams("State", 25,ColumnAlignment.Left,false,true, false, false, false, 0,30,ColumnAlignment2.Left,true),// 1 
			new ColumnParams("Name", 100,ColumnAlignment.Left,false,true, false, false, false, 0,30,ColumnAlignment2.Left,true),// 2
			new ColumnParams("Description", 100,ColumnAlignment.Left,false,true, false, false, false, 0,30,ColumnAlignment2.Left,true),// 3
			new ColumnParams("Edit", 25,ColumnAlignment.Left,false,true, false, false, false, 0,30,ColumnAlignment2.Left,true),// 4
			new ColumnParams("Remove", 25,ColumnAlignment.Left,false,true, false, false, false, 0,30,ColumnAlignment2.Left,true),// 5
        };
        #endregion
    }
}
