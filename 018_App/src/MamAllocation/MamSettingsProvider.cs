/*
 * Exposes MAM auto-allocation settings as editable properties and applies them. Properties builds
 * one mode choice plus one checkbox per available account group. callBack reads the edited list
 * back, updates the static mode and each group's selection, then calls ApplyAutoAllocation. That
 * method adds every account not yet in any group to the chosen groups. The mode is static, so all
 * providers share it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Trading.Orders;
using fz;
using bq;
using Charting;
using OrderProperty = ChartStyles.PropertyItem;
using AccountGroup = OrderTypes.AccountGroup;

namespace MamAllocation
{
    internal class MamSettingsProvider : Resources.IPropertyProvider
    {
        /// <summary>
        /// Each group checkbox is named with this prefix followed by the group name, for example
        /// "mamGroup.Alpha", and callBack strips it to find the group again.
        /// </summary>
        private const string GroupPrefix = "mamGroup.";

        /// <summary>
        /// Shared by all instances and read by both Properties and ApplyAutoAllocation.
        /// </summary>
        private static MamAllocationMode autoAllocateMode;

        public static MamAllocationMode AutoAllocateMode
        {
            get { return MamSettingsProvider.autoAllocateMode; }
            set { MamSettingsProvider.autoAllocateMode = value; }
        }

        private readonly UserSession multiDataCache;

        public MamSettingsProvider(UserSession multiDataCache)
        {
            this.multiDataCache = multiDataCache;
        }

        public ArrayList Properties
        {
            get
            {
                ArrayList propertySpecs = new ArrayList();

                var groups = multiDataCache.AccountGroups.GetAvailableGroups();
                // The current mode is stored as its integer value, and callBack reads it back only
                // when it is still an Int32.
                var modeProperty = new OrderProperty("MamManager.Settings.AutoAllocateAccounts", (Int32)MamSettingsProvider.AutoAllocateMode, 185, "property.Options");
                modeProperty.SortIndex = 0;
                // Lists every group checkbox as dependent on the mode, matching the names built in
                // the loop below.
                modeProperty.DependentNames.AddRange((from g in groups select GroupPrefix + g.Name).ToList());
                // One combo item per enum value, each labelled with the localized text of its
                // description.
                modeProperty.Items = Enum.GetValues(typeof(MamAllocationMode)).Cast<MamAllocationMode>().Select(e => new Utils.ComboItem(Localization2.Translate(Core.Enums.EnumDescriptionExtensions.GetDescription<MamAllocationMode>(e)), (int)e)).ToArray();
                propertySpecs.Add(modeProperty);

                bool modeIsManual = MamSettingsProvider.AutoAllocateMode == MamAllocationMode.SpecificAccounts;
                for (int i = 0; i < groups.Count; i++)
                {
                    var groupProperty = new OrderProperty(GroupPrefix + groups[i].Name,
                        groups[i].IsSelected,
                        4,// Boolean
                        "property.Options");
                    // The group checkboxes are read-only while the mode is SpecificAccounts.
                    groupProperty.IsReadOnly = modeIsManual;
                    // The mode sorts first at 0, and the groups follow in list order starting from
                    // 1.
                    groupProperty.SortIndex = i + 1;
                    propertySpecs.Add(groupProperty);
                }
                return propertySpecs;
            }
        }

        public void callBack(ArrayList properties)
        {
            var groups = multiDataCache.AccountGroups.GetAvailableGroups();
            object mode = OrderProperty.Find(properties, "MamManager.Settings.AutoAllocateAccounts")?.Value;
            // Any other value, including null when the property is missing, leaves the mode
            // unchanged.
            if (mode is Int32)
            {
                MamSettingsProvider.AutoAllocateMode = (MamAllocationMode)(Int32)mode;
            }

            foreach (OrderProperty property in properties)
            {
                if (property != null && property.Name.StartsWith(GroupPrefix))
                {
                    String groupName = property.Name.Substring(GroupPrefix.Length);
                    // A property whose group name matches no available group is ignored.
                    var index = groups.FindIndex(group => group.Name == groupName);
                    if (index != -1)
                    {
                        // The cast requires a boxed bool; any other value throws.
                        groups[index].IsSelected = (bool)property.Value;
                    }
                }
            }
            // Allocation runs after every edit, using the new mode and selections.
            ApplyAutoAllocation();
        }

        public void ApplyAutoAllocation()
        {
            // In None mode nothing is allocated and the groups are left unchanged.
            if (MamSettingsProvider.AutoAllocateMode == MamAllocationMode.None)
                return;
            List<Account> accounts = multiDataCache.GetAccounts().Values.ToList();
            var groups = multiDataCache.AccountGroups.GetAvailableGroups();

            foreach (var group in groups)
            {
                foreach (var accountInGroup in group.Accounts)
                {
                    // Accounts are matched by login, so only accounts that are in no group remain.
                    accounts.RemoveAll(account => account.AccountLogin == accountInGroup.AccountLogin);
                }
            }
            IEnumerable<AccountGroup> choisedGroups;
            // Only AllAccounts ignores the checkboxes; every other mode uses just the selected
            // groups.
            if (MamSettingsProvider.AutoAllocateMode != MamAllocationMode.AllAccounts)
                choisedGroups = from g in groups where g.IsSelected select g;
            else
                choisedGroups = groups;
            foreach (var group in choisedGroups)
            {
                // Each remaining account is added to every chosen group. For example, with
                // accounts A, B and C where A is already in G1, and G1 and G2 selected, B and C
                // are added to both G1 and G2.
                accounts.ForEach(account => group.AddAccount(account, false));
            }
        }
    }
}
