using System.Collections.Generic;

namespace Trading.Orders
{
    internal class GroupIdComparer : IComparer<App.Alerts.GroupMessage>
    {
        /// <summary>
        /// Orders groups by GroupId. The long difference is cast to int, so ids more than
        /// int.MaxValue apart can wrap and sort the wrong way.
        /// </summary>
        public int Compare(App.Alerts.GroupMessage x, App.Alerts.GroupMessage y)
        {
            return (int)(x.GroupId - y.GroupId);
        }
    }
}
