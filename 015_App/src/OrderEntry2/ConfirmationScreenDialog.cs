/*
 * Builds several WinForms parts of the order entry screens: a modal order confirmation dialog, a
 * base class for a multi-select drop-down button, a leverage picker, and a set of header and
 * toolbar buttons that pick themed images and translated text. The confirmation dialog lays out
 * one name/value label row for each non-empty parameter and can append a wrapped commission note.
 * It then fills in values and warnings from a provider that runs on a worker thread. Its static
 * ShowConfirmation entry point moves onto a UI control's thread when needed, shows the dialog, and
 * returns the checkbox state through a ref parameter. Each button calls ThemeChanged and Localize
 * from its constructor, so its images and text are set before it is first shown.
 */
using __nea952cebd9d84b68f296905b;
using Alerts;
using Bindings2;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.orderConfirmation;
using static com.TalnoNor.Trading.util.Utils;
using Controls2;
using Core2;
using EnumHelper;
using Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LorbeVik.Cache.Orders;

namespace OrderEntry2
{
    [ScreenName("ConfirmationScreen")]
    public partial class ConfirmationDialog<T> : AdvancedMessageBox, IThemeable where T : Enum
    {
        /// <summary>
        /// Returns the provider captured in the constructor. GetOrderParameters invokes it, and
        /// LoadParametersAsync is started only when it is non-null.
        /// </summary>
        public Func<SortedDictionary<OrderConfirmationParameter, string>> OrderParameters
        {
            get
            {
                return orderParameters;
            }
        }

        /// <summary>
        /// Height reserved on top of the base layout. When the parameter panel exists, this is the
        /// base amount plus the panel height, which grows as CreateParameterPanel and
        /// AddCommissionInfo add content.
        /// </summary>
        protected override int AdditionalHeight
        {
            get
            {
                int num = base.AdditionalHeight;
                int? num2 = ((Control)parameterPanel)?.Height;
                return num + num2 ?? 0;
            }
        }

        public string CommissionInfo
        {
            get
            {
                return commissionInfo;
            }
            set
            {
                // The value is stored even when it is empty, but only a non-empty value adds a
                // label. Each such assignment appends another label below the existing panel
                // content, so ShowConfirmation sets it once.
                commissionInfo = value;
                if (!string.IsNullOrEmpty(commissionInfo))
                {
                    AddCommissionInfo(commissionInfo);
                }
            }
        }

        /// <summary>
        /// Fixes the form width at 372 by setting both the minimum and maximum size. Places the OK
        /// and Cancel buttons, each 98 wide, starting at x=156 with a 4-pixel gap. Then builds the
        /// parameter rows from the static list before the provider can overwrite their values.
        /// </summary>
        public ConfirmationDialog(ConfirmationParams<T> confirmationParams, string message, string caption, MessageBoxButtons buttons)
            : base(message, caption, buttons)
        {
            isDrawCaptionSeparator = true;
            bottomPanel.Height = 62;
            Size minimumSize = MinimumSize;
            Size maximumSize = MaximumSize;
            minimumSize.Width = (maximumSize.Width = 372);
            MinimumSize = minimumSize;
            MaximumSize = maximumSize;
            ((Control)_okButton).Bounds = new Rectangle(156, ((Control)_okButton).Location.Y + 2, 98, ((Control)_okButton).Height);
            ((Control)_cancelButton).Bounds = new Rectangle(((Control)_okButton).Right + 4, ((Control)_cancelButton).Location.Y + 2, 98, ((Control)_cancelButton).Height);
            // The rows must exist before loading starts, because the loader finds value labels by
            // name and drops any value that has no matching label.
            CreateParameterPanel(confirmationParams.GetConfirmationParamsList());
            orderParameters = confirmationParams.GetConfirmationProvider();
            if (OrderParameters != null)
            {
                // This call is not awaited. The constructor returns at once, and the continuation
                // is posted back to the creating thread. It normally runs once ShowDialog pumps
                // messages, which is after ShowConfirmation has already assigned Warnings and
                // CommissionInfo.
                LoadParametersAsync();
            }
        }

