using System.Linq;
// A model of the portfolio system (the model portfolio the other model panels take as GroupAccount).
using GroupAccount = global::App.Portfolio.PortfolioSnapshot;

namespace App.ModelCards {

    /// <summary>
    /// Parent for all cards-based controls
    /// </summary>
    /// <typeparam name="View">Type for cards</typeparam>
    /// <typeparam name="Model">Data model of cards</typeparam>
    [Controls2.ScreenNameAttribute("CardsListControl")]
    public partial class CardsListControl<View, Model> : System.Windows.Forms.UserControl, Resources.IThemeable, global::Charting.ILocalizable, System.Windows.Forms.IMessageFilter where View : System.Windows.Forms.Control, IModelHost<Model>, new() where Model: class
    {
        public System.Drawing.Size CardSize {
            get { return cardSize; }
            set {
                cardSize = value;

                cardsPanel.SuspendLayout();

                // set size for all little cards
                cardsPanel.Controls.OfType<View>().ToList().ForEach(control => control.Size = this.cardSize);
                addCardButton.Size = this.cardSize;

                cardsPanel.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Color for area in background of control with cards
        /// </summary>
        public override System.Drawing.Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                scrollablePanel.SetBackColor(value);
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Event rised when click on "Add new card" button
        /// </summary>
        public event System.Action AddButtonClicked;

        /// <summary>
        /// Event rised when remove one of cards
        /// </summary>
        public event System.Action<Model> RemoveCardRequested;

        /// <summary>
        /// Event rised when click on optional action of one of cards
        /// </summary>
        public event System.Action<Model> AdditionalActionRequested;

        public CardsListControl()
        {
            dragIndex = -1;
            cardMargin = new System.Windows.Forms.Padding(0, 0, 8, 8);
            cardSize = new System.Drawing.Size(169, 112);
            InitializeComponent();
            // subscribe to window messages (used for drag and drop)
            System.Windows.Forms.Application.AddMessageFilter(this);
        }

        /// <summary>
        /// Add list of models to cards
        /// </summary>
        /// <param name="models">List of model to add to cards</param>
        public void AddModels(System.Collections.Generic.List<Model> models)
        {
            cardsPanel.SuspendLayout();
            foreach (Model model in models)
                CreateCard(model);
            cardsPanel.ResumeLayout(true);
        }

        /// <summary>
        /// Add model to cards
        /// </summary>
        /// <param name="model">Model to add</param>
        public void AddModel(Model model)
        {
            CreateCard(model);
        }

        /// <summary>
        /// Get model stored in card
        /// </summary>
        /// <param name="predicate">Predicate, when invoke on model, if returns true, first found model will be returned</param>
        /// <returns>First found model or null</returns>
        public Model FindModel(System.Predicate<Model> predicate)
        {
            foreach (var control in cardsPanel.Controls.OfType<View>().ToList())
                if (control.Model is Model model && predicate(model))
                    return model;
            return null;
        }

        /// <summary>
        /// Remove control with given model
        /// </summary>
        /// <param name="model">Model, owner of control</param>
        public void RemoveModel(Model model)
        {
            foreach (var control in cardsPanel.Controls.OfType<View>().ToList())
                if (control.Model is Model model1 && model1 == model)
                    RemoveCard(control, false);
        }

        /// <summary>
        /// Remove all little cards from panel
        /// </summary>
        public void ClearCards()
        {
            cardsPanel.SuspendLayout();
            foreach (var control in cardsPanel.Controls.OfType<View>().ToList())
                RemoveCard(control, false);

            cardsPanel.ResumeLayout(true);
        }


        #region copy/moving cards methods
        /// <summary>
        /// Create little card [control]
        /// </summary>
        /// <param name="model"></param>
        private void CreateCard(Model model)
        {
            if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new System.Action(() =>
                {
                    CreateCard(model);
                }));
                return;
            }

            if (model != null)
            {
                View card = new View();
                card.Margin = this.cardMargin;
                card.Size = this.CardSize;
                card.Model = model;
                card.OnAdditionalAction += OnCardAdditionalAction;
                card.OnRemove += OnCardRemove;
                cardsPanel.Controls.Add(card);
                cardsPanel.Controls.SetChildIndex(addCardButton, cardsPanel.Controls.Count - 1);
            }
        }

