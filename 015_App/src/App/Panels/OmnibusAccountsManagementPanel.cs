/*
 * Hosts three omnibus controls in one panel: a top control for choosing accounts, an accounts list
 * and a blotter, with a splitter between the list and the blotter. Selection flows downward:
 * choosing accounts in the top control filters the accounts list, and choosing an item there
 * filters the blotter. Theming, localization, totals, updates and destroy go to the base panel
 * first and then to the children. Settings are written in two XML shapes, one by GetXmlSettings
 * and one by the XmlSettings property, and each reader expects the shape its own writer produces.
 */
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Controls2;
using Omnibus.Blotter;
using Resources;


namespace App.Panels
{
    [ScreenName("OmnibusAccountsManagementPanel")]
    partial class OmnibusAccountsManagementPanel : ApplicationPanelBase
    {
        /// <summary>
        /// The children must exist before the event hookups below. ThemeChanged runs last so the
        /// new children get the current theme.
        /// </summary>
        public OmnibusAccountsManagementPanel(AppContext application, bool satelite)
            : base(application, satelite)
        {
            InitializeControls();
            xeh.AccountSelectionChanged += omnibusTopControl_OmnibusAccountsChanged;
            xei.OmnibusSelectedItemChanged += omnibusAccountsControl_SelectionChanged;

            ThemeChanged();
        }

        /// <summary>
        /// A new account list from the top control narrows what the accounts control shows, and an
        /// omnibus account selected there narrows the blotter in turn.
        /// </summary>
        private void omnibusAccountsControl_SelectionChanged(string omnibusAccount)
        {
            xej.ApplyAccountFilter(omnibusAccount);
        }

        private void omnibusTopControl_OmnibusAccountsChanged(List<string> omnibusAccounts)
        {
            xei.SetAccountsFilter(omnibusAccounts);
        }

        private void InitializeControls()
        {
            xeh = new OmnibusTopControl(Core);

            xei = new OmnibusAccountsControl(Core, this);  
            xej = new OmnibusBlotterControl(Core);

            xek = new AdvancedSplitter();
            xek.Dock = DockStyle.Bottom;
            xek.Height = 5;
            xek.Name = "splitter";
			
			// WinForms docks controls from the last added to the first. The Fill contentPanel is
			// therefore added before xeh, so it receives only the space left once xeh is laid out.
			System.Windows.Forms.Panel contentPanel = new System.Windows.Forms.Panel();
			contentPanel.Dock = DockStyle.Fill;
			contentPanel.Controls.Add(xei);
			contentPanel.Controls.Add(xek);
			contentPanel.Controls.Add(xej);
			Controls.Add(contentPanel);
            Controls.Add(xeh);
        }

        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement node = base.GetXmlSettings(isCommon, allowHidden, isTemplate);

            // Any failure while adding child settings is swallowed and the base node is still
            // returned. If xei.GetTableXml throws, the node keeps only the blotter element.
            try
            {
                XmlElement blotterSettings = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusBlotterSettings");
                blotterSettings.AppendChild(xej.BuildXmlSettings(isCommon, allowHidden, isTemplate));

                node.AppendChild(blotterSettings);

                XmlElement control = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusAccountsControlSettings");
                control.AppendChild(xei.GetTableXml(isCommon, allowHidden));

                node.AppendChild(control);
            }
            catch
            {
            }

            return node;
        }