        /// <summary>
        /// Calls the provider on a thread-pool thread so a slow lookup does not block the dialog,
        /// then applies each entry after resuming. Warnings entries are merged into the Warnings
        /// text, and every other key updates the value label whose name is the key followed by
        /// Value.
        /// </summary>
        private async Task LoadParametersAsync()
        {
            SortedDictionary<OrderConfirmationParameter, string> parameters = await Task.Run(() => GetOrderParameters());
            foreach (KeyValuePair<OrderConfirmationParameter, string> updateResult in parameters)
            {
                if (updateResult.Key == OrderConfirmationParameter.Warnings)
                {
                    // Merging rule: an empty Warnings takes the new text as it is; otherwise only
                    // non-blank text is appended on a new line. For example, Warnings "A" plus "B"
                    // gives "A", newline, "B", while "A" plus " " stays "A".
                    string warning = updateResult.Value;
                    if (string.IsNullOrEmpty(Warnings))
                    {
                        Warnings = warning;
                    }
                    else if (!string.IsNullOrWhiteSpace(warning))
                    {
                        Warnings = Warnings + Environment.NewLine + warning;
                    }
                }
                else
                {
                    // The name is built from the OrderConfirmationParameter key's text, so it
                    // matches only labels created for a T member with the same name. Parameters
                    // whose initial value was empty have no label, and their loaded value is
                    // ignored.
                    AdvancedLabel valueLabel = valueLabels.Find((AdvancedLabel lbl) => ((Control)lbl).Name == $"{updateResult.Key}Value");
                    if (valueLabel != null)
                    {
                        ((Control)valueLabel).Text = updateResult.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a panel docked at the top and adds one row for each entry with a non-empty
        /// value, in the SortedDictionary's key order. Each row is a name label at x=16, 132 wide,
        /// showing the translated description plus a colon, and a value label 8 pixels to its
        /// right, 200 wide. Both labels are 15 high and show an ellipsis on overflow.
        /// </summary>
        private void CreateParameterPanel(SortedDictionary<T, string> confirmationParamsList)
        {
            parameterPanel = new AdvancedControls.AdvancedPanel
            {
                Dock = DockStyle.Top
            };
            base.Controls.Add(parameterPanel);
            Font font = AppContext2.Instance.GetFonts().GetDefaultFont();
            // Running y position: the first row is at 22 and each row is 34 below the previous
            // one. With two rows the loop ends at 90 and the panel height becomes 91; with no rows
            // it becomes 23.
            int num = 22;
            foreach (KeyValuePair<T, string> confirmationParamsList2 in confirmationParamsList)
            {
                if (!string.IsNullOrEmpty(confirmationParamsList2.Value))
                {
                    AdvancedLabel advancedLabel = new AdvancedLabel
                    {
                        Name = confirmationParamsList2.Key.ToString(),
                        AutoSize = false,
                        AutoEllipsis = true,
                        Bounds = new Rectangle(16, num, 132, 15),
                        Font = font,
                        Text = Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription<T>(confirmationParamsList2.Key)) + ":"
                    };
                    AdvancedLabel advancedLabel2 = new AdvancedLabel
                    {
                        Name = $"{confirmationParamsList2.Key}Value",
                        AutoSize = false,
                        AutoEllipsis = true,
                        Bounds = new Rectangle(advancedLabel.Right + 8, num, 200, 15),
                        Font = font,
                        Text = confirmationParamsList2.Value
                    };
                    // The labels are kept in lists so ThemeChanged can recolor them and
                    // LoadParametersAsync can find value labels by name.
                    nameLabels.Add(advancedLabel);
                    valueLabels.Add(advancedLabel2);
                    ((Control)parameterPanel).Controls.Add(advancedLabel);
                    ((Control)parameterPanel).Controls.Add(advancedLabel2);
                    num += 34;
                }
            }
            num++;
            ((Control)parameterPanel).Height = num;
        }

        /// <summary>
        /// Appends a wrapped label below the current panel content. The label spans the panel width
        /// minus 32 (16 on each side), its height comes from measuring the text wrapped to that
        /// width, and the panel then grows to the label's bottom plus 19.
        /// </summary>
        private void AddCommissionInfo(string commissionInfo)
        {
            AdvancedLabel advancedLabel = new AdvancedLabel();
            ((Control)advancedLabel).Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            ((Control)advancedLabel).Name = "commissionInfoLabel";
            ((Control)advancedLabel).AutoSize = false;
            advancedLabel.TextAlign = ContentAlignment.MiddleLeft;
            ((Control)advancedLabel).Text = commissionInfo;
            ((Control)parameterPanel).Controls.Add((Control)advancedLabel);
            using Graphics graphics = ((Control)advancedLabel).CreateGraphics();
            int width = ((Control)parameterPanel).Width - 32;
            int height = graphics.MeasureString(commissionInfo, ((Control)advancedLabel).Font, width).ToSize().Height;
            Point point = new Point(16, ((Control)parameterPanel).Bottom);
            ((Control)advancedLabel).Bounds = new Rectangle(point.X, point.Y, width, height);
            ((Control)parameterPanel).Height = ((Control)advancedLabel).Bottom + 19;
        }

        /// <summary>
        /// Reapplies theme colors: clears the caption panel colors, sets the parameter panel
        /// border, and gives name and value labels their separate foreground colors. The commission
        /// label is in neither list, so it is not recolored here.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            com.TalnoNor.Trading.ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
            if (captionPanel != null)
            {
                captionPanel.SetColors(Color.Empty, Color.Empty);
            }
            if (parameterPanel != null)
            {
                parameterPanel.Border.SetColor(colors.Window_DarkBorderColor);
            }
            foreach (AdvancedLabel item in nameLabels)
            {
                item.CustomForeColor = colors.TableVerticalNameForegroundColor;
            }
            foreach (AdvancedLabel item2 in valueLabels)
            {
                item2.CustomForeColor = colors.TableVerticalValueForegroundColor;
            }
        }

        /// <summary>
        /// Shows the dialog modally and returns the pressed button. showNextParam is both input and
        /// output: false hides and unchecks the show-next-time checkbox, and on return it holds the
        /// checkbox state read from ShowNextChecked.
        /// </summary>
        public static DialogResult ShowConfirmation(ConfirmationParams<T> confirmParams, string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, IWin32Window parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true, string warnings = "", AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Warning, string commissionInfo = "")
        {
            // When the caller is off the UI thread, the work is marshalled synchronously with
            // Invoke. The ref parameter is copied into a local because C# does not allow ref
            // parameters inside anonymous methods, and the result is copied back after Invoke
            // returns.
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                bool showNext = showNextParam;
                DialogResult result = DialogResult.None;
                ComboBoxHelper.UiThreadControl.Invoke((Action)delegate
                {
                    var (result2, flag) = ShowCore(confirmParams, message, caption, buttons, showNext, parentForm, additionalErrorStrings, defCheckBoxState, warnings, icon, commissionInfo);
                    DialogResult val = result2;
                    showNext = flag;
                    result = val;
                });
                showNextParam = showNext;
                return result;
            }
            DialogResult result3;
            // This inline path repeats the same steps as ShowCore, so a change to one must also be
            // made in the other.
            using (ConfirmationDialog<T> dialog = new ConfirmationDialog<T>(confirmParams, message, caption, buttons))
            {
                dialog.Icon = icon;
                ((CheckBox)dialog._showNextTimeCheckBox).Checked = defCheckBoxState;
                dialog.CommissionInfo = commissionInfo;
                dialog.AdditionalErrors = additionalErrorStrings;
                dialog.Warnings = warnings;
                // For a Yes/No dialog that carries additional errors, the second button becomes
                // the default.
                if (buttons == MessageBoxButtons.YesNo && !string.IsNullOrEmpty(additionalErrorStrings))
                {
                    dialog.defaultButton = MessageBoxOptions.Button2;
                }
                if (!showNextParam)
                {
                    ((Control)dialog._showNextTimeCheckBox).Visible = false;
                    ((CheckBox)dialog._showNextTimeCheckBox).Checked = false;
                }
                dialog.ShowInTaskbar = true;
                // Called explicitly so the labels created in the constructor get their colors
                // before the form is shown.
                dialog.ThemeChanged();
                result3 = dialog.ShowDialog(parentForm);
                // Read while the dialog is still undisposed, before the using block ends.
                showNextParam = dialog.ShowNextChecked;
            }
            return result3;
        }

        /// <summary>
        /// Runs the same construction and display sequence as the direct path of ShowConfirmation.
        /// It takes showNextParam by value and returns the button result and checkbox state as a
        /// tuple, so it can be called from the Invoke delegate.
        /// </summary>
        private static (DialogResult, bool) ShowCore(ConfirmationParams<T> confirmParams, string message, string caption, MessageBoxButtons buttons, bool showNextParam, IWin32Window parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true, string warnings = "", AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Warning, string commissionInfo = "")
        {
            DialogResult item;
            bool item2;
            using (ConfirmationDialog<T> dialog = new ConfirmationDialog<T>(confirmParams, message, caption, buttons))
            {
                dialog.Icon = icon;
                ((CheckBox)dialog._showNextTimeCheckBox).Checked = defCheckBoxState;
                dialog.CommissionInfo = commissionInfo;
                dialog.AdditionalErrors = additionalErrorStrings;
                dialog.Warnings = warnings;
                if (buttons == MessageBoxButtons.YesNo && !string.IsNullOrEmpty(additionalErrorStrings))
                {
                    dialog.defaultButton = MessageBoxOptions.Button2;
                }
                if (!showNextParam)
                {
                    ((Control)dialog._showNextTimeCheckBox).Visible = false;
                    ((CheckBox)dialog._showNextTimeCheckBox).Checked = false;
                }
                dialog.ShowInTaskbar = true;
                dialog.ThemeChanged();
                item = dialog.ShowDialog(parentForm);
                item2 = dialog.ShowNextChecked;
            }
            return (item, item2);
        }

        /// <summary>
        /// Returns null when no provider is set; the constructor starts loading only when a
        /// provider is present.
        /// </summary>
        private SortedDictionary<OrderConfirmationParameter, string> GetOrderParameters()
        {
            return OrderParameters?.Invoke();
        }
    }
    public abstract partial class SelectionDropDownControl : Control, CellBase
    {
        public string Guid
        {
            get
            {
                return guidValue;
            }
            private set
            {
                guidValue = value;
            }
        }

