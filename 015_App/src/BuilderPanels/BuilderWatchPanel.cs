/*
 * Shows a grid of watched variable names with their current values from the paused script's
 * debugger. The user can add, edit, delete, clear or drag in names, and type new values back into
 * the debugger. Names arrive through editing, drag-and-drop, AddWatch, saved settings or the
 * runner's Paused event. Each name goes to RequestRowUpdate, which pushes a WatchItem onto a
 * lazily created WatchRefreshQueue; its ProcessWatchItem reads the value from Session and applies
 * it on the grid's thread through ApplyRowValue and SetRowValue. The updatingValue flag marks
 * value writes made by the panel itself, so OnCellValueChanged does not send them back to the
 * debugger. Rows added automatically on a pause are recorded in autoAddedVariables and removed
 * again when the runner finishes.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using System.Windows.Forms;
using System.Drawing;

namespace BuilderPanels
{
	[Controls2.ScreenName("WatchPanel")]
	public partial class BuilderWatchPanel : App.Panels.ApplicationPanelBase, ILocalizable, AccountSelection.IKeyPanel
	{
		/// <summary>
		/// The back tester's debugger, which holds the paused script's values: read on every use;
		/// may be null when there is no back tester.
		/// </summary>
		private Optimization.RuntimeValueEvaluator Session
		{
			get
			{
				return Builder.BuilderManager.Instance.Tester?.DebugControllerAccess;
			}
		}

		/// <summary>
		/// Order matters here: InitializeDataGrid creates dataGrid and the name and value columns
		/// that the later grid settings use, and the menu items must exist before Localize sets
		/// their text.
		/// </summary>
		internal BuilderWatchPanel(Charting.AppContext application) : base(application)
		{
			autoAddedVariables = new List<string>();

			InitializeDataGrid();
			SupportsLinking = false;
			SetSizeLimited(600, 409);
			PositionOnOwner();

			// Without a runner, no Paused or Finished handlers are attached, so no rows are added
			// automatically on a pause and none are removed at the end of a run.
			if (Builder.BuilderManager.Instance != null && Builder.BuilderManager.Instance.Runner != null)
			{
				Builder.BuilderManager.Instance.Runner.Paused += new Optimization.RunnerPausedHandler(OnRunnerPaused);
				Builder.BuilderManager.Instance.Runner.Finished += new System.EventHandler(OnRunnerFinished);
			}

			autoAddedVariables = new List<string>();
			((ToolStripDropDown)PopupMenu).Opening += new System.ComponentModel.CancelEventHandler(OnMenuOpening);
			addMenuItem = new ToolStripMenuItem();
			addMenuItem.Click += new System.EventHandler(OnAddClick);
			deleteMenuItem = new ToolStripMenuItem();
			// The Delete key reaches deletion only through this shortcut, because
			// InitializeDataGrid turns off the grid's own Delete handling (AllowDeleteKey =
			// false).
			deleteMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
			deleteMenuItem.Click += new System.EventHandler(OnDeleteClick);
			clearMenuItem = new ToolStripMenuItem();
			clearMenuItem.Click += new System.EventHandler(OnClearClick);
			((ToolStrip)PopupMenu).Items.AddRange(new ToolStripItem[] { addMenuItem, deleteMenuItem, new System.Windows.Forms.ToolStripSeparator(), clearMenuItem });
			addBottomMenu();
			dataGrid.NewRowRequested += new AccountSelection.GroupedDataGridView.NewRowRequestedHandler(OnNewRowRequested);
			dataGrid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(OnCellEndEdit);
			// This runs after InitializeDataGrid, so it replaces the horizontal-only scroll bar
			// setting made there.
			dataGrid.ScrollBars = ScrollBars.Vertical;
			dataGrid.AllowUserToResizeRows = false;
			dataGrid.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
			dataGrid.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(OnRowsAdded);
			dataGrid.CellButtonClicked += new AccountSelection.GroupedDataGridView.CellButtonClickHandler(OnCellButtonClicked);
			// Together with WrapMode True on the default cell style, each row's height follows its
			// wrapped text, so long values show on several lines.
			dataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
			dataGrid.EnableHeadersVisualStyles = false;
			dataGrid.ApplyThemeColors();

			// This is the third column (index 2), with one View cell per row; SetupViewCell,
			// ApplyRowValue and OnCellButtonClicked all address it by that index.
			AccountSelection.GroupableColumn viewColumn = new AccountSelection.GroupableColumn();
			viewColumn.HeaderText = Charting.Localization2.Translate("builder.watchform.Full");
			dataGrid.Columns.Add(viewColumn);
			viewColumn.Width = 50;
			viewColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			viewColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;

			// A row that exists before the view column is added gets its View cell set up here.
			if (dataGrid.Rows.Count > 0)
			{
				SetupViewCell(dataGrid.Rows[0]);
			}

			Localize();
			HelpTopic = "watchPanel.helpIndex";
			ShowSymbolSelector = false;
			ShowAccountSelector = false;
		}

		/// <summary>
		/// The View cell's Tag holds the raw value object stored by ApplyRowValue. Nothing opens
		/// when no object was stored or the row has no name.
		/// </summary>
		private void OnCellButtonClicked(int columnIndex, int rowIndex)
		{
			System.Windows.Forms.DataGridViewCell cell = dataGrid.Rows[rowIndex].Cells[columnIndex];

			if (cell.Tag != null && dataGrid.Rows[rowIndex].Cells[0].Value != null)
			{
				DebugVisualization.DebugVisualizerForm.ShowVisualizer(cell.Tag, dataGrid.Rows[rowIndex].Cells[0].Value.ToString());
			}
		}

		/// <summary>
		/// Gives the row at e.RowIndex its View cell as soon as it enters the grid.
		/// </summary>
		private void OnRowsAdded(object sender, System.Windows.Forms.DataGridViewRowsAddedEventArgs e)
		{
			System.Windows.Forms.DataGridViewRow row = dataGrid.Rows[e.RowIndex];
			if (row != null)
			{
				SetupViewCell(row);
			}

		}

		/// <summary>
		/// Replaces the default cell in column 2 with a read-only, centered PlainCell that shows
		/// the translated "View" text. ApplyRowValue later sets its ReadOnly according to whether a
		/// raw value exists.
		/// </summary>
		private void SetupViewCell(System.Windows.Forms.DataGridViewRow row)
		{
			row.Cells[2] = new AccountSelection.PlainCell();
			((AccountSelection.PlainCell)row.Cells[2]).FlatStyle = System.Windows.Forms.FlatStyle.Standard;
			((AccountSelection.PlainCell)row.Cells[2]).Style.BackColor = System.Drawing.Color.Empty;
			((AccountSelection.PlainCell)row.Cells[2]).Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			((AccountSelection.PlainCell)row.Cells[2]).ReadOnly = true;
			row.Cells[2].Value = Charting.Localization2.Translate("builder.View");
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (dataGrid != null)
			{
				dataGrid.ApplyThemeColors();
			}
			// With updateColor true, each value that differs from the text the grid showed before
			// is painted red after it is re-evaluated.
			RefreshAll(true);
			this.Refresh();
		}


		/// <summary>
		/// A cell left empty after editing removes its whole watch row. The new-entry row is
		/// skipped, since DataGridView does not allow removing it.
		/// </summary>
		private void OnCellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (dataGrid[e.ColumnIndex, e.RowIndex].Value == null || dataGrid[e.ColumnIndex, e.RowIndex].Value.ToString() == "")
			{
				if (!dataGrid.Rows[e.RowIndex].IsNewRow)
				{
					dataGrid.Rows.Remove(dataGrid.Rows[e.RowIndex]);
				}
			}
		}

		/// <summary>
		/// With EditMode set to EditProgrammatically, editing has to be started explicitly, so the
		/// name cell of the new-entry row is made current and opened here.
		/// </summary>
		private int OnNewRowRequested()
		{
			dataGrid.CurrentCell = dataGrid.Rows[dataGrid.NewRowIndex].Cells[0];
			dataGrid.BeginEdit(true);
			return -1;
		}

		public override string PanelHeader
		{
			get
			{
				return Charting.Localization2.Translate("builder.watchform.caption");
			}
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			this.Refresh();
		}

		/// <summary>
		/// Detaches the handlers attached in the constructor and InitializeDataGrid, using the same
		/// null guards. Until this runs, the runner's events keep a reference to this panel.
		/// </summary>
		public override void destroy()
		{

			if (Builder.BuilderManager.Instance != null && Builder.BuilderManager.Instance.Runner != null)
			{
				Builder.BuilderManager.Instance.Runner.Paused -= new Optimization.RunnerPausedHandler(OnRunnerPaused);
				Builder.BuilderManager.Instance.Runner.Finished -= new System.EventHandler(OnRunnerFinished);
			}
			if (PopupMenu != null)
			{
				((ToolStripDropDown)PopupMenu).Opening -= new System.ComponentModel.CancelEventHandler(OnMenuOpening);
			}
			if (addMenuItem != null)
			{
				addMenuItem.Click -= new System.EventHandler(OnAddClick);
			}
			if (deleteMenuItem != null)
			{
				deleteMenuItem.Click -= new System.EventHandler(OnDeleteClick);
			}
			if (clearMenuItem != null)
			{
				clearMenuItem.Click -= new System.EventHandler(OnClearClick);
			}
			if (dataGrid != null)
			{
				dataGrid.CellButtonClicked -= new AccountSelection.GroupedDataGridView.CellButtonClickHandler(OnCellButtonClicked);
				dataGrid.RowsAdded -= new System.Windows.Forms.DataGridViewRowsAddedEventHandler(OnRowsAdded);
				dataGrid.NewRowRequested -= new AccountSelection.GroupedDataGridView.NewRowRequestedHandler(OnNewRowRequested);
				dataGrid.CellValueChanged -= new System.Windows.Forms.DataGridViewCellEventHandler(OnCellValueChanged);
				dataGrid.CellEndEdit -= new System.Windows.Forms.DataGridViewCellEventHandler(OnCellEndEdit);
				dataGrid.DragEnter -= new System.Windows.Forms.DragEventHandler(OnGridDragEnter);
				dataGrid.DragDrop -= new System.Windows.Forms.DragEventHandler(OnGridDragDrop);
			}

			base.destroy();
		}

		/// <summary>
		/// Also serves as PanelName for the key-panel interface.
		/// </summary>
		public override string ToString()
		{
			return "BUILDERWATCHPANEL";
		}

		/// <summary>
		/// Replaces the translation keys that InitializeDataGrid put in the column headers with the
		/// translated texts, and names the menu items.
		/// </summary>
		public void Localize()
		{
			UpdatePanelName();
			nameColumn.HeaderText = Charting.Localization2.Translate("builder.watchform.name");
			valueColumn.HeaderText = Charting.Localization2.Translate("builder.watchform.value");
			addMenuItem.Text = Charting.Localization2.Translate("builder.watchform.add");
			deleteMenuItem.Text = Charting.Localization2.Translate("builder.watchform.delete");
			clearMenuItem.Text = Charting.Localization2.Translate("builder.watchform.clear");
		}

		public override System.Xml.XmlElement XmlSettings
		{
			get
			{
				System.Xml.XmlElement element = base.XmlSettings;
				// Writes one "variable" element per watched name, in grid order; only names are
				// saved, not values.
				for (int i = 0; i < SavedVariables.Length; i++)
				{
					System.Xml.XmlElement row = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("variable");
					row.InnerText = SavedVariables[i];
					element.AppendChild(row);
				}
				return element;
			}
			set
			{
				// Each restored name gets NullText as its value until a later RefreshAll evaluates
				// it. Child elements with other names are left to base.XmlSettings.
				foreach (System.Xml.XmlElement row in value.ChildNodes)
				{
					if (row.Name == "variable")
					{
						AddWatchRow(row.InnerText, NullText);
					}
				}
				base.XmlSettings = value;
			}
		}

		/// <summary>
		/// Designer-style setup of the grid and its name and value columns. The constructor adjusts
		/// several of these settings afterwards and adds the View column.
		/// </summary>
		private void InitializeDataGrid()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			this.dataGrid = new AccountSelection.GroupedDataGridView();
			this.nameColumn = new AccountSelection.GroupableColumn();
			this.valueColumn = new AccountSelection.GroupableColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid
			// 
			this.dataGrid.FilterButtonsVisible = false;
			this.dataGrid.AllowDrop = true;
			this.dataGrid.AllowNewRowEntry = true;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			this.dataGrid.AutoShrinkColumns = true;
			this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGrid.BackgroundColor = System.Drawing.Color.White;
			this.dataGrid.UseDoubleBuffering = true;
			this.dataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle2.BackColor = System.Drawing.Color.WhiteSmoke;
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
			this.dataGrid.ColumnHeadersHeight = 18;
			this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.dataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.valueColumn});
			this.dataGrid.AllowCollapse = false;
			this.dataGrid.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.dataGrid.PanelBackColor = System.Drawing.Color.FromArgb(240, 240, 240);
			this.dataGrid.PanelForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
			this.dataGrid.AllowDeleteKey = false;
			this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			// Editing starts only through explicit BeginEdit calls: OnNewRowRequested, OnAddClick
			// and F2 in Panel_KeyUp.
			this.dataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGrid.AllowRowEdit = true;
			this.dataGrid.GridColor = System.Drawing.Color.LightGray;
			this.dataGrid.TotalRowHidden = false;
			this.dataGrid.Location = new System.Drawing.Point(0, 0);
			this.dataGrid.MultiSelect = false;
			this.dataGrid.Name = "advancedDataGridView1";
			this.dataGrid.NotifyComboChanges = true;
			this.dataGrid.NotifyNumericChanges = true;
			this.dataGrid.PrintTitle = null;
			this.dataGrid.RowHeadersVisible = false;
			this.dataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
			this.dataGrid.ScrollBothDirections = false;
			this.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGrid.ShowGrid = true;
			this.dataGrid.ShowTotalRow = false;
			this.dataGrid.Size = new System.Drawing.Size(292, 273);
			this.dataGrid.TabIndex = 1;
			this.dataGrid.ValueDownBackColor = System.Drawing.Color.FromArgb(255, 170, 170);
			this.dataGrid.ValueDownForeColor = System.Drawing.Color.Black;
			this.dataGrid.ValueNoChangeForeColor = System.Drawing.Color.Black;
			this.dataGrid.ValueUpBackColor = System.Drawing.Color.FromArgb(192, 255, 192);
			this.dataGrid.ValueUpForeColor = System.Drawing.Color.Black;
			// Handlers attached here are detached in destroy.
			this.dataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnCellValueChanged);
			this.dataGrid.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnGridDragEnter);
			this.dataGrid.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnGridDragDrop);
			// 
			// column1
			// 
			this.nameColumn.AllowGrouping = true;
			this.nameColumn.BarSource = AccountSelection.BarType.NotSet;
			this.nameColumn.FormulaPrecision = 0;
			this.nameColumn.ManualMaximum = 0d;
			this.nameColumn.ColouringMode = com.TalnoNor.Trading.gui.element.ColouringModes.None;
			dataGridViewCellStyle3.Format = "N2";
			this.nameColumn.DefaultCellStyle = dataGridViewCellStyle3;
			// The fill weights 91.37 and 108.63 add up to 200, so the filled width splits about
			// 46% for names and 54% for values. The View column, with AutoSizeMode None, takes no
			// part in the fill.
			this.nameColumn.FillWeight = 91.37056F;
			this.nameColumn.ShowTotal = false;
			this.nameColumn.HeaderText = "builder.watchform.name";
			this.nameColumn.IsKey = false;
			this.nameColumn.Name = "NameColumn";
			this.nameColumn.Filterable = false;
			this.nameColumn.LinkColor = System.Drawing.Color.FromArgb(0, 0, 192);
			this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.nameColumn.SortRule = AccountSelection.ColumnAlignment.NotSet;
			this.nameColumn.TotalAlignment = System.Windows.Forms.DataGridViewContentAlignment.NotSet;
			this.nameColumn.TotalBackColor = System.Drawing.Color.Empty;
			this.nameColumn.TotalFormat = null;
			this.nameColumn.TotalForeColor = System.Drawing.Color.Empty;
			this.nameColumn.TotalText = null;
			this.nameColumn.TotalType = AccountSelection.TotalAggregation.None;
			this.nameColumn.Hideable = false;
			this.nameColumn.DisplayMode = AccountSelection.ViewMode.Default;
            // 
            // column2
            // 
            this.valueColumn.AllowGrouping = true;
            this.valueColumn.BarSource = AccountSelection.BarType.NotSet;
            this.valueColumn.FormulaPrecision = 0;
            this.valueColumn.ManualMaximum = 0d;
            this.valueColumn.ColouringMode = com.TalnoNor.Trading.gui.element.ColouringModes.None;
            dataGridViewCellStyle4.Format = "N2";
            this.valueColumn.DefaultCellStyle = dataGridViewCellStyle4;
            this.valueColumn.FillWeight = 108.6294F;
            this.valueColumn.ShowTotal = false;
            this.valueColumn.HeaderText = "builder.watchform.value";
            this.valueColumn.IsKey = false;
            this.valueColumn.Name = "ValueColumn";
            this.valueColumn.Filterable = false;
            this.valueColumn.LinkColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.valueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.valueColumn.SortRule = AccountSelection.ColumnAlignment.NotSet;
            this.valueColumn.TotalAlignment = System.Windows.Forms.DataGridViewContentAlignment.NotSet;
            this.valueColumn.TotalBackColor = System.Drawing.Color.Empty;
            this.valueColumn.TotalFormat = null;
            this.valueColumn.TotalForeColor = System.Drawing.Color.Empty;
            this.valueColumn.TotalText = null;
            this.valueColumn.TotalType = AccountSelection.TotalAggregation.None;
            this.valueColumn.Hideable = false;
            this.valueColumn.DisplayMode = AccountSelection.ViewMode.Default;
			// 
			// WatchPanel
			// 
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.dataGrid);
			this.Name = "WatchPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.ResumeLayout(false);

		}

		public override void populate()
		{
			base.populate();
			// Re-evaluates every row without red highlighting.
			RefreshAll(false);
		}

		/// <summary>
		/// Returns null both when nothing is selected and when the new-entry row is selected, so
		/// Delete never targets that row.
		/// </summary>
		private DataGridViewRow SelectedRow
		{
			get
			{
				if (dataGrid.SelectedRows != null && dataGrid.SelectedRows.Count > 0)
				{
					DataGridViewRow row = dataGrid.SelectedRows[0];
					if (!row.IsNewRow)
					{
						return row;
					}
					return null;
				}
				return null;
			}
		}

		private string[] SavedVariables
		{
			get
			{
				// Expects the last data row to be the new-entry row: with DataRowCount 4, only
				// rows 0 to 2 are saved. Every name cell in that range must hold a value.
				System.String[] res = new System.String[dataGrid.DataRowCount - 1];
				for (int i = 0; i < dataGrid.DataRowCount - 1; i++)
				{
					res[i] = dataGrid.Rows[i].Cells[0].Value.ToString();
				}
				return res;
			}

		}

		/// <summary>
		/// updatingValue stays set around AddRow, so the value written into column 1 is not passed
		/// to the debugger. The returned row is the new-entry row, whose value cell is made
		/// read-only; callers reach the added row as its Index - 1.
		/// </summary>
		private System.Windows.Forms.DataGridViewRow AddWatchRow(System.String name, System.String value)
		{
			updatingValue = true;
			dataGrid.AddRow(new System.Object[] { name, value });
			updatingValue = false;

			DataGridViewRow row = dataGrid.Rows[dataGrid.NewRowIndex];
			row.Cells[1].ReadOnly = true;
			return row;
		}

		private void OnMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			deleteMenuItem.Enabled = SelectedRow != null;
			// Rows.Count includes the new-entry row, so Clear is enabled only when at least one
			// real watch row exists.
			clearMenuItem.Enabled = dataGrid.Rows.Count > 1;
		}

		private void OnAddClick(object sender, System.EventArgs e)
		{
			// Only when a new-entry row exists and SelectNewRow succeeds is its name cell opened
			// for editing.
			if (dataGrid.NewRowIndex > -1 && dataGrid.SelectNewRow())
			{
				DataGridViewRow row = dataGrid.Rows[dataGrid.NewRowIndex];
				dataGrid.CurrentCell = row.Cells[0];
				dataGrid.BeginEdit(false);
			}
		}

		private void OnDeleteClick(object sender, System.EventArgs e)
		{
			if (SelectedRow != null)
			{
				dataGrid.Rows.Remove(SelectedRow);
			}
		}

		private void OnClearClick(object sender, System.EventArgs e)
		{
			// The new-entry row must survive, so removal stops one row earlier. Example:
			// DataRowCount 4 with a new-entry row gives i = 2, which removes rows 2, 1 and 0 and
			// leaves only the new-entry row.
			int i = dataGrid.NewRowIndex > -1 ? 2 : 1;
			while (dataGrid.DataRowCount >= i)
			{
				dataGrid.Rows.RemoveAt(dataGrid.DataRowCount - i);
			}
		}
		
		private void OnGridDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only string data is accepted; it is taken as the name of the variable to watch.
			e.Effect = e.Data.GetDataPresent(typeof(System.String)) ? DragDropEffects.Move : DragDropEffects.None;
		}

		private void OnGridDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(System.String)))
			{
				System.String data = (System.String)e.Data.GetData(typeof(System.String));
				DataGridViewRow row = AddWatchRow(data, NullText);
				if (row != null)
				{
					// Index - 1 is the row AddWatchRow just added above the new-entry row.
					// updateColor is false, so its first value is not painted red.
					RequestRowUpdate(row.Index - 1, false);
				}
			}
		}

        /// <summary>
        /// Public route for adding a watch by name; it works like a drop and queues the new row for
        /// evaluation right away.
        /// </summary>
        public void AddWatch(string toWatchStr)
        {
            DataGridViewRow row = AddWatchRow(toWatchStr, NullText);
            if (row != null)
            {
                RequestRowUpdate(row.Index - 1, false);
            }
        }

		private void OnCellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == 0)
			{
				// A renamed or newly named row is re-evaluated under its new name.
				RequestRowUpdate(e.RowIndex, false);
			}
			else if (e.ColumnIndex == 1)
			{
				// Reacts only to user edits. Writes made by AddWatchRow and SetRowValue set
				// updatingValue and are ignored here.
				if (e.RowIndex >= 0 && e.RowIndex < dataGrid.Rows.Count && !updatingValue)
				{
					DataGridViewRow row = dataGrid.Rows[e.RowIndex];
					if (row.Cells[0].Value != null && row.Cells[1].Value != null)
					{
						System.String name = row.Cells[0].Value.ToString();
						System.String value = row.Cells[1].Value.ToString();

						var session = Session;
						if (session != null)
						{
							session.SetRuntimeValue(name, value);
						}
						// Every row is refreshed, so all watched values match the debugger's state
						// after the assignment.
						RefreshAll(false);
					}
				}
			}
		}

		private System.String NullText
		{
			get
			{
				// The translated "null" text wrapped in angle brackets; SetRowValue compares
				// against it to detect values that have none.
				return "<" + Charting.Localization2.Translate("builder.watchform.null") + ">";
			}
		}

		private void SetRowValue(System.Windows.Forms.DataGridViewRow row, System.String value, bool updateColor, bool allowRewrite)
		{
			// The values are compared as text, so a cell showing "1.5" and a new value "1.50"
			// count as changed.
			bool valueChanged = (row.Cells[1].Value == null) || !row.Cells[1].Value.ToString().Equals(value);
			if (valueChanged)
			{
				// A NullText result overwrites the cell only when the cell is empty or
				// allowRewrite is set (no raw value came back). Otherwise the previous text stays
				// visible, although the row still turns gray below.
				if (!(value == NullText) || row.Cells[1].Value == null || allowRewrite)
				{
					updatingValue = true;
					row.Cells[1].Value = value;
					updatingValue = false;
				}
			}

			if (value == null || value == NullText)
			{
				row.DefaultCellStyle.ForeColor = System.Drawing.Color.Gray;
			}
			else
			{
				// A changed value is shown in red only when the caller asked for highlighting;
				// otherwise the theme's content color is used.
				row.DefaultCellStyle.ForeColor = valueChanged && updateColor ?
					System.Drawing.Color.Red : AppContext2.Instance.ThemeColors.Colors.ContentColor;
			}
		}

		private void RequestRowUpdate(int rowIndex, bool updateColor)
		{
			// Indexes out of range and the new-entry row are ignored, so RefreshAll can pass every
			// index.
			if (rowIndex >= 0 && rowIndex < dataGrid.DataRowCount && rowIndex != dataGrid.NewRowIndex)
			{
				DataGridViewRow row = dataGrid.Rows[rowIndex];
				System.String name = row.Cells[0].Value != null ? row.Cells[0].Value.ToString() : "";
				// The queue is created on first use and wired to ProcessWatchItem.
				if (refreshQueue == null)
				{
					refreshQueue = new WatchRefreshQueue();
					refreshQueue.Process += new Utilities.StreamHandler<WatchItem>(ProcessWatchItem);
				}
				// Push does nothing when an item in its udh collection already refers to this row,
				// so a burst of refreshes queues each row only once.
				refreshQueue.Push(new WatchItem(row, name, updateColor));
			}
		}

		/// <summary>
		/// This may run on a thread other than the grid's. The value is read there, and the grid
		/// update is passed to the grid's thread through BeginInvoke.
		/// </summary>
		private void ProcessWatchItem(WatchItem data)
		{
			var rawData = data;
			var variableCallback = Session;
			// Without a debugger the row keeps its current text and colors.
			if (variableCallback == null) return;
			
			System.Boolean is_readonly;
			System.Object realValue = null;
			
			System.String evaluatedValue = variableCallback.GetRuntimeValue(rawData.Name, true, out is_readonly, true, out realValue);
			// When the debugger returns no text, the placeholder NullText is shown.
			System.String newValue = evaluatedValue != null ? evaluatedValue : NullText;

			if (dataGrid.InvokeRequired)
			{
				dataGrid.BeginInvoke((MethodInvoker)delegate
				{ ApplyRowValue(rawData.Row, is_readonly, newValue, realValue, rawData.UpdateColor); });
			}
			else
			{
				ApplyRowValue(rawData.Row, is_readonly, newValue, realValue, rawData.UpdateColor);
			}
		}

		private void ApplyRowValue(DataGridViewRow row, System.Boolean isReadOnly, System.String newValue, System.Object realValue, System.Boolean updateColor)
		{
			// The debugger decides whether the value cell can be edited. The raw value goes into
			// the View cell's Tag, and that cell becomes read-only when there is no raw value.
			row.Cells[1].ReadOnly = isReadOnly;
			row.Cells[2].Tag = realValue;
			row.Cells[2].ReadOnly = (realValue == null);
			SetRowValue(row, newValue, updateColor, realValue == null);
		}

		private void RefreshAll(bool updateColor)
		{
			if (dataGrid != null)
			{
				// Queues rows 0 to DataRowCount - 1; RequestRowUpdate skips the new-entry row.
				for (int i = 0; i < dataGrid.DataRowCount; i++)
				{
					RequestRowUpdate(i, updateColor);
				}
			}
		}

		/// <summary>
		/// Collects the names already watched; OnRunnerPaused uses them so it does not add a
		/// variable twice.
		/// </summary>
		private System.Collections.Generic.List<System.String> GetVariableNames()
		{
			System.Collections.Generic.List<System.String> res = new System.Collections.Generic.List<System.String>(dataGrid.DataRowCount);
			for (int i = 0; i < dataGrid.DataRowCount; i++)
			{
				System.Object value = dataGrid.Rows[i].Cells[0].Value;
				if (value != null)
				{
					res.Add(value.ToString());
				}
			}
			return res;
		}

		private void OnRunnerPaused(Optimization.ScriptRunner sender, Optimization.ModuleLocation eea)
		{
			if (dataGrid.InvokeRequired)
			{
				// When raised on another thread, the same call is posted to the grid's thread with
				// the same arguments.
				dataGrid.BeginInvoke(new Optimization.RunnerPausedHandler(OnRunnerPaused), new System.Object[] { sender, eea });
			}
			else
			{
				// When the builder setting is on, every runtime variable not yet watched gets its
				// own row, filled with the value the debugger reported. The row is also recorded
				// for removal when the run finishes.
				if (Builder.BuilderManager.Instance.BuilderSettings.AddScriptDataToWatch)
				{
					System.Collections.Generic.List<System.String> namesToFilter = GetVariableNames();

					System.Collections.Generic.Dictionary<System.String, System.String> vals = Session.GetRuntimeValues();

					foreach (String key in vals.Keys)
					{
						if (!namesToFilter.Contains(key))
						{
							AddWatchRow(key, vals[key]);
							autoAddedVariables.Add(key);
						}
					}
				}
				// With updateColor true, each value that differs from the previous pause is marked
				// in red.
				RefreshAll(true);
			}
		}

		private void OnRunnerFinished(System.Object sender, System.EventArgs e)
		{
			if (dataGrid.InvokeRequired)
			{
				dataGrid.BeginInvoke(new System.EventHandler(OnRunnerFinished), new System.Object[] { sender, e });
			}
			else
			{
				// The loop ends early once all auto-added names are removed. The i-- makes it
				// check again the index that the next row moved into after DeleteRow.
				for (int i = 0; autoAddedVariables.Count > 0 && i < dataGrid.DataRowCount; i++)
				{
					System.Object cellValue = dataGrid.Rows[i].Cells[0].Value;
					if (cellValue != null)
					{
						System.String name = cellValue.ToString();
						if (autoAddedVariables.Contains(name))
						{
							autoAddedVariables.Remove(name);
							dataGrid.DeleteRow(i);
							i--;
						}
					}
				}
				// Re-evaluates the remaining rows after the run without highlighting changes.
				RefreshAll(false);
			}
		}


		public string PanelName
		{
			get { return this.ToString(); }
		}

        public List<AccountSelection.ActionInfo> PanelHotKeys
        {
        	// Exposes Clear as a hot-key action for the key-panel handling.
        	get{return new List<AccountSelection.ActionInfo>() {new AccountSelection.MenuItemAction(clearMenuItem)};}
        }

		public void Panel_KeyUp(System.Object sender, KeyEventArgs e)
		{
			// A key already handled elsewhere is ignored.
			if (e.Handled)
			{
				return;
			}

			if (e.KeyData == Keys.F2)
			{
				// F2 opens the current cell for editing; this is needed because the grid only
				// edits when told to.
				dataGrid.BeginEdit(false);
				e.Handled = true;
			}
			else if (e.KeyData == clearMenuItem.ShortcutKeys)
			{
				OnClearClick(sender, e);
				e.Handled = true;
			}
			else if (Builder.BuilderManager.Instance != null)
			{
				// Any other key is passed on to the builder's key handling.
				Builder.BuilderManager.Instance.HandleKeyDown(sender, e);
			}
		}
	}
}
