/*
 * A filter bar of four check boxes chooses which event categories an event log shows. Any
 * check-box change raises EvCriteriaState, so listeners can read the filter again, either as a
 * Hashtable of selected source names from GetCriteria or record by record through Matches.
 * BuildProperties and ApplyProperties save and restore the four states as named DynProperty
 * entries. Trading starts checked. The updater box is created hidden but still counts in
 * filtering.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using RssManagement;
using com.TalnoNor.Trading.util;

namespace OrderEntry
{
    /// <summary>
    /// 事件日志恩过滤器控件，允许进行按消息类型对内容进行过滤
    /// </summary>
    public class EventCriteriaControl : UserControl, Localization.IThemeChanged
    {
        private System.ComponentModel.IContainer components = null;

        private AdvancedCheckBox tradingCheckBox;
        private AdvancedCheckBox exceptionCheckBox;
        private AdvancedCheckBox systemCheckBox;
        private AdvancedCheckBox updaterCheckBox;

        public event EventHandler EvCriteriaState;

        public void ThemeChanged()
        {
            BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
        }

        /// <summary>
        /// 构造函数，创建事件日志恩过滤器控件对象
        /// </summary>
        public EventCriteriaControl()
        {
            // The check boxes must exist before the default state and the handlers below touch
            // them.
            InitializeComponent();

            //默认选中trading
            tradingCheckBox.Checked = true;

            // Handlers are attached after the trading default is set, so construction raises no
            // EvCriteriaState. All four boxes share one handler, so listeners learn only that
            // something changed, not which box changed.
            tradingCheckBox.CheckedChanged += CheckBoxItem_CheckedChanged;
            exceptionCheckBox.CheckedChanged += CheckBoxItem_CheckedChanged;
            systemCheckBox.CheckedChanged += CheckBoxItem_CheckedChanged;
            updaterCheckBox.CheckedChanged += CheckBoxItem_CheckedChanged;

            ApplyLocalizedText();
            ThemeChanged();
        }

        public void ApplyLocalizedText()
        {
            tradingCheckBox.Text = Localization.Localizer.Msg("panel.EventLog.selector.trading");
            exceptionCheckBox.Text = Localization.Localizer.Msg("panel.EventLog.selector.exception");
            systemCheckBox.Text = Localization.Localizer.Msg("panel.EventLog.selector.system");
            updaterCheckBox.Text = Localization.Localizer.Msg("panel.EventLog.selector.updater");
        }

        /// <summary>
        /// 过滤器控件各checkbox状态改变事件处理方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CheckBoxItem_CheckedChanged(object sender, EventArgs e)
        {
            //触发控件状态改变事件
            if (EvCriteriaState != null) EvCriteriaState(this, null);
        }

        /// <summary>
        /// 获得备选列表
        /// </summary>
        /// <returns></returns>
        public Hashtable GetCriteria()
        {
            // Keys are the enum names of the checked categories and the values are empty strings,
            // so only the presence of a key matters. With trading and system checked, the keys are
            // "Trading" and "System"; with nothing checked, the table is empty.
            Hashtable criteriaHK = new Hashtable();
            if (tradingCheckBox.Checked) criteriaHK.Add(EventSourceCode.Trading.ToString(), "");
            if (exceptionCheckBox.Checked) criteriaHK.Add(EventSourceCode.Exception.ToString(), "");
            if (systemCheckBox.Checked) criteriaHK.Add(EventSourceCode.System.ToString(), "");
            if (updaterCheckBox.Checked) criteriaHK.Add(EventSourceCode.Updater.ToString(), "");
            return criteriaHK;
        }

        /// <summary>
        /// 监测某条消息是否符合当前过滤规则
        /// </summary>
        /// <param name="ev"></param>
        /// <returns>符合规则返回true，否则返回false</returns>
        public bool Matches(Calendar.EventRecord ev)
        {
            // A null record never passes the filter.
            if (ev == null)
                return false;

            switch (ev.EventType)
            {
                case Calendar.EventType.Exception:
                    return exceptionCheckBox.Checked;
                case Calendar.EventType.System:
                    return systemCheckBox.Checked;
                case Calendar.EventType.Trading:
                    return tradingCheckBox.Checked;
                case Calendar.EventType.Updater:
                    return updaterCheckBox.Checked;
                // Event types outside the four categories pass even when every box is unchecked.
                default:
                    //默认是其他类型的消息，直接放行
                    return true;
            }
        }

        /// <summary>
        /// 获取已选列表
        /// </summary>
        /// <returns></returns>
        public ArrayList BuildProperties()
        {
            // All four states are saved on every call, checked or not, each under the fixed name
            // that ApplyProperties looks up.
            ArrayList selected = new ArrayList
            {
                new DynProperty("Exception", exceptionCheckBox.Checked, 4, "property.hidden"),
                new DynProperty("System", systemCheckBox.Checked, 4, "property.hidden"),
                new DynProperty("Trading", tradingCheckBox.Checked, 4, "property.hidden"),
                new DynProperty("Updater", updaterCheckBox.Checked, 4, "property.hidden")
            };
            return selected;
        }

        /// <summary>
        /// 更新过滤条件
        /// </summary>
        /// <param name="properties"></param>
        public void ApplyProperties(ArrayList properties)
        {
            // A name missing from the list leaves its box as it is, so a partial list restores
            // only what it holds. Each assignment that actually changes a box fires
            // CheckedChanged, so one call can raise EvCriteriaState up to four times. A Value that
            // is not a bool throws InvalidCastException at the cast.
            DynProperty prop = DynProperty.FindProperty(properties, "Exception");
            if (prop != null)
            {
                exceptionCheckBox.Checked = (bool)prop.Value;
            }
            prop = DynProperty.FindProperty(properties, "System");
            if (prop != null)
                systemCheckBox.Checked = (bool)prop.Value;
            prop = DynProperty.FindProperty(properties, "Trading");
            if (prop != null)
                tradingCheckBox.Checked = (bool)prop.Value;
            prop = DynProperty.FindProperty(properties, "Updater");
            if (prop != null)
                updaterCheckBox.Checked = (bool)prop.Value;
        }

        private void EventAdvancedCriteriaControl_Load(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not from the finalizer
            // path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions and sizes are fixed pixel values, and AutoScaleMode is None, so the layout
        /// does not scale with font or DPI. The updater box is added but left invisible.
        /// </summary>
        private void InitializeComponent()
        {
            this.updaterCheckBox = new AdvancedCheckBox();
            this.systemCheckBox = new AdvancedCheckBox();
            this.exceptionCheckBox = new AdvancedCheckBox();
            this.tradingCheckBox = new AdvancedCheckBox();
            this.SuspendLayout();
            // 
            // updaterCB
            // 
            this.updaterCheckBox.AutoSize = true;
            this.updaterCheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.updaterCheckBox.Location = new System.Drawing.Point(344, 6);
            this.updaterCheckBox.Name = "updaterCB";
            this.updaterCheckBox.Size = new System.Drawing.Size(61, 16);
            this.updaterCheckBox.TabIndex = 6;
            this.updaterCheckBox.Text = "Updater";
            this.updaterCheckBox.Visible = false;
            // 
            // systemCB
            // 
            this.systemCheckBox.AutoSize = true;
            this.systemCheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.systemCheckBox.Location = new System.Drawing.Point(175, 6);
            this.systemCheckBox.Name = "systemCB";
            this.systemCheckBox.Size = new System.Drawing.Size(58, 16);
            this.systemCheckBox.TabIndex = 3;
            this.systemCheckBox.Text = "System";
            // 
            // exceptionCB
            // 
            this.exceptionCheckBox.AutoSize = true;
            this.exceptionCheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.exceptionCheckBox.Location = new System.Drawing.Point(84, 6);
            this.exceptionCheckBox.Name = "exceptionCB";
            this.exceptionCheckBox.Size = new System.Drawing.Size(69, 16);
            this.exceptionCheckBox.TabIndex = 2;
            this.exceptionCheckBox.Text = "Exception";
            // 
            // tradingCB
            // 
            this.tradingCheckBox.AutoSize = true;
            this.tradingCheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tradingCheckBox.Location = new System.Drawing.Point(-3, 6);
            this.tradingCheckBox.Name = "tradingCB";
            this.tradingCheckBox.Size = new System.Drawing.Size(59, 16);
            this.tradingCheckBox.TabIndex = 1;
            this.tradingCheckBox.Text = "Trading";
            // 
            // EventAdvancedCriteriaControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.updaterCheckBox);
            this.Controls.Add(this.systemCheckBox);
            this.Controls.Add(this.exceptionCheckBox);
            this.Controls.Add(this.tradingCheckBox);
            this.Name = "EventAdvancedCriteriaControl";
            this.Size = new System.Drawing.Size(527, 29);
            this.Load += new System.EventHandler(this.EventAdvancedCriteriaControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
