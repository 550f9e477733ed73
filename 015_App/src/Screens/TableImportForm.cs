/*
 * Shows a modal dialog that reads semicolon-separated lines from a file into a table, lets the
 * user correct cells, and returns each row's item data when accepted. ShowImportDialog builds the
 * form around an ItemImporter, which supplies items, allowed columns, default headers and per-cell
 * updates. Browse picks a file, TryLoadFile turns its lines into header-to-value dictionaries, and
 * AddLoadedRows pushes each value through the importer. Values the importer reports as unchanged
 * are kept as overrides on the row adapter and painted red. Editing re-checks the cell and its
 * dependent columns, and Import closes with OK only while no row holds an override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using OrderEntry2;
using AccountImport;
using QuickTableControls;
using AccountSelection;
using ItemGrid;
using Core2;
using Resources;
using Controls2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;

namespace Screens
{
    [ScreenName("ImportScreen")]
    public class TableImportForm<T> : AdvancedForm, ILocalizable where T : ITableItem
    {
		private System.ComponentModel.IContainer components;
		private ItemImporter<T> importer;
		private System.Windows.Forms.Panel tablePanel;
		private System.Windows.Forms.Panel menuPanel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox fileNameTextBox;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton browseButton;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton okButton;
		private QuickTable quickTable;
		private System.Windows.Forms.OpenFileDialog openFileDialog;

		/// <summary>
		/// Private, so the form is only built through ShowImportDialog.
		/// </summary>
		private TableImportForm(ItemImporter<T> tableImporter)
		{
			importer = tableImporter;
			InitializeComponent();
			// An item created from null data is bound so the table gets its column set; columns
			// the importer does not allow for import are then hidden.
			quickTable.BindTable(importer.CreateItem(null), null);
			quickTable.tableColumns.ForEach(delegate (QuickTableColumn column)
			{
				column.Hidden = !importer.AllowedImportColumns.Contains(column.Index);
			});
			quickTable.AfterEditItem += new QuickTable.AfterEditHandler(OnAfterEditItem);
			ThemeChanged();
			Localize();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			browseButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_velnonix.16x16_icon_browse.png", false);
		}

		public void Localize()
		{
			// A non-empty importer title takes precedence over the translated default.
			Text = ((!string.IsNullOrEmpty(importer.Title)) ? importer.Title : Charting.Localization2.Translate("screen.ImportScreen.Title"));
			quickTable.Localize();
			okButton.Text = Charting.Localization2.Translate("screen.ImportAccountOperations.OKButton");
			cancelButton.Text = Charting.Localization2.Translate("screen.ImportAccountOperations.CancelButton");
		}

		/// <summary>
		/// Right-aligns the two buttons: at width 750 with 98-pixel buttons, Cancel sits at x 649
		/// and Import at 649 - 7 - 98 = 544. The null check lets this run before the buttons exist.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (cancelButton != null && okButton != null)
			{
				cancelButton.Location = new Point(base.Width - 3 - cancelButton.Width, 0);
				okButton.Location = new Point(cancelButton.Left - 7 - okButton.Width, 0);
			}
		}

		/// <summary>
		/// Returns false when the user cancels or the dialog throws, after showing the error; on OK
		/// the path is also mirrored into the read-only text box.
		/// </summary>
		private bool TryPickFile(out string openedFile)
		{
			openedFile = null;
			try
			{
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					openedFile = (fileNameTextBox.Text = openFileDialog.FileName);
					return true;
				}
			}
			catch (Exception ex)
			{
				AdvancedMessageBox.ShowWithFocus(ex.Message, Charting.Localization2.Translate("screen.ImportAccountOperations.OpenFailed"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
			}
			return false;
		}

		private bool TryLoadFile(string fileName, out List<Dictionary<string, string>> loadedData)
		{
			loadedData = new List<Dictionary<string, string>>();
			try
			{
				List<string> lines = File.ReadLines(fileName).ToList();
				int firstDataLine = 1;
				List<string> fileHeaders = lines[0].Split(';').ToList();
				List<string> defHeaders = importer.DefaultHeaders;
				List<string> headers;
				if (defHeaders.Count > 0)
				{
					if (fileHeaders.Count((string i) => defHeaders.Contains(i)) == defHeaders.Count)
					{
						firstDataLine = 1;
						headers = fileHeaders;
					}
					else
					{
						firstDataLine = 0;
						headers = importer.DefaultHeaders;
					}
				}
				else
				{
					headers = fileHeaders;
				}
				// Blank lines are skipped rather than producing empty rows.
				for (int j = firstDataLine; j < lines.Count; j++)
				{
					if (!string.IsNullOrEmpty(lines[j]))
					{
						// The column-count check only applies when default headers exist;
						// otherwise a line with too few fields fails on the index below.
						if (importer.DefaultHeaders.Count > 0 && headers.Count != lines[j].Split(';').Length)
						{
							throw new ArgumentException("Wrong number of arguments");
						}
						Dictionary<string, string> dictionary = new Dictionary<string, string>();
						for (int k = 0; k < headers.Count; k++)
						{
							dictionary.Add(headers[k], lines[j].Split(';')[k]);
						}
						loadedData.Add(dictionary);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				AdvancedMessageBox.ShowErrorOnUiThread(ex.Message, "Loading error");
			}
			return false;
		}

		/// <summary>
		/// Keys with no column index are ignored. A value the importer does not apply is kept as an
		/// override with a red cell, which HasImportErrors later detects.
		/// </summary>
		private void AddLoadedRows(List<Dictionary<string, string>> loadedData)
		{
			foreach (Dictionary<string, string> loadedDatum in loadedData)
			{
				TableItemAdapter<T> rowItem = new TableItemAdapter<T>(importer.CreateItem(loadedDatum));
				TableRow row = quickTable.GetOrCreateRow(rowItem);
				foreach (KeyValuePair<string, string> item in loadedDatum)
				{
					int columnIndex = importer.GetColumnIndex(item.Key);
					if (columnIndex == -1)
					{
						continue;
					}
					if (!importer.TryUpdateItemValue(rowItem.ItemData, columnIndex, item.Value).IsChanged)
					{
						rowItem.SetOverride(columnIndex, item.Value);
						row.Cells[columnIndex, true].FillColor = AppContext2.Instance.ThemeColors.Colors.TableValueRedBackColor;
					}
					row.Cells[columnIndex, true].IsTemporaryValue = false;
					row.Cells[columnIndex, true].TemporaryValueStyle = new CellStyle
					{
						Kind = 3
					};
				}
				row.RefreshColumns(rowItem);
			}
			quickTable.RequestRepaint();
		}

		/// <summary>
		/// Each step stops the chain on failure; rows already in the table are not cleared here.
		/// </summary>
		private void OnBrowseClick(object sender, EventArgs e)
		{
			if (!TryPickFile(out var openedFile))
			{
				return;
			}
			List<Dictionary<string, string>> loadedData;
			if (!TryLoadFile(openedFile, out loadedData))
			{
				return;
			}
			AddLoadedRows(loadedData);
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			// FileName stays empty until a file has been picked, so Import without a loaded file
			// is refused. Cancel closes through its DialogResult without a handler.
			if (string.IsNullOrEmpty(openFileDialog.FileName))
			{
				AdvancedMessageBox.ShowErrorDialog("Path to file is empty", "Error");
			}
			else if (HasImportErrors())
			{
				AdvancedMessageBox.ShowErrorDialog("Imported data has error(s)", "Error");
			}
			else
			{
				base.DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// Dependent columns reported for the edit are re-applied with their current values, and
		/// any that now change lose their override. The edited cell is cleared on success; on
		/// failure it is marked red, and the importer's message is shown, or a generic one naming
		/// the column header.
		/// </summary>
		private void OnAfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			TableItemAdapter<T> importItem = (TableItemAdapter<T>)item;
			TableRow row = quickTable.FindRow(importItem.ItemId);
			ItemUpdateResult result = importer.TryUpdateItemValue(importItem.ItemData, index, value.ToString());
			foreach (int dependentIndex in result.DependentColumns)
			{
				if (importer.TryUpdateItemValue(importItem.ItemData, dependentIndex, importItem.ItemData.getValue(dependentIndex).ToString()).IsChanged)
				{
					ResetCell(dependentIndex, importItem, row);
				}
			}
			if (result.IsChanged)
			{
				ResetCell(index, importItem, row);
			}
			else
			{
				importItem.SetOverride(index, value.ToString());
				row.Cells[index, true].FillColor = AppContext2.Instance.ThemeColors.Colors.TableValueRedBackColor;
				AdvancedMessageBox.ShowErrorOnUiThread(string.IsNullOrEmpty(result.ErrMessage) ? $"Incorrect value {value} for {quickTable.tableColumns[index].HeaderText}" : result.ErrMessage, null);
			}
			row.RefreshColumns(item);
			quickTable.RequestRepaint();
		}

		/// <summary>
		/// On OK, returns the item data of every row whose item is a TableItemAdapter&lt;T&gt;;
		/// otherwise returns an empty list. The using block disposes the form after the rows are
		/// read.
		/// </summary>
		public static List<T> ShowImportDialog(ItemImporter<T> importer)
		{
			using (TableImportForm<T> form = new TableImportForm<T>(importer))
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					return form.quickTable.Rows.Where((TableRow row) => row.Item is TableItemAdapter<T>).Select((TableRow row) => ((TableItemAdapter<T>)row.Item).ItemData).ToList();
				}
				return new List<T>();
			}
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
			components = new System.ComponentModel.Container();
			openFileDialog = new System.Windows.Forms.OpenFileDialog();
			fileNameTextBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
			browseButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			cancelButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			okButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			tablePanel = new System.Windows.Forms.Panel();
			quickTable = new QuickTable();
			menuPanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)browseButton).BeginInit();
			((System.ComponentModel.ISupportInitialize)cancelButton).BeginInit();
			((System.ComponentModel.ISupportInitialize)okButton).BeginInit();
			tablePanel.SuspendLayout();
			SuspendLayout();
			//
			// openFile
			//
			openFileDialog.Filter = Charting.ActiveTradeManager.CsvFileFilter;
			//
			// fileNameTextBox
			//
			fileNameTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
			fileNameTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
			fileNameTextBox.BackColor = System.Drawing.Color.Transparent;
			fileNameTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
			fileNameTextBox.ForceHideScrollbar = false;
			fileNameTextBox.ForeColor = System.Drawing.SystemColors.ControlText;
			fileNameTextBox.Location = new System.Drawing.Point(1, 0);
			fileNameTextBox.MaxLength = 32767;
			fileNameTextBox.Multiline = false;
			fileNameTextBox.Name = "fileNameTextBox";
			fileNameTextBox.PasswordChar = '\0';
			fileNameTextBox.ReadOnly = true;
			fileNameTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			fileNameTextBox.SelectionLength = 0;
			fileNameTextBox.SelectionStart = 0;
			fileNameTextBox.Size = new System.Drawing.Size(404, 25);
			fileNameTextBox.TabIndex = 83;
			fileNameTextBox.WatermarkText = "";
			fileNameTextBox.WordWrap = true;
			//
			// btnBrowse
			//
			browseButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			browseButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.ToolBar;
			browseButton.Checked = false;
			browseButton.Cursor = System.Windows.Forms.Cursors.Default;
			browseButton.DialogResult = System.Windows.Forms.DialogResult.None;
			browseButton.ForeColor = System.Drawing.SystemColors.ControlText;
			browseButton.Group = null;
			browseButton.Image = null;
			browseButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			browseButton.ImageCheked = null;
			browseButton.IsTradingButton = false;
			browseButton.Location = new System.Drawing.Point(407, 0);
			browseButton.Name = "btnBrowse";
			browseButton.NotAllowedReasonMainButtons = null;
			browseButton.Size = new System.Drawing.Size(25, 25);
			browseButton.TabIndex = 84;
			browseButton.TabStop = true;
			browseButton.ToolStripItemGroupIndex = -1;
			browseButton.ToolStripItemText = "";
			browseButton.Tooltip = null;
			browseButton.TooltipDirection = AdvancedControls.TooltipPlacement.Top;
			browseButton.Click += new System.EventHandler(OnBrowseClick);
			//
			// cancelButton
			//
			cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			cancelButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.ToolBar;
			cancelButton.Checked = false;
			cancelButton.Cursor = System.Windows.Forms.Cursors.Default;
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Group = null;
			cancelButton.Image = null;
			cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			cancelButton.ImageCheked = null;
			cancelButton.IsTradingButton = false;
			cancelButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			cancelButton.Name = "cancelButton";
			cancelButton.NotAllowedReasonMainButtons = null;
			cancelButton.Size = new System.Drawing.Size(98, 25);
			cancelButton.Text = "Cancel";
			cancelButton.ToolStripItemGroupIndex = -1;
			cancelButton.ToolStripItemText = "Cancel";
			cancelButton.Tooltip = null;
			cancelButton.TooltipDirection = AdvancedControls.TooltipPlacement.Top;
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// okButton
			//
			okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			okButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.ToolBar;
			okButton.Checked = false;
			okButton.Cursor = System.Windows.Forms.Cursors.Default;
			okButton.DialogResult = System.Windows.Forms.DialogResult.None;
			okButton.Group = null;
			okButton.Image = null;
			okButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			okButton.ImageCheked = null;
			okButton.IsTradingButton = false;
			okButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			okButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			okButton.Name = "okButton";
			okButton.NotAllowedReasonMainButtons = null;
			okButton.Size = new System.Drawing.Size(98, 25);
			okButton.Text = "Import";
			okButton.ToolStripItemGroupIndex = -1;
			okButton.ToolStripItemText = "Import";
			okButton.Tooltip = null;
			okButton.TooltipDirection = AdvancedControls.TooltipPlacement.Top;
			okButton.Click += new System.EventHandler(OnOkClick);
			//
			// tablePanel
			//
			tablePanel.Controls.Add(quickTable);
			tablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			tablePanel.Location = new System.Drawing.Point(0, 100);
			tablePanel.Name = "tablePanel";
			tablePanel.Size = new System.Drawing.Size(750, 200);
			tablePanel.TabIndex = 0;
			//
			// quickTable
			//
			quickTable.Dock = System.Windows.Forms.DockStyle.Fill;
			quickTable.Name = "quickTable";
			//
			// menuPanel
			//
			menuPanel.Controls.Add(browseButton);
			menuPanel.Controls.Add(fileNameTextBox);
			menuPanel.Controls.Add(okButton);
			menuPanel.Controls.Add(cancelButton);
			menuPanel.Dock = System.Windows.Forms.DockStyle.Top;
			menuPanel.Location = new System.Drawing.Point(0, 0);
			menuPanel.Name = "menuPanel";
			menuPanel.Size = new System.Drawing.Size(750, 25);
			menuPanel.TabIndex = 1;
			//
			// ImportScreen
			//
			ClientSize = new System.Drawing.Size(750, 300);
			Controls.Add(tablePanel);
			Controls.Add(menuPanel);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ImportScreen";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "ImportScreen";
			((System.ComponentModel.ISupportInitialize)browseButton).EndInit();
			((System.ComponentModel.ISupportInitialize)cancelButton).EndInit();
			((System.ComponentModel.ISupportInitialize)okButton).EndInit();
			tablePanel.ResumeLayout(false);
			ResumeLayout(false);

		}

		/// <summary>
		/// Any remaining override counts as an error, whether it came from loading or from editing.
		/// </summary>
		private bool HasImportErrors()
		{
			for (int i = 0; i < quickTable.Rows.Count; i++)
			{
				if (quickTable.Rows[i].Item is TableItemAdapter<T> rowItem && rowItem.HasOverrides)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Undoes what a failed update sets: the override and the red fill.
		/// </summary>
		private static void ResetCell(int index, TableItemAdapter<T> importItem, TableRow row)
		{
			importItem.RemoveOverride(index);
			row.Cells[index, true].FillColor = Color.Empty;
		}
	}
}
