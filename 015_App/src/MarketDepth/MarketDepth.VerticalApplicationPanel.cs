/*
 * Shows a provider's items as a two-column name/value table and keeps each item's visibility and
 * colours in the panel's saved settings. The constructor stores the session settings and calls the
 * overridable InitializeDataProvider, which has to assign the provider before the table can fill.
 * PopulateTable pushes account data into the provider, rebuilds rows from its visible items and
 * raises PopulateTableCompleted. Properties writes every item's settings under a hidden
 * "dataItems" entry, and callBack reads that entry back, merges it into the provider's items by id
 * and repopulates.
 */
using App.Panels;
using com.TalnoNor.Trading.controls.cache;
using Controls2;
using QuickTableControls;
using Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TableRow = QuickTableControls.TableRow;
using __n26802bb78aabe429af9aea37 = Charting.JsonFallbackParser;

namespace MarketDepth
{
    [ScreenName("VerticalApplicationPanelNew")]
    public partial class VerticalApplicationPanel : ApplicationPanelBase
    {
        /// <summary> Occurs after table has been populated just before displaying the panel.</summary>
        public event System.Action PopulateTableCompleted;
            
        /// <summary>
        /// Visibility and SortIndex are copied first, then the source's property list goes through
        /// the item's callBack, so for a VerticalPanelDataProviderItem a "visible" entry in that
        /// list overrides the copied flag.
        /// </summary>
        public static void CopyRowProperties(RowPropertyClass wr, VerticalPanelDataProviderItem dataItem)
        {
            dataItem.visible = wr.visible;
            dataItem.SortIndex = wr.SortIndex;
            dataItem.callBack(wr.Properties);
        }
        public VerticalApplicationPanel(Charting.AppContext baseApplication, SessionSettings sett) :
            base(baseApplication)
        {
            // The settings are stored before InitializeDataProvider runs, so an override can
            // already use them; PopulateTable later passes them to LoadVisibleItems.
            anyk = sett;
            InitializeDataProvider();

        }
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            var themeColors = AppContext2.Instance.ThemeColors.Colors;
            if (this.PositionStore != null)
            {
                this.PositionStore.tableColumns[0].ForeColor = themeColors.TableVerticalNameForegroundColor;
                this.PositionStore.tableColumns[1].ForeColor = themeColors.TableVerticalValueForegroundColor;
            }
        }
        public override void Localize()
        {
            base.Localize();
            // Repopulating translates each row's tooltip key again in the new language.
            PopulateTable();
        }
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            if (this.anyj != null)
                this.anyj.RefreshItemValues();
            if (this.PositionStore != null)
                this.PositionStore.qtm(false);
        }
        public override ArrayList Properties
        {
            get
            {
                var properties = base.Properties;
                // Each item contributes its own property list wrapped in a hidden entry of data
                // type 221; callBack checks for this type to tell these nested lists apart from
                // serialized text.
                var dataItems = anyj.AllItems.Select(x => new PropertyItem(string.Empty, x.Properties, 221, "property.hidden")).ToList();
                properties.Add(new PropertyItem("dataItems", new ArrayList(dataItems), 221, "property.hidden"));
                return properties;
            }
            set => base.Properties = value;
        }
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            try
            {
                var propertyItems = PropertyItem.Find(properties, "dataItems");
                if (propertyItems != null) {
                    List<VerticalPanelDataProviderItem> items = null;
                    // Type 221 is the nested-list form written by Properties; each sub-entry's
                    // list rebuilds an item through the constructor that runs callBack.
                    if (propertyItems.GetDataType() == 221)
                    {
                        var subitems = ((ArrayList)propertyItems.Value).OfType<PropertyItem>();
                        items = subitems.Select(x => new VerticalPanelDataProviderItem((ArrayList)x.Value)).ToList();
                    } else
                    {
                        // Any other type is treated as text and parsed into a list of items; a
                        // parse result of another type becomes null through the as-cast.
                        items = __n26802bb78aabe429af9aea37.Deserialize(propertyItems.Value.ToString()) as List<VerticalPanelDataProviderItem>;
                    }
                    // Only loaded items whose id matches a provider item change anything, and the
                    // loaded objects themselves are not kept after the merge.
                    ApplyItemSettings(items, anyj.AllItems);
                }
                PopulateTable();
            }
            catch { }
        }
        public override void destroy()
        {
            if (this.anyj != null)
                anyj.ValueChanged = null;
            base.destroy();
        }
        /// <summary>
        /// Здесь будет инициализироваться тот пользовательский источник данных, с которым будет работать панель
        /// </summary>
        public virtual void InitializeDataProvider()
        {
        }
        /// <summary>
        /// Заполняет элементы в таблице значениями из DataProvider.
        /// </summary>
        protected virtual void PopulateTable()
        {
            // Without a table or a provider there is nothing to fill, so the call does nothing and
            // PopulateTableCompleted is not raised.
            if (PositionStore == null || anyj == null) return;
            anyj.Account = this.GetAccount();
            anyj.AssetBalance = this.GetAssetBalance();
            // Account and asset balance are assigned first so they are already in place when the
            // provider loads its visible items with the session settings.
            this.anyj.LoadVisibleItems(anyj, anyk);
            this.PositionStore.BeginUpdate();
            this.PositionStore.IsUpdating = true;
            this.PositionStore.ResetRows();
            for (int i = 0; i < this.anyj.VisibleItems.Count; i++)
            {
                TableRow row = this.PositionStore.GetOrCreateRow(this.anyj.VisibleItems[i]);
                // Index 0 of each colour array styles the name cell and index 1 the value cell;
                // ForeColors feeds the cell's HighlightColor, not a text colour.
                row.Cells[0, true].FillColor = this.anyj.VisibleItems[i].BackColors[0];
                row.Cells[0, true].HighlightColor = this.anyj.VisibleItems[i].ForeColors[0];
                row.Cells[1, true].FillColor = this.anyj.VisibleItems[i].BackColors[1];
                row.Cells[1, true].HighlightColor = this.anyj.VisibleItems[i].ForeColors[1];
                // Both cells of the row get the same localised tooltip when the row has a
                // tooltip key.
                if (!string.IsNullOrEmpty(anyj.VisibleItems[i].TooltipKey))
                    row.Cells[0, true].TooltipText = row.Cells[1, true].TooltipText = Charting.Localization2.Translate(anyj.VisibleItems[i].TooltipKey);

                //Добавляет в ячейку значений контрол редактора.
                AttachEditor(row, anyj.VisibleItems[i].ControlType);
            }
            this.PositionStore.avvv = 2;
            this.PositionStore.EndUpdate(null);
            this.PositionStore.IsUpdating = false;
            if (PopulateTableCompleted != null)
            {
                PopulateTableCompleted();
            }
        }
        /// <summary>
        /// Создает редактор для ячейки значения.
        /// </summary>
        private void AttachEditor(TableRow row, int controlType) {
            // Control type 3 leaves the value cell as it was created; any other type disables the
            // cell and gives it a style of that kind.
            if (controlType != 3)
            {
                row.Cells[1, true].IsEnabled = false;
                row.Cells[1, true].Style = new CellStyle { Kind = controlType };
            }
        }
        /// <summary>
        /// does transferring of dynamic properties from one list to another
        /// </summary>
        private static void ApplyItemSettings(List<VerticalPanelDataProviderItem> from, List<VerticalPanelDataProviderItem> targets)
        {
            var dictionary = new Dictionary<string, VerticalPanelDataProviderItem>();
            for (int i = 0; i < from.Count; i++)
            {
                // Later source items overwrite earlier ones with the same id, so among duplicates
                // the last one wins.
                dictionary[from[i].id] = from[i];
            }
            for (int i = 0; i < targets.Count; i++)
            {
                VerticalPanelDataProviderItem value = null;
                // Targets without a matching id keep their settings and source ids with no target
                // are ignored; the call resolves to VerticalPanelDataProviderItem.Apply, which
                // copies visibility and the four colours.
                if (dictionary.TryGetValue(targets[i].id, out value))
                {
                    targets[i].Apply(value);
                }
            }
        }
    }
} // class VerticalApplicationPanel
