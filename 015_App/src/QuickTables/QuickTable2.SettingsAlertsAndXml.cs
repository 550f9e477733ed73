/*
 * Loads and saves a quick table's settings, alert state and XML layout, and keeps row visibility,
 * colours and column flags in step with the alerts. Alerts arrive through SetAlerts, AlertsXml or
 * LoadAlertsXml, and each of these ends in RebuildAlerts or ResetAlertsAndColors. Those two
 * evaluate every row through alertManager, mark the columns the conditions use and refresh the
 * grid. The XML readers and writers share the attribute names written by WriteColumnCommonXml and
 * WriteColumnColorXml, so a change on one side must be made on the other. Reads and changes of row
 * state are done under a lock on rowsById.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Alerts;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.gui.element;
using com.TalnoNor.Trading.util;
using HotKeys;
using Localization;
using NetTrader;
using TextParsing;
using Theming;

namespace QuickTables
{
  [ControlName("QuickTable")]
  public partial class QuickTable2 : Control, ILocalizable, IThemeable, IPropertyCallback, ColumnSet, ICellRenderer, IGridExportable, IContentControl
  {
    /// <summary>
    /// Parses a saved group-expansion string and expands the matching group rows. Entries are split
    /// on "^^;+" and each entry on ";&gt;^" into a group name and a bool. For example,
    /// "A;&gt;^True^^;+B;&gt;^False" gives {A: true, B: false}, so only group A is expanded.
    /// Entries that do not split into exactly two parts are ignored, and bool.Parse throws on text
    /// other than true or false.
    /// </summary>
    private void ApplyGroupsState(string value)
    {
      if (string.IsNullOrEmpty(value))
        return;
      string[] strArray = value.Split(new string[1]
      {
        "^^;+"
      }, StringSplitOptions.RemoveEmptyEntries);
      if (strArray == null || strArray.Length == 0)
        return;
      // groupStates is replaced only after at least one entry was found, so empty or
      // separator-only input keeps the previous states.
      this.groupStates = new Dictionary<string, bool>();
      for (int index = 0; index < strArray.Length; ++index)
      {
        string[] strArray1 = strArray[index].Split(new string[1]
        {
          ";>^"
        }, StringSplitOptions.RemoveEmptyEntries);
        if (strArray1 != null && strArray1.Length == 2)
          this.groupStates[strArray1[0]] = bool.Parse(strArray1[1]);
      }
      foreach (KeyValuePair<string, TopLevelRow> keyValuePair in this.groupRows)
      {
        // When restoreGroupsState is false, every group row is expanded whatever was saved.
        if (this.groupStates.ContainsKey(keyValuePair.Value.GroupName) && this.groupStates[keyValuePair.Value.GroupName] || !this.restoreGroupsState)
          keyValuePair.Value.Expand();
      }
    }

    /// <summary>
    /// Applies the values returned by the property dialog, and each property is optional. A failed
    /// cast or parse jumps to the catch block, so the properties after it are not applied and
    /// InvalidateTable is skipped. renderState.Dirty is still set after the catch block.
    /// </summary>
    public void callBack(ArrayList properties)
    {
      try
      {
        DynProperty propertyByName1 = DynProperty.FindProperty(properties, "property.autosize");
        if (propertyByName1 != null)
          this.AutoSizeColumns = (bool) propertyByName1.Value;
        DynProperty propertyByName2 = DynProperty.FindProperty(properties, "property.AutoSort");
        if (propertyByName2 != null)
          this.ShowHeader = (bool) propertyByName2.Value;
        DynProperty propertyByName3 = DynProperty.FindProperty(properties, "property.gridShow");
        if (propertyByName3 != null)
          this.GridMode = (GridSizeMode) Convert.ToInt32(propertyByName3.Value);
        DynProperty propertyByName4 = DynProperty.FindProperty(properties, "property.totalShow");
        // Totals can be turned on only if the table allows them. A true value is ignored when
        // AllowTotal is false.
        if (propertyByName4 != null)
          this.ShowTotals = (bool) propertyByName4.Value && this.AllowTotal;
        DynProperty propertyByName5 = DynProperty.FindProperty(properties, "sortLocked");
        if (propertyByName5 != null)
          this.SortLocked = (bool) propertyByName5.Value;
        DynProperty propertyByName6 = DynProperty.FindProperty(properties, "groupsState");
        if (propertyByName6 != null)
          this.ApplyGroupsState(propertyByName6.Value.ToString());
        this.InvalidateTable();
      }
      catch (Exception ex)
      {
        Utils.LogException(ex, "QuickTable::callBack");
      }
      this.renderState.Dirty = true;
    }

    /// <summary>
    /// Reacts to a column change by making this table the panel's NumberColumnsApplier and opening
    /// the panel's settings screen. Nothing happens without a conditional alert, with ShowGridLines
    /// off, while notifications are suppressed, or when there is no parent panel.
    /// </summary>
    public void NotifyColumnChanged(string panelName, object column)
    {
      if (this.conditionalAlert == null || !this.ShowGridLines || this.suppressNotifications)
        return;
      if (this.ParentApplicationPanelNew != null)
      {
        if (this.ParentApplicationPanelNew.NumberColumnsApplier != this)
          this.ParentApplicationPanelNew.NumberColumnsApplier = this;
        PanelSettingsScreen.ShowForPanel(this.ParentApplicationPanelNew, SettingsPage.Settings);
      }
    }

    /// <summary>
    /// Re-applies the current conditional alert to the whole table. In order, it clears the alert
    /// cache, resets filter visibility, flags the columns the conditions use, shows hidden alert
    /// columns, evaluates every data row, and then removes or hides rows that failed. Any exception
    /// is logged and the remaining steps are skipped.
    /// </summary>
    public void RebuildAlerts()
    {
      if (this.conditionalAlert == null)
        return;
      try
      {
        this.conditionalAlert.ClearCache();
        // While any filter exists, every selectable row starts with FilterVisible false before the
        // evaluation below.
        this.ApplyVisibility(!this.alertManager.HasFilters());
        List<Condition> conditions = this.conditionalAlert.GetConditions();
        // Each condition is cast to ColumnCondition, and the distinct column indices are
        // collected. Indices past the end of columns are dropped. For example, conditions on
        // columns 2, 2 and 7 in a five-column table give [2].
        List<int> intList = new List<int>();
        for (int index = 0; index < conditions.Count; ++index)
        {
          ColumnCondition objectCommand = (ColumnCondition) conditions[index];
          if (!intList.Contains(objectCommand.ColumnIndex) && objectCommand.ColumnIndex < this.columns.Count)
            intList.Add(objectCommand.ColumnIndex);
        }
        for (int columnIndex = 0; columnIndex < this.columns.Count; ++columnIndex)
          this.columns[columnIndex].HasAlert = intList.Contains(columnIndex) && this.conditionalAlert.Enabled;
        for (int index = 0; index < intList.Count; ++index)
        {
          // Columns that an alert depends on are forced visible so that alert colours cannot sit
          // in a hidden column.
          if (!this.tableColumns[intList[index]].IsVisible)
            this.ShowColumn(intList[index], false);
        }
        lock (this.rowsById)
        {
          foreach (TreeRow row in this.rowsById.Values)
          {
            // Group rows are not evaluated, because they carry no item of their own for the
            // conditions to test.
            if (!row.IsGroupRow)
              this.alertManager.Evaluate((object) row.Item);
          }
        }
        this.RemoveHiddenRows();
        this.RefreshRows();
        this.alertsApplied = true;
        // Sets pendingUpdate to OnAlertsApplied, which is queued here rather than called directly.
        this.pendingUpdate = new Action<QuickTable2>(this.OnAlertsApplied);
        this.renderState.Dirty = true;
        this.InvalidateTable();
      }
      catch (Exception ex)
      {
        Utils.LogException(ex);
      }
    }

    /// <summary>
    /// Replaces the alert list and then rebuilds. By position, the first alert is taken as the
    /// table's conditional alert and the second as the current filter. ResetAlertsAndColors(false)
    /// keeps the existing row colours. The finally block runs RebuildAlerts on every path,
    /// including the early return when there are fewer than two alerts. With an empty list the
    /// previous conditionalAlert stays in place.
    /// </summary>
    public void SetAlerts(List<Alert> alerts)
    {
      this.alertManager.Alerts = alerts;
      this.ResetAlertsAndColors(false);
      try
      {
        if (alerts.Count > 0)
          this.conditionalAlert = (ConditionalAlert) alerts[0];
        if (alerts.Count <= 1)
          return;
        this.currentAlert = (FilterAlert) alerts[1];
      }
      catch (Exception)
      {
      }
      finally
      {
        this.RebuildAlerts();
      }
    }

    /// <summary>
    /// Sets FilterVisible on every non-group row whose item is a SelectableRow. Other rows are left
    /// unchanged.
    /// </summary>
    public void ApplyVisibility(bool visible)
    {
      lock (this.rowsById)
      {
        foreach (TreeRow row in this.rowsById.Values)
        {
          if (!row.IsGroupRow && row.Item is SelectableRow)
            ((SelectableRow) row.Item).FilterVisible = visible;
        }
      }
    }

    /// <summary>
    /// Computes each row's visibility as FilterVisible and MatchesSearch together. In SimpleOrders
    /// and Positions modes, rows that fail are removed from the table and released. In every other
    /// mode they are only marked not visible, so they can reappear when the filter changes.
    /// </summary>
    public void RemoveHiddenRows()
    {
      try
      {
        lock (this.rowsById)
        {
          // Removals are collected first and applied after the loop, because changing rowsById
          // while enumerating its Values throws.
          List<TreeRow> rowsToRemove = new List<TreeRow>();
          foreach (TreeRow row in this.rowsById.Values)
          {
            SelectableRow selectable = (SelectableRow) row.Item;
            bool flag = selectable.FilterVisible && selectable.MatchesSearch;
            if (this.Mode == TableMode.SimpleOrders || this.Mode == TableMode.Positions)
            {
              if (!flag)
                rowsToRemove.Add(row);
            }
            row.IsVisible = flag;
          }
          foreach (TreeRow row in rowsToRemove)
          {
            // A removed row is taken out of both rowsById and rows, then released. Later lookups
            // and painting then never see a released row.
            this.rowsById.Remove(row.Item.ItemId);
            this.rows.Remove(row);
            row.Release();
          }
        }
      }
      catch (Exception ex)
      {
        Utils.LogException(ex);
      }
    }

    public void NotifyPanelRefresh(string panelName)
    {
      if (this.ParentApplicationPanelNew == null)
        return;
      PanelSettingsScreen.ShowForPanel(this.ParentApplicationPanelNew, SettingsPage.Unchanged);
    }

    /// <summary>
    /// Resets the alert manager and evaluates every row again. Row colours are cleared first only
    /// when resetColors is true. Unlike RebuildAlerts, it collects condition columns from every
    /// enabled ConditionalAlert in the manager, evaluates group rows too, removes no rows, does not
    /// touch HasAlert, and finally calls the parent panel's OnApplyAlert.
    /// </summary>
    public void ResetAlertsAndColors(bool resetColors = true)
    {
      this.alertManager.Reset();
      if (resetColors)
      {
        try
        {
          for (int index1 = 0; index1 < this.rows.Count; ++index1)
          {
            TreeRow row = this.rows[index1];
            // TopLevelRow (group header) rows keep their colours. Data rows with a SelectableRow
            // item reset through the item, and other data rows have both colours cleared to
            // Color.Empty.
            if (!(row is TopLevelRow))
            {
              if (row.Item is SelectableRow)
              {
                ((SelectableRow) row.Item).ResetColors(null);
              }
              else
              {
                row.BackColour = Color.Empty;
                row.ForeColour = Color.Empty;
              }
              for (int index2 = 0; index2 < row.Cells.Count; ++index2)
                row.ColourCell(index2, 0.0, 0.0, true);
            }
          }
        }
        catch
        {
        }
      }
      this.ApplyVisibility(!this.alertManager.HasFilters());
      List<int> intList = new List<int>();
      for (int alertIndex = 0; alertIndex < this.alertManager.GetCount(); ++alertIndex)
      {
        if (this.alertManager.GetAlert(alertIndex).Enabled && this.alertManager.GetAlert(alertIndex) is ConditionalAlert)
        {
          List<Condition> conditions = ((ConditionalAlert) this.alertManager.GetAlert(alertIndex)).GetConditions();
          for (int index = 0; index < conditions.Count; ++index)
          {
            if (!intList.Contains(((ColumnCondition) conditions[index]).ColumnIndex) && ((ColumnCondition) conditions[index]).ColumnIndex < this.columns.Count)
              intList.Add(((ColumnCondition) conditions[index]).ColumnIndex);
          }
        }
      }
      for (int index = 0; index < intList.Count; ++index)
      {
        if (!this.tableColumns[intList[index]].IsVisible)
          this.ShowColumn(intList[index], false);
      }
      try
      {
        TreeRow[] array;
        lock (this.rowsById)
          array = Enumerable.ToArray<TreeRow>((IEnumerable<TreeRow>) this.rowsById.Values);
        foreach (TreeRow row in array)
          this.alertManager.Evaluate((object) row.Item);
      }
      catch (Exception ex)
      {
        Utils.LogException(ex);
      }
      this.RefreshRows();
      this.InvalidateTable();
      if (this.ParentApplicationPanelNew == null)
        return;
      this.ParentApplicationPanelNew.OnApplyAlert();
    }

    /// <summary>
    /// Builds a Hashtable keyed by column index for every column. Plain, non-hidden columns (Kind
    /// None) map to a Hashtable whose keys are their distinct non-empty cell labels, each with the
    /// value 0. Other columns whose comparing type is ID map to QuickTableComparingType.ID, and the
    /// rest map to an empty Hashtable. When skipVisibleRows is true, only rows with IsVisible set
    /// are scanned.
    /// </summary>
    public Hashtable CollectColumnLabels(bool skipVisibleRows = true)
    {
      Hashtable hashtable1 = new Hashtable();
      int count = this.columns.Count;
      for (int index = 0; index < count; ++index)
        hashtable1[(object) index] = (object) new Hashtable();
      Dictionary<int, bool> dictionary = new Dictionary<int, bool>();
      for (int index = 0; index < count; ++index)
      {
        // Only these columns are scanned for labels, so the cast to Hashtable below always finds
        // the inner table created above.
        if (this.tableColumns[index].Kind == ColumnKind.None && !this.tableColumns[index].Hidden)
          dictionary.Add(index, true);
        else if (this.comparingTypes[index] == QuickTableComparingType.ID)
          hashtable1[(object) index] = (object) QuickTableComparingType.ID;
      }
      lock (this.rowsById)
      {
        foreach (TreeRow row in this.rowsById.Values)
        {
          if (!skipVisibleRows || row.IsVisible)
          {
            foreach (KeyValuePair<int, bool> keyValuePair in dictionary)
            {
              object obj;
              string columnLabel = row.Item.getColumnLabel(keyValuePair.Key, out obj);
              Hashtable hashtable2 = (Hashtable) hashtable1[(object) keyValuePair.Key];
              // Duplicates and empty labels are skipped. For example, labels "X", "X" and "" give
              // one key, "X".
              if (!string.IsNullOrEmpty(columnLabel) && !hashtable2.Contains((object) columnLabel))
                hashtable2.Add((object) columnLabel, (object) 0);
            }
          }
        }
      }
      return hashtable1;
    }

    /// <summary>
    /// Re-translates the column headers, the editable-cell tooltip and the layout. Columns with
    /// custom properties keep their own header text and are not re-translated.
    /// </summary>
    public void Localize()
    {
      for (int columnIndex = 0; columnIndex < this.columns.Count; ++columnIndex)
      {
        if (!this.tableColumns[columnIndex].hasCustomProperties)
          this.columns[columnIndex].HeaderText = Localizer.Get(this.tableColumns[columnIndex].Key);
      }
      GridStyle.EditableCellToolTip = Localizer.Get("QuickTable.EditableCell.ToolTip");
      this.UpdateColumnHeaders();
      this.ArrangeColumns();
      this.renderState.Dirty = true;
      this.RepaintTable();
    }

    /// <summary>
    /// The getter is TableXml with the alert manager's XML appended as an extra child.
    /// </summary>
    public XmlElement AlertsXml
    {
      get
      {
        XmlElement element = this.TableXml;
        element.AppendChild((XmlNode) this.alertManager.ToXml(false));
        return element;
      }
      set
      {
        // The setter applies the table layout first, so columns exist before alerts are loaded. It
        // then loads each child element named "Alerts" in order, with the flag false.
        this.TableXml = value;
        for (int index = 0; index < value.ChildNodes.Count; ++index)
        {
          if (value.ChildNodes[index].NodeType == XmlNodeType.Element && value.ChildNodes[index].Name == "Alerts")
          {
            this.alertManager.LoadXml((object) (value.ChildNodes[index] as XmlElement), false);
            ConditionalAlert tableAlert = (ConditionalAlert) null;
            for (int alertIndex = 0; alertIndex < this.alertManager.Alerts.Count; ++alertIndex)
            {
              // The first alert flagged as a table alert becomes the conditional alert. Its group
              // column keys are registered before RebuildAlerts so that the columns it refers to
              // exist.
              if (this.alertManager.GetAlert(alertIndex).IsTableAlert)
              {
                tableAlert = (ConditionalAlert) this.alertManager.GetAlert(alertIndex);
                break;
              }
            }
            if (tableAlert != null)
            {
              this.conditionalAlert = tableAlert;
              foreach (ConditionGroup group in this.conditionalAlert.Groups)
                this.RegisterColumn(group.ColumnKey);
              this.RebuildAlerts();
            }
            else
              this.alertManager.Alerts.Insert(0, (Alert) this.conditionalAlert);
          }
        }
      }
    }

    /// <summary>
    /// Builds a "table" element. When isCommon is true, it holds the sort and group attributes, the
    /// common column attributes and the alert XML written with the flag true. Otherwise it holds
    /// only the per-column colour attributes. Unlike TableXml, neither form writes a DefaultFont
    /// element.
    /// </summary>
    public XmlElement CreateXmlTable(bool isCommon)
    {
      XmlElement element1 = XmlDocumentFactory.Document.CreateElement("table");
      if (isCommon)
      {
        element1.SetAttribute("SortIndex", this.sortColumnIndex.ToString());
        element1.SetAttribute("GroupIndex", this.groupColumnIndex.ToString());
        element1.SetAttribute("SortOrder", this.sortAscending.ToString());
      }
      XmlElement element2 = XmlDocumentFactory.Document.CreateElement("columns");
      element1.AppendChild((XmlNode) element2);
      for (int index = 0; index < this.tableColumns.Count; ++index)
      {
        TableColumn tableColumn = this.tableColumns[index];
        XmlElement element3 = XmlDocumentFactory.Document.CreateElement("column");
        if (isCommon)
          this.WriteColumnCommonXml(element3, tableColumn);
        else
          this.WriteColumnColorXml(element3, tableColumn);
        element2.AppendChild((XmlNode) element3);
      }
      if (isCommon)
        element1.AppendChild((XmlNode) this.alertManager.ToXml(true));
      return element1;
    }

    /// <summary>
    /// Does the same as the AlertsXml setter except that it loads alerts with the flag true and
    /// does not register group columns before rebuilding.
    /// </summary>
    public void LoadAlertsXml(XmlElement element)
    {
      this.TableXml = element;
      for (int index = 0; index < element.ChildNodes.Count; ++index)
      {
        if (element.ChildNodes[index].NodeType == XmlNodeType.Element && element.ChildNodes[index].Name == "Alerts")
        {
          this.alertManager.LoadXml((object) (element.ChildNodes[index] as XmlElement), true);
          ConditionalAlert tableAlert = (ConditionalAlert) null;
          for (int alertIndex = 0; alertIndex < this.alertManager.Alerts.Count; ++alertIndex)
          {
            if (this.alertManager.GetAlert(alertIndex).IsTableAlert)
            {
              tableAlert = (ConditionalAlert) this.alertManager.GetAlert(alertIndex);
              break;
            }
          }
          if (tableAlert != null)
          {
            this.conditionalAlert = tableAlert;
            this.RebuildAlerts();
          }
          else
            this.alertManager.Alerts.Insert(0, (Alert) this.conditionalAlert);
        }
      }
    }

    /// <summary>
    /// Finds the index whose tableColumns key matches and returns the entry at that index in
    /// columns. It relies on both lists being aligned by index and returns null when no key
    /// matches.
    /// </summary>
    private TableColumn FindColumnByName(string key)
    {
      int index = 0;
      while (index < this.columns.Count)
      {
        if (this.tableColumns[index].Key == key)
          return this.columns[index];
        ++index;
      }
      return (TableColumn) null;
    }

    /// <summary>
    /// The getter always writes DefaultFont as the first child, even when empty, because the setter
    /// reads ChildNodes[0] as the font. It then writes the sort attributes and one column element
    /// per table column, with both the common and the colour attributes.
    /// </summary>
    public XmlElement TableXml
    {
      get
      {
        XmlElement element1 = XmlDocumentFactory.Document.CreateElement("table");
        XmlElement element2 = XmlDocumentFactory.Document.CreateElement("DefaultFont");
        if (this.Font != null)
        {
          element2.SetAttribute("FontFamily", this.Font.FontFamily.Name);
          element2.SetAttribute("Size", this.Font.Size.ToString());
          element2.SetAttribute("Style", ((int) this.Font.Style).ToString());
          element2.SetAttribute("Unit", ((int) this.Font.Unit).ToString());
        }
        element1.AppendChild((XmlNode) element2);
        element1.SetAttribute("SortIndex", this.sortColumnIndex.ToString());
        element1.SetAttribute("GroupIndex", this.groupColumnIndex.ToString());
        element1.SetAttribute("SortOrder", this.sortAscending.ToString());
        XmlElement element3 = XmlDocumentFactory.Document.CreateElement("columns");
        element1.AppendChild((XmlNode) element3);
        for (int index = 0; index < this.tableColumns.Count; ++index)
        {
          TableColumn tableColumn = this.tableColumns[index];
          XmlElement element4 = XmlDocumentFactory.Document.CreateElement("column");
          this.WriteColumnCommonXml(element4, tableColumn);
          this.WriteColumnColorXml(element4, tableColumn);
          element3.AppendChild((XmlNode) element4);
        }
        return element1;
      }
      set
      {
        try
        {
          XmlAttribute xmlAttribute = value.Attributes.GetNamedItem("SortIndex") as XmlAttribute;
          double num = 0.0;
          XmlNode xmlNode1 = value.ChildNodes[0];
          // The table font is rebuilt only when FontFamily, Size and Style are all present.
          // Otherwise the current font stays.
          if (xmlNode1 != null && xmlNode1.Attributes.Count > 0 && (xmlNode1.Attributes["FontFamily"] != null && xmlNode1.Attributes["Size"] != null) && xmlNode1.Attributes["Style"] != null)
          {
            string str = xmlNode1.Attributes["FontFamily"].Value;
            // An unparsable size falls back to 8. A missing or unparsable Unit falls back to
            // Point, and its parse errors are swallowed on their own.
            double size = 8.0;
            if (NumberParser.TryParseDouble(xmlNode1.Attributes["Size"].Value, ref num))
              size = num;
            FontStyle ff = (FontStyle) int.Parse(xmlNode1.Attributes["Style"].Value);
            GraphicsUnit unit = GraphicsUnit.Point;
            try
            {
              if (xmlNode1.Attributes["Unit"] != null)
                unit = (GraphicsUnit) int.Parse(xmlNode1.Attributes["Unit"].Value);
            }
            catch
            {
            }
            this.Font = new Font(str, (float) size, ff, unit);
          }
          if (xmlAttribute != null)
            this.sortColumnIndex = int.Parse(xmlAttribute.Value);
          XmlAttribute namedItem1 = value.Attributes.GetNamedItem("GroupIndex") as XmlAttribute;
          if (namedItem1 != null)
            this.groupColumnIndex = int.Parse(namedItem1.Value);
          XmlAttribute namedItem2 = value.Attributes.GetNamedItem("SortOrder") as XmlAttribute;
          if (namedItem2 != null)
            this.sortAscending = bool.Parse(namedItem2.Value);
          // Columns are read in full and applied before the sort index is checked, because the
          // check compares against the column count after the new columns are applied.
          List<TableColumn> columnsFromXml = this.ReadColumnsXml(value, false);
          this.ApplyColumns(columnsFromXml, true);
          // A saved sort index past the last column becomes -1, which turns sorting off instead of
          // pointing at a missing column.
          if (this.sortColumnIndex >= this.tableColumns.Count)
            this.sortColumnIndex = -1;
          this.InvalidateTable();
          this.ApplySorting();
          this.ArrangeColumns();
          // The final refresh runs as a background task. Any exception in the setter is logged and
          // leaves the settings applied so far in place.
          Utils.RunTask(new CallbackTask(new WaitCallback(this.RefreshAsync), (object) null));
        }
        catch (Exception ex)
        {
          Utils.LogException(ex);
        }
      }
    }

    /// <summary>
    /// Writes a column's layout attributes. Renamed is written only when true, and Width is
    /// truncated to an int. headerAlignment is stored under "Alignment" and cellAlignment under
    /// "HeaderAlignment", and ReadColumnsXml maps them back the same way, so the two must change
    /// together. HeaderFont is written without a Unit.
    /// </summary>
    private void WriteColumnCommonXml(XmlElement columnElement, TableColumn column)
    {
      columnElement.SetAttribute("Name", column.Key);
      columnElement.SetAttribute("HeaderText", column.HeaderText);
      if (columnElement == null || column == null)
        return;
      if (column.IsRenamed)
        columnElement.SetAttribute("Renamed", "True");
      columnElement.SetAttribute("Width", ((int) column.ColumnWidth).ToString());
      columnElement.SetAttribute("Visible", column.IsVisible.ToString());
      columnElement.SetAttribute("DisplayIndex", column.DisplayIndex.ToString());
      columnElement.SetAttribute("Alignment", ((int) column.headerAlignment).ToString());
      if (column.CellFont != null)
      {
        XmlElement element = XmlDocumentFactory.Document.CreateElement("Font");
        element.SetAttribute("FontFamily", column.CellFont.FontFamily.Name);
        element.SetAttribute("Size", column.CellFont.Size.ToString());
        element.SetAttribute("Style", ((int) column.CellFont.Style).ToString());
        element.SetAttribute("Unit", ((int) column.CellFont.Unit).ToString());
        columnElement.AppendChild((XmlNode) element);
      }
      columnElement.SetAttribute("HeaderAlignment", ((int) column.cellAlignment).ToString());
      columnElement.SetAttribute("ColouringMode", ((int) column.colouringMode).ToString());
      if (column.HeaderFont != null)
      {
        XmlElement element = XmlDocumentFactory.Document.CreateElement("HeaderFont");
        element.SetAttribute("FontFamily", column.HeaderFont.FontFamily.Name);
        element.SetAttribute("Size", column.HeaderFont.Size.ToString());
        element.SetAttribute("Style", ((int) column.HeaderFont.Style).ToString());
        columnElement.AppendChild((XmlNode) element);
      }
      columnElement.SetAttribute("ShowTotal", column.ShowTotal.ToString());
      columnElement.SetAttribute("TotalType", ((int) column.totalType).ToString());
      columnElement.SetAttribute("TotalText", column.totalText);
    }

    /// <summary>
    /// Writes colours as ARGB integers. Color.Empty gives 0, which the reader turns back into
    /// Color.Empty, so a fully transparent black also loads as empty. Custom column settings are
    /// added only for columns with custom properties.
    /// </summary>
    private void WriteColumnColorXml(XmlElement columnElement, TableColumn column)
    {
      columnElement.SetAttribute("Name", column.Key);
      columnElement.SetAttribute("BackColor", column.backColor.ToArgb().ToString());
      columnElement.SetAttribute("ForeColor", column.foreColor.ToArgb().ToString());
      columnElement.SetAttribute("ValueUpBackColor", column.upBackColor.ToArgb().ToString());
      columnElement.SetAttribute("ValueUpForeColor", column.upForeColor.ToArgb().ToString());
      columnElement.SetAttribute("ValueDownBackColor", column.downBackColor.ToArgb().ToString());
      columnElement.SetAttribute("ValueDownForeColor", column.downForeColor.ToArgb().ToString());
      if (!column.hasCustomProperties)
        return;
      column.AddCustomXmlSettings(columnElement);
    }

    /// <summary>
    /// Reads the column elements under the first "columns" child into the existing columns. It
    /// returns only the columns that received custom settings, which are either newly created or
    /// existing columns with custom properties. Regular columns found by name are changed in place
    /// and are not returned. With no "columns" child it returns an empty list.
    /// </summary>
    public List<TableColumn> ReadColumnsXml(XmlElement xml, bool onlyLocationAndVisibility = false)
    {
      XmlNode xmlNode1 = xml.SelectNodes("columns")[0];
      List<TableColumn> list1 = new List<TableColumn>();
      if (xmlNode1 == null)
        return list1;
      foreach (XmlNode childNode in xmlNode1.ChildNodes)
      {
        string str = childNode.Attributes["Name"].Value;
        TableColumn column = !string.IsNullOrEmpty(str) ? this.FindColumnByName(str) : (TableColumn) null;
        TableColumn customColumn = (TableColumn) null;
        XmlAttribute namedItem1 = childNode.Attributes.GetNamedItem("ColumnMode") as XmlAttribute;
        int result = -1;
        // A name with no existing column is created from its ColumnMode number. Without ColumnMode
        // it is created as Custom if marked IsCustom. Without either it is skipped.
        if (column == null)
        {
          if (namedItem1 != null && int.TryParse(namedItem1.Value, out result))
          {
            TableColumn column1 = this.CreateColumn((ColumnMode) result);
            customColumn = column1;
            column = column1;
          }
          if (namedItem1 == null)
          {
            XmlAttribute namedItem2 = childNode.Attributes.GetNamedItem("IsCustom") as XmlAttribute;
            if (namedItem2 == null)
              continue;
            TableColumn column2 = this.CreateColumn(ColumnMode.Custom);
            customColumn = column2;
            column = column2;
          }
        }
        else if (column.hasCustomProperties && namedItem1 != null && (int.TryParse(namedItem1.Value, out result) && result != 0))
          customColumn = column;
        if (customColumn != null)
        {
          column.ApplyCustomXmlSettings(childNode);
          list1.Add(column);
        }
        XmlAttribute namedItem = childNode.Attributes.GetNamedItem("Visible") as XmlAttribute;
        if (namedItem != null)
          column.IsVisible = bool.Parse(namedItem.Value);
        XmlAttribute xmlAttribute1 = childNode.Attributes.GetNamedItem("DisplayIndex") as XmlAttribute;
        if (xmlAttribute1 != null)
          column.DisplayIndex = int.Parse(xmlAttribute1.Value);
        // Visible and DisplayIndex are always applied. When onlyLocationAndVisibility is true,
        // every other setting is left as it is.
        if (!onlyLocationAndVisibility)
        {
          XmlAttribute xmlAttribute2 = childNode.Attributes.GetNamedItem("Renamed") as XmlAttribute;
          if (xmlAttribute2 != null)
          {
            // Saved header text is applied when the element is marked Renamed. It is also applied
            // when the column is currently renamed but the saved one is not, which reverts the
            // rename.
            column.IsRenamed = true;
            XmlAttribute xmlAttribute3 = childNode.Attributes.GetNamedItem("HeaderText") as XmlAttribute;
            if (xmlAttribute3 != null)
              column.HeaderText = xmlAttribute3.Value;
          }
          else if (column.IsRenamed)
          {
            column.IsRenamed = false;
            XmlAttribute xmlAttribute3 = childNode.Attributes.GetNamedItem("HeaderText") as XmlAttribute;
            if (xmlAttribute3 != null)
              column.HeaderText = xmlAttribute3.Value;
          }
          XmlAttribute xmlAttribute4 = childNode.Attributes.GetNamedItem("Width") as XmlAttribute;
          if (xmlAttribute4 != null)
            column.ColumnWidth = int.Parse(xmlAttribute4.Value);
          double size = 0.0;
          // A missing or attribute-less Font element clears CellFont to null. An unparsable size
          // falls back to 8.
          XmlNode xmlNode2 = childNode.SelectSingleNode("Font");
          if (xmlNode2 != null && xmlNode2.Attributes.Count > 0)
          {
            string str1 = xmlNode2.Attributes["FontFamily"].Value;
            double num = 8.0;
            if (NumberParser.TryParseDouble(xmlNode2.Attributes["Size"].Value, ref size))
              num = size;
            FontStyle ff = (FontStyle) int.Parse(xmlNode2.Attributes["Style"].Value);
            column.CellFont = new Font(str1, (float) num, ff, GraphicsUnit.Pixel);
          }
          else
            column.CellFont = (Font) null;
          XmlAttribute xmlAttribute5 = childNode.Attributes.GetNamedItem("Alignment") as XmlAttribute;
          if (xmlAttribute5 != null)
            column.headerAlignment = (DataGridViewContentAlignment) int.Parse(xmlAttribute5.Value);
          XmlAttribute xmlAttribute6 = childNode.Attributes.GetNamedItem("BackColor") as XmlAttribute;
          if (xmlAttribute6 != null)
          {
            int num = int.Parse(xmlAttribute6.Value);
            // 0 means no colour. Any other value is taken as ARGB, so "-16777216" gives opaque
            // black.
            column.backColor = num == 0 ? Color.Empty : Color.FromArgb(num);
          }
          XmlAttribute xmlAttribute7 = childNode.Attributes.GetNamedItem("ForeColor") as XmlAttribute;
          if (xmlAttribute7 != null)
          {
            int num = int.Parse(xmlAttribute7.Value);
            column.foreColor = num == 0 ? Color.Empty : Color.FromArgb(num);
          }
          XmlAttribute xmlAttribute8 = childNode.Attributes.GetNamedItem("ValueUpBackColor") as XmlAttribute;
          if (xmlAttribute8 != null)
          {
            int num = int.Parse(xmlAttribute8.Value);
            column.upBackColor = num == 0 ? Color.Empty : Color.FromArgb(num);
          }
          XmlAttribute xmlAttribute9 = childNode.Attributes.GetNamedItem("ValueUpForeColor") as XmlAttribute;
          if (xmlAttribute9 != null)
          {
            int num = int.Parse(xmlAttribute9.Value);
            column.upForeColor = num == 0 ? Color.Empty : Color.FromArgb(num);
          }
          XmlAttribute xmlAttribute10 = childNode.Attributes.GetNamedItem("ValueDownBackColor") as XmlAttribute;
          if (xmlAttribute10 != null)
          {
            int num = int.Parse(xmlAttribute10.Value);
            column.downBackColor = num == 0 ? Color.Empty : Color.FromArgb(num);
          }
          XmlAttribute xmlAttribute11 = childNode.Attributes.GetNamedItem("ValueDownForeColor") as XmlAttribute;
          if (xmlAttribute11 != null)
          {
            int num = int.Parse(xmlAttribute11.Value);
            column.downForeColor = num == 0 ? Color.Empty : Color.FromArgb(num);
          }
          XmlAttribute xmlAttribute12 = childNode.Attributes.GetNamedItem("HeaderAlignment") as XmlAttribute;
          if (xmlAttribute12 != null)
            column.cellAlignment = (DataGridViewContentAlignment) int.Parse(xmlAttribute12.Value);
          XmlAttribute xmlAttribute13 = childNode.Attributes.GetNamedItem("ColouringMode") as XmlAttribute;
          if (xmlAttribute13 != null)
            column.colouringMode = (ColouringModes) int.Parse(xmlAttribute13.Value);
          XmlNode xmlNode3 = childNode.SelectSingleNode("HeaderFont");
          // HeaderFont follows the same rule as Font: it is cleared when absent and its size falls
          // back to 8.
          if (xmlNode3 != null && xmlNode3.Attributes.Count > 0)
          {
            string str2 = xmlNode3.Attributes["FontFamily"].Value;
            double num = 8.0;
            if (NumberParser.TryParseDouble(xmlNode3.Attributes["Size"].Value, ref size))
              num = size;
            FontStyle ff = (FontStyle) int.Parse(xmlNode3.Attributes["Style"].Value);
            column.HeaderFont = new Font(str2, (float) num, ff, GraphicsUnit.Pixel);
          }
          else
            column.HeaderFont = (Font) null;
          XmlAttribute xmlAttribute14 = childNode.Attributes.GetNamedItem("ShowTotal") as XmlAttribute;
          if (xmlAttribute14 != null)
            column.ShowTotal = bool.Parse(xmlAttribute14.Value);
          XmlAttribute xmlAttribute15 = childNode.Attributes.GetNamedItem("TotalType") as XmlAttribute;
          if (xmlAttribute15 != null)
            column.totalType = (ColumnDisplayMode) int.Parse(xmlAttribute15.Value);
          XmlAttribute xmlAttribute16 = childNode.Attributes.GetNamedItem("TotalText") as XmlAttribute;
          if (xmlAttribute16 != null)
            column.totalText = xmlAttribute16.Value;
        }
      }
      return list1;
    }

    /// <summary>
    /// Copies the table into a standalone ItemFormatter grid with the same columns. Each data row
    /// becomes a row of text cells that keeps its visibility and selection. TopLevelRow group
    /// headers are left out, and the rows are added between BeginUpdate and EndUpdate.
    /// </summary>
    public ItemFormatter ExportToGrid()
    {
      ItemFormatter grid = new ItemFormatter();
      grid.AllowUserToAddRows = false;
      grid.ApplyDefaultStyle();
      this.CopyColumnsTo(grid);
      grid.BeginUpdate();
      for (int index1 = 0; index1 < this.rows.Count; ++index1)
      {
        DataGridViewRow clone = (DataGridViewRow) grid.RowTemplate.Clone();
        if (!(this.rows[index1] is TopLevelRow))
        {
          for (int index2 = 0; index2 < this.columns.Count; ++index2)
          {
            DataGridViewTextBoxCell textBoxCell = new DataGridViewTextBoxCell();
            textBoxCell.Value = (object) this.rows[index1].Cells[index2].Text;
            clone.Cells.Add((DataGridViewCell) textBoxCell);
          }
          clone.Visible = this.rows[index1].IsVisible;
          grid.AddRow(clone);
          // Selection is set after the row has been added to the grid. A row is selected when its
          // item's id is in selectedItemIds, and rows without an item are never selected.
          clone.Selected = this.rows[index1].Item != null && this.selectedItemIds.Contains(this.rows[index1].Item.ItemId);
        }
      }
      grid.EndUpdate();
      return grid;
    }
  }
}