        public bool ShowSelectAll
        {
            get
            {
                return showSelectAll;
            }
            set
            {
                showSelectAll = value;
            }
        }

        public event EventHandler ValueSelectionChanged;

        public string AllItemsText
        {
            get
            {
                return allItemsText;
            }
            set
            {
                allItemsText = value;
            }
        }

        public string NoItemsText
        {
            get
            {
                return noItemsText;
            }
            set
            {
                noItemsText = value;
            }
        }

        public string ItemsCheckedText
        {
            get
            {
                return itemsCheckedText;
            }
            set
            {
                itemsCheckedText = value;
            }
        }

        /// <summary>
        /// Defaults to multi-select with a select-all option and English fallback texts, and
        /// assigns an id from GuidFactory. Fills the control with a single button that expands its
        /// sub-items on click, and routes that button's Click to OnMainButtonClick.
        /// </summary>
        public SelectionDropDownControl()
        {
            multiSelect = true;
            showSelectAll = true;
            allItemsText = "All";
            noItemsText = "None";
            itemsCheckedText = "Items Checked";
            Guid = GuidFactory.NewGuid();
            Padding = new Padding(0);
            mainButton = new AdvancedButton();
            ((Control)mainButton).Dock = DockStyle.Fill;
            ((Control)mainButton).AllowDrop = true;
            mainButton.AutoExpandOnClick = true;
            mainButton.ShowSubItems = true;
            // The style table (016 ButtonStyleMap) has no orange style; the plain one stands in.
            mainButton.Style = AdvancedButtonStyle.Standard;
            Controls.Add((Control)mainButton);
            ((Control)mainButton).Click += OnMainButtonClick;
            mainButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Both;
        }

