using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.external;
using Resources;
using Runtime.Script;
using Runtime.Script.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using LorbeVik.Cache.Instruments;
using ILocalizableComponent = com.TalnoNor.Trading.commons.external.ILocalizableComponent;
// A component that follows the theme: the program's IThemeable (its ThemeChanged() is what the panel calls).
using ThemeAwareComponent = Resources.IThemeable;

namespace ExternalComponentPanels
{
    /// <summary>
    /// Panel which represents external component
    /// </summary>
    [Controls2.ScreenName("ExternalComponentPanel")]
    public partial class ExternalComponentPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Name of the external component
        /// </summary>
        public string ComponentName
        {
            get { return wrappedComponent.ComponentName; }
        }

        /// <summary>
        /// Each capability below is an optional interface the wrapped component may implement; a
        /// null result means the component lacks that capability.
        /// </summary>
        private ILocalizableComponent _LocalizableComponent
        {
            get { return wrappedComponent as ILocalizableComponent; }
        }

        private ILinkableComponent _LinkableComponent
        {
            get { return wrappedComponent as ILinkableComponent; }
        }

        private ITradeComponent _TradeComponent
        {
            get { return wrappedComponent as ITradeComponent; }
        }

        private ISettingsComponent _SettingsComponent
        {
            get { return wrappedComponent as ISettingsComponent; }
        }

        private IXmlSettingsComponent _XmlSettingsComponent
        {
            get { return wrappedComponent as IXmlSettingsComponent; }
        }

        internal IExternalComponentDefaultLocation DefaultLocationComponent
        {
            get { return wrappedComponent as IExternalComponentDefaultLocation; }
        }

        internal ITableUpdateComponent TableUpdateComponent
        {
            get { return wrappedComponent as ITableUpdateComponent; }
        }

        internal IUpdateSettingsComponent UpdateSettingsComponent
        {
            get { return wrappedComponent as IUpdateSettingsComponent; }
        }

        /// <summary>
        /// Panel which represents external component
        /// </summary>
        /// <param name="app"></param>
        /// <param name="linkingComponent"></param>
        public ExternalComponentPanel(Charting.AppContext app, IExternalComponent linkingComponent) : base(app)
        {
            // The whole setup runs inside one try, so if a step throws, the later steps are
            // skipped and the panel stays partly built.
            try
            {
                wrappedComponent = linkingComponent;

                //full mode component?
                IFullModeComponent fullMode = linkingComponent as IFullModeComponent;
                if (fullMode != null)
                {
                    // Only components that implement IFullModeComponent set _FTStatus; for others
                    // it keeps its default.
                    _FTStatus = fullMode.FullMode;
                }

                //icon
                if (linkingComponent.IconImage != null) {

                    PanelIcon = linkingComponent.IconImage;
                }

                //linkable component 
                ILinkableComponent linkableComponent = _LinkableComponent;
                if (linkableComponent != null) { 

                    _AllowSymbolLinking = linkableComponent.AllowSymbolLinking;
                    _AllowAccountLinking = linkableComponent.AllowAccountLinking;

                    //linking output
                    linkableComponent.AccountLinkingOut += onAccountLinkingOut;
                    // These handlers are removed again in destroy; without that the component
                    // would keep a reference to this panel after it is closed.
                    linkableComponent.SymbolLinkingOut += onSymbolLinkingOut;
                }

                //if trade component then initiate it
                if (_TradeComponent != null)
                {
                    try
                    {
                        // A failed engine creation is only logged, so PlatformEngine may stay
                        // null; populate checks for that before calling InitModules.
                        _TradeComponent.PlatformEngine = new NETSDK();
                    }
                    catch (Exception e) { com.TalnoNor.Trading.util.Utils.Log("Unable to initialize PlatformEngine. Error {0}", e.Message); }
                }

                //add component to panel
                Panel p = new Panel();
                p.Dock = DockStyle.Fill;

                // The host panel is added to Controls before the content is docked into it, so the
                // content fills the panel rather than the outer panel.
                Controls.Add(p);
                
                Control c = wrappedComponent.Content;
                c.Dock = DockStyle.Fill;

                //if form then make it inside without border
                try
                {
                    // A Form cannot be added as a child control while TopLevel is true, so
                    // TopLevel is cleared before the Form is placed into the host panel.
                    Form f = c as Form;
                    if (f != null)
                    {
                        f.TopLevel = false;
                        f.FormBorderStyle = FormBorderStyle.None;
                        // Embedded forms start hidden, so the Form is shown here; without this the
                        // host panel would look empty.
                        f.Visible = true;
                    }
                }
                catch (Exception ex) { com.TalnoNor.Trading.util.Utils.LogException(ex); }

                //has toolbar?
                _HasToolBar = wrappedComponent is IToolbarComponent;       

                // The panel size comes from the content size taken before docking, so the
                // component's own width and height decide the first panel size.
                SetSizeLimited(c.Width, c.Height);
                PositionOnOwner();

                p.Controls.Add(c);                
                // Both are brought to the front so the content draws above any other child the
                // base class has added.
                p.BringToFront();
                c.BringToFront();

                //localize
                if (_LocalizableComponent != null)
                {
                    // The language is applied once here because Localize is called only on later
                    // language changes.
                    _LocalizableComponent.Localize(global::Charting.Localization2.CurrentLocale);
                }

                UpdatePanelName();
                addBottomMenu();
            }
            catch (Exception e) { com.TalnoNor.Trading.util.Utils.Log("Unable to place an external component to the panel. Error {0}.", e.Message); }
        }

