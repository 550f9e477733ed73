/*
 * Turns provider items into the rows shown in a vertical panel and keeps them current.
 * LoadVisibleItems filters AllItems and the extra items by the id list from GetVisibleIds. It
 * builds a PanelItem with value, colors and control type for each qualifying item, then calls
 * BuildItemTitles. RefreshItemValues later recomputes only the values. Value holds the selected
 * object and announces changes through ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.controls.cache;
using AppPaths;
using Themes;
using ThemeSettings = TradeHistory.SessionSettings;
using PanelItem = MarketDepth.AccountDetailRow;
using ValueChangedHandler = Events.SenderEventHandler;

namespace VerticalPanelProviders
{
    public partial class VerticalPanelDataProvider2
    {
        private object currentValue;

        /// <summary>
        /// Делграт при изменении DataObject
        /// </summary>
        public ValueChangedHandler ValueChanged;

        public VerticalPanelDataProvider2(ThemeSettings sett)
        {
            this.Settings = sett;
            AllItems = new List<VerticalPanelDataProviderItem>();
            VisibleItems = new List<PanelItem>();
        }

        /// <summary>
        /// текущая выбранная сделка
        /// </summary>
        public object Value
        {
            get
            {
                return this.currentValue;
            }
            // ValueChanged fires before the new value is stored, so handlers reading Value still
            // see the old one; nothing fires while the old value is null, including the first
            // assignment.
            set
            {
                if (this.Value != null && this.ValueChanged != null)
                    this.ValueChanged(this);

                this.currentValue = value;
            }
        }

        /// <summary>
        /// обновиление списка итемов в зависимости от статуса и значения
        /// </summary>
        /// <param name="VerticalPanelDataProvider"></param>
        /// <param name="sett"></param>
        public void LoadVisibleItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, ThemeSettings sett)
        {
            // Cleared first, and the catch swallows any exception, so a failure midway leaves a
            // partial list whose titles were not built.
            this.VisibleItems.Clear();
           
            try
            {
                List<VerticalPanelDataProviderItem> lst = this.AllItems;

                List<string> shw = this.GetVisibleIds(VerticalPanelDataProvider, sett);
                // A null id list makes every item of AllItems a candidate and ignores extra items.
                // Otherwise the order follows AllItems with matching extras appended, so an extra
                // that shares an id with a regular item appears twice.
                if (shw != null)
                {
                    lst = new List<VerticalPanelDataProviderItem>();
                    for (int i = 0; i < this.AllItems.Count; i++)
                    {
                        if (shw.Contains(this.AllItems[i].id))
                            lst.Add(this.AllItems[i]);
                    }
                    List<VerticalPanelDataProviderItem> extk = this.GetExtraItems(VerticalPanelDataProvider, sett);
                    if (extk != null)
                    {
                        for (int i = 0; i < extk.Count; i++)
                        {
                            if (shw.Contains(extk[i].id))
                                lst.Add(extk[i]);
                        }
                    }
                }
                for (int i = 0; i < lst.Count; i++)
                {
                    VerticalPanelDataProviderItem itm = lst[i];
                    // An item becomes a row only with a non-empty localization key, a non-empty
                    // group and visible set.
                    if (!itm.localizationKey.IsEmpty())
                    {
                        if (!itm.group.IsEmpty())
                        {
                            if (itm.visible)
                            {
                                // The value is computed once here with this provider and the
                                // passed settings; index 0 of the color arrays is the header cell,
                                // index 1 the value cell.
                                PanelItem cnt = new PanelItem(itm.Id, itm.LocalizationKey, this.GetItemValue(itm.Id, this, sett), itm.Group, itm.GroupWeight, itm.SortIndex, sett);
                                cnt.TooltipKey = itm.tooltipKey;

                                cnt.BackColors[0] = itm.HeaderBackColor;
                                cnt.ForeColors[0] = itm.HeaderForeColor;

                                cnt.BackColors[1] = itm.ValueBackColor;
                                cnt.ForeColors[1] = itm.ValueForeColor;
                                cnt.ControlType = itm.DynPropertyControltype;
                                cnt.HeaderPrefix = itm.HeaderPrefix;

                                this.VisibleItems.Add(cnt);
                            }
                        }
                    }
                }

                this.BuildItemTitles();
            }
            catch
            {
            }
        }

        /// <summary>
        /// пересчитать значения
        /// </summary>
        public void RefreshItemValues()
        {
            for (int i = 0; i < this.VisibleItems.Count; i++)
            {
                // Uses the settings given to the constructor, not those passed to
                // LoadVisibleItems.
                this.VisibleItems[i].ItemValue = this.GetItemValue(this.VisibleItems[i].ValueId, this, this.Settings);
            }
        }

        /// <summary>
        /// пересобирает заголовки без значений
        /// </summary>
        public void BuildItemTitles()
        {
            for (int i = 0; i < this.VisibleItems.Count; i++)
            {
                // A null HeaderPrefix concatenates as empty, leaving the translated name with a
                // leading space.
                this.VisibleItems[i].Title = this.VisibleItems[i].HeaderPrefix + " " + Charting.Localization2.Translate(this.VisibleItems[i].NameKey);
            }
        }
    }
}
