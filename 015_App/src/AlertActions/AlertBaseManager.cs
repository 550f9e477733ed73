/*
 * Shows a list of alerts as a user control: an add button and a caption label sit on top, and a
 * single-selection QuickTable whose rows are AlertRow items wrapping Alert objects sits below
 * them. Toggling, renaming and removing rows change the wrapped alerts in place and raise
 * ChangesOccurred. Adding asks the AlertCreationRequested subscriber for an alert and gives it a
 * numbered unique name. LoadAlerts replaces every row and selects the first one. GetAlerts hands
 * out clones, while SelectedAlert returns the live object, and ThemeChanged must run before rows
 * are styled so the remove icons exist.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using AccountSelection;
using Accounts;
using OrderEntry2;
using Resources;
using Core2;
using Instruments2;
using ITableItem2;
using QuickTableControls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Alert = OrderTypes.Alert;

namespace AlertActions
{
    /// <summary>
    /// Base class for work with alerts
    /// </summary>
	public partial class AlertBaseManager : UserControl, IWindowContent, ILocalizable
	{
		/// <summary>
		/// The setter keeps the untranslated key so Localize can translate it again later; only the
		/// translation is shown in the table header.
		/// </summary>
		public string HeaderTitle
		{
			get { return headerTitle; }
			set
			{
				headerTitle = value;
				this.alertsTable.HeaderText = Charting.Localization2.Translate(headerTitle);
			}
		}
		/// <summary>
		/// Stores the key and shows its translation; when it is left empty, Localize falls back to
		/// a default key.
		/// </summary>
		public string LabelText
		{
			get { return labelText; }
			set
			{
				labelText = value;
				this.alertsLabel.Text = Charting.Localization2.Translate(labelText);
			}
		}
		public string ButtonTooltip
		{
			get { return buttonTooltip; }
			set
			{
				buttonTooltip = value;
				butAddAlert.Tooltip = Charting.Localization2.Translate(buttonTooltip);
			}
		}
		public int AlertCount
		{
			get { return alertsTable.Rows.Count; }
		}

		/// <summary>
		/// Each alert is cloned, so a caller changing the returned list or its items does not touch
		/// the alerts held by the rows.
		/// </summary>
		public List<Alert> GetAlerts()
		{	
			List<Alert> result = new List<Alert>();
			for (int i = 0; i < alertsTable.Rows.Count; i++)
			{
				result.Add((Alert)((AlertRow)alertsTable.Rows[i].Item).alert.Clone());
			}
			return result;
		}

		/// <summary>
		/// Returns the alert object held by the first selected row, not a copy, so changes to it
		/// show up in the table; returns null when nothing is selected.
		/// </summary>
		public Alert SelectedAlert
        {
            get 
            {
                if (alertsTable.SelectedRows.Count == 0)
                {
                    return null;
                }
                return ((AlertRow)alertsTable.SelectedRows[0]).alert;
            }
        }

        /// <summary>
        /// Base constructor
        /// </summary>
		public AlertBaseManager()
		{
			InitializeComponent();
			//
			// Create table
			//
			alertsTable = new QuickTable();
			// An AlertRow with no alert is passed to bind the table to the AlertRow column layout
			// defined in columnParams.
			alertsTable.BindTable(new AlertRow(), null);
			alertsTable.AllowSorting = false;
			alertsTable.AllowColumnReorder = false;
			alertsTable.AllowColumnResize = false;
			alertsTable.HeaderVisible = false;
			alertsTable.AutoSizeColumns = true;
			alertsTable.ShowRowBorders = true;

			// Hides the ID (0) and Description (3) columns, leaving State (1), Name (2) and Remove
			// (4) visible; the handlers below rely on these indices.
			alertsTable.tableColumns[0].Visible = false;
			alertsTable.tableColumns[3].Visible = false;

			alertsTable.DisplayMode = TableSelectionMode.SingleRow;

			// Subscribe for events
			alertsTable.SelectionChanged += OnSelectionChanged;
			// Remove-button clicks arrive through AfterButtonItem and cell edits through
			// AfterEditItem; both lead to ChangesOccurred.
			alertsTable.AfterButtonItem += OnActionClick;
			alertsTable.AfterEditItem += OnBooleanCellMouseDown;

            alertsTable.Bounds = new Rectangle(0, 25, 210, 485);
            alertsTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			alertsTable.SendToBack();
			Controls.Add(alertsTable);
			//
			// Local and theme
			//
			Localize();
			ThemeChanged();
		}

        /// <summary>
        /// Handle edit of state and name cells
        /// </summary>
        private void OnBooleanCellMouseDown(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            // The State cell flips Enabled whatever value was passed in, then refreshes the row so
            // the new state is drawn.
            if (index == 1)   //  Enable\Disable
			{
				TableRow currentItem = ((AlertRow)item).Row;
                ((AlertRow)item).alert.Enabled = !((AlertRow)item).alert.Enabled;
                currentItem.RefreshColumns(item);
			}
            else if (index == 2)//  Rename alert
            {
				string newState = value.ToString();
				// TrimStart strips only spaces, so a name made only of spaces is rejected, but a
				// tab counts as content; the stored name keeps its original spacing.
				if (string.IsNullOrEmpty(newState.TrimStart(' ')))
				{
					AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("propertyScreen.AlertBaseManager.illegalName"), null);
					// Returning here skips OnAnyPropertyChanged, so a rejected rename raises no
					// change event.
					return;
				}
				((AlertRow)item).alert.Name = value.ToString();
				((AlertRow)item).Row.RefreshColumns(item);
			}
			OnAnyPropertyChanged();
        }

        /// <summary>
        /// Handle click event of last column cells
        /// </summary>
        private void OnActionClick(ITableItem item, int index)
        {
            // Only column 4, the Remove cell, deletes the row, found by its ItemId;
            // ChangesOccurred still fires for a click on any other column.
            if (index == 4)
			{
				alertsTable.RemoveRow(((AlertRow)item).ItemId);
			}
			OnAnyPropertyChanged();
        }

        /// <summary>
        /// Fires value changed event for owner control
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Forwards the table's selection event to the owner, using this control as the sender.
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        /// <summary>
        /// Fill table with given alerts
        /// </summary>
        public void LoadAlerts(List<Alert> alerts)
        {
            // Live updating stays on while the rows are rebuilt and is switched off at the end.
            alertsTable.IsLiveUpdating = true;
			alertsTable.ResetRows();
            
			SessionSettings sessionSettings = Charting.AppContext.Instance.GetSettings();
            // The alerts list must not be null; each alert is wrapped as given, not cloned.
            foreach (Alert alert in alerts)
            {   
                AlertRow row = new AlertRow(alert, sessionSettings);
                TableRow newItem = alertsTable.GetOrCreateRow(row);
                // GetOrCreateRow may return null, and only the rows it did create are styled.
                if (newItem != null)
                {
					SetRowParams(newItem);
				}
            }

			if (alertsTable.Rows.Count > 0)
			{
				alertsTable.SelectItem(alertsTable.Rows[0]);
			}
			alertsTable.IsLiveUpdating = false;
			// Raises SelectionChanged with null arguments even when the list is empty, so the
			// owner refreshes after a load; ChangesOccurred is not raised here.
			OnSelectionChanged(null, null);
		}

        /// <summary>
        /// Set visual properties of row
        /// </summary>
		private void SetRowParams(TableRow row)
		{
			// Styles the State and Name cells and sets up the Remove cell with the theme's current
			// icons; image_Default and image_Hover must already be loaded.
			row.Cells[1, true].Style = new CellStyle();
			row.Cells[1, true].Style.Kind = 4;
			row.Cells[1, true].IsEnabled = false;
			row.Cells[2, true].Style = new CellStyle();
			row.Cells[2, true].IsEnabled = false;
			row.Cells[4, true].Style = new CellStyle();
			row.Cells[4, true].Style.Kind = 174;
			row.Cells[4, true].IsEnabled = false;
			row.Cells[4, true].Style.Image = image_Default;
			row.Cells[4, true].Style.HoverImage = image_Hover;
		}

        /// <summary>
        /// Handle of theme change event
        /// </summary>
        public void ThemeChanged()
		{
			this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			
            alertsTable.ThemeChanged();
			butAddAlert.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
            image_Default = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            image_Hover = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);

			// Rows created earlier still hold the old theme's icons, so their Remove cells are
			// given the new ones; rows without an item are skipped.
			foreach (TableRow row in alertsTable.Rows)
			{
				if (row.Item != null)
				{
					row.Cells[4, true].Style.Image = image_Default;
					row.Cells[4, true].Style.HoverImage = image_Hover;
                }
            }
        }

        /// <summary>
        /// Creates new row with new alert in the table
        /// </summary>
        private void OnButAddClick(object sender, EventArgs e)
        {
            // With no subscriber nothing can be created, so the click is ignored.
            if (AlertCreationRequested == null)
            {
				return;
			}

            Alert alert = AlertCreationRequested();
            // A null result from the subscriber cancels the add without raising any event.
            if (alert == null)
            {
                return;
            }

            // Alert with same name shouldn't exist
            int index = 1;
            // Counts up from 1 until no row holds the name plus a space and the counter. For
            // example, "Alert" with rows "Alert 1" and "Alert 2" becomes "Alert 3". A suffix is
            // always added, even when the bare name is free.
            while (alertsTable.Rows.FindIndex(delegate (TableRow m) { return ((AlertRow)m.Item).alert.Name == alert.Name + " " + index.ToString(); }) != -1)
			{
				index++;
			}
			alert.Name = alert.Name + " " + index.ToString();

            AlertRow row = new AlertRow(alert, Charting.AppContext.Instance.GetSettings());

            TableRow newItem = alertsTable.GetOrCreateRow(row);
            if (newItem != null)
            {
				SetRowParams(newItem);
                // The new row becomes the only selected row, which raises selection handling for
                // the owner.
                alertsTable.ClearSelectedItems();
                alertsTable.SelectItem(newItem);
                alertsTable.RefreshOnUiThread();
            }
			// Fires even when GetOrCreateRow returned null.
			OnAnyPropertyChanged();
		}

		/// <summary>
		/// Fires on any value changed in form
		/// </summary>
		private void OnAnyPropertyChanged()
		{
			if (ChangesOccurred != null)
			{
				ChangesOccurred();
			}
		}

		/// <summary>
		/// Event fires if user creates the new alert
		/// </summary>
        public event AlertCreationHandler AlertCreationRequested;

        /// <summary>
        /// Event fires after selection of item was changed
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Event fires after any information changed
        /// </summary>
        public event RefreshHandler ChangesOccurred;

		public void Localize()
		{
            // Both the tooltip and the label fall back to default keys when no custom key was set;
            // the header text is changed only when headerTitle is set.
            if (!string.IsNullOrEmpty(buttonTooltip))
            {
				butAddAlert.Tooltip = Charting.Localization2.Translate(buttonTooltip);
            }
            else
            {
				butAddAlert.Tooltip = Charting.Localization2.Translate("propertyScreen.alerts.AddAlerts.tooltip");
            }
            if (!string.IsNullOrEmpty(headerTitle))
            {
				alertsTable.HeaderText = Charting.Localization2.Translate(headerTitle);
            }
            if (!string.IsNullOrEmpty(labelText))
            {
				alertsLabel.Text = Charting.Localization2.Translate(labelText);
            }
            else
            {
				alertsLabel.Text = Charting.Localization2.Translate("propertyScreen.alerts.Alerts");
            }
        }

		/// <summary>
		/// Disposes the designer component container, if one exists, before the base control cleans
		/// up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the 45-pixel add button at the left and the label beside it at x 47, 163 pixels
		/// wide. Together they span the same 210 pixels as the table placed below at y 25.
		/// </summary>
		private void InitializeComponent()
		{
			butAddAlert = new AdvancedButton();
			alertsLabel = new AdvancedLabel();
			((System.ComponentModel.ISupportInitialize)butAddAlert).BeginInit();
			this.SuspendLayout();
			//
			// butAddAlert
			//
			butAddAlert.AccessibleRole = AccessibleRole.PushButton;
			butAddAlert.Checked = false;
			butAddAlert.Cursor = Cursors.Default;
			butAddAlert.Image = null;
			butAddAlert.ImageAlign = ContentAlignment.MiddleCenter;
			butAddAlert.Location = new Point(0, 0);
			butAddAlert.MinimumDropDownSize = new Size(0, 0);
			butAddAlert.Name = "butAddOrder";
			butAddAlert.Size = new Size(45, 21);
			butAddAlert.TabIndex = 112;
			butAddAlert.Style = AdvancedButtonStyle.Standard;
			butAddAlert.Tooltip = null;
			butAddAlert.Click += OnButAddClick;
			//
			// alertsLabel
			//
			alertsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			alertsLabel.CustomBackColor = Color.Empty;
			alertsLabel.CustomForeColor = Color.Empty;
			alertsLabel.Location = new Point(47, 0);
			alertsLabel.Name = "alertsLabel";
			alertsLabel.Size = new Size(163, 21);
			alertsLabel.TabIndex = 113;
			alertsLabel.TextAlign = ContentAlignment.MiddleCenter;
			alertsLabel.TextAlignment = StringAlignment.Center;
			alertsLabel.TextLineAlignment = StringAlignment.Center;
			//
			// AlertBaseManager
			//
			this.AutoScaleMode = AutoScaleMode.None;
			this.Controls.Add(alertsLabel);
			this.Controls.Add(butAddAlert);
			this.Name = "AlertBaseManager";
			this.Size = new Size(210, 477);
			((System.ComponentModel.ISupportInitialize)butAddAlert).EndInit();
			this.ResumeLayout(false);
		}
	}

    /// <summary>
    /// Single row information about alert
    /// </summary>
	public partial class AlertRow : TableItemBase, ITableItem
	{
		/// <summary>
		/// RemoveRow in the manager uses this id as the key that identifies the row to remove.
		/// </summary>
		public string ItemId
		{
			get { return itemId; }
		}
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public AlertRow() : base(null)
		{
        }

		/// <summary>
		/// Constructor with params
		/// </summary>
		public AlertRow(Alert alertBase, SessionSettings sessionSettings) : base(sessionSettings)
		{
			// The shared counter gives each constructed row a different id; rows made with the
			// default constructor keep a null id and a null alert.
			itemId = (itemCounter++).ToString();
			alert = alertBase;
		}

		/// <summary>
		/// Handle for change event
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
		}
        /// <summary>
        /// Handle for remove event
        /// </summary>
        public void removeItemListener(IItemListener listener)
        {
        }
		/// <summary>
		/// Return all cells count in row
		/// </summary>
		public int ColumnCount()
		{
			// Always 5, one entry per column in columnParams.
			return columnParams.Length;
		}

		/// <summary>
		/// Return value of internal column
		/// </summary>
		public object getValue(int column)
		{
            try
            {
                // Column 1 returns the Enabled bool and column 2 the name; column 3 is a fixed
                // string for the hidden Description column, and column 4 is empty because the cell
                // shows an image.
                switch (column)
                {
                    case 0:
                        return this.itemId;
                    case 1:
                        return this.alert.Enabled;
                    case 2:
                        return this.alert.Name;
                    case 3:
                        return "ds";
                    case 4:
                        return "";
                    default:
                        return "";
                }
            }
            catch (Exception e)
            {
                // On a row with no alert, columns 1 and 2 throw; the exception is logged and an
                // empty string is shown instead.
                Utils.LogException(e);
                return "";
            }
        }

        /// <summary>
        /// Return value (label) of table cell
        /// </summary>
		public virtual string getColumnLabel(int column, out object o)
		{
			o = getValue(column);
			// Gives the raw value through o and its text as the label, so a null value becomes an
			// empty label.
			return o == null ? "" : o.ToString();
		}

        /// <summary>
        /// Get all params of columns
        /// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			// There is no range check, so an index outside 0 to 4 throws.
			return columnParams[i];
		}

        /// <summary>
        /// Get data type of column
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return dataTypes[columnIndex];
        }

        /// <summary>
        /// Data types of alert columns
        /// </summary>
		private static QuickTableComparingType[] dataTypes = new QuickTableComparingType[5];

        /// <summary>
        /// Params of alert columns
        /// </summary>
		private static ColumnParams[] columnParams = new ColumnParams[]
        {
            new ColumnParams("ID", 25, ColumnAlignment.ALIGN_LEFT, false, true, false, false, false, 0, 30, ColumnAlignment2.WT_STRING, true),
            new ColumnParams("State", 25, ColumnAlignment.ALIGN_LEFT, false, true, false, false, false, 0, 30, ColumnAlignment2.WT_STRING, true),
            new ColumnParams("Name", 100, ColumnAlignment.ALIGN_LEFT, false, true, false, false, false, 0, 30, ColumnAlignment2.WT_STRING, true),
            new ColumnParams("Description", 100, ColumnAlignment.ALIGN_LEFT, false, true, false, false, false, 0, 30, ColumnAlignment2.WT_STRING, true),
            new ColumnParams("Remove", 25, ColumnAlignment.ALIGN_LEFT, false, true, false, false, false, 0, 30, ColumnAlignment2.WT_STRING, true),
        };
	}
}
