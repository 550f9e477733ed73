/*
 * Shows the entitlement request history in a table below a date-range bar, and offers a cancel
 * button in column 4 of each row. A range change clears the rows and loads history for that range
 * from the entitlement cache of the current session. Each response message restyles every row of
 * its product and adds a new history row. UpdateRowStyle sets the button cell and then calls
 * ApplyRowColors for the status colours, and ThemeChanged reruns it over all rows. Every cache
 * lookup returns early when Core or the cache is null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AccountSelection;
using com.TalnoNor.Trading.commons.cache.EntitlementSystem;
using com.TalnoNor.Trading.controls.element;
using Core2;
using Entitlements;
using Formatting;
using OrderEntry2;
using QuickTableControls;
using Resources;
using EntitlementCache = EntitlementSubscriptions.ProductManager;

using RequestStatus = EntitlementSubscriptions.ProductRequestStatus;
using ProductHistoryItem = EntitlementSubscriptions.EntitlementRequest;
using EntitlementResponse = App.Alerts.EntitlementResponseMessage;
using Product = EntitlementSubscriptions.ProductEntitlement;
namespace App.Panels;

internal partial class ProductRequestsPanel : ApplicationPanelBase
{
	public ProductRequestsPanel(global::Charting.AppContext app)
		: base(app, satelite: false)
	{
		// Created before anything else because HandleResponse locks on it while it reads the cache
		// and changes rows.
		syncLock = new object();
		InitializeLayout();
		ThemeChanged();
		Localize();
	}

	private void InitializeLayout()
	{
		base.TopLevel = false;
		base.Dock = DockStyle.Fill;
		IsEmbedded = true;
		base.FormBorderStyle = FormBorderStyle.None;
		base.Visible = true;
		quickTable = new QuickTable();
		dateRangeBar = new NewTradeSelector(false, true);
		headerPanel = new Panel
		{
			Dock = DockStyle.Top,
			Height = 44,
			Padding = new Padding(19, 11, 19, 0)
		};
		headerPanel.Controls.Add(dateRangeBar);
		gridPanel = new Panel
		{
			Dock = DockStyle.Fill,
			Padding = new Padding(0, 2, 0, 2)
		};
		gridPanel.Controls.Add(quickTable);
		// The bound model carries no history item; rows with data are added later through
		// AddHistoryItem.
		quickTable.BindTable(new ProductRequestTableModel(global::Charting.AppContext.Instance.GetSettings(), null), this);
		quickTable.AutoSizeColumns = true;
		quickTable.Dock = DockStyle.Fill;
		// Button clicks are routed to OnCellButtonClick, which acts only on column 4, the cancel
		// column that UpdateRowStyle styles.
		quickTable.AfterButtonItem += OnCellButtonClick;
		quickTable.SortColumnIndex = 3;
		dateRangeBar.Dock = DockStyle.Fill;
		dateRangeBar.ReloadRequested += OnDateRangeChanged;
		dateRangeBar.AttachToHost(null);
		headerPanel.Controls.Add(dateRangeBar);
		// WinForms docks the control added last first, so the header added after this one takes
		// its 44 pixels at the top and the grid fills what remains.
		Controls.Add(gridPanel);
		Controls.Add(headerPanel);
	}

	public override void populate()
	{
		base.populate();
		dateRangeBar.RefreshSelection();
	}

	public override void UpdateSettings(bool showLots)
	{
		base.UpdateSettings(showLots);
		quickTable?.UpdateAllItems(resetColumnWidth: true);
	}

	public override void ThemeChanged()
	{
		base.ThemeChanged();
		if (quickTable != null)
		{
			// Restyling every row reloads the button images and status colours from the current
			// theme.
			for (int i = 0; i < quickTable.Rows.Count; i++)
			{
				UpdateRowStyle(quickTable.Rows[i]);
			}
		}
		dateRangeBar?.ThemeChanged();
	}

	public void HandleResponse(EntitlementResponse responseMessage)
	{
		EntitlementCache dCache = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.TradeRiskCache;
		if (dCache == null)
		{
			return;
		}
		lock (syncLock)
		{
			Product product = dCache.GetProduct(responseMessage.ProductId);
			if (product != null)
			{
				// Several history rows can share one product id. Each is restyled because its
				// cancel button state depends on the product's current status.
				foreach (TableRow item in quickTable.Rows.Where(row => row.Item is ProductRequestTableModel model && model.Number == product.ProductId).ToList())
				{
					UpdateRowStyle(item);
					item.RefreshColumns(item.Item);
				}
				// The response is recorded as a new history row built from the product's id and
				// symbol.
				ProductHistoryItem historyItem = new ProductHistoryItem(product.ProductId, product.Symbol);
				historyItem.ApplyResponse(responseMessage);
				AddHistoryItem(historyItem);
			}
		}
	}

	public void ReloadHistory()
	{
		if (quickTable != null)
		{
			quickTable.ResetRows();
			quickTable.RequestRepaint();
		}
	}

	private void AddHistoryItem(ProductHistoryItem historyItem)
	{
		ProductRequestTableModel model = new ProductRequestTableModel(Core.GetSettings(), historyItem);
		TableRow row = quickTable.GetOrCreateRow(model);
		UpdateRowStyle(row);
		row.RefreshColumns(model);
		quickTable.RequestRepaint();
	}

	private void UpdateRowStyle(TableRow row)
	{
		if (!(row?.Item is ProductRequestTableModel model) || !((Core == null ? null : global::Charting.UserSession.Current)?.DCache?.TradeRiskCache is EntitlementCache dCache))
		{
			return;
		}
		Product product = dCache.GetProduct(model.Number);
		// Only column 4 gets a style. Every other column keeps a null style and is left unchanged.
		for (int i = 0; i < quickTable.tableColumns.Count; i++)
		{
			CellStyle style = null;
			bool flag = true;
			if (i == 4)
			{
				style = new CellStyle();
				style.Kind = 174;
				style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
				style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
				// flag is true only when the product and the row are both Pending and the
				// product's UpdatedAt equals the row's DateTime, and the cell's IsEnabled is set
				// to the opposite. For example, product updated at 10:00 and pending gives flag
				// true for the 10:00 pending row and false for a 09:00 one.
				flag = product != null && product.Status == RequestStatus.Pending && model.Type == RequestStatus.Pending && product.UpdatedAt == model.DateTime;
			}
			if (style != null)
			{
				row.Cells[i, true].IsEnabled = !flag;
				row.Cells[i, true].Style = style;
			}
		}
		ApplyRowColors(row, model);
	}

	private void ApplyRowColors(TableRow row, ProductRequestTableModel productRequestItem)
	{
		if (row != null && productRequestItem != null)
		{
			// Only subscribe requests colour column 1.
			if (productRequestItem.Status == EntitlementProductRequestType.Subscribe)
			{
				row.Cells[1, true].HighlightColor = AppContext2.Instance.ThemeColors.Colors.ProductHistoryItemSubscribeForegroundColor;
			}
			// Column 2 is coloured for Approved, Rejected and Cancelled; any other status leaves
			// its highlight as it was.
			switch (productRequestItem.Type)
			{
			case RequestStatus.Approved:
				row.Cells[2, true].HighlightColor = AppContext2.Instance.ThemeColors.Colors.ProductHistoryItemApprovedForegroundColor;
				break;
			case RequestStatus.Rejected:
				row.Cells[2, true].HighlightColor = AppContext2.Instance.ThemeColors.Colors.ProductHistoryItemRejectedForegroundColor;
				break;
			case RequestStatus.Cancelled:
				row.Cells[2, true].HighlightColor = AppContext2.Instance.ThemeColors.Colors.ProductHistoryItemCancelledForegroundColor;
				break;
			}
		}
	}

	/// <summary>
	/// Rows are added as the history arrives; the caller clears the table before calling. A load
	/// that a later one has replaced adds no rows.
	/// </summary>
	private async Task LoadHistoryAsync(DateTime from, DateTime to)
	{
		// Example: load 1 is waiting on the cache when a second range change makes historyLoad 2.
		// When load 1 resumes, the check fails and it stops.
		int load = ++historyLoad;
		EntitlementCache dCache = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.TradeRiskCache;
		if (dCache == null)
		{
			return;
		}
		foreach (ProductHistoryItem item in await dCache.GetTradeHistoryAsync(from, to))
		{
			// Checked before every item, so a replaced load stops even partway through its
			// results.
			if (load != historyLoad)
			{
				return;
			}
			AddHistoryItem(item);
		}
	}

	private Task CancelRequestAsync(int productId)
	{
		EntitlementCache dCache = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.TradeRiskCache;
		if (dCache != null)
		{
			return dCache.CancelAsync(productId);
		}
		// With no cache nothing is sent, and a completed task is returned.
		return Task.CompletedTask;
	}

	public override void UpdateItemsAsync()
	{
		base.UpdateItemsAsync();
		quickTable?.ProcessUpdates();
	}

	/// <summary>
	/// A second range change clears the rows and starts a load that replaces the earlier one.
	/// </summary>
	private async void OnDateRangeChanged(DateRangeChangedArgs prms)
	{
		quickTable.ResetRows();
		await LoadHistoryAsync(prms.StartTime, prms.EndTime);
	}

	private void OnCellButtonClick(ITableItem item, int index)
	{
		// Clicks on any column other than the cancel column are ignored.
		if (index != 4)
		{
			return;
		}
		ProductRequestTableModel model = item as ProductRequestTableModel;
		if (model != null)
		{
			// The request is described by its formatted date, status and name, and this text is
			// inserted into the localized confirmation message.
			string text = $"{DateFormatter.FormatDateTime(model.DateTime)} {model.Status} {model.Name}";
			string text2 = global::Charting.Localization2.Translate("panel.Products.Request.CancelRequest");
			if (AdvancedMessageBox.ShowWithFocus(string.Format(global::Charting.Localization2.Translate("panel.Products.Request.CancelRequest.Message"), text), text2, MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.Yes)
			{
				// The model's Number is the product id, as the row matching in HandleResponse
				// relies on.
				CancelRequestAsync(model.Number);
			}
		}
	}
}
