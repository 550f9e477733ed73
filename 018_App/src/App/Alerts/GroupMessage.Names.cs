using System;

namespace App.Alerts
{
    /// <summary>
    /// A user group of a vendor's back office as the account lookups list it (an entry of the lookup combo
    /// boxes, like Account, User and AccountGroup): its id, the id of the group it belongs to, its name and
    /// the vendor whose cache registered it (the cache's RouteName is its vendor name).
    /// </summary>
    public partial class GroupMessage : Instruments2.IInstrumentItem
    {
        public string VendorName => GroupTree?.RouteName;
    }
}