        /// <summary>
        /// Remove little card
        /// </summary>
        /// <param name="cardView">Control to remove</param>
        /// <param name="riseEvent">Control rize event or not</param>
        private void RemoveCard(View cardView, bool riseEvent)
        {
            if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new System.Action(() =>
                {
                    RemoveCard(cardView, riseEvent);
                }));
                return;
            }

            if (cardView != null)
            {
                Model model = cardView.Model;
                cardView.OnAdditionalAction -= OnCardAdditionalAction;
                cardView.OnRemove -= OnCardRemove;
                cardsPanel.Controls.Remove(cardView);
                cardView.Dispose();

                if (riseEvent)
                    RemoveCardRequested?.Invoke(model);
            }
        }

        /// <summary>
        /// Rise event AdditionalActionRequested, with specific view model
        /// </summary>
        /// <param name="cardView">Optional saved view that should rise event</param>
        private void RaiseAdditionalAction(View cardView)
        {
            if (cardView != null)
                this.AdditionalActionRequested?.Invoke(cardView.Model);
        }
        #endregion
        #region controls events
        /// <summary>
        /// Click to AddCardButton - save request to add new card
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddCardButtonClick(object sender, System.EventArgs e)
        {
            try
            {
                // message filter for mouse left button won't be receving
                isAddingCard = true;
                AddButtonClicked?.Invoke();
            }
            finally
            {
                isAddingCard = false;
            }
        }

        /// <summary>
        /// Card for remove returned - remove it from panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCardRemove(object sender, System.EventArgs e)
        {
            this.RemoveCard(sender as View, true);
        }

        private void OnCardAdditionalAction(object sender, System.EventArgs e)
        {
            this.RaiseAdditionalAction(sender as View);
        }
        #endregion
        #region localization, themes and settings
        public void Localize()
        {
            cardsPanel.Controls.OfType<global::Charting.ILocalizable>().ToList().ForEach(modelCardControl => modelCardControl.Localize());
        }

        public void ThemeChanged()
        {
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.ModelCardList_BackgroundColor;

            addCardButton.BackColor = AppContext2.Instance.ThemeColors.Colors.ModelCardList_AddItemButtonBackgroundDefaultColor;
            addCardButton.SetBorderColors(AppContext2.Instance.ThemeColors.Colors.ModelCardList_AddItemButtonBorderDefaultColor, System.Drawing.Color.Empty);
            addCardButton.BackgroundImage = AppContext2.Instance.ThemeColors.GetBitmap(@"common_icons.add_item.png", false);

            cardsPanel.Controls.OfType<Resources.IThemeable>().ToList().ForEach(modelCardControl => modelCardControl.ThemeChanged());
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            //unsubscribe from messeges
            System.Windows.Forms.Application.RemoveMessageFilter(this);

            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region drag and drop view logic
        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            // if control is suspended || AddButton hold mouse left button || control isn't belong to active form
            if (isSuspended || isAddingCard || !IsActiveFormOwner())
                return false; // no filtering

            switch (m.Msg)
            {
                case WMKeyDown: // mouse move
                {
                    UpdateHoveredCard();
                    if (m.WParam.ToInt32() == 1) // left button
                        StartDrag();
                    break;
                }

                case WMLeftButtonClicked: // if double click with left button
                {
                    OpenCardUnderCursor();
                    return true; // eat message
                }

                case WMKeyPressed: // if left button pressed
                {
                    dragCard = hoveredCard; // save control for case when user will drag moving card
                    break;
                }

                case WMKeyUp: // if released
                {
                    dragCard = null; // clear saved control
                    break;
                }
            }
            return false;
        }


        /// <summary>
        /// Show or hide [hovered] parameter for under mouse card
        /// </summary>
        private void UpdateHoveredCard()
        {
            var control = cardsPanel.GetChildAtPoint(cardsPanel.PointToClient(System.Windows.Forms.Cursor.Position));
            if (control == null)
            {
                if (hoveredCard != null)
                    hoveredCard.Hovered = false;
                hoveredCard = null;
                return;
            }

            if (control is View modelCardControl)
            {
                if (hoveredCard != null && hoveredCard != modelCardControl)
                    hoveredCard.Hovered = false;
                hoveredCard = modelCardControl;
                hoveredCard.Hovered = true;
            }
        }

        /// <summary>
        /// On double click on view, open it
        /// </summary>
        private void OpenCardUnderCursor()
        {
            if (cardsPanel.GetChildAtPoint(cardsPanel.PointToClient(System.Windows.Forms.Cursor.Position)) is View cardView)
                this.RaiseAdditionalAction(cardView);
        }

        /// <summary>
        /// Start drag operation
        /// </summary>
        private void StartDrag()
        {
            if (dragCard != null && dragCard.Parent != null)
            {
                if (dragCard.Parent.DoDragDrop(dragCard, System.Windows.Forms.DragDropEffects.Move) == System.Windows.Forms.DragDropEffects.Move && dragIndex != -1)
                    dragCard.Parent.Controls.SetChildIndex(dragCard, dragIndex);
                dragCard = null;
                dragIndex = -1;
            }
        }

        /// <summary>
        /// Return true if panel current panel is child of active form, or there is no embedded active forms
        /// </summary>
        /// <returns></returns>
        private bool IsActiveFormOwner()
        {
            var activeForm = GetInnermostPanel(ParentForm as App.Panels.ApplicationPanelBase);
            if (activeForm == null)
                return System.Windows.Forms.Form.ActiveForm == this.ParentForm;
            if (activeForm.HostPanel == null)
                return System.Windows.Forms.Form.ActiveForm == activeForm;

            return activeForm.HostPanel.drp(activeForm);
        }

        /// <summary>
        /// Return most child form, that active
        /// </summary>
        private App.Panels.ApplicationPanelBase GetInnermostPanel(App.Panels.ApplicationPanelBase applicationPanelNew)
        {
            var panel = applicationPanelNew?.ParentForm as App.Panels.ApplicationPanelBase;
            if (panel != null)
                return GetInnermostPanel(panel);
            return applicationPanelNew;
        }
        #endregion
        #region drag and drop events
        private void OnCardsPanelDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            e.Effect = dragIndex == -1 ? System.Windows.Forms.DragDropEffects.None : System.Windows.Forms.DragDropEffects.Move;
        }

        private void OnCardsPanelDragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (dragCard == null)
            {
                e.Effect = System.Windows.Forms.DragDropEffects.None;
                return;
            }

            var panel = dragCard.Parent;
            var control = panel.GetChildAtPoint(panel.PointToClient(new System.Drawing.Point(e.X, e.Y)));

            if (control is View modelCardControl && modelCardControl != dragCard)
            {
                dragIndex = control.Parent.Controls.GetChildIndex(control);
                e.Effect = System.Windows.Forms.DragDropEffects.Move;
            }
            else
            {
                dragIndex = -1;
                e.Effect = System.Windows.Forms.DragDropEffects.None;
            }
        }
        #endregion

        #region Windos designer part
        private void InitializeComponent()
        {
            this.scrollablePanel = new AdvancedControls.AdvancedScrollablePanel();
            this.addCardButton = new AdvancedControls.AdvancedPanel();
            this.cardsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.scrollablePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // scrollablePanel
            // 
            this.scrollablePanel.AutoScroll = true;
            this.scrollablePanel.GetContentPanelControls().Add(this.cardsPanel);
            this.scrollablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scrollablePanel.EnableScrollDoubleBuffered(true);
            this.scrollablePanel.Location = new System.Drawing.Point(0, 0);
            this.scrollablePanel.Margin = new System.Windows.Forms.Padding(0);
            this.scrollablePanel.Name = "scrollablePanel";
            this.scrollablePanel.Size = new System.Drawing.Size(150, 150);
            this.scrollablePanel.TabIndex = 0;
            // 
            // addCardButton
            // 
            this.addCardButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.addCardButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.addCardButton.Location = new System.Drawing.Point(8, 8);
            this.addCardButton.Margin = this.cardMargin;
            this.addCardButton.Name = "addCardButton";
            this.addCardButton.Size = this.CardSize;
            this.addCardButton.TabIndex = 4;
            this.addCardButton.Click += new System.EventHandler(this.OnAddCardButtonClick);
            // 
            // cardsPanel
            // 
            this.cardsPanel.AutoSize = true;
            this.cardsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.cardsPanel.Controls.Add(this.addCardButton);
            this.cardsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.cardsPanel.Location = new System.Drawing.Point(0, 0);
            this.cardsPanel.Margin = new System.Windows.Forms.Padding(0);
            this.cardsPanel.Name = "cardsPanel";
            this.cardsPanel.Padding = new System.Windows.Forms.Padding(8, 8, 0, 0);
            this.cardsPanel.Size = new System.Drawing.Size(150, 8);
            this.cardsPanel.TabIndex = 3;
            this.cardsPanel.AllowDrop = true;
            this.cardsPanel.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnCardsPanelDragOver);
            this.cardsPanel.DragOver += new System.Windows.Forms.DragEventHandler(this.OnCardsPanelDragOver);
            this.cardsPanel.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnCardsPanelDragDrop);
            // 
            // CardsListControl
            // 
            this.Controls.Add(this.scrollablePanel);
            this.Name = "CardsListControl";
            this.scrollablePanel.ResumeLayout(false);
            this.scrollablePanel.PerformLayout();
            this.ResumeLayout(false);

        }

        private AdvancedControls.AdvancedScrollablePanel scrollablePanel;
        private System.Windows.Forms.FlowLayoutPanel cardsPanel;
        private AdvancedControls.AdvancedPanel addCardButton;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region fields
        // index where dragged card will be placed
        private int dragIndex;
        // card saved when left mouse button was pressed
        private View dragCard;
        // card under mouse
        private View hoveredCard;
        private System.Windows.Forms.Padding cardMargin;
        private System.Drawing.Size cardSize;
        // AddButton holds mouse left button
        private bool isAddingCard;
        private bool isSuspended;
        #endregion

        #region constants
        // mouse move
        private const int WMKeyDown = 0x0200;
        // mouse left button pressed
        private const int WMKeyPressed = 0x0201;
        // mouse left button released
        private const int WMKeyUp = 0x0202;
        // mouse left button double clicked
        private const int WMLeftButtonClicked = 0x0203;
        #endregion
    }
}

