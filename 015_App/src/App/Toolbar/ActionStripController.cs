using System;
using System.Collections.Generic;

using System.Windows.Forms;

namespace App.Toolbar
{
    /**
     * Toolbar action items that control insert position and sorting.
     * Separators and groups are placed by the sorting below rather than by hand.
     */

    ////--------------------------------------------------------------------------------------------

    public class SeparatorAction: ToolbarAction
    {
        /**
         * Constructor
         * - Separator with no need of key
         */
        public SeparatorAction() : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP", "", null, null, null, -1)
        {
        }
    }

    /**
     * Group of actions holding its child items
     */
    public class ActionGroup: ToolbarAction
    {
        /**
         * Constructor
         * - Group with not need of key
         */
        public ActionGroup(string key): base("GROUP", key, "", "", null, null, null, -1)
        {
            // The group starts empty so child items can be added without a null check.
            childStripItems = new List<ToolbarAction>();
        }
        /**
         * Constructor
         * - used when dynamically create action group
         */
        public ActionGroup(string ID, string key)
            : base(ID, key, "", "", null, null, null, -1)
        {
            childStripItems = new List<ToolbarAction>();
        }
    }

   

    //--------------------------------------------------------------------------------------------------------------

    /**
     * So I'll use the Compare function to sort the actions.
     * Actions are ordered by the position of their ID in the given group list, IDs not in the list come first.
     */
    public class GroupOrderComparer
    {
        /// <summary>
        /// Must be set before Compare runs; a null list throws on the first call with different
        /// IDs.
        /// </summary>
        List<string> AdvancedStripActionGroups = null;

        /**
         * Constructor
         */
        public GroupOrderComparer(List<string> AdvancedStripActionGroups)
        {
            this.AdvancedStripActionGroups = AdvancedStripActionGroups;
        }

        public int Compare(ToolbarAction x, ToolbarAction y)
        {
            // Different IDs that rank the same, such as two unlisted ones, return 0 here and are
            // not split by ordinal.
            if(x.ActionID != y.ActionID)
            {
                int xValue = 0;
                if (AdvancedStripActionGroups.Contains(x.ActionID))
                {
                    xValue = AdvancedStripActionGroups.IndexOf(x.ActionID) + 1;
                }

                int yValue = 0;
                if (AdvancedStripActionGroups.Contains(y.ActionID))
                {
                    yValue = AdvancedStripActionGroups.IndexOf(y.ActionID) + 1;
                }

                // An ID missing from the list ranks 0 and an ID at list index i ranks i+1, so with
                // list ["A","B"] an unlisted action sorts before "A" (1) and "A" before "B" (2).
                return xValue.CompareTo(yValue);
            }
            //Only Compare Ordinals
            return x.OrdinalID.CompareTo(y.OrdinalID);
        }
    }

    class CategoryComparer
    {
        public int Compare(ToolbarAction x, ToolbarAction y)
        {
            if (x.ActionID != y.ActionID)
            {
                //return some ordering the IDs
                return x.ActionID.CompareTo(y.ActionID);
            }

            //whatever else we have ordinals
            return x.OrdinalID.CompareTo(y.OrdinalID);
        }
    }
    //--------------------------------------------------------------------------------------------------------------
}
