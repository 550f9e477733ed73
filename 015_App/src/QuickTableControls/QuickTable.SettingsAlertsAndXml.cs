/*
 * Implements searching, saved settings, alert highlighting and XML persistence for the table
 * control. Search walks the visible non-group rows and cells and replaces selectedItemIds with the
 * item ids whose text matches, then scrolls and raises a selection change. SaveState, callBack and
 * RestoreGroupsState carry group expansion and display options through PropertyItem lists.
 * StateXml, BuildXml, AlertsXml and LoadXml write and read fonts, sort attributes, per-column
 * layout and colours, and the filterModel alerts. SetAlerts, RefreshAlerts and ResetAlerts run
 * filterModel.Apply over the rows in rowsByItemId, which is also the lock every row walk takes,
 * and then hide or drop rows; throughout, columns and tableColumns are read with the same index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Accounts;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using Resources;
using Screens;
using TableAlerts;
using App.Shared;
using Alert = OrderTypes.Alert;
using Condition2 = OrderTypes.Condition;

#pragma warning disable CS0168, CS0169, CS0414, CS0219, CS0649
namespace QuickTableControls
{
    /// <summary>
    /// QuickTable - элемент управления таблицей. Реализует внешний вид и функциональность таблиц
    /// </summary>
    [ScreenName("QuickTable")]
    public partial class QuickTable : Control
        , IPropertyProvider
        , ILocalized
        , IQuickTableHost
        , IColumnSource
        , IColumnStateProvider
        , CellBase
        , ICommandHandler<QuickTableCommand>
        , IChartQuantityHost
    {
        /// <summary>
        /// Удаляет из таблицы все колонки, удовлетворяющие условию предиката.
        /// </summary>
        /// <param name="predicate"></param>
        public void RemoveWhere(Predicate<QuickTableColumn> predicate)
        {
            // Matches are gathered into a separate list first, so that no removal runs while
            // this.columns is being enumerated by the loop above.
            var columns2Remove = new List<QuickTableColumn>();

            foreach (QuickTableColumn column in this.columns)
            {
                if (predicate.Invoke(column))
                {
                    columns2Remove.Add(column);
                }
            }

            foreach (QuickTableColumn column2remove in columns2Remove)
            {
                this.RemoveColumnBindings(column2remove);
            }

            // ResetIndex runs on each remaining column only after every removal is done, so each
            // column sees the final column set.
            foreach (QuickTableColumn column in this.columns)
            {
                column.ResetIndex();
            }

            // The order matters: row cells are resized to the new column count before comparers
            // are rebuilt and the whole table is refreshed.
            this.ResizeRowCells();
            this.EnsureComparers();
            this.RefreshAll();
        }

        /// <summary>
        /// Метод производит поиск по контентному тексту
        /// </summary>
        /// <param name="str">Строка, которую необходимо найти</param>
        /// <param name="match_cases">учитывать регистр</param>
        /// <param name="match_wwords">только полные совпадения</param>
        /// <param name="startsWith">начало содержимого ячейки должно совпадать с str</param>
        public void Search(string str, bool match_cases, bool match_wwords, bool startsWith)
        {
            // The previous selection is dropped up front, and the list built below replaces it
            // wholesale, so a search with no hits leaves nothing selected.
            this.selectedItemIds.Clear();
            List<string> itemIdList = new List<string>();

            for (int i = 0; i < this.rows.Count; i++)
            {
                if (this.rows[i].Visible && !(this.rows[i] is GroupRow))
                {
                    for (int j = 0; j < this.columns.Count; j++)
                    {
                        // tableColumns and columns are indexed with the same j, and a cell is
                        // searched only when the column is visible and not hidden.
                        if (this.tableColumns[j].Visible && !this.columns[j].Hidden)
                        {
                            QuickTableCell cell = this.rows[i].Cells[j, true];

                            // With match_wwords the startsWith flag is ignored, and the whole cell
                            // text must equal the query.
                            if (match_wwords)
                            {
                                // The text compared is the cell's Text, or its Value.ToString()
                                // when Text is empty, or the empty string when both are missing.
                                string s = "";
                                if (!string.IsNullOrEmpty(cell.Text))
                                {
                                    s = cell.Text;
                                }
                                else if (cell.Value != null)
                                {
                                    s = cell.Value.ToString();
                                }

                                // string.Compare with ignoreCase = !match_cases gives equality of
                                // the whole string; for example, "ABC" and "abc" match only when
                                // match_cases is false.
                                if (string.Compare(s, str, !match_cases) == 0)
                                {
                                    // A row can match in several cells, so the Contains check
                                    // keeps each item id once in the result.
                                    if (!itemIdList.Contains(this.rows[i].Item.ItemId))
                                        itemIdList.Add(this.rows[i].Item.ItemId);
                                }
                            }
                            else
                            {
                                string s = "";
                                if (!string.IsNullOrEmpty(cell.Text))
                                {
                                    s = cell.Text;
                                }
                                else if (cell.Value != null)
                                {
                                    s = cell.Value.ToString();
                                }

                                // For a case-insensitive search both sides are lowered; str stays
                                // lowered for later cells, and lowering it again changes nothing.
                                if (!match_cases)
                                {
                                    s = s.ToLower();
                                    str = str.ToLower();
                                }

                                // With startsWith the cell must begin with the query; otherwise
                                // any position counts. For example, "Apple" with the query "pl"
                                // matches by IndexOf but not by StartsWith.
                                if (startsWith)
                                {
                                    if (s.StartsWith(str))
                                    {
                                        if (!itemIdList.Contains(this.rows[i].Item.ItemId))
                                            itemIdList.Add(this.rows[i].Item.ItemId);
                                    }
                                }
                                else
                                {
                                    if (s.IndexOf(str) != -1)
                                    {
                                        if (!itemIdList.Contains(this.rows[i].Item.ItemId))
                                            itemIdList.Add(this.rows[i].Item.ItemId);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            this.selectedItemIds = itemIdList;

            // The view scrolls only when none of the matched rows is already shown, and then it
            // scrolls to the first match in row order.
            bool visible = false;

            foreach (string s in this.selectedItemIds)
            {
                if (FindRow(s).IsShown)
                {
                    visible = true;
                    break;
                }
            }

            if (!visible && this.selectedItemIds.Count != 0)
            {
                this.ScrollToRow(this.FindRow(this.selectedItemIds[0]));
            }

            this.RaiseSelectionChanged();
            // The redraw flag is set after the selection event, so the new selection is painted on
            // the next pass.
            this.tableView.NeedsRedraw = true;
        }

        /// <summary>
        /// Переопределенный метод сохранения состояния компонента в маске. Используется при выгрузки маски.
        /// </summary>
        /// <returns>Свойства для сериализации</returns>
        public PropertyItem SaveState()
        {
            // SaveGroupExpansion runs first so that groupsExpanded holds the current expansion
            // before it is written out.
            this.SaveGroupExpansion();
            string state = string.Empty;

            if (this.groupsExpanded != null)
                foreach (string key in this.groupsExpanded.Keys)
                {
                    // Each group is written as key, ";>^", its bool, then "^^;+". For example, EUR
                    // expanded and USD collapsed give "EUR;>^True^^;+USD;>^False^^;+".
                    state += key + ";>^" + this.groupsExpanded[key] + "^^;+";
                }

            return new PropertyItem("groupsState", state, 3, "property.hidden");
        }

        private void RestoreGroupsState(string value)
        {
            // An empty or missing state leaves groupsExpanded and the rows as they are.
            if (string.IsNullOrEmpty(value)) return;

            // This parses the format SaveState writes: entries split on "^^;+", then each entry
            // split on ";>^" into key and bool.
            string[] groups = value.Split(new string[] { "^^;+" }, StringSplitOptions.RemoveEmptyEntries);
            if (groups == null || groups.Length == 0) return;

            // The dictionary is replaced rather than merged, so groups that are absent from the
            // saved string lose their earlier entries.
            groupsExpanded = new Dictionary<string, bool>();

            for (int i = 0; i < groups.Length; i++)
            {
                string[] part = groups[i].Split(new string[] { ";>^" }, StringSplitOptions.RemoveEmptyEntries);

                // Malformed entries that do not split into exactly two parts are skipped. A second
                // part that is not "True" or "False" makes bool.Parse throw, which ends in
                // callBack's catch.
                if (part == null || part.Length != 2) continue;

                // A key that appears twice keeps its last value.
                groupsExpanded[part[0]] = bool.Parse(part[1]);
            }

            // Under the rows' lock, as the groups' rebuild (a background job of LoadXml's) swaps them.
            lock (rowsByItemId)
            foreach (KeyValuePair<string, GroupRow> groupRow in this.visibleRows)
            {
                // A group is expanded when it was saved as expanded, or for every group when
                // collapseGroups is false. Groups saved as collapsed are not collapsed here, only
                // left as they are.
                if ((groupsExpanded.ContainsKey(groupRow.Value.GroupKey) && groupsExpanded[groupRow.Value.GroupKey]) || !collapseGroups)
                {
                    groupRow.Value.Expand();
                }
            }
        }

        /// <summary>
        /// Метод отработает при получения состояния компонента после выгрузки маски. Т.е. по сути это вычитывание своих свойств из маски.
        /// </summary>
        /// <param name="properties">Свойства для сериализации</param>
        public void callBack(ArrayList properties)
        {
            // Each property is optional: a missing entry leaves the current setting. A failed cast
            // logs the error and skips the remaining properties, but the redraw below still runs.
            try
            {
                PropertyItem prop = PropertyItem.Find(properties, "property.autosize");

                if (prop != null)
                {
                    IsInteractive = (bool)prop.Value;
                }

                prop = PropertyItem.Find(properties, "property.AutoSort");

                if (prop != null)
                {
                    autoSort = (bool)prop.Value;
                }

                prop = PropertyItem.Find(properties, "property.gridShow");

                if (prop != null)
                {
                    // Convert.ToInt32 accepts the stored value whether it arrives boxed as an int
                    // or as an enum, before the cast to CellBorderStyle2.
                    CellBorder = (CellBorderStyle2)Convert.ToInt32(prop.Value);
                }

                prop = PropertyItem.Find(properties, "property.totalShow");

                if (prop != null)
                {
                    // The totalShow value takes effect only when AllowTotal is also true;
                    // otherwise AllowReorder is set to false.
                    AllowReorder = (bool)prop.Value && AllowTotal;
                }

                prop = PropertyItem.Find(properties, "Font");

                if (prop != null)
                {
                    Font = (Font)prop.Value;
                }

                prop = PropertyItem.Find(properties, "sortLocked");

                if (prop != null)
                {
                    sortLocked = (bool)prop.Value;
                }

                prop = PropertyItem.Find(properties, "groupsState");

                if (prop != null)
                {
                    // Group expansion is restored from the string written by SaveState.
                    RestoreGroupsState(prop.Value.ToString());
                }

                // Column updates are collected once, after every property has been applied.
                this.CollectUpdateColumns();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "QuickTable::callBack");
            }

            this.tableView.NeedsRedraw = true;
        }

        /// <summary>
        /// Делает таблицу активной в родительском окне и открывает панель настроек алертов.
        /// </summary>
        /// <param name="panelName">имя окна</param>
        /// <param name="column">колонка</param>
        public void ActivateAlertPanel(string panelName, object column)
        {
            // Nothing opens when there is no table alert, when alerts are disabled or when the
            // panel is locked.
            if (this.filterGroups == null || !this.alertsEnabled || this.alertPanelLocked) return;

            if (this.ParentApplicationPanelNew != null)
            {
                // The table becomes the panel's PositionStore, assigned only when it is not
                // already set, before the settings screen opens on the active alerts page.
                if (this.ParentApplicationPanelNew.PositionStore != this)
                {
                    this.ParentApplicationPanelNew.PositionStore = this;
                }

                PanelSettingsScreen.Show(this.ParentApplicationPanelNew, Screens.DefaultPage.AlertsActive);
            }
        }

        /// <summary>
        /// Перестраивает цветовую подсветку на основе последних данных об алертах
        /// </summary>
        public void RefreshAlerts()
        {
            // Without a table alert, no highlighting is rebuilt.
            if (this.filterGroups == null) return;

            try
            {
                this.filterGroups.ClearCache();
                // Visual alerts are shown only while the filter model has no filters.
                SetAlertsVisible(!this.filterModel.HasFilters());
                List<Condition2> allConditions = this.filterGroups.GetAllConditions();

                List<int> processedIndexes = new List<int>();

                for (int i = 0; i < allConditions.Count; i++)
                {
                    // Each condition is cast to ColumnCondition; a condition of another type
                    // throws, and the catch below logs the error and ends the refresh.
                    ColumnCondition alert = (ColumnCondition)allConditions[i];
                    if (processedIndexes.Contains(alert.ColumnIndex)) continue;
                    // Duplicate column indexes and indexes beyond the current column count are
                    // dropped, so processedIndexes holds each valid alerted column once.
                    if (alert.ColumnIndex >= this.columns.Count) continue;

                    processedIndexes.Add(alert.ColumnIndex);
                }

                for (int i = 0; i < this.columns.Count; i++)
                {
                    // Every column's HasAlert is rewritten here, so all flags clear when
                    // filterGroups is disabled, even if conditions exist.
                    this.columns[i].HasAlert = processedIndexes.Contains(i) && this.filterGroups.Enabled2;
                }

                for (int i = 0; i < processedIndexes.Count; i++)
                {
                    // Only alerted columns whose tableColumns entry is not visible get an explicit
                    // UpdateColumnCells call here.
                    if (!this.tableColumns[processedIndexes[i]].Visible)
                    {
                        UpdateColumnCells(processedIndexes[i], false);
                    }
                }

                int rowCount = 0;

                // filterModel.Apply runs under the rowsByItemId lock for every non-summary row, so
                // rows cannot be added or removed during the pass.
                lock (this.rowsByItemId)
                {
                    foreach (TableRow row in this.rowsByItemId.Values)
                    {
                        if (row.IsSummary) continue;

                        ++rowCount;

                        this.filterModel.Apply(row.Item);
                    }
                }

                // Rows are removed or hidden only after every item has been re-evaluated, because
                // RemoveHiddenAlertRows reads the AlertVisible and FilterVisible flags that this
                // pass sets.
                RemoveHiddenAlertRows();

                RefreshGroupAlerts();
                this.isDirty = true;
                // ScrollToCurrent is queued to run after the next refresh, so the view returns to
                // the current row once hidden rows are gone.
                this.tableView.AfterRefresh = ScrollToCurrent;
                this.tableView.NeedsRedraw = true;

                CollectUpdateColumns();
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Задает примененные к таблице алерты
        /// </summary>
        /// <param name="alerts"></param>
        public void SetAlerts(List<Alert> alerts)
        {
            // The model receives the whole list before any cast, and ResetAlerts(false)
            // re-evaluates rows without clearing their colours.
            this.filterModel.Alerts = alerts;

            ResetAlerts(false);

            // By position, alerts[0] is taken as the table alert and alerts[1] as the text filter.
            // An empty list keeps the previous filterGroups.
            try
            {
                if (alerts.Count > 0)
                    this.filterGroups = (TableAlert)alerts[0];

                if (alerts.Count > 1)
                    this.textFilter = (TextFilterAlert)alerts[1];
            }
            catch (Exception)
            {
                // On a wrong element type, or a null list, the method returns early. The finally
                // block still runs, so RefreshAlerts is called in every case.
                return;
            }
            finally
            {
                RefreshAlerts();
            }
        }

        /// <summary>
        ///  устанавливает видимость визуальных алертов
        /// </summary>
        /// <param name="visible"></param>
        public void SetAlertsVisible(bool visible)
        {
            lock (this.rowsByItemId)
            {
                foreach (TableRow row in this.rowsByItemId.Values)
                {
                    // Summary rows and items that are not TableItemBase keep their current
                    // AlertVisible value.
                    if (!row.IsSummary && row.Item is TableItemBase item)
                    {
                        item.AlertVisible = visible;
                    }
                }
            }
        }

        /// <summary>
        /// Управляет видимостью строк в соответствии с текущей отфильтрованной сопоставимостью
        /// </summary>
        public void RemoveHiddenAlertRows()
        {
            try
            {
                lock (this.rowsByItemId)
                {
                    List<TableRow> toRemove = new List<TableRow>();

                    foreach (TableRow row in this.rowsByItemId.Values)
                    {
                        // Every row's item is cast directly to TableItemBase; an item of another
                        // type throws, and the catch below logs it with the rows handled so far
                        // already updated.
                        TableItemBase item = (TableItemBase)row.Item;

                        // A row counts as matching only when both the alert pass and the filter
                        // pass left it visible.
                        bool match = item.AlertVisible && item.FilterVisible;

                        // In the hide_non_compatible and delete_non_compatible modes, non-matching
                        // rows are taken out of the table entirely; in any other mode they are
                        // only marked invisible.
                        if (this.filterMode == QuickTableMode.hide_non_compatible ||
                            this.filterMode == QuickTableMode.delete_non_compatible)
                        {
                            if (!match)
                                toRemove.Add(row);
                        }

                        row.Visible = match;
                    }

                    // Removal is done after the walk because a Dictionary cannot be changed while
                    // its Values are being enumerated. Each row leaves both rowsByItemId and rows
                    // before being detached.
                    foreach (TableRow row in toRemove)
                    {
                        this.rowsByItemId.Remove(row.Item.ItemId);
                        this.rows.Remove(row);
                        row.Detach();
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        public void HideAlertPanel(string panelName)
        {
            if (this.ParentApplicationPanelNew != null)
            {
                // The settings screen opens on the hidden-alerts page only when the table sits in
                // a parent panel.
                PanelSettingsScreen.Show(this.ParentApplicationPanelNew, Screens.DefaultPage.AlertsHidden);
            }
        }

        public void ResetAlerts(bool resetColors = true)
        {
            // The model's cache is cleared on every call, whether or not colours are reset.
            this.filterModel.ClearCache();

            if (resetColors)
            {
                try
                {
                    // Each non-group row loses its alert colours: TableItemBase items through
                    // ResetColors(null), other rows by setting their row colours to Color.Empty.
                    // Then ApplyColouring runs for each cell. Any exception in this block is
                    // swallowed silently.
                    for (int i = 0; i < this.rows.Count; i++)
                    {
                        TableRow row = this.rows[i];

                        if (row is GroupRow) continue;

                        if (row.Item is TableItemBase)
                        {
                            ((TableItemBase)row.Item).ResetColors(null);
                        }
                        else
                        {
                            row.BackColor = Color.Empty;
                            row.ForeColor = Color.Empty;
                        }

                        for (int j = 0; j < row.Cells.Count; j++)
                        {
                            row.ApplyColouring(j, 0, 0, true);
                        }
                    }
                }
                catch 
				{ 
				}
            }

            SetAlertsVisible(!this.filterModel.HasFilters());

            List<int> processedIndexes = new List<int>();

            // Alerted columns are taken from every enabled TableAlert in the model, not only from
            // filterGroups as RefreshAlerts does. Duplicate and out-of-range indexes are skipped.
            for (int i = 0; i < this.filterModel.GetAlertCount(); i++)
                if (this.filterModel.GetAlert(i).Enabled2 &&
                    this.filterModel.GetAlert(i) is TableAlert)
                {
                    List<Condition2> columnAlerts =
                        ((TableAlert)this.filterModel.GetAlert(i)).GetAllConditions();

                    for (int j = 0; j < columnAlerts.Count; j++)
                    {
                        if (processedIndexes.Contains(((ColumnCondition)columnAlerts[j]).ColumnIndex))
                            continue;
                        if (((ColumnCondition)columnAlerts[j]).ColumnIndex >= this.columns.Count) continue;

                        processedIndexes.Add(((ColumnCondition)columnAlerts[j]).ColumnIndex);
                    }
                }

            for (int i = 0; i < processedIndexes.Count; i++)
            {
                if (!this.tableColumns[processedIndexes[i]].Visible)
                {
                    UpdateColumnCells(processedIndexes[i], false);
                }
            }

            try
            {
                TableRow[] rows2Apply;

                // The rows are copied under the lock and filterModel.Apply then runs outside it,
                // so the lock on rowsByItemId is not held during evaluation.
                lock (this.rowsByItemId)
                {
                    rows2Apply = this.rowsByItemId.Values.ToArray();
                }

                for (int i = 0; i < rows2Apply.Length; i++)
                {
                    TableRow row = rows2Apply[i];
                    this.filterModel.Apply(row.Item);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            RefreshGroupAlerts();
            CollectUpdateColumns();

            // After the rows and groups are updated, the parent panel is notified that alerts were
            // applied.
            if (ParentApplicationPanelNew != null)
                ParentApplicationPanelNew.OnApplyAlert();
        }

        /// <summary>
        /// Метод вычисляет уникальные наборы значений для каждого столбца
        /// </summary>
        /// <param name="skipNotVisibleRows">Если true, то значения в скрытых строках будут игнорироваться. Иначе - все строки, как видимые, так и нет.</param>
        /// <returns>Возвращает хэш-таблицу. Ключом является индекс колонки. Значением - хэш-таблица, ключами которой являются уникальные значения в данной колонке.</returns>
        public Hashtable GetVisibleValues(bool skipNotVisibleRows = true)
        {
            // Every column index gets its own empty Hashtable first, so columns that are not
            // computed still appear in the result.
            Hashtable resultHashtable = new Hashtable();

            int colCnt = this.columns.Count;

            for (int i = 0; i < colCnt; i++)
            {
                resultHashtable[i] = new Hashtable();
            }


            Dictionary<int, bool> caledColumns = new Dictionary<int, bool>();
            for (int i = 0; i < colCnt; i++)
            {
                // Only qcommon columns that are not hidden collect values. Other columns whose
                // comparing type is ignore get the enum value in place of a Hashtable, so callers
                // must check the type. For example, with column 0 qcommon, column 1 ignore and
                // column 2 another type, the result is {0: values, 1: ignore, 2: empty table}.
                if (this.tableColumns[i].ColumnType == QuickTableColumnType.qcommon && !this.tableColumns[i].Hidden)
                {
                    caledColumns.Add(i, true);
                }
                else if (this.comparingTypes[i] == QuickTableComparingType.ignore)
                {
                    resultHashtable[i] = QuickTableComparingType.ignore;
                }
            }

            lock (this.rowsByItemId)
            {
                foreach (TableRow row in this.rowsByItemId.Values)
                {
                    // Rows without data are always skipped; invisible rows are skipped only when
                    // skipNotVisibleRows is true.
                    if (!row.HasData) continue;

                    if (skipNotVisibleRows && !row.Visible) continue;

                    foreach (var col in caledColumns)
                    {
                        object tag;
                        string cellText = row.Item.getColumnLabel(col.Key, out tag);

                        Hashtable htCol = (Hashtable)resultHashtable[col.Key];
                        // The distinct labels are stored as keys, with 0 as a dummy value; empty
                        // or null labels are left out.
                        if (!String.IsNullOrEmpty(cellText) && !htCol.Contains(cellText))
                        {
                            htCol.Add(cellText, 0);
                        }
                    }
                }
            }

            return resultHashtable;
        }

        /// <summary>
        /// Выполняет перевод компонента на актуальный язык. Срабатывает при локализации.
        /// </summary>
        public void Localize()
        {
            // The font is reset to the theme default before the headers are retranslated.
            Font = ThemeManager.Instance.GetFonts().DefaultFont;

            for (int i = 0; i < this.columns.Count; i++)
            {
                // Headers are retranslated from the column key; formula columns keep their current
                // HeaderText.
                if (!tableColumns[i].IsFormulaColumn)
                {
                    this.columns[i].HeaderText = Charting.Localization2.Translate(tableColumns[i].Key);
                }
            }

            QuickTableCell.EditableToolTip = Charting.Localization2.Translate("QuickTable.EditableCell.ToolTip");
            RefreshAlertGroups();
            RebuildColumnMenu();

            // The layout state provider is localized only when it implements ILocalized.
            if (this.LayoutStateProvider is ILocalized)
                ((ILocalized)this.LayoutStateProvider).Localize();

            this.tableView.NeedsRedraw = true;

            // Column states are synced last, after the headers and menu have been rebuilt.
            SyncColumnStates();
        }


        /// <summary>
        /// Состояние таблицы вместе с алертами
        /// </summary>
        public XmlElement AlertsXml
        {
            get
            {
                // The getter builds on StateXml and appends the alert model serialized with the
                // false flag as one more child.
                XmlElement root = this.StateXml;
                root.AppendChild(this.filterModel.ToXml(false));

                return root;
            }
            set
            {
                // StateXml is applied first, so fonts, sort settings and columns exist before the
                // alerts that refer to column indexes are loaded.
                this.StateXml = value;
                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    // Every child element named "Alerts" is loaded in turn, and each one repeats
                    // the table-alert lookup below.
                    if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "Alerts")
                    {
                        this.filterModel.FromXml(value.ChildNodes[i] as XmlElement, false);

                        TableAlert tableAlert = null;

                        // The first TableAlert in the loaded model becomes filterGroups.
                        for (int j = 0; j < this.filterModel.Alerts.Count; j++)
                        {
                            if ((this.filterModel.GetAlert(j) is TableAlert))
                            {
                                tableAlert = (TableAlert)this.filterModel.GetAlert(j);
                                break;
                            }
                        }

                        if (tableAlert != null)
                        {
                            this.filterGroups = tableAlert;
                            RefreshAlerts();
                        }
                        else
                        {
                            // When the loaded alerts contain no TableAlert, the current
                            // filterGroups is put back at position 0, which keeps the table alert
                            // first, as SetAlerts expects.
                            this.filterModel.Alerts.Insert(0, this.filterGroups);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Сереализует:
        /// Параметры таблицы:
        /// Тег параметров: table
        /// Индекс сортировки: SortIndex
        /// Индекс группировки: GroupIndex
        /// Сортировка: SortOrder
        /// Алерты для таблицы
        /// 
        /// Массив колонок:
        /// Тег колонок: columns
        /// 
        /// Колонка:
        /// Тег колонки: column
        /// </summary>
        /// <param name="isCommon">Если true, то будут сереализованы общие параметры, иначе - цвета колонок.</param>
        /// <returns>XML-представление таблицы</returns>
        public XmlElement BuildXml(bool isCommon)
        {
            // With isCommon true the element carries the sort attributes, full column layout and
            // alerts; with false it carries only each column's name and colours.
            XmlElement root = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("table");

            if (isCommon)
            {
                root.SetAttribute("SortIndex", this.SortColumnIndex.ToString());
                // The GroupIndex attribute carries scrollDirection, and the StateXml setter reads
                // it back into that same field.
                root.SetAttribute("GroupIndex", this.scrollDirection.ToString());
                root.SetAttribute("SortOrder", this.SortAscending.ToString());
            }
            XmlElement columns = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("columns");
            root.AppendChild(columns);

            // Columns are written in tableColumns order; their display order is kept separately in
            // each column's DisplayIndex attribute.
            for (int index = 0; index < this.tableColumns.Count; index++)
            {
                var column = this.tableColumns[index];
                XmlElement columnElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("column");

                if (isCommon)
                    WriteColumnXml(columnElement, column); // QuickTableColumn serialization to element
                else
                    WriteColumnColors(columnElement, column); // QuickTableColumn theme serialization to element

                columns.AppendChild(columnElement);
            }

            if (isCommon)
                root.AppendChild(this.filterModel.ToXml(true));

            return root;
        }

        /// <summary>
        /// Загружает состояние таблицы и алерты из Xml-представления
        /// </summary>
        /// <param name="element"></param>
        public void LoadXml(XmlElement element)
        {
            // LoadXml mirrors the AlertsXml setter but reads alerts with the true flag, the same
            // flag BuildXml writes them with.
            this.StateXml = element;
            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                if (element.ChildNodes[i].NodeType == XmlNodeType.Element && element.ChildNodes[i].Name == "Alerts")
                {
                    this.filterModel.FromXml(element.ChildNodes[i] as XmlElement, true);

                    TableAlert tableAlert = null;

                    for (int j = 0; j < this.filterModel.Alerts.Count; j++)
                    {
                        if ((this.filterModel.GetAlert(j) is TableAlert))
                        {
                            tableAlert = (TableAlert)this.filterModel.GetAlert(j);
                            break;
                        }
                    }

                    if (tableAlert != null)
                    {
                        this.filterGroups = tableAlert;

                        // Comparers are refreshed for each loaded condition group before
                        // RefreshAlerts evaluates any row against them.
                        foreach (var columnAlert in this.filterGroups.ConditionGroups)
                        {
                            this.RefreshComparers(columnAlert.Conditions);
                        }

                        RefreshAlerts();
                    }
                    else
                    {
                        // With no TableAlert loaded, the existing filterGroups is reinserted at
                        // position 0.
                        this.filterModel.Alerts.Insert(0, this.filterGroups);
                    }
                }
            }
        }

        /// <summary>
        /// Производит поиск колонки с указанным ключом
        /// </summary>
        /// <param name="key">Ключ для поиска</param>
        /// <returns>Найденная колонка</returns>
        public QuickTableColumn FindColumn(string key)
        {
            for (int i = 0; i < this.columns.Count; i++)
            {
                // The key is matched on tableColumns while the column returned comes from columns
                // at the same index. The first match wins, and null is returned when nothing
                // matches.
                if (tableColumns[i].Key == key)
                {
                    return this.columns[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Производит поиск колонки с указанным именем
        /// </summary>
        /// <param name="headerText">Имя для поиска</param>
        /// <returns>Найденная колонка</returns>
        private QuickTableColumn FindColumnByHeader(string headerText)
        {
            for (int i = 0; i < this.columns.Count; i++)
            {
                // Header text is compared with ==, so the match is ordinal and case-sensitive; the
                // first match wins, and null is returned when nothing matches.
                if (tableColumns[i].HeaderText == headerText)
                {
                    return this.columns[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Сериализация общих параметров и параметров внешнего вида QuickTable и его колонок.
        /// Тег параметров: table
        /// Шрифт табличной области (DefaultFont):
        ///     FontFamily - имя шрифта;
        ///     Size - размер шрифта;
        ///     Style - стиль шрифта;
        ///     Unit - размерность шрифта;
        /// Индекс сортировки: SortIndex
        /// Индекс группировки: GroupIndex
        /// Сортировка: SortOrder
        ///
        /// Массив колонок:
        /// Тег колонок: columns
        /// Колонка:
        /// Тег колонки: column
        /// </summary>
        public XmlElement StateXml
        {
            get
            {
                XmlElement root = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("table");
                // The DefaultFont element is always appended as the first child, even with no
                // attributes when Font is null, because the setter reads ChildNodes[0] as the
                // font.
                XmlElement fontElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("DefaultFont");
                if (Font != null)
                {
                    fontElement.SetAttribute("FontFamily", Font.FontFamily.Name);
                    fontElement.SetAttribute("Size", Font.Size.ToString());
                    fontElement.SetAttribute("Style", ((int)Font.Style).ToString());
                    fontElement.SetAttribute("Unit", ((int)Font.Unit).ToString());
                }

                root.AppendChild(fontElement);

                root.SetAttribute("SortIndex", this.SortColumnIndex.ToString());
                root.SetAttribute("GroupIndex", this.scrollDirection.ToString());
                root.SetAttribute("SortOrder", this.SortAscending.ToString());

                XmlElement columns = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("columns");
                root.AppendChild(columns);

                for (int index = 0; index < this.tableColumns.Count; index++)
                {
                    var column = this.tableColumns[index];
                    XmlElement columnElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("column");

                    // Each column element carries both layout and colours, unlike BuildXml, which
                    // writes one or the other.
                    WriteColumnXml(columnElement, column); // QuickTableColumn serialization to element
                    WriteColumnColors(columnElement, column); // QuickTableColumn theme serialization to element 

                    columns.AppendChild(columnElement);
                }

                return root;
            }

            set
            {
                XmlElement element = value;

                try
                {
                    double fontSize = 0;
                    // The first child is taken as the font. A font is built only when FontFamily,
                    // Size and Style are all present; otherwise the current font stays.
                    XmlNode nodeFromElement = element.ChildNodes[0];

                    if (nodeFromElement != null && nodeFromElement.Attributes.Count > 0 && nodeFromElement.Attributes["FontFamily"] != null && nodeFromElement.Attributes["Size"] != null && nodeFromElement.Attributes["Style"] != null)
                    {
                        string fontFamily = nodeFromElement.Attributes["FontFamily"].Value;
                        // The size falls back to 8 when the Size text does not parse as a number.
                        double size = 8;

                        if (Utilities.NumberParser.TryParseNumber(nodeFromElement.Attributes["Size"].Value, ref fontSize))
                        {
                            size = fontSize;
                        }

                        // A Style that is not an integer makes int.Parse throw to the outer catch,
                        // which skips all the settings below.
                        FontStyle style = (FontStyle)int.Parse(nodeFromElement.Attributes["Style"].Value);

                        // The unit defaults to Point when the Unit attribute is missing or fails
                        // to parse; the inner catch swallows that failure.
                        GraphicsUnit unit = GraphicsUnit.Point;
                        try
                        {
                            if (nodeFromElement.Attributes["Unit"] != null)
                            {
                                unit = (GraphicsUnit)int.Parse(nodeFromElement.Attributes["Unit"].Value);
                            }
                        }
                        catch
                        {
                        }

                        Font = new Font(fontFamily, (float)size, style, unit);
                    }

                    XmlAttribute attribute;
                    if ((attribute = (XmlAttribute)element.Attributes.GetNamedItem("SortIndex")) != null)
                    {
                        this.SortColumnIndex = int.Parse(attribute.Value);
                    }

                    if ((attribute = (XmlAttribute)element.Attributes.GetNamedItem("GroupIndex")) != null)
                    {
                        this.scrollDirection = int.Parse(attribute.Value);
                    }

                    if ((attribute = (XmlAttribute)element.Attributes.GetNamedItem("SortOrder")) != null)
                    {
                        this.SortAscending = bool.Parse(attribute.Value);
                    }

                    // Columns are read and inserted before the sort index is checked, so the check
                    // below sees the new column count.
                    List<QuickTableColumn> columns = this.ReadColumns(element, false);
                    this.InsertColumns(columns, true);

                    // A sort index beyond the loaded columns falls back to -1.
                    if (this.SortColumnIndex >= this.tableColumns.Count)
                    {
                        this.SortColumnIndex = -1;
                    }

                    this.CollectUpdateColumns();
                    this.SortColumns();
                    this.RebuildColumnMenu();
                    // Group rebuilding is queued as a background work item; RestoreGroupsState
                    // locks rowsByItemId because this job swaps the group rows.
                    Utils.RunInBackground(new Charting.WorkItem(new WaitCallback(this.RebuildGroups), null));
                }
                catch (Exception e)
                {
                    Utils.LogException(e);
                }
            }
        }

        private void WriteColumnXml(XmlElement columnElement, QuickTableColumn column)
        {
            columnElement.SetAttribute("Name", column.Key);
            columnElement.SetAttribute("HeaderText", column.HeaderText);

            if (column.IsRenamed)
            {
                columnElement.SetAttribute("Renamed", "True");
            }

            // The width is truncated to an int before it is written.
            columnElement.SetAttribute("Width", ((int)column.Width).ToString());
            columnElement.SetAttribute("Visible", column.Visible.ToString());
            columnElement.SetAttribute("DisplayIndex", column.DisplayIndex.ToString());
            columnElement.SetAttribute("Alignment", ((int)column.HeaderAlignment).ToString());

            // The cell font is written as a child element only when the column has one.
            if (column.CellFont != null)
            {
                XmlElement cellFontElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Font");
                cellFontElement.SetAttribute("FontFamily", column.CellFont.FontFamily.Name);
                cellFontElement.SetAttribute("Size", column.CellFont.Size.ToString());
                cellFontElement.SetAttribute("Style", ((int)column.CellFont.Style).ToString());
                cellFontElement.SetAttribute("Unit", ((int)column.CellFont.Unit).ToString());
                columnElement.AppendChild(cellFontElement);
            }

            columnElement.SetAttribute("HeaderAlignment", ((int)column.CellAlignment).ToString());
            columnElement.SetAttribute("ColouringMode", ((int)column.ColouringMode).ToString());

            // The header font is written with family, size and style.
            if (column.HeaderFont != null)
            {
                XmlElement headerFontElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("HeaderFont");

                headerFontElement.SetAttribute("FontFamily", column.HeaderFont.FontFamily.Name);
                headerFontElement.SetAttribute("Size", column.HeaderFont.Size.ToString());
                headerFontElement.SetAttribute("Style", ((int)column.HeaderFont.Style).ToString());

                columnElement.AppendChild(headerFontElement);
            }

            columnElement.SetAttribute("ShowTotal", column.ShowTotal.ToString());
            columnElement.SetAttribute("TotalType", ((int)column.TotalType).ToString());
            columnElement.SetAttribute("TotalText", column.TotalText);
            columnElement.SetAttribute("UseAggregatedPrice", column.AggregatedPrice.ToString());

            // Formula columns append their own data to the same element through WriteXml.
            if (column.IsFormulaColumn) column.WriteXml(columnElement);
        }

        private void WriteColumnColors(XmlElement columnElement, QuickTableColumn column)
        {
            // The name is always written, and HeaderText only for formula columns. Each colour is
            // stored as the decimal text of its ToArgb value.
            columnElement.SetAttribute("Name", column.Key);
            if (column.IsFormulaColumn) columnElement.SetAttribute("HeaderText", column.HeaderText);
            columnElement.SetAttribute("BackColor", column.ForeColor.ToArgb().ToString());
            columnElement.SetAttribute("ForeColor", column.BackColor.ToArgb().ToString());
            columnElement.SetAttribute("ValueUpBackColor", column.ValueUpForeColor.ToArgb().ToString());
            columnElement.SetAttribute("ValueUpForeColor", column.ValueUpBackColor.ToArgb().ToString());
            columnElement.SetAttribute("ValueDownBackColor", column.ValueDownForeColor.ToArgb().ToString());
            columnElement.SetAttribute("ValueDownForeColor", column.ValueDownBackColor.ToArgb().ToString());
        }
    }
}
