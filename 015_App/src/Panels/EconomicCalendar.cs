/*
 * Hosts an economic calendar view that fills the panel and passes the panel's lifecycle calls on
 * to it: localization, theme changes, population, item updates and teardown. The base class
 * handles each call first, then the view gets the same call. The constructor creates the view only
 * after jbInit, UpdatePanelName and BuildPopupMenu have run, so each forwarding override checks
 * m_panel for null and does nothing until the view exists.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;

using AppSettings;
using Localization;
using OrderEntry;
using PanelEnums;


namespace Panels
{
    [ScreenNameAttribute("EconomicCalendarPanel")]
    public class EconomicCalendar : App.Panels.ApplicationPanelBase
    {
        private AppContext app;

        private EconomicCalendarView m_panel;

        private StatusBarPanel _statusBarPanel;

        public EconomicCalendar(AppContext FApp)
            : base(AppContext.Instance)
        {
            // The argument is kept in app, while the base constructor is given
            // AppContext.Instance.
            app = FApp;
            IsDockable = true;
            jbInit();
            UpdatePanelName();

            BuildPopupMenu(true);
            // m_panel stays null up to here, which is why Localize, ThemeChanged, populate,
            // UpdateItems and destroy all test it before forwarding.
            this.m_panel = new EconomicCalendarView(this);
            this.m_panel.Dock = DockStyle.Fill;
            this.Controls.Add(this.m_panel);

            // The size is fixed before centering, so CenterToParent positions the panel at its
            // final 794 by 350 size.
            SetSizeLimited(794, 350);
            CenterToParent();
            HelpTopic = "EconomicCalendarPanel.helpIndex";
        }

        public override void Localize()
        {
            base.Localize();
            if (this.m_panel != null)
            {
                this.m_panel.Localize();
            }
        }

        
        public override void jbInit()
        {
            ProcessHotkeysMenu();

        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            PanelIcon = Localizer.GetIcon("resources.Panels.economicCalendar.ico");
            InactiveImage = Localizer.GetImage("resources.Panels.economicCalendar.ico");
            if (this.m_panel != null)
            {
                this.m_panel.ThemeChanged();
            }
        }

        
        public override string PanelHeader { get { return Charting.Localization2.Translate("panel.economicCalendarPanel"); } }

        public override void populate()
        {
            base.populate();
            // The base populate runs in every mode, but the view is filled only while the panel is
            // in the Normal state.
            if (m_panelMode != PanelState.Normal)
                return;
            if (this.m_panel != null)
            {
                this.m_panel.Populate();
            }
        }

        public override void UpdateItems()
        {
            // Item updates refill the whole view through Populate instead of updating individual
            // rows.
            if (this.m_panel != null)
            {
                this.m_panel.Populate();
            }
        }

        public override void UpdateTotal()
        {
        }
        public override void UpdateGraphics()
        {

        }

        public override string ToString()
        {
            return "ECONOMICCALENDARPANEL";
        }

        public override void destroy()
        {
            base.destroy();
            if (this.m_panel != null)
            {
                this.m_panel.destroy();
            }
        }

        public override System.Xml.XmlElement XmlSettings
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

        protected override void Dispose(bool disposing)
        {
            // The status bar panel is released only on explicit disposal (disposing true), never
            // from a finalizer, and the base is disposed afterwards in either case.
            if (disposing && (_statusBarPanel != null))
            {
                _statusBarPanel.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // EconomicCalendarPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(567, 303);
            this.Name = "EconomicCalendarPanel";
            this.Text = "EconomicCalendarPanel";
            this.ResumeLayout(false);

        }

    }
}
