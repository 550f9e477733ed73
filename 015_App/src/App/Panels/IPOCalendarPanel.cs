/*
 * Hosts an IPO calendar table inside an application panel and hands it the panel's lifecycle,
 * theme, localization, property and XML-settings calls, each after the base implementation has
 * run. The constructor builds the table over the current session's data cache and trade-risk cache
 * and routes its four requests. Search opens the shared find control, settings opens the column
 * manager, info opens an instrument details panel, and chart creates a chart panel linked to the
 * instrument.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Controls2;
using IpoCalendar;
using QuickTableControls;
using Resources;
using LorbeVik.Cache.Instruments;
using EventArgs = System.EventArgs;

namespace App.Panels
{
    [ScreenName("IPOCalendarPanel")]
    public class IpoCalendarPanel : ApplicationPanelBase
    {
        public override string PanelHeader => global::Charting.Localization2.Translate("panel.IPOCalendar");
        
        public override string ToString()
        {
            return "NAME_IPO_CALENDAR_PANEL";
        }

        /// <summary>
        /// InitializeComponent runs first so the components container exists before the table is
        /// added. ThemeChanged and Localize run last so the new table picks up the current theme
        /// and captions.
        /// </summary>
        public IpoCalendarPanel(
            global::Charting.AppContext app) : base(app)
        {
            InitializeComponent();
            instrumentsTable = new IPOCalendarControl(this, app.GetSettings(),
                new IpoCalendar.IPOManagement(global::Charting.UserSession.Current.DCache), global::Charting.UserSession.Current.DCache.TradeRiskCache)
            {
                Dock = DockStyle.Fill
            };
            instrumentsTable.Search += onInstrumentTableSearchTriggered;
            instrumentsTable.SettingsRequested += onInstrumentTableSettingsTriggered;
            instrumentsTable.SymbolInfoRequested += onInstrumentInfoTriggered;
            instrumentsTable.ChartShowRequested += onInstrumentAddToChartTriggered;
            Controls.Add(instrumentsTable);
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// The base panel is populated before the table is asked to show its calendar.
        /// </summary>
        public override void populate()
        {
            base.populate();
            instrumentsTable.ShowCalendar();
        }

        /// <summary>
        /// UpdateItemsAsync, RecalculateTotal and UpdateTotal map onto the table's BeginUpdate,
        /// EndUpdate and RefreshIfDirty, so the table's update bracket follows the panel's own
        /// update cycle.
        /// </summary>
        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();
            instrumentsTable.BeginUpdate();
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            instrumentsTable.EndUpdate();
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            instrumentsTable.RefreshIfDirty();
        }
        
        /// <summary>
        /// Clears the table remembered by clickColumnManager or by the settings handler, so a later
        /// column-manager run does not reuse it.
        /// </summary>
        public override void ApplyPropertiesCompleted()
        {
            base.ApplyPropertiesCompleted();
            PositionStore = null;
        }

        /// <summary>
        /// The null-conditional call lets this override run while instrumentsTable is still null,
        /// before the constructor has assigned it; Localize below does the same.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            instrumentsTable?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            instrumentsTable?.Localize();
        }

        /// <summary>
        /// The getter returns the base list with the table's properties appended, and callBack
        /// hands the same edited list to both the base and the table, so both see every entry.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;
                arrayList.AddRange(instrumentsTable.Properties);

                return arrayList;
            }
            set { base.Properties = value; }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            instrumentsTable.callBack(properties);
        }

        /// <summary>
        /// The table's settings are nested as a child of the panel element. SetXmlSettings passes
        /// the whole panel element, not that child, to LoadFromXml.
        /// </summary>
        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement docElem = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
            docElem.AppendChild(instrumentsTable.ToXml(isCommon, allowHidden, isTemplate));

            return docElem;
        }

        public override void SetXmlSettings(XmlElement element)
        {
            base.SetXmlSettings(element);
            instrumentsTable.LoadFromXml(element);
        }

        /// <summary>
        /// Records the sender as PositionStore only when it is a QuickTable, then lets the base
        /// open the column manager.
        /// </summary>
        public override void clickColumnManager(object sender, System.EventArgs e)
        {
            if (sender is QuickTable table)
                this.PositionStore = table;

            base.clickColumnManager(sender, e);
        }

        /// <summary>
        /// The requesting table is stored first because clickColumnManager is called here with the
        /// panel as sender, which would not set PositionStore.
        /// </summary>
        private void onInstrumentTableSettingsTriggered(QuickTable table)
        {
            this.PositionStore = table;
            clickColumnManager(this, EventArgs.Empty);
        }

        /// <summary>
        /// The search control is created once, and the handler that selects the first match is
        /// subscribed only at creation, so repeated searches do not stack handlers. Later requests
        /// just retarget it at the table before clickFind shows it.
        /// </summary>
        private void onInstrumentTableSearchTriggered(QuickTable table)
        {
            if (findTarget == null)
            {
                InitializeSearchControl(table, null);
                findTarget.SearchTriggered += (obj, e) => findTarget.SelectFirstItem();
            }
            else
            {
                SetUpSearchControl(table, null, false);
            }
            
            clickFind(this, EventArgs.Empty);
        }
        
        private void onInstrumentInfoTriggered(InstrumentDescription instrumentDescription)
        {
            if (instrumentDescription != null)
                InstrumentDetailsPanel.OpenInstrumentDetailsPanel(instrumentDescription, this, null);
        }
        
        /// <summary>
        /// A null description creates no chart panel, and the instrument is linked only when
        /// CreateChartPanel returns a panel.
        /// </summary>
        private void onInstrumentAddToChartTriggered(InstrumentDescription instrumentDescription)
        {
            if (instrumentDescription != null)
            {
                ApplicationPanelBase front = PanelManager.Instance.CreateChartPanel(true, true);
                if (front != null)
                    front.SymbolLinking_In(instrumentDescription, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Text = "IPOCalendarPanel";
            Name = "IPOCalendarPanel";
        }
        #endregion
            
        private void OnSearchTriggered(object obj, EventArgs e)
        {
            findTarget.SelectFirstItem();
        }
        
        #region Table
        
        private System.ComponentModel.IContainer components;
        private IPOCalendarControl instrumentsTable;
        #endregion
    }
}
