/*
 * A bottom-docked host for six blotter panels: positions, orders, filled orders, order book,
 * assets and asset balances. All six are built from the same application context and each becomes
 * a tab of one TabbedPanelHost. Most public methods pass the same call to every panel in a fixed
 * order. Filtering by account turns the chosen account into the list of its child accounts before
 * any panel sees it. Settings are stored as one wrapper element that holds one named child per
 * panel, and each child wraps that panel's own XML.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using com.TalnoNor.Trading.cache;
using AppSettings;
using Localization;
using Theming;
using AdvancedTabControls;
using App.Omnibus.Panels;

namespace OmnibusControls
{
	[ControlName("OmnibusBlotterControl")]
    internal class OmnibusBlotterControl : System.Windows.Forms.Control, ITopControllable, ISettingsControllable, IContentControl
	{
        private string id;
        /// <summary>
        /// Created in the constructor and added to Controls before any panel is placed in it.
        /// </summary>
        private TabbedPanelHost tabControl;
        private OmnibusPositionsPanel panelPositions;
        private OmnibusOrderBookPanel panelOrderBook;
        private OmnibusOrdersPanel panelOrders;
        private OmnibusFilledOrdersPanel panelFilledOrders;
        private OmnibusAssetsPanel panelAssets;
        private OmnibusAssetBalancesPanel panelAssetBalances;
        /// <summary>
        /// Kept so that FilterByAccount can reach the trading cache.
        /// </summary>
        private AppContext2.AppContext application;

        public string Guid
        {
            get { return id; }
        }
        public OmnibusBlotterControl(AppContext2.AppContext application)
		{
            id = GuidOps.CreateNewGuid();
            this.application = application;
			// The host docks to the bottom of its parent with a starting height of 300 pixels.
			this.Dock = DockStyle.Bottom;
			this.Height = 300;
            // The first four panels get only dock, control box and border settings here. The
            // assets and asset balances panels below also get TopLevel and a longer list of window
            // options.
            panelPositions = new OmnibusPositionsPanel(application);
            panelPositions.Dock = DockStyle.Fill;
            panelPositions.HideControlBox = true;
            panelPositions.FormBorderStyle = FormBorderStyle.None;
            panelOrders = new OmnibusOrdersPanel(application);
            panelOrders.Dock = DockStyle.Fill;
            panelOrders.HideControlBox = true;
            panelOrders.FormBorderStyle = FormBorderStyle.None;
            panelFilledOrders = new OmnibusFilledOrdersPanel(application);
            panelFilledOrders.Dock = DockStyle.Fill;
            panelFilledOrders.HideControlBox = true;
            panelFilledOrders.FormBorderStyle = FormBorderStyle.None;
            panelOrderBook = new OmnibusOrderBookPanel(application);
            panelOrderBook.Dock = DockStyle.Fill;
            panelOrderBook.HideControlBox = true;
            panelOrderBook.FormBorderStyle = FormBorderStyle.None;
            panelAssets = new OmnibusAssetsPanel(application);
            panelAssets.Dock = DockStyle.Fill;
            panelAssets.HideControlBox = true;
            panelAssets.FormBorderStyle = FormBorderStyle.None;
            // TopLevel false lets this window-style panel sit inside another control instead of as
            // a window of its own.
            panelAssets.TopLevel = false;

            panelAssets.ShowIcon = false;
            panelAssets.ShowMenu = false;
            panelAssets.ShowMinimizeButton = false;
            panelAssets.ShowMaximizeButton = false;
            panelAssets.ShowCloseButton = false;
            panelAssets.SupportsLinking = false;
            panelAssets.AllowActiveStatus = false;
            panelAssets.Visible = true;
            panelAssets.HideControlBox = true;
            panelAssets.FormBorderStyle = FormBorderStyle.None;
            panelAssets.IsCommonSettings = true;

            // SaveDeafaultSettings is called only after all the display flags above, including
            // IsCommonSettings, have been set.
            panelAssets.SaveDeafaultSettings(true);
            panelAssets.IsNontoolable = false;

            panelAssetBalances = new OmnibusAssetBalancesPanel(application);
            panelAssetBalances.Dock = DockStyle.Fill;
            panelAssetBalances.HideControlBox = true;
            panelAssetBalances.FormBorderStyle = FormBorderStyle.None;
            panelAssetBalances.TopLevel = false;

            panelAssetBalances.ShowIcon = false;
            panelAssetBalances.ShowMenu = false;
            panelAssetBalances.ShowMinimizeButton = false;
            panelAssetBalances.ShowMaximizeButton = false;
            panelAssetBalances.ShowCloseButton = false;
            panelAssetBalances.SupportsLinking = false;
            panelAssetBalances.AllowActiveStatus = false;
            panelAssetBalances.Visible = true;
            panelAssetBalances.HideControlBox = true;
            panelAssetBalances.FormBorderStyle = FormBorderStyle.None;
            panelAssetBalances.IsCommonSettings = true;

            // The asset balances panel is set up exactly like the assets panel, in the same order
            // of steps.
            panelAssetBalances.SaveDeafaultSettings(true);
            panelAssetBalances.IsNontoolable = false;

            tabControl = new TabbedPanelHost();

            // The tab host is added to Controls before any panel is put into it.
            Controls.Add(tabControl);

            // Tabs are created in this call order. The second argument is the tab's text key. The
            // filled orders panel uses the "tradesTabItem" key and the order book uses
            // "ordersTabItem".
            tabControl.AddFloatingControl(panelPositions, "panel.positions");
            tabControl.AddFloatingControl(panelOrders, "panel.orders");
            tabControl.AddFloatingControl(panelFilledOrders, "Panels.BackTester.tradesTabItem");
            tabControl.AddFloatingControl(panelOrderBook, "Panels.BackTester.ordersTabItem");
            tabControl.AddFloatingControl(panelAssets, "panel.assets");
            tabControl.AddFloatingControl(panelAssetBalances, "panel.assetBalances");
        }
        public void FilterByAccount(string account)
        {
            // If the account is null or empty, or cannot be found, the list stays empty and every
            // panel is given no accounts.
            var accounts = new List<Account>();
            if (!string.IsNullOrEmpty(account))
            {
                var currInstance = application?.TradingApiModel;
                // Each step uses a null-conditional call, so a missing model, cache or account
                // collection gives a null acc instead of an exception.
                var acc = currInstance?.Cache()?.Accounts()?.For(account);
                if (acc != null)
                {
                    // Only the account's children are collected, never the account itself. For
                    // example, if account G has children A and B and only A is found in the cache,
                    // every panel receives [A].
                    foreach (var subAccount in acc.Children)
                    {
                        // Plain calls are enough here, because a non-null acc means the model and
                        // its cache were both present.
                        var accObj = currInstance.Cache().FindAccount(subAccount.Name);
                        if (accObj != null)
                        {
                            accounts.Add(accObj);
                        }
                    }
                }
            }

            // The same List object goes to all six panels, so a change made by one is seen by any
            // other panel that kept the reference.
            panelPositions.SetPositionsAccounts(accounts);

            panelOrders.SetOrdersAccounts(accounts);

            panelOrderBook.SetOrderBookAccounts(accounts);

            panelFilledOrders.SetFilledOrdersAccounts(accounts);

            panelAssets.SetAssetsAccounts(accounts);

            panelAssetBalances.SetAssetBalancesAccounts(accounts);
        }
        /// <summary>
        /// Panels are filled in this order: positions, order book, orders, filled orders, assets,
        /// asset balances. This differs from the order of the tabs.
        /// </summary>
        public void PopulatePanels()
		{
			if (panelPositions != null) panelPositions.populate();
			if (panelOrderBook != null) panelOrderBook.populate();
            if (panelOrders != null) panelOrders.populate();
            if (panelFilledOrders != null) panelFilledOrders.populate();
            if (panelAssets != null) panelAssets.populate();
            if (panelAssetBalances != null) panelAssetBalances.populate();
		}

		/// <summary>
		/// Calls UpdateTotal on each panel that exists, in the same order used by PopulatePanels.
		/// </summary>
		public void UpdateTotals()
		{
			if (panelPositions != null) panelPositions.UpdateTotal();
			if (panelOrderBook != null) panelOrderBook.UpdateTotal();
            if (panelOrders != null) panelOrders.UpdateTotal();
            if (panelFilledOrders != null) panelFilledOrders.UpdateTotal();
            if (panelAssets != null) panelAssets.UpdateTotal();
            if (panelAssetBalances != null) panelAssetBalances.UpdateTotal();
        }

		/// <summary>
		/// Calls RecalculateTotal on each panel that exists. UpdateTotals is a separate method that
		/// calls UpdateTotal instead.
		/// </summary>
		public void RecalculateTotals()
		{
			if (panelPositions != null) panelPositions.RecalculateTotal();
			if (panelOrderBook != null) panelOrderBook.RecalculateTotal();
            if (panelOrders != null) panelOrders.RecalculateTotal();
            if (panelFilledOrders != null) panelFilledOrders.RecalculateTotal();
            if (panelAssets != null) panelAssets.RecalculateTotal();
            if (panelAssetBalances != null) panelAssetBalances.RecalculateTotal();
        }

        /// <summary>
        /// Starts UpdateItemsAsync on each panel in turn. Nothing here waits for them to finish.
        /// </summary>
        public void UpdateAllItemsAsync()
        {
            if (panelPositions != null) panelPositions.UpdateItemsAsync();
            if (panelOrderBook != null) panelOrderBook.UpdateItemsAsync();
            if (panelOrders != null) panelOrders.UpdateItemsAsync();
            if (panelFilledOrders != null) panelFilledOrders.UpdateItemsAsync();
            if (panelAssets != null) panelAssets.UpdateItemsAsync();
            if (panelAssetBalances != null) panelAssetBalances.UpdateItemsAsync();
        }
        public void Localize()
		{
			// The tab host is localized first, then each panel.
			if (tabControl != null) tabControl.Localize();
			if (panelPositions != null) panelPositions.Localize();
			if (panelOrderBook != null) panelOrderBook.Localize();
            if (panelOrders != null) panelOrders.Localize();
            if (panelFilledOrders != null) panelFilledOrders.Localize();
            if (panelAssets != null) panelAssets.Localize();
            if (panelAssetBalances != null) panelAssetBalances.Localize();
        }

        public void ThemeChanged()
		{
			// The panels get the new theme first and the tab host gets it last, the reverse of the
			// order in Localize.
			if (panelPositions != null) panelPositions.ThemeChanged();
			if (panelOrderBook != null) panelOrderBook.ThemeChanged();
            if (panelOrders != null) panelOrders.ThemeChanged();
            if (panelFilledOrders != null) panelFilledOrders.ThemeChanged();
            if (panelAssets != null) panelAssets.ThemeChanged();
            if (panelAssetBalances != null) panelAssetBalances.ThemeChanged();
			if (tabControl != null) tabControl.ThemeChanged();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The base Dispose runs first, then every panel is destroyed. This happens whether
			// disposing is true or false.
			base.Dispose( disposing );
			if (panelPositions != null) panelPositions.destroy();
			if (panelOrderBook != null) panelOrderBook.destroy();
            if (panelOrders != null) panelOrders.destroy();
            if (panelFilledOrders != null) panelFilledOrders.destroy();
            if (panelAssets != null) panelAssets.destroy();
            if (panelAssetBalances != null) panelAssetBalances.destroy();
		}
		public XmlElement BuildSettingsTemplate(bool isCommon, bool allowHidden)
		{
            // Every element comes from XmlDocumentFactory.ActiveDocument. AppendChild throws if a
            // panel returns an element that belongs to a different XmlDocument.
            XmlElement element = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusBlotterControlSettings");
            XmlElement panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusPositionsPanelSettings");
            panel.AppendChild(panelPositions.GetXmlSettingsTemplate(isCommon,allowHidden));
            element.AppendChild(panel);

            panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusOrderBookPanelSettings");
            panel.AppendChild(panelOrderBook.GetXmlSettingsTemplate(isCommon, allowHidden));
            element.AppendChild(panel);

            panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusOrdersPanelSettings");
            panel.AppendChild(panelOrders.GetXmlSettingsTemplate(isCommon,allowHidden));
            element.AppendChild(panel);

            panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusFilledOrdersPanelSettings");
            panel.AppendChild(panelFilledOrders.GetXmlSettingsTemplate(isCommon, allowHidden));
            element.AppendChild(panel);


            panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusAssetsPanelSettings");
            panel.AppendChild(panelAssets.GetXmlSettingsTemplate(isCommon, allowHidden));
            element.AppendChild(panel);

            // The asset balances panel is stored under the name "OmnibusAccountsPanelSettings".
            // ApplySettingsTemplate and the XmlSettings property look it up under that same name.
            panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusAccountsPanelSettings");
            panel.AppendChild(panelAssetBalances.GetXmlSettingsTemplate(isCommon, allowHidden));
            element.AppendChild(panel);

            return element;
		}
		public void ApplySettingsTemplate(XmlElement element)
		{
			// The wrapper is searched for among the children of element. The caller must therefore
			// pass the node that contains an OmnibusBlotterControlSettings element, not that
			// element itself.
			for (int i = 0; i < element.ChildNodes.Count; i++)
			{
                if (element.ChildNodes[i].Name == "OmnibusBlotterControlSettings")
                {
                    XmlNode mainNode = element.ChildNodes[i];
                    // Child names that are not recognised are skipped, and a panel with no
                    // matching child keeps its current settings.
                    for (int j = 0; j < mainNode.ChildNodes.Count; j++)
                    {
                        if (mainNode.ChildNodes[j].Name == "OmnibusPositionsPanelSettings")
                        {
                            XmlNode pN = mainNode.ChildNodes[j];
                            // The first child is cast to XmlElement. If it is a text or whitespace
                            // node the cast throws. If there are no children at all, ChildNodes[0]
                            // is null and the panel receives null.
                            panelPositions.SetXmlSettingsTemplate((XmlElement)pN.ChildNodes[0]);
                        }
                        else if (mainNode.ChildNodes[j].Name == "OmnibusOrderBookPanelSettings")
                        {
                            XmlNode oN = mainNode.ChildNodes[j];
                            panelOrderBook.SetXmlSettingsTemplate((XmlElement)oN.ChildNodes[0]);
                        }
                        else if(mainNode.ChildNodes[j].Name == "OmnibusOrdersPanelSettings")
                        {
                            XmlNode cN = mainNode.ChildNodes[j];
                            panelOrders.SetXmlSettingsTemplate((XmlElement)cN.ChildNodes[0]);
                        }
                        else if (mainNode.ChildNodes[j].Name == "OmnibusFilledOrdersPanelSettings")
                        {
                            XmlNode cN = mainNode.ChildNodes[j];
                            panelFilledOrders.SetXmlSettingsTemplate((XmlElement)cN.ChildNodes[0]);
                        }
                        else if (mainNode.ChildNodes[j].Name == "OmnibusAssetsPanelSettings")
                        {
                            XmlNode cN = mainNode.ChildNodes[j];
                            panelAssets.SetXmlSettingsTemplate((XmlElement)cN.ChildNodes[0]);
                        }
                        else if (mainNode.ChildNodes[j].Name == "OmnibusAccountsPanelSettings")
                        {
                            XmlNode cN = mainNode.ChildNodes[j];
                            panelAssetBalances.SetXmlSettingsTemplate((XmlElement)cN.ChildNodes[0]);
                        }
                    }
                }																	
			}
		}

		/// <summary>
		/// Builds the same shape as BuildSettingsTemplate, but from each panel's XmlSettings rather
		/// than from a template.
		/// </summary>
		public virtual XmlElement XmlSettings
		{
			get 
			{
			    XmlElement element = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusBlotterControlSettings");
                XmlElement panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusPositionsPanelSettings");
                panel.AppendChild(panelPositions.XmlSettings);
                element.AppendChild(panel);

                panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusOrderBookPanelSettings");
                panel.AppendChild(panelOrderBook.XmlSettings);
                element.AppendChild(panel);

                panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusOrdersPanelSettings");
                panel.AppendChild(panelOrders.XmlSettings);
                element.AppendChild(panel);

                panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusFilledOrdersPanelSettings");
                panel.AppendChild(panelFilledOrders.XmlSettings);
                element.AppendChild(panel);

                panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusAssetsPanelSettings");
                panel.AppendChild(panelAssets.XmlSettings);
                element.AppendChild(panel);

                panel = XmlDocumentFactory.ActiveDocument.CreateElement("OmnibusAccountsPanelSettings");
                panel.AppendChild(panelAssetBalances.XmlSettings);
                element.AppendChild(panel);

                return element;
			}
			set
			{
			    // Like ApplySettingsTemplate, this searches value's children for the wrapper.
			    // Assigning the getter's own result directly finds no matching child and changes
			    // nothing.
			    for (int i = 0; i < value.ChildNodes.Count; i++)
			    {
			        if (value.ChildNodes[i].Name == "OmnibusBlotterControlSettings")
			        {
			            XmlNode mainNode = value.ChildNodes[i];
			            for (int j = 0; j < mainNode.ChildNodes.Count; j++)
			            {
			                if (mainNode.ChildNodes[j].Name == "OmnibusPositionsPanelSettings")
			                {
			                    XmlNode pN = mainNode.ChildNodes[j];
			                    // Each panel receives the first child of its named element, under
			                    // the same cast and null rules as ApplySettingsTemplate.
			                    panelPositions.XmlSettings = (XmlElement)pN.ChildNodes[0];
			                }
			                else if (mainNode.ChildNodes[j].Name == "OmnibusOrderBookPanelSettings")
			                {
			                    XmlNode oN = mainNode.ChildNodes[j];
			                    panelOrderBook.XmlSettings = (XmlElement)oN.ChildNodes[0];
			                }
			                else if (mainNode.ChildNodes[j].Name == "OmnibusOrdersPanelSettings")
			                {
			                    XmlNode cN = mainNode.ChildNodes[j];
			                    panelOrders.XmlSettings = (XmlElement)cN.ChildNodes[0];
			                }
			                else if (mainNode.ChildNodes[j].Name == "OmnibusFilledOrdersPanelSettings")
			                {
			                    XmlNode cN = mainNode.ChildNodes[j];
			                    panelFilledOrders.XmlSettings = (XmlElement)cN.ChildNodes[0];
			                }
			                else if (mainNode.ChildNodes[j].Name == "OmnibusAssetsPanelSettings")
			                {
			                    XmlNode cN = mainNode.ChildNodes[j];
			                    panelAssets.XmlSettings = (XmlElement)cN.ChildNodes[0];
			                }
			                else if (mainNode.ChildNodes[j].Name == "OmnibusAccountsPanelSettings")
			                {
			                    XmlNode cN = mainNode.ChildNodes[j];
			                    panelAssetBalances.XmlSettings = (XmlElement)cN.ChildNodes[0];
			                }
			            }
			        }
			    }											
			}
		}
	}
}