        /// <summary>
        /// Get XML
        /// </summary>
        /// <param name="isCommon"></param>
        /// <param name="allowHidden"></param>
        /// <param name="isTemplate"></param>
        /// <returns></returns>
        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);

            // This checks Content, not the wrapped component itself, so a component whose
            // IXmlSettingsComponent is only on the wrapper saves nothing here.
            IXmlSettingsComponent ct = wrappedComponent.Content as IXmlSettingsComponent;
            if (ct != null) {

                // The content settings go into a child "contentXmlSettings" element;
                // SetXmlSettings reads its first child back.
                XmlElement cElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("contentXmlSettings");
                cElement.AppendChild(ct.GetXmlSettings(isCommon, false, isTemplate));

                element.AppendChild(cElement);
            }

            return element;
        }

        /// <summary>
        /// Set XML
        /// </summary>
        /// <param name="element"></param>
        public override void SetXmlSettings(XmlElement element)
        {
            base.SetXmlSettings(element);

            IXmlSettingsComponent ct = wrappedComponent.Content as IXmlSettingsComponent;
            if (ct != null)
            {
                XmlNode contentXmlSettingsNode = element.SelectSingleNode("contentXmlSettings");
                // A saved element without a "contentXmlSettings" node leaves the content's settings
                // as they are.
                if (contentXmlSettingsNode != null)
                    ct.SetXmlSettings(contentXmlSettingsNode.FirstChild as XmlElement);
            }
        }

        /// <summary>
        /// Get panel header
        /// </summary>
        public override string PanelHeader
        {
            get { return wrappedComponent != null ? wrappedComponent.PanelHeader : base.PanelHeader; }
        }

        /// <summary>
        /// Get panel name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                return wrappedComponent != null ? wrappedComponent.ComponentName : "";
            }
            catch (Exception e)
            {
                com.TalnoNor.Trading.util.Utils.Log("Unable to get name of the external component. Error {0}.", e.Message);
                return "";
            }
        }

        /// <summary>
        /// Get/set properties
        /// </summary>
        public override XmlNode xmlProperties
        {
            get
            {
                return base.xmlProperties;
            }
            set
            {
                // Start from the current properties and overwrite by name, so properties missing
                // from the incoming XML keep their current values.
                // (DynProperty.ToHashtable: the properties by name, the later of a name winning.)
                Hashtable htProperties = PropertyItem.ToHashtable(Properties);

                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    PropertyItem ps = new PropertyItem(value.ChildNodes[i]);
                    htProperties[ps.Name] = ps;
                }

                ApplyProperties(htProperties);
            }
        }

        /// <summary>
        /// Get properties
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                // The component's own properties are appended after the base panel properties; an
                // error while reading them is logged and only the base list is returned.
                ArrayList list = base.Properties;

                try
                {
                    //xml settings
                    if (_XmlSettingsComponent != null)
                    {
                        list.AddRange(_XmlSettingsComponent.Properties);
                    }

                    //settings
                    if (_SettingsComponent != null)
                    {
                        list.AddRange(Settings.GetDynProperties(_SettingsComponent));
                    }
                }
                catch (Exception e) { com.TalnoNor.Trading.util.Utils.Log("Unable to get the properties from the external component. Error {0}.", e.Message); }

                return list;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Callback 
        /// </summary>
        /// <param name="properties"></param>
        public void ApplyProperties(Hashtable properties)
        {
            callBack(new ArrayList(properties.Values));
        }

        /// <summary>
        /// Callback 
        /// </summary>
        /// <param name="properties"></param>
        public override void callBack(ArrayList properties)
        {
            //xml settings
            if (_XmlSettingsComponent != null)
            {
                // The whole property list goes to each capability, and each picks out its own
                // entries.
                _XmlSettingsComponent.Callback(properties);
            }

            //settings
            if (_SettingsComponent != null)
            {
                List<SettingItem> list = Settings.GetSettingItems(_SettingsComponent, properties);
                _SettingsComponent.ApplySettings(list);
            }

            base.callBack(properties);
        }

        /// <summary>
        /// On symbol linking
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="app"></param>
        public override void SymbolLinking_In(InstrumentDescription symbol, ApplicationPanelBase app = null)
        {
            base.SymbolLinking_In(symbol, app);

            try
            {
                ILinkableComponent linkableComponent = _LinkableComponent;
                // The plug-in contract takes the symbol as text (its name, "" when none), and not the
                // panel, so the component cannot tell which panel sent it.
                if (linkableComponent != null) { linkableComponent.SymbolLinking_In(symbol != null ? symbol.InstrumentName : string.Empty); }
            }
            catch (Exception e) { com.TalnoNor.Trading.util.Utils.Log("Unable to change symbol with external component. Error {0}.", e.Message); }            
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void destroy()
        {
            try
            {
                //remove linking out
                ILinkableComponent linkableComponent = _LinkableComponent;
                if (linkableComponent != null) {

                    linkableComponent.AccountLinkingOut -= onAccountLinkingOut;
                    linkableComponent.SymbolLinkingOut -= onSymbolLinkingOut;
                }

                //dispose content
                if (wrappedComponent != null) { wrappedComponent.Dispose(); }
            }
            catch (Exception e) { com.TalnoNor.Trading.util.Utils.Log("Unable to dispose an external component. Error {0}.", e.Message); }

            // base.destroy runs even if removing the handlers or disposing the component failed.
            base.destroy();
        }

        /// <summary>
        /// Populate
        /// </summary>
        public override void populate()
        {
            base.populate();

            //init trade component (the engine's InitModules(resetVariables) is its ICSharpScript member, as
            // the script host calls it)
            if (_TradeComponent != null && _TradeComponent.PlatformEngine != null) { ((global::Runtime.Script.ICSharpScript)_TradeComponent.PlatformEngine).InitModules(false); }
            // The trade engine modules are set up before the component populates, so the component
            // can rely on them.
            if (wrappedComponent != null) { wrappedComponent.Populate(); }
        }

        /// <summary>
        /// Localize
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            try
            {
                if (_LocalizableComponent != null)
                {
                    _LocalizableComponent.Localize(global::Charting.Localization2.CurrentLocale);
                }
            }
            catch (Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.Log("Error {0} during the locale changing", ex.Message);
            }
        }

        /// <summary>
        /// Theme changed
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // Theme support is checked by type at each call, not stored in the constructor.
            if (wrappedComponent is ThemeAwareComponent) { ((ThemeAwareComponent)wrappedComponent).ThemeChanged(); }
        }

        /// <summary>
        /// On account linking
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="app"></param>
        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            base.AccountLinking_In(accounts, app);

            try
            {
                ILinkableComponent linkableComponent = _LinkableComponent;
                // The plug-in contract takes one account as text: the first linked account's id ("" when none), the
                // same key its AccountLinkingOut hands back (looked up by FindAccount below).
                if (linkableComponent != null) { linkableComponent.AccountLinking_In(accounts != null && accounts.Count > 0 && accounts[0] != null ? accounts[0].AccountId : string.Empty); }
            }
            catch (Exception e) { com.TalnoNor.Trading.util.Utils.Log("Unable to change account with external component. Error {0}.", e.Message); }
        }

        /// <summary>
        /// Set panel mode
        /// </summary>
        /// <param name="dispMode"></param>
        public override void SetPanelMode(FormActivation.PanelState? dispMode = null)
        {
            // The requested mode is ignored; this panel is always set to NORMAL (the base's mode
            // field, statusKind, which its SetPanelMode sets from dispMode).
            this.statusKind = FormActivation.PanelState.NORMAL;
        }

        /// <summary>
        /// On linking out
        /// </summary>
        /// <param name="s"></param>
        private void onSymbolLinkingOut(InstrumentDescription s)
        {
            SymbolLinking_Out(s);
        }

        /// <summary>
        /// On linking out
        /// </summary>
        /// <param name="s"></param>
        private void onAccountLinkingOut(string s)
        {
            // Account links are dropped while the application is closing (the main window shuts
            // the program down, as the workspace manager reports it).
            if (TalnoNor.Workspaces.WorkspaceManager.IsShuttingDown)
                return;

            //get account from account list
            Account account = global::Charting.UserSession.Current.GetAccountCache().FindAccount(s); // (the repository's lookup by the account's id)
            if (account != null)
            {
                // An unknown account key is ignored, so no empty link is sent out.
                AccountLinking_Out(account.ToList());
            }            
        }

        /// <summary>
        /// DETACHED
        /// </summary>
        protected override void OnDetachedChanged()
        {
            base.OnDetachedChanged();

            // After the panel is docked or detached, focus goes back to the content so keyboard
            // input reaches the component.
            wrappedComponent?.Content?.Focus();
        }

        /// <summary>
        /// Has toolbar
        /// </summary>
        public override bool ShowToolBar
        {
            //visible => toolbar
            get
            {
                // A component without IToolbarComponent reports no toolbar, and setting the value
                // does nothing.
                return (wrappedComponent as IToolbarComponent)?.ShowToolBar ?? false;
            }
            set
            {
                IToolbarComponent c = wrappedComponent as IToolbarComponent;
                if (c != null) { c.ShowToolBar = value; }
            }
        }

        /// <summary>
        /// Recalculate total
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            TableUpdateComponent?.RecalculateTotal();
        }

        /// <summary>
        /// Update total
        /// </summary>
        public override void UpdateTotal()
        {            
            base.UpdateTotal();

            TableUpdateComponent?.UpdateTotal();
        }

        /// <summary>
        /// Update settings
        /// </summary>
        /// <param name="showLots"></param>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);

            UpdateSettingsComponent?.UpdateSettings(showLots);
        }

        /// <summary>
        /// Right click menu filter 'on click filter'
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void clickFilter(object sender, EventArgs e)
        {
            // Filtering is passed to the active child panel only when the wrapped component is
            // itself a ContainerControl.
            ContainerControl c = wrappedComponent as ContainerControl;
            if (c != null)
            {
                ApplicationPanelBase v = c.ActiveControl as ApplicationPanelBase;
                if (v != null)
                {
                    v.clickFilter(sender, e);
                }
            }
        }
    }
}
