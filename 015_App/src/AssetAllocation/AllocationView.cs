/*
 * Builds the model details screen for one portfolio snapshot. ModelOverviewView stacks a general
 * settings grid above an asset allocation grid and forwards load, localize, theme, commit, cancel
 * and repaint calls to both. AllocationView fills its table with a synthetic cash row, one row per
 * resolvable allocation and a TotalRow, orders them through a hidden sort column, and writes edits
 * and removals straight back to the shared model. After each change it sums the row weights into
 * the TotalRow, and UpdateTotalColor marks that total red unless it is exactly 100.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Core2;
using Resources;
using Controls2;
using AssetAllocation;
using AllocationModels;
using QuickTableControls;
using OrderEntry2;
using AccountSelection;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Other;
using InstrumentData;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using String = System.String;
using ListView = System.Windows.Forms.ListView;
using Label = System.Windows.Forms.Label;
using TextBox = System.Windows.Forms.TextBox;
using Size = System.Drawing.Size;
using AccountLookup;
using Image = System.Drawing.Image;
using PortfolioModels;
using Instruments2;
using Data2;
using TotalRow = AllocationModels.TotalRow;
using AllocationRow = AllocationModels.AllocationRow;
using InstrumentRules;
using GroupAccount = global::App.Portfolio.PortfolioSnapshot;
using ModelAllocation = global::App.Portfolio.Allocation;
// The symbol dialog's model factory and its selection mode under the names this view uses.
using SymbolLookupOptions = AccountLookup.InstrumentFilter;
using LookupMode = AccountLookup.SymbolLookupMode;

namespace AssetAllocation
{
	using InstrumentCache = App.DataSource.InstrumentCache;
	internal partial class AllocationView : Control, ILocalizable, IThemeable
	{
		/// <summary>
		/// Controls are added table first and header panel second, so WinForms lays out the
		/// top-docked panel before the table fills the remaining space.
		/// </summary>
		public AllocationView(AppContext app, GroupAccount model)
		{
			context = app;
			modelAccount = model;
			Dock = DockStyle.Fill;
			InitializeComponent();
			Panel value = new Panel();
			value.Dock = DockStyle.Top;
			value.Height = 50;
			titleLabel = new AdvancedLabel();
			titleLabel.Location = new Point(1, 8);
			titleLabel.AutoSize = true;
			addAssetButton = new AdvancedButton();
			addAssetButton.ImageAlign = ContentAlignment.MiddleCenter;
			addAssetButton.Location = new Point(1, 25);
			addAssetButton.Size = new Size(25, 25);
			addAssetButton.Style = AdvancedButtonStyle.ToolBar;
			addAssetButton.Click += OnAddAssetClick;
			value.Controls.Add(addAssetButton);
			allocationTable = new QuickTable();
			allocationTable.Dock = DockStyle.Fill;
			allocationTable.BindTable(new AllocationRow(), null);
			allocationTable.IsEditable = true;
			allocationTable.ShowGridLines = true;
			allocationTable.AfterEditItem += OnCellEdited;
			allocationTable.AfterButtonItem += new QuickTable.AfterButtonHandler(OnButtonClicked);
			allocationTable.AllowTotal = false;
			allocationTable.AllowReorder = false;
			allocationTable.ShowToolbar = false;
			allocationTable.ShowColumnMenu = false;
			// Sorting by column 8 uses the SortIndex values from SortRows, which put the cash row
			// first and the total last.
			allocationTable.SortColumnIndex = 8;
			allocationTable.AllowMultiSelect = true;
			allocationTable.KeyDown += new KeyEventHandler(OnTableKeyDown);
			value.Controls.Add(titleLabel);
			Controls.Add(allocationTable);
			Controls.Add(value);
			Localize();
			ThemeChanged();
		}

		/// <summary>
		/// Only column 7 removes a row, and only when the model reports that the allocation was
		/// removed. The TotalRow has no allocation and returns at once.
		/// </summary>
		private void OnButtonClicked(ITableItem item, int index)
		{
			ModelAllocation allocation = (item as AllocationRow)?.Allocation;
			if (allocation == null)
			{
				return;
			}
			if (index == 7 && modelAccount.RemoveAllocation(allocation))
			{
				// The key is built in the same "TradableId:RouteId" form as AllocationRow.ItemId,
				// so the matching row is found.
				allocationTable.RemoveRow(string.Format("{0}:{1}", allocation.TradableId, allocation.RouteId));
			}
		}

		/// <summary>
		/// Only a column 6 edit with a double value changes data. The TotalRow returns early
		/// because it has no allocation. Editing the cash row also sets the model's CashBalance,
		/// because that row's allocation is built in LoadAllocations and is not in the model list.
		/// For any edited column, the row is refreshed and the total recalculated.
		/// </summary>
		private void OnCellEdited(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			if (!(item is AllocationRow allocationRow))
			{
				return;
			}
			ModelAllocation allocation = allocationRow.Allocation;
			if (allocation == null)
			{
				return;
			}
			if (index == 6 && value is double)
			{
				double num = (double)value;
				if (allocation.Instrument == null)
				{
					modelAccount.CashBalance = num;
				}
				allocation.Weight = num;
			}
			allocationRow.Row.RefreshColumns(allocationRow);
			allocationTable.RequestRepaint();
			allocationTable.CollectUpdateColumns();
			RecalculateTotal();
		}

		private void OnAddAssetClick(object sender, EventArgs e)
		{
			// The predicate is true for instruments that are not a model instrument type or that
			// already have an allocation in this model.
			List<Trading.Orders.IInstrument> instrumentsInUse = modelAccount.GetInstruments();
			List<InstrumentDescription> list = AdvancedSymbolLookupDropDownForm.SelectInstruments(SymbolLookupOptions.Create(default(InstrumentSortType) /* the lookup's default listing (by symbol) */, (Trading.Orders.IInstrument x) => !InstrumentTypeRules.IsModelInstrumentType(x.InstrType) || instrumentsInUse.Contains(x)), null, true, null, false, true, LookupMode.Default);
			if (list.Count <= 0)
			{
				return;
			}
			allocationTable.IsLiveUpdating = true;
			foreach (InstrumentDescription item in list)
			{
				// Each new allocation starts at weight 0, so the total does not change until the
				// user edits it.
				ModelAllocation allocation = new ModelAllocation();
				Trading.Orders.IInstrument fixedInstrumentByDescription = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(item);
				allocation.TradableId = fixedInstrumentByDescription.TradableId;
				allocation.RouteId = fixedInstrumentByDescription.RouteId;
				allocation.Instrument = fixedInstrumentByDescription;
				allocation.Weight = 0.0;
				modelAccount.AddAllocation(allocation);
				ApplyCellStyles(allocationTable.GetOrCreateRow(new AllocationRow(allocation, context?.GetSettings())));
			}
			SortRows();
			allocationTable.IsLiveUpdating = false;
			allocationTable.CollectUpdateColumns();
			RecalculateTotal();
		}

		public void Localize()
		{
			if (titleLabel != null)
			{
				titleLabel.Text = Charting.Localization2.Translate("screen.PortfolioManagement.ModelDetails.Overview.Allocation.Lablel.AssetAllocation");
			}
			TooltipTypes.ToolTipR.Instance().SetToolTip(addAssetButton, Charting.Localization2.Translate("screen.PortfolioManagement.ModelDetails.Overview.Allocation.Button.AddAsset.Tooltip"), false, false);
			allocationTable?.Localize();
		}

		/// <summary>
		/// The remove icons are bitmaps from the current theme, so they are reloaded on every row
		/// that has a column-7 style.
		/// </summary>
		public void ThemeChanged()
		{
			if (addAssetButton != null)
			{
				addAssetButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
			}
			allocationTable?.ThemeChanged();
			if (allocationTable != null)
			{
				allocationTable.ThemeChanged();
				foreach (TableRow row in allocationTable.Rows)
				{
					if (row.Cells[7, true].Style != null)
					{
						row.Cells[7, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
						row.Cells[7, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the whole table from the model in order: a cash row, then each allocation whose
		/// TradableId parses as a long and whose instrument the cache finds, then the TotalRow.
		/// Allocations that fail either check stay in the model but get no row, so they are not
		/// part of the shown total.
		/// </summary>
		public void LoadAllocations()
		{
			allocationTable.IsLiveUpdating = true;
			allocationTable.ResetRows();
			ModelAllocation cashAllocation = new ModelAllocation();
			// The cash row uses "-1" and -1 as its row key and has no instrument. The sort, the
			// cell styles and the edit handler use that missing instrument to recognise it.
			cashAllocation.TradableId = "-1";
			cashAllocation.RouteId = -1;
			cashAllocation.Weight = modelAccount.CashBalance;
			ApplyCellStyles(allocationTable.GetOrCreateRow(new AllocationRow(cashAllocation, context?.GetSettings())));
			List<ModelAllocation> allocations = modelAccount.GetAllocations();
			for (int i = 0; i < allocations.Count; i++)
			{
				ModelAllocation allocation = allocations[i];
				if (long.TryParse(allocation.TradableId, out long result))
				{
					allocation.Instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByIds(result, allocation.RouteId.Value);
					if (allocation.Instrument != null)
					{
						ApplyCellStyles(allocationTable.GetOrCreateRow(new AllocationRow(allocation, context?.GetSettings())));
					}
				}
			}
			allocationTable.GetOrCreateRow(new TotalRow(context?.GetSettings()));
			SortRows();
			allocationTable.IsLiveUpdating = false;
			allocationTable.CollectUpdateColumns();
			RecalculateTotal();
		}

		/// <summary>
		/// Rows without an instrument go first, except the TotalRow, which goes last; instrument
		/// rows sort by DisplayName in between. For cash, "MSFT", "AAPL" and the total, the indexes
		/// become 0 for cash, 1 for "AAPL", 2 for "MSFT" and 3 for the total. Each row is refreshed
		/// so its hidden column 8 shows the new index.
		/// </summary>
		private void SortRows()
		{
			List<AllocationRow> list = new List<AllocationRow>();
			for (int i = 0; i < allocationTable.Rows.Count; i++)
			{
				if (allocationTable.Rows[i].Item is AllocationRow item)
				{
					list.Add(item);
				}
			}
			list.Sort((AllocationRow a, AllocationRow b) => (a.Instrument != null) ? ((b.Instrument != null) ? a.Instrument.DisplayName.CompareTo(b.Instrument.DisplayName) : ((!(b is TotalRow)) ? 1 : (-1))) : ((!(a is TotalRow)) ? (-1) : 1));
			for (int j = 0; j < list.Count; j++)
			{
				list[j].SortIndex = j;
				list[j].Row.RefreshColumns(list[j]);
			}
		}

		/// <summary>
		/// Ends any grid edit first, then finds the TotalRow; First throws if LoadAllocations has
		/// not yet added it. The comparison is exact, so a total of 99.999 shows as "100.00%" yet
		/// is still highlighted red.
		/// </summary>
		public void UpdateTotalColor()
		{
			if (allocationTable != null)
			{
				if (allocationTable.IsEditing)
				{
					allocationTable.IsEditing = false;
					allocationTable.UpdateCountLabel();
				}
				TableRow totalRow = allocationTable.Rows.First((TableRow x) => x.Item is TotalRow);
				if (((TotalRow)totalRow.Item).Total != 100.0)
				{
					totalRow.Cells[6, true].HighlightColor = Color.Red;
				}
				else
				{
					totalRow.Cells[6, true].HighlightColor = Color.Empty;
				}
			}
		}

		/// <summary>
		/// Sums Allocation.Weight over the rows in table order until the TotalRow is reached, so
		/// rows after it are not counted. The sum is kept as a decimal, so weights of 33.33, 33.33
		/// and 33.34 give exactly 100 for the check in UpdateTotalColor. The TotalRow is refreshed
		/// only when the sum differs from its current Total. Any exception is caught and discarded,
		/// which leaves the previous total in place.
		/// </summary>
		public void RecalculateTotal()
		{
			try
			{
				if (allocationTable == null)
				{
					return;
				}
				allocationTable.UpdateAggregates();
				decimal num = default(decimal);
				foreach (TableRow item in allocationTable.Rows)
				{
					if (!(item.Item is AllocationRow allocationRow))
					{
						continue;
					}
					if (allocationRow is TotalRow totalRow)
					{
						double num2 = totalRow.Total;
						if ((double)num == num2)
						{
							break;
						}
						totalRow.Total = (double)num;
						item.RefreshColumns(totalRow);
						break;
					}
					num += (decimal)allocationRow.Allocation.Weight;
				}
			}
			catch
			{
			}
		}

		public void ResetView()
		{
		}

		public void RedrawGrid()
		{
			allocationTable?.ProcessUpdates();
		}

		/// <summary>
		/// Column 6 gets a numeric style from 0 to 100 with two decimals; the decimal constructor
		/// with scale 2 gives the 0.01 step. Column 7 gets the remove icon only on rows with an
		/// instrument, so the cash row has no remove button. The TotalRow has no allocation and
		/// receives no styles.
		/// </summary>
		private void ApplyCellStyles(TableRow row)
		{
			ModelAllocation allocation = ((row?.Item as AllocationRow)?.Allocation);
			if (allocation == null)
			{
				return;
			}
			for (int i = 0; i < allocationTable.tableColumns.Count; i++)
			{
				CellStyle style = null;
				switch (i)
				{
				case 6:
					style = new CellStyle();
					style.Kind = 1;
					style.Minimum = 0m;
					style.Maximum = new decimal(100);
					style.Increment = new decimal(1, 0, 0, isNegative: false, 2);
					style.DecimalPlaces = 2;
					row.Cells[i, true].IsEnabled = false;
					row.Cells[i, true].Style = style;
					break;
				case 7:
					if (allocation.Instrument != null)
					{
						style = new CellStyle();
						style.Kind = 174;
						style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
						style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
						row.Cells[i, true].IsEnabled = false;
						row.Cells[i, true].Style = style;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Delete removes each selected row that has a column-7 style, which excludes the cash and
		/// total rows. The selection is copied into a list first, so removals during the loop do
		/// not disturb the enumeration.
		/// </summary>
		private void OnTableKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Delete)
			{
				return;
			}
			foreach (AllocationRow item in (from x in allocationTable.SelectedTableRows
				where x.Item is AllocationRow && x.Cells[7, true].Style != null
				select x.Item as AllocationRow).ToList())
			{
				OnButtonClicked(item, 7);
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
		}
	}
	internal partial class GeneralSettingsView : Control, ILocalizable, IThemeable
	{
		/// <summary>
		/// Fixed height of 102 pixels, of which the title panel takes 30 and the grid fills the
		/// rest.
		/// </summary>
		public GeneralSettingsView(AppContext app, GroupAccount model)
		{
			context = app;
			modelAccount = model;
			Dock = DockStyle.Top;
			base.Height = 102;
			InitializeComponent();
			generalTable = new QuickTable();
			generalTable.Dock = DockStyle.Fill;
			generalTable.BindTable(new ModelOverviewItem(), null);
			generalTable.IsEditable = true;
			generalTable.ShowGridLines = true;
			generalTable.AfterEditItem += OnCellEdited;
			Panel value = new Panel();
			value.Dock = DockStyle.Top;
			value.Height = 30;
			titleLabel = new AdvancedLabel();
			titleLabel.AutoSize = true;
			value.Controls.Add(titleLabel);
			Controls.Add(generalTable);
			Controls.Add(value);
			Localize();
			ThemeChanged();
		}

		/// <summary>
		/// Column 0 rejects an empty name with an error dialog and keeps the old name. Column 1
		/// stores an empty string for an empty or non-string value. Column 2 takes the rebalance
		/// threshold only when the value is a double.
		/// </summary>
		private void OnCellEdited(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			if (!(item is ModelOverviewItem overviewItem))
			{
				return;
			}
			GroupAccount model = overviewItem.Model;
			if (model == null)
			{
				return;
			}
			switch (index)
			{
			case 0:
				if (!string.IsNullOrEmpty(value as string))
				{
					model.Name = (string)value;
				}
				else
				{
					AdvancedMessageBox.ShowErrorDialog("Model name can't be empty", null);
				}
				break;
			case 1:
				if (!string.IsNullOrEmpty(value as string))
				{
					model.Currency = (string)value;
				}
				else
				{
					model.Currency = string.Empty;
				}
				break;
			case 2:
				if (value is double)
				{
					double num = (double)value;
					model.RebalanceThreshold = num;
				}
				break;
			}
			overviewItem.Row.RefreshColumns(overviewItem);
			generalTable.RequestRepaint();
		}

		public void Localize()
		{
			if (titleLabel != null)
			{
				titleLabel.Text = Charting.Localization2.Translate("screen.PortfolioManagement.ModelDetails.Overview.General.Lablel.General");
			}
			generalTable?.Localize();
		}

		public void ThemeChanged()
		{
			generalTable?.ThemeChanged();
		}

		public void LoadGeneralSettings()
		{
			generalTable.ResetRows();
			ApplyCellStyles(generalTable.GetOrCreateRow(new ModelOverviewItem(modelAccount, context?.GetSettings())));
		}

		public void CancelGridEdit()
		{
			if (generalTable != null && generalTable.IsEditing)
			{
				generalTable.IsEditing = false;
				generalTable.UpdateCountLabel();
			}
		}

		public void CommitGridEdit()
		{
			generalTable?.UpdateAggregates();
		}

		public void ResetGeneral()
		{
		}

		public void RepaintGrid()
		{
			generalTable?.ProcessUpdates();
		}

		/// <summary>
		/// Columns 0 and 1 share one style, and column 2 gets a numeric style from 0 to 100 in
		/// steps of 0.01. Any other column keeps no style.
		/// </summary>
		private void ApplyCellStyles(TableRow row)
		{
			for (int i = 0; i < generalTable.tableColumns.Count; i++)
			{
				CellStyle style = null;
				switch (i)
				{
				case 0:
				case 1:
					style = new CellStyle();
					style.Kind = 3;
					break;
				case 2:
					style = new CellStyle();
					style.Kind = 1;
					style.Minimum = 0m;
					style.Maximum = new decimal(100);
					style.Increment = new decimal(1, 0, 0, isNegative: false, 2);
					style.DecimalPlaces = 2;
					break;
				}
				if (style != null)
				{
					row.Cells[i, true].IsEnabled = false;
					row.Cells[i, true].Style = style;
				}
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
		}
	}
	internal partial class ModelOverviewView : Control, ILocalizable, IThemeable
	{
		/// <summary>
		/// The allocation view is added before the general view, so the top-docked settings are
		/// laid out first and the allocation grid fills the space below.
		/// </summary>
		public ModelOverviewView(AppContext app, GroupAccount model)
		{
			InitializeComponent();
			Dock = DockStyle.Fill;
			generalView = new GeneralSettingsView(app, model);
			allocationView = new AllocationView(app, model);
			Controls.Add(allocationView);
			Controls.Add(generalView);
		}

		public void Localize()
		{
			generalView?.Localize();
			allocationView.Localize();
		}

		public void ThemeChanged()
		{
			generalView?.ThemeChanged();
			allocationView.ThemeChanged();
		}

		/// <summary>
		/// LoadAll must run before CancelAll, because UpdateTotalColor needs the TotalRow that
		/// LoadAllocations adds.
		/// </summary>
		public void LoadAll()
		{
			generalView?.LoadGeneralSettings();
			allocationView?.LoadAllocations();
		}

		/// <summary>
		/// Ends the settings edit, and through UpdateTotalColor any allocation edit, then refreshes
		/// the total highlight.
		/// </summary>
		public void CancelAll()
		{
			generalView?.CancelGridEdit();
			allocationView.UpdateTotalColor();
		}

		public void CommitAll()
		{
			generalView?.CommitGridEdit();
			allocationView.RecalculateTotal();
		}

		public void ResetAll()
		{
			generalView?.ResetGeneral();
			allocationView.ResetView();
		}

		public void RepaintAll()
		{
			generalView?.RepaintGrid();
			allocationView.RedrawGrid();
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
		}
	}
}
