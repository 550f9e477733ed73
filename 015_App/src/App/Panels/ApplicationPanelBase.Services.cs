/*
 * Supplies the panel's toolbar actions, key handling and settings persistence. Almost all of it is
 * delegated to the PositionStore table and guarded by a null check on it, so a panel without a
 * table mostly does nothing. The show-all, show-selected and show-non-selected handlers rewrite
 * the store's RowFilter condition groups and then call RefreshAlerts so the filter takes effect.
 * XmlSettings and PersistedXml write a panel element holding the store's alerts XML and the
 * properties element. GetXmlSettings splits properties into common and style output by type code,
 * and SetXmlSettings reads them back through callBack and the store's LoadXml. ColorProperties
 * turns store colors into ColorPair properties, and CallbackColorProperties writes edited pairs
 * back to the same store colors.
 */
namespace App.Panels
{
    using AccountLookup;
    using AccountSelection;
    using Builder;
    using Instruments2;
    using QuickTableControls;
    using Resources;
    using RssManagement;
    using Screens;
    using TableAlerts;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
using Alert = OrderTypes.Alert;
using ConditionGroup = OrderTypes.ConditionGroup;
using ConditionOperator = OrderTypes.ComparisonOperator;
using GridItem = ITableItem2.ITableItem;
using ColumnDefinition = QuickTableControls.QuickTableColumn;

