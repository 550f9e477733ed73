/*
 * Hosts a quick table whose rows come from a data provider's list of wrapper items, each carrying
 * visibility, sort index and header/value colors. Saved panel properties include that list
 * serialized to XML under "dataItems"; callBack deserializes it, copies matching items by id onto
 * the live list and rebuilds the table through RefreshTable. RefreshTable has the provider
 * recompute its visible rows, reloads them into the table with their colors, tooltips and cell
 * controls, and raises TablePopulated. The constructor calls InitializeDataProvider, which is
 * empty here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.util;
using AppSettings;
using Localization;
using Panels;
using QuickTables;

namespace App.Assets
{
    [ControlName("VerticalApplicationPanelNew")]
    public partial class VerticalApplicationPanel : ApplicationPanel, IVerticalApplicationPanel
    {
        #region public events and delegates
        /// <summary>
        /// Raised at the end of every RefreshTable pass that reaches the table.
        /// </summary>
        public event Action TablePopulated;

        #endregion
        /// <summary>
        /// The setter applies stored row settings to items with matching ids and ignores unknown
        /// ids; a null or empty map does nothing, not even a refresh. The getter returns only items
        /// that have a localization key and are not hidden, keyed by Id.
        /// </summary>
        public virtual Dictionary<string, RowPropertyClass> WrapperRows
        {
            set
            {
                if (value == null || value.Count == 0)
                    return;
                for (int i = 0; i < this.dataProvider.wrappersBinding.Count; i++)
                {
                    VerticalPanelDataProviderItem item = dataProvider.wrappersBinding[i];
                    RowPropertyClass wrapperClass = null;
                    if (value.TryGetValue(item.id, out wrapperClass))
                        ApplyRowProperties(wrapperClass, item);
                }
                RefreshTable();
            }
            get
            {
                Dictionary<string, RowPropertyClass> rows = new Dictionary<string, RowPropertyClass>();
                for(var index = 0; index < this.dataProvider.wrappersBinding.Count; index++)
                {
                    var t = dataProvider.wrappersBinding[index];
                    if (!Localizer.IsNullOrEmpty(t.LocalizationKey) && t.Hidden == false)
                    {
                        VerticalPanelDataProviderItem itm = dataProvider.wrappersBinding[index];
                        rows[itm.Id] = itm;
                    }
                }

                return rows;
            }
        }
        /// <summary>
        /// Copies visibility and sort order, then passes the stored property list to the item's
        /// callBack, which reads its color settings.
        /// </summary>
        public static void ApplyRowProperties(RowPropertyClass wr, VerticalPanelDataProviderItem dataItem)
        {
            dataItem.visible = wr.visible;
            dataItem.SortIndex = wr.SortIndex;
            dataItem.callBack(wr.Properties);
        }

        /// <summary>
        /// The session settings are stored before InitializeDataProvider runs.
        /// </summary>
        public VerticalApplicationPanel(AppContext2.AppContext baseApplication, SessionSettings sett) :
            base(baseApplication)
        {
            this.sessionSettings = sett;
            this.InitializeDataProvider();
        }

        public override void Localize()
        {
            base.Localize();
            RefreshTable();
        }

        /// <summary>
        /// After the base total, the provider refreshes row values in place and the table redraws,
        /// without the full rebuild that RefreshTable performs.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            
            if (dataProvider != null)
            {
                dataProvider.fastPopulateRows();
            }
            if (table != null)
            {
                table.Redraw(false);
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayListProperties = base.Properties;
                arrayListProperties.Add(new DynProperty("dataItems", dataProvider.wrappersBinding.SerializeXml(), 3, "property.hidden"));
                return arrayListProperties;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Exceptions from reading or applying the saved list, or from refreshing, are discarded;
        /// changes already applied stay in place.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            try
            {
                DynProperty wrappersDP = DynProperty.FindProperty(properties,"dataItems");
                if (wrappersDP != null)
                {
                    ApplyWrappers(wrappersDP.Value.ToString().DeserializeXml<List<VerticalPanelDataProviderItem>>(), dataProvider.wrappersBinding);
                }
                RefreshTable();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Drops the color callback before the base teardown.
        /// </summary>
        public override void destroy()
        {
            if(dataProvider!=null)
                dataProvider.CellsColorPopulated = null;
            base.destroy();
        }

        public virtual void InitializeDataProvider()
        {

        }
        /// <summary>
        /// Does nothing until both the table and the provider exist. omitChanges is raised while
        /// the table is cleared and refilled. For each visible row, the index 0 colors style the
        /// name cell and the index 1 colors style the value cell; Color.Empty leaves the cell's
        /// default brush. headerRow is set to 2 after the refill.
        /// </summary>
        protected void RefreshTable()
        {
            if (table == null || dataProvider == null)
                return;
            dataProvider.populateWithWrapper(dataProvider, sessionSettings);
            table.PopulateRows();
            table.omitChanges = true;
            table.clear();
            for (int i = 0; i < dataProvider.visibleRows.Count; i++)
            {
                TreeRow quickTableRow = table.AddRow(dataProvider.visibleRows[i]);
                quickTableRow.cellInfos[0].cellBackColor = (dataProvider.visibleRows[i].BackColors[0] == Color.Empty)
                    ? null : new SolidBrush(dataProvider.visibleRows[i].BackColors[0]);
                quickTableRow.cellInfos[0].cellFontColor = (dataProvider.visibleRows[i].ForeColors[0] == Color.Empty)
                    ? null : new SolidBrush(dataProvider.visibleRows[i].ForeColors[0]);
                quickTableRow.cellInfos[1].cellBackColor = (dataProvider.visibleRows[i].BackColors[1] == Color.Empty)
                    ? null : new SolidBrush(dataProvider.visibleRows[i].BackColors[1]);
                quickTableRow.cellInfos[1].cellFontColor = (dataProvider.visibleRows[i].ForeColors[1] == Color.Empty)
                    ? null : new SolidBrush(dataProvider.visibleRows[i].ForeColors[1]);
                if (!String.IsNullOrEmpty(dataProvider.visibleRows[i].TooltipLocalizationKey))
                {
                    quickTableRow.cellInfos[1].ToolTip = quickTableRow.cellInfos[0].ToolTip = dataProvider.visibleRows[i].TooltipLocalizationKey.Localized(sessionSettings.Language);
                }
                WrapperRowOperator(quickTableRow, dataProvider.visibleRows[i].DynPropertyControltype);
            }
            table.headerRow = 2;
            table.UpdateHeaderRow(null);
            table.omitChanges = false;
            this.TablePopulated?.Invoke();

        }

        /// <summary>
        /// Control type 3 keeps the value cell as plain text; any other type attaches a CellFormat
        /// of that type and marks the cell as not empty.
        /// </summary>
        private void WrapperRowOperator(TreeRow row, int controlType)
        {
            if (controlType != 3)
            {
                row.cellInfos[1].funcToProvideIsEmpty = false;
                row.cellInfos[1].ControlInfo = new CellFormat { controlType = controlType };
            }
        }

        /// <summary>
        /// Indexes the loaded items by id, so a later duplicate wins, then updates only targets
        /// with a matching id; loaded items with unknown ids are dropped, and unmatched targets
        /// keep their state.
        /// </summary>
        private static void ApplyWrappers(List<VerticalPanelDataProviderItem> from, List<VerticalPanelDataProviderItem> targets)
        {
            Dictionary<string, VerticalPanelDataProviderItem> fromDict = new Dictionary<string, VerticalPanelDataProviderItem>();
            for (int i = 0; i < from.Count; i++)
            {
                fromDict[from[i].id] = from[i];
            }
            for (int i = 0; i < targets.Count; i++)
            {
                VerticalPanelDataProviderItem verticalPanelDataProviderItem = null;
                if (fromDict.TryGetValue(targets[i].id, out verticalPanelDataProviderItem))
                    targets[i].Apply(verticalPanelDataProviderItem);
            }
        }
    }


}
