using System.Collections.Generic;

namespace Trading.Orders
{
    internal class GroupIdComparer : IComparer<App.Alerts.GroupMessage>
    {
        /// <summary>
        /// Orders groups by GroupId, comparing the long ids directly.
        /// </summary>
        public int Compare(App.Alerts.GroupMessage x, App.Alerts.GroupMessage y)
        {
            return x.GroupId.CompareTo(y.GroupId);
        }
    }
}
