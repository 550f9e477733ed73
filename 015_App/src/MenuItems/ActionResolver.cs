/*
 * Provides two MenuItemBase subclasses and two comparers for sorting them. MenuSeparator and
 * MenuGroup pass fixed arguments to the base constructor, and each MenuGroup starts with its own
 * empty pec list. ActionGroupComparer orders items by where their ovp appears in pef, then by owk.
 * MenuItemComparer compares ovp and then owk directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace MenuItems
{
    public class MenuSeparator : MenuItemBase
    {
        public MenuSeparator()
            : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP", "", null, null, null, -1)
        { }


    }

    public class MenuGroup : MenuItemBase
    {
        public MenuGroup(string key)
            : base("GROUP", key, "", "", null, null, null, -1)
        {
            // Each group gets a new empty list, so groups never share pec.
            pec = new List<MenuItemBase>();
        }

        public MenuGroup(string ID, string key)
            : base(ID, key, "", "", null, null, null, -1)
        {
            pec = new List<MenuItemBase>();
        }
    }

    /// <summary>
    /// Sorts items by the position of their group in the given list of
    /// action groups (groups not in the list come first), then by key.
    /// </summary>
    public partial class ActionGroupComparer
    {
        public ActionGroupComparer(List<string> AdvancedStripActionGroups)
        {
            pef = AdvancedStripActionGroups;
        }

        public int Compare(MenuItemBase x, MenuItemBase y)
        {
            if (x.ovp != y.ovp)
            {
                // Compare x and y's Groups
                int xIdx = 0;
                // Listed values rank from 1, unlisted ones rank 0: with pef ["A","B"], ovp "B"
                // gives 2 and "C" gives 0, so "C" sorts first; two different unlisted ovp values
                // both get 0 and Compare returns 0 without checking owk.
                if (pef.Contains(x.ovp)) 
                { xIdx = pef.IndexOf(x.ovp) + 1; }

                int yIdx = 0;
                if (pef.Contains(y.ovp)) 
                { yIdx = pef.IndexOf(y.ovp) + 1; }

                return xIdx.CompareTo(yIdx);
            }

            // owk only decides order when ovp is equal.
            return x.owk.CompareTo(y.owk);
        }
    }

    internal class MenuItemComparer
    {
        public int Compare(MenuItemBase x, MenuItemBase y)
        {
            if (x.ovp != y.ovp)
            {
                // Unlike ActionGroupComparer, ovp values are ordered by their own CompareTo rather
                // than by any list.
                return x.ovp.CompareTo(y.ovp);
            }
            return x.owk.CompareTo(y.owk);
        }
    }

}
