namespace OffsetMode
{
    /// <summary>
    /// A user group of a vendor's back office: the report selectors' group filter and the account
    /// lookup's group nodes (the accounts of a group's users under it, the group under its parent).
    /// It holds the group's id, the id of the group it belongs to (0 for a top group), its name and
    /// the vendor (connection) whose users it groups.
    /// </summary>
    public class GroupItem : Instruments2.IInstrumentItem
    {
        private readonly long id;
        private readonly long parentId;
        private readonly string name;
        private readonly string vendorName;

        public GroupItem(long id, long parentId, string name, string vendorName)
        {
            this.id = id;
            this.parentId = parentId;
            this.name = name;
            this.vendorName = vendorName;
        }

        public string VendorName
        {
            get { return vendorName; }
        }

        public long GetId()
        {
            return id;
        }

        public long GetParentId()
        {
            return parentId;
        }

        public string GetDisplayName()
        {
            return name;
        }

        /// <summary>The group's name, as the order rows show it (GetDisplayName).</summary>
        public string GetName()
        {
            return name;
        }

        /// <summary>The group combo of the report selectors lists the groups by name.</summary>
        public override string ToString()
        {
            return name;
        }
    }
}
