/*
 * Shows a small captionless dialog with a three-row editable table of backtesting data items.
 * Column 0 picks an instrument and column 1 is an image button. An edit in column 0 resolves the
 * chosen description through the session's instrument cache and stores the result on the row's
 * data. A click on the image clears that instrument. On closing, the rows that still have an
 * instrument are collected into ResultItems and the table's handlers are detached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Grid;
using GridCellEditors;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace DebugVisualization
{
	using GridRow = QuickTableControls.TableRow;
	using QuickTable = QuickTableControls.QuickTable;
	using Localization = global::Localization.Localizer;
	using BackTestingRow = ProjectWizard.BackTestingDataItem;
	// The table's alignment is its columns' (AccountSelection.ColumnAlignment: Left = text to the left); GridCellEditors'
	// GridAlignment has no readable names.
	using GridAlignment = AccountSelection.ColumnAlignment;
	// The instrument cache the form resolves a chosen description with (GetInstrument).
	using IInstrumentCache = App.DataSource.InstrumentCache;
	// The kinds of instrument the instrument cell's lookup lists.
	using InstrumentTypeFlags = Actions.InstrumentTypeFlags;
	public partial class ScriptDataEditForm : AdvancedForm
	{
		private const int RowCount = 3;

		/// <summary>
		/// Filled only in OnFormClosing, where it is cleared first, so it reflects the table at the
		/// last close.
		/// </summary>
		private readonly List<ScripItemBackTestingData> resultItems;

		private IContainer components;

		private Panel tablePanel;

        public List<ScripItemBackTestingData> ResultItems => this.resultItems;


        public ScriptDataEditForm()
		{
			resultItems = new List<ScripItemBackTestingData>();
			// tablePanel is created in here, so this call must come before the table is added to
			// the panel below.
			InitializeComponent();
			FormBorderStyle = FormBorderStyle.FixedSingle;
			base.HasCaption = false;
			base.SetPadding(new Padding(9));
			GridData = new QuickTable();
			// Binds the table to an empty row item, which serves as the template for the columns.
			GridData.BindTable(new BackTestingRow(), null);
			GridData.IgnoreEvents = false;
			GridData.IsDynamicChanges = false;
			GridData.AllowMultiSelect = false;
			GridData.IsHScrollBar = true;
			GridData.HeaderVisible = false;
			GridData.ReadOnly = false;
			GridData.IsShowNewString = false;
			GridData.Alignment = GridAlignment.Left;
			GridData.Dock = DockStyle.Fill;
			GridData.AutoSizeColumns = true;
			// Both handlers are removed again in OnFormClosing.
			GridData.AfterButtonItem += OnCellImageClick;
			GridData.AfterEditItem += OnRowCheckChanged;
			tablePanel.Controls.Add(GridData);
			Localize();
		}

		public ScriptDataEditForm(ScripItemBackTestingData[] dataArray)
			: this()
		{
			// Runs after the parameterless constructor, so the table and its handlers already
			// exist.
			LoadData(dataArray);
		}

		/// <summary>
		/// Always builds exactly three rows: a filled row for each item of dataArray that exists,
		/// and an empty one otherwise. For example, a one-item array gives one filled row and two
		/// empty ones, and items after the third are not shown. A null array gives three empty
		/// rows.
		/// </summary>
		private void LoadData(ScripItemBackTestingData[] dataArray)
		{
			try
			{
				// Suspends the table's updates while the rows are rebuilt; they are re-enabled and
				// the columns recolored once all three rows exist.
				GridData.IsUpdating = true;
				GridData.ResetRows();
				GridData.LastRowIndex = -1;
				for (int i = 0; i < 3; i++)
				{
					GridRow row = null;
					if (dataArray != null && dataArray.Length > i)
					{
						BackTestingRow val = new BackTestingRow(dataArray[i], AppContext.Instance.GetSettings());
						row = GridData.GetOrCreateRow(val);
					}
					else
					{
						row = GridData.GetOrCreateRow(new BackTestingRow());
					}
					SetupRowEditors(row);
				}
				GridData.IsUpdating = false;
				GridData.ColorColumns();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Handles an edit in any cell. Only column 0 changes the data: its value is cast to
		/// InstrumentDescription and replaced by the cache's instrument. Every edit then reapplies
		/// the row's colorizer, if it has one, and repaints.
		/// </summary>
		private void OnRowCheckChanged(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			BackTestingRow val = item as BackTestingRow;
			if (val != null)
			{
				if (index == 0)
				{
					val.Data.instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrument((InstrumentDescription)value);
				}
				if (val.Colorizer != null)
				{
					val.Colorizer.Apply(val);
					GridData.RequestRepaint();
				}
			}
		}

		/// <summary>
		/// Clearing the instrument means OnFormClosing will leave this row out of ResultItems.
		/// </summary>
		private void OnCellImageClick(ITableItem item, int index)
		{
			BackTestingRow val = item as BackTestingRow;
			if (val != null)
			{
				val.Data.instrument = null;
				val.Colorizer.Apply(val);
				GridData.RequestRepaint();
			}
		}

		/// <summary>
		/// Column 0 gets the instrument lookup editor listing all instrument types, column 1 gets
		/// the image editor with normal and hover remove icons, and any other column gets no
		/// editor. A null row is ignored, and no cell starts selected.
		/// </summary>
		private void SetupRowEditors(GridRow row)
		{
			if (row == null)
			{
				return;
			}
			for (int i = 0; i < row.Cells.Count; i++)
			{
				CellEditorFactory editor;
				switch (i)
				{
				case 0:
					editor = new CellEditorFactory
					{
						EditorKind = 55,
						InstrumentTypes = InstrumentTypeFlags.All
					};
					row.Cells[i, true].IsSelected = false;
					row.Cells[i, true].Style = editor;
					break;
				case 1:
					editor = new CellEditorFactory
					{
						EditorKind = 174,
						ImageNormal = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.16x16_icon_remove_default.png", false),
						ImageHover = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.16x16_icon_remove_hover.png", false)
					};
					row.Cells[i, true].IsSelected = false;
					row.Cells[i, true].Style = editor;
					break;
				default:
					row.Cells[i, true].IsSelected = false;
					row.Cells[i, true].Style = null;
					break;
				}
			}
		}

		/// <summary>
		/// Always reports OK. For example, if only the first and third rows have an instrument,
		/// ResultItems holds their two data items in row order.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.DialogResult = DialogResult.OK;
			ResultItems.Clear();
			for (int i = 0; i < GridData.Rows.Count; i++)
			{
				BackTestingRow row = GridData.Rows[i].Item as BackTestingRow;
				if (row != null && row.Data.instrument != null)
				{
					ResultItems.Add(row.Data);
				}
			}
			GridData.AfterButtonItem -= OnCellImageClick;
			GridData.AfterEditItem -= OnRowCheckChanged;
			base.OnFormClosing(e);
		}

		/// <summary>
		/// When message 134 arrives with both parameters zero and the shared tooltip form is
		/// hidden, any open edit is committed so that it is kept, and then the form closes.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == 134 && !AdvancedControls.ToolTipForm.Instance.Visible && m.LParam == IntPtr.Zero && m.WParam == IntPtr.Zero)
			{
				if (GridData.IsEditing)
				{
					GridData.EndEdit(true);
				}
				Close();
			}
		}

		private void Localize()
		{
			// The title comes from the translation key; the Text set in InitializeComponent is
			// replaced here.
			Text = Charting.Localization2.Translate("builder.ScriptDataEditScreen.Backtesting data edit");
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
			tablePanel = new Panel();
			base.SuspendLayout();
			tablePanel.Dock = DockStyle.Fill;
			tablePanel.Name = "tablePanel";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.ClientSize = new Size(245, 119);
			base.Controls.Add(tablePanel);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "ScriptDataEditScreen";
			base.StartPosition = FormStartPosition.CenterScreen;
			Text = "ScriptDataEditScreen";
			base.ResumeLayout(false);
		}
	}
}