    /// <summary>
    /// Definition of main data widget
    /// </summary>
    [Controls2.ScreenName("ApplicationPanelNew")]
    public abstract partial class ApplicationPanelBase 
        : Docking2.FormBase
        , Resources.IPropertyProvider
        , IDockable
        , IQuoteListener
        , IPanelProvider
        , Resources.ISettingsSource
        , IDetailsPanelProvider
    {
        #region Services

        /// <summary>
        /// tries to show Filter window
        /// </summary>
        /// <returns></returns>
        protected virtual bool TryShowFilter()
        {
            // With no table store the filter cannot be shown, and false tells the caller so;
            // otherwise the store's alert panel is opened under the panel caption with a null
            // second argument.
            if (PositionStore != null)
            {
                PositionStore.ActivateAlertPanel(captionText, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// provides a list of available column to for the UI interface of the column manager
        /// </summary>
        /// <returns>list of available columns</returns>
        public virtual IQuickTableHost GetColumns()
        {
            // The store itself serves as the column host, so this returns null when the panel has
            // no table.
            return PositionStore;
        }

        /// <summary>
        /// applies new column values to the datagridview
        /// </summary>
        /// <param name="columns">columns which define the changes</param>
        public virtual void ApplyColumns(List<ColumnDefinition> columns)
        {
            // Column changes go straight to the store; with no store the list is ignored.
            if (PositionStore != null)
                PositionStore.ApplyColumns(columns);
        }

        /// <summary>
        /// applies new list of alerts to the control
        /// </summary>
        /// <param name="alerts">list of alerts</param>
        public virtual void ApplyAlerts(List<Alert> alerts)
        {
            if (PositionStore != null)
            {
                // The column host is used directly as a QuickTable here, because its AlertSettings
                // and its alert reset and refresh methods are needed.
                var col = GetColumns() as QuickTable;
                col.AlertSettings.Alerts = alerts;
                col.ResetAlerts(true);
                // The list layout is positional: index 0 must be a TableAlert, which becomes the
                // row filter, and index 1 a TextFilterAlert, which becomes the text filter.
                // Callers must therefore pass at least two items in that order.
                PositionStore.RowFilter = (TableAlert)alerts[0];
                PositionStore.TextFilter = (TextFilterAlert)alerts[1];
                // RefreshAlerts runs last so the reset and both new filters are applied together.
                col.RefreshAlerts();
            }
        }

        /// <summary>
        /// Empty hook that derived panels can override to react once a set of properties has been
        /// applied.
        /// </summary>
        public virtual void ApplyPropertiesCompleted()
        { }

        /// <summary>
        /// does some operation, if Columns button clicked (defined in derived class) try to show column dialog
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">event argument</param>
        public virtual void clickColumnManager(
            object sender,
            EventArgs e)
        {
            // The settings screen opens on its Columns page, and only when the panel reports that
            // a column manager is available.
            if (IsColumnManagerAvailable)
                PanelSettingsScreen.Show(this, Screens.DefaultPage.Columns);
        }

        /// <summary>
        /// does some operation
        /// </summary>
        public virtual void OnApplyAlert()
        { }

        /// <summary>
        /// does some operation, if Alerts button clicked try to show alerts dialog
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">event argument</param>
        public virtual void clickAlertsManager(
            object sender,
            EventArgs e)
        {
            // The alert panel is hidden only when a store exists, the column manager is available
            // and row coloring is enabled; the alertsManagerClicked callback below runs in every
            // case.
            if ((PositionStore != null) &&
                IsColumnManagerAvailable &&
                PositionStore.ColoringRowsEnabled &&
                (PositionStore != null))
            {
                PositionStore.HideAlertPanel(captionText);
            }
            // Listeners are notified after the alert panel has been hidden, and only if a handler
            // is attached.
            if (alertsManagerClicked != null)
                alertsManagerClicked();
        }

        /// <summary>
        /// does some operation, if Stop grouping button clicked clear grouping
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">event argument</param>
        public virtual void clickClearall(
            object sender,
            EventArgs e)
        {
            // Clearing grouping is handed entirely to the store's ResetRows.
            if (PositionStore != null)
                PositionStore.ResetRows();
        }

        /// <summary>
        /// some operation, if Increace Font button clicked increase fonts size
        /// </summary>
        /// <param name="table">
        /// reference to either the grouped grid view or the quick table
        /// </param>
        /// <param name="increase">if true, fonts size will be increased</param>
        private void ChangeFontSize(
            object table,
            bool increase)
        {
            Font font;
            var dgv = table as GroupedDataGridView;
            var grid = default(QuickTable);

            // The table argument is tried as a GroupedDataGridView first and then as a QuickTable,
            // so callers must pass one of these two types for the Font read below to have a
            // target.
            if (dgv == null)
            {
                grid = table as QuickTable;
            }

            font = dgv != null ? dgv.Font : grid.Font;
            // Shrinking is refused once the size is below 3, while growing has no upper limit. For
            // example, 8 becomes 7 on decrease and 9 on increase; a font at size 3 can still drop
            // to 2, but one at 2 stays at 2.
            if ((font.Size < 3) && !increase)
            {
                return;
            }

            // The new Font keeps the same family and style and is one unit larger or smaller.
            var fontNew = new Font(font.FontFamily, increase ? (font.Size + 1) : (font.Size - 1), font.Style);
            if (dgv != null)
            {
                // For the grid view both the control font and the default cell style font are set.
                // Header height and row heights are then recomputed so they fit the new text size.
                dgv.Font = fontNew;
                dgv.DefaultCellStyle.Font = fontNew;
                dgv.AutoResizeColumnHeadersHeight();
                dgv.AdjustRowHeights();
            }
            else
            {
                // The QuickTable only needs its font set and a repaint requested.
                grid.Font = fontNew;
                grid.RequestRepaint();
            }
        }

        /// <summary>
        /// does some operation, try to show find toolbar if it's possible
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">event argument</param>
        public virtual void clickFind(
            object sender,
            EventArgs e)
        {
            // The find bar is marked shown before the findClicked callback fires, and each step is
            // skipped when its target or handler is null.
            if (findTarget != null)
                findTarget.IsShown = true;
            if (findClicked != null)
                findClicked();
        }

        /// <summary>
        /// does some operation, if ShowAll button clicked don't filter and don't group any rows
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">event argument</param>
        public virtual void showAll(
            object sender,
            EventArgs e)
        {
            // Show all disables the row filter and removes all its condition groups, which needs
            // RowFilter to be set whenever the store exists.
            if (PositionStore == null) return;

            var filter = PositionStore.RowFilter;
            filter.Enabled = false;
            filter.ConditionGroups.Clear();
            PositionStore.RefreshAlerts();
        }

        /// <summary>
        /// does some operation, if ShowSelected button clicked show only selected rows
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">event argument</param>
        public virtual void showSel(
            object sender,
            EventArgs e)
        {
            // With no store or an empty selection nothing changes, and the current filter stays as
            // it was.
            if (PositionStore == null) return;

            ArrayList ar = null;
            if (PositionStore != null)
            {
                ar = PositionStore.SelectedRows;
            }

            if ((ar == null) || (ar.Count == 0))
            {
                return;
            }

            object value;
            var temp = new ArrayList();
            var en = ar.GetEnumerator();
            while (en.MoveNext())
            {
                GridItem town = (GridItem)en.Current;
                // Each selected item yields an Equal condition on the column chosen by
                // getIdColumn, compared against that item's label in the column; the out value is
                // not used afterwards.
                int id = this.getIdColumn(town);
                temp.Add(new ColumnCondition(id, ConditionOperator.Equal, town.getColumnLabel(id, out value)));
            }
            // rowsA mirrors the groups added to the filter, so it is cleared together with the
            // filter's old groups.
            rowsA.Clear();
            TableAlert td = null;
            td = PositionStore.RowFilter;
            td.ConditionGroups.Clear();
            // Each condition is placed in its own group. For example, three selected rows give
            // three groups of one condition each, and all three are also recorded in rowsA.
            for (int i = 0; i < temp.Count; i++)
            {
                var elem = new ConditionGroup();
                elem.Conditions.Add((ColumnCondition)temp[i]);
                td.ConditionGroups.Add(elem);
                rowsA.Add(elem);
            }

            // The filter is enabled only after its groups have been rebuilt, and RefreshAlerts
            // then applies it.
            td.Enabled = true;
            PositionStore.RefreshAlerts();
        }

        /// <summary>
        /// does some operation, if ShowNonSelected button clicked show only NON selected rows
        /// </summary>
        /// <param name="sender">sender reference</param>
        /// <param name="e">event argument</param>
        public virtual void showNonSel(
            object sender,
            EventArgs e)
        {
            if (PositionStore == null) return;

            ArrayList ar = null;
            if (PositionStore != null)
            {
                ar = PositionStore.SelectedRows;
            }

            if ((ar == null) || (ar.Count == 0))
            {
                return;
            }

            TableAlert td = null;
            td = PositionStore.RowFilter;

            object value;
            var temp = new ArrayList();
            var en = ar.GetEnumerator();
            while (en.MoveNext())
            {
                GridItem town = (GridItem)en.Current;
                int id = this.getIdColumn(town);
                // This works like showSel, but each selected row produces a NotEqual condition
                // instead of an Equal one.
                temp.Add(new ColumnCondition(id, ConditionOperator.NotEqual, town.getColumnLabel(id, out value)));
            }

            td.ConditionGroups.Clear();

            rowsB.Clear();
            // Unlike showSel, all conditions go into a single group. Three selected rows give one
            // group of three NotEqual conditions, and that group alone is kept in rowsB.
            ConditionGroup elem = new ConditionGroup();
            for (int i = 0; i < temp.Count; i++)
            {
                elem.Conditions.Add((ColumnCondition)temp[i]);
            }
            td.ConditionGroups.Add(elem);
            rowsB.Add(elem);

            td.Enabled = true;
            PositionStore.RefreshAlerts();
        }

        /// <summary>
        /// does some operation, if panel will be activated make panel sctive
        /// </summary>
        protected internal virtual void DoActivate()
        {
            // While activation is locked the call does nothing, leaving the workspace's active
            // panel and the focus unchanged.
            if (isActivationLocked)
            {
                return;
            }
            // The panel becomes the active workspace panel before it takes focus, which needs an
            // active workspace to exist.
            TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.ActivePanel = this;
            this.Focus();
        }
        #endregion

        /// <summary>
        /// provides string representation of the widget type
        /// </summary>
        /// <returns>widget type</returns>
        public override string ToString()
        {
            // This string is what OnKeyDown, GetActiveControl and the XML name attributes use to
            // identify the panel type.
            return "MAIN";
        }

        /// <summary>
        /// process some keys if they are pressed
        /// </summary>
        /// <param name="e"> system parameter </param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Base handling runs first. Hotkeys are then forwarded to the main form along with the
            // active workspace when linking or either hotkey flag is set.
            base.OnKeyDown(e);
            if (IsLinkingEnabled || isHotkeyTarget || isHotkeyHost)
            {
                MainForm.ProcessHotkey(MainForm.Instance.Docking.ActiveWorkspace, e, this);
            }

            // Escape closes a detached panel, unless ToString returns that chart panel name or
            // CanClose refuses.
            if (IsDetached &&
                (e.KeyCode == System.Windows.Forms.Keys.Escape) &&
                (this.ToString() != "NAME_TERCERACHART_PANEL") &&
                this.CanClose())
            {
                this.Close();
            }
        }

        /// <summary>
        /// process some keys if they are pressed
        /// </summary>
        /// <param name="e"> system parameter </param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // On Escape a fullscreen panel leaves fullscreen and returns early, so the hotkey
            // state is not reset for that key press.
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                if (IsFullscreen)
                {
                    IsFullscreen = false;
                    return;
                }
            }

            // Hotkey state is reset under the same three conditions that OnKeyDown uses to forward
            // hotkeys.
            if (IsLinkingEnabled || isHotkeyTarget || isHotkeyHost)
            {
                MainForm.ResetHotkeyState(e);
            }
        }

        /// <summary>
        /// Get active control from this panel
        /// </summary>
        /// <returns></returns>
        public Control GetActiveControl()
        {
            System.Windows.Forms.Control control = null;

            // The starting control comes from the first source that applies, in this order: the
            // chart main window for builder panel names, this panel when linking is enabled, the
            // parent grid inner panel, the active workspace's active panel, its default panel, and
            // finally the main form.
            if ((global::Charting.AppContext.MainWindow != null) &&
                BuilderManager.Instance.IsBuilderPanelName(this.ToString()))
            {
                control = global::Charting.AppContext.MainWindow.ActiveControl;
            }
            else if (IsLinkingEnabled)
            {
                control = this.ActiveControl;
            }
            else if (ParentGridInnerPanel != null)
            {
                control = ParentGridInnerPanel.ActiveControl;
            }
            else if ((TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace != null) &&
                (TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.ActivePanel != null))
            {
                control = TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.ActivePanel.ActiveControl;
            }
            else if ((TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace != null))
            {
                control = TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.DefaultPanel.ActiveControl;
            }
            else
            {
                control = MainForm.Instance.ActiveControl;
            }

            // Nested containers are walked down to the innermost active control. The walk stops
            // early at a QuickTable lookup editor, even one that is a container, so that editor
            // itself is returned. It also stops when a container has no active control, since null
            // is not a ContainerControl.
            while (control is ContainerControl && !QuickTable.IsLookupEditor(control))
            {
                control = (control as ContainerControl).ActiveControl;
            }

            return control;
        }

        /// <summary>
        ///  process comands like CTR+F, ESC
        /// </summary>
        /// <param name="msg">message </param>
        /// <param name="keyData">data</param>
        /// <returns>result of the base processing</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape hides the find bar but is still passed on to base processing, so other Escape
            // handling still runs.
            if (findTarget != null)
            {
                if (keyData == System.Windows.Forms.Keys.Escape)
                {
                    findTarget.HideFind();
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// process keys 
        /// </summary>
        /// <param name="keyData">bdata</param>
        /// <returns>true if Tab is swallowed, otherwise the result of the base processing</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Tab is swallowed while the panel state is not Normal, so focus does not move between
            // controls; otherwise the base class decides.
            if ((statusKind != FormActivation.PanelState.Normal) && (keyData == System.Windows.Forms.Keys.Tab))
            {
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// setup xml settings
        /// </summary>
        public virtual XmlElement XmlSettings
        {
            get
            {
                // Each read builds a fresh panel element holding a name attribute set from
                // ToString, the store's alerts XML when a store exists, and the current properties
                // element.
                var temp = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("panel");
                temp.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
                if (PositionStore != null)
                {
                    temp.AppendChild(PositionStore.AlertsXml);
                }
                temp.AppendChild(this.xmlProperties);
                temp.Attributes["name"].Value = this.ToString();

                return temp;
            }

            set
            {
                // Setting the XML turns off the menu flag before any child nodes are read.
                isMenuEnabled = false;
                // Only the first element whose trimmed name is properties becomes xmlProperties;
                // later ones are ignored.
                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    if ((value.ChildNodes[i].NodeType == XmlNodeType.Element) && (value.ChildNodes[i].Name.Trim() == "properties"))
                    {
                        xmlProperties = (XmlElement)value.ChildNodes[i];
                        break;
                    }
                }

                // Each element named table is assigned in turn to the store's AlertsXml, and only
                // when a store exists.
                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    if ((value.ChildNodes[i].NodeType == XmlNodeType.Element) && (value.ChildNodes[i].Name.Trim() == "table"))
                    {
                        if (PositionStore != null)
                        {
                            PositionStore.AlertsXml = (XmlElement)value.ChildNodes[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Configuration-settings for xml-output (with properties)
        /// </summary>
        public XmlElement PersistedXml
        {
            get
            {
                // Starts from XmlSettings and replaces the contents of each properties child with
                // the current legacyItems, leaving out items in the hidden group. Each node is
                // imported into the shared settings document before it is appended.
                XmlElement root = this.XmlSettings;
                for (int i = 0; i < root.ChildNodes.Count; i++)
                {
                    if (root.ChildNodes[i].Name == "properties")
                    {
                        // Clearing InnerXml first drops whatever the properties element held, so
                        // only the current non-hidden items remain.
                        root.ChildNodes[i].InnerXml = String.Empty;

                        foreach (PropertyItem prop in legacyItems)
                        {
                            if (prop.Group != "property.hidden")
                            {
                                root.ChildNodes[i].AppendChild(
                                    global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(
                                        prop.ToXmlNode(),
                                        true));
                            }
                        }
                    }
                }

                return root;
            }
        }

        /// <summary>
        /// Xml-configured settings for common settings
        /// </summary>
        public XmlElement PropertiesElement
        {
            get { return propertiesElement; }
            private set { propertiesElement = value; }
        }

        /// <summary>
        /// Xml-configured settings for common style
        /// </summary>
        public XmlElement TableElement
        {
            get { return tableElement; }
            private set { tableElement = value; }
        }

        /// <summary>
        /// Returns XML-element with settings and properties
        /// 
        /// <style name="...">
        ///    <table column ... />
        ///    
        ///    color ...
        ///    
        ///    <property name="show_line_up" value="True" />
        ///    <property name="show_line_calm_down" value="True" />
        ///    <property name="show_line_down" value="True" />
        /// </style>
        /// 
        /// </summary>
        /// <param name="isCommon">Flag - common settings are built instead of style settings</param>
        /// <param name="allowHidden">Flag - hidden properties are included too</param>
        /// <param name="isTemplate">Flag - if FALSE then all properties need to be exported inside the template</param>
        /// <returns></returns>
        public virtual XmlElement GetXmlSettings(
            bool isCommon,
            bool allowHidden,
            bool isTemplate)
        {
            // GetNodes turns the property list into imported XML nodes. Hidden items are kept only
            // when includeHidden is set, and default column names are dropped when skipDefaults is
            // set. With common set, items whose TypeCode is 2, 183, 187 or 226 are left out;
            // otherwise only those items are taken, so the two modes divide the remaining items
            // between them.
            List<XmlNode> GetNodes(
                bool common,
                bool includeHidden,
                bool skipDefaults,
                ArrayList propertiesPanel)
            {
                var tlist = new List<XmlNode>();
                for (int j = 0; j < legacyItems.Count; j++)
                {
                    // The list may hold plain DynProperty items too (the chart panel's alert settings).
                    var property = (global::Charting.DynProperty)propertiesPanel[j];
                    if ((property.Group == "property.hidden") &&
                        !includeHidden)
                    {
                        continue;
                    }

                    // For templates, the default column names and the panel's place and links are skipped.
                    if (skipDefaults && DefaultColumnNames.Contains(property.Name))
                    {
                        continue;
                    }

                    if (common)
                    {
                        // 183 is also the code ColorProperties gives its color pairs, so
                        // properties with that code go to style output and never to common output.
                        if ((property.TypeCode != 2) &&
                            (property.TypeCode != 183) &&
                            (property.TypeCode != 187) && 
                            (property.TypeCode != 226))
                        {
                            tlist.Add(
                                global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(
                                    property.ToXmlNode(),
                                    true));
                        }
                    }
                    else
                    {
                        if ((property.TypeCode == 2) ||
                            (property.TypeCode == 183) ||
                            (property.TypeCode == 187) ||
                            (property.TypeCode == 226))
                        {
                            tlist.Add(
                                global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(
                                    property.ToXmlNode(),
                                    true));
                        }
                    }
                }

                return tlist;
            }

            // The root element is named common or style and carries ToString as its name
            // attribute. It then receives the store's XML built for the same mode.
            string caption = isCommon ? "common" : "style";

            var result = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement(caption);

            result.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
            result.Attributes["name"].Value = this.ToString();

            if (PositionStore != null)
            {
                result.AppendChild(PositionStore.BuildXml(isCommon));
            }

            // Color properties are written only into style output, each one imported into the
            // settings document.
            if (!isCommon)
            {
                var colorProperties = new ArrayList();
                colorProperties.AddRange(ColorProperties);

                for (int i = 0; i < colorProperties.Count; i++)
                {
                    result.AppendChild(
                        global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(
                            (colorProperties[i] as PropertyItem).ToXmlNode(),
                            true));
                }
            }

            // isTemplate is passed through as skipDefaults. Properties is read through its getter,
            // which calls ListCommonProperties before returning legacyItems.
            var nodesList = GetNodes(isCommon, allowHidden, isTemplate, Properties);
            foreach (var node in nodesList)
            {
                result.AppendChild(node);
            }

            return result;
        }

        /// <summary>
        /// sets up xml configurated settings
        /// </summary>
        /// <param name="element">input configuration info</param>
        public virtual void SetXmlSettings(
            XmlElement element)
        {
            // A null element leaves the panel unchanged.
            if (element == null)
                return;

           // The size is applied only when both the width_panel and height_panel attributes exist.
           // Any exception from parsing or from SetSizeLimited is swallowed by the empty catch,
           // and loading continues.
           if ((element.Attributes["width_panel"] != null) && (element.Attributes["height_panel"] != null))
            {
                try
                {
                    int width = int.Parse(element.Attributes["width_panel"].Value);
                    int height = int.Parse(element.Attributes["height_panel"].Value);
                    SetSizeLimited(width, height);
                }
                catch { }
            }

            // Each direct child element named property becomes a PropertyItem, and the whole list
            // is passed to callBack in a single call.
            var properties = new ArrayList();

            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                if ((element.ChildNodes[i].NodeType == XmlNodeType.Element) && (element.ChildNodes[i].Name == "property"))
                {
                    properties.Add(new PropertyItem(element.ChildNodes[i]));
                }
            }

            this.callBack(properties);

            if (PositionStore != null)
            {
                // The store loads from the first child node, so that node must be the table
                // element and must be an XmlElement for the cast.
                PositionStore.LoadXml((XmlElement)element.ChildNodes[0]);
            }

            // Alerts are reset after loading so the loaded alert settings take effect.
            if (PositionStore != null)
                PositionStore.ResetAlerts(true);
        }

        /// <summary>
        /// gets or sets list of available properties
        /// </summary>
        public virtual ArrayList Properties
        {
            // Every read rebuilds the list through ListCommonProperties before returning
            // legacyItems, while the setter replaces the list without rebuilding it.
            get { ListCommonProperties(); return legacyItems; }
            set { legacyItems = value; }
        }

        /// <summary>
        /// some operation, add some common properties 
        /// </summary>
        protected virtual void AddQuickTableProperties()
        {
            if (PositionStore != null)
            {
                // The value comes from IsInteractive, while the group depends on AutoSizeColumns:
                // appearance when it is true, hidden otherwise.
                legacyItems.Add(new PropertyItem("property.autosize", PositionStore.IsInteractive, 4, PositionStore.AutoSizeColumns ? "property.appearance" : "property.hidden")
                {
                    SortIndex = 1
                });

                // For example, with AutoSortAvailable true, no default sort and SortColumnIndex
                // -1, avail is false and the property goes to the hidden group.
                bool avail = PositionStore.AutoSortAvailable && (PositionStore.HasDefaultSort || PositionStore.SortColumnIndex != -1);
                legacyItems.Add(new PropertyItem("property.AutoSort", PositionStore.AutoSort, 4, avail ? "property.appearance" : "property.hidden")
                {
                    SortIndex = 2
                });

                // Grid lines are a combo whose value is the store's CellBorder cast to int. Its
                // items map none to 3, all to 2, vertical to 0 and horizontal to 1, listed in that
                // order.
                legacyItems.Add(new PropertyItem("property.gridShow", (int)PositionStore.CellBorder, 185, "property.appearance")
                    {
                        Items = new object[4]{
                    new com.TalnoNor.Trading.util.Utils.ComboItem(global::Charting.Localization2.Translate("property.gridType.none"), 3),
                    new com.TalnoNor.Trading.util.Utils.ComboItem(global::Charting.Localization2.Translate("property.gridType.all"), 2),
                    new com.TalnoNor.Trading.util.Utils.ComboItem(global::Charting.Localization2.Translate("property.gridType.vertical"), 
                    0),
                    new com.TalnoNor.Trading.util.Utils.ComboItem(global::Charting.Localization2.Translate("property.gridType.horisontal"), 
                    1)},
                    SortIndex = -10
                    });
                // The total row option is added only when totals are allowed, and its value is
                // read from AllowReorder.
                if (PositionStore.AllowTotal)
                {
                    legacyItems.Add(new PropertyItem("property.totalShow", PositionStore.AllowReorder, 4, "property.appearance")
                    {
                        SortIndex = 4
                    });

                }

                legacyItems.Add(new PropertyItem("Font", PositionStore.Font, 26, "property.appearance")
                {
                    SortIndex = -15
                });

                // sortLocked sits in the hidden group, so PersistedXml leaves it out, and
                // GetXmlSettings writes it only when allowHidden is set.
                legacyItems.Add(new PropertyItem("sortLocked", PositionStore.SortLocked, 4, "property.hidden")
                {
                    SortIndex = 3
                });

                // The store's own saved state is appended last as one more item.
                legacyItems.Add(PositionStore.SaveState());
            }
        }

        /// <summary>
        /// gets list of color properties
        /// </summary>
        public virtual ArrayList ColorProperties
        {
            get
            {
                var list = new ArrayList();
                //Отображение цветов в панели
                if (PositionStore != null)
                {
                    // SortIndex starts at -10 and rises by one for each added property, which
                    // fixes their order. With parent rows the indexes run from -10 to -3, and
                    // without them from -10 to -4.
                    int i = -10;

                    var color_ = PositionStore.HeaderBackColor;
                    // Single-color pairs carry only the second color, with the first left empty,
                    // and CallbackColorProperties reads only SecondColor back for these.
                    var colorProperties =
                        new ColorPair(Color.Empty, color_);
                    colorProperties.SetSingleColor(true);
                    var prop = new PropertyItem(
                        "property.backgroundColors", 
                        colorProperties, 183, "property.colors_param")
                    {
                        SortIndex = i++
                    };
                    list.Add(prop);

                    color_ = PositionStore.BorderColor;
                    colorProperties = new ColorPair(Color.Empty, color_);
                    colorProperties.SetSingleColor(true);
                    prop = new PropertyItem(
                        "property.gridColors", 
                        colorProperties, 183, "property.colors_param")
                    {
                        SortIndex = i++
                    };
                    list.Add(prop);

                    // The parent row color is offered only when the store has parent rows.
                    if (PositionStore.HasParentRows) {
                        color_ = PositionStore.HoverBackColor;
                        colorProperties = new ColorPair(Color.Empty, color_);
                        colorProperties.SetSingleColor(true);
                        prop = new PropertyItem(
                            "parentRowColors", 
                            colorProperties, 183, "property.colors_param")
                        {
                            SortIndex = i++
                        };
                        list.Add(prop);
                    }

                    // For two-color pairs, CallbackColorProperties writes FirstColor and
                    // SecondColor back to the same two store colors, so each pair round-trips.
                    // Here GroupHeaderBackColor is the first color and AlternateRowBackColor the
                    // second.
                    var color00 = PositionStore.AlternateRowBackColor;
                    var color01 = PositionStore.GroupHeaderBackColor;
                    prop = new PropertyItem(
                        "property.rowColors", 
                        new ColorPair(color01, color00), 183, 
                        "property.colors_param")
                    {
                        SortIndex = i++
                    };
                    list.Add(prop);

                    color00 = PositionStore.FooterBackColor;
                    color01 = PositionStore.TotalRowBackColor;
                    prop = new PropertyItem(
                        "property.alternativeBackColors", 
                        new ColorPair(color01, color00), 
                        183, 
                        PositionStore.AlternateRowsEnabled ? "property.colors_param" : "property.hidden")
                        {
                            SortIndex = i++
                        };
                    // The allowEmptyForeC tag lets CallbackColorProperties store an empty first
                    // color into TotalRowBackColor; without the tag, an empty first color is
                    // skipped.
                    prop.Tag = "allowEmptyForeC";
                    list.Add(prop);

                    color00 = PositionStore.SelectionBackColor;
                    color01 = PositionStore.SelectionForeColor;
                    // Selected row colors go to the hidden group when DisplayMode is 0.
                    prop = new PropertyItem(
                        "property.selectedRowColors", 
                        new ColorPair(color01, color00), 
                        183,
                        (int)PositionStore.DisplayMode == 0 ? "property.hidden" : "property.colors_param")
                        {
                            SortIndex = i++
                        };
                    
                    list.Add(prop);

                    color00 = PositionStore.SelectedRowBackColor;
                    color01 = PositionStore.ColorLabelColor;
                    // Header colors are shown only when the header is visible, and the total
                    // colors further down only when totals are allowed.
                    prop = new PropertyItem(
                        "property.headerColors", 
                        new ColorPair(color01, color00), 
                        183, 
                        PositionStore.HeaderVisible ? "property.colors_param" : "property.hidden")
                        {
                            SortIndex = i++
                        };
                    list.Add(prop);

                    color00 = PositionStore.HoverTextColor;
                    color01 = PositionStore.GroupBackColor;
                    prop = new PropertyItem(
                        "property.totalColors", 
                        new ColorPair(color01, color00), 
                        183, 
                        PositionStore.AllowTotal ? "property.colors_param" : "property.hidden")
                        {
                            SortIndex = i++
                        };

                    list.Add(prop);
                }

                return list;
            }
        }

        /// <summary>
        /// Callback to apply property changes (may be | after apply-dialog)
        /// </summary>
        /// <param name="properties">input property values</param>
        public virtual void CallbackColorProperties(ArrayList properties)
        {
            if (PositionStore != null)
            {
                // Each named property is looked up and applied only when it is found and holds a
                // ColorPair, so a partial list changes only the colors it contains.
                var property = PropertyItem.Find(properties, "property.rowColors");
                if (property != null)
                {
                    if (property.Value is ColorPair)
                    {
                        var color = (ColorPair)property.Value;
                        PositionStore.GroupHeaderBackColor = color.FirstColor;
                        PositionStore.AlternateRowBackColor = color.SecondColor;
                    }
                }

                property = PropertyItem.Find(properties, "property.selectedRowColors");
                if (property != null)
                {
                    if (property.Value is ColorPair)
                    {
                        var color = (ColorPair)property.Value;
                        PositionStore.SelectionForeColor = color.FirstColor;
                        PositionStore.SelectionBackColor = color.SecondColor;
                    }
                }

                property = PropertyItem.Find(properties, "property.headerColors");
                if (property != null)
                {
                    if (property.Value is ColorPair)
                    {
                        var color = (ColorPair)property.Value;
                        PositionStore.ColorLabelColor = color.FirstColor;
                        PositionStore.SelectedRowBackColor = color.SecondColor;
                    }
                }

                property = PropertyItem.Find(properties, "property.totalColors");
                if (property != null)
                {
                    if (property.Value is ColorPair)
                    {
                        var color = (ColorPair)property.Value;
                        PositionStore.GroupBackColor = color.FirstColor;
                        PositionStore.HoverTextColor = color.SecondColor;
                    }
                }

                // Grid and background colors are single-color pairs, so only SecondColor is used.
                property = PropertyItem.Find(properties, "property.gridColors");
                if (property != null)
                {
                    if (property.Value is ColorPair)
                    {
                        var color = (ColorPair)property.Value;
                        PositionStore.BorderColor = color.SecondColor;
                    }
                }

                property = PropertyItem.Find(properties, "property.backgroundColors");
                if (property != null)
                {
                    if (property.Value is ColorPair)
                    {
                        var color = (ColorPair)property.Value;
                        PositionStore.HeaderBackColor = color.SecondColor;
                    }
                }

                // The second color always sets FooterBackColor. An empty first color reaches
                // TotalRowBackColor only when the property carries the allowEmptyForeC tag, while
                // a non-empty first color is always applied.
                property = PropertyItem.Find(properties, "property.alternativeBackColors");
                if (property != null)
                {
                    if (property.Value is ColorPair)
                    {
                        var backColor = ((ColorPair)property.Value).SecondColor;
                        var foreColor = ((ColorPair)property.Value).FirstColor;
                        PositionStore.FooterBackColor = backColor;
                        if (foreColor.IsEmpty)
                        {
                            if (!string.IsNullOrEmpty(property.Tag as string)
                                && (property.Tag as string) == "allowEmptyForeC")
                            {
                                PositionStore.TotalRowBackColor = foreColor;
                            }
                        }
                        else
                        {
                            PositionStore.TotalRowBackColor = foreColor;
                        }
                    }
                }

                property = PropertyItem.Find(properties, "parentRowColors");
                if (property != null)
                {
                    // The as cast has the same effect as the is checks above: a value that is not
                    // a ColorPair is ignored.
                    var parentRowColors = property.Value as ColorPair;
                    if (parentRowColors != null)
                    {
                        PositionStore.HoverBackColor = parentRowColors.SecondColor;
                    }
                }
            }
        }
    }
}
