#region Using

using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Instruments2;
using RssManagement;

#endregion

using EventKind = OrderTypes.QuoteField2;
using AlertMessage = OrderTypes.LogEntry;
namespace OrderEntry2
{
    /// <summary>
    /// Summary description for EventAdvancedCriteriaControl.
    /// </summary>
    public class EventAdvancedCriteriaControl : UserControl, IThemeable
    {
        // Designer
        private System.Windows.Forms.CheckBox updaterCB;
        private System.Windows.Forms.CheckBox systemCB;
        private System.Windows.Forms.CheckBox exceptionCB;
        private System.Windows.Forms.CheckBox tradingCB;

        private IContainer components = null;

        /// <summary>
        /// Raised with null event args on any checkbox change, including changes made by
        /// LoadProperties.
        /// </summary>
        public event EventHandler CriteriaChanged;

        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance
                .ThemeColors.Colors.Window_BackgroundColor;
        }

        /// <summary>
        /// Trading is checked before the handlers are attached, so the default does not raise
        /// CriteriaChanged during construction.
        /// </summary>
        public EventAdvancedCriteriaControl()
        {
            InitializeComponent();

            tradingCB.Checked = true;

            tradingCB.CheckedChanged += new EventHandler(OnCheckBoxCheckedChanged);
            exceptionCB.CheckedChanged += new EventHandler(OnCheckBoxCheckedChanged);
            systemCB.CheckedChanged += new EventHandler(OnCheckBoxCheckedChanged);
            updaterCB.CheckedChanged += new EventHandler(OnCheckBoxCheckedChanged);

            UpdateCheckBoxLabels();

            ThemeChanged();
        }

        /// <summary>
        /// Public so the labels can be refreshed after a language change; the designer texts are
        /// only placeholders.
        /// </summary>
        public void UpdateCheckBoxLabels()
        {
            tradingCB.Text = Charting.Localization2.Translate("panel.EventLog.selector.trading");
            exceptionCB.Text = Charting.Localization2.Translate("panel.EventLog.selector.exception");
            systemCB.Text = Charting.Localization2.Translate("panel.EventLog.selector.system");
            updaterCB.Text = Charting.Localization2.Translate("panel.EventLog.selector.updater");
        }

