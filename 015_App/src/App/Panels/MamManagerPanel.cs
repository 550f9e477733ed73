using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using LorbeVik.Abstractions.Instruments;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Settlement;
using LorbeVik.Trading.Brokers.Algorithmic;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.common;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.amConditions;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.panels;
using com.TalnoNor.Trading.glcore;
using com.TalnoNor.Trading.resource;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
    [Controls2.ScreenName("MamManagerPanel")]
    public partial class MamManagerPanel : ApplicationPanelBase
    {
        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            // One assignment sets both the grid headers and the base toolbar flag, so hiding the
            // toolbar also hides the headers.
            set { ContentPanel.HeadersVisible = base.ShowToolBar = value; }
        }
        public OrderEntry2.MamManagerControl ContentPanel
        {
            get { return managerControl; }
        }

        public MamManagerPanel(global::Charting.AppContext FApp) : base(global::Charting.AppContext.Instance)
        {
            mainApp = FApp;
            AllowDock = false;
            ShowInMenu = true;
            AllowLinking = false;
            isResizable = true;
            this.UpdatePanelName();

            // The manager control is created before jbInit and ReInitialize because both go
            // through it.
            this.managerControl = new OrderEntry2.MamManagerControl(this);
            this.managerControl.Dock = DockStyle.Fill;
            this.Controls.Add(this.managerControl);

            this.jbInit();
            this.ReInitialize();
            this.SetSizeLimited(1000, 600);
            this.PositionOnOwner();
            this.HelpTopic = "MamManagerPanel.helpIndex";
        }
        public override void ReInitialize()
        {
            base.ReInitialize();
            // Order entry is shown only when the account has the trading or positions-admin
            // function; with no symbol selector this whole step is skipped.
            if (managerControl.SymbolSelector != null)
            {
                if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING") ||
                    global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN"))
                {
                    managerControl.ShowOrderEntry();
                }
                else
                {
                    managerControl.HideOrderEntry();
                }

                managerControl.SymbolSelector.Reinitilize();
            }
        }

        public override void Localize()
        {
            base.Localize();
            if (managerControl != null)
            {
                managerControl.ApplyLocalization();
            }
        }

        public override void jbInit()
        {
            ProcessHotkeysMenu();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            if (managerControl != null)
            {
                managerControl.ThemeChanged();
            }
        }

        public override string PanelHeader
        {
            get
            {
                return global::Charting.Localization2.Translate("panel.MamManagerPanel");
            }
        }

        public override void populate()
        {
            base.populate();
            // Account groups reload only once the base populate has reached the Populated state;
            // an earlier call returns without loading.
            if (m_panelMode != FormActivation.PanelState.Populated) { return; }

            if (managerControl != null)
            {
                managerControl.ReloadAccountGroups();
            }
        }

        public override void UpdateGraphics()
        {
            base.UpdateGraphics();
        }

        public override void UpdateItems()
        {
            if (managerControl != null)
            {
                managerControl.FlushPendingReload();
            }
        }

        public override void UpdateItemsAsync()
        {
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            if (managerControl == null)
            {
                return;
            }

            // Quantities are committed after the base total is updated.
            managerControl.CommitQuantities();
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            if (managerControl == null)
            {
                return;
            }

            // Allocations are saved after the base total is recalculated.
            managerControl.SaveAllocations();
        }

        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (managerControl == null)
            {
                return;
            }

            managerControl.ApplySettings();
        }

        public override string ToString()
        {
            return "NAMEMAMMANAGERPANEL";
        }

        public override void destroy()
        {
            base.destroy();
            if (managerControl != null)
            {
                managerControl.Detach();
            }
        }

        public override global::Trading.Orders.IInstrument GetLinkingSymbol()
        {
            // Returns null when no symbol selector exists, so linked panels receive no symbol.
            return managerControl.SymbolSelector != null ? managerControl.SymbolSelector.SelectedSymbol : null;
        }

        public override void SymbolLinking_In(LorbeVik.Cache.Instruments.InstrumentDescription newName, ApplicationPanelBase app = null)
        {
            base.SymbolLinking_In(newName, app);
            if (managerControl != null)
            {
                managerControl.OnInstrumentChanged(newName);
            }
        }

        public override XmlElement XmlSettings
        {
            get
            {
                return base.XmlSettings;
            }
            set
            {
                base.XmlSettings = value;
            }
        }

        public override QuickTableControls.IQuickTableHost GetColumns()
        {
            // The allocation grid is bound lazily on first request so the base column logic has a
            // table to work with.
            if (PositionStore == null)
            {
                PositionStore = managerControl.Grid;
            }
            return base.GetColumns();
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;
                // The control's properties are appended after the base ones; callBack passes the
                // same full list to both, so each must ignore keys it does not own.
                arrayList.AddRange(managerControl.Properties);
                return arrayList;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            managerControl.callBack(properties);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.Text = "MamManagerPanel";
        }
        #endregion

    }
}