namespace App.ModelCards {
    [Controls2.ScreenNameAttribute("PortfolioManagementAccountsPanel")]
    internal class ModelsManagementPanel : App.Panels.ApplicationPanelBase
    {
        public override string PanelHeader
        {
            get
            {
                return "Models Management";
            }
        }

        public ModelsManagementPanel(global::Charting.AppContext app, bool satelite) : base(app, satelite)
        {
            cardsListControl = new CardsListControl<ModelCardControl, ModelInfo> { Dock = System.Windows.Forms.DockStyle.Fill };

            this.zdp = false;
            this.zcg = false;
            this.zch = false;
            this.IsColumnManagerAvailable = false;
            this.zfj = false;
            this.ziu = false;

            this.Controls.Add(cardsListControl);

            cardsListControl.AddButtonClicked += OnAddButtonClicked;
            cardsListControl.RemoveCardRequested += OnRemoveModelRequested;
            cardsListControl.AdditionalActionRequested += OnOpenModelRequested;

            ThemeChanged();
            Localize();

            // subscribe to any model changes
            if (Core != null)
            {
                global::Charting.UserSession.Current.GetModelManager().SubscribeModelRemoved(OnModelRemoved); // model removed
                global::Charting.UserSession.Current.GetModelManager().SubscribeModelAddedOrUpdated(OnModelAddedOrUpdated); // model added or updated
            }
        }

