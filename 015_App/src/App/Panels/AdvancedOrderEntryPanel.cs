using ApplicationHost = Charting.UserSession;
namespace App.Panels
{
    /// <summary>
    /// Groups Panel Advanced Order Entry components into a panel
    /// To be used for Order Entry Panel.
    /// </summary>
    [Controls2.ScreenNameAttribute("AdvancedOEPanel")]
    public partial class AdvancedOrderEntryPanel : ApplicationPanelBase
    {
        #region Public Propeties

        /// <summary>
        /// Gets or sets whether the advanced quantity section of the order entry is visible.
        /// </summary>
        public bool AutoHideHeader
        {
            // Returns false while no order entry exists. Setting the value before the order entry
            // exists has no effect.
            get => advancedOE != null && advancedOE.IsAdvancedQuantityVisible;
            set
            {
                if (advancedOE != null)
                {
                    advancedOE.IsAdvancedQuantityVisible = value;
                }
            }
        }

        /// <summary>
        /// Gets the actions of the panel.
        /// </summary>
        public override System.Collections.Generic.List<AccountSelection.ActionInfo> GetActions
        {
            get { return actions; }
        }

        /// <summary>
        /// Gets the localized header of the panel.
        /// </summary>
        public override string PanelHeader
        {
            get { return global::Charting.Localization2.Translate("panel.neworder"); }
        }

        #endregion

        /// <summary>
        /// The constructor for Advanced OE
        /// </summary>
        /// <param name="app"></param>
        /// <param name="baseCompositPanel"></param>
        /// <param name="satelite"></param>
        /// <param name="useDefaultSymbolLookupSelection">Enables selecting the default symbol.</param>
        public AdvancedOrderEntryPanel(global::Charting.AppContext app, ApplicationPanelBase baseCompositPanel, bool satelite,
            bool useDefaultSymbolLookupSelection = true) : base(app, satelite)
        {
            parentCompositePanel = baseCompositPanel;
            appContext = app;
            zhr = false;
            SetPanelPadding(new System.Windows.Forms.Padding(1, 1, 1, 1));
            zcu = true;
            zdk = true;
            IsHiddenByUser = false;
            IsFloating = true;
            zfg = false;
            DockContainer = (App.Panels.ResizeDirections)2;

            UpdatePanelName();

            PanelIcon = global::Localization.Localizer.GetIcon("resources.Panels.orderEntryPanel.ico");
            InactiveImage = global::Localization.Localizer.GetImage("resources.Panels.orderEntryPanel.ico");
            ActiveImage = global::Localization.Localizer.GetImage("resources.Panels.Inverse.orderEntryPanel.png");

            controlPanel.Size = new System.Drawing.Size(10, 10);

            controlPanel.SetBackColor(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor);
            controlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            Controls.Add(controlPanel);
            zcg = true;
            zch = true;

            zbx = true;

            InitializeOrderEntry(useDefaultSymbolLookupSelection);
            // The panel size is limited to 377 x 391.
            SetSizeLimited(377, 391);

            HelpTopic = "orderEntryPanel.helpIndex";
        }

        /// <summary>
        /// Updates Size Constraint when Application is Loaded Fully.
        /// </summary>
        public override void OnLoadMainForm()
        {
            // Button placement is repeated here once the main form has loaded, as it also is on
            // every resize.
            advancedOE?.ArrangeCareButton();
        }

        #region Common Panel

        /// <summary>
        /// Creates a copy of the current panel.
        /// </summary>
        /// <returns></returns>
        public override ApplicationPanelBase CreateCopy()
        {
            // If the form hosting this panel is fullscreen, it is taken out of fullscreen before
            // the copy is made.
            if ((object)FindForm() is ApplicationPanelBase panel && panel.IsFullscreen)
            {
                panel.IsFullscreen = false;
            }
            AdvancedOrderEntryPanel newPanel = PanelManager.Instance.CreatePanel("NAME_ADVANCED_ORDER_ENTRY_PANEL", true, true, true) as AdvancedOrderEntryPanel;
            // The copy receives this panel's combined properties, so it starts with the same panel
            // and order entry settings.
            newPanel.callBack(Properties);
            return newPanel;
        }
        #endregion

        #region Control Variables

        private global::Charting.AppContext appContext;
        private OrderEntry.AdvancedOrderEntry advancedOE;

