using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Trading.Orders;
using fz;
using hv;
using bq;

namespace MamAllocation
{
    /// <summary>
    /// Exposes the auto-allocation mode and per-group selection as editable properties and applies
    /// them to the shared static mode.
    /// </summary>
    internal class MamSettingsProvider : IInfoBarSource
    {
        private const string GroupPrefix = "mamGroup.";

        /// <summary>
        /// Static, so the mode is shared by every provider instance.
        /// </summary>
        private static MamAllocationMode autoAllocateMode;

        public static MamAllocationMode AutoAllocateMode
        {
            get { return MamSettingsProvider.autoAllocateMode; }
            set { MamSettingsProvider.autoAllocateMode = value; }
        }

        private readonly MultiDataCache multiDataCache;

        public MamSettingsProvider(MultiDataCache multiDataCache)
        {
            this.multiDataCache = multiDataCache;
        }

        public ArrayList Properties
        {
            get
            {
                ArrayList propertySpecs = new ArrayList();

                var groups = multiDataCache.MamGroups.GetGroups();
                var modeProperty = new OrderProperty("MamManager.Settings.AutoAllocateAccounts", (Int32)MamSettingsProvider.AutoAllocateMode, 185, "property.Options");
                modeProperty.pos = 0;
                modeProperty.sortIndex = 0;
                // Group properties depend on the mode so the editor refreshes their read-only
                // state when it changes.
                modeProperty.dependentProperties.AddRange((from g in groups select GroupPrefix + g.Name).ToList());
                modeProperty.categoryForIHM = PropertyEditorKind.ComboBox;
                modeProperty.items = Enum.GetValues(typeof(MamAllocationMode)).Cast<MamAllocationMode>().Select(e => new Utils.ComboItem(Localizer.GetString(EnumLocalizer.GetKey<MamAllocationMode>(e)), (int)e)).ToArray();
                propertySpecs.Add(modeProperty);

                bool modeIsManual = MamSettingsProvider.AutoAllocateMode == MamAllocationMode.SpecificAccounts;
                for (int i = 0; i < groups.Count; i++)
                {
                    var groupProperty = new OrderProperty(GroupPrefix + groups[i].Name,
                        groups[i].IsSelected,
                        4,// Boolean
                        "property.Options");
                    groupProperty.groupName = groups[i].Name;
                    groupProperty.typeEditor = 2;
                    // In SpecificAccounts mode group checkboxes are read-only.
                    groupProperty.readOnly = modeIsManual;
                    // Index 0 is the mode property, so groups start at 1 and keep cache order.
                    groupProperty.sortIndex = i + 1;
                    propertySpecs.Add(groupProperty);
                }
                return propertySpecs;
            }
        }

        public void callBack(ArrayList properties)
        {
            var groups = multiDataCache.MamGroups.GetGroups();
            object mode = OrderProperty.Find(properties, "MamManager.Settings.AutoAllocateAccounts")?.Value;
            // Mode is updated only when the value is an int; otherwise the previous mode stays.
            if (mode is Int32)
            {
                MamSettingsProvider.AutoAllocateMode = (MamAllocationMode)(Int32)mode;
            }

            foreach (OrderProperty property in properties)
            {
                if (property != null && property.Name.StartsWith(GroupPrefix))
                {
                    String groupName = property.Name.Substring(GroupPrefix.Length);
                    var index = groups.FindIndex(group => group.Name == groupName);
                    // Properties naming a group that no longer exists are ignored.
                    if (index != -1)
                    {
                        groups[index].IsSelected = (bool)property.Value;
                    }
                }
            }
            // Runs after every settings change, so saving settings also assigns accounts at once.
            ApplyAutoAllocation();
        }

        public void ApplyAutoAllocation()
        {
            // None mode leaves group membership untouched.
            if (MamSettingsProvider.AutoAllocateMode == MamAllocationMode.None)
                return;
            List<Account> accounts = multiDataCache.GetAccounts().Values.ToList();
            var groups = multiDataCache.MamGroups.GetGroups();

            // Accounts already in any group, matched by login, are excluded, so only unassigned
            // accounts are allocated.
            foreach (var group in groups)
            {
                foreach (var accountInGroup in group.Accounts)
                {
                    accounts.RemoveAll(account => account.AccountLogin == accountInGroup.Login);
                }
            }
            IEnumerable<AccountGroup> choisedGroups;
            if (MamSettingsProvider.AutoAllocateMode != MamAllocationMode.AllGroups)
                choisedGroups = from g in groups where g.IsSelected select g;
            else
                choisedGroups = groups;
            foreach (var group in choisedGroups)
            {
                // Every remaining account is added to each chosen group, so one account can land
                // in several groups.
                accounts.ForEach(account => group.AddAccount(account, false));
            }
        }
    }
}