        public void SetMainButtonEnabled(bool state)
        {
            mainButton.EnabledMainButton = state;
        }

        /// <summary>
        /// Sets mainClicked before calling OnButtonClicked, so the flag is already true while that
        /// method runs.
        /// </summary>
        private void OnMainButtonClick(object sender, EventArgs e)
        {
            mainClicked = true;
            OnButtonClicked();
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it queues itself with BeginInvoke and
        /// returns at once, so the text is updated later rather than before the call returns.
        /// </summary>
        public void RefreshButtonText()
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action)RefreshButtonText);
                return;
            }
            SuspendLayout();
            // Branch order matters. One selected item shows that item's text, even when it is the
            // only item. All items selected shows allItemsText. Several selected shows a count,
            // such as "3/5 Items Checked" with the defaults. Zero selected, or an empty list,
            // shows noItemsText.
            if (SelectedCount == 1)
            {
                ((Control)mainButton).Text = GetSelectedItemText();
            }
            else if (Count == SelectedCount && Count > 0)
            {
                ((Control)mainButton).Text = allItemsText;
            }
            else if (SelectedCount > 1)
            {
                ((Control)mainButton).Text = $"{SelectedCount}/{Count} {itemsCheckedText}";
            }
            else
            {
                ((Control)mainButton).Text = noItemsText;
            }
            ResumeLayout();
        }

        /// <summary>
        /// Raises ValueSelectionChanged with this control as the sender; nothing happens when there
        /// are no subscribers.
        /// </summary>
        protected void RaiseValuesChanged()
        {
            this.ValueSelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
    [ScreenName("AlertsButton")]
    public class AlertsButton : BadgeButton
    {
        /// <summary>
        /// Setting Name and then calling ThemeChanged and Localize gives the button its images,
        /// badge brushes and tooltip text at construction.
        /// </summary>
        public AlertsButton()
        {
            Name = "Alerts";
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// The badge count is read from the shared alert manager each time it is requested.
        /// </summary>
        public override int GetCount()
        {
            return AlertManagement.AlertManager.Instance.AlertCount;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            Theme theme = AppContext2.Instance.ThemeColors;
            com.TalnoNor.Trading.ThemeColors colors = theme.Colors;
            NormalImage = theme.GetBitmap("a_header.account_details_widget_alerts_default.png", false);
            CheckedImage = theme.GetBitmap("a_header.account_details_widget_alerts_hover.png", false);
            // New brushes are created from the theme's counter colors on every theme change.
            BadgeForeground = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_AlertsForegroundCounterColor);
            BadgeBackground = BrushFactory.CreateSolidBrush(colors.AccountDetailsWidget_AlertsBackgroundCounterColor);
        }

        public override void Localize()
        {
            base.Localize();
            // ImageName receives the translated tooltip text for the alerts button.
            ImageName = Charting.Localization2.Translate("screen.Alerts.AddAlert.Tooltip");
        }
    }
    [ScreenName("HelpButton")]
    public class HelpButton : StyledButtonBase
    {
        public HelpButton()
        {
            Name = "Help";
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Picks the normal and hover icons from the current theme; this runs from the constructor
        /// and again on each theme change.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            Theme theme = AppContext2.Instance.ThemeColors;
            NormalImage = theme.GetBitmap("b_toolbar.icons.94_24x24_help_default.png", false);
            CheckedImage = theme.GetBitmap("b_toolbar.icons.94_24x24_help_hover.png", false);
        }

        public override void Localize()
        {
            base.Localize();
            ImageName = Charting.Localization2.Translate("ribbon.enviroment.help");
        }
    }
    public partial class LeverageListControl : UserControl, ILocalizable
    {
        /// <summary>
        /// Handlers are attached directly to the combo box's SelectedIndexChanged, so they receive
        /// the combo box, not this control, as the sender.
        /// </summary>
        public event EventHandler LeverageChanged
        {
            add
            {
                leverageComboBox.SelectedIndexChanged += value;
            }
            remove
            {
                leverageComboBox.SelectedIndexChanged -= value;
            }
        }

        public short? SelectedLeverage
        {
            get
            {
                // Null when nothing is selected, or when the selected item is not a ComboItem
                // whose value is a boxed short.
                return (leverageComboBox.SelectedItem as ComboItem)?.value as short?;
            }
        }

        public LeverageListControl()
        {
            InitializeComponent();
            Localize();
        }

        public void Localize()
        {
            leverageLabel.Text = Charting.Localization2.Translate("controls.LeverageListControl.Leverage");
            TooltipTypes.ToolTipR.Instance().SetToolTip((Control)leverageComboBox, Charting.Localization2.Translate("controls.LeverageListControl.Leverage.descr"), false, false);
        }

        /// <summary>
        /// Places the label and the combo box at the given x positions and widths, both at y=0 and
        /// as tall as this control.
        /// </summary>
        public void LayoutControls(int leftControlX, int leftControlWidth, int rightControlX, int rightControlWidth)
        {
            ((Control)leverageLabel).Bounds = new Rectangle(leftControlX, 0, leftControlWidth, Height);
            ((Control)leverageComboBox).Bounds = new Rectangle(rightControlX, 0, rightControlWidth, Height);
        }

        /// <summary>
        /// Copies the input before sorting, so the caller's list keeps its order. Adds items in
        /// ascending order, passing each value to the translated format string, and selects the
        /// last, largest leverage. For 10, 1, 5 the items are 1, 5, 10 and 10 is selected; an empty
        /// list sets the index to -1.
        /// </summary>
        public void SetLeverages(List<short> leverages)
        {
            leverageComboBox.Items.Clear();
            List<short> list = new List<short>(leverages);
            list.Sort();
            foreach (short item in list)
            {
                leverageComboBox.Items.Add(new ComboItem(string.Format(Charting.Localization2.Translate("controls.LeverageListControl.LeverageFormat"), item), item));
            }
            leverageComboBox.SelectedIndex = leverageComboBox.Items.Count - 1;
        }

        internal void SelectLeverage(short leverage)
        {
            // Selects the first item whose value equals the given leverage, or passes null when
            // none matches. The cast to short relies on every item's value being a short, as
            // SetLeverages adds them.
            leverageComboBox.SelectedItem = (leverageComboBox.Items.Cast<ComboItem>()).FirstOrDefault((ComboItem ci) => (short)ci.value == leverage);
        }

        public bool SetLabelVisible(bool labelVisibility)
        {
            // Returns the visibility that was just assigned.
            return ((Control)leverageLabel).Visible = labelVisibility;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container when present, then disposes the base
            // control.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            leverageLabel = new AdvancedLabel();
            leverageComboBox = new AdvancedComboBox();
            ((Control)this).SuspendLayout();
            ((Control)leverageLabel).AutoSize = false;
            ((Control)leverageLabel).Name = "leverageLabel";
            leverageLabel.TextAlign = ContentAlignment.MiddleLeft;
            leverageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            leverageComboBox.DroppedDown = false;
            leverageComboBox.MaxDisplayedItems = 20;
            leverageComboBox.MaxDropDownWidth = 400;
            leverageComboBox.MinDropDownWidth = 20;
            ((Control)leverageComboBox).Name = "leverageComboBox";
            ((Control)this).Controls.Add((Control)leverageComboBox);
            ((Control)this).Controls.Add((Control)leverageLabel);
            ((Control)this).Name = "LeverageListControl";
            ((Control)this).ResumeLayout(performLayout: false);
            ((Control)this).PerformLayout();
        }
    }
    [ScreenName("LiveStreamsButton")]
    public partial class LiveStreamsButton : StyledButtonBase
    {
        public bool IsLiveStreamActive
        {
            get
            {
                return isLiveStreamActive;
            }
            set
            {
                // Only a real change reloads the images.
                if (value != isLiveStreamActive)
                {
                    isLiveStreamActive = value;
                    ThemeChanged();
                }
            }
        }

        public LiveStreamsButton()
        {
            Name = "LiveStreams";
            ThemeChanged();
            Localize();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            Theme theme = AppContext2.Instance.ThemeColors;
            // While live streaming is active, both the normal and checked images use the active
            // icon, so hovering shows no change; otherwise the default and hover icons are used.
            NormalImage = (IsLiveStreamActive ? theme.GetBitmap("a_header.account_details_widget_liveStream_active.png", false) : theme.GetBitmap("a_header.account_details_widget_liveStream_default.png", false));
            CheckedImage = (IsLiveStreamActive ? theme.GetBitmap("a_header.account_details_widget_liveStream_active.png", false) : theme.GetBitmap("a_header.account_details_widget_liveStream_hover.png", false));
        }

        public override void Localize()
        {
            base.Localize();
            ImageName = Charting.Localization2.Translate("accountDetailsWidget.LiveStream.Tooltip");
        }
    }
    [ScreenName("LoginButton")]
    public class LoginButton : StyledButtonBase
    {
        public LoginButton()
        {
            Name = "Login";
            ThemeChanged();
            Localize();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            Theme theme = AppContext2.Instance.ThemeColors;
            // Large login icons for the normal and hover states, taken from the current theme.
            NormalImage = theme.GetBitmap("b_toolbar.icons.login_default_large.png", false);
            CheckedImage = theme.GetBitmap("b_toolbar.icons.login_hover_large.png", false);
        }

        public override void Localize()
        {
            base.Localize();
            ImageName = Charting.Localization2.Translate("ribbon.enviroment.login");
        }
    }
    [ScreenName("LogoutButton")]
    public class LogoutButton : StyledButtonBase
    {
        public LogoutButton()
        {
            Name = "Logout";
            ThemeChanged();
            Localize();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            Theme theme = AppContext2.Instance.ThemeColors;
            // Large logout icons for the normal and hover states, taken from the current theme.
            NormalImage = theme.GetBitmap("b_toolbar.icons.logout_default_large.png", false);
            CheckedImage = theme.GetBitmap("b_toolbar.icons.logout_hover_large.png", false);
        }

        public override void Localize()
        {
            base.Localize();
            ImageName = Charting.Localization2.Translate("ribbon.enviroment.logout");
        }
    }
}
