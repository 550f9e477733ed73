/*
 * Tracks, for each expiry date, whether it is shown in the option table and the chart terminal,
 * and caps how many dates each source may show at once. SetFlag changes visibility, then
 * UpdateAvailability applies the cap, then Changed is raised. The constructor shows only the first
 * Utils.RetryCount dates in the option table. GetSelectedInfos and GetItemsWithFlag read the
 * current visibility back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.TalnoNor.Trading.util;

namespace App.Pricing
{
    public class SeriesSelector
    {
        public List<SerieVisibility> Items { get => items; }
        public event Action<SerieSourceChange> Changed { add => changed += value; remove => changed -= value; }

        private List<SerieVisibility> items;
        private Action<SerieSourceChange> changed;
        /// <summary>
        /// Linear search using Equals; returns null when no item matches, which SetFlag uses to
        /// ignore unknown dates.
        /// </summary>
        public SerieVisibility this[OrderTypes.ExpiryDate info]
        {
            get => items.Where(i => Equals(i.serieInfo, info)).FirstOrDefault();
        }

        public SeriesSelector(List<OrderTypes.ExpiryDate> expDateList)
        {
            items = new List<SerieVisibility>();
            for (int i = 0; i < expDateList.Count; i++)
            {
                SerieVisibility item = new SerieVisibility(expDateList[i]);
                item.visibilityBySource[PermissionFlags.OPTION_TABLE].Visible = i < Utils.RetryCount;
                items.Add(item);
            }
        }

        public List<OrderTypes.ExpiryDate> GetSelectedInfos(PermissionFlags flag)
        {
            // ALL returns every date whatever its visibility.
            if (flag == PermissionFlags.ALL)
            {
                return items.Select(i => i.serieInfo).ToList();
            }

            List<OrderTypes.ExpiryDate> result = new List<OrderTypes.ExpiryDate>();
            if (flag.HasFlag(PermissionFlags.OPTION_TABLE))
            {
                result.AddRange(items.Where(i => i.visibilityBySource[PermissionFlags.OPTION_TABLE].Visible).Select(s => s.serieInfo));
            }

            if (flag.HasFlag(PermissionFlags.CHART_TERMINAL))
            {
                result.AddRange(items.Where(i => i.visibilityBySource[PermissionFlags.CHART_TERMINAL].Visible).Select(s => s.serieInfo));
            }

            // Distinct removes a date added twice when it is visible in both requested sources.
            return result.Distinct().ToList();
        }

        public void SetFlag(OrderTypes.ExpiryDate info, PermissionFlags flag, bool value, bool raiseEvent = true)
        {
            SerieVisibility item = this[info];
            if (item == null)
            {
                return;
            }

            // The flag may combine both sources, and each one is updated and capped on its own.
            if (flag.HasFlag(PermissionFlags.OPTION_TABLE))
            {
                item.visibilityBySource[PermissionFlags.OPTION_TABLE].Visible = value;
                UpdateAvailability(item, PermissionFlags.OPTION_TABLE);
            }

            if (flag.HasFlag(PermissionFlags.CHART_TERMINAL))
            {
                item.visibilityBySource[PermissionFlags.CHART_TERMINAL].Visible = value;
                UpdateAvailability(item, PermissionFlags.CHART_TERMINAL);
            }

            if (raiseEvent)
            {
                // The event carries the flag as passed in, possibly combined.
                changed?.Invoke(new SerieSourceChange(info, flag, value));
            }
        }

        public void SetFlagForAll(PermissionFlags flag, bool value)
        {
            // Unlike SetFlag, this neither recalculates locks nor raises Changed.
            items.ForEach(i => i.visibilityBySource[flag].Visible = value);
        }

        public List<SerieVisibility> GetItemsWithFlag(PermissionFlags flag)
        {
            return items.Where(i => i.visibilityBySource[flag].Visible).ToList();
        }

        private void UpdateAvailability(SerieVisibility seriesItem, PermissionFlags flag)
        {
            List<SerieVisibility> activeItem = GetItemsWithFlag(flag);
            // With a cap of one, showing an item hides every other visible item for that source,
            // so it acts like a single choice. activeItem already includes seriesItem, so
            // ReferenceEquals skips it.
            if (Utils.RetryCount == 1)
            {
                if (seriesItem.visibilityBySource[flag].Visible)
                {
                    foreach (SerieVisibility i in activeItem)
                    {
                        if (!ReferenceEquals(i.visibilityBySource[flag], seriesItem.visibilityBySource[flag]))
                        {
                            i.visibilityBySource[flag].Visible = false;
                        }
                    }
                }
            }
            else
            {
                foreach (SerieVisibility i in items.Where(i => !i.visibilityBySource[flag].Visible))
                {
                    // Hidden items are locked once the visible count reaches the cap. For example,
                    // with a cap of 3 and 3 visible, 3 > 3 is false, so they are locked. Once only
                    // 2 are visible, they unlock.
                    i.visibilityBySource[flag].Locked = !(Utils.RetryCount > activeItem.Count());
                }
            }
        }
    }
}
