using App.Trading.Ui;
using AppPaths;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using MatrixGrid;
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

		public DetailQuoteEditForm(List<QuoteItem> listItemSource, int rowsCount, int columnCount, int MaxColumn, int MaxRows, int MinRows)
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

			MatrixGridView matrixControl = new MatrixGridView(_matrixWrap)
			{
				Dock = DockStyle.None,
				Location = new Point(0, 0),
			};

			matrixControl.SetItemEditor(EditMatrixItem);

			matrixControl.SizeChanged += OnMatrixSizeChanged;

			Controls.Add(matrixControl);

			// Marks each row's max-X state in the view once the size limits above are set, because
			// GetMaxX depends on them.
			for (int i = 0; i < _matrixWrap.GetMatrix().GetLength(0); i++)
			{
				int maxColumnValue;
				bool res = _matrixWrap.GetMaxX(i, out maxColumnValue);

				matrixControl.GetViewModel().SetRowMaxXControl(i, res);
			}

			StartPosition = FormStartPosition.CenterParent;

			matrixControl.SetMatrixFocus(true);

			ThemeChanged();
			UpdateTitle();
		}

		/// <summary>
		/// Main method. Initialize component list, initialize matrix by list.
		/// </summary>
		private void InitializeMatrix(List<QuoteItem> listItemSource, int rowsCount, int columnCount)
		{
			// Only items that are visible and have a name are placed; the rest stay in
			// _itemSources so they can be offered again through GetAvailableItems.
			_itemSources = SortItems(listItemSource);


			_matrixWrap = new QuoteMatrix(new GridCell[rowsCount, columnCount]);

			foreach (QuoteItem component in _itemSources)
			{
				if (component.ItemSource.IsVisible && !String.IsNullOrEmpty(component.ItemSource.Name))
				{
					// A clone goes into the grid, so edits made in the dialog do not touch the
					// caller's items until ApplyMatrixPositions writes positions back.
					_matrixWrap.SetMatrixItem(component.ItemSource.Row, component.ItemSource.Column,
						new QuoteItem(component.ItemSource.Clone()));
				}
			}

			for (int i = 0; i < rowsCount; i++)
			{
				for (int j = 0; j < columnCount; j++)
				{
					// Every empty cell gets a placeholder item, so later code can always cast and
					// call members on a cell.
					if (_matrixWrap.GetMatrix()[i, j] == null)
					{
						_matrixWrap.GetMatrix()[i, j] = new QuoteItem(null);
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
		private void EditMatrixItem(GridCell obj)
		{
			List<QuoteItem> items = GetAvailableItems();

			ItemDetailsEditor.IItemSourceCreator(
				created =>
				{
					if (created != null)
					{
						((QuoteItem)obj).ItemSource = created;
						// Recompute limits and push the model back to the view, because the new
						// item can change a row's maximum width.
						_matrixWrap.InitMaxValues();
						_matrixWrap.SetModelBack();
					}
				},
				((QuoteItem)obj).ItemSource,
				items);
		}

		/// <summary>
		/// This method show dialog and save changes in list when it is confirmed.
		/// </summary>
		public static List<QuoteItem> ShowQuoteEditor(List<QuoteItem> listItemSource, int rowsCount, int columnCount, int MaxColumn, int MaxRows, int MinRows)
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
		private List<QuoteItem> SortItems(List<QuoteItem> listItemSource)
		{
			return listItemSource
				.ToArray().ToList().OrderBy(x => x.ItemSource.Column).ThenBy(y => y.ItemSource.Row).ToList();
		}

		/// <summary>
		/// This method change indexes in QuoteItem. Scan all items in matrix and find it item in component array.
		/// </summary>
		private void ApplyMatrixPositions()
		{
			// Everything is hidden first, and only fields still found in the grid are turned
			// visible again below.
			foreach (QuoteItem x in _itemSources)
			{
				x.ItemSource.IsVisible = false;
			}

			int rowIndex = 0;
			int columnIndex = 0;

	

			for (int i = 0; i < _matrixWrap.GetMatrix().GetLength(0); i++)
			{
				for (int j = 0; j < _matrixWrap.GetMatrix().GetLength(1); j++)
				{
					// Cells never set by the matrix stay null and are skipped, but cells
					// InitializeMatrix filled with QuoteItem(null) are read here as well.
					QuoteItem itemSource = (QuoteItem)_matrixWrap.GetMatrix()[i, j];

					if (itemSource != null)
					{
						// A space or line cell takes up a column position without naming a field,
						// so the fields after it keep their gap.
						if (itemSource.IsSpaceOrLine == true)
						{
							columnIndex++;
						}
						else
						{
							// Fields are matched by name, so two sources that share a Name both
							// resolve to the first one in the list.
							QuoteItem element = _itemSources.FirstOrDefault(x => x.ItemSource.Name == itemSource.ItemSource.Name);
							if (element != null)
							{
								element.ItemSource.Row = rowIndex;
								element.ItemSource.Column = columnIndex;
								element.ItemSource.IsVisible = true;
								columnIndex++;
							}
						}
					}

				}

				// Rows that ended with no field and no space are dropped from the numbering, so a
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

		private List<QuoteItem> GetAvailableItems()
		{
			List<QuoteItem> res = new List<QuoteItem>();

			List<string> containsMatrix = new List<string>();

			for (int i = 0; i < _matrixWrap.GetMatrix().GetLength(0); i++)
			{
				for (int j = 0; j < _matrixWrap.GetMatrix().GetLength(1); j++)
				{
					if (!_matrixWrap.GetMatrixItem(i, j).IsEmpty())
					{
						containsMatrix.Add(((QuoteItem)_matrixWrap.GetMatrixItem(i, j))
							.ItemSource.Name);
					}
				}
			}

			foreach (QuoteItem component in _itemSources)
			{
				// The editor offers only named items that can be created new and are not already
				// placed somewhere in the grid.
				if (!containsMatrix.Contains(component.ItemSource.Name) && !String.IsNullOrEmpty(component.ItemSource.Name) && component.ItemSource.IsCreateNew)
				{
					res.Add(component);
				}
			}
			return res;
		}

		public void UpdateTitle()
		{
			this.Text = LanguageManager.GetString("screen.detailQuoteEdit.Title");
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
