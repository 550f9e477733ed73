/*
 * Shows one result model as a vertical table of parameter/value rows, built on a vertical
 * application panel and a QuickTable2 grid. A single ResultTableModel over the shared data cache
 * is stored as the data provider's item list. The provider's callbacks, wired in
 * InitializeDataProvider, resolve a row id, which is a column index written as a string, to a
 * label or value from that first model. BuildProviderItems describes one provider row per model
 * column, with default colours that saved settings can override. Two conditional alerts colour the
 * value cell of a matching row, using the up or down theme colour depending on the sign of the
 * value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alerts;
using App.Assets;
using Calendar;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.util;
using HotKeys;
using Localization;
using MarketData;
using QuickTables;

namespace App.ResultPanels
{
	public class ResultTablePanel : VerticalApplicationPanel
	{
		private BovespaDataCache bovespaData;
		private AccountDetailsRow detailsRow;
		private ConditionalAlert highLevelAlert;
		private ConditionalAlert lowLevelAlert;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ResultTablePanel"/>.
		/// </summary>
		/// <param name="baseApplication">Приложение.</param>
		/// <param name="sett">Настройки.</param>
		/// <param name="bovespaDataCache">Кэш данных борсы.</param>
		public ResultTablePanel(AppContext2.AppContext baseApplication, SessionSettings sett, BovespaDataCache bovespaDataCache)
			: base(baseApplication, sett)
		{
			// VerticalPanelDataProvider is used by InitializeTableItems further down, so it must
			// already exist at this point; InitializeDataProvider is where it gets created.
			detailsRow = new AccountDetailsRow();
			application = baseApplication;
			settings = sett;
			bovespaData = bovespaDataCache;

			this.TopLevel = false;
			this.Dock = DockStyle.Top;
			this.Height = 175;
			// Embedded use: no linking, grouping, symbol change, resizing, toolbar, status bar or
			// border, since the panel sits inside another control.
			SupportsLinking = supportsGrouping = supportsSymbolChange = false;
			allowResize = false;
			showToolbar = false;
			showStatusBar = false;
			this.Visible = true;
			isEmbedded = true;
			this.FormBorderStyle = FormBorderStyle.None;
			// Runs before the grid is created so that the model list is already in place when
			// ReInitialize refreshes the table.
			InitializeTableItems();
			this.quickTable = new QuickTable2();
			this.quickTable.init(this.detailsRow, null);
			this.quickTable.Location = new Point(0, 0);
			this.quickTable.Dock = DockStyle.Fill;
			this.quickTable.leftHalfColumn = false;
			this.quickTable.rightHalfColumn = false;
			this.quickTable.enableTotal = true;
			this.quickTable.HeaderVisible = true;
			this.quickTable.IsLowFrequency = false;
			this.quickTable.Flags = 2;
			this.quickTable.SortedColumnIndex = 3;
			this.quickTable.enableTotals = true;
			this.quickTable.AllowTotal = false;
			this.quickTable.ToolStrip = this.toolStrip;
			this.quickTable.enableContextMenu = false;
			this.quickTable.enableEditParametersContextMenu = true;
			this.quickTable.modeColumns = GridGroupMode.Columns;
			// Column 0 holds parameter names and column 1 holds values, matching the headers set
			// in Localize.
			this.quickTable.tableColumns[0].Alignment = DataGridViewContentAlignment.MiddleLeft;
			this.quickTable.tableColumns[1].Alignment = DataGridViewContentAlignment.MiddleRight;
			this.quickTable.adjustTotalPanel = true;
			this.quickTable.IsChartCell = true;
			this.quickTable.SelectionMode = QuickTables.SelectionMode.None;
			this.quickTable.tableColumns[1].TextAlignment = ColumnAlignment.Right;
			this.UpdatePanelName();
			this.BuildPopupMenu(true);
			ProcessHotkeysMenu();
			this.SetPadding(new Padding(0));
			this.Controls.Add(this.quickTable);

			// Set before ReInitialize, ThemeChanged and Localize run at the end of construction;
			// InitializeAlerts comes last because it works on the grid items and then re-sorts
			// them.
			isInitialized = true;
			ReInitialize();
			ThemeChanged();
			Localize();
			InitializeAlerts();
		}

		/// <summary>
		/// Обновляет состояние панели результата.
		/// </summary>
		public override void populate()
		{
			base.populate();
			this.quickTable.table.UpdateItems();
		}

		private void InitializeAlerts()
		{
			// Reuses a visible item named alert.HighLevelAlert that is already in the grid's
			// items; a hidden item with that name does not match, and a new alert is added
			// instead.
			highLevelAlert = this.quickTable.table.items.Where(alert => alert.visible && string.Equals(alert.name, "alert.HighLevelAlert")).FirstOrDefault() as ConditionalAlert;
			if (highLevelAlert is null)
			{
				this.highLevelAlert = new ConditionalAlert();
				this.highLevelAlert.name = "alert.HighLevelAlert";
				this.highLevelAlert.dataGridViewColumnHeader = Localizer.Lang(this.highLevelAlert.name);
				this.highLevelAlert.visible = true;
				this.highLevelAlert.autohide = true;

				this.highLevelAlert.columns.Add(new ConditionGroup());
				// Both conditions go into one group: column 0 uses the localized WinDistInd label
				// with a leading space, and column 1 uses the Positive type against "0".
				this.highLevelAlert.columns[0].param.Add(new ColumnCondition(0, 0, " " + Localizer.Lang("panel.synolio.resultTable.WinDistInd")));
				this.highLevelAlert.columns[0].param.Add(new ColumnCondition(1, DataColumnType.Positive, "0"));
				this.highLevelAlert.AddBoundColumns(this.highLevelAlert.columns[0].param, true, false);

				var alert = new ColorizeRowAction(this.highLevelAlert);
				alert.isCustomOrder = false;
				alert.ForeColor = ThemeManager.Current2().ThemePalette.TableValueUpForeColor;
				alert.BackColor = Color.Empty;
				// Only the value column, index 1, is coloured, with the theme's up colour and no
				// background.
				alert.ColumnIndexes.Add(1);
				this.highLevelAlert.AddAction(alert);

				this.highLevelAlert.isModifyOriginalItem = true;
				this.quickTable.table.items.Add(this.highLevelAlert);
			}
			else
			{
				// For an existing alert only the colours of its first action are refreshed from
				// the current theme; its conditions are kept as found.
				var alert = highLevelAlert.varChangers[0] as ColorizeRowAction;
				alert.ForeColor = ThemeManager.Current2().ThemePalette.TableValueUpForeColor;
				alert.BackColor = Color.Empty;
			}

			lowLevelAlert = this.quickTable.table.items.Where(alert => alert.visible && string.Equals(alert.name, "alert.LowLevelAlert")).FirstOrDefault() as ConditionalAlert;
			if (lowLevelAlert is null)
			{
				this.lowLevelAlert = new ConditionalAlert();
				this.lowLevelAlert.name = "alert.LowLevelAlert";
				this.lowLevelAlert.dataGridViewColumnHeader = Localizer.Lang(this.lowLevelAlert.name);
				this.lowLevelAlert.visible = true;
				this.lowLevelAlert.autohide = true;
				this.lowLevelAlert.columns.Add(new ConditionGroup());
				this.lowLevelAlert.columns[0].param.Add(new ColumnCondition(0, 0, " " + Localizer.Lang("panel.synolio.resultTable.WinDistInd")));
				// Same layout as the high-level alert, but it uses the Negative type on column 1
				// and the theme's down colour.
				this.lowLevelAlert.columns[0].param.Add(new ColumnCondition(1, DataColumnType.Negative, "0"));
				this.lowLevelAlert.AddBoundColumns(this.lowLevelAlert.columns[0].param, true, false);

				var alert = new ColorizeRowAction(this.lowLevelAlert);
				alert.isCustomOrder = false;
				alert.ForeColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
				alert.BackColor = Color.Empty;
				alert.ColumnIndexes.Add(1);
				this.lowLevelAlert.AddAction(alert);

				this.lowLevelAlert.isModifyOriginalItem = true;
				this.quickTable.table.items.Add(this.lowLevelAlert);
			}
			else
			{
				var alert = lowLevelAlert.varChangers[0] as ColorizeRowAction;
				alert.ForeColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
				alert.BackColor = Color.Empty;
			}
			
			// Alerts are rebuilt and items re-sorted once, after both alerts are in place.
			this.quickTable.RebuildAlerts();
			this.quickTable.doSortItems();
		}

		private void InitializeTableItems()
		{
			List<ResultTableModel> tableList = new List<ResultTableModel>();

			#region table1Provider

			// The list holds exactly one model; GetColumnValue and GetColumnKeys read only element
			// 0.
			tableList.Add(new ResultTableModel(bovespaData));

			this.VerticalPanelDataProvider.VerticalPanelDataProviderItem = tableList;

			#endregion
		}

		/// <summary>
		/// Performs actions needed to reinitialize panel.
		/// </summary>
		public override void ReInitialize()
		{
			// When called off the UI thread, the call is queued to the UI thread with BeginInvoke
			// and returns at once, so the work finishes later.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new ActionCallback(ReInitialize));
				return;
			}
			base.ReInitialize();
			// BuildProviderItems reads the old PossibleLists to keep saved colours before they are
			// replaced, and the XML settings are applied afterwards.
			this.VerticalPanelDataProvider.PossibleLists = ResultTablePanel.BuildProviderItems(VerticalPanelDataProvider, settings);
			this.VerticalPanelDataProvider.GetDataFromXML(VerticalPanelDataProvider, settings);
			this.RefreshTable();
		}

		/// <summary>
		/// Возвращает заголовок панели.
		/// </summary>
		public override string PanelHeader
		{
			get
			{
				return Localizer.Lang("panel.synolio.resultTable.Name");
			}
		}
		
		/// <summary>
		/// Инициализирует провайдера данных.
		/// </summary>
		public override void InitializeDataProvider()
		{
			VerticalPanelDataProvider = new VerticalPanelDataProvider2(settings);

			// Each handler below is a method of this class: labels and values by key, visible
			// column keys for XML templates, clearing the model list, and an empty fill.
			VerticalPanelDataProvider.PossibleLists = ResultTablePanel.BuildProviderItems(VerticalPanelDataProvider, settings);
			VerticalPanelDataProvider.GetStringFromKeyHandler = GetValueLabel;
			VerticalPanelDataProvider.GetValueFromKeyHandler = GetValueObject;
			VerticalPanelDataProvider.GetXmlSettingsTemplateHandler = GetColumnKeys;
			VerticalPanelDataProvider.ResetTableDataHandler = ClearItems;
			VerticalPanelDataProvider.FillFromVpItemHandler = CreateEmptyItems;
		}

		/// <summary>
		/// The key is the column index as a string, matching the ids from BuildProviderItems; key
		/// "3" returns the label of column 3 of the first model and sets value to that column's
		/// value. A non-numeric key or a missing list is caught, reported through
		/// Utils.NeedPublish, and gives "" with value null.
		/// </summary>
		private static string GetColumnValue(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, out object value)
		{
			value = null;

			try
			{
				var tableItems = VerticalPanelDataProvider.VerticalPanelDataProviderItem as List<ResultTableModel>;

				var id = int.Parse(key);

				return tableItems[0].getColumnLabel(id, out value);
			}
			catch (Exception e)
			{
				Utils.NeedPublish(e);
			}
			return "";
		}

		/// <summary>
		/// Возвращает подпись значения по ключу.
		/// </summary>
		/// <param name="key">Ключ.</param>
		/// <param name="provider">Провайдер.</param>
		/// <param name="settings">Настройки.</param>
		/// <returns>Строка.</returns>
		public string GetValueLabel(string key, VerticalPanelDataProvider2 provider = null, SessionSettings settings = null)
		{
			// The provider and settings arguments are ignored; the panel's own provider is always
			// used.
			return GetColumnValue(key, this.VerticalPanelDataProvider, out _);
		}

		/// <summary>
		/// Возвращает значение по ключу.
		/// </summary>
		/// <param name="key">Ключ.</param>
		/// <param name="provider">Провайдер.</param>
		/// <param name="settings">Настройки.</param>
		/// <returns>Значение.</returns>
		public object GetValueObject(string key, VerticalPanelDataProvider2 provider = null, SessionSettings settings = null)
		{
			GetColumnValue(key, this.VerticalPanelDataProvider, out var value);
			return value;
		}

		/// <summary>
		/// Формирует перечень элементов провайдера данных.
		/// </summary>
		/// <param name="VerticalPanelDataProvider">Провайдер.</param>
		/// <param name="sett">Настройки.</param>
		/// <returns>Перечень параметров.</returns>
		public static List<VerticalPanelDataProviderItem> BuildProviderItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
		{
			List<VerticalPanelDataProviderItem> newTableProviderItems = new List<VerticalPanelDataProviderItem>();
			// A model created without a cache is used only to read the column count, column
			// parameters and data types.
			var jtItem = new ResultTableModel();

			#region table1Provider
			for (var k = 0; k < jtItem.ColumnCount(); k++)
			{
				// Looks up a previously built row with the same id so that user-chosen colours
				// survive a rebuild; with no earlier list every row gets the defaults.
				var vpProvItem = VerticalPanelDataProvider.PossibleLists == null || VerticalPanelDataProvider.PossibleLists.Count == 0 ? null : VerticalPanelDataProvider.PossibleLists.Find(m => m.Id == k.ToString());
				var columnParam = jtItem.GetColumnParams(k);
				var valueColor = Color.Empty;
				var headerColor = Color.Empty;

				var additionalProperties = new List<DynProperty>();
				// Default colours: columns 0 and 3 are green, columns 1 and 4 are yellow, column 6
				// has a green header and a yellow value, and all other columns use Color.Empty.
				if (k == 0 || k == 3)
				{
					valueColor = headerColor = ThemeManager.Current2().ThemePalette.SynolioResultControl_GreenItemColor;
				}
				else if (k == 1 || k == 4)
				{
					valueColor = headerColor = ThemeManager.Current2().ThemePalette.SynolioResultControl_YellowItemColor;
				}

				if (k == 6)
				{
					headerColor = ThemeManager.Current2().ThemePalette.SynolioResultControl_GreenItemColor;
					valueColor = ThemeManager.Current2().ThemePalette.SynolioResultControl_YellowItemColor;
				}

				// When an earlier row exists, all four of its colours replace the defaults, even
				// if they are empty; for example, column 6 with no earlier row shows a green
				// header and a yellow value.
				newTableProviderItems.Add(new VerticalPanelDataProviderItem()
				{
					id = k.ToString(),
					Hidden = columnParam.hidden,
					visible = !columnParam.hidden,
					localizationKey = columnParam.name,
					SortIndex = k,
					ValueBackColor = vpProvItem is null ? Color.Empty : vpProvItem.ValueBackColor,
					ValueForeColor = vpProvItem is null ? valueColor : vpProvItem.ValueForeColor,
					HeaderBackColor = vpProvItem is null ? Color.Empty : vpProvItem.HeaderBackColor,
					HeaderForeColor = vpProvItem is null ? headerColor : vpProvItem.HeaderForeColor,
					ValueDataType = jtItem.GetDataType(k),
					AdditionalProperties = additionalProperties
				});
			}
			// SortIndex equals k, so the sort keeps the rows in column order.
			newTableProviderItems.Sort((a, b) => a.SortIndex.CompareTo(b.SortIndex));
			#endregion
			return newTableProviderItems;
		}

		/// <summary>
		/// Registered as the fill handler; it always yields an empty list.
		/// </summary>
		public static List<VerticalPanelDataProviderItem> CreateEmptyItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
		{
			return new List<VerticalPanelDataProviderItem>();
		}

		/// <summary>
		/// Обработчик события получения заголовков для xml настроек.
		/// </summary>
		/// <param name="VerticalPanelDataProvider">Провайдер.</param>
		/// <param name="sett">Настройки.</param>
		/// <returns>Перечень.</returns>
		public static List<string> GetColumnKeys(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
		{
			// If the item list is not a ResultTableModel list, the result is empty; otherwise only
			// the first model is used.
			var datas = VerticalPanelDataProvider.VerticalPanelDataProviderItem as List<ResultTableModel>;

			List<string> idList = new List<string>();

			if (datas != null)
			{
				foreach (int key in ResultTablePanel.GetVisibleColumnIndexes(datas[0]))
				{
					idList.Add(key.ToString());
				}
			}

			return idList;
		}

		/// <summary>
		/// Возвращает индексы видимых столбцов.
		/// </summary>
		/// <param name="synolioResultTableItem">Элемент таблицы.</param>
		/// <returns>Перечень.</returns>
		public static List<int> GetVisibleColumnIndexes(ResultTableModel synolioResultTableItem)
		{
			// A null model gives an empty list; with five columns where column 2 is hidden, the
			// result is 0, 1, 3, 4.
			List<int> indexes = new List<int>();
			if (synolioResultTableItem is null)
			{
				return indexes;
			}

			for (var index = 0; index < synolioResultTableItem.ColumnCount(); index++)
			{
				if (!synolioResultTableItem.GetColumnParams(index).hidden)
					indexes.Add(index);
			}

			return indexes;
		}

		/// <summary>
		/// Возвращает список доступных колонок в режиме добавления колонок.
		/// </summary>
		/// <param name="synolioResultTableItem">Элемент таблицы.</param>
		/// <returns>Перечень столбцов.</returns>
		public static List<string> GetVisibleColumnLabels(ResultTableModel synolioResultTableItem)
		{
			List<string> cols = new List<string>();
			foreach (var key in ResultTablePanel.GetVisibleColumnIndexes(synolioResultTableItem))
			{
				var localizationKey = synolioResultTableItem.GetColumnParams(key).name;
				// Columns whose localization key Localizer.IsNullOrEmpty rejects are left out, so
				// the result can be shorter than the visible index list.
				if (!Localizer.IsNullOrEmpty(localizationKey))
					cols.Add(localizationKey);
			}

			return cols;
		}

		/// <summary>
		/// Очищает таблицу.
		/// </summary>
		/// <param name="VerticalPanelDataProvider">Провайдер данных.</param>
		public static void ClearItems(VerticalPanelDataProvider2 VerticalPanelDataProvider)
		{
			// Empties the shared model list in place, so GetColumnValue and GetColumnKeys then see
			// no models.
			var tableItems = VerticalPanelDataProvider.VerticalPanelDataProviderItem as List<ResultTableModel>;
			if (tableItems != null)
				tableItems.Clear();
		}

		/// <summary>
		/// Localize this panel.
		/// </summary>
		public override void Localize()
		{
			base.Localize();

			// Skipped while the grid has not been created yet.
			if (this.quickTable != null)
			{
				// HeaderText and localizationKey both receive the translated string.
				this.quickTable.tableColumns[0].HeaderText = this.quickTable.tableColumns[0].localizationKey = Localizer.Lang("panel.synolio.resultTable.Parameter");
				this.quickTable.tableColumns[1].HeaderText = this.quickTable.tableColumns[1].localizationKey = Localizer.Lang("panel.synolio.resultTable.Value");
				this.quickTable.RedrawHeader();
			}
		}

		/// <summary>
		/// Получить свойства.
		/// </summary>
		public override System.Collections.ArrayList Properties
		{
			get
			{
				// The base property list is extended with the cache's own properties, so one list
				// carries both.
				System.Collections.ArrayList pl = base.Properties;
				pl.AddRange(bovespaData.getProperties());
				return pl;
			}
		}

		/// <summary>
		/// Обработчик события заполнения.
		/// </summary>
		/// <param name="properties">Свойства.</param>
		public override void callBack(System.Collections.ArrayList properties)
		{
			// The same list goes to the base class and then to the data cache, in line with
			// Properties, which combines both sources.
			base.callBack(properties);
			bovespaData.setProperties(properties);
		}
	}
}