        private void OnModelAddedOrUpdated(GroupAccount model)
        {
            if (cardsListControl.FindModel(x => x is CardModel card && card.awqv.PortfolioId == model.PortfolioId) is CardModel cardFound)
            {
                cardFound.awqv = model;
                return;
            }

            cardsListControl.AddModel(new CardModel(model));
        }

        private void OnModelRemoved(GroupAccount model)
        {
            if (!(cardsListControl.FindModel(x => x is CardModel card && card.awqv.PortfolioId == model.PortfolioId) is CardModel cardModel))
                return;

            cardsListControl.RemoveModel(cardModel);
        }

        /// <summary>
        /// Add new model
        /// </summary>
        private async void OnAddButtonClicked()
        {
            var (name, description) = PortfolioModelDialogs.CreatePortfolioModelForm.ShowModal(this);

            if (string.IsNullOrEmpty(name))
                return;

            var portfolioSystemId = global::Charting.UserSession.Current.DCache?.GetModelManager().GetPortfolioSystemId();
            if (!portfolioSystemId.HasValue)
            {
                OrderEntry2.AdvancedMessageBox.ShowErrorDialog("Can't create model. Reason: can't find assigned portfolio system", null);
                return;
            }

            var createNewModelRequest = new Connection.CreateModelRequest(portfolioSystemId.Value, name, description);

            await
                System.Threading.Tasks.Task.Run(() =>
                {
                    global::Charting.UserSession.Current.DCache?.SendToServer(createNewModelRequest);
                }).ConfigureAwait(true);

            if (!createNewModelRequest.Succeeded())
            {
                OrderEntry2.AdvancedMessageBox.ShowErrorDialog($"Can't create model. Reason: {createNewModelRequest.GetErrorText()}", null);
            }
        }

