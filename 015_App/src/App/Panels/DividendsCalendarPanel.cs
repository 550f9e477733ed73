/*
 * Hosts a dividends calendar control inside an application panel and passes the panel's lifecycle
 * calls on to it. Populating the panel refreshes the control's data, and theme and language
 * changes reach the control as well as the base panel. The control's custom properties and XML
 * layout are merged into the panel's saved settings and handed back to it on load. The control
 * raises search, settings and symbol-info requests, which the panel answers with its own find box,
 * column manager and instrument details panel.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using App.DividendsCalendar;
using Controls2;
using QuickTableControls;
using Resources;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
    [ScreenName("DividendsCalendarPanel")]
    public class DividendsCalendarPanel : ApplicationPanelBase
    {
        private DividendsCalendarControl _dividendsCalendarControl;
        private IContainer components;

        public DividendsCalendarPanel(global::Charting.AppContext app)
            : base(app)
        {
            InitializeComponent();
            // The control fills the whole panel and takes its settings and caches from the current
            // user session, so UserSession.Current and its DCache must be set before the panel is
            // built.
            _dividendsCalendarControl = new DividendsCalendarControl(this,
                app.GetSettings(),
                global::Charting.UserSession.Current.DCache.NotificationCache,
                global::Charting.UserSession.Current.DCache.TradeRiskCache,
                global::Charting.UserSession.Current.GetInstrumentCache())
            { Dock = DockStyle.Fill };
            _dividendsCalendarControl.SearchRequested += OnAnchorTableInitiated;
            _dividendsCalendarControl.SettingsRequested += OnAnchorMenuDropDown;
            _dividendsCalendarControl.SymbolInfoRequested += OnInstrumentSelected;
            Controls.Add(_dividendsCalendarControl);
            // Runs after the control exists, so this first theme and language pass reaches the
            // control as well as the base panel.
            ThemeChanged();
            Localize();
        }

        public override string PanelHeader { get { return global::Charting.Localization2.Translate("panel.DividendsCalendar"); } }

        public override string ToString()
        {
            return "NAME_DIVIDENDS_CALENDAR_PANEL";
        }

        public override void populate()
        {
            base.populate();
            _dividendsCalendarControl.RefreshData();
        }

        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();
            // The control's table updates stay suspended from here until RecalculateTotal resumes
            // them; UpdateTotal then refreshes only the tables marked dirty.
            _dividendsCalendarControl.SuspendTableUpdates();
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            _dividendsCalendarControl.ResumeTableUpdates();
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            _dividendsCalendarControl.RefreshDirtyTables();
        }

        public override void ApplyPropertiesCompleted()
        {
            base.ApplyPropertiesCompleted();
            // Resets the table that OnAnchorMenuDropDown put in PositionStore before opening the
            // column manager.
            PositionStore = null;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The null check skips the control while the field is still unassigned, before the
            // constructor has created it.
            _dividendsCalendarControl?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            _dividendsCalendarControl?.Localize();
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;
                // The control's custom properties are appended to the same list as the base
                // properties, and callBack hands that whole list back to LoadCustomProperties.
                arrayList.AddRange(_dividendsCalendarControl.CustomProperties);
                return arrayList;
            }
            set => base.Properties = value;
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            _dividendsCalendarControl.LoadCustomProperties(properties);
        }

        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement xmlSettings = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
            // The layout is saved as a child element, but SetXmlSettings passes the whole parent
            // element to RestoreLayout.
            xmlSettings.AppendChild(_dividendsCalendarControl.SerializeLayout(isCommon, allowHidden, isTemplate));
            return xmlSettings;
        }

        public override void SetXmlSettings(XmlElement element)
        {
            base.SetXmlSettings(element);
            _dividendsCalendarControl.RestoreLayout(element);
        }

        private void OnAnchorMenuDropDown(QuickTable setupTable)
        {
            // The control's table is stored in PositionStore before clickColumnManager is invoked;
            // ApplyPropertiesCompleted sets it back to null afterwards.
            PositionStore = setupTable;
            clickColumnManager(this, EventArgs.Empty);
        }

        private void OnAnchorTableInitiated(QuickTable setupTable)
        {
            // The search control is created, and its SearchTriggered handler attached, only on the
            // first request. Later requests just point the existing control at the given table, so
            // the handler is never attached twice.
            if (findTarget == null)
            {
                InitializeSearchControl(setupTable, null);
                findTarget.SearchTriggered += (obj, e) => findTarget.GetSelectedRows();
            }
            else
            {
                SetUpSearchControl(setupTable, null, false);
            }
            clickFind(this, EventArgs.Empty);
        }

        private void OnInstrumentSelected(InstrumentDescription instrumentDescription)
        {
            // A null description is ignored, so no details panel opens.
            if (instrumentDescription != null)
                InstrumentDetailsPanel.OpenInstrumentDetailsPanel(instrumentDescription, this, null);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Text = $"{nameof(DividendsCalendarPanel)}";
            this.Name = $"{nameof(DividendsCalendarPanel)}";
        }
    }
}