        public override System.Windows.Forms.Control EntryControl
        {
            get { return advancedOE; }
        }
        private ApplicationPanelBase parentCompositePanel;
        private bool isDragging;
        private global::Trading.Orders.IInstrument selectedInstrument;
        private System.Collections.Generic.List<AccountSelection.ActionInfo> actions;
        private AdvancedControls.AdvancedScrollablePanel controlPanel = new AdvancedControls.AdvancedScrollablePanel();

        private void InitializeOrderEntry(bool useDefaultSymbolLookupSelection)
        {
            // Capture the current symbol and control before replacing them, so the new order entry
            // can keep the same symbol and the old one can be detached and disposed afterwards.
            var previousOE = advancedOE?.SelectedSymbol;
            var oldHistLookup = advancedOE;
            // On the first call advancedOE is still null, so previousOE and oldHistLookup are both
            // null and nothing is carried over or removed.
            advancedOE = CreateAdvancedOE(global::Charting.UserSession.Current, appContext.GetSettings(), useDefaultSymbolLookupSelection);

            if (advancedOE.AccountList != null)
            {
                AccountListBoxes.Clear();
                AccountListBoxes.Add(advancedOE.AccountList);
            }
            advancedOE.Dock = System.Windows.Forms.DockStyle.Top;
            advancedOE.ControlSizeChanged += oePanel_HeightChanged;
            advancedOE.AccountSelected += symbolLookup_AccountSelectionChanged;
            advancedOE.SymbolSelected += symbolLookup_OESelectionChanged;
            advancedOE.AllowDrop = true;
            advancedOE.DragEnter += list1_DragEnter;
            advancedOE.DragDrop += list1_DragDrop;
            advancedOE.MouseMove += list1_MouseMove;
            advancedOE.MouseDown += advancedOE_MouseDown;
            controlPanel.ContextMenuStrip = advancedOE.ContextMenuStrip;
            // Run the height handler once with a starting size of 342 x 700, so the panel sizes
            // itself before the control first reports its own size.
            oePanel_HeightChanged(new System.Drawing.Size(342, 700));
            if (previousOE != null)
            {
                advancedOE.SetSymbol(previousOE);
            }

            // The old control must leave the control panel's collection before the new one is
            // added, so the panel never hosts two order entries at once.
            if (oldHistLookup != null)
            {
                for (int i = 0; i < Controls.Count; i++)
                {
                    if (Controls[i] is AdvancedControls.AdvancedScrollablePanel contextMenu)
                    {
                        contextMenu.GetContentControls().Remove(oldHistLookup);
                        break;
                    }
                }
            }

            controlPanel.GetContentControls().Add(advancedOE);
            advancedOE.BringToFront();
            // Dispose the old control only after the new one is in place and brought to front, so
            // there is always a live control on screen.
            if (oldHistLookup != null)
            {
                oldHistLookup.Dispose();
            }
        }

        /// <summary>
        /// Creates an Advanced Order Entry
        /// This can be used to override the default OE.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="sessionSettings"></param>
        /// <param name="useDefaultSymbolLookupSelection"></param>
        /// <returns></returns>
        public virtual OrderEntry.AdvancedOrderEntry CreateAdvancedOE(ApplicationHost app, SessionSettings sessionSettings,
            bool useDefaultSymbolLookupSelection)
        {
            return new OrderEntry.AdvancedOrderEntry(app, sessionSettings, useDefaultSymbolLookupSelection)
            {
                IsAutoRefreshEnabled = true,
                IsSkipConfirmation = true,
                IsSkipRiskWarning = true,
                IsOtherTradingAllowed = true
            };
        }

        private void advancedOE_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            controlPanel.FocusContent();
        }

        /// <summary>
        /// The event fires when the Detach state is changed.
        /// </summary>
        protected override void OnDetachedChanged()
        {
            // The order entry is read-only when detached or when zfn is set.
            var isDocked = IsDetached || zfn;

            // The header padding is set while isDocked is true and goes back to the default padding
            // when that turns false.
            if (isDocked)
            {
                SetPanelPadding(new System.Windows.Forms.Padding(1, 30, 1, 1));
            }
            else
            {
                SetPanelPadding(new System.Windows.Forms.Padding(1, 1, 1, 1));
            }

            if (advancedOE != null)
            {
                advancedOE.IsOrderEntryReadOnly = isDocked;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// An event that is fired when a OE Height changed.
        /// </summary>
        public event System.Action<System.Drawing.Size> HeightChanged;

        /// <summary>
        /// Changes the text for the order entry button.
        ///
        /// This must be called after all fields are localized first.
        /// </summary>
        /// <param name="placeOrderButtonText"></param>
        public void SetPlaceOrderButtonText(string placeOrderButtonText)
        {
            // This must run after localization, otherwise the localized text may replace the
            // custom button text.
            advancedOE.PrepareOrderAction(placeOrderButtonText);
        }

        /// <summary>
        /// This function is called when the user selected to toggle
        /// displaying the quantity in terms of units or lots.
        /// </summary>
        /// <param name="showLots">When true this will show quantity in lots.</param>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (advancedOE != null)
            {
                advancedOE.RefreshSlTp();
                advancedOE.UpdateLots(showLots);
            }
            Refresh();
        }

        /// <summary>
        /// This is called to Completely reset the UI.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            if (advancedOE != null)
            {
                advancedOE.Reinitilize();
            }

            // After reinitializing, the display is always switched to lots, whatever was shown
            // before.
            UpdateSettings(true);
        }