        private void OnCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // Redirect Event
            if (CriteriaChanged != null)
                CriteriaChanged(this, null);
        }

        /// <summary>
        /// Only the keys matter. Each checked category is added once under its EventCategory name,
        /// which comes from casting the EventKind value, so both enums must share numeric values.
        /// If nothing is checked the table is empty.
        /// </summary>
        public Hashtable GetSelectedCategories()
        {
            Hashtable ht = new Hashtable();

            if (tradingCB.Checked)
                ht.Add(((EventCategory)(int)EventKind.Trading).ToString(), "");
            if (exceptionCB.Checked)
                ht.Add(((EventCategory)(int)EventKind.Exception).ToString(), "");
            if (systemCB.Checked)
                ht.Add(((EventCategory)(int)EventKind.System).ToString(), "");
            if (updaterCB.Checked)
                ht.Add(((EventCategory)(int)EventKind.Updater).ToString(), "");

            return ht;
        }

        /// <summary>
        /// Determines whether the specified event should be included in the eventlist.
        /// </summary>
        /// <param name="ev">The ev.</param>
        /// <returns>
        /// 	<c>true</c> if the specified ev is selected; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCategoryChecked(AlertMessage ev)
        {
            if (ev == null)
                return false;

            // Kinds without a checkbox are always shown, so any new EventKind appears until a
            // checkbox is added for it.
            switch (ev.eventType)
            {
                case EventKind.Exception:
                    return exceptionCB.Checked;
                case EventKind.System:
                    return systemCB.Checked;
                case EventKind.Trading:
                    return tradingCB.Checked;
                case EventKind.Updater:
                    return updaterCB.Checked;
                default:
                    return true;
            }
        }

        // Design
        public ArrayList BuildProperties() => new ArrayList()
        {
            new PropertyItem("Exception", exceptionCB.Checked,
                4, "property.hidden"),
            new PropertyItem("System", systemCB.Checked,
                4,"property.hidden"),
            new PropertyItem("Trading", tradingCB.Checked,
                4,"property.hidden"),
            new PropertyItem("Updater", updaterCB.Checked,
                4,"property.hidden")
        };

        /// <summary>
        /// Keys must match the names written by BuildProperties. A key that is not found leaves
        /// that checkbox as it is, so Trading keeps its constructor default. A value that is not a
        /// bool throws on the cast.
        /// </summary>
        public void LoadProperties(ArrayList properties)
        {
            // New properties found while reading a layout are just ignored. This is for forward compatibility.
            // Missing properties are ignored too. This is for backwards compatibility
            // (is also somewhat desirable from a usability perspective, as not all properties
            // for the dialog will be shown in FD and the user will be puzzled if a column suddenly disappears
            // while reading a layout. ..this way he can hide/get hidden columns by loading layouts from
            // different Frontdoor versions.. )

            PropertyItem p;

            // We can check, but we don't set default since this is the default

            p = PropertyItem.Find(properties, "Exception");
            // Each assignment that changes a checkbox raises CriteriaChanged, so one load can
            // raise it up to four times.
            if (p != null)
                exceptionCB.Checked = (bool)p.Value;

            p = PropertyItem.Find(properties, "System");
            if (p != null)
                systemCB.Checked = (bool)p.Value;

            p = PropertyItem.Find(properties, "Trading");
            if (p != null)
                tradingCB.Checked = (bool)p.Value;

            p = PropertyItem.Find(properties, "Updater");
            if (p != null)
                updaterCB.Checked = (bool)p.Value;
        }

        private void EventAdvancedCriteriaControl_Load(object sender, EventArgs e)
        {
        }

        #region Component Designer generated code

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


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            updaterCB = new AdvancedCheckBox();
            systemCB = new AdvancedCheckBox();
            exceptionCB = new AdvancedCheckBox();
            tradingCB = new AdvancedCheckBox();
            SuspendLayout();
            // 
            // updaterCB
            // 
            updaterCB.AutoSize = true;
            updaterCB.Cursor = Cursors.Hand;
            updaterCB.Location = new System.Drawing.Point(344, 6);
            updaterCB.Name = "updaterCB";
            updaterCB.Size = new System.Drawing.Size(61, 16);
            updaterCB.TabIndex = 6;
            updaterCB.Text = "Updater";
            updaterCB.Visible = false;
            // 
            // systemCB
            // 
            systemCB.AutoSize = true;
            systemCB.Cursor = Cursors.Hand;
            systemCB.Location = new System.Drawing.Point(175, 6);
            systemCB.Name = "systemCB";
            systemCB.Size = new System.Drawing.Size(58, 16);
            systemCB.TabIndex = 3;
            systemCB.Text = "System";
            // 
            // exceptionCB
            // 
            exceptionCB.AutoSize = true;
            exceptionCB.Cursor = Cursors.Hand;
            exceptionCB.Location = new System.Drawing.Point(84, 6);
            exceptionCB.Name = "exceptionCB";
            exceptionCB.Size = new System.Drawing.Size(69, 16);
            exceptionCB.TabIndex = 2;
            exceptionCB.Text = "Exception";
            // 
            // tradingCB
            // 
            tradingCB.AutoSize = true;
            tradingCB.Cursor = Cursors.Hand;
            tradingCB.Location = new System.Drawing.Point(-3, 6);
            tradingCB.Name = "tradingCB";
            tradingCB.Size = new System.Drawing.Size(59, 16);
            tradingCB.TabIndex = 1;
            tradingCB.Text = "Trading";
            // 
            // EventAdvancedCriteriaControl
            // 
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(updaterCB);
            Controls.Add(systemCB);
            Controls.Add(exceptionCB);
            Controls.Add(tradingCB);
            Name = "EventAdvancedCriteriaControl";
            Size = new System.Drawing.Size(527, 29);
            Load += new EventHandler(this.EventAdvancedCriteriaControl_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
