using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AccountGroup = OrderTypes.AccountGroup;
using MamAllocationMode = MamAllocation.MamAllocationMode;

namespace OrderEntry2
{
    /// <summary>
    /// The MAM manager's settings (its Properties / callBack): how new accounts are allocated to
    /// the MAM groups - not at all, to every group, or to the groups ticked here - with one check
    /// box per group of the session's group manager (read-only unless the specific-groups mode is
    /// chosen). Saving the settings allocates at once: every account of the session that is in no
    /// group yet is added to each chosen group (an account can land in several). The mode is
    /// shared by all managers of the session, as the group selection is kept on the groups.
    /// (018's MamAllocation.MamSettingsProvider renders the same settings over a group model this
    /// version does not have.)
    /// </summary>
    internal sealed class MamPropertiesHolder
    {
        private const string ModeProperty = "MamManager.Settings.AutoAllocateAccounts";
        private const string GroupPrefix = "mamGroup.";
        private const int ComboType = 185;
        private const int BooleanType = 4;

        private static MamAllocationMode autoAllocateMode;

        private readonly Charting.UserSession host;

        public MamPropertiesHolder(Charting.UserSession host)
        {
            this.host = host;
        }

        public static MamAllocationMode AutoAllocateMode
        {
            get { return autoAllocateMode; }
            set { autoAllocateMode = value; }
        }

        private List<AccountGroup> Groups
        {
            get { return host?.GetGroupManager()?.GetAvailableGroups() ?? new List<AccountGroup>(); }
        }

        public ArrayList Properties
        {
            get
            {
                ArrayList properties = new ArrayList();
                object[] modes = Enum.GetValues(typeof(MamAllocationMode)).Cast<MamAllocationMode>()
                    .Select(mode => (object)new Utils.ComboItem(Resources.Localizer.GetString(ModeKey(mode)), (int)mode)).ToArray();
                properties.Add(new PropertyItem(ModeProperty, (int)AutoAllocateMode, ComboType, "property.Options")
                {
                    ComboItems = modes,
                    Order = 0
                });
                bool readOnly = AutoAllocateMode != MamAllocationMode.SpecificAccounts;
                List<AccountGroup> groups = Groups;
                for (int i = 0; i < groups.Count; i++)
                {
                    properties.Add(new PropertyItem(GroupPrefix + groups[i].Name, groups[i].IsSelected, BooleanType, "property.Options")
                    {
                        IsReadOnly = readOnly,
                        Order = i + 1
                    });
                }
                return properties;
            }
        }

        public void callBack(ArrayList properties)
        {
            if (properties == null)
            {
                return;
            }
            if (PropertyItem.Find(properties, ModeProperty)?.Value is int mode)
            {
                AutoAllocateMode = (MamAllocationMode)mode;
            }
            List<AccountGroup> groups = Groups;
            foreach (object item in properties)
            {
                if (item is PropertyItem property && property.Name != null && property.Name.StartsWith(GroupPrefix) && property.Value is bool selected)
                {
                    string groupName = property.Name.Substring(GroupPrefix.Length);
                    AccountGroup group = groups.FirstOrDefault(g => g.Name == groupName);
                    if (group != null)
                    {
                        group.IsSelected = selected;
                    }
                }
            }
            ApplyAutoAllocation();
        }

        /// <summary>Re-reads the groups (the properties are built from the group manager on each read) and allocates anew.</summary>
        public void Reload()
        {
            ApplyAutoAllocation();
        }

        /// <summary>Adds the accounts that are in no group yet to each group the mode chooses.</summary>
        public void ApplyAutoAllocation()
        {
            if (AutoAllocateMode == MamAllocationMode.None || host == null)
            {
                return;
            }
            List<AccountGroup> groups = Groups;
            List<Account> accounts = host.GetAccounts()?.Values.ToList() ?? new List<Account>();
            foreach (AccountGroup group in groups)
            {
                foreach (var member in group.Accounts)
                {
                    accounts.RemoveAll(account => account.AccountLogin == member.GetLogin());
                }
            }
            IEnumerable<AccountGroup> chosen = AutoAllocateMode == MamAllocationMode.SpecificAccounts ? groups.Where(g => g.IsSelected) : groups;
            foreach (AccountGroup group in chosen.ToList())
            {
                accounts.ForEach(account => group.AddAccount(account, false));
            }
        }

        private static string ModeKey(MamAllocationMode mode)
        {
            switch (mode)
            {
                case MamAllocationMode.AllAccounts:
                    return "MamManager.Settings.AutoAllocateAccounts.All";
                case MamAllocationMode.SpecificAccounts:
                    return "MamManager.Settings.AutoAllocateAccounts.Specific";
                default:
                    return "MamManager.Settings.AutoAllocateAccounts.No";
            }
        }
    }
}
