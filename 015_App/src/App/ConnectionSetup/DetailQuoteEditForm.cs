using App.Trading.Ui;
using AppPaths;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using MatrixControls;
using OrderEntry2;
using Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace App.ConnectionSetup
{
	public partial class DetailQuoteEditForm: AdvancedForm
	{


		#region methods

		public DetailQuoteEditForm(List<DetailQuoteCell> listItemSource, int rowsCount, int columnCount, int MaxColumn, int MaxRows, int MinRows)
			: base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_itemSources = listItemSource;
			DrawThemeFooter = true;
			FormBorderStyle = FormBorderStyle.FixedSingle;

			InitializeMatrix(listItemSource, rowsCount, columnCount);

			_matrixWrap.MaxColumn = MaxColumn;
			_matrixWrap.MaxRows = MaxRows;
			_matrixWrap.MinRows = MinRows;

			MatrixCellControl matrixControl = new MatrixCellControl(_matrixWrap)
			{
				Dock = DockStyle.None,
				Location = new Point(0, 0),
			};

			matrixControl.ItemClicked += EditMatrixItem;

			matrixControl.SizeChanged += OnMatrixSizeChanged;

			Controls.Add(matrixControl);

			// Marks each row's max-X state in the view once the size limits above are set, because
			// GetMaxX depends on them.
			for (int i = 0; i < _matrixWrap.Cells.GetLength(0); i++)
			{
				int maxColumnValue;
				bool res = _matrixWrap.GetMaxX(i, out maxColumnValue);

				matrixControl.Matrix.SetRowMaxXControl(i, res);
			}

			StartPosition = FormStartPosition.CenterParent;

			matrixControl.IsEditMode = true;

			ThemeChanged();
			UpdateTitle();
		}

		/// <summary>
		/// Main method. Initialize component list, initialize matrix by list.
		/// </summary>
		private void InitializeMatrix(List<DetailQuoteCell> listItemSource, int rowsCount, int columnCount)
		{
			// Only items that are visible and have a name are placed; the rest stay in
			// _itemSources so they can be offered again through GetAvailableItems.
			_itemSources = SortItems(listItemSource);


			_matrixWrap = new DetailQuoteMatrix(new MatrixCell[rowsCount, columnCount]);

			foreach (DetailQuoteCell component in _itemSources)
			{
				if (component.Quote.Visible && !String.IsNullOrEmpty(component.Quote.Key))
				{
					// A clone goes into the grid, so edits made in the dialog do not touch the
					// caller's items until ApplyMatrixPositions writes positions back.
					_matrixWrap[component.Quote.Row, component.Quote.Column] = new DetailQuoteCell(component.Quote.Copy());
				}
			}

			for (int i = 0; i < rowsCount; i++)
			{
				for (int j = 0; j < columnCount; j++)
				{
					// Every empty cell gets a placeholder item, so later code can always cast and
					// call members on a cell.
					if (_matrixWrap.Cells[i, j] == null)
					{
						_matrixWrap.Cells[i, j] = new DetailQuoteCell(null);
					}
				}
			}
		}

		/// <summary>
		/// When matrix size changed we resize form.
		/// </summary>
		private void OnMatrixSizeChanged(object sender, System.EventArgs e)
		{
			base.Width = ((Control)sender).Width;
			// The 5 pixels below the grid leave a margin above the form's footer.
			base.Height = ((Control)sender).Bottom + 5;
		}

		/// <summary>
		/// This method help change item. For create parameters matrix.
		/// </summary>
		private void EditMatrixItem(MatrixCell obj)
		{
			List<DetailQuoteCell> items = GetAvailableItems();

			Screens.DetailQuotePopupScreen.Show(
				created =>
				{
					if (created != null)
					{
						((DetailQuoteCell)obj).Quote = created;
						// Recompute limits and push the model back to the view, because the new
						// item can change a row's maximum width.
						_matrixWrap.InitMaxValues();
						_matrixWrap.UpdateCells();
					}
				},
				((DetailQuoteCell)obj).Quote,
				items);
		}

		/// <summary>
		/// This method show dialog and save changes in list when it is confirmed.
		/// </summary>
		public static List<DetailQuoteCell> ShowQuoteEditor(List<DetailQuoteCell> listItemSource, int rowsCount, int columnCount, int MaxColumn, int MaxRows, int MinRows)
		{
			using (DetailQuoteEditForm screen = new DetailQuoteEditForm(listItemSource, rowsCount, columnCount, MaxColumn, MaxRows, MinRows))
			{
				// Only DialogResult.Yes applies the changes; any other result returns null and the
				// caller's list is left as it was.
				if (screen.ShowDialog() == DialogResult.Yes)
				{
					screen.ApplyMatrixPositions();
					return screen._itemSources;
				}
				return null;
			}
		}

		/// <summary>
		/// This method sort items by column and row.
		/// </summary>
		private List<DetailQuoteCell> SortItems(List<DetailQuoteCell> listItemSource)
		{
			return listItemSource
				.ToArray().ToList().OrderBy(x => x.Quote.Column).ThenBy(y => y.Quote.Row).ToList();
		}

		/// <summary>
		/// This method change indexes in DetailQuote. Scan all items in matrix and find it item in component array.
		/// </summary>
		private void ApplyMatrixPositions()
		{
			// Everything is hidden first, and only fields still found in the grid are turned
			// visible again below.
			foreach (DetailQuoteCell x in _itemSources)
			{
				x.Quote.Visible = false;
			}

			int rowIndex = 0;
			int columnIndex = 0;

	

			for (int i = 0; i < _matrixWrap.Cells.GetLength(0); i++)
			{
				for (int j = 0; j < _matrixWrap.Cells.GetLength(1); j++)
				{
					// Empty slots name no field and are skipped, so the fields of a row close up
					// to its left.
					DetailQuoteCell itemSource = (DetailQuoteCell)_matrixWrap.Cells[i, j];

					if (!itemSource.IsEmpty)
					{
						// Fields are matched by key, so two entries that share a key both
						// resolve to the first one in the list.
						DetailQuoteCell element = _itemSources.FirstOrDefault(x => x.Quote.Key == itemSource.Quote.Key);
						if (element != null)
						{
							element.Quote.Row = rowIndex;
							element.Quote.Column = columnIndex;
							element.Quote.Visible = true;
							columnIndex++;
						}
					}

				}

				// Rows that ended with no field are dropped from the numbering, so a
				// layout with an empty middle row closes up; fields on grid rows 0 and 2 end up on
				// rows 0 and 1.
				if (columnIndex != 0)
				{
					rowIndex++;
				}

				columnIndex = 0;
			}

			// Re-sort so the returned list follows the new column-then-row order, the same order
			// InitializeMatrix expects.
			_itemSources = SortItems(_itemSources);
		}

		private List<DetailQuoteCell> GetAvailableItems()
		{
			List<DetailQuoteCell> res = new List<DetailQuoteCell>();

			List<string> containsMatrix = new List<string>();

			for (int i = 0; i < _matrixWrap.Cells.GetLength(0); i++)
			{
				for (int j = 0; j < _matrixWrap.Cells.GetLength(1); j++)
				{
					if (!_matrixWrap[i, j].IsEmpty)
					{
						containsMatrix.Add(((DetailQuoteCell)_matrixWrap[i, j])
							.Quote.Key);
					}
				}
			}

			foreach (DetailQuoteCell component in _itemSources)
			{
				// The editor offers only named items that can be created new and are not already
				// placed somewhere in the grid.
				if (!containsMatrix.Contains(component.Quote.Key) && !String.IsNullOrEmpty(component.Quote.Key) && component.Quote.Allowed)
				{
					res.Add(component);
				}
			}
			return res;
		}

		public void UpdateTitle()
		{
			this.Text = global::Localization.Localizer.GetString("screen.detailQuoteEdit.Title", null, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "DetailQuoteEditScreen";
		}
		#endregion

		#region fields
		private System.ComponentModel.IContainer components;
		#endregion


	}
}