        /// <summary>
        /// Reads the flat layout that GetXmlSettings writes: only direct children named for the
        /// blotter or the accounts control are applied, and other children are ignored. An
        /// exception, even from the base call, is logged and stops the remaining children.
        /// </summary>
        public override void SetXmlSettings(XmlElement element)
        {
            try
            {
                base.SetXmlSettings(element);

                for (int i = 0; i < element.ChildNodes.Count; i++)
                {
                    XmlNode node = element.ChildNodes[i];

                    if (node.Name == "OmnibusBlotterSettings")
                    {
                        xej.ApplyXmlSettings((XmlElement)node);
                    }
                    else if (node.Name == "OmnibusAccountsControlSettings")
                    {
                        xei.SetTableXml((XmlElement)node);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public override XmlElement XmlSettings
        {
            get
            {
                // Unlike GetXmlSettings, all three child settings, including the top control's,
                // are nested under one OmnibusSettings element appended to the base element.
                XmlElement root = base.XmlSettings;
                XmlElement setting = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusSettings");

                XmlElement topControlSetting = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusTopControlSettings");

                topControlSetting.AppendChild(xeh.PanelXmlSettings);
                setting.AppendChild(topControlSetting);

                XmlElement blotterSettings = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusBlotterSettings");
                blotterSettings.AppendChild(xej.XmlSettings);
                setting.AppendChild(blotterSettings);

                XmlElement controlSettings = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("OmnibusAccountsControlSettings");
                controlSettings.AppendChild(xei.TableXmlSettings);
                setting.AppendChild(controlSettings);

                root.AppendChild(setting);

                return root;
            }
            set
            {
                // Only children of OmnibusSettings elements are searched, and each matching
                // wrapper element is passed on as it is. There is no try block here, so a failure
                // reaches the caller.
                base.XmlSettings = value;

                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    if (value.ChildNodes[i].Name == "OmnibusSettings")
                    {
                        XmlNode OmnibusSettings = value.ChildNodes[i];

                        for (int j = 0; j < OmnibusSettings.ChildNodes.Count; j++)
                        {
                            XmlNode nodeChilds = OmnibusSettings.ChildNodes[j];

                            if (nodeChilds.Name == "OmnibusBlotterSettings")
                            {
                                xej.XmlSettings = (XmlElement)nodeChilds;
                            }
                            else if (nodeChilds.Name == "OmnibusTopControlSettings")
                            {
                                xeh.PanelXmlSettings = (XmlElement)nodeChilds;
                            }
                            else if (nodeChilds.Name == "OmnibusAccountsControlSettings")
                            {
                                xei.TableXmlSettings = (XmlElement)nodeChilds;
                            }
                        }
                    }
                }
            }
        }

        public override void populate()
        {
            base.populate();

            xej.PopulatePanels();
            xeh.RefreshAccounts();
        }

        public override string ToString()
        {
            // Returns a fixed key, not translated text; PanelHeader supplies the localized title.
            return "NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL";
        }

        public override string PanelHeader
        {
            get
            {
                return global::Charting.Localization2.Translate("panel.OmnubusAccountManagementPanel");
            }
        }

        /// <summary>
        /// The null-conditional calls let this run even when the child controls have not been
        /// created.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            xeh?.ThemeChanged();
            xei?.ApplyTheme();
            xej?.ThemeChanged();
            xek?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();

            xeh?.Localize();
            xei?.LocalizeTable();
            xej?.Localize();
        }

        /// <summary>
        /// Each child's handler is detached before the child is disposed, so a disposed control no
        /// longer holds a reference to this panel through its event.
        /// </summary>
        public override void destroy()
        {
            base.destroy();

            if (xeh != null)
            {
                xeh.AccountSelectionChanged -= omnibusTopControl_OmnibusAccountsChanged;
                xeh.Dispose();
            }

            if (xei != null)
            {
                xei.OmnibusSelectedItemChanged -= omnibusAccountsControl_SelectionChanged;
                xei.Dispose();
            }

            if (xej != null)
            {
                xej.Dispose();
            }
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();

            // UpdateTotal applies pending changes to the accounts list, while RecalculateTotal
            // below refreshes that view. Both then forward to the matching blotter method.
            xei.ApplyPendingRefresh();
            xej.UpdateTotals();
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            xei.RefreshView();
            xej.RecalculateTotals();
        }

        /// <summary>
        /// Calls the base UpdateItemsAsync before updating the child controls.
        /// </summary>
        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();

            xei.UpdateView();
            xej.UpdateAllItemsAsync();
        }

        /// <summary>
        /// Keeps the base top and bottom padding but clears left and right, so padding (4, 6, 4, 6)
        /// becomes (0, 6, 0, 6).
        /// </summary>
        internal override void UpdatePadding()
        {
            base.UpdatePadding();

            this.SetPanelPadding(new Padding(0, this.PanelPadding.Top, 0, this.PanelPadding.Bottom));
        }

        public override ArrayList Properties
        {
            get
            {
                // The base list is extended with the top control's properties. callBack later
                // passes the same edited list to both the base and the top control.
                ArrayList values = base.Properties;

                values.AddRange(xeh.Properties);

                return values;
            }
        }
		
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            xeh.callBack(properties);
        }
    }
}