        /// <summary>
        /// Localize the Control.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (advancedOE != null)
            {
                advancedOE.Localize();
            }
        }

        /// <summary>
        /// Populates Panel Data.
        /// </summary>
        public override void populate()
        {
            // Populate only runs when the panel state is Ready and the session's account data check
            // passes. Otherwise both the order entry and the base are skipped.
            if (m_panelMode != FormActivation.PanelState.Ready)
            {
                return;
            }

            if (!global::Charting.UserSession.Current.IsReady)
            {
                return;
            }

            if (advancedOE != null)
            {
                // When zcg is set and linked accounts exist, the first linked account's login is
                // handed to the order entry before it populates.
                if (zcg && LinkedAccounts != null
                        && LinkedAccounts.Count > 0)
                {
                    advancedOE.abxi = LinkedAccounts[0].AccountLogin;
                }
                advancedOE.Populate();
            }
            base.populate();
        }

        /// <summary>
        /// This method is used for Account Linking.
        /// </summary>
        /// <returns>The current linking Account.</returns>
        public override System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> GetLinkingAccount()
        {
            return GetAccount()?.ToList();
        }

        /// <summary>
        /// This is used for Symbol Linking.
        /// </summary>
        /// <returns>The current linking symbol.</returns>
        public override global::Trading.Orders.IInstrument GetLinkingSymbol()
        {
            return getInstrument();
        }

        /// <summary>
        /// This is called when another panel had its symbol linking changed.
        /// </summary>
        /// <param name="symbol">The new symbol.</param>
        /// <param name="app">The panel where the symbol was changed.</param>
        public override void SymbolLinking_In(LorbeVik.Cache.Instruments.InstrumentDescription symbol, ApplicationPanelBase app = null)
        {
            base.SymbolLinking_In(symbol, app);

            if (advancedOE != null)
            {
                advancedOE.ChangeInstrumentAsync(symbol);
            }
        }

        /// <summary>
        /// This is called when another account had its symbol linking changed.
        /// </summary>
        /// <param name="accounts">The new symbol.</param>
        /// <param name="app">The panel where the Account was changed.</param>
        public override void AccountLinking_In(System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> accounts, ApplicationPanelBase app = null)
        {
            base.AccountLinking_In(accounts, app);

            var acct = com.TalnoNor.Trading.cache.Account.GetFirstAccount(accounts);
            advancedOE.SetAccount(acct);
        }

        /// <summary>
        /// To string method.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "NAME_ADVANCED_ORDER_ENTRY_PANEL";
        }
        #endregion

        #region Properties

        #region Common Panels

        /// <summary>
        /// Gets the instrument of the Advanced Order Entry Panel.
        /// </summary>
        /// <returns></returns>
        public override global::Trading.Orders.IInstrument getInstrument()
        {
            if (advancedOE != null)
            {
                return advancedOE.SelectedSymbol;
            }
            return null;
        }

        /// <summary>
        /// Gets the Account of the Advanced Order Entry Panel.
        /// </summary>
        /// <returns></returns>
        public override com.TalnoNor.Trading.cache.Account GetAccount()
        {
            if (advancedOE != null)
            {
                return advancedOE.SelectedAccount;
            }
            return null;
        }

        /// <summary>
        /// Gets and Sets the Properties of the Order ENtry Panel.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                var list = base.Properties;
                // Saved properties are the base list followed by the order entry's own list.
                // callBack hands the same combined list to both.
                list.AddRange(advancedOE.Properties);
                return list;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// This method is used to callback known properties from the app setting file.
        /// </summary>
        /// <param name="properties">The array of properties.</param>
        public override void callBack(System.Collections.ArrayList properties)
        {
            // The order entry restores its own settings before the base does. The read-only state
            // is applied last, so it matches the detach state as it stands after the base has
            // restored it.
            try
            {
                if (advancedOE != null)
                {
                    advancedOE.callBack(properties);
                }
                base.callBack(properties);

                if (advancedOE != null)
                {
                    advancedOE.IsOrderEntryReadOnly = IsDetached || zfn;
                }
            }
            catch(System.Exception)
            {

            }
        }
        #endregion

        #endregion

        #region Events

        /// <summary>
        /// This event fires when the Order Entry Panel is resized.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            zdl = Width;
            if (advancedOE != null)
            {
                advancedOE.ArrangeCareButton();
                advancedOE.UpdateControls();
            }
        }

        /// <summary>
        /// Gets the Settings of the panel.
        /// </summary>
        /// <param name="isCommon">When true will store things like order entry settings to common.</param>
        /// <param name="allowHidden">When true will allow hidden settings to be saved in the profile.</param>
        /// <param name="isTemplate">When true this is used when saING as a template.</param>
        /// <returns></returns>
        public override System.Xml.XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            var element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);

            if (advancedOE != null)
            {
                // The order entry's settings are stored as a child element of the panel's element.
                // SetXmlSettings reads that child back.
                element.AppendChild(advancedOE.XmlSettingsTemplate);
            }

            return element;
        }

        /// <summary>
        /// Sets the xml settings.
        /// </summary>
        /// <param name="element"></param>
        public override void SetXmlSettings(System.Xml.XmlElement element)
        {
            base.SetXmlSettings(element);
            if (advancedOE != null)
            {
                // Only the first child element named "AdvancedOE" is used. Any later ones are
                // ignored, and if none is found the template is left unchanged.
                for (var i = 0; i < element.ChildNodes.Count; i++)
                {
                    if (element.ChildNodes[i] is System.Xml.XmlElement && element.ChildNodes[i].Name == "AdvancedOE")
                    {
                        advancedOE.XmlSettingsTemplate =
                            (System.Xml.XmlElement)element.ChildNodes[i];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The event fires when an Instrument is dropped onto the Order Entry Panel.
        /// </summary>
        /// <param name="droppedItems"></param>
        protected override void list1_DropOperation(object[] droppedItems)
        {
            // Inside a composite panel, drops are routed to the parent panel through the factory.
            // A standalone panel handles them itself.
            if (parentCompositePanel != null)
            {
                if (PanelManager.Instance != null)
                {
                    PanelManager.Instance.HandleDroppedItems(parentCompositePanel, droppedItems);
                }
            }
            else
            {
                base.list1_DropOperation(droppedItems);
            }
        }
        /// <summary>
        /// A string payload takes precedence. An object array is only used when no string is
        /// present.
        /// </summary>
        private void list1_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(string)) == true)
            {
                var data = e.Data.GetData(typeof(string));
                if (data != null)
                {
                    list1_DropOperation(new object[] { data });
                }
            }
            else if (e.Data.GetDataPresent(typeof(object[])) == true)
            {
                var data = (object[])e.Data.GetData(typeof(object[]));
                if (data != null)
                {
                    list1_DropOperation(data);
                }
            }
        }

        private void list1_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // A drag that starts in this panel would otherwise be handled by the panel's own
            // drag-enter logic as it passes over itself.
            if (isDragging)
            {
                return;
            }

            if (PanelManager.Instance != null)
            {
                PanelManager.Instance.HandleDragEnter(this, e);
            }
        }

        /// <summary>
        /// This event fires when the panel is closed.
        /// </summary>
        public override void destroy()
        {
            // Detach every handler that was attached in InitializeOrderEntry and in symbol
            // selection, so neither the instrument nor the disposed control keeps calling into
            // this panel.
            if (selectedInstrument != null)
            {
                selectedInstrument.NewQuote -= selectedInstrument_NewQuote;
            }

            if (advancedOE != null)
            {
                advancedOE.ControlSizeChanged -= oePanel_HeightChanged;
                advancedOE.AccountSelected -= symbolLookup_AccountSelectionChanged;
                advancedOE.SymbolSelected -= symbolLookup_OESelectionChanged;
                advancedOE.DragEnter -= list1_DragEnter;
                advancedOE.DragDrop -= list1_DragDrop;
                advancedOE.MouseMove -= list1_MouseMove;
                advancedOE.MouseDown -= advancedOE_MouseDown;
                advancedOE.Dispose();
                advancedOE = null;
            }

            appContext = null;

            base.destroy();
        }

        /// <summary>
        /// THe Event Fires when the Order Entry Height Changed. When user selects Different Order Entry Default
        /// </summary>
        /// <param name="s"></param>
        protected virtual void oePanel_HeightChanged(System.Drawing.Size s)
        {
            // The panel's own size and minimum size are set only while detached. When docked, the
            // host controls the size and only listeners are told.
            if (IsDetached)
            {
                // While the risk check passes, a minimum width of 676 and the control's height are
                // enforced. Otherwise the minimum is cleared, so the panel can shrink freely.
                if (advancedOE.IsRiskCheckPassed)
                {
                    zff = true;
                    MinimumSize = new System.Drawing.Size(676, advancedOE.Height);
                }
                else
                {
                    MinimumSize = System.Drawing.Size.Empty;
                    zff = false;
                }
                // The panel is sized larger than the control to make room for the frame and
                // header. For example, s = 342 x 700 gives 350 x 731: 8 extra in width, and 30
                // header plus 1 extra in height.
                Size = new System.Drawing.Size(s.Width + 8, s.Height + 30 + 1);
            }
            if (HeightChanged != null)
            {
                // Listeners get the control size plus 2 in width only; with s = 342 x 700 they
                // receive 344 x 700. The height passes through unchanged.
                HeightChanged(new System.Drawing.Size(s.Width + 2, s.Height));
            }
            controlPanel.UpdateScrollBars();
        }

        /// <summary>
        /// The event Fires when the Symbol Selection Changed.
        /// </summary>
        /// <param name="value"></param>
        private void symbolLookup_OESelectionChanged(LorbeVik.Cache.Instruments.InstrumentDescription value)
        {
            // A null selection leaves the current quote subscription and the panel name unchanged,
            // and nothing is sent to linked panels.
            if (value == null)
            {
                return;
            }
            // Unsubscribe from the previous instrument first, so quotes from an old symbol stop
            // arriving and the handler is never attached twice.
            if (selectedInstrument != null)
            {
                selectedInstrument.NewQuote -= selectedInstrument_NewQuote;
            }

            selectedInstrument = advancedOE.SelectedSymbol;

            if (selectedInstrument != null)
            {
                selectedInstrument.NewQuote += selectedInstrument_NewQuote;
            }

            UpdatePanelName();
            SymbolLinking_Out(value);
        }

        /// <summary>
        /// The Event Fires when the Account Selection Changed.
        /// </summary>
        /// <param name="account"></param>
        private void symbolLookup_AccountSelectionChanged(com.TalnoNor.Trading.cache.Account account)
        {
            // Null accounts are not sent to linked panels, and neither is anything while
            // ActionGate.SAEB() returns true.
            if (account == null || Instruments2.ActionGate.IsEnabled())
            {
                return;
            }

            AccountLinking_Out(account?.ToList());
        }

        private void list1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // The dragged payload is an object array holding the currently tracked instrument,
                // which may be null.
                object[] data = { selectedInstrument };
                // DoDragDrop blocks until the drag ends, so isDragging stays true for the whole
                // operation and is cleared afterwards.
                isDragging = true;
                advancedOE.DoDragDrop(data, System.Windows.Forms.DragDropEffects.Copy);
                isDragging = false;
            }
        }

        #region Updates

        /// <summary>
        /// This event fires when new quotes from active instrument is used to update entry.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            advancedOE?.Tick();
        }

        /// <summary>
        /// Updates the UI Graphics.
        /// </summary>
        public override void UpdateGraphics()
        {
            base.UpdateGraphics();
            advancedOE?.UpdateGraphics();
        }

        /// <summary>
        /// The method is called when there is a Theme change.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            ///Reset Icons.
            PanelIcon = global::Localization.Localizer.GetIcon("resources.Panels.orderEntryPanel.ico");
            InactiveImage = global::Localization.Localizer.GetImage("resources.Panels.orderEntryPanel.ico");
            controlPanel.SetBackColor(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor);
            advancedOE?.ThemeChanged();
        }

        private void selectedInstrument_NewQuote()
        {
            if (advancedOE != null && selectedInstrument != null)
            {
                // Quotes are only forwarded when both the control and the instrument still exist
                // and a last quote is available.
                var instrumentLastQuote = selectedInstrument.GetLastQuote((com.TalnoNor.Trading.cache.QuoteValid)0);
                if (instrumentLastQuote != null)
                {
                    advancedOE.newQuote(instrumentLastQuote);
                }
            }
        }

        #endregion

        #endregion
    }
}
