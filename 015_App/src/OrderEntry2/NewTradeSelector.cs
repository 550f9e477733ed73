/*
 * A date-period selector control: the user picks a period from a combo box, or a custom range in
 * an embedded date-time picker, and the control raises ReloadRequested with bounds converted to
 * server time. The constructor builds the picker, fills the period list through IsFutureMode,
 * which calls PopulatePeriods, and only then wires OnPeriodChanged to selection changes.
 * AttachToHost places the controls. When the host is an EventAdvancedCriteriaControl it also adds
 * a category drop-down, whose check states are saved and restored through GetProperties and
 * ApplyProperties and pushed back to the host. OnPeriodChanged computes the bounds for every list
 * entry, and OnRangeApplied checks and sends a range the user applies in the picker.
 * DetachFromHost removes the host subscription.
 */
#region Using Directives

using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Resources;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace OrderEntry2
{
    public partial class NewTradeSelector : UserControl, ILocalizable
    {
        /// <summary>
        /// Raised at the end of OnRangeApplied, after ReloadRequested, even when nobody listens to
        /// ReloadRequested; it is not raised when the range is rejected as reversed.
        /// </summary>
        public event Action GetRangeCompleted;

        /// <summary>
        /// isFutureMode chooses the forward-looking period list. additionalItems allows the
        /// 24-hour, 7-, 30- and 90-day entries, but only in the non-future list.
        /// </summary>
        public NewTradeSelector(bool isFutureMode, bool additionalItems = false)
        {
            // With this set, GetProperties always includes the combo index, so the chosen period
            // survives a save and restore.
            savePeriodIndex = true;
            // Must be assigned before IsFutureMode is set below, because that setter passes this
            // flag to PopulatePeriods.
            showAdditionalItems = additionalItems;
            InitializeComponent();
            rangePicker = new AdvancedDateTimePicker(OnRangeApplied, false);
            RangePicker.MinDate = new DateTime(1971, 1, 1);
            RangePicker.Size = new Size(200, 25);
            RangePicker.Location = new Point(0, 0);
            RangePicker.DateTimePickerType = DateTimePickerType.DateTime;
            rangePanel.Controls.AddRange(new Control[] { RangePicker });
            // Switches the picker between a compact 22-pixel button and a 115-pixel field by the
            // panel's usable width. A 200-pixel panel gives 192, below 242, so it compacts. A
            // 300-pixel panel gives 292, so it expands. Each branch acts only on a change of
            // state, so repeated resizes keep the current bounds. Expanding sets Format to Short,
            // which makes OnPeriodChanged and OnRangeApplied snap range ends to whole days.
            rangePanel.SizeChanged += delegate (object sender, EventArgs e)
            {
                // Does nothing unless autoResizeRange is set; OnResize checks the same flag.
                if (!autoResizeRange)
                {
                    return;
                }
                // The 8 pixels are kept as margin; a panel narrower than that leaves the picker as
                // it is.
                int num = rangePanel.Width - 8;
                if (num < 0)
                {
                    return;
                }
                if (num < 242)
                {
                    if (RangePicker.IsMinimizeState)
                    {
                        return;
                    }
                    RangePicker.SetBounds(4, 0, 22, 25);
                    RangePicker.IsMinimizeState = true;
                    return;
                }
                else
                {
                    if (!RangePicker.IsMinimizeState)
                    {
                        return;
                    }
                    RangePicker.SetBounds(4, 0, 115, 25);
                    RangePicker.Format = DateTimePickerFormat.Short;
                    RangePicker.IsMinimizeState = false;
                }
            };
            AutoSize = true;
            // This fills the list and selects the first entry before SelectedIndexChanged is wired
            // on the next lines, so construction raises no ReloadRequested.
            IsFutureMode = isFutureMode;
            periodComboBox.Font = (RangePicker.Font = AppContext2.Instance.GetFonts().GetDefaultFont());
            periodComboBox.SelectedIndexChanged += OnPeriodChanged;
            // The custom format keeps the time of day in range ends, since the whole-day snapping
            // applies only to the Short format.
            RangePicker.Format = DateTimePickerFormat.Custom;
            RangePicker.CustomFormat = Utils.getDateTimeFormat();
            // Both picker ends start at midnight of the current server date, shown in local time,
            // so the initial range is a single instant.
            RangePicker.Value = AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime.Date, global::Charting.UserSession.Current.DCache);
            RangePicker.ToValue = AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime.Date, global::Charting.UserSession.Current.DCache);
            // At this point actionButton is still null, so only the background colours and the
            // picker are themed.
            ThemeChanged();
            RefreshCaptions();
        }

        /// <summary>
        /// Retranslates everything that shows text: combo entries, tooltips, category menu items
        /// and the picker. The constructor and AttachToHost call it, and it can be called again
        /// after a language change.
        /// </summary>
        public void RefreshCaptions()
        {
            foreach (Utils.ComboItem item in periodComboBox.Items)
            {
                // Each entry's value holds its localisation key, which is also the key
                // OnPeriodChanged switches on, so texts can be retranslated without touching
                // selection logic.
                item.Text = Charting.Localization2.Translate(item.value.ToString());
            }
            // Reassigning the current value reruns the setter, which closes the button's drop-down
            // when it is marked hidden.
            DropDownVisible = dropDownVisible;
            TooltipTypes.ToolTipR.Instance().SetToolTip(periodComboBox, Charting.Localization2.Translate("panel.selector.periodComboBox.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(actionButton, Charting.Localization2.Translate("panel.selector.buttonAction.ToolTip"), false, false);
            if (actionButton != null && actionButton.DropDownItems.Count > 0)
            {
                for (int i = 0; i < actionButton.DropDownItems.Count; i++)
                {
                    ToolStripItem toolStripItem = actionButton.DropDownItems[i];
                    // The item Name is both the suffix of its translation key and the property
                    // name used by GetProperties and ApplyProperties.
                    toolStripItem.Text = Charting.Localization2.Translate("panel.EventLog.propertiesForTemplate." + toolStripItem.Name);
                }
            }
            RangePicker?.Localize();
        }

        /// <summary>
        /// Loads the action bitmaps once for the type and registers LoadBitmaps to run again on
        /// every theme change, so all instances share the same images.
        /// </summary>
        static NewTradeSelector()
        {
            LoadBitmaps();
            ThemeManager.Instance.AddThemeChangedHandler(new ThemeChangedHandler(LoadBitmaps), true);
        }

        /// <summary>
        /// Button images are applied only once AttachToHost has created a button with sub items;
        /// backgrounds and the picker are themed on every call.
        /// </summary>
        public void ThemeChanged()
        {
            if (actionButton != null && actionButton.ShowSubItems)
            {
                AdvancedControls.ButtonStyleMap buttonStyle = AdvancedControls.ButtonStyleMap.Create(default(AdvancedButtonStyle));
                buttonStyle.SetImages(actionsBitmap, actionsHoveredBitmap, actionsBitmap, actionsBitmap);
                buttonStyle.SetCheckedImages(actionsBitmap, actionsBitmap, actionsBitmap, actionsBitmap);
                actionButton.ApplyStyles(buttonStyle);
            }
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            mainPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            rangePanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            RangePicker.ThemeChanged();
        }

        /// <summary>
        /// Fills the two static bitmap fields read by ThemeChanged; each theme change replaces them
        /// with that theme's images.
        /// </summary>
        [SuppressMessage("IDisposableAnalyzers.Correctness", "IDISP017:Prefer using.", Justification = "<Pending>")]
        public static void LoadBitmaps()
        {
            actionsBitmap = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_new_trade_selector_actions.png", false);
            actionsHoveredBitmap = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_new_trade_selector_actions_hovered.png", false);
        }

        /// <summary>
        /// Each call with a criteria host builds a new action button with four category items and
        /// subscribes OnPeriodChanged to CriteriaChanged again; DetachFromHost removes that
        /// subscription. Other hosts get only the combo and range panel.
        /// </summary>
        public void AttachToHost(Control control)
        {
            mainPanel.Controls.Add(rangePanel);
            mainPanel.Controls.Add(periodComboBox);
            EventAdvancedCriteriaControl criteriaControl;
            // A zero width in both limits leaves the width free while pinning the height at 25
            // pixels.
            Size size = new Size(0, 25);
            MaximumSize = size;
            MinimumSize = size;
            if ((criteriaControl = control as EventAdvancedCriteriaControl) != null)
            {
                actionButton = new AdvancedButton();
                actionButton.AccessibleRole = AccessibleRole.PushButton;
                actionButton.Checked = false;
                actionButton.Cursor = Cursors.Hand;
                actionButton.DialogResult = DialogResult.None;
                actionButton.Image = null;
                actionButton.ImageAlign = ContentAlignment.MiddleLeft;
                // This position is overwritten below, once the combo's right edge is known.
                actionButton.Location = new Point(102, 0);
                actionButton.Name = "buttonAction";
                actionButton.Size = new Size(25, 25);
                actionButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
                actionButton.TabIndex = 9;
                actionButton.AutoExpandOnClick = true;
                actionButton.DontDrawAutoExpandArrow = true;
                actionButton.ShowSubItems = true;
                actionButton.StandartContextMenuBehaviour = false;
                actionButton.ImageAlign = ContentAlignment.MiddleCenter;
                mainPanel.Controls.Add(actionButton);
                ThemeChanged();
                // The host's properties give the initial check state of each category. A name not
                // found leaves its item unchecked, and a found item's Value is cast to bool.
                ArrayList properties = criteriaControl.BuildProperties();
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
                toolStripMenuItem.Text = Charting.Localization2.Translate("panel.EventLog.propertiesForTemplate.Exception");
                toolStripMenuItem.Name = "Exception";
                toolStripMenuItem.CheckOnClick = true;
                toolStripMenuItem.Click += OnCategoryItemClick;
                actionButton.DropDownItems.Add(toolStripMenuItem);
                PropertyItem propertyItem = PropertyItem.Find(properties, "Exception");
                if (propertyItem != null)
                {
                    toolStripMenuItem.Checked = (bool)propertyItem.Value;
                }
                toolStripMenuItem = new ToolStripMenuItem();
                toolStripMenuItem.Text = Charting.Localization2.Translate("panel.EventLog.propertiesForTemplate.System");
                toolStripMenuItem.Name = "System";
                toolStripMenuItem.CheckOnClick = true;
                toolStripMenuItem.Click += OnCategoryItemClick;
                actionButton.DropDownItems.Add(toolStripMenuItem);
                propertyItem = PropertyItem.Find(properties, "System");
                if (propertyItem != null)
                {
                    toolStripMenuItem.Checked = (bool)propertyItem.Value;
                }
                toolStripMenuItem = new ToolStripMenuItem();
                toolStripMenuItem.Text = Charting.Localization2.Translate("panel.EventLog.propertiesForTemplate.Trading");
                toolStripMenuItem.Name = "Trading";
                toolStripMenuItem.CheckOnClick = true;
                toolStripMenuItem.Click += OnCategoryItemClick;
                // The Trading item is hidden when its key is marked hidden but is still added, so
                // its state is still saved and restored.
                toolStripMenuItem.Visible = !Localizer.IsHidden("panel.EventLog.propertiesForTemplate.Trading");
                actionButton.DropDownItems.Add(toolStripMenuItem);
                propertyItem = PropertyItem.Find(properties, "Trading");
                if (propertyItem != null)
                {
                    toolStripMenuItem.Checked = (bool)propertyItem.Value;
                }
                toolStripMenuItem = new ToolStripMenuItem();
                toolStripMenuItem.Text = Charting.Localization2.Translate("panel.EventLog.propertiesForTemplate.Updater");
                toolStripMenuItem.Name = "Updater";
                toolStripMenuItem.CheckOnClick = true;
                toolStripMenuItem.Click += OnCategoryItemClick;
                actionButton.DropDownItems.Add(toolStripMenuItem);
                propertyItem = PropertyItem.Find(properties, "Updater");
                if (propertyItem != null)
                {
                    toolStripMenuItem.Checked = (bool)propertyItem.Value;
                }
                // Changes to the host's criteria trigger a reload through the same handler as a
                // period change.
                criteriaControl.CriteriaChanged += OnPeriodChanged;
            }
            // OnCategoryItemClick and OnPeriodChanged read hostControl to reach the criteria host,
            // so it is set before any later event can fire.
            hostControl = control;
            if (actionButton != null)
            {
                actionButton.Left = periodComboBox.Right + 5;
            }
            // Lays out combo, button and range panel 5 pixels apart. A 200-wide combo at 0 puts
            // the button at 205, and its 25-pixel width puts the range panel at 235.
            rangePanel.Left = ((actionButton != null) ? (actionButton.Right + 5) : (periodComboBox.Right + 5));
            DropDownVisible = false;
            RefreshCaptions();
        }

        /// <summary>
        /// Any category click hands the selector's full property list, period index and all check
        /// states, to the host's LoadProperties. It does nothing for other hosts.
        /// </summary>
        private void OnCategoryItemClick(object sender, EventArgs e)
        {
            if (hostControl is EventAdvancedCriteriaControl criteriaControl)
            {
                criteriaControl.LoadProperties(GetProperties());
            }
        }

        /// <summary>
        /// Setting false also closes the button's drop-down; setting true only records the flag.
        /// </summary>
        public bool DropDownVisible
        {
            get
            {
                return dropDownVisible;
            }
            set
            {
                dropDownVisible = value;
                if (!value)
                {
                    actionButton?.ActionHideDropDown();
                }
            }
        }

        /// <summary>
        /// Setting it always rebuilds the default list, dropping any custom items, and selects the
        /// first entry. Once the handler is wired, that selection raises a reload.
        /// </summary>
        public bool IsFutureMode
        {
            get
            {
                return futureMode;
            }
            set
            {
                futureMode = value;
                PopulatePeriods(null, showAdditionalItems);
            }
        }

        public AdvancedDateTimePicker RangePicker => rangePicker;

        /// <summary>
        /// Builds the period index under a fixed key, then one entry per category menu item named
        /// after the item and holding its check state. An exception is logged and the entries built
        /// so far are returned.
        /// </summary>
        public ArrayList GetProperties()
        {
            ArrayList arrayList = new ArrayList();
            try
            {
                if (savePeriodIndex)
                {
                    arrayList.Add(new PropertyItem("NewTradeSelector.periodSelIndex", periodComboBox.SelectedIndex, 0, "property.hidden"));
                }
                if (actionButton != null)
                {
                    foreach (ToolStripMenuItem item in actionButton.DropDownItems.OfType<ToolStripMenuItem>())
                    {
                        arrayList.Add(new PropertyItem(item.Name, item.Checked, 4, "property.hidden"));
                    }
                }
            }
            catch (Exception exception)
            {
                Utils.LogException(exception);
            }
            return arrayList;
        }

        /// <summary>
        /// Restores the saved index only when it fits the current list. A saved 5 with the
        /// two-entry list of Daily and Range is ignored and the selection stays. A changed index
        /// raises SelectedIndexChanged and so a reload. A non-int index makes the cast throw, and
        /// the catch logs it and skips the rest.
        /// </summary>
        public void ApplyProperties(ArrayList properties)
        {
            try
            {
                PropertyItem propertyItem = PropertyItem.Find(properties, "NewTradeSelector.periodSelIndex");
                if (propertyItem != null)
                {
                    int num = (int)propertyItem.Value;
                    if (num >= 0 && num < periodComboBox.Items.Count)
                    {
                        periodComboBox.SelectedIndex = num;
                    }
                }
                if (actionButton != null)
                {
                    foreach (ToolStripMenuItem item in actionButton.DropDownItems.OfType<ToolStripMenuItem>())
                    {
                        propertyItem = PropertyItem.Find(properties, item.Name);
                        // Only boolean values are applied, so a matching property of another type
                        // leaves the item's check state unchanged.
                        if (propertyItem != null && propertyItem.Value is bool value)
                        {
                            item.Checked = value;
                        }
                    }
                }
                // Pushes the restored states to a criteria host even when no property matched; it
                // does nothing for other hosts.
                OnCategoryItemClick(null, null);
            }
            catch (Exception exception)
            {
                Utils.LogException(exception);
            }
        }

        /// <summary>
        /// Marshals to the UI thread when called from another thread; the two-element array passes
        /// null sender and args to OnPeriodChanged.
        /// </summary>
        public void RefreshSelection()
        {
            if (periodComboBox.InvokeRequired)
            {
                periodComboBox.BeginInvoke(new EventHandler(OnPeriodChanged), new object[2]);
                return;
            }
            OnPeriodChanged(null, null);
        }

        /// <summary>
        /// Starts from the current local time, with the end at 23:59:59 today. Presets move only
        /// the start; for example at 14:30 on the 10th, 7days gives the 3rd at 14:30 through the
        /// 10th at 23:59:59. Range entries read the picker instead. Both ends are then converted to
        /// server time and sent with Preset or Custom mode. A key matching no case sends now
        /// through the end of today with the range panel hidden.
        /// </summary>
        private void OnPeriodChanged(object sender, EventArgs e)
        {
            DateTime dateTime = AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime, global::Charting.UserSession.Current.DCache);
            DateTime dateTime2 = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59);
            // A second, unchanged copy of now that the future-mode cases build from, since the
            // first copy is reassigned by the presets.
            DateTime dateTime3 = AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime, global::Charting.UserSession.Current.DCache);
            bool flag = false;
            Utils.ComboItem comboItem = periodComboBox.SelectedItem as Utils.ComboItem;
            // The previous key lets the future-range case tell a switch into it from a reload
            // while it is already selected.
            string previousPeriodKey = selectedPeriodKey;
            selectedPeriodKey = comboItem.value as string;
            switch (selectedPeriodKey)
            {
                case "panel.selector.DC.Daily":
                    // Daily spans today from midnight to 23:59:59.
                    dateTime = new DateTime(dateTime2.Year, dateTime2.Month, dateTime2.Day, 0, 0, 0);
                    break;
                case "panel.selector.DC.24hours":
                    // The rolling presets count back from the current moment, not from midnight.
                    dateTime = dateTime.AddDays(-1.0);
                    break;
                case "panel.selector.DC.7days":
                    dateTime = dateTime.AddDays(-7.0);
                    break;
                case "panel.selector.DC.30days":
                    dateTime = dateTime.AddDays(-30.0);
                    break;
                case "panel.selector.DC.90days":
                    dateTime = dateTime.AddDays(-90.0);
                    break;
                case "panel.selector.DC.Range":
                    flag = true;
                    dateTime = RangePicker.Value;
                    dateTime2 = RangePicker.ToValue;
                    // Only in Short format are range ends snapped to whole days; otherwise they
                    // are used as picked.
                    if (RangePicker.Format == DateTimePickerFormat.Short)
                    {
                        dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0);
                    }
                    if (RangePicker.Format == DateTimePickerFormat.Short)
                    {
                        dateTime2 = new DateTime(dateTime2.Year, dateTime2.Month, dateTime2.Day, 23, 59, 59);
                    }
                    break;
                case "panel.selector.DC.FutureMode.Today":
                    dateTime = new DateTime(dateTime3.Year, dateTime3.Month, dateTime3.Day, 0, 0, 0);
                    dateTime2 = new DateTime(dateTime3.Year, dateTime3.Month, dateTime3.Day, 23, 59, 59);
                    break;
                case "panel.selector.DC.FutureMode.Week":
                    {
                        DateTime dateTime4 = new DateTime(dateTime3.Year, dateTime3.Month, dateTime3.Day, 0, 0, 0);
                        // Week start: DayOfWeek counts Sunday as 0 and Monday as 1, so subtracting
                        // (day + 6) % 7 goes back to Monday. On a Wednesday (3) the start is midnight
                        // two days earlier.
                        dateTime = dateTime4.AddDays(-(((int)dateTime3.DayOfWeek + 6) % 7));
                        // Week end: adding (7 - day) % 7 reaches the week's Sunday. On a Wednesday
                        // that is four days ahead, and the next line moves it to 23:59:59.
                        dateTime2 = dateTime3.AddDays((7 - (int)dateTime3.DayOfWeek) % 7);
                        dateTime2 = new DateTime(dateTime2.Year, dateTime2.Month, dateTime2.Day, 23, 59, 59);
                        break;
                    }
                case "panel.selector.DC.FutureMode.Month":
                    {
                        // The month runs from the 1st at midnight to the last day at 23:59:59. The
                        // 1st at 23:59:59 plus one month minus one day lands on the last day. In
                        // February 2024 that is March 1 minus one day, which is February 29.
                        dateTime = new DateTime(dateTime2.Year, dateTime2.Month, 1, 0, 0, 0);
                        DateTime dateTime4 = new DateTime(dateTime3.Year, dateTime3.Month, 1, 23, 59, 59);
                        dateTime4 = dateTime4.AddMonths(1);
                        dateTime2 = dateTime4.AddDays(-1.0);
                        break;
                    }
                case "panel.selector.DC.FutureMode.Range":
                    flag = true;
                    // Switching to the future-mode range resets both picker ends to the current
                    // terminal time before reading them; a later reload keeps the applied range.
                    if (previousPeriodKey != selectedPeriodKey)
                    {
                        RangePicker.Value = AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime, global::Charting.UserSession.Current.DCache);
                        RangePicker.ToValue = AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime, global::Charting.UserSession.Current.DCache);
                    }
                    dateTime = RangePicker.Value;
                    dateTime2 = RangePicker.ToValue;
                    if (RangePicker.Format == DateTimePickerFormat.Short)
                    {
                        dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0);
                    }
                    if (RangePicker.Format == DateTimePickerFormat.Short)
                    {
                        dateTime2 = new DateTime(dateTime2.Year, dateTime2.Month, dateTime2.Day, 23, 59, 59);
                    }
                    break;
            }
            // The range panel is shown only for the two range entries and is hidden for every
            // preset.
            rangePanel.Visible = flag;
            Hashtable hashtable = null;
            // Categories come only from a criteria host; otherwise the args carry null.
            if (hostControl is EventAdvancedCriteriaControl criteriaControl)
            {
                hashtable = criteriaControl.GetSelectedCategories();
            }
            // Converting after the switch means listeners get server time for presets and ranges
            // alike.
            dateTime = AppContext.Instance.GetSettings().ToServerTime(dateTime, global::Charting.UserSession.Current.DCache, false);
            dateTime2 = AppContext.Instance.GetSettings().ToServerTime(dateTime2, global::Charting.UserSession.Current.DCache, false);
            // rangeFrom and rangeTo keep the last custom range; presets leave them unchanged.
            if (flag)
            {
                rangeFrom = dateTime;
                rangeTo = dateTime2;
            }
            DateRangeChangedArgs args = new DateRangeChangedArgs(dateTime, dateTime2, flag ? PeriodRangeMode.Custom : PeriodRangeMode.Preset)
            {
                Categories = hashtable
            };
            ReloadRequested?.Invoke(args);
        }

        /// <summary>
        /// With items null, builds the default list. The non-future list has Daily, then any
        /// allowed additional entries, then Range last. The future list has its four fixed entries.
        /// Given items serve as both key and translated text, and keys not handled by
        /// OnPeriodChanged fall to its default bounds. Every call ends by selecting the first
        /// entry.
        /// </summary>
        public void PopulatePeriods(string[] items = null, bool additionalItemsEnabled = false)
        {
            periodComboBox.Items.Clear();
            if (items == null)
            {
                if (!futureMode)
                {
                    periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.Daily"), "panel.selector.DC.Daily"));
                    // The non-short-circuit & always evaluates IsHidden, but the result is the
                    // same as with &&.
                    if (!Localizer.IsHidden("panel.selector.DC.24hours") & additionalItemsEnabled)
                    {
                        periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.24hours"), "panel.selector.DC.24hours"));
                    }
                    if (!Localizer.IsHidden("panel.selector.DC.7days") & additionalItemsEnabled)
                    {
                        periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.7days"), "panel.selector.DC.7days"));
                    }
                    if (!Localizer.IsHidden("panel.selector.DC.30days") & additionalItemsEnabled)
                    {
                        periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.30days"), "panel.selector.DC.30days"));
                    }
                    if (!Localizer.IsHidden("panel.selector.DC.90days") & additionalItemsEnabled)
                    {
                        periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.90days"), "panel.selector.DC.90days"));
                    }
                    periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.Range"), "panel.selector.DC.Range"));
                }
                else
                {
                    periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.FutureMode.Today"), "panel.selector.DC.FutureMode.Today"));
                    periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.FutureMode.Week"), "panel.selector.DC.FutureMode.Week"));
                    periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.FutureMode.Month"), "panel.selector.DC.FutureMode.Month"));
                    periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.FutureMode.Range"), "panel.selector.DC.FutureMode.Range"));
                }
            }
            else
            {
                string[] array = items;
                foreach (string item in array)
                {
                    periodComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate(item), item));
                }
            }
            ResetSelection();
        }

        /// <summary>
        /// After Items.Clear the index is -1, so selecting 0 counts as a change and raises
        /// SelectedIndexChanged once it is wired.
        /// </summary>
        public void ResetSelection()
        {
            if (periodComboBox != null)
            {
                periodComboBox.SelectedIndex = 0;
            }
        }

        public event Action<DateRangeChangedArgs> ReloadRequested;

        /// <summary>
        /// Rejects a start after the end with an error dialog and raises neither event. Otherwise
        /// seconds are normalised: a start of 10:15:42 becomes 10:15:00 and an end of 11:20:05
        /// becomes 11:20:59. In Short format the ends become whole days. They are converted to
        /// server time, stored as the current custom range and sent flagged as user-chosen.
        /// </summary>
        private void OnRangeApplied()
        {
            if (RangePicker.Value > RangePicker.ToValue)
            {
                AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.selector.invalidDateTime"), null);
                return;
            }
            // Without a ReloadRequested listener, nothing is converted or stored, but
            // GetRangeCompleted still fires.
            if (ReloadRequested != null)
            {
                Hashtable hashtable = null;
                if (hostControl is EventAdvancedCriteriaControl criteriaControl)
                {
                    hashtable = criteriaControl.GetSelectedCategories();
                }
                DateTime value = RangePicker.Value;
                DateTime toValue = RangePicker.ToValue;
                value = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
                toValue = new DateTime(toValue.Year, toValue.Month, toValue.Day, toValue.Hour, toValue.Minute, 59);
                if (RangePicker.Format == DateTimePickerFormat.Short)
                {
                    value = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0);
                }
                if (RangePicker.Format == DateTimePickerFormat.Short)
                {
                    toValue = new DateTime(toValue.Year, toValue.Month, toValue.Day, 23, 59, 59);
                }
                value = AppContext.Instance.GetSettings().ToServerTime(value, global::Charting.UserSession.Current.DCache, false);
                toValue = AppContext.Instance.GetSettings().ToServerTime(toValue, global::Charting.UserSession.Current.DCache, false);
                rangeFrom = value;
                rangeTo = toValue;
                DateRangeChangedArgs args = new DateRangeChangedArgs(value, toValue, PeriodRangeMode.Custom)
                {
                    Categories = hashtable,
                    IsUserRange = true
                };
                ReloadRequested(args);
            }
            GetRangeCompleted?.Invoke();
        }

        /// <summary>
        /// Toggles the drop-down only when the button does not show sub items.
        /// </summary>
        private void OnActionButtonClick(object sender, EventArgs e)
        {
            if (!actionButton.ShowSubItems)
            {
                DropDownVisible = !DropDownVisible;
            }
        }

        /// <summary>
        /// Removes the criteria subscription and the button click handler, then clears hostControl;
        /// a second call does nothing. The button and its menu items stay in place.
        /// </summary>
        public void DetachFromHost()
        {
            if (hostControl != null)
            {
                if (hostControl is EventAdvancedCriteriaControl criteriaControl)
                {
                    criteriaControl.CriteriaChanged -= OnPeriodChanged;
                }
                if (actionButton != null)
                {
                    actionButton.Click -= OnActionButtonClick;
                }
                hostControl = null;
            }
        }

        /// <summary>
        /// The range panel gets the width left after the combo and an 8-pixel margin, so 900 minus
        /// 200 minus 8 gives 692. That resize in turn runs the SizeChanged handler, which compacts
        /// or expands the picker.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (autoResizeRange)
            {
                if (rangePanel != null)
                {
                    rangePanel.Width = Width - periodComboBox.Width - 8;
                }
            }
        }

        /// <summary>
        /// Disposes the designer components container when disposing, then lets the base class
        /// dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the combo, the hidden range panel and the top-docked main panel with layout
        /// suspended. AttachToHost later moves the combo and range panel into the main panel.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Resources.ResourceManager..ctor(System.String,System.Reflection.Assembly)")]
        [SuppressMessage("IDisposableAnalyzers.Correctness", "IDISP001:Dispose created.", Justification = "<Pending>")]
        [SuppressMessage("IDisposableAnalyzers.Correctness", "IDISP016:Don't use disposed instance.", Justification = "<Pending>")]
        [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Resources.ResourceManager..ctor(System.Type)")]
        [SuppressMessage("IDisposableAnalyzers.Correctness", "IDISP003:Dispose previous before re-assigning.", Justification = "<Pending>")]
        [SuppressMessage("Minor Code Smell", "S1481:Unused local variables should be removed", Justification = "<Pending>")]
        [SuppressMessage("IDisposableAnalyzers.Correctness", "IDISP004:Don't ignore created IDisposable.", Justification = "<Pending>")]
        [SuppressMessage("IDisposableAnalyzers.Correctness", "IDISP017:Prefer using.", Justification = "<Pending>")]
        [SuppressMessage("IDisposableAnalyzers.Design", "IDISP005:Return type should indicate that the value should be disposed.", Justification = "<Pending>")]
        private void InitializeComponent()
        {
            _ = new ComponentResourceManager(typeof(NewTradeSelector));
            periodComboBox = new AdvancedComboBox();
            rangePanel = new Panel();
            mainPanel = new Panel();
            rangePanel.SuspendLayout();
            mainPanel.SuspendLayout();
            SuspendLayout();
            periodComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            periodComboBox.DroppedDown = false;
            periodComboBox.Location = new Point(0, 0);
            periodComboBox.MaxDisplayedItems = 10;
            periodComboBox.MaxDropDownWidth = 400;
            periodComboBox.MinDropDownWidth = 20;
            periodComboBox.Name = "periodComboBox";
            periodComboBox.SelectedIndex = -1;
            periodComboBox.SelectedItem = null;
            periodComboBox.Size = new Size(200, 20);
            periodComboBox.TabIndex = 1;
            rangePanel.Location = new Point(104, 0);
            rangePanel.Name = "rangePanel";
            rangePanel.Size = new Size(597, 27);
            rangePanel.TabIndex = 8;
            rangePanel.Visible = false;
            mainPanel.Dock = DockStyle.Top;
            mainPanel.Location = new Point(0, 0);
            mainPanel.Name = "panel1";
            mainPanel.MinimumSize = new Size(0, 21);
            mainPanel.TabIndex = 10;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(mainPanel);
            Name = "NewTradeSelector";
            Size = new Size(900, 301);
            rangePanel.ResumeLayout(false);
            mainPanel.ResumeLayout(false);
            mainPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
