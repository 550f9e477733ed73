/*
 * Fills the panel with a PortfolioControl and keeps it in step with the session's instrument
 * cache. jbInit, run from the constructor, subscribes to the cache's deleted, updated and changed
 * events, creates the control through the overridable CreatePortfolioControl, adopts the control's
 * InstrumentTable as the panel's PositionStore and sets up search on it. Cache events repopulate
 * the control unless it reports isUpdating, and a selection change stores the selected portfolio's
 * description and refreshes the panel name. destroy removes the three cache handlers after
 * base.destroy has run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using Controls2;
using Core2;
using OrderEntry2;
using Resources;

namespace App.Panels
{
    [ScreenName("SyntheticsPanel")]
    public class PortfolioInstrumentsPanel : ApplicationPanelBase
    {
        #region Variables
        /// <summary>
        /// Protected so a subclass overriding CreatePortfolioControl can put a different control
        /// here; null until jbInit runs.
        /// </summary>
        protected PortfolioControl portfolioInstrumentsControl;
        /// <summary>
        /// Null when nothing is selected; InstrumentCache_InstrumentChanged compares its id with
        /// the changed instrument to decide whether the panel name must be refreshed.
        /// </summary>
        private InstrumentDescription instrumentDescription;

        #endregion

        /// <summary>
        /// The getter reads only the base value, while the setter gives the base toolbar and the
        /// control's PanelsVisible the same value; the setter needs the control, so it works only
        /// after jbInit.
        /// </summary>
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                portfolioInstrumentsControl.PanelsVisible =
                    base.ShowToolBar = value;
            }
        }
        public PortfolioInstrumentsPanel(global::Charting.AppContext app) : base(app)
        {
            // Set before jbInit and UpdatePanelName, which run next.
            isSyntheticsPanel = true;
            jbInit();

            UpdatePanelName();
            HelpTopic = "portfolioPanel.helpIndex";
            MinimumSize = new Size(200, 150);
            isCollapsable = true;
        }
        
        /// <summary>
        /// CreatePortfolioControl must run before the control is docked, wired, adopted as
        /// PositionStore and added. The cache handlers are attached before it, and each of them
        /// checks the control for null.
        /// </summary>
        public override void jbInit()
        {
            global::Charting.UserSession.Current.GetInstrumentCache().InstrumentDeleted += new Action<InstrumentDescription>(InstrumentCache_InstrumentDeleted);
            global::Charting.UserSession.Current.GetInstrumentCache().addInstrumentUpdatedEventHandler(new Action<InstrumentDescription>(InstrumentCache_InstrumentUpdated));
            global::Charting.UserSession.Current.GetInstrumentCache().addInstrumentChangedEventHandler(new Action<InstrumentDescription, InstrumentDescription>(InstrumentCache_InstrumentChanged));

            CreatePortfolioControl();
            
            portfolioInstrumentsControl.Dock = DockStyle.Fill;
            portfolioInstrumentsControl.SelectionChanged += PortfolioInstrumentsControl_TitleChanged;
            PositionStore = portfolioInstrumentsControl.InstrumentTable;
            this.Controls.Add(portfolioInstrumentsControl);

            ProcessHotkeysMenu();
            SetSizeLimited(794, 350);
            PositionOnOwner();
            InitializeSearchControl(portfolioInstrumentsControl.InstrumentTable, portfolioInstrumentsControl.GetRightPanel());
        }

        protected virtual void CreatePortfolioControl()
        {
            portfolioInstrumentsControl = new PortfolioControl();
        }

        public override void Localize()
        {
            base.Localize();
            if (portfolioInstrumentsControl != null)
            {
                portfolioInstrumentsControl.ApplyLocalizedText();
            }
        }

        /// <summary>
        /// Empty and without a base call, so the base popup preparation never runs for this panel.
        /// </summary>
        public override void preparePopup()
        {

        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (portfolioInstrumentsControl != null)
            {
                portfolioInstrumentsControl.ThemeChanged();
            }
        }

        /// <summary>
        /// SelectedPortfolio may be null, which clears the stored description before the name is
        /// updated.
        /// </summary>
        private void PortfolioInstrumentsControl_TitleChanged()
        {
            instrumentDescription = portfolioInstrumentsControl.SelectedPortfolio?.InstrumentDescription;
            UpdatePanelName();
        }
        public override string PanelHeader
        {
            get { return global::Charting.Localization2.Translate("panel.portfolioInstruments"); }
        }
        public override void populate()
        {
            base.populate();
            // After the base populate, the control is refreshed only while the panel state is
            // Opened.
            if (m_panelMode != FormActivation.PanelState.Opened)
                return;

            if (portfolioInstrumentsControl != null)
            {
                portfolioInstrumentsControl.Populate();
            }
        }

        public override string ToString()
        {
            return "PORTFOLIOINSTRUMENTPANEL";
        }
        public override void destroy()
        {
            base.destroy();
            // The handlers stay attached while base.destroy runs and are removed only afterwards.
            global::Charting.UserSession.Current.GetInstrumentCache().InstrumentDeleted -= new Action<InstrumentDescription>(InstrumentCache_InstrumentDeleted);
            global::Charting.UserSession.Current.GetInstrumentCache().removeInstrumentUpdatedEventHandler(new Action<InstrumentDescription>(InstrumentCache_InstrumentUpdated));
            global::Charting.UserSession.Current.GetInstrumentCache().removeInstrumentChangedEventHandler(new Action<InstrumentDescription, InstrumentDescription>(InstrumentCache_InstrumentChanged));
        }

        /// <summary>
        /// Every instrument change repopulates the control unless it is already updating, but the
        /// panel name is refreshed only when the new description's id matches the selected one. Any
        /// exception is swallowed.
        /// </summary>
        private void InstrumentCache_InstrumentChanged(InstrumentDescription oldInstrDescr, InstrumentDescription newInstrDescr)
        {
            try
            {
                if (portfolioInstrumentsControl != null)
                {
                    if (!portfolioInstrumentsControl.isUpdating)
                    {
                        portfolioInstrumentsControl.Populate();
                    }
                }

                if (instrumentDescription != null)
                {
                    if (instrumentDescription.InstrumentId == newInstrDescr.InstrumentId)
                    {
                        UpdatePanelName();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Repopulates on any instrument update, whichever instrument it is, unless the control is
        /// updating; exceptions are swallowed.
        /// </summary>
        private void InstrumentCache_InstrumentUpdated(InstrumentDescription s)
        {
            try
            {
                if (portfolioInstrumentsControl != null)
                {
                    if (!portfolioInstrumentsControl.isUpdating)
                    {
                        portfolioInstrumentsControl.Populate();
                    }
                }
            }
            catch { }
        }

        private void InstrumentCache_InstrumentDeleted(InstrumentDescription s)
        {
            try
            {
                if (portfolioInstrumentsControl != null)
                {
                    // Unlike the other two handlers, this one also waits while the cache reports
                    // isPopulating, so deletions raised during a cache load do not rebuild the
                    // control each time.
                    if (!portfolioInstrumentsControl.isUpdating && !global::Charting.UserSession.Current.GetInstrumentCache().isPopulating())
                    {
                        portfolioInstrumentsControl.Populate();
                    }
                }
            }
            catch { }
        }

        public override void UpdateTotal()
        {
            // After the base total update the control is told to Empty.
            base.UpdateTotal();
            if (portfolioInstrumentsControl != null)
            {
                portfolioInstrumentsControl.Empty();
            }
        }
        /// <summary>
        /// Does not call the base; the only effect is committing pending edits in the control.
        /// </summary>
        public override void UpdateItems()
        {
            if (portfolioInstrumentsControl != null)
            {
                portfolioInstrumentsControl.CommitEdits();
            }
        }
    }
}
