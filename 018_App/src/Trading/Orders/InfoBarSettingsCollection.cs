/*
 * Holds the info bar's ordered groups of items together with a tape-rolling flag and a collapsed
 * state. Properties flattens the flag and every group's properties into one list, and callBack
 * reads the same names back and hands the list to each group. Clone builds an independent copy
 * from each group's GetCopy, and SortItems orders groups and their items by SortIndex.
 */
using IInfoBarSource = Charting.ActionBase;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using bq;
using com.TalnoNor.Trading.cache;

namespace Trading.Orders
{
    public class InfoBarSettingsCollection : IInfoBarSource
    {
        private bool tapeRolling;
        public bool TapeRolling
        {
            get
            {
                return this.tapeRolling;
            }
            set
            {
                this.tapeRolling = value;
            }
        }

        private List<InfoBarGroup> items;
        public List<InfoBarGroup> Items
        {
            get { return this.items; }
            private set { this.items = value; }
        }

        private bool collapsed;

        public bool Collapsed
        {
            get { return this.collapsed; }
            set { this.collapsed = value; }
        }


        public InfoBarGroup this[InfoBarDataType type]
        {
            // Single throws unless exactly one group has the requested type.
            get { return Items.Single(s => s.Type == type); }
        }

        public InfoBarSettingsCollection()
        {
            this.Items = new List<InfoBarGroup>();
        }

        public void AddSettings(InfoBarGroup settings)
        {
            if (this.Items != null)
            {
                this.Items.Add(settings);
            }
        }

        /// <summary>
        /// Items that are not InfoBarItem are ignored; a matching item is removed from every group.
        /// </summary>
        public void RemoveItem(ISortable item)
        {
            var acc = item as InfoBarItem;
            if (acc != null)
            {
                foreach (var fkv in this.Items)
                {
                    fkv.RemoveItem(acc);
                }
            }
        }

        public void SortItems()
        {
            // Both the group list and each group's item list are replaced by new sorted lists
            // instead of being sorted in place.
            this.Items = this.Items.OrderBy(s => s.SortIndex).ToList();
            foreach (var list in this.Items)
            {
                list.Items = list.Items.OrderBy(d => d.SortIndex).ToList();
            }
        }

        /// <summary>
        /// Copies TapeRolling and every group; Collapsed is not copied, so the clone starts with
        /// the default value.
        /// </summary>
        public InfoBarSettingsCollection Clone()
        {
            var stack = new InfoBarSettingsCollection();
            stack.TapeRolling = this.TapeRolling;
            foreach (var s in this.Items)
            {
                stack.AddSettings(s.GetCopy());
            }
            return stack;
        }

        public ArrayList Properties
        {
            get
            {
                ArrayList props = new ArrayList();

                // The property carries the name that callBack looks up to restore TapeRolling.
                var p = new DynProperty("InfoBarSettings.TapeRolling", this.TapeRolling, 4, "property.hidden");
                props.Add(p);

                foreach (var s in this.Items)
                {
                    props.AddRange(s.Properties);
                }

                return props;
            }

        }

        /// <summary>
        /// The TapeRolling value is cast to bool only when its property is present; every group
        /// then reads its own values from the same list.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            var p = DynProperty.FindProperty(properties, "InfoBarSettings.TapeRolling");
            if (p != null)
            {
                this.TapeRolling = (bool)p.Value;
            }

            foreach (var s in this.Items)
            {
                s.callBack(properties);
            }
        }
    }
}