        private void OnOpenModelRequested(ModelInfo cardModel)
        {
            if (!((cardModel as CardModel)?.awqv is GroupAccount modelCard))
                return;

            global::PortfolioManagement.ModelNavigator.aaww(this.Core, modelCard.PortfolioId);
        }

        private void OnRemoveModelRequested(ModelInfo cardModel)
        {
            if (!((cardModel as CardModel)?.awqv is GroupAccount modelCard))
                return;

            var portfolioSystemId = global::Charting.UserSession.Current.DCache.GetModelManager().GetPortfolioSystemId();
            if (!portfolioSystemId.HasValue)
                return;
            var deleteModelRequest = new Connection.ModelSelectionRequest(portfolioSystemId.Value, modelCard.PortfolioId);
            global::Charting.UserSession.Current.DCache?.SendToServer(deleteModelRequest);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.cardsListControl?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            this.cardsListControl?.Localize();
        }

        public override System.Collections.ArrayList Properties
        {
            get
            {
                return base.Properties;
            }
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);
        }

        public override void populate()
        {
            base.populate();
            var dCache = global::Charting.UserSession.Current.DCache;
            if (dCache is null)
                return;

            var modelList = dCache.GetModelManager().GetModels();
            var cardList = new System.Collections.Generic.List<ModelInfo>();

            foreach (var model in modelList)
            {
                cardList.Add(new CardModel(model));
            }

            this.cardsListControl?.ClearCards();
            this.cardsListControl?.AddModels(cardList);
        }

        public override string ToString()
        {
            return "NAME_PORTFOLIO_MANAGEMENT_MODELS_PANEL";
        }

        protected override void Dispose(bool disposing)
        {
            // unsubscribe from all subscriptions
            if (Core != null)
            {
                global::Charting.UserSession.Current.GetModelManager().UnsubscribeModelRemoved(OnModelRemoved);
                global::Charting.UserSession.Current.GetModelManager().UnsubscribeModelAddedOrUpdated(OnModelAddedOrUpdated);
            }
            if (this.cardsListControl != null)
            {
                cardsListControl.AddButtonClicked -= OnAddButtonClicked;
                cardsListControl.RemoveCardRequested -= OnRemoveModelRequested;
                cardsListControl.AdditionalActionRequested -= OnOpenModelRequested;
                cardsListControl.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            Hotkeys.KeyPressDispatcher.ProcessKeyPress(e.KeyChar);
        }

        public CardsListControl<ModelCardControl, ModelInfo> cardsListControl;
    }
}

