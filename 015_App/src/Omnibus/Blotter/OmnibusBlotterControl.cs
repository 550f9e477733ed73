/*
 * Hosts six omnibus panels as tabs of a blotter docked at the bottom of its parent: positions,
 * orders, filled orders, order book, assets and asset balances. It forwards each call to all of
 * them. ApplyAccountFilter turns one omnibus login into the cache accounts behind its balances and
 * gives that list to every panel. Refresh, totals, localization, theme and disposal calls are
 * forwarded panel by panel with null checks. Settings are saved and restored as one
 * OmnibusBlotterControlSettings element holding a named wrapper per panel. This works either
 * through the GetXmlSettings/SetXmlSettings pair or through the XmlSettings property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Account = com.TalnoNor.Trading.cache.Account;
using OmnibusPanels = App.Omnibus.Panels;

namespace Omnibus.Blotter
{
    /// <summary>
    /// Hosts and synchronizes the omnibus blotter panels.
    /// </summary>
    [Controls2.ScreenName("OmnibusBlotterControl")]
    partial class OmnibusBlotterControl : System.Windows.Forms.Control, ILocalizable, Resources.IThemeable, CellBase
    {
        ///<summary>
        /// Panels guid 
        ///</summary>
        public string Guid { get { return _guid; } }

        ///<summary>
        /// Blotter with the omnibus panels
        ///</summary>
        ///<param name="application">Parent app</param>
        public OmnibusBlotterControl(Charting.AppContext application)
        {
            _guid = GuidFactory.NewGuid();
            // In ApplyAccountFilter a null application means the cache is not read and every panel
            // gets an empty account list.
            __appLink = application;

            Dock = System.Windows.Forms.DockStyle.Bottom;
            Height = 300;

            // The positions, orders, filled orders and order book panels are only set to fill, to
            // run embedded and to show no border; their other options keep the panels' own
            // defaults.
            positionsPanel = new OmnibusPanels.OmnibusPositionsPanel(application);
            positionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            positionsPanel.IsEmbedded = true;
            positionsPanel.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

            ordersPanel = new OmnibusPanels.OmnibusOrdersPanel(application);
            ordersPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            ordersPanel.IsEmbedded = true;
            ordersPanel.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

            filledOrdersPanel = new OmnibusPanels.OmnibusFilledOrdersPanel(application);
            filledOrdersPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            filledOrdersPanel.IsEmbedded = true;
            filledOrdersPanel.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

            orderBookPanel = new OmnibusPanels.OmnibusOrderBookPanel(application);
            orderBookPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            orderBookPanel.IsEmbedded = true;
            orderBookPanel.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

            // The assets and asset balances panels also turn off top-level mode, header, toolbar,
            // close, dock, float, link and settings buttons, and are marked as child panels.
            assetsPanel = new OmnibusPanels.OmnibusAssetsPanel(application);

            assetsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            assetsPanel.IsEmbedded = true;
            assetsPanel.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            assetsPanel.TopLevel = false;
            assetsPanel.HasHeader = assetsPanel.ShowToolBar = false;
            assetsPanel.AllowClose = false;
            assetsPanel.AllowDock = false;
            assetsPanel.AllowFloat = false;
            assetsPanel.IsInitialized = false;
            assetsPanel.ShowLinkButton = false;
            assetsPanel.Visible = true;
            assetsPanel.IsEmbedded = true;
            assetsPanel.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            assetsPanel.IsChildPanel = true;
            assetsPanel.SaveDeafaultSettings(true);
            assetsPanel.ShowSettingsButton = false;

            assetBalancesPanel = new OmnibusPanels.OmnibusAssetBalancesPanel(application);

            assetBalancesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            assetBalancesPanel.IsEmbedded = true;
            assetBalancesPanel.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            assetBalancesPanel.TopLevel = false;
            assetBalancesPanel.HasHeader = assetBalancesPanel.ShowToolBar = false;
            assetBalancesPanel.AllowClose = false;
            assetBalancesPanel.AllowDock = false;
            assetBalancesPanel.AllowFloat = false;
            assetBalancesPanel.IsInitialized = false;
            assetBalancesPanel.ShowLinkButton = false;
            assetBalancesPanel.Visible = true;
            assetBalancesPanel.IsEmbedded = true;
            assetBalancesPanel.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            assetBalancesPanel.IsChildPanel = true;
            assetBalancesPanel.SaveDeafaultSettings(true);
            assetBalancesPanel.ShowSettingsButton = false;

            // Tab spacing is set before the tab control is added and filled.
            tabControl = new BlotterTabs.BlotterTabControl();

            tabControl.TabLeftPadding = 8;
            tabControl.TabOffset = 2;

            // The tab control is added to Controls before any tab, and tabs are added in the order
            // positions, orders, filled orders, order book, assets, asset balances.
            Controls.Add(tabControl);

            tabControl.AddTab(positionsPanel, "panel.positions", null);
            tabControl.AddTab(ordersPanel, "panel.orders", null);
            tabControl.AddTab(filledOrdersPanel, "Panels.BackTester.tradesTabItem", null);
            tabControl.AddTab(orderBookPanel, "Panels.BackTester.ordersTabItem", null);
            tabControl.AddTab(assetsPanel, "panel.assets", null);
            tabControl.AddTab(assetBalancesPanel, "panel.assetBalances", null);
        }

        /// <summary>
        /// Filters positions and orders by account.
        /// </summary>
        /// <param name="account">Account login.</param>
        public void ApplyAccountFilter(
string account)
        {
            // The list stays empty when the login is null or empty, when there is no application,
            // when any cache step returns null, or when no omnibus account matches; all six panels
            // then receive that empty list.
            List<Account> accounts = new List<Account>();

            if (!string.IsNullOrEmpty(account))
            {
                // The session cache is read only when an application was passed to the
                // constructor, and the null-conditional chain stops at the first missing cache,
                // omnibus cache or account.
                var cache = __appLink == null ? null : global::Charting.UserSession.Current;
                var omnibus = cache?.DCache?.GetOmnibusCache()?.FindOmnibusAccount(account);

                if (omnibus != null)
                {
                    // Each balance adds the account found by its AccountId, and balances whose
                    // account is not in the cache are skipped. For example, an omnibus account
                    // with three balances, one of them unknown, yields two accounts. Two balances
                    // with the same AccountId add that account twice.
                    foreach (var acc in omnibus.Balances)
                    {
                        var acct = cache.DCache.FindAccount(acc.AccountId);

                        if (acct != null)
                        {
                            accounts.Add(acct);
                        }
                    }
                }
            }

            // Every panel receives the same List object.
            positionsPanel.SetPositionsAccounts(accounts);
            ordersPanel.SetOrdersAccounts(accounts);
            orderBookPanel.SetOrderBookAccounts(accounts);
            filledOrdersPanel.SetFilledOrdersAccounts(accounts);
            assetsPanel.SetAssetsAccounts(accounts);
            assetBalancesPanel.SetAssetBalancesAccounts(accounts);
        }

        /// <summary>
        /// Refreshes all panel data.
        /// </summary>
        public void PopulatePanels()
        {
            // This method and the forwarding methods after it use null-conditional calls, so a
            // null panel is skipped rather than throwing. Their order differs from the tab order:
            // the order book is handled right after positions.
            positionsPanel?.populate();
            orderBookPanel?.populate();
            ordersPanel?.populate();
            filledOrdersPanel?.populate();
            assetsPanel?.populate();
            assetBalancesPanel?.populate();
        }

        /// <summary>
        /// Updates total subtotals on all panels.
        /// </summary>
        public void UpdateTotals()
        {
            positionsPanel?.UpdateTotal();
            orderBookPanel?.UpdateTotal();
            ordersPanel?.UpdateTotal();
            filledOrdersPanel?.UpdateTotal();
            assetsPanel?.UpdateTotal();
            assetBalancesPanel?.UpdateTotal();
        }

        /// <summary>
        /// Recalculates totals on all panels.
        /// </summary>
        public void RecalculateTotals()
        {
            positionsPanel?.RecalculateTotal();
            orderBookPanel?.RecalculateTotal();
            ordersPanel?.RecalculateTotal();
            filledOrdersPanel?.RecalculateTotal();
            assetsPanel?.RecalculateTotal();
            assetBalancesPanel?.RecalculateTotal();
        }

        /// <summary>
        /// Schedules async item updates on all panels.
        /// </summary>
        public void UpdateAllItemsAsync()
        {
            positionsPanel?.UpdateItemsAsync();
            orderBookPanel?.UpdateItemsAsync();
            ordersPanel?.UpdateItemsAsync();
            filledOrdersPanel?.UpdateItemsAsync();
            assetsPanel?.UpdateItemsAsync();
            assetBalancesPanel?.UpdateItemsAsync();
        }

        ///<summary>
        /// Localize visual component
        ///</summary>
        public void Localize()
        {
            // The tab control is localized before the panels, while ThemeChanged updates it after
            // them.
            tabControl?.Localize();
            positionsPanel?.Localize();
            orderBookPanel?.Localize();
            ordersPanel?.Localize();
            filledOrdersPanel?.Localize();
            assetsPanel?.Localize();
            assetBalancesPanel?.Localize();
        }

        ///<summary>
        /// Theme changed response
        ///</summary>
        public void ThemeChanged()
        {
            positionsPanel?.ThemeChanged();
            orderBookPanel?.ThemeChanged();
            ordersPanel?.ThemeChanged();
            filledOrdersPanel?.ThemeChanged();
            assetsPanel?.ThemeChanged();
            assetBalancesPanel?.ThemeChanged();
            tabControl?.ThemeChanged();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Panels are destroyed after the base Control disposal, on every Dispose call whether
            // disposing is true or false.
            positionsPanel?.destroy();
            orderBookPanel?.destroy();
            ordersPanel?.destroy();
            filledOrdersPanel?.destroy();
            assetsPanel?.destroy();
            assetBalancesPanel?.destroy();
        }
        #region Save/Load/ReadOnly settings
        public System.Xml.XmlElement BuildXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            // All elements come from the shared SettingsXmlStore document provider. The returned
            // tree therefore belongs to that document and can be appended to its other nodes
            // without importing.
            var xmlSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusBlotterControlSettings");

            var omnibusPositionsPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusPositionsPanelSettings");

            // Each panel's settings go into a named wrapper element. That name must match the one
            // tested in ApplyXmlSettings and in the XmlSettings setter for the settings to load
            // back.
            omnibusPositionsPanelSettings.AppendChild(positionsPanel
.GetXmlSettings(isCommon, allowHidden, isTemplate));
            xmlSettings.AppendChild(omnibusPositionsPanelSettings);
            var omnibusOrderBookPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusOrderBookPanelSettings");

            omnibusOrderBookPanelSettings.AppendChild(orderBookPanel
                .GetXmlSettings(isCommon, allowHidden, isTemplate));
            xmlSettings.AppendChild(omnibusOrderBookPanelSettings);
            var omnibusOrdersPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusOrdersPanelSettings");

            omnibusOrdersPanelSettings.AppendChild(ordersPanel
.GetXmlSettings(isCommon, allowHidden, isTemplate));
            xmlSettings.AppendChild(omnibusOrdersPanelSettings);
            var omnibusFilledOrdersPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusFilledOrdersPanelSettings");

            omnibusFilledOrdersPanelSettings.AppendChild(filledOrdersPanel
.GetXmlSettings(isCommon, allowHidden, isTemplate));
            xmlSettings.AppendChild(omnibusFilledOrdersPanelSettings);
            var omnibusAssetsPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusAssetsPanelSettings");

            omnibusAssetsPanelSettings.AppendChild(assetsPanel
.GetXmlSettings(isCommon, allowHidden, isTemplate));
            xmlSettings.AppendChild(omnibusAssetsPanelSettings);
            // The asset balances panel is stored under the name OmnibusAccountsPanelSettings, and
            // both readers map that name back to assetBalancesPanel.
            var omnibusAccountsPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusAccountsPanelSettings");

            omnibusAccountsPanelSettings.AppendChild(assetBalancesPanel
                .GetXmlSettings(isCommon, allowHidden, isTemplate));
            xmlSettings.AppendChild(omnibusAccountsPanelSettings);

            // Sections are written as positions, order book, orders, filled orders, assets, asset
            // balances. The readers match by name, so section order does not matter on load.
            return xmlSettings;
        }

        public void ApplyXmlSettings(System.Xml.XmlElement element)
        {
            // The argument is the parent that contains an OmnibusBlotterControlSettings child, not
            // that element itself. Passing the result of BuildXmlSettings directly finds no match
            // and changes nothing.
            for (int idx = 0; idx < element.ChildNodes.Count; idx++)
            {
                // Every matching child is applied in turn, together with each known wrapper inside
                // it. Unknown names are ignored, and a repeated section is applied again over the
                // earlier one.
                if (element.ChildNodes[idx].Name == "OmnibusBlotterControlSettings")
                {
                    var blotterSettings = element.ChildNodes[idx];
                    for (int idy = 0; idy < blotterSettings.ChildNodes.Count; idy++)
                    {
                        if (blotterSettings.ChildNodes[idy].Name == "OmnibusPositionsPanelSettings")
                        {
                            var settings = blotterSettings.ChildNodes[idy];
                            // Only the first child of a wrapper is read. For an empty wrapper the
                            // XmlNodeList indexer yields null, and a first child that is not an
                            // element, such as whitespace text, makes the cast throw.
                            positionsPanel.SetXmlSettings((System.Xml.XmlElement)settings.ChildNodes[0]);
                        }
                        else if (blotterSettings.ChildNodes[idy].Name == "OmnibusOrderBookPanelSettings")
                        {
                            var settings = blotterSettings.ChildNodes[idy];
                            orderBookPanel.SetXmlSettings((System.Xml.XmlElement)settings.ChildNodes[0]);
                        }
                        else if (blotterSettings.ChildNodes[idy].Name == "OmnibusOrdersPanelSettings")
                        {
                            var settings = blotterSettings.ChildNodes[idy];
                            ordersPanel.SetXmlSettings((System.Xml.XmlElement)settings.ChildNodes[0]);
                        }
                        else if (blotterSettings.ChildNodes[idy].Name == "OmnibusFilledOrdersPanelSettings")
                        {
                            var settings = blotterSettings.ChildNodes[idy];
                            filledOrdersPanel.SetXmlSettings((System.Xml.XmlElement)settings.ChildNodes[0]);
                        }
                        else if (blotterSettings.ChildNodes[idy].Name == "OmnibusAssetsPanelSettings")
                        {
                            var settings = blotterSettings.ChildNodes[idy];
                            assetsPanel.SetXmlSettings((System.Xml.XmlElement)settings.ChildNodes[0]);
                        }
                        else if (blotterSettings.ChildNodes[idy].Name == "OmnibusAccountsPanelSettings")
                        {
                            var settings = blotterSettings.ChildNodes[idy];
                            assetBalancesPanel.SetXmlSettings((System.Xml.XmlElement)settings.ChildNodes[0]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Panels xml settings
        /// </summary>
        public virtual System.Xml.XmlElement XmlSettings
        {
            get
            {
                // The getter builds the same wrapper layout as BuildXmlSettings but reads each
                // panel's XmlSettings property instead of calling GetXmlSettings with flags.
                var xmlSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusBlotterControlSettings");

                var omnibusPositionsPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusPositionsPanelSettings");

                omnibusPositionsPanelSettings
.AppendChild(positionsPanel.XmlSettings);
                xmlSettings.AppendChild(omnibusPositionsPanelSettings);

                var omnibusOrderBookPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusOrderBookPanelSettings");

                omnibusOrderBookPanelSettings.AppendChild(orderBookPanel
                    .XmlSettings);
                xmlSettings.AppendChild(omnibusOrderBookPanelSettings);
                var omnibusOrdersPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusOrdersPanelSettings");

                omnibusOrdersPanelSettings.AppendChild(ordersPanel
.XmlSettings);
                xmlSettings.AppendChild(omnibusOrdersPanelSettings);
                var omnibusFilledOrdersPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusFilledOrdersPanelSettings");

                omnibusFilledOrdersPanelSettings.AppendChild(filledOrdersPanel
.XmlSettings);
                xmlSettings.AppendChild(omnibusFilledOrdersPanelSettings);
                var omnibusAssetsPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusAssetsPanelSettings");

                omnibusAssetsPanelSettings.AppendChild(assetsPanel
.XmlSettings);
                xmlSettings.AppendChild(omnibusAssetsPanelSettings);
                var omnibusAccountsPanelSettings = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusAccountsPanelSettings");

                omnibusAccountsPanelSettings.AppendChild(assetBalancesPanel
                    .XmlSettings);
                xmlSettings.AppendChild(omnibusAccountsPanelSettings);
                // A new element tree is built on every read of this property.
                return xmlSettings;
            }
            set
            {
                // The setter expects the same parent-level element as ApplyXmlSettings. It assigns
                // each panel's XmlSettings from the first child of its wrapper, with the same
                // empty-wrapper and cast behaviour.
                for (int idx = 0; idx < value.ChildNodes.Count; idx++)
                {
                    if (value.ChildNodes[idx].Name == "OmnibusBlotterControlSettings")
                    {
                        var blotterSettings = value.ChildNodes[idx];
                        for (int idy = 0; idy < blotterSettings.ChildNodes.Count; idy++)
                        {
                            if (blotterSettings.ChildNodes[idy].Name == "OmnibusPositionsPanelSettings")
                            {
                                var settings = blotterSettings.ChildNodes[idy];
                                positionsPanel.XmlSettings = (System.Xml.XmlElement)settings.ChildNodes[0];
                            }
                            else if (blotterSettings.ChildNodes[idy].Name == "OmnibusOrderBookPanelSettings")
                            {
                                var settings = blotterSettings.ChildNodes[idy];
                                orderBookPanel.XmlSettings = (System.Xml.XmlElement)settings.ChildNodes[0];
                            }
                            else if (blotterSettings.ChildNodes[idy].Name == "OmnibusOrdersPanelSettings")
                            {
                                var settings = blotterSettings.ChildNodes[idy];
                                ordersPanel.XmlSettings = (System.Xml.XmlElement)settings.ChildNodes[0];
                            }
                            else if (blotterSettings.ChildNodes[idy].Name == "OmnibusFilledOrdersPanelSettings")
                            {
                                var settings = blotterSettings.ChildNodes[idy];
                                filledOrdersPanel.XmlSettings = (System.Xml.XmlElement)settings.ChildNodes[0];
                            }
                            else if (blotterSettings.ChildNodes[idy].Name == "OmnibusAssetsPanelSettings")
                            {
                                var settings = blotterSettings.ChildNodes[idy];
                                assetsPanel.XmlSettings = (System.Xml.XmlElement)settings.ChildNodes[0];
                            }
                            else if (blotterSettings.ChildNodes[idy].Name == "OmnibusAccountsPanelSettings")
                            {
                                var settings = blotterSettings.ChildNodes[idy];
                                assetBalancesPanel.XmlSettings = (System.Xml.XmlElement)settings.ChildNodes[0];
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
