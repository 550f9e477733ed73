/*
 * Shows a single popup form that lists instrument alerts in a table, one row per alert, with icon
 * cells to start or stop, edit and remove each alert, and a button to add one. The constructor
 * first builds rows from the manager's current alerts, then listens for created, deleted and
 * modified events. Handlers called off the UI thread re-post themselves with BeginInvoke. OnClosed
 * detaches those handlers and clears the static instance, so the next Show builds a fresh form.
 * The form closes when it loses focus, unless the alert editor is open or closeOnDeactivate has
 * been cleared around a dialog it opened; the static Subscribe path shows popups and queues sounds
 * for executed alerts whether or not the form exists.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using System.ComponentModel;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.Alerts;
using AccountPerformance;
using App.Binding;
using App.Grid;
using App.Sounds;
using App.Trading.Ui;
using AppPaths;
using BrokerModels;
using ControlLayout;
using Forms2;
using GridCellEditors;
using MenuControls;
using OrderSupport;
using OrderRequest = OrderTypes.OrderConfirmation;
using TerminalLogic;
using TerminalUi;

namespace App.Alerts
{
    // The theme's image modes under the name the table's icons ask for them.
    using IconKind = AlertIconKinds;
    // The alerts list's manager is the alert manager (its list names: GetInstance, ActiveAlerts, OnAlert ...).
    using AlertsManager = global::AlertManagement.AlertManager;
    // The header's context menu is the program's menu strip (the chart tools' ChartActionToolStrip, a ContextMenuStrip).
    using AdvancedContextMenu = global::ChartTools.ChartActionToolStrip;

    using GridRow = QuickTableControls.TableRow;
    using QuickTable = QuickTableControls.QuickTable;
    public partial class AlertsManagerScreen : AdvancedForm
    {
        private IContainer components;
        private AdvancedButton addAlertButton;
        /// <summary>
        /// Built once when the type is first used and shared by every instance of the screen.
        /// </summary>
        public static readonly SavedOrderController defaultOrderDialog = new SavedOrderController(global::Charting.AppContext.Instance) { AllowCreate = true, ReadOnlyMode = true, LocalizationKey = "panel.newOrderEntry.placeOrderButtonDialogMode" };
        /// <summary>
        /// The one live form, or null; Show sets it and OnClosed clears it.
        /// </summary>
        static AlertsManagerScreen instance;
        /// <summary>
        /// Guards Subscribe so the executed-alert handler is attached at most once per process.
        /// </summary>
        static bool subscribed = false;

        /// <summary>
        /// True only while a form exists and is visible; a created but hidden form counts as
        /// closed.
        /// </summary>
        public static bool IsOpen { get { return instance != null && instance.Visible; } }
        /// <summary>
        /// The order matters: InitializeComponent creates quickTable and addAlertButton, which
        /// ThemeChanged and ApplyLocalization style. InitializeTable must define the columns before
        /// any alert row is added.
        /// </summary>
        AlertsManagerScreen()
        {
            removeAlertMessage = String.Empty;
            screenTitle = String.Empty;
            closeOnDeactivate = true;
            // Created before InitializeComponent because ApplyLocalization sets its text and
            // InitializeTable wires its click and puts it in the header menu.
            columnsManagerMenuItem = new ToolStripMenuItem();
            InitializeComponent();
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            AllowCloseButton = false;
            AllowMove = false;
            ShowInTaskbar = false;
            isDrawCaptionSeparator = true;
            ThemeChanged();
            ApplyLocalization();
            InitializeTable();
            // Existing alerts are loaded before the events are hooked, and each added row rewrites
            // the title count.
            foreach (InstrumentAlert item in AlertsManager.Instance.Alerts)
            {
                HandleAlertAdded(item);
            }
            AlertsManager.Instance.AlertCreated += HandleAlertAdded;
            AlertsManager.Instance.AlertDeleted += HandleAlertRemoved;
            AlertsManager.Instance.AlertModified += HandleAlertUpdated;
        }

        string removeAlertMessage;
        string screenTitle;
        /// <summary>
        /// While false, losing focus does not close the form; handlers clear it around dialogs that
        /// take focus from this form.
        /// </summary>
        bool closeOnDeactivate;

        /// <summary>
        /// Works as a toggle: when a form is already open, a call closes it and returns without
        /// opening a new one, so the next call opens it again at the given location.
        /// </summary>
        public static void Show(Point location, System.Windows.Forms.Form owner)
        {
            if (instance != null)
            {
                instance.Close();
                instance = null;
            }
            else
            {
                instance = new AlertsManagerScreen() { StartPosition = FormStartPosition.Manual, Location = location };
                instance.Show(owner);
            }
        }
        private readonly ToolStripMenuItem columnsManagerMenuItem;
        /// <summary>
        /// Reads the active theme on each call; the bell image fills all five image slots, and the
        /// hover brush is passed twice. Row icon styles are set separately in UpdateRowImages.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            quickTable.AlternateRowBackColor = ThemeManager.GetInstance().ActiveTheme.Colors.TableAlternativeBackgroundColor;
            quickTable.ShowHorizontalGridLines = false;
            Image img_add = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.bell.png", false);
            addAlertButton.ApplyImages(img_add, img_add, img_add, img_add, img_add, null, false);
            addAlertButton.ApplyCustomBackgroundStyle(BrushFactory.CreateSolidBrush(ThemeManager.GetInstance().ActiveTheme.Colors.Button_Standard_BackgroundDefaultColor), BrushFactory.CreateSolidBrush(ThemeManager.GetInstance().ActiveTheme.Colors.Button_Standard_BackgroundHoverColor), BrushFactory.CreateSolidBrush(ThemeManager.GetInstance().ActiveTheme.Colors.Button_Standard_BackgroundDisabledColor), BrushFactory.CreateSolidBrush(ThemeManager.GetInstance().ActiveTheme.Colors.Button_Standard_BackgroundPressedColor), BrushFactory.CreateSolidBrush(ThemeManager.GetInstance().ActiveTheme.Colors.Button_Standard_BackgroundHoverColor));
            addAlertButton.BackColor = Color.Transparent;
        }

        /// <summary>
        /// The title starts at "(0)"; screenTitle is kept so the add and remove handlers can
        /// rebuild it with the current row count.
        /// </summary>
        void ApplyLocalization()
        {
            addAlertButton.Text = global::Charting.Localization2.Translate("screen.Alerts.AddAlert");
            addAlertButton.Tooltip = global::Charting.Localization2.Translate("screen.Alerts.AddAlert.Tooltip");
            removeAlertMessage = global::Charting.Localization2.Translate("screen.Alerts.RemoveAlertMessage");
            screenTitle = global::Charting.Localization2.Translate("screen.Alerts");
            Text = screenTitle + " (0)";
            columnsManagerMenuItem.Text = global::Charting.Localization2.Translate("panel.menu.ColumnsManager");
        }
        /// <summary>
        /// Closes the form when focus leaves it, except while the alert editor (AlertScreen) is
        /// open or a handler has cleared closeOnDeactivate.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (!AlertScreen.IsOpen && closeOnDeactivate)
            {
                Close();
            }
        }
        /// <summary>
        /// The alert manager is a long-lived instance, so without these removals it would keep
        /// calling handlers on a closed form. Clearing instance last makes IsOpen false and lets
        /// Show create a new form.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            AlertsManager.Instance.AlertCreated -= HandleAlertAdded;
            AlertsManager.Instance.AlertDeleted -= HandleAlertRemoved;
            AlertsManager.Instance.AlertModified -= HandleAlertUpdated;
            quickTable.RowSelected -= HandleTableRowSelected;
            columnsManagerMenuItem.Click -= HandleColumnsManagerClick;
            addAlertButton.Click -= HandleAddAlertClick;
            base.OnClosed(e);

            instance = null;
        }

        /// <summary>
        /// While the alert editor is open, message 33 is not passed on; the form activates itself
        /// and returns instead.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (AlertScreen.IsOpen)
            {
                if (m.Msg == 33)
                {
                    Activate();
                    return;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Columns come from a placeholder row with no alert and no settings. Columns 2, 3 and 4
        /// hold only icons, so their headers are blank.
        /// </summary>
        void InitializeTable()
        {
            quickTable.InitColumns(new InstrumentAlertRow(null, null), null);
            quickTable.columns[2].HeaderText = quickTable.columns[3].HeaderText = quickTable.columns[4].HeaderText = string.Empty;

            quickTable.RowSelected += HandleTableRowSelected;
            columnsManagerMenuItem.Click += this.HandleColumnsManagerClick;
            quickTable.HeaderMenu = new AdvancedContextMenu();
            quickTable.HeaderMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            quickTable.HeaderMenu.Items.Add(columnsManagerMenuItem);
        }

        /// <summary>
        /// Sets a style on every column of the row: columns 2 to 4 get an image editor and no cell
        /// background, and every other column gets a null style with the background drawn. For
        /// example, a Waiting alert shows the stop icon and stop tooltip in column 2, while any
        /// other state shows start.
        /// </summary>
        void UpdateRowImages(GridRow row)
        {
            if (row != null)
            {
                InstrumentAlertRow alert = row.Item as InstrumentAlertRow;
                if (alert != null)
                {
                    Theme theme = ThemeManager.GetInstance().ActiveTheme;
                        for (int j = 0; j < quickTable.columns.Count; j++)
                        {
                            CellEditorFactory img = null;
                            bool withoutBackground = false;
                            switch (j)
                            {
                                case 2:
                                    img = new CellEditorFactory();
                                    img.EditorKind = 174;
                                    withoutBackground = true;
                                    if (alert.Alert.State == AlertState.Waiting)
                                    {
                                        img.ImageNormal = theme.GetBitmap("common_icons.16x16_icon_stop_default.png", IconKind.PreserveImgWidth);
                                        img.ImageHover = theme.GetBitmap("common_icons.16x16_icon_stop_hover.png", IconKind.PreserveImgWidth);
                                        row.Cells[j, true].TooltipText = global::Charting.Localization2.Translate("screen.Alerts.AfterExecute.Stop");
                                    }
                                    else
                                    {
                                        img.ImageNormal = theme.GetBitmap("common_icons.16x16_icon_start_default.png", false);
                                        img.ImageHover = theme.GetBitmap("common_icons.16x16_icon_start_hover.png", false);
                                        row.Cells[j, true].TooltipText = global::Charting.Localization2.Translate("screen.Alerts.Action.Start");
                                    }
                                    break;

                                case 3:
                                    img = new CellEditorFactory();
                                    img.EditorKind = 174;
                                    img.ImageNormal = theme.GetBitmap("common_icons.16x16_icon_edit_default.png", IconKind.PreserveImgWidth);
                                    img.ImageHover = theme.GetBitmap("common_icons.16x16_icon_edit_hover.png", IconKind.PreserveImgWidth);
                                    withoutBackground = true;
                                    row.Cells[j, true].TooltipText = global::Charting.Localization2.Translate("screen.Alerts.Action.Edit");
                                    break;

                                case 4:
                                    img = new CellEditorFactory();
                                    img.EditorKind = 174;
                                    withoutBackground = true;
                                    img.ImageNormal = theme.GetBitmap("common_icons.16x16_icon_remove_default.png", IconKind.PreserveImgWidth);
                                    img.ImageHover = theme.GetBitmap("common_icons.16x16_icon_remove_hover.png", IconKind.PreserveImgWidth);
                                    row.Cells[j, true].TooltipText = global::Charting.Localization2.Translate("screen.Alerts.AfterExecute.Remove");
                                    break;
                            }

                            row.Cells[j, true].Style = img;
                            row.Cells[j, true].DrawBackground = !withoutBackground;
                        }
                }
            }
        }

        /// <summary>
        /// index is the clicked column. Column 2 sends Stop to a Waiting alert and Start otherwise,
        /// then swaps the icon on the cell's existing style at once instead of waiting for the
        /// change event. Column 3 opens the editor on this alert, and column 4 deletes it. A
        /// repaint is requested even when the item is not an alert row.
        /// </summary>
        void HandleTableRowSelected(ITableItem item, int index)
        {
            InstrumentAlertRow alert = item as InstrumentAlertRow;
            if (alert != null)
            {
                switch (index)
                {
                    case 2:
                        var img = alert.Row.Cells[2, true].Style;
                        if (alert.Alert.State == AlertState.Waiting)
                        {
                            AlertsManager.Instance.SendCommand(alert.AlertId, AlertCommand.Stop);
                            img.Image = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.16x16_icon_start_default.png", false);
                            img.HoverImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.16x16_icon_start_hover.png", false);
                        }
                        else
                        {
                            AlertsManager.Instance.SendCommand(alert.AlertId, AlertCommand.Start);
                            img.Image = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.16x16_icon_stop_default.png", false);
                            img.HoverImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.16x16_icon_stop_hover.png", false);
                        }
                        alert.Row.RefreshColumns(alert);
                        break;

                    case 3:
                        AlertScreen.ShowAlert(true, false, alert.Alert, this);
                        break;
                    case 4:

                        // The confirmation box takes focus, and without this the deactivation
                        // would close the form under it.
                        closeOnDeactivate = false;
                        // When confirmations are turned off the delete is sent without asking;
                        // otherwise only OK deletes. The row itself goes away through
                        // HandleAlertRemoved.
                        if (!Utils.isShowConfirms || OrderEntry2.AdvancedMessageBox.ShowWithFocus(removeAlertMessage, global::Charting.Localization2.Translate("screen.Alerts.Alert"), MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.Question) == DialogResult.OK)
                        {
                            AlertsManager.Instance.SendCommand(alert.AlertId, AlertCommand.Delete);
                        }
                        closeOnDeactivate = true;
                    break;
                }
            }
            quickTable.RequestRepaint();
        }

        /// <summary>
        /// Opens the editor on a new default alert; its row is added by HandleAlertAdded when the
        /// manager raises AlertCreated.
        /// </summary>
        void HandleAddAlertClick(object sender, EventArgs e)
        {
            AlertScreen.ShowAlert(false, false, AlertsManager.Instance.CreateDefaultAlert(), this);
        }

        /// <summary>
        /// Opens the properties form for the manager's default alert settings at this form's
        /// location, with focus-close turned off while it is shown. Labels take half the form width
        /// less 20, so a form 400 pixels wide gives labels 180 pixels wide; the height is fixed at
        /// 456.
        /// </summary>
        void HandleColumnsManagerClick(object sender, EventArgs e)
        {
            closeOnDeactivate = false;
            LabelLayoutSettings labelSettings = LabelLayoutSettings.Default;
            labelSettings.IsRequired = true;
            labelSettings.DefaultWidth = this.Width / 2 - 20;
            ButtonBarInfo info = new ButtonBarInfo(AlertsManager.Instance.DefaultSettings.Properties, AlertsManager.Instance.DefaultSettings, FormMode.Default);
            info.HeaderText = screenTitle;
            info.ShowFooter = true;
            info.PreferredSize = new Size(this.Width, 456);
            info.LabelSettings = labelSettings;
            PropertiesForm.ShowAtLocation(info, this, this.Location, true);
            closeOnDeactivate = true;
        }

        /// <summary>
        /// Ignores a null alert or one with no instrument. When called off the UI thread it
        /// re-posts itself with BeginInvoke and returns, and the copy on the UI thread does the
        /// work. The title count then comes from the table's row count.
        /// </summary>
        void HandleAlertAdded(InstrumentAlert alert)
        {
            if (alert?.Instrument == null)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<InstrumentAlert>(HandleAlertAdded), alert);
                return;
            }

            InstrumentAlertRow trigger = new InstrumentAlertRow(alert, global::Charting.AppContext.Instance.GetSettings());
            GridRow row = quickTable.GetOrCreateRow(trigger);
            UpdateRowImages(row);
            quickTable.RequestRepaint();
            Text = string.Format("{0} ({1})", screenTitle, quickTable.Rows.Count);
            Refresh();
        }

        /// <summary>
        /// Finds the row by reference equality with the alert and stops at the first match.
        /// Stopping also keeps the loop from going on over the rows it has just changed.
        /// </summary>
        void HandleAlertRemoved(InstrumentAlert alert)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<InstrumentAlert>(HandleAlertRemoved), alert);
                return;
            }

            foreach (GridRow item in quickTable.Rows)
            {
                InstrumentAlertRow trigger = item.Item as InstrumentAlertRow;
                if (trigger != null && trigger.Alert == alert)
                {
                    quickTable.RemoveRow(trigger.ItemId);
                    Text = string.Format("{0} ({1})", screenTitle, quickTable.Rows.Count);
                    Refresh();
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the icon styles so a state change made outside this form swaps the start and
        /// stop icon too, then refreshes the cell values of the matching row.
        /// </summary>
        void HandleAlertUpdated(InstrumentAlert alert)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<InstrumentAlert>(HandleAlertUpdated), alert);
                return;
            }

            foreach (GridRow item in quickTable.Rows)
            {
                InstrumentAlertRow trigger = item.Item as InstrumentAlertRow;
                if (trigger != null && trigger.Alert == alert)
                {
                    UpdateRowImages(item);
                    item.RefreshColumns(item.Item);
                    quickTable.RequestRepaint();
                    break;
                }
            }
        }


        /// <summary>
        /// Static and safe to call more than once; it works without the form being open.
        /// </summary>
        public static void Subscribe()
        {
            if (!subscribed)
            {
                AlertsManager.Instance.AlertExecuted += HandleAlertImportance;
                subscribed = true;
            }
        }
        /// <summary>
        /// Importance picks the icon and sound: High and Low map to their own, and any other value
        /// falls back to Medium. A popup shows only when the Popup flag is set. With a basket order
        /// it is the order confirmation dialog with an "order sent" line; without one, it appears
        /// only for the Notify action. The sound depends only on the Sound flag, so both, one or
        /// neither may happen.
        /// </summary>
        static void HandleAlertImportance(InstrumentAlert alert)
        {
            if (alert == null)
                return;
            AdvancedMessageBoxIcon icon;
            string soundId;
            switch (alert.Settings.Importance)
            {
                case AlertImportance.High:
                    icon = AdvancedMessageBoxIcon.AlertHigh;
                    soundId = "sound.alertHigh";
                    break;
                case AlertImportance.Low:
                    icon = AdvancedMessageBoxIcon.AlertLow;
                    soundId = "sound.alertLow";
                    break;
                default:
                    icon = AdvancedMessageBoxIcon.AlertMedium;
                    soundId = "sound.alertMedium";
                    break;
            }

            if (alert.Settings.Notifications.HasFlag(AlertNotification.Popup))
            {
                string text = alert.MessageText;
                string caption = global::Charting.Localization2.Translate("screen.Alerts.Alert");
                OrderRequest request = SavedOrderController.BuildOrderRequest(alert.BasketOrder);
                if (alert.BasketOrder != null)
                {
                    bool dontAskAgain = false;
                    string orderSend = text + "\n" + global::Charting.Localization2.Translate("screen.Alerts.Notification.TheOrderHasBeenSend");
                    OrderConfirmationDialog.Show(request.ToOrder(), orderSend, caption, OrderDialogResult.Yes, ref dontAskAgain,
                    null, null, true, "", icon);

                }
                else
                {
                    if (alert.Action == AlertAction.Notify)
                    {
                        OrderEntry2.AdvancedMessageBox.ShowWithFocus(text, caption, MessageBoxButtons.OK, icon);
                    }
                }
            }

            if (alert.Settings.Notifications.HasFlag(AlertNotification.Sound))
            {
                SoundManager.QueueSound(soundId);
            }
        }

        /// <summary>
        /// components is disposed only when disposing from code and after it has been assigned;
        /// base disposal always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The table is added before the bottom panel, so docking places the 57-pixel panel at the
        /// bottom first and the table fills what is left. With the panel padding of 16 top and 14
        /// bottom, the filled add button is 27 pixels high.
        /// </summary>
        void InitializeComponent()
        {
            this.bottomPanel = new AdvancedControls.AdvancedPanel();
            this.quickTable = new QuickTable();
            this.addAlertButton = new AdvancedButton();
            this.quickTable.SuspendLayout();
            this.addAlertButton.SuspendLayout();
            SuspendLayout();           
            // 
            // quickTable
            // 
            this.quickTable.Name = "quickTable";
            this.quickTable.Dock = DockStyle.Fill;
            this.quickTable.TabIndex = 0;
            this.quickTable.AllowSorting = false;
            this.quickTable.AllowMultiSelect = false;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.addAlertButton);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Height = 57;
            this.bottomPanel.TabIndex = 1;
            this.bottomPanel.Padding = new global::System.Windows.Forms.Padding(8, 16, 8, 14);
            // 
            // addAlertButton
            // 
            this.addAlertButton.Name = "addAlertButton";
            this.addAlertButton.Dock = DockStyle.Fill;
            this.addAlertButton.TabIndex = 3;
            this.addAlertButton.Click += new global::System.EventHandler(this.HandleAddAlertClick);
            // 
            // AlertsManagerScreen
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new Size(390, 542);
            this.SetPadding(new Padding(8, this.Padding.Top, 8, this.Padding.Bottom));
            this.Controls.Add(this.quickTable);
            this.Controls.Add(this.bottomPanel);
            this.Name = "AlertsManagerScreen";
            this.Text = "AlertsManagerScreen";
            this.addAlertButton.ResumeLayout();
            this.quickTable.ResumeLayout();
            this.ResumeLayout(false);

        }
    }
}