namespace PortfolioManagement {
    /// <summary>
    /// Panel with model details tabs
    /// </summary>
    internal class ModelDetailsPanel : System.Windows.Forms.Control, global::Charting.ILocalizable, Resources.IThemeable
    {
        public ModelDetailsPanel(Charting.AppContext app, GroupAccount model)
        {
            InitializeComponent();
            this.Dock = System.Windows.Forms.DockStyle.Fill;

            overviewPanel = new AssetAllocation.ModelOverviewView(app, model);
            allocationsPanel = new App.PortfolioManagement.Charts.AllocationsPanel(model);
            accountsPanel = new App.PortfolioManagement.Accounts.AccountsPanel(app, model);
            tabbedPanel = new BlotterTabs.BlotterTabControl();
            this.Controls.Add(tabbedPanel);
            tabbedPanel.AddTab(overviewPanel, "screen.PortfolioManagement.ModelDetails.Overview.Header", null);
            tabbedPanel.AddTab(allocationsPanel, "screen.PortfolioManagement.ModelDetails.Allocations.Header", null);
            tabbedPanel.AddTab(accountsPanel, "screen.PortfolioManagement.ModelDetails.Accounts.Header", null);
            tabbedPanel.TabSelectionChanged += OnTabSelectionChanged;
        }

        private void OnTabSelectionChanged(AdvancedControls.TabItemPair ev)
        {
            if (ev.RightTab.AttachedControl.Controls.Contains(allocationsPanel))
                allocationsPanel.RefreshCharts();
        }

        /// <summary>
        /// Change language of all components in panel
        /// </summary>
        public void Localize()
        {
            overviewPanel?.Localize();
            allocationsPanel?.Localize();
            accountsPanel?.Localize();
            tabbedPanel?.Localize();
        }

        /// <summary>
        /// Change panel theme to new, after global theme was changed
        /// </summary>
        public void ThemeChanged()
        {
            overviewPanel?.ThemeChanged();
            allocationsPanel?.ThemeChanged();
            accountsPanel?.ThemeChanged();
            tabbedPanel?.ThemeChanged();
        }

        /// <summary>
        /// Perform populate for all tabs
        /// </summary>
        public void ReloadData()
        {
            overviewPanel?.LoadAll();
            allocationsPanel?.RefreshCharts();
            accountsPanel?.populate();
        }

        /// <summary>
        /// Update data in panels
        /// </summary>
        public void RecalculateData()
        {
            overviewPanel?.CancelAll();
            allocationsPanel?.OnLoaded();
            accountsPanel?.UpdateTotal();
        }

        public void ResetTotals()
        {
            overviewPanel?.CommitAll();
            allocationsPanel?.OnUnloaded();
            accountsPanel?.RecalculateTotal();
        }

        public void ClearState()
        {
            overviewPanel?.ResetAll();
            allocationsPanel?.OnActivated();
        }

        public void UpdateItems()
        {
            overviewPanel?.RepaintAll();
            allocationsPanel?.OnDeactivated();
            accountsPanel?.UpdateItemsAsync();
        }

        /// <summary>
        /// Dispose all panels
        /// </summary>
        private void DisposePanels()
        {
            overviewPanel?.Dispose();
            allocationsPanel?.Dispose();
            accountsPanel?.Dispose();
        }

        #region dispose and designer part
        protected override void Dispose(bool disposing)
        {
            DisposePanels();
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        private AssetAllocation.ModelOverviewView overviewPanel;
        private App.PortfolioManagement.Charts.AllocationsPanel allocationsPanel;
        private App.PortfolioManagement.Accounts.AccountsPanel accountsPanel;
        private BlotterTabs.BlotterTabControl tabbedPanel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion
    }
}
