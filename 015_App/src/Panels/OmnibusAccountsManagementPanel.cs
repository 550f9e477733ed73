/*
 * Builds a panel from three child controls stacked top to bottom: a top control, an accounts
 * control and a blotter, with a splitter between the last two. Selection flows one way: choosing
 * accounts in the top control narrows the accounts control's filter, and picking one account there
 * filters the blotter. Settings travel as XML: the template methods wrap blotter and accounts
 * settings in named elements, while XmlSettings nests all three controls' settings under one
 * OmnibusSettings element. The lifecycle, refresh and property overrides call the base
 * implementation first, then forward to the child controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TradeControlsBase;
using OmnibusControls;
using com.TalnoNor.Trading.util;
using System.Collections;
using com.TalnoNor.Trading;

namespace Panels
{
    #pragma warning disable CA1416
    [ControlName("OmnibusAccountsManagementPanel")]
    internal partial class OmnibusAccountsManagementPanel : ApplicationPanel
    {
        public OmnibusAccountsManagementPanel(AppContext2.AppContext application, bool satelite)
            : base(application, satelite)
        {
            // The controls must exist before the next two lines subscribe to their events, or
            // those lines would dereference null fields.
            InitializeControls();

            topControl.SelectionChanged += topControl_SelectionChanged;
            accountsControl.AccountSelected += accountsControl_AccountSelected;

            // Applies the current theme once all three child controls exist.
            ThemeChanged();
        }

        private void accountsControl_AccountSelected(string omnibusAccount)
        {
            blotterControl.FilterByAccount(omnibusAccount);
        }

        private void topControl_SelectionChanged(List<string> omnibusAccounts)
        {
            accountsControl.UpdateAccountFilter(omnibusAccounts);
        }

        private void InitializeControls()
        {
            topControl = new OmnibusTopControl(App);
            accountsControl = new OmnibusAccountsControl(App, this);
            blotterControl = new OmnibusBlotterControl(App);
            splitter = new AppSettings.Splitter();
            splitter.Dock = DockStyle.Bottom;
            splitter.Height = 5;
            splitter.Name = "splitter";

            // WinForms lays out docked controls by their order in Controls, so the order of these
            // Add calls decides which control claims its edge first; reordering them changes the
            // layout.
            Panel pl = new Panel();
            pl.Dock = DockStyle.Fill;
            pl.Controls.Add(accountsControl);
            pl.Controls.Add(splitter);
            pl.Controls.Add(blotterControl);
            Controls.Add(pl);
            Controls.Add(topControl);
        }

        public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
        {
            // Any exception while building the child templates is swallowed, so the returned
            // element may hold only the base content or just the blotter part.
            XmlElement el = base.GetXmlSettingsTemplate(isCommon, allowHidden);
            try
            {
                XmlElement bsetts = Localization.XmlDocumentFactory.Document.CreateElement("OmnibusBlotterSettings");
                bsetts.AppendChild(blotterControl.BuildSettingsTemplate(isCommon, allowHidden));
                el.AppendChild(bsetts);

                XmlElement usetts = Localization.XmlDocumentFactory.Document.CreateElement("OmnibusAccountsControlSettings");
                usetts.AppendChild(accountsControl.GetSettingsTemplate(isCommon, allowHidden));
                el.AppendChild(usetts);
            }
            catch
            {
            }
            return el;
        }
        public override void SetXmlSettingsTemplate(XmlElement element)
        {
            // Only direct children are examined, and their names must match those written by
            // GetXmlSettingsTemplate; unknown children are ignored, and an exception stops the
            // loop and is logged, leaving later children unapplied.
            try
            {
                base.SetXmlSettingsTemplate(element);
                for (int i = 0; i < element.ChildNodes.Count; i++)
                {
                    XmlNode node = element.ChildNodes[i];
                    if (node.Name == "OmnibusBlotterSettings")
                    {
                        blotterControl.ApplySettingsTemplate((XmlElement)node);
                    }
                    else if (node.Name == "OmnibusAccountsControlSettings")
                    {
                        accountsControl.ApplySettingsTemplate((XmlElement)node);
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }
        public override XmlElement XmlSettings {
            get {
                // The result is the base element plus one OmnibusSettings child holding three
                // wrappers, each containing one control's own XML.
                XmlElement el = base.XmlSettings;

                XmlElement sets = Localization.XmlDocumentFactory.Document.CreateElement("OmnibusSettings");
                XmlElement toppanel = Localization.XmlDocumentFactory.Document.CreateElement("OmnibusTopControlSettings");
                toppanel.AppendChild(topControl.SettingsXml);
                sets.AppendChild(toppanel);
                XmlElement blotter = Localization.XmlDocumentFactory.Document.CreateElement("OmnibusBlotterSettings");
                blotter.AppendChild(blotterControl.XmlSettings);
                sets.AppendChild(blotter);
                XmlElement ustm = Localization.XmlDocumentFactory.Document.CreateElement("OmnibusAccountsControlSettings");
                ustm.AppendChild(accountsControl.GridXml);
                sets.AppendChild(ustm);
                el.AppendChild(sets);
                return el;
            }
            set {
                // The setter hands each control the wrapper element itself (for example
                // OmnibusBlotterSettings), not the inner node the getter appended. If no
                // OmnibusSettings child is present, only the base settings are applied.
                base.XmlSettings = value;
                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    if (value.ChildNodes[i].Name == "OmnibusSettings")
                    {
                        XmlNode channode = value.ChildNodes[i];
                        for (int j = 0; j < channode.ChildNodes.Count; j++)
                        {
                            XmlNode node = channode.ChildNodes[j];
                            if (node.Name == "OmnibusBlotterSettings")
                            {
                                blotterControl.XmlSettings = (XmlElement)node;
                            }
                            else if (node.Name == "OmnibusTopControlSettings")
                            {
                                topControl.SettingsXml = (XmlElement)node;
                            }
                            else if (node.Name == "OmnibusAccountsControlSettings")
                            {
                                accountsControl.GridXml = (XmlElement)node;
                            }
                        }
                    }
                }
            }
        }
        public override void populate()
        {
            base.populate();
            // Child data is loaded after the base panel has populated.
            blotterControl.PopulatePanels();
            topControl.RefreshAccounts();
        }
        public override string ToString()
        {
            // Returns a fixed key rather than the translated header that PanelHeader provides.
            return "NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL";
        }
        public override string PanelHeader {
            get {
                return Localization.Localizer.Translate("panel.OmnubusAccountManagementPanel");
            }
        }
        public override void ThemeChanged()
        {
            // The null checks let this run safely whether or not the child controls have been
            // created.
            base.ThemeChanged();
            if (topControl != null)
                topControl.ThemeChanged();
            if (accountsControl != null)
                accountsControl.ThemeChanged();
            if (blotterControl != null)
                blotterControl.ThemeChanged();
        }
        public override void Localize()
        {
            base.Localize();
            if (topControl != null)
                topControl.Localize();
            // The accounts control is localized through Localize2, unlike the other two controls.
            if (accountsControl != null)
                accountsControl.Localize2();
            if (blotterControl != null)
                blotterControl.Localize();
        }
        public override void destroy()
        {
            base.destroy();
            // Handlers are detached before each control is disposed, so a disposed control holds
            // no reference back to this panel; the blotter has no subscription to remove.
            if (topControl != null)
            {
                topControl.SelectionChanged -= topControl_SelectionChanged;
                topControl.Dispose();
            }
            if (accountsControl != null)
            {
                accountsControl.AccountSelected -= accountsControl_AccountSelected;
                accountsControl.Dispose();
            }
            if (blotterControl != null)
                blotterControl.Dispose();
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            // The three refresh overrides pair the controls by level: this one refreshes only what
            // is dirty, RecalculateTotal resets and recalculates, and UpdateItemsAsync refreshes
            // everything.
            accountsControl.RefreshIfDirty();
            blotterControl.UpdateTotals();
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            accountsControl.ResetGrid();
            blotterControl.RecalculateTotals();
        }
        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();
            accountsControl.RefreshGrid();
            blotterControl.UpdateAllItemsAsync();
        }
        public override ArrayList Properties
        {
            get
            {
                // The base list is extended in place with the top control's properties, and
                // callBack later passes the same combined list to both.
                ArrayList res = base.Properties;
                res.AddRange(topControl.Properties);
                return res;
            }
        }
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            topControl.callBack(properties);
        }
    }
    #pragma warning restore
}
