/*
 * A WinForms control that lets the user pick a reporting period, either a preset from a combo box
 * or a custom from/to range, and reports it through ReloadRequested as a start and end in server
 * time plus a criteria hashtable. Choosing an entry runs OnPeriodChanged, which works out the
 * bounds in the user's local time, converts them, and merges in the host's criteria. The range
 * picker reports through OnRangeApplied instead. AttachHost lays out the header and, for an
 * EventCriteriaControl host, builds a category menu whose check states go to the host and
 * round-trip through BuildPropertyList and ApplyProperties. The icons are static and shared by all
 * instances, and they are reloaded when the theme changes.
 */
using Localization;
using AppSettings;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using com.TalnoNor.Trading.util;
using System.Collections.Generic;

namespace OrderEntry {
	public partial class NewTradeSelector : UserControl, ILocalizable {
        /// <summary>
        /// Backing field for DowJonesVisible; it starts false, and the constructor also hides the
        /// picture.
        /// </summary>
        private bool dowJonesVisible = false;
        public bool DowJonesVisible {
            get {
                return dowJonesVisible;
            }
            set {
                // The old value is kept so the first entry is removed only on a false-to-true
                // change. Setting true again does not remove a second entry.
                bool wasVisible = dowJonesVisible;
                dowJonesVisible = value;
                dowJonesPicture.Visible = dowJonesVisible;

                // Outside future mode, showing the logo removes the first period entry when the
                // property changes to true. RemoveAt throws if the list is empty.
                if (dowJonesVisible && !wasVisible && !IsFutureMode) {
                    // Records whether the entry about to be removed is the selected one, so a
                    // selection still exists after removal.
                    bool reselect = periodComboBox.SelectedIndex == 0;
                    // Detaching the handler keeps RemoveAt's selection change from running
                    // OnPeriodChanged and raising a reload for a transient state.
                    periodComboBox.SelectedIndexChanged -= OnPeriodChanged;
                    periodComboBox.Items.RemoveAt(0);
                    periodComboBox.SelectedIndexChanged += OnPeriodChanged;
                    // Index 0 now holds what was the second entry. It is set after the handler is
                    // reattached, so the new selection is reported.
                    if (reselect) {
                        periodComboBox.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Raised at the end of OnRangeApplied whether or not ReloadRequested has subscribers, but
        /// not when the range is rejected as invalid.
        /// </summary>
        public event Action AfterGetRange;


        /// <summary>
        /// Order matters here. showAdditionalItems must be set before IsFutureMode, whose setter
        /// fills the period list from it. The combo handler is attached only after that fill, so
        /// building the control raises no reload.
        /// </summary>
        public NewTradeSelector(bool isFutureMode, bool additionalItems = false) {
            showAdditionalItems = additionalItems;

            InitializeComponent();

            // OnRangeApplied is passed as the picker's callback, so applying a range in the picker
            // goes straight to ReloadRequested.
            rangePicker = new AdvancedDateTimePicker(OnRangeApplied, false);

            RangePicker.MinDate = new DateTime(1971, 1, 1);
            RangePicker.Size = new Size(200, 25);
            RangePicker.Location = new Point(0, 0);
            RangePicker.DateTimePickerType = DateTimePickerType.ShortDateAndTime;
            rangePanel.Controls.AddRange(new Control[] { RangePicker });
            rangePanel.SizeChanged += OnRangePanelSizeChanged;
            AutoSize = true;

            // Fills the period list and selects index 0. OnPeriodChanged is not attached yet, so
            // this raises no reload.
            IsFutureMode = isFutureMode;

            periodComboBox.Font = RangePicker.Font = ThemeManager.Current2().ThemePalette.Font_11_25px_regular;

            periodComboBox.SelectedIndexChanged += OnPeriodChanged;

            RangePicker.Format = DateTimePickerFormat.Custom;
            RangePicker.CustomFormat = Utils.GetDateFormatString(DateFormat.LongDateTime);
            // Both ends of the range start at the current server time converted to the user's time
            // zone, which gives an empty range until the user edits it.
            RangePicker.Value = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertFromServer(Utils.GetServerTime(), AppContext2.AppContext.CurrentUser().TimeSettings.DCache);
            RangePicker.ToValue = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertFromServer(Utils.GetServerTime(), AppContext2.AppContext.CurrentUser().TimeSettings.DCache);
            dowJonesPicture.Visible = false;
            // Theme and localization run last because they relabel and restyle controls created
            // above, including the combo items filled by IsFutureMode.
            ThemeChanged();
            RefreshLocalization();
        }

        /// <summary>
        /// Switches the picker between a 22-pixel minimized state and a 115-pixel Short-format
        /// state, based on the panel width less an 8-pixel margin. For example, a 240-pixel panel
        /// gives 232, below 242, so the picker minimizes. A 260-pixel panel gives 252 and restores
        /// it. Each branch acts only when the state actually changes.
        /// </summary>
        private void OnRangePanelSizeChanged(object sender, EventArgs e) {
            if (!layoutEnabled) {
                return;
            }

            int width = rangePanel.Width - 8;

            // A panel narrower than 8 pixels gives a negative width; it is ignored rather than
            // treated as a request to minimize.
            if (width < 0) {
                return;
            }

            if (width < 242) {
                if (!RangePicker.IsMinimizeState) {
                    RangePicker.SetBounds(4, 0, 22, 25); // min width
                    RangePicker.IsMinimizeState = true;
                }
            } else {
                if (RangePicker.IsMinimizeState) {
                    RangePicker.SetBounds(4, 0, 115, 25);
                    // Restoring switches the picker to Short format. OnPeriodChanged and
                    // OnRangeApplied then widen the chosen range to whole days.
                    RangePicker.Format = DateTimePickerFormat.Short;
                    RangePicker.IsMinimizeState = false;
                }
            }
        }

        /// <summary>
        /// Each combo entry's value doubles as its localization key, so labels can be refreshed
        /// without rebuilding the list or losing the selection.
        /// </summary>
        public void RefreshLocalization() {
            foreach (Utils.ComboItem d in periodComboBox.Items) {
                d.Text = Localizer.GetString(d.value.ToString());
            }

            // Reassigning the current value reapplies it; when it is false, an open action
            // drop-down is closed.
            DropDownVisible = dropDownVisible;

            ToolTipHelper.ToolTipService().SetToolTip(periodComboBox, Localizer.GetString("panel.selector.periodComboBox.ToolTip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(buttonAction, Localizer.GetString("panel.selector.buttonAction.ToolTip"), false, false);

            if (buttonAction != null && buttonAction.DropDownItems.Count > 0) {
                for (int i = 0; i < buttonAction.DropDownItems.Count; ++i) {
                    // Menu item names are appended to the same key prefix used when AttachHost
                    // created the items, so the labels keep matching.
                    buttonAction.DropDownItems[i].Text = Localizer.GetString($"panel.EventLog.propertiesForTemplate.{buttonAction.DropDownItems[i].Name}");
                }
            }

            RangePicker?.Localize();
        }

        /// <summary>
        /// Runs once for the type. It loads the shared icons and registers LoadIcons for theme
        /// changes, so the static bitmaps follow the active theme. Each instance takes them up in
        /// ThemeChanged.
        /// </summary>
        static NewTradeSelector() {
            LoadIcons();
            ThemeManager.Current2().AddThemeChangedHandler(LoadIcons, true);
        }

        public void ThemeChanged() {
            // The actions icon is applied only while the button shows its sub-item menu.
            if (buttonAction != null && buttonAction.ShowSubItems) {
                buttonAction.Image = actionsIcon;
            }

            BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            headerPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            rangePanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            dowJonesPicture.Image = dowJonesIcon;
            RangePicker.ThemeChanged();
        }

        /// <summary>
        /// Writes the static icon fields shared by every instance. An existing instance shows new
        /// icons only after its own ThemeChanged runs.
        /// </summary>
        public static void LoadIcons() {
            actionsIcon = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_new_trade_selector_actions.png", false);
            dowJonesIcon = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.dowJones.png", false);
        }

        /// <summary>
        /// Moves the range panel, combo and picture into the header and fixes the control's height
        /// at 25 pixels. The category menu is built only for an EventCriteriaControl host, and
        /// AttachHost is expected to be called once per host.
        /// </summary>
        public void AttachHost(Control control) {
            headerPanel.Controls.Add(rangePanel);
            headerPanel.Controls.Add(periodComboBox);
            headerPanel.Controls.Add(dowJonesPicture);

            MinimumSize = MaximumSize = new Size(0, 25);

            EventCriteriaControl newTradeHost = control as EventCriteriaControl;

            if (newTradeHost != null) {
                buttonAction = new AdvancedButton();

                buttonAction.AccessibleRole = AccessibleRole.PushButton;
                buttonAction.Checked = false;
                buttonAction.Cursor = Cursors.Hand;
                buttonAction.DialogResult = DialogResult.None;
                buttonAction.Image = null;
                buttonAction.ImageAlign = ContentAlignment.MiddleLeft;
                buttonAction.Location = new Point(102, 0);
                buttonAction.Name = "buttonAction";
                buttonAction.Size = new Size(25, 25);
                buttonAction.TabIndex = 9;
                buttonAction.AdvancedButtonStyle = AdvancedButtonStyle.None;
                buttonAction.Image = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_new_trade_selector_actions.png", false);
                buttonAction.AutoExpandOnClick = true;
                buttonAction.DontDrawAutoExpandArrow = true;
                buttonAction.ShowSubItems = true;
                buttonAction.StandartContextMenuBehaviour = false;
                buttonAction.ImageAlign = ContentAlignment.MiddleCenter;

                headerPanel.Controls.Add(buttonAction);

                // The host's stored properties supply the initial check states. Each item's Name
                // is the lookup key, the persisted property name and the localization key suffix.
                ArrayList properties = newTradeHost.BuildProperties();

                ToolStripMenuItem item = new ToolStripMenuItem();

                item.Text = Localizer.GetString("panel.EventLog.propertiesForTemplate.Exception");
                item.Name = "Exception";
                item.CheckOnClick = true;
                item.Click += OnCategoryItemClick;
                buttonAction.DropDownItems.Add(item);

                DynProperty dyn = DynProperty.FindProperty(properties, item.Name);

                if (dyn != null) {
                    // The stored value is taken as a bool. An item with no stored property stays
                    // unchecked.
                    item.Checked = (bool)dyn.Value;
                }

                item = new ToolStripMenuItem();

                item.Text = Localizer.GetString("panel.EventLog.propertiesForTemplate.System");
                item.Name = "System";
                item.CheckOnClick = true;
                item.Click += OnCategoryItemClick;
                buttonAction.DropDownItems.Add(item);

                dyn = DynProperty.FindProperty(properties, item.Name);

                if (dyn != null) {
                    item.Checked = (bool)dyn.Value;
                }

                item = new ToolStripMenuItem();

                item.Text = Localizer.GetString("panel.EventLog.propertiesForTemplate.Trading");
                item.Name = "Trading";
                item.CheckOnClick = true;
                item.Click += OnCategoryItemClick;
                // A hidden Trading item is still added, so it is still saved and restored by
                // BuildPropertyList and ApplyProperties.
                item.Visible = !Localizer.IsHidden("panel.EventLog.propertiesForTemplate.Trading");
                buttonAction.DropDownItems.Add(item);

                dyn = DynProperty.FindProperty(properties, item.Name);

                if (dyn != null) {
                    item.Checked = (bool)dyn.Value;
                }

                item = new ToolStripMenuItem();

                item.Text = Localizer.GetString("panel.EventLog.propertiesForTemplate.Updater");
                item.Name = "Updater";
                item.CheckOnClick = true;
                item.Click += OnCategoryItemClick;
                buttonAction.DropDownItems.Add(item);

                dyn = DynProperty.FindProperty(properties, item.Name);

                if (dyn != null) {
                    item.Checked = (bool)dyn.Value;
                }

                // A criteria change on the host reruns the period computation, so the host gets a
                // fresh reload with its new criteria.
                newTradeHost.CriteriaChanged += OnPeriodChanged;
            }

            hostControl = control;

            if (buttonAction != null) {
                // Chains the header left to right with 5-pixel gaps. With the 200-pixel combo at
                // 0, the button starts at 205 and ends at 230, and the range panel starts at 235.
                buttonAction.Left = periodComboBox.Right + 5;
            }

            rangePanel.Left = (buttonAction != null) ? buttonAction.Right + 5 : periodComboBox.Right + 5;

            // Right-aligns the logo with a 10-pixel margin, based on the control's width at attach
            // time.
            dowJonesPicture.Left = Width - dowJonesPicture.Width - 10;

            DropDownVisible = false;

            RefreshLocalization();
        }

        /// <summary>
        /// CheckOnClick has already toggled the item when this runs, so the property list sent to
        /// the host includes the new state. ApplyProperties also calls this with null arguments.
        /// </summary>
        private void OnCategoryItemClick(object sender, EventArgs e) {
            EventCriteriaControl host = hostControl as EventCriteriaControl;

            if (host != null) {
                host.ApplyProperties(BuildPropertyList());
            }
        }

        /// <summary>
        /// Only setting false has an effect, which is to close the action drop-down. The value is
        /// also sent as ShowAdvancedParams with each reload.
        /// </summary>
        public bool DropDownVisible {
            get => dropDownVisible;
            set {
                dropDownVisible = value;

                if (!value) {
                    buttonAction?.ActionHideDropDown();
                }
            }
        }

        /// <summary>
        /// Every assignment refills the list and selects index 0, even when the value is unchanged.
        /// Once the combo handler is attached, this also raises a reload.
        /// </summary>
        public bool IsFutureMode {
            get => futureMode;
            set {
                futureMode = value;

                FillPeriodItems(null, showAdditionalItems);
            }
        }

        public AdvancedDateTimePicker RangePicker => rangePicker;

        /// <summary>
        /// Saves the selected period index under NewTradeSelector.periodSelIndex and one bool per
        /// menu item keyed by its name. An exception is logged, and whatever was collected so far
        /// is returned.
        /// </summary>
        public ArrayList BuildPropertyList() {
            ArrayList properties = new ArrayList();

            try {
                properties.Add(new DynProperty("NewTradeSelector.periodSelIndex", periodComboBox.SelectedIndex, 0, "property.hidden"));

                if (buttonAction != null) {
                    foreach (ToolStripMenuItem item in buttonAction.DropDownItems.OfType<ToolStripMenuItem>()) {
                        properties.Add(new DynProperty(item.Name, item.Checked, 4, "property.hidden"));
                    }
                }
            } catch (Exception e) {
                Utils.LogException(e);
            }

            return properties;
        }

        /// <summary>
        /// Restores what BuildPropertyList saved. A saved index outside the current list, such as 5
        /// with only 3 entries, is ignored. Setting a valid index raises a reload through
        /// OnPeriodChanged.
        /// </summary>
        public void ApplyProperties(ArrayList properties) {
            try {
                DynProperty property = DynProperty.FindProperty(properties, "NewTradeSelector.periodSelIndex");

                if (property != null) {
                    int selIndex = (int)property.Value;

                    if (selIndex >= 0 && selIndex < periodComboBox.Items.Count) {
                        periodComboBox.SelectedIndex = selIndex;
                    }
                }

                if (buttonAction != null) {
                    foreach (ToolStripMenuItem item in buttonAction.DropDownItems.OfType<ToolStripMenuItem>()) {
                        property = DynProperty.FindProperty(properties, item.Name);

                        if (property != null) {
                            // Values that are not bool are skipped, so the item keeps its current
                            // check state.
                            if (property.Value is bool) {
                                bool val = (bool)property.Value;

                                item.Checked = val;
                            }
                        }
                    }
                }

                // The host gets the category list even when nothing was changed here.
                OnCategoryItemClick(null, null);
            } catch (Exception e) {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// When called off the UI thread, the recomputation is queued with BeginInvoke, so it runs
        /// later and this call returns at once.
        /// </summary>
        public void RefreshSelection() {
            if (periodComboBox.InvokeRequired) {
                periodComboBox.BeginInvoke(new EventHandler(OnPeriodChanged), null, null);

                return;
            }

            OnPeriodChanged(null, null);
        }

        private void OnPeriodChanged(object sender, EventArgs e) {
            // Defaults for every case: end is 23:59:59 today in local time, and start is the
            // current local time.
            DateTime now = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertFromServer(Utils.GetServerTime(), AppContext2.AppContext.CurrentUser().TimeSettings.DCache);
            DateTime end = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
            DateTime start = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertFromServer(Utils.GetServerTime(), AppContext2.AppContext.CurrentUser().TimeSettings.DCache);
            bool range = false;

            Utils.ComboItem item = periodComboBox.SelectedItem as Utils.ComboItem;

            // The previous period lets FutureMode.Range reset the picker only when the user
            // switches to it, not when it is recomputed.
            string previousPeriod = selectedPeriod;
            selectedPeriod = item.value as string;

            switch (selectedPeriod) {
                // Runs from midnight today to 23:59:59 today.
                case "panel.selector.DC.Daily": {
                        start = new DateTime(end.Year, end.Month, end.Day, 0, 0, 0);
                    }
                    break;

                case "panel.selector.DC.24hours": {
                        // The rolling windows count back from the current time but end at the end
                        // of today. For example, 7days at 14:30 on the 10th gives 14:30 on the 3rd
                        // to 23:59:59 on the 10th.
                        start = start.AddDays(-1);
                    }
                    break;

                case "panel.selector.DC.7days": {
                        start = start.AddDays(-7);
                    }
                    break;

                case "panel.selector.DC.30days": {
                        start = start.AddDays(-30);
                    }
                    break;

                case "panel.selector.DC.90days": {
                        start = start.AddDays(-90);
                    }
                    break;

                case "panel.selector.DC.Range": {
                        range = true;

                        start = RangePicker.Value;
                        end = RangePicker.ToValue;

                        // In Short format the picker shows only dates, so the range is widened to
                        // full days.
                        if (RangePicker.Format == DateTimePickerFormat.Short) {
                            start = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                        }

                        if (RangePicker.Format == DateTimePickerFormat.Short) {
                            end = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
                        }
                    }
                    break;

                case "panel.selector.DC.FutureMode.Today": {
                        start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                        end = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                    }
                    break;

                case "panel.selector.DC.FutureMode.Week": {
                        DateTime end1 = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                        // Maps the week so Monday is 0 and Sunday is 6. On a Wednesday (DayOfWeek
                        // 3), dayIndex is 2, so the week runs from Monday 00:00 to the coming
                        // Sunday at 23:59:59.
                        int dayIndex = ((int)now.DayOfWeek + 6) % 7;

                        start = end1.AddDays(-dayIndex);
                        end = now.AddDays(6 - dayIndex);
                        end = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
                    }
                    break;

                case "panel.selector.DC.FutureMode.Month": {
                        start = new DateTime(end.Year, end.Month, 1, 0, 0, 0);
                        // The end is the 1st at 23:59:59, plus one month, minus one day, which is
                        // the last day of this month. For a 30-day month it becomes the 30th at
                        // 23:59:59.
                        DateTime end2 = new DateTime(now.Year, now.Month, 1, 23, 59, 59);

                        end2 = end2.AddMonths(1);
                        end = end2.AddDays(-1);
                    }
                    break;

                case "panel.selector.DC.FutureMode.Range": {
                        range = true;

                        if (previousPeriod != selectedPeriod) {
                            // Entering this mode resets both picker ends to the current time.
                            // Reselecting it keeps the user's range.
                            RangePicker.Value = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertFromServer(Utils.GetServerTime(), AppContext2.AppContext.CurrentUser().TimeSettings.DCache);
                            RangePicker.ToValue = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertFromServer(Utils.GetServerTime(), AppContext2.AppContext.CurrentUser().TimeSettings.DCache);
                        }

                        start = RangePicker.Value;
                        end = RangePicker.ToValue;

                        if (RangePicker.Format == DateTimePickerFormat.Short) {
                            start = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                        }

                        if (RangePicker.Format == DateTimePickerFormat.Short) {
                            end = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
                        }
                    }
                    break;
            }

            // The range panel shows only for the two range modes. Any other key, including
            // FromLogin or a custom entry, keeps the default bounds.
            rangePanel.Visible = range;

            Hashtable properties = new Hashtable();
            EventCriteriaControl host = hostControl as EventCriteriaControl;

            if (host != null) {
                properties = host.GetCriteria();
            }

            // The bounds are converted to server time only after the case logic, so day boundaries
            // follow the user's time zone.
            start = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertToServer(start, AppContext2.AppContext.CurrentUser().TimeSettings.DCache, false);
            end = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertToServer(end, AppContext2.AppContext.CurrentUser().TimeSettings.DCache, false);

            // rangeStart and rangeEnd keep the last range-mode bounds in server time; preset
            // periods leave them unchanged.
            if (range) {
                rangeStart = start;
                rangeEnd = end;
            }

            properties["range_mode"] = range;
            properties["ShowAdvancedParams"] = DropDownVisible;

            // FromLogin appears only through a custom item list; it uses the default bounds and
            // just adds the flag.
            if (selectedPeriod == "panel.selector.DC.FromLogin") {
                properties["fromLogin"] = true;
            }

            ReloadRequested?.Invoke(start, end, properties);
        }

        /// <summary>
        /// Clears and refills the list. Given a list of items, each string is both the value and
        /// its localization key. Otherwise the set depends on future mode, and each extra rolling
        /// window needs both the flag and a key that is not hidden.
        /// </summary>
        public void FillPeriodItems(string[] items = null, bool additionalItemsEnabled = false) {
            periodComboBox.Items.Clear();

            if (items == null) {
                if (!futureMode) {
                    periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.Daily"), "panel.selector.DC.Daily"));

                    if (!Localizer.IsHidden("panel.selector.DC.24hours") && additionalItemsEnabled) {
                        periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.24hours"), "panel.selector.DC.24hours"));
                    }

                    if (!Localizer.IsHidden("panel.selector.DC.7days") && additionalItemsEnabled) {
                        periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.7days"), "panel.selector.DC.7days"));
                    }

                    if (!Localizer.IsHidden("panel.selector.DC.30days") && additionalItemsEnabled) {
                        periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.30days"), "panel.selector.DC.30days"));
                    }

                    if (!Localizer.IsHidden("panel.selector.DC.90days") && additionalItemsEnabled) {
                        periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.90days"), "panel.selector.DC.90days"));
                    }

                    periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.Range"), "panel.selector.DC.Range"));
                } else {
                    periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.FutureMode.Today"), "panel.selector.DC.FutureMode.Today"));
                    periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.FutureMode.Week"), "panel.selector.DC.FutureMode.Week"));
                    periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.FutureMode.Month"), "panel.selector.DC.FutureMode.Month"));
                    periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.selector.DC.FutureMode.Range"), "panel.selector.DC.FutureMode.Range"));
                }
            } else {
                foreach (string item in items) {
                    periodComboBox.Items.Add(new Utils.ComboItem(Localizer.GetString(item), item));
                }
            }

            // Selecting index 0 needs at least one entry, so a non-null items array must not be
            // empty.
            periodComboBox.SelectedIndex = 0;
        }

        public event CriteriaChangedHandler ReloadRequested;

        /// <summary>
        /// Rejects a start later than the end with an error and raises neither event. Otherwise it
        /// sends the range with the host's criteria plus explicit range flags.
        /// </summary>
        private void OnRangeApplied() {
            if (RangePicker.Value > RangePicker.ToValue) {
                AdvancedMessageBox.ShowError(Localizer.GetString("panel.selector.invalidDateTime"), null);

                return;
            }

            if (ReloadRequested != null) {
                Hashtable properties = new Hashtable();

                EventCriteriaControl host = hostControl as EventCriteriaControl;

                if (host != null) {
                    properties = host.GetCriteria();
                }

                properties["fromLogin"] = false;
                properties["range"] = true;
                properties["allowCancel"] = true;
                properties["range_mode"] = true;

                DateTime start = RangePicker.Value;
                DateTime end = RangePicker.ToValue;

                // Seconds are dropped from the start and set to 59 on the end, so the whole end
                // minute is included. For example, 09:15:42 becomes 09:15:00, and an end of
                // 17:40:10 becomes 17:40:59.
                start = new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, 0);
                end = new DateTime(end.Year, end.Month, end.Day, end.Hour, end.Minute, 59);

                // In Short format this whole-day widening overrides the minute rounding above.
                if (RangePicker.Format == DateTimePickerFormat.Short) {
                    start = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                }

                if (RangePicker.Format == DateTimePickerFormat.Short) {
                    end = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
                }

                start = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertToServer(start, AppContext2.AppContext.CurrentUser().TimeSettings.DCache, false);
                end = AppContext2.AppContext.CurrentUser().GetTimeConverter().ConvertToServer(end, AppContext2.AppContext.CurrentUser().TimeSettings.DCache, false);

                rangeStart = start;
                rangeEnd = end;

                ReloadRequested(start, end, properties);
            }

            if (AfterGetRange != null) {
                AfterGetRange();
            }
        }

        /// <summary>
        /// The toggle applies only when the button has no sub-item menu.
        /// </summary>
        private void OnActionButtonClick(object sender, EventArgs e) {
            if (!buttonAction.ShowSubItems) {
                DropDownVisible = !DropDownVisible;
            }
        }

        /// <summary>
        /// Unsubscribes from the host and clears the reference. The action button and its menu stay
        /// in the header.
        /// </summary>
        public void DetachFromHost() {
            if (hostControl != null) {
                EventCriteriaControl host = hostControl as EventCriteriaControl;

                if (host != null) {
                    host.CriteriaChanged -= OnPeriodChanged;
                }

                if (buttonAction != null) {
                    buttonAction.Click -= OnActionButtonClick;
                }

                hostControl = null;
            }
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);

            if (!layoutEnabled) {
                return;
            }

            if (rangePanel != null) {
                // The range panel takes the width left after the combo and an 8-pixel margin.
                // Resizing it triggers OnRangePanelSizeChanged, which picks the picker's size.
                rangePanel.Width = Width - periodComboBox.Width - 8;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the combo, the header panel docked at the top, the range panel, hidden until a
        /// range mode is chosen, and the logo anchored top-right. AttachHost later moves these into
        /// the header.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NewTradeSelector));

            periodComboBox = new AdvancedComboBox();
            rangePanel = new Panel();
            headerPanel = new Panel();
            dowJonesPicture = new PictureBox();
            rangePanel.SuspendLayout();
            headerPanel.SuspendLayout();
            ((ISupportInitialize)dowJonesPicture).BeginInit();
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
            headerPanel.Dock = DockStyle.Top;
            headerPanel.Location = new Point(0, 0);
            headerPanel.Name = "panel1";
            headerPanel.MinimumSize = new System.Drawing.Size(0, 21);
            headerPanel.TabIndex = 10;
            dowJonesPicture.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            dowJonesPicture.Image = (Image)resources.GetObject("dowJonesPicture.Image");
            dowJonesPicture.Location = new Point(810, 3);
            dowJonesPicture.Name = "dowJonesPicture";
            dowJonesPicture.Size = new Size(87, 20);
            dowJonesPicture.SizeMode = PictureBoxSizeMode.AutoSize;
            dowJonesPicture.TabIndex = 12;
            dowJonesPicture.TabStop = false;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(headerPanel);
            Name = "NewTradeSelector";
            Size = new Size(900, 301);
            rangePanel.ResumeLayout(false);
            headerPanel.ResumeLayout(false);
            headerPanel.PerformLayout();
            ((ISupportInitialize)dowJonesPicture).EndInit();
            ResumeLayout(false);
        }
    }
}
