/*
 * Plain holder pairing a filter rule with a priority and a list of names; it has no logic, and
 * Names stays null until set.
 */
using System.Collections.Generic;

namespace EntitlementSubscriptions
{
    public class FilterOptions
    {
        private FilterRule filter;

        private int priority;

        private List<string> names;

        public FilterRule Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        public List<string> Names
        {
            get { return names; }
            set { names = value; }
        }
    }
}
