/*
 * Adapts account-operation import to a generic item importer: each cell is routed by column index
 * through TrySetValue into an AccountOperationItemData, which accepts or rejects it by per-column
 * rules. The constructor fixes fourteen columns and their translated headers. It then queues
 * LoadOperationLabels on the thread pool, which fetches the operation labels from the provider and
 * writes them into the column header hints of one template item, together with the
 * settlement-system tooltip and the date-format hints. CreateItem returns that template for null
 * parameters, and GetColumnIndex searches it, while each imported row gets its own item with fresh
 * data and the app settings.
 */
using Accounts;
using Core2;
using Import;
using Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace AccountImport {
	public class AccountOperationsImportModel : ItemImporter<ImportAccountOperationItem> {
		private readonly List<int> allowedImportColumns;
		private readonly List<string> defaultHeaders;
		private readonly ImportAccountOperationItem importItem;
		private readonly IOperationImporterProvider importerProvider;
		private string columnDescriptions;
		private string settlementSystemTooltip;

		public List<int> AllowedImportColumns => allowedImportColumns;
		public List<string> DefaultHeaders => defaultHeaders;
		public string Title => Charting.Localization2.Translate("screen.ImportAccountOperations.Title");
		public AccountOperationsImportModel(IOperationImporterProvider accountOperationImporterProvider) {
			// Indices 0 to 13 match both the header order below and the cases handled in
			// TrySetValue.
			allowedImportColumns = new List<int>() {
				0,
				1,
				2,
				3,
				4,
				5,
				6,
				7,
				8,
				9,
				10,
				11,
				12,
				13
			};

			defaultHeaders = new List<string>() {
				Charting.Localization2.Translate("screen.ImportAccountOperations.Account"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.OperationLabel"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.SummLabel"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.BasisLabel"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.CounterAccountLabel"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.CounterSummLabel"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.CreatedAtLabel"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.SettlementDateLabel"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.OrderIdLabel"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.TradeIdLabel"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.SettlementSystem"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.SessionId"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.PositionId"),
				Charting.Localization2.Translate("screen.ImportAccountOperations.Details")
			};

			// columnDescriptions must start empty because LoadOperationLabels appends to it with
			// +=.
			columnDescriptions = string.Empty;
			this.settlementSystemTooltip = string.Empty;

			importItem = new ImportAccountOperationItem(null, null);
			// importerProvider and importItem are assigned before the work item is queued, since
			// LoadOperationLabels reads both.
			importerProvider = accountOperationImporterProvider;

			string settlementSystemTooltip = Charting.Localization2.Translate("screen.ImportAccountOperations.SettlementSystem.Tooltip");
			if (!string.IsNullOrEmpty(settlementSystemTooltip)) {
				// Each comma becomes a line break, so "A,B" shows as two lines in the header hint.
				this.settlementSystemTooltip = settlementSystemTooltip.Replace(",", Environment.NewLine);
			}

			// The load runs off the calling thread, so the constructor returns before the labels
			// and tooltips are in place.
			ThreadPool2.QueueUserWorkItem(new WaitCallback(LoadOperationLabels), null);
		}

		/// <summary>
		/// With null parameters the shared template item itself is returned; any other dictionary,
		/// even an empty one, yields a new item, and its entries are not read.
		/// </summary>
		public ImportAccountOperationItem CreateItem(Dictionary<string, string> importParams) {
			if (importParams == null) {
				return importItem;
			}
			Charting.AppContext appContext = Charting.AppContext.Instance;
			return new ImportAccountOperationItem(new AccountOperationItemData(), appContext.GetSettings());
		}

		/// <summary>
		/// The result's message is always empty; only the accept or reject flag varies.
		/// </summary>
		public ItemUpdateResult TryUpdateItemValue(ImportAccountOperationItem item, int columnIndex, string value) {
			return new ItemUpdateResult(TrySetValue(item.Data, columnIndex, value), string.Empty);
		}

		/// <summary>
		/// Returns true when the cell was stored. Columns 0 to 3 reject empty values, columns 4, 5
		/// and 8 to 11 take any value, and indices outside 0 to 13 return false.
		/// </summary>
		bool TrySetValue(AccountOperationItemData data, int columnIndex, string value) {
			switch (columnIndex) {
			case 0:
				if(string.IsNullOrEmpty(value)) {
					return false;
				}
				data.SetAccount(value);
				return true;
			case 1:
				if(string.IsNullOrEmpty(value)) {
					return false;
				}
				// A non-numeric value leaves the id at 0, so it passes only if 0 is a known label
				// id; an id missing from the provider's labels falls through to return false.
				int.TryParse(value, out int operationLabelId);
				if(importerProvider.GetOperationLabels().ContainsKey(operationLabelId)) {
					data.SetOperationLabelId(value);
					return true;
				}
				break;
			case 2:
				if(string.IsNullOrEmpty(value)) {
					return false;
				}
				data.SetSumm(value);
				return true;
			case 3:
				if(string.IsNullOrEmpty(value)) {
					return false;
				}
				data.SetAccountOperationBasisRowId(value);
				return true;
			case 4:
				data.SetCounterAccount(value);
				return true;
			case 5:
				data.SetCounterSumm(value);
				return true;
			// Values that do not match dd-MM-yyyy HH:mm are rejected; a matching value, or an empty
			// cell, is stored as given.
			case 6:
				if (DateTime.TryParseExact(value, "dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
				{
					data.SetCreatedAt(date.ToString("dd-MM-yyyy HH:mm"));
				}
				else if (!string.IsNullOrEmpty(value))
				{
					return false;
				}
				data.SetCreatedAt(value);
				return true;
			case 7:
				if(DateTime.TryParseExact(value, "dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime chek_date)) {
					data.SetSettlementDate(chek_date.ToString("dd-MM-yyyy HH:mm"));
				} else if(!string.IsNullOrEmpty(value)) {
					return false;
				}
				data.SetSettlementDate(value);
				return true;
			case 8:
				data.SetOrderRawId(value);
				return true;
			case 9:
				data.SetTradeRowId(value);
				return true;
			case 10:
				data.SetSettlementSystemRawId(value);
				return true;
			case 11:
				data.SetSessionRowId(value);
				return true;
			case 12:
				// The position must be a positive integer only when the settlement-system cell
				// already holds an integer other than 95 and the position cell is non-empty. For
				// example, system "12" with position "0" is rejected, while an empty system cell
				// lets "abc" through. The check reads column 10 from the data, so it depends on
				// that column being set before this one.
				if(
					int.TryParse(data.GetSettlementSystemRawId(), out int settlementSystemId) &&
					settlementSystemId != 95 &&
					!string.IsNullOrEmpty(value)) {
					if(!int.TryParse(value, out int positionId) || positionId <= 0) {
						return false;
					}
				}
				data.SetPositionRowId(value);
				return true;
			case 13:
				// Details longer than 128 characters are rejected; exactly 128 is accepted.
				if(value.Length > 128) {
					return false;
				}
				data.SetDetails(value);
				return true;
			}
			return false;
		}

		public int GetColumnIndex(string columnName) {
			// The lookup runs against the template item's columns, limited to the allowed indices.
			return ColumnLookup.GetColumnIndex(importItem, columnName, AllowedImportColumns);
		}

		/// <summary>
		/// The hints go on the template item's column params: column 1 lists the operation labels,
		/// column 10 the settlement systems, and both date columns show the expected format.
		/// </summary>
		void UpdateColumnTooltips() {
			importItem.GetColumnParams(1).HeaderHint = columnDescriptions;
			importItem.GetColumnParams(10).HeaderHint = settlementSystemTooltip;
			importItem.GetColumnParams(7).HeaderHint = "dd-MM-yyyy HH:mm";
			importItem.GetColumnParams(6).HeaderHint = "dd-MM-yyyy HH:mm";
		}

		void LoadOperationLabels(object state) {
			Dictionary<int, string> operationLabels = importerProvider.GetOperationLabels();
			foreach(int id in operationLabels.Keys) {
				// Each label adds a line such as "3 - label text", so the hint lists every id that
				// the column 1 check accepts.
				columnDescriptions += $"{id} - {operationLabels[id]}{Environment.NewLine}";
			}
			UpdateColumnTooltips();
		}

		public string BuildImportDescription(AccountOperationItemData accountOperationItemData) {
			return importerProvider.GetImportDescription(accountOperationItemData);
		}
	}
}
