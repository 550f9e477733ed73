/*
 * Combines a groups list and an accounts list into one embedded panel that cannot float or be
 * closed. The groups panel sits in a left-docked container, a splitter follows, and the accounts
 * panel fills the remaining space. A group change from the groups panel is pushed into the
 * accounts panel through SetGroup and then raised again as SelectedGroupChanged. Account
 * selections are raised again as SelectedAccountChanged. The groups panel reads the selected
 * account back through a provider delegate. Localization, theming, refresh, teardown and XML
 * settings calls are forwarded to both child panels, and each child's settings are nested in their
 * own wrapper element.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.PortfolioManagement.Groups;
using PortfolioGroups;
using PmGroup = PortfolioGroups.AccountGroup;

namespace App.PortfolioManagement
{
    internal class PortfolioGroupsAndAccountsPanel : App.Panels.ApplicationPanelBase
    {
        private PortfolioGroupsPanel groupsPanel;
        private PortfolioAccountsPanel accountsPanel;
        /// <summary>
        /// Bordered wrappers around the two child panels; ThemeChanged recolors their borders.
        /// </summary>
        private AdvancedControls.AdvancedPanel groupsContainer;
        private AdvancedControls.AdvancedPanel accountsContainer;
        private Controls2.AdvancedSplitter groupsSplitter;

        public PortfolioGroupsAndAccountsPanel(global::Charting.AppContext app)
            : base(app)
        {
            // Makes the panel a child control that fills its host rather than a separate window;
            // the region below turns off floating, closing, tabs and extra header buttons.
            TopLevel = false;
            Dock = DockStyle.Fill;
            #region RUS: Отключаем всю возможность делать панели плавающими
            AllowFloat = IsUndockable = false;
            CanBeClosed = false;
            IsInitialized = false;
            this.Visible = true;
            NoCloseButton = true;
            IsHidden = false;
            HasHeader = true;
            FormBorderStyle = FormBorderStyle.None;
            IsEmbedded = true;
            SizeToFit = false;
            MinimumMenuVisible = false;
            ExtraButtonsVisible = false;
            TabVisible = false;
            #endregion
            // Starting width only; callBack replaces it with the width saved through Properties.
            this.Width = 600;
            groupsSplitter = new Controls2.AdvancedSplitter();
            groupsSplitter.Dock = DockStyle.Left;
            groupsSplitter.Width = 5;
            groupsSplitter.Name = "groupsSplitter";
            groupsPanel = new PortfolioGroupsPanel(app);
            groupsPanel.GroupChanged += OnGroupChanged;
            accountsPanel = new PortfolioAccountsPanel(app);
            accountsPanel.AccountSelected += OnAccountSelected;
            // Lets the groups panel read the account selected in the accounts panel on demand,
            // without holding a reference to that panel.
            groupsPanel.SelectedAccountProvider += ProvideSelectedAccount;
            groupsContainer = new AdvancedControls.AdvancedPanel
            {
                Dock = DockStyle.Left,
                Padding = new Padding(1)
            };
            groupsContainer.Controls.Add(groupsPanel);
            accountsContainer = new AdvancedControls.AdvancedPanel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(1)
            };
            accountsContainer.Controls.Add(accountsPanel);
            // WinForms docks controls from the end of the Controls collection backward.
            // groupsContainer, added last, takes the left edge first, the splitter docks to its
            // right, and accountsContainer, added first, fills what is left. Reordering these
            // three Add calls changes the layout.
            this.Controls.Add(accountsContainer);
            this.Controls.Add(groupsSplitter);
            this.Controls.Add(groupsContainer);
        }

        PmAccount ProvideSelectedAccount()
        {
            return accountsPanel.GetSelectedAccount();
        }

        public event Action<Account> SelectedAccountChanged;
        private void OnAccountSelected(Account account)
        {
            SelectedAccountChanged?.Invoke(account);
        }

        public event Action<PmGroup> SelectedGroupChanged;
        /// <summary>
        /// Updates the accounts panel before notifying outside listeners, so SelectedGroupChanged
        /// handlers find the accounts panel already set to the new group.
        /// </summary>
        void OnGroupChanged(PmGroup group, PmAccount account)
        {
            accountsPanel.SetGroup(group, account);
            SelectedGroupChanged?.Invoke(group);
        }
        /// <summary>
        /// The header text is looked up again through the translation key on every read.
        /// </summary>
        public override string PanelHeader => global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsAndAccountsPanel.Header");

        public override void Localize()
        {
            base.Localize();
            groupsPanel?.Localize();
            accountsPanel?.Localize();
        }


        public override void ThemeChanged()
        {
            base.ThemeChanged();
            groupsContainer?.SetBorderColors(AppContext2.Instance.ThemeColors.Colors.AdvancedPanel_AlternativeBorderColor, Color.Empty);
            accountsContainer?.SetBorderColors(AppContext2.Instance.ThemeColors.Colors.AdvancedPanel_AlternativeBorderColor, Color.Empty);
            groupsPanel?.ThemeChanged();
            accountsPanel?.ThemeChanged();
            groupsSplitter?.ThemeChanged();
        }
        /// <summary>
        /// Unlike the other forwarding methods, populate does not call the base implementation; it
        /// only fills the two child panels.
        /// </summary>
        public override void populate()
        {
            groupsPanel?.populate();
            accountsPanel?.populate();
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            groupsPanel?.UpdateTotal();
            accountsPanel?.UpdateTotal();

        }
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            groupsPanel?.RecalculateTotal();
            accountsPanel?.RecalculateTotal();
        }
        public override void UpdateItems()
        {
            base.UpdateItems();
            groupsPanel?.UpdateItems();
            accountsPanel?.UpdateItems();
        }
        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();
            groupsPanel?.UpdateItemsAsync();
            accountsPanel?.UpdateItemsAsync();
        }
        public override void destroy()
        {
            // Each handler is detached before its child is destroyed, so this panel stops
            // receiving events from a panel being torn down.
            if (groupsPanel != null)
            {
                groupsPanel.GroupChanged -= OnGroupChanged;
                groupsPanel.destroy();
            }

            if (accountsPanel != null)
            {
                accountsPanel.AccountSelected -= OnAccountSelected;
                accountsPanel?.destroy();
            }
            base.destroy();
        }
        public override ArrayList Properties
        {
            get
            {
                ArrayList _propList = base.Properties;
                // Stores the current Width under the key PortfolioGroupsAndAccounts, marked
                // hidden; callBack reads the same key back.
                _propList.Add(new PropertyItem("PortfolioGroupsAndAccounts", this.Width, 0, "property.hidden"));
                return _propList;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
                int row0Height;
                var row0Obj = PropertyItem.Find(properties, "PortfolioGroupsAndAccounts")?.Value;

                // Width is restored only when the stored value is an int; a missing key yields
                // null and leaves the current width unchanged.
                if (row0Obj is int)
                {
                    row0Height = (int) row0Obj;
                    this.Width = row0Height;
                }
        }

        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);

            // Each child's settings go into their own wrapper element so that SetXmlSettings can
            // route them by wrapper name; the child's element is the wrapper's only appended
            // child.
            XmlElement PortfolioGroupsPanelSettings = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("PortfolioGroupsPanelSettings");
            PortfolioGroupsPanelSettings.AppendChild(groupsPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
            element.AppendChild(PortfolioGroupsPanelSettings);


            XmlElement PortfolioAccountsPanelSettings = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("PortfolioAccountsPanelSettings");
            PortfolioAccountsPanelSettings.AppendChild(accountsPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
            element.AppendChild(PortfolioAccountsPanelSettings);

            return element;
        }

        public override void SetXmlSettings(XmlElement element)
        {
            if (element == null) return;
            base.SetXmlSettings(element);

            // Walks only the direct children and passes each wrapper's FirstChild to the matching
            // panel; if that node is not an element, the panel receives null. Other element names
            // are ignored.
            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                switch (element.ChildNodes[i].Name)
                {
                    case "PortfolioGroupsPanelSettings":
                        groupsPanel.SetXmlSettings(element.ChildNodes[i].FirstChild as XmlElement);
                        break;
                    case "PortfolioAccountsPanelSettings":
                        accountsPanel.SetXmlSettings(element.ChildNodes[i].FirstChild as XmlElement);
                        break;
                }
            }
        }

        public override void SaveDeafaultSettings(bool applySettings = true)
        {
                // The child panels save their defaults before the base panel does.
                groupsPanel?.SaveDeafaultSettings(applySettings);
                accountsPanel?.SaveDeafaultSettings(applySettings);
                base.SaveDeafaultSettings(applySettings);
        }
    }
}
