/*
 * A combo box for choosing trading accounts of type T, paired with one shared popup form per T
 * that shows the accounts as a tree of groups, users and linked accounts. The combo opens the
 * popup from the right edge of its drop-down area or from a tool strip menu item. The popup then
 * fills its tree on the UI thread from the combo's items, checks the current selection, and writes
 * the user's pick back through ActiveLookup and SelectionApplied. The same form also runs as a
 * modal dialog through ShowLookupDialog, with no active combo, and returns the chosen entries to
 * the caller. Filter, pending selection and mode flags live on the shared form, and
 * ConfigureForLookup or ConfigureForDialog resets them before each showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using App.Panels;
using App.Trees;
using Bindings2;
using Controls2;
using Instruments2;
using Resources;
using Screens;
using TextSearch.Filters;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace AccountLookup
{
    using AccountGroup = OrderTypes.AccountGroup;
    using ILookupEntity = Instruments2.IInstrumentItem;
    using IToolStripItemProvider = AdvancedControls.IToolStripItemHost;
    using GroupItem = App.Alerts.GroupMessage;
    [ScreenName("AdvancedAccountLookup")]
    public partial class AccountLookupComboBox<T> : AdvancedLookup<T>, IToolStripItemProvider where T : class, ILookupEntity
    {
        /// <summary>
        /// These images are static, so every lookup with the same T shares one set; LoadImages
        /// replaces them all at once when the theme changes.
        /// </summary>
        private static Image DefaultImage;
        private static Image SelectImage;
        private static Image SelectHoverImage;
        private static Image ToolStripImage;
        private static Image ToolStripHoverImage;

        /// <summary>
        /// When a derived class sets this, a drop-down click takes the base class's behaviour and
        /// the account popup is not opened.
        /// </summary>
        protected bool suppressDefaultDropDown;
        /// <summary>
        /// Text set through ToolStripItemText; while it is null or empty the getter falls back to
        /// the translated default.
        /// </summary>
        private string customToolStripText;

        /// <summary>
        /// Raised only after the popup was opened from the drop-down button; opening it from the
        /// tool strip item does not raise it.
        /// </summary>
        public event Action AccountLookupFormShown;
        /// <summary>
        /// The selection the user applied in the lookup's list: the checked entries taken over with OK, or one entry
        /// chosen with a double-click or Return. The lookup's own selections (its filling) do not raise it.
        /// </summary>
        public event Action<List<T>> SelectionApplied;

        protected override string MainTextKey
        {
            get
            {
                return "AdvancedAccountLookup.AccountNotExist";
            }
        }
        protected override string HeaderTextKey
        {
            get
            {
                return "AdvancedAccountLookup.IncorrectAccount";
            }
        }
        /// <summary>
        /// A static constructor runs once for each closed generic type, so each T registers its own
        /// theme handler and loads its own copy of the images.
        /// </summary>
        static AccountLookupComboBox()
        {
            // A base handler: the shared images are reloaded before the lookups repaint.
            App.Runtime.ThemeManager.Instance.AddBaseThemeHandler(LoadImages, true);
            // The first load happens here, so the images exist before any theme change calls the
            // handler.
            LoadImages();
        }
        /// <summary>
        /// Text changes, resizes and handle creation all re-scroll the text box; handle creation is
        /// needed because UpdateTextScrollCore does nothing until a handle exists.
        /// </summary>
        protected AccountLookupComboBox()
        {
            comboTextBox.TextChanged += delegate (object sender, EventArgs e) { UpdateTextScroll(); };
            comboTextBox.SizeChanged += delegate (object sender, EventArgs e) { UpdateTextScroll(); };
            this.HandleCreated += delegate(object sender,EventArgs e)
            {
                    UpdateTextScroll();
            };
        }
        /// <summary>
        /// Reads every static image from the current theme. DefaultImage is drawn on the split
        /// button, and the two tool strip images are the ones GetToolstripItem puts on its menu
        /// item.
        /// </summary>
        private static void LoadImages()
        {
            DefaultImage = AppContext2.Instance.ThemeColors.GetBitmap("components.lookup.account_lookup_default.png", false);
            SelectImage = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.select_account_regular.png", false);
            SelectHoverImage = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.select_account_hover.png", false);
            ToolStripImage = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.select_account_regular.png", false);
            ToolStripHoverImage = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.select_account_hover.png", false);
        }
        /// <summary>
        /// The getter passes straight through; the setter trims the list to what single-select
        /// allows and enables or disables the text box before handing the result to the base.
        /// </summary>
        public override List<T> SelectedItems
        {
            get
            {
                return base.SelectedItems;
            }
            set
            {
                // A null list is ignored and the current selection stays as it is.
                if (value == null) return;

                // Working on a new list keeps RemoveRange and the replacement below from changing
                // the caller's list.
                var chnItems = value.ToList();
                bool allRejected = false;
                // In single-select mode only the first entry is kept: [A, B, C] becomes [A], and
                // because one entry remains and allRejected stays false, the text box is enabled
                // below.
                if (!AllowMultySelect && chnItems.Count > 1)
                {
                    chnItems.RemoveRange(1, chnItems.Count - 1);
                }
                else if (!AllowMultySelect && chnItems.Count == 1 && chnItems[0].ToString() == "All")
                {
                    // In single-select mode an "All" entry, recognised by its ToString, is
                    // replaced by the first item in Items whose text isn't "All". If no such item
                    // exists, the list stays empty.
                    chnItems = new List<T>();
                    foreach (var item in Items)
                    {
                        var it = item as T;
                        if (it != null && it.ToString() != "All")
                        {
                            chnItems.Add(it);
                            break;
                        }
                    }
                    // Set even when a replacement account was found, so after an "All" request the
                    // text box is disabled although one account is selected.
                    allRejected = true;
                    
                }
                // Several entries, or the "All" replacement, disable the text box; one entry or an
                // empty list enables it.
                if (chnItems.Count > 1 || allRejected)
                {
                    ShowDropDownButton(false);
                }
                else
                {
                    ShowDropDownButton(true);
                }
                // The base receives the trimmed list, so its getter returns at most one entry when
                // multi-select is off.
                base.SelectedItems = chnItems;
                
            }
        }
        /// <summary>
        /// The string form holds comma-separated logins or "All". The setter applies the same
        /// single-select rules as SelectedItems, but works on the text.
        /// </summary>
        protected override string SelectedItemsString
        {
            get
            {
                return base.SelectedItemsString;
            }
            set
            {
                // A null string is ignored and the current text stays.
                if (value == null) return;

                var chnStr = value;
                // Single-select keeps the text before the first comma, so "a1,a2" becomes "a1".
                if (!AllowMultySelect && value.Contains(","))
                {
                    chnStr = value.Split(',')[0];
                }
                else if (!AllowMultySelect && chnStr == "All" && Items.Count > 1)
                {
                    // Only reached when the text has no comma: "All" in single-select with more
                    // than one item becomes the login of the first Account in Items. If Items
                    // holds no Account, the text stays "All".
                    var set = Items.ToArray().FirstOrDefault(x => x is Account) as Account;
                    if (set != null) chnStr = set.AccountLogin;
                }
                // Trim(',') drops leading and trailing commas, so "a1," counts as one login and
                // leaves the box enabled. "a1,a2" (in multi-select) or a remaining "All" disables
                // it.
                if (chnStr.Trim(',').Contains(",") || chnStr == "All")
                {
                    ShowDropDownButton(false);
                }
                else
                {
                    ShowDropDownButton(true);
                }
                base.SelectedItemsString = chnStr;

            }
        }
        /// <summary>
        /// Setting one item always re-enables the text box, whatever was selected before.
        /// </summary>
        public override object SelectedItem
        {
            get
            {
                return base.SelectedItem;
            }
            set
            {
                ShowDropDownButton(true);
                base.SelectedItem = value;
            }
        }
        /// <summary>
        /// Casts the typed list to objects and passes it on, so callers can fill the combo without
        /// building an object list themselves.
        /// </summary>
        public void AddItems(List<T> newItems, bool saveChoice, T defValue, bool setFirstItemByDefault = true)
        {
            AddItemsWithClear(newItems.Cast<object>().ToList(), saveChoice, defValue, setFirstItemByDefault);
        }
        /// <summary>
        /// Refills the items through the base, then hands RestoreMultySelection the selection that
        /// was kept from before the refill.
        /// </summary>
        protected override void AddItemsWithClear(List<object> newItems, bool saveChoice, object defValue, bool setFirstItemByDefault)
        {
            // The selection is copied only when both multi-filter saving and multi-select are on;
            // otherwise null is passed on.
            List<T> keptSelection = AllowMultyFilterSaving && AllowMultySelect ? SelectedItems?.ToList() : null;
            base.AddItemsWithClear(newItems, saveChoice, defValue, setFirstItemByDefault);
            RestoreMultySelection(keptSelection);
            // More than one new item together with the "All" item disables the text box. Before
            // the handle exists only this step is skipped, because the selection was already
            // restored above.
            if(newItems.Count > 1 && UseAllItem)
            {
                if (!this.IsHandleCreated) return;
                ShowDropDownButton(false);
            }
        }
        /// <summary>
        /// Sets whether the combo's text box is enabled. Calls from another thread are marshalled
        /// with Invoke, which blocks until the UI thread has applied the change.
        /// </summary>
        private void ShowDropDownButton(bool enabled)
        {
            if(ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.Invoke(new Action(() =>
                {
                    comboTextBox.Enabled = enabled;
                }));
                return;
            }
            comboTextBox.Enabled = enabled;
        }
        /// <summary>
        /// Static entry point for the modal dialog; it needs no combo instance and returns the
        /// chosen items, or an empty list.
        /// </summary>
        public static List<T> ShowLookupDialog(List<T> allAccounts, Form parentForm, bool allowMultiSelect = false, bool mamMode = false)
        {
            return AccountLookupForm.RunSelectionDialog(allAccounts,parentForm,allowMultiSelect,mamMode);
        }
        /// <summary>
        /// Reading Instance creates the shared form if none exists yet, so this check never sees a
        /// null form.
        /// </summary>
        protected override bool IsDropDownFormContainFocus()
        {
            return AccountLookupForm.Instance.ContainsFocus;
        }
        /// <summary>
        /// With suppressDefaultDropDown set the base handles the click. Otherwise only the account
        /// popup can open, and the base behaviour is skipped.
        /// </summary>
        protected override void OnDropDownButtonClicked(MouseEventArgs e)
        {
            if (suppressDefaultDropDown)
            {
                base.OnDropDownButtonClicked(e);
                return;
            }
            // Only clicks in the rightmost 22 pixels open the popup, and only when the combo has
            // more than one item. With Width 150, a click at X 140 opens it and a click at X 100
            // does nothing.
            if(e.X > Width - 22 && Items.Count > 1)
            {
                // Point.Empty makes ShowForm place the popup at the combo itself rather than at a
                // given position.
                AccountLookupForm.Instance.ShowForm(Point.Empty,this);
                AccountLookupFormShown?.Invoke();
            }
        }
        /// <summary>
        /// The image is always DefaultImage. A pressed drop-down takes precedence and gets the
        /// active border brush; a focused combo gets the normal state brush; otherwise the
        /// background stays null.
        /// </summary>
        protected override void GetCurSplitButtonStyle(out Image image, out Brush background)
        {
            image = DefaultImage;
            background = null;
            if (dropDownMouseDown)
            {
                background = BorderActivePen.Brush;
                return;
            }
            if(IsFocused)
            {
                background = normalStateBrush;
                return;
            }
        }
        /// <summary>
        /// The text box can be changed from other threads, so the scroll update is marshalled with
        /// a blocking Invoke when needed.
        /// </summary>
        private void UpdateTextScroll()
        {
            if (base.InvokeRequired)
            {
                this.Invoke(new Action(() => {
                    UpdateTextScrollCore();
                }));
                return;
            }
            UpdateTextScrollCore();
        }
        /// <summary>
        /// The view scrolls to the start and then to the end, so it settles on the tail of a long
        /// text and the last entries of a long selection stay visible. The caret ends after the
        /// last character.
        /// </summary>
        private void UpdateTextScrollCore()
        {
            if (!base.IsHandleCreated) return;
            comboTextBox.SelectionStart = 0;
            comboTextBox.ScrollToCaret();
            comboTextBox.SelectionStart = comboTextBox.Text.Length;
            comboTextBox.ScrollToCaret();
            comboTextBox.Refresh();
        }
        /// <summary>
        /// Assigning null or an empty string brings back the translated default text.
        /// </summary>
        public override string ToolStripItemText
        {
            get
            {
                if(!string.IsNullOrEmpty(customToolStripText))
                {
                    return customToolStripText;
                }
                return Charting.Localization2.Translate("autoHideToolStripItem.accountLookUp");
            }
            set
            {
                customToolStripText = value;
            }
        }
        public override void SetToolStripItemImages(Image normalStateImage, Image hoverStateImage)
        {
            
        }
        /// <summary>
        /// A new menu item is built on every call. Its image falls back to the combo's own image
        /// when no tool strip image was loaded, and the hover swap is wired only when both images
        /// exist.
        /// </summary>
        public override ToolStripItem GetToolstripItem()
        {
            var item = new ToolStripMenuItem(ToolStripItemText)
            {
                Tag = this.Tag,
                Enabled = base.Enabled,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                Image = ToolStripImage == null ? base.Image : ToolStripImage
            };

            if (ToolStripImage != null && ToolStripHoverImage != null)
            {
                item.MouseEnter += (obj, e) => { item.Image = ToolStripHoverImage; }; 
                item.MouseLeave += (obj, e) => { item.Image = ToolStripImage; };
            }

            // The screen is read when the item is built, not when it is clicked, so the popup
            // opens centred on the screen the combo was on at that moment.
            var scrBounds = Screen.FromControl(this).Bounds;

            // The shared form is captured now; if it is later closed and rebuilt, this item still
            // opens the captured one.
            var instance = AccountLookupForm.Instance;

            // The form's Width and Height are read at click time, before ShowForm resizes it. On a
            // 1920x1080 screen at the origin with a 400x500 form left from the dialog, the popup
            // opens at (760, 290). AccountLookupFormShown is not raised here.
            item.Click += (obj, e) =>
            {
                instance.ShowForm(new Point(scrBounds.X + scrBounds.Width / 2 - instance.Width / 2, scrBounds.Y + scrBounds.Height / 2 - instance.Height / 2), this);
            };
            return item;
        }
        /// <summary>
        /// One popup form per T, shared by all lookups of that T. As a non-modal popup it serves
        /// one combo (ActiveLookup); as a modal dialog it has no combo and its result is read after
        /// ShowDialog returns.
        /// </summary>
        public class AccountLookupForm : AdvancedControls.AdvancedPopupForm, ILocalizable
        {
            /// <summary>
            /// A bit of an account's AccountVisibilityFlag: other users' accounts with this bit set
            /// are listed under the linked accounts folder instead of the main tree.
            /// </summary>
            private const int LookupDialogHiddenFlag = 4;

            /// <summary>
            /// Created on first use by Instance and cleared in OnClosed, so the next Instance call
            /// builds a new form.
            /// </summary>
            private static AccountLookupForm sharedForm;
            /// <summary>
            /// The combo that the popup writes its pick into; it is null in dialog mode and after a
            /// pick has been applied.
            /// </summary>
            private static AccountLookupComboBox<T> currentLookup;

            /// <summary>
            /// Tree icons shared by every form of this T, loaded in the static constructor and
            /// reloaded on each theme change.
            /// </summary>
            private static Image userIcon;
            private static Image lockedUserIcon;
            private static Image groupIcon;
            private static Image accountIcon;
            private static Image checkedUserIcon;
            private static Image checkedLockedIcon;
            private static Image checkedGroupIcon;
            private static Image checkedAccountIcon;
            private static Image closedEndIcon;
            private static Image closedEndCheckedIcon;
            private static Image openedEndIcon;
            private static Image openedEndCheckedIcon;
            private static Image mamIcon;
            private static Image mamCheckedIcon;
            private static Image linkedIcon;
            private static Image linkedCheckedIcon;

            private QuickTree2 accountTree;
            private AdvancedTextBox filterTextBox;
            private AdvancedButton okButton;
            private AdvancedButton cancelButton;
            private AdvancedCheckBox selectAllCheckBox;
            private AdvancedCheckBox multiSelectCheckBox;

            /// <summary>
            /// Lower-cased filter text. Null or empty means no filter, which GetCheckedItems also
            /// requires before it returns the "All" item.
            /// </summary>
            private string filterString;
            /// <summary>
            /// The data of the last load, kept so a filter change can rebuild the tree without the
            /// caller supplying the list again.
            /// </summary>
            private List<T> lastAccounts;
            /// <summary>
            /// Set on each keystroke and cleared by OnCacheUpdated, so several keystrokes between
            /// ticks cause only one reload.
            /// </summary>
            private bool filterChanged;
            /// <summary>
            /// While true, the filter, multi-select and select-all handlers ignore changes that
            /// code makes to those controls.
            /// </summary>
            private bool suppressEvents;
            /// <summary>
            /// Set by OK, a double-click or Return; RunSelectionDialog reads it to decide whether
            /// there is a result.
            /// </summary>
            private bool accountChosen;
            /// <summary>
            /// Group nodes of the current load keyed by "GroupId(VendorName)", so each group gets
            /// one node. It is cleared at the start of every LoadData.
            /// </summary>
            private Hashtable nodeTypes;
            /// <summary>
            /// Comma-separated logins (or "All") whose nodes are to be checked by the next load.
            /// </summary>
            private string filterText;
            private bool isAllSelected;
            /// <summary>
            /// Nodes collected during a load that get checked once the tree is built; the list is
            /// emptied afterwards.
            /// </summary>
            private List<FunctionNode> selectedNodes;
            /// <summary>
            /// filterText split into logins; nodes whose text or name is in it are queued for
            /// checking.
            /// </summary>
            private List<string> filterList;
            private bool footerVisible;
            private bool selectAllVisible;
            private bool isHtmlTerminal;
            private bool isMamMode;
            /// <summary>
            /// True while LoadData checks the queued nodes, so OnNodeCheckChanged does not rebuild
            /// the footer once per node.
            /// </summary>
            private bool isUpdatingChecks;

            /// <summary>
            /// Every caller reaches the same form until OnClosed clears it.
            /// </summary>
            public static AccountLookupForm Instance
            {
                get
                {
                    if (sharedForm == null) sharedForm = new AccountLookupForm();
                    return sharedForm;
                }
            }
            public static AccountLookupComboBox<T> ActiveLookup
            {
                get
                {
                    return currentLookup;
                }
                set
                {
                    currentLookup = value;
                }
            }
            /// <summary>
            /// The setter marks isAllSelected only for the exact text "All" and splits the text
            /// into filterList. "a1,,a2" gives ["a1", "a2"]. A null or empty value leaves the
            /// previous filterList in place.
            /// </summary>
            public string SelectedAccountLogins
            {
                get
                {
                    return filterText;
                }
                set
                {
                    filterText = value;
                    isAllSelected = filterText == "All";
                    if (!string.IsNullOrEmpty(filterText))
                    {
                        filterList = new List<string>();
                        filterList.AddRange(filterText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    }
                }
            }
            /// <summary>
            /// Switches between single-pick mode and checkbox mode. The OK, Cancel and select-all
            /// row shows only in checkbox mode, and the tree shrinks to make room for it.
            /// </summary>
            public bool ShowSelectionFooter
            {
                get
                {
                    return footerVisible;
                }
                set
                {
                    footerVisible = value;
                    okButton.Visible = sharedForm.cancelButton.Visible = value;
                    // The select-all box also needs ShowSelectAll, so hiding the footer always
                    // hides it, but showing the footer shows it only when allowed.
                    sharedForm.selectAllCheckBox.Visible = value && sharedForm.ShowSelectAll;
                    DrawThemeFooter = value;
                    // The tree leaves 83 pixels for the footer row and 42 without it, so a
                    // 350-pixel form gives a tree of 267 or 308 pixels.
                    accountTree.Height = value ? this.Height - 83 : this.Height - 42;
                    accountTree.ShowCheckBoxes = value;
                    // Drawing is suspended while each node's Checkable changes, and one refresh is
                    // scheduled at the end instead of one repaint per node.
                    accountTree.IsDrawingSuspended = true;
                    foreach (var x in accountTree.FlattenedNodes.ToArray())
                    {
                        x.Checkable = footerVisible;
                    }
                    accountTree.IsDrawingSuspended = false;
                    accountTree.ScheduleRefresh();
                    if(ActiveLookup != null)
                    {
                        // The mode is stored on the combo, and ConfigureForLookup reads it back,
                        // so the next opening from that combo starts in the same mode.
                        ActiveLookup.IsMultiSelected = footerVisible;
                    }
                    this.Refresh();
                }
            }
            /// <summary>
            /// The setter shows or hides the select-all box at once, without checking the footer;
            /// ShowSelectionFooter decides again when it is set.
            /// </summary>
            public bool ShowSelectAll
            {
                get
                {
                    return selectAllVisible;
                }
                set
                {
                    sharedForm.selectAllCheckBox.Visible = selectAllVisible = value;
                }
            }
            /// <summary>
            /// Loads the tree icons once per T and reloads them whenever the theme changes.
            /// </summary>
            static AccountLookupForm()
            {
                LoadIcons();
                ThemeManager.Instance.AddThemeChangedHandler(LoadIcons);
            }
            /// <summary>
            /// Builds the controls in code. The buttons and the select-all box are placed against
            /// the starting height of 400 and anchored to the bottom, so they follow later resizes.
            /// </summary>
            public AccountLookupForm()
            {
                nodeTypes = new Hashtable();
                selectedNodes = new List<FunctionNode>();
                selectAllVisible = true;
                // Manual start position, because every caller sets Location itself before showing.
                this.StartPosition = FormStartPosition.Manual;
                this.ShowInTaskbar = false;
                this.TopMost = true;
                this.KeyPreview = true;
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.Size = new System.Drawing.Size(500, 400);
                this.HasCaption = false;
                this.MinimumSize = new Size(320, 300);
                this.MaximumSize = new Size(1024, 768);

                okButton = new AdvancedButton();
                okButton.Bounds = new Rectangle(290, Height - 33, 98, 23);
                okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                okButton.Click += OnOkClick;
                this.Controls.Add(okButton);

                cancelButton = new AdvancedButton();
                cancelButton.Bounds = new Rectangle(393, Height - 33, 98, 23);
                cancelButton.Click += OnCancelClick;
                cancelButton.Style = AdvancedButtonStyle.CancelButton;
                cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                this.Controls.Add(cancelButton);

                selectAllCheckBox = new AdvancedCheckBox();
                selectAllCheckBox.CheckedChanged += OnSelectAllCheckedChanged;
                selectAllCheckBox.Bounds = new Rectangle(20, Height - 30, 98, 21);
                selectAllCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                this.Controls.Add(selectAllCheckBox);
                selectAllCheckBox.SendToBack();

                multiSelectCheckBox = new AdvancedCheckBox();
                multiSelectCheckBox.CheckedChanged += OnMultiSelectCheckedChanged;
                multiSelectCheckBox.LostFocus += OnChildLostFocus;
                multiSelectCheckBox.Bounds = new Rectangle(215, 10, 98, 21);
                multiSelectCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                this.Controls.Add(multiSelectCheckBox);

                filterTextBox = new AdvancedTextBox();
                filterTextBox.Bounds = new Rectangle(6, 8, 200, 21);
                filterTextBox.MinimumSize = new Size(200, 21);
                filterTextBox.TextChanged += OnFilterTextChanged;
                filterTextBox.KeyDown += OnFilterKeyDown;
                filterTextBox.LostFocus += OnChildLostFocus;
                filterTextBox.TabIndex = 1;
                this.Controls.Add(filterTextBox);

                accountTree = new QuickTree2();
                accountTree.AccessibleRole = AccessibleRole.Outline;
                accountTree.AllowDrop = false;
                accountTree.BackColor = SystemColors.Window;
                accountTree.Location = new Point(0, 75);
                accountTree.Name = "treeView";
                accountTree.Size = new Size(319, 182);
                accountTree.TabIndex = 28;
                accountTree.Text = "advTree1";
                accountTree.LostFocus += OnChildLostFocus;
                accountTree.NodeDoubleClicked += OnNodeDoubleClicked;
                accountTree.NodeCheckChanged += OnNodeCheckChanged;
                accountTree.Bounds = new Rectangle(8, 35, 483, 336);
                accountTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.Controls.Add(accountTree);
                accountTree.BringToFront();

                filterTextBox.SendToBack();

                // OnCacheUpdated runs on every tick of this timer event while the form exists; the
                // handler is removed in OnClosed.
                MainForm.Instance.GuiTick6 += OnCacheUpdated;

                // Texts and colours are applied once here; Localize and ThemeChanged are the
                // methods that refresh them later.
                Localize();
                ThemeChanged();
            }
            /// <summary>
            /// The footer is toggled rather than copied from Checked. The configure methods set
            /// Checked while suppressEvents is on, so their change does not toggle it.
            /// </summary>
            private void OnMultiSelectCheckedChanged(object sender, EventArgs e)
            {
                if (suppressEvents) return;
                ShowSelectionFooter = !ShowSelectionFooter;
            }
            private void OnCancelClick(object sender, EventArgs e)
            {
                HideForm();
            }
            /// <summary>
            /// In popup checkbox mode the checked items go to the combo and SelectionApplied
            /// receives the combo's selection after its setter has trimmed it. With nothing checked
            /// the combo is left unchanged, but the form still hides. In dialog mode ActiveLookup
            /// is null, and RunSelectionDialog reads the checks after the dialog ends.
            /// </summary>
            private void OnOkClick(object sender, EventArgs e)
            {
                if (footerVisible && ActiveLookup != null)
                {
                    var users = GetCheckedItems();
                    if (users.Count > 0) { ActiveLookup.SelectedItems = users; ActiveLookup.SelectionApplied?.Invoke(ActiveLookup.SelectedItems); }
                }
                accountChosen = true;
                HideForm();
            }
            /// <summary>
            /// Returns null when no node is selected or its object isn't a T, so a highlighted
            /// folder gives no result.
            /// </summary>
            private T GetSelectedItem()
            {
                if (sharedForm.accountTree?.SelectedNode?.Object is ObjectInfo info)
                {
                    return info.Object as T;
                }
                return null;
            }
            /// <summary>
            /// Counts every leaf while collecting the checked ones. When all leaves are checked,
            /// the combo uses an "All" item and no filter is set, the single "All" item is returned
            /// instead of the accounts: 5 of 5 checked gives [All], 4 of 5 gives those 4.
            /// </summary>
            public List<T> GetCheckedItems()
            {
                var us = new List<T>();
                int totalNodesCheckedCount = 0;
                var checkedNodes = new List<FunctionNode>();
                for (int i = 0; i < sharedForm.accountTree.Nodes.Count; i++)
                {
                    sharedForm.CollectCheckedNodes(sharedForm.accountTree.Nodes[i], checkedNodes,ref totalNodesCheckedCount);
                }
                if (checkedNodes.Count > 0)
                {
                    // With a filter the tree shows only part of the accounts, so checking all
                    // visible leaves returns them one by one. In dialog mode ActiveLookup is null
                    // and "All" is never returned.
                    if (checkedNodes.Count == totalNodesCheckedCount && ActiveLookup != null && ActiveLookup.UseAllItem && string.IsNullOrEmpty(filterString))
                    {
                        us.Add(ActiveLookup.DefaultAllItem);
                    }
                    else
                    {
                        for (int i = 0; i < checkedNodes.Count; i++)
                        {
                            // Checked leaves whose object isn't a T, such as a childless group
                            // node, are left out of the result.
                            var stud = (checkedNodes[i].Object as ObjectInfo)?.Object as T;
                            if (stud != null)
                                us.Add(stud);
                        }
                    }
                }
                return us;
            }
            /// <summary>
            /// Every node, folders included, takes the select-all state, with drawing suspended
            /// until all of them are set.
            /// </summary>
            private void OnSelectAllCheckedChanged(object sender, EventArgs e)
            {
                if (suppressEvents) return;
                var nodesArray = accountTree.FlattenedNodes.ToArray();
                accountTree.IsDrawingSuspended = true;
                for (int i = 0; i < nodesArray.Length; i++)
                {
                    nodesArray[i].IsChecked = selectAllCheckBox.Checked;
                }
                accountTree.IsDrawingSuspended = false;
                accountTree.ScheduleRefresh();
            }
            /// <summary>
            /// Matching is left entirely to the search constraints, which are built from
            /// filterString in LoadData.
            /// </summary>
            protected bool MatchesFilter(string text, SearchConstraints orSearch)
            {
                return orSearch.Matches(text);
            }
            /// <summary>
            /// Builds a node for an account group under the "Account groups" folder. It is queued
            /// for checking when "All" was requested or the group's Name is in filterList, although
            /// the node shows ToString.
            /// </summary>
            private FunctionNode CreateGroupNode(AccountGroup group)
            {
                var node = new FunctionNode(group.ToString());
                node.Object = new ObjectInfo(group, group.ToString());
                node.Image = groupIcon;
                node.SelectedImage = checkedGroupIcon;
                if (footerVisible)
                {
                    node.Checkable = true;
                }
                if (isAllSelected || (filterList != null && filterList.Contains(group.Name)))
                {
                    selectedNodes.Add(node);
                }
                return node;
            }
            /// <summary>
            /// Finds the tree node of the account's user group. It returns null when the account's
            /// text fails the filter, the account has no data cache, or the group is not found in
            /// it.
            /// </summary>
            private FunctionNode GetGroupNode(Account account, QuickTree2 treeView, Hashtable types, SearchConstraints orSearch)
            {
                if (!MatchesFilter(account.ToString(), orSearch))
                {
                    return null;
                }
                var userGroup = account.DataCache?.OrderCache.FindGroup((long)account.User.GroupId);
                if (userGroup == null) return null;
                return GetGroupNode(userGroup, treeView, types); 
            }
            /// <summary>
            /// Gives the node the plain and checked account icons.
            /// </summary>
            private void SetAccountIcons(Account account, FunctionNode node)
            {
                node.Image = accountIcon;
                node.SelectedImage = checkedAccountIcon;
            }
            /// <summary>
            /// Returns the node for a user group, creating it on first request. A parent found
            /// through SuperGroupId is resolved first, recursively, and the new node goes into its
            /// children; if no parent is found, the node goes to the tree root.
            /// </summary>
            private FunctionNode GetGroupNode(GroupItem userGroup, QuickTree2 treeView, Hashtable types)
            {
                if (userGroup != null)
                {
                    FunctionNode group;
                    // The vendor is part of the key, so equal group ids from two vendors get
                    // separate nodes.
                    var key = userGroup.GroupId.ToString() + "(" + userGroup.VendorName + ")";
                    if (types.ContainsKey(key))
                    {
                        group = (FunctionNode)types[key];
                    }
                    else
                    {
                        group = new FunctionNode(userGroup.GroupName);
                        group.Image = groupIcon;

                        group.SelectedImage = checkedGroupIcon;
                        group.Object = new ObjectInfo(userGroup, true, userGroup.GroupName);
                        if (footerVisible)
                        {
                            group.Checkable = true;
                        }
                        // The node is stored under its key before the parents are resolved, so
                        // later calls for this group return it straight from the map.
                        types.Add(key, group);
                        var groupsCollection = treeView.Nodes;
                        if (userGroup.SuperGroupId > 0)
                        {
                            var groupsCache = global::Charting.UserSession.Current.GetDataCache(userGroup.VendorName);
                            if (groupsCache != null)
                            {
                                var parentUserGroup = groupsCache.OrderCache.FindGroup(userGroup.SuperGroupId);
                                if (parentUserGroup != null)
                                {
                                    // For group 7 with SuperGroupId 3 and no node for 3 yet, node
                                    // 3 is created first (under its own parent or at the root),
                                    // and node 7 is added to its children.
                                    groupsCollection = GetGroupNode(parentUserGroup, treeView, types).Children;
                                }
                            }
                        }
                        groupsCollection.Add(group);
                    }
                    return group;
                }
                return null;
            }
            /// <summary>
            /// Searches only the direct children of the node, or the root nodes when the node is
            /// null; it does not descend further. An empty or null id returns null.
            /// </summary>
            public FunctionNode FindNodeByUserId(FunctionNode node, string userID)
            {
                var colection = node != null ? node.Children : accountTree.Nodes;
                if (string.IsNullOrEmpty(userID))
                {
                    return null;
                }
                for (int i = 0; i < colection.Count; i++)
                {
                    if (colection[i].Object is ObjectInfo && (colection[i].Object as ObjectInfo).UserID == userID)
                    {
                        return colection[i];
                    }
                }
                return null;
            }
            /// <summary>
            /// Adds one account to the tree. When userGroup is given, it only makes sure that
            /// group's node exists, queues it if selected, and returns before any account node is
            /// built. LoadData calls it for all accounts first and then for the dynamic groups.
            /// </summary>
            public void AddAccountNode(Account account, QuickTree2 treeView, Hashtable types, SearchConstraints orSearch,Dictionary<string, FunctionNode> optimizationStructure, bool skipSearchNode = false,
                GroupItem userGroup = null,bool selected = false)
            {
                FunctionNode groupNode = null;

                // Accounts are grouped under their user group only for the HTML terminal or in MAM
                // mode; otherwise groupNode stays null and the account goes to the root.
                if (isHtmlTerminal || isMamMode)
                {
                    if(userGroup == null)
                    {
                        groupNode = GetGroupNode(account, treeView, types, orSearch);
                    }
                    else
                    {
                        groupNode = GetGroupNode(userGroup,treeView,types);
                        if(selected)
                        {
                            selectedNodes.Add(groupNode);
                        }
                    }
                }
                FunctionNode accountNode = null;
                // Looks for an existing node of this account among the group's children and
                // grandchildren. LoadData always passes skipSearchNode true, so its loads skip
                // this search.
                if (!skipSearchNode && groupNode != null)
                {
                    foreach (var item in groupNode.Children)
                    {
                        // The inner loop's break leaves only that loop; this check ends the outer
                        // loop at the next item once a node was found there.
                        if (accountNode != null)
                        {
                            break;
                        }
                        if ((item.Object as ObjectInfo).Object == account && !item.IsFolder)
                        {
                            accountNode = item;
                            break;
                        }
                        else if (item.Children.Count > 0)
                        {
                            foreach (var item2nd in item.Children)
                            {
                                if ((item2nd.Object as ObjectInfo).Object == account)
                                {
                                    accountNode = item2nd;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Group-only calls stop here, so the null account is never used below.
                if (userGroup != null) return;
                if (accountNode == null)
                {
                    if (!MatchesFilter(account.ToString(), orSearch))
                    {
                        return;
                    }
                    accountNode = new FunctionNode(account.ToString());
                    accountNode.Object = new ObjectInfo(account, account.ToString());
                    (accountNode.Object as ObjectInfo).UserID = account.UserID;
                    if (footerVisible)
                    {
                        accountNode.Checkable = true;
                    }

                    // The logged-in user's accounts get the logged-user icon and brush; all others
                    // get the default user brush.
                    if (((accountNode.Object as ObjectInfo).Object as Account).User == global::Charting.UserSession.Current.DCache.LoginInfo.GetUser())
                    {
                        accountNode.IconAlt = AppContext2.Instance.Icons().LoggedUserIcon();
                        accountNode.IconAltBrush = AppContext2.Instance.ThemeColors.Brushes.LoggedUserBrush();
                    }
                    else
                    {
                        accountNode.IconAltBrush = AppContext2.Instance.ThemeColors.Brushes.DefaultUserBrush();
                    }
                    // An existing node of the same user comes from the map keyed by user id when
                    // one is passed; without a map, the group's direct children are scanned.
                    FunctionNode userNode = null;
                    if(optimizationStructure!=null && account.UserID!=null)
                    {
                        optimizationStructure.TryGetValue(account.UserID, out userNode);
                    }
                    else
                    {
                        userNode = FindNodeByUserId(groupNode, account.UserID);
                    }
                    // MAM accounts get the MAM icons and are never nested under a user node.
                    if (isMamMode)
                    {
                        accountNode.Image = mamIcon;
                        accountNode.SelectedImage = mamCheckedIcon;
                    }
                    else if (userNode != null)
                    {
                        // The first time a second account of the same user arrives, the existing
                        // node becomes a user folder. A copy of its entry becomes the first child,
                        // the folder is renamed to the user's login and gets user icons, and the
                        // new account becomes the second child. For accounts A1 and A2 of user U,
                        // the folder U then holds A1 and A2.
                        if(userNode.Children.Count == 0)
                        {
                            var item = new FunctionNode(userNode.Text);
                            item.Object = new ObjectInfo((userNode.Object as ObjectInfo).Object,(userNode.Object as ObjectInfo).ObjectName);
                            (item.Object as ObjectInfo).UserID = account.UserID;

                            if(optimizationStructure!=null)
                            {
                                optimizationStructure[account.UserID] = userNode;
                            }
                            item.Image = accountIcon;
                            item.SelectedImage = checkedAccountIcon;

                            SetAccountIcons(account, item);
                            if (((item.Object as ObjectInfo).Object as Account).User == global::Charting.UserSession.Current.DCache.LoginInfo.GetUser())
                            {
                                item.IconAlt = AppContext2.Instance.Icons().LoggedUserIcon();
                                item.IconAltBrush = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.AccountLookupLoggedColor);
                            }

                            if (footerVisible)
                            {
                                item.Checkable = true;
                            }

                            userNode.Children.Add(item);
                            userNode.Text = account.UserLogin;

                            (userNode.Object as ObjectInfo).Logged = true;

                            groupNode = userNode;

                            groupNode.Image = userIcon;
                            groupNode.SelectedImage = checkedUserIcon;

                            // A check queued on the node that became a folder moves to its leaf
                            // copy, because only leaves are counted when checked items are
                            // collected.
                            if(selectedNodes.Contains(userNode))
                            {
                                selectedNodes.Remove(userNode);
                                selectedNodes.Add(item);
                            }
                        }
                        else
                        {
                            // The user already has a folder, so the new account just becomes one
                            // more child.
                            groupNode = userNode;
                        }
                        SetAccountIcons(account, accountNode);
                    }
                    else
                    {
                        SetAccountIcons(account, accountNode);
                    }
                    // Without a group or user folder the account goes to the tree root.
                    if(groupNode == null)
                    {
                        treeView.Nodes.Add(accountNode);
                    }
                    else
                    {
                        groupNode.Children.Add(accountNode);
                    }
                    // The map records the account node only when its parent has no user id, that
                    // is, a group rather than a user folder. Root accounts get no entry, so a
                    // later account of the same user at the root is not nested under it.
                    if (optimizationStructure != null && groupNode != null && account.UserID != null && (groupNode.Object as ObjectInfo).UserID == null)
                    {
                        optimizationStructure[account.UserID] = accountNode;
                    }
                    // The check uses the account's plain text, before any lock suffix is added
                    // below.
                    if (isAllSelected || (filterList != null && filterList.Contains(accountNode.Text)))
                    {
                        selectedNodes.Add(accountNode);
                    }
                }
                // The text is set again here, and a locked account gets the locked icons and its
                // locker appended, as in "A1 [U2]". An icon set earlier is kept unless the account
                // is locked.
                accountNode.Text = account.ToString();
                if (!string.IsNullOrEmpty(account.LockedBy))
                {
                    accountNode.Image = lockedUserIcon;
                    accountNode.SelectedImage = checkedLockedIcon;
                }
                else if(accountNode.Image == null)
                {
                    accountNode.Image = userIcon;
                    accountNode.SelectedImage = checkedUserIcon;
                }
                if(!string.IsNullOrEmpty(account.LockedBy))
                {
                    accountNode.Text += " [" + account.LockedBy + "]";
                }
            }
            /// <summary>
            /// Works only in single-pick mode. The form hides first, then the combo receives the
            /// node's object, its text is selected, SelectionApplied and the editing-finished
            /// notice are raised, and the combo is detached.
            /// </summary>
            private void OnNodeDoubleClicked(object sender, NodeEventArgs e)
            {
                if (accountTree.SelectedNode != null && !footerVisible)
                {
                    accountChosen = true;
                    HideForm();
                    if (ActiveLookup != null && accountTree.SelectedNode.Object is ObjectInfo)
                    {
                        ActiveLookup.SelectedItem = (accountTree.SelectedNode.Object as ObjectInfo).Object;
                        ActiveLookup.SelectAll();
                        ActiveLookup.SelectionApplied?.Invoke(ActiveLookup.SelectedItems);
                        ActiveLookup.RaiseEditingFinish(true);
                    }
                    ClearActiveLookup();
                }
            }
            private void OnNodeCheckChanged(object sender, NodeEventArgs e)
            {
                if (footerVisible && !isUpdatingChecks)
                {
                    UpdateFooter();
                }
            }
            /// <summary>
            /// Collects all checked leaf nodes into the list and counts the leaf nodes visited.
            /// </summary>
            protected void CollectCheckedNodes(FunctionNode node, List<FunctionNode> checkeNodes, ref int processedNodes)
            {
                if (node.Children.Count == 0)
                {
                    if (node.IsChecked)
                    {
                        checkeNodes.Add(node);
                    }
                    // Every leaf is counted, checked or not, so callers compare the checked count
                    // with this total to tell whether all leaves are checked. A folder without
                    // children counts as a leaf.
                    processedNodes++;
                }
                for (int i = 0; i < node.Children.Count; i++)
                {
                    CollectCheckedNodes(node.Children[i], checkeNodes, ref processedNodes);
                }
            }
            /// <summary>
            /// obj is an object[] holding the item list and the selection to check. The whole tree
            /// is rebuilt from them, so checks made before a reload are not kept.
            /// </summary>
            private void LoadData(object obj)
            {
                if (obj == null) return;
                var data = (List<T>)((object[])obj)[0];
                var selectedObjects = (ArrayList)((object[])obj)[1];
                if (data == null) return;
                Charting.AppContext.Instance.RefreshSettings();
                // The grouping mode is worked out again on every load, after the settings are
                // refreshed.
                isHtmlTerminal = global::Charting.UserSession.Current.IsFunctionAllowed("TERMINAL_HTML") || ActionGate.IsMultiAccountMode();
                try
                {
                    #region Reading data

                    if (accountTree == null) throw new ArgumentNullException("treeView is null");
                    accountTree.IsDrawingSuspended = true;
                    // Nodes and the group map are cleared together, so no group node from the
                    // previous tree is reused.
                    accountTree.Nodes.Clear();
                    accountTree.ApplyPendingScroll();
                    nodeTypes.Clear();
                    var searchConstraints = new SearchConstraints(filterString);

                    // The selection becomes a comma list through ToString, and null entries leave
                    // empty parts that are dropped: [a1, null, a2] gives "a1,,a2" and then ["a1",
                    // "a2"].
                    if (selectedObjects != null)
                    {
                        var sb = new StringBuilder();
                        for (int i = 0; i < selectedObjects.Count; i++)
                        {
                            sb.Append(selectedObjects[i]?.ToString() + ",");
                        }
                        SelectedAccountLogins = sb.ToString().TrimEnd(',');
                    }

                    var accounts = new List<Account>();
                    var groups = new List<AccountGroup>();
                    var dynamicGroups = new List<GroupItem>();

                    // Items are sorted into accounts, account groups and dynamic user groups by
                    // their runtime type; items of any other type are not shown.
                    for (int i = 0; i < data.Count; i++)
                    {
                        var account = data[i] as Account;
                        if (account != null)
                        {
                            accounts.Add(account);
                        }
                        else
                        {
                            var group = data[i] as AccountGroup;
                            if (group != null)
                            {
                                groups.Add(group);
                            }
                            else
                            {
                                var userGroup = data[i] as GroupItem;
                                if(userGroup!=null)
                                {
                                    dynamicGroups.Add(userGroup);
                                }
                            }
                        }
                    }
                    FunctionNode accGroup = null;
                    // The "Account groups" folder is added only when at least one group matches
                    // the filter.
                    if (groups.Count > 0)
                    {
                        accGroup = new FunctionNode(Charting.Localization2.Translate("Account groups"));
                        accGroup.Image = groupIcon;
                        accGroup.SelectedImage = checkedGroupIcon;
                        accGroup.Object = new ObjectInfo(true);

                        if (footerVisible)
                        {
                            accGroup.Checkable = true;
                        }
                        AccountGroup group = null;
                        for (int i = 0; i < groups.Count; i++)
                        {
                            group = groups[i];
                            if (MatchesFilter(group.Name, searchConstraints))
                            {
                                accGroup.Children.Add(CreateGroupNode(group));
                                accountTree.SetCollapsedState(accGroup, true, false, true);
                            }
                        }
                        if (accGroup.Children.Count > 0)
                        {
                            accountTree.Nodes.Add(accGroup);
                        }
                    }

                    // A fresh map for each load, so nesting by user id never links to nodes of an
                    // earlier tree.
                    var structure = new Dictionary<string, FunctionNode>();

                    var userHidddenAccounts = new List<Account>();

                    foreach (var account in accounts)
                    {
                        // An account goes into the main tree when it belongs to the logged-in
                        // user, in MAM mode, or when the hidden bit is clear; otherwise it goes to
                        // the linked accounts folder.
                        if (account.User == global::Charting.UserSession.Current.DCache.LoginInfo.GetUser() || isMamMode || (((int)account.AccountVisibilityFlag) & LookupDialogHiddenFlag) != LookupDialogHiddenFlag)
                        {
                            AddAccountNode(account, accountTree, nodeTypes, searchConstraints, structure, true, null, false);
                        }
                        else
                        {
                            userHidddenAccounts.Add(account);
                        }
                    }

                    // Dynamic groups only get their nodes, checked when "All" was requested or
                    // their text is in filterList; no account node is created for them.
                    foreach (var userGroup in dynamicGroups)
                    {
                        var selected = isAllSelected || (filterList != null && filterList.Contains(userGroup.ToString()));
                        AddAccountNode(null, accountTree, nodeTypes, searchConstraints, structure,true,userGroup,selected);
                    }

                    // Linked accounts are added directly, without AddAccountNode, so they are
                    // neither nested by user nor marked as locked. The folder appears only if one
                    // of them matches the filter.
                    if (userHidddenAccounts.Count > 0)
                    {
                        FunctionNode hiddenAccountsGroup = new FunctionNode(Charting.Localization2.Translate("AdvancedAccountLookup.Linked accounts"));
                        hiddenAccountsGroup.Image = linkedIcon;
                        hiddenAccountsGroup.SelectedImage = linkedCheckedIcon;
                        hiddenAccountsGroup.Checkable = ShowSelectionFooter;

                        var added = false;
                        foreach (var account in userHidddenAccounts)
                        {
                            if (MatchesFilter(account.ToString(), searchConstraints))
                            {
                                added = true;
                                var acc = new FunctionNode(account.ToString());
                                acc.Object = new ObjectInfo(account, account.ToString());
                                acc.Checkable = footerVisible;
                                (acc.Object as ObjectInfo).UserID = account.UserID;
                                acc.Image = accountIcon;
                                acc.SelectedImage = checkedAccountIcon;
                                hiddenAccountsGroup.Children.Add(acc);
                                if (isAllSelected || (filterList != null && filterList.Contains(acc.Text)))
                                {
                                    selectedNodes.Add(acc);
                                }
                            }
                        }

                        if (added)
                        {
                            accountTree.Nodes.Add(hiddenAccountsGroup);
                        }
                    }
                    else if (accountTree.Nodes.Count == 1 && accountTree.Nodes[0].IsFolder)
                    {
                        // With no linked accounts at all and a single folder at the root, its
                        // children move up to the root and the folder is removed: one group G
                        // holding A1 and A2 shows as A1 and A2.
                        foreach (var child in accountTree.Nodes[0].Children)
                        {
                            accountTree.Nodes.Add(child);
                        }
                        accountTree.Nodes.RemoveAt(0);
                    }

                    // Everything is expanded first, and then each account-group child is set
                    // explicitly, so account groups get their own state no matter what the
                    // expand did.
                    accountTree.ExpandAll();
                    if (accGroup != null)
                    {
                        for (int i = 0; i < accGroup.Children.Count; i++)
                        {
                            accountTree.SetCollapsedState(accGroup.Children[i], true, true, true);
                        }
                    }
                    if (selectedNodes != null)
                    {
                        // The queued nodes are checked in one call, and isUpdatingChecks keeps
                        // OnNodeCheckChanged from rebuilding the footer for each of them.
                        isUpdatingChecks = true;
                        accountTree.SetNodesCheckState(selectedNodes, CheckState.Checked);
                        isUpdatingChecks = false;
                        accountTree.SelectedNodes.Clear();
                        // The first queued node is highlighted and scrolled into view, so the
                        // current selection is visible on opening.
                        if (selectedNodes.Count > 0)
                            accountTree.SelectedNode = selectedNodes[0];
                        if (selectedNodes.Count > 0)
                            accountTree.ScrollNodeIntoView(selectedNodes[0]);
                        // Setting null also resets isAllSelected, so a later reload for a filter
                        // change, which passes no selection, checks nothing.
                        SelectedAccountLogins = null;
                        filterList = null;
                        selectedNodes.Clear();
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Errors are logged and the load ends with whatever nodes were already added;
                    // drawing is resumed below in either case.
                    Utils.LogException(ex);
                }
                lastAccounts = data;
                accountTree.IsDrawingSuspended = false;
            }
            private void BeginLoadData(List<T> data, ArrayList selectedObjects)
            {
                // Loading is queued to the UI thread, which alone changes and paints the tree's
                // nodes, so callers return before the tree is filled. RunSelectionDialog and ShowForm
                // therefore show the form first, and the nodes appear once LoadData has run.
                ComboBoxHelper.UiThreadControl.BeginInvoke(new Action(() => LoadData(new object[] { data, selectedObjects })));
            }
            /// <summary>
            /// Runs the form as a modal dialog with no active combo. It returns the highlighted or
            /// checked items after OK, a double-click or Return, and an empty list otherwise.
            /// </summary>
            public static List<T> RunSelectionDialog(List<T> allAccounts, Form parentForm, bool allowMultiSelect, bool mamMode = false)
            {
                // While the form is already showing, no dialog opens and the caller gets an empty
                // list.
                if (Instance.Visible)
                {
                    return new List<T>();
                }
                // Events stay suppressed while the controls are configured, so setting the filter
                // box and the multi-select box neither marks a filter change nor toggles the
                // footer.
                sharedForm.suppressEvents = true;
                try
                {
                    ConfigureForDialog(allowMultiSelect, mamMode);

                    sharedForm.BeginLoadData(allAccounts, null);

                    #region calculate location

                    // The dialog is centred on the parent's screen; without a parent it keeps its
                    // last location. For a 1920x1080 screen at the origin and a 400x500 form, the
                    // location is (760, 290).
                    if (parentForm != null)
                    {
                        var scrBounds = Screen.PrimaryScreen.Bounds;
                        if (parentForm != null)
                        {
                            scrBounds = Screen.FromControl(parentForm).Bounds;
                        }
                        sharedForm.Location = new Point(scrBounds.X + scrBounds.Width / 2 - sharedForm.Width / 2, scrBounds.Y + scrBounds.Height / 2 - sharedForm.Height / 2);
                    }
                    sharedForm.suppressEvents = false;
                    #endregion
                    sharedForm.filterTextBox.Focus();
                    // As a dialog the form is not topmost and appears in the taskbar; ShowForm
                    // sets both back for the popup.
                    sharedForm.TopMost = false;
                    sharedForm.ShowInTaskbar = true;
                    // The modal run disables the other open forms; the runtime may enable them
                    // again only when the dialog closes, and this form only hides (OnClosing), so
                    // they are enabled here.
                    var enabledForms = Application.OpenForms.Cast<Form>().Where(f => f.Enabled).ToList();
                    sharedForm.ShowDialog(parentForm);
                    enabledForms.ForEach(f => f.Enabled = true);

                    #region getting result
                    // A result is produced only if OK, a double-click or Return set accountChosen.
                    // Cancel, Escape or closing the dialog gives an empty list.
                    if (sharedForm.accountChosen)
                    {
                        List<T> result;
                        // If the user turned multi-select off, the single highlighted node is the
                        // result; otherwise the checked leaves are. With no active combo, the
                        // "All" item is never returned.
                        if (!sharedForm.ShowSelectionFooter)
                        {
                            result = new List<T>();
                            var selectedItem = sharedForm.GetSelectedItem();
                            if (selectedItem != null) result.Add(selectedItem);
                        }
                        else
                        {
                            result = sharedForm.GetCheckedItems();
                        }
                        return result;
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // An error is logged and the caller gets an empty list.
                    Utils.LogException(ex);
                }
                finally
                {
                    sharedForm.suppressEvents = false;
                }
                return new List<T>();
            }
            /// <summary>
            /// Opens the non-modal popup for the combo passed as parameter. It fills the tree from
            /// the combo's items, checks its current selection and places the form at the given
            /// point or at the combo.
            /// </summary>
            public override void ShowForm(Point Location, object parameter = null)
            {
                var lookup = parameter as AccountLookupComboBox<T>;
                // Nothing happens while the form is showing or when the parameter is not an
                // account lookup of this T.
                if (Instance.Visible || lookup == null) return;
                sharedForm.suppressEvents = true;
                try
                {
                    ConfigureForLookup(lookup);

                    var accounts = new List<T>();
                    // The combo's "All" item (found by reference) and items that aren't a T are
                    // left out of the tree.
                    for (int i = 0; i < lookup.Items.Count; i++)
                    {
                        if (lookup.Items[i] == lookup.DefaultAllItem)
                        {
                            continue;
                        }
                        var user = lookup.Items[i] as T;
                        if (user != null) accounts.Add(user);

                    }
                    Point correctedLocation = Point.Empty;
                    sharedForm.BeginLoadData(accounts, lookup.SelectedObjects);
                    // A given location is used as it is. Otherwise the form goes 5 pixels up and
                    // left of the combo's screen position: a combo at (100, 40) in a parent whose
                    // client origin is (300, 200) on screen gives (395, 235), which
                    // CorrectPopupLocation may then move.
                    if (Location != Point.Empty)
                    {
                        correctedLocation = Location;
                        sharedForm.Location = Location;
                    }
                    else if (lookup.Parent != null)
                    {
                        correctedLocation = lookup.Parent.PointToScreen(lookup.Location);
                        correctedLocation.X -= 5;
                        correctedLocation.Y -= 5;
                        var screenLocation = new Rectangle(correctedLocation.X, correctedLocation.Y, sharedForm.Width, sharedForm.Height);
                        correctedLocation = AdvancedComboBox.CorrectPopupLocation(lookup, screenLocation, false);
                        sharedForm.Location = correctedLocation;
                    }
                    sharedForm.suppressEvents = false;
                    // The popup keeps one owner, the main window: under Mono a change of a form's owner
                    // (Form.RemoveOwnedForm) moves its window under a hidden parent, which would leave
                    // the popup unviewable at its next showing.
                    sharedForm.Owner = MainForm.Instance;
                    sharedForm.TopMost = true;
                    sharedForm.ShowInTaskbar = false;
                    // Under Mono a modal dialog (the basket's order dialog) disables every open form while it runs,
                    // the hidden popup of an earlier showing too: the popup is enabled again as it opens.
                    sharedForm.Enabled = true;
                    sharedForm.Show();
                    base.ShowForm(correctedLocation, parameter);
                    sharedForm.filterTextBox.Focus();

                    // On success the method ends here; after an error the combo is detached so
                    // that no later pick is written to it.
                    return;
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                    ClearActiveLookup();
                }
                finally
                {
                    sharedForm.suppressEvents = false;
                }
            }
            /// <summary>
            /// Binds the form to the combo and copies the combo's settings into it before the tree
            /// is filled.
            /// </summary>
            private static void ConfigureForLookup(AccountLookupComboBox<T> lookup)
            {
                ActiveLookup = lookup;
                // A single space is put in the box, and OnVisibleChanged clears it once the form
                // shows. filterString is set to null separately, so the first load is unfiltered.
                sharedForm.filterTextBox.Text = " ";
                // The select-all box starts checked when the combo currently shows "All".
                sharedForm.selectAllCheckBox.Checked = lookup.SelectedItemText == "All";
                // OK stays disabled until UpdateFooter finds a checked leaf.
                sharedForm.okButton.Enabled = false;
                sharedForm.filterString = null;
                sharedForm.accountChosen = false;
                sharedForm.multiSelectCheckBox.Visible = lookup.AllowMultySelect;
                sharedForm.filterTextBox.Visible = lookup.AllowSearch;
                sharedForm.Size = new System.Drawing.Size(320, 350);
                // ShowSelectAll is set before ShowSelectionFooter, so the footer setter decides in
                // the end whether the select-all box is visible.
                sharedForm.ShowSelectAll = lookup.AllowEmptySelection;
                sharedForm.ShowSelectionFooter = lookup.IsMultiSelected;
                sharedForm.multiSelectCheckBox.Checked = lookup.IsMultiSelected;
                sharedForm.isMamMode = false;
            }
            /// <summary>
            /// The dialog always starts in checkbox mode with multi-select checked and a visible
            /// filter box, at 400x500 pixels.
            /// </summary>
            private static void ConfigureForDialog(bool allowMultiSelect, bool mamMode)
            {
                ActiveLookup = null;
                sharedForm.filterTextBox.Text = "";
                sharedForm.selectAllCheckBox.Checked = false;
                sharedForm.okButton.Enabled = false;
                sharedForm.filterString = null;
                sharedForm.accountChosen = false;
                sharedForm.multiSelectCheckBox.Visible = allowMultiSelect;
                sharedForm.filterTextBox.Visible = true;
                sharedForm.Size = new System.Drawing.Size(400, 500);
                sharedForm.ShowSelectionFooter = true;
                sharedForm.multiSelectCheckBox.Checked = true;
                sharedForm.isMamMode = mamMode;
            }
            /// <summary>
            /// The tree is not rebuilt here; OnCacheUpdated reloads it on the next tick, so fast
            /// typing causes one reload per tick.
            /// </summary>
            private void OnFilterTextChanged(object sender, EventArgs e)
            {
                if (suppressEvents) return;
                filterChanged = true;
                filterString = ((AdvancedTextBox)sender).Text.ToLower();
            }
            /// <summary>
            /// Does nothing while the form is hidden. The flag is cleared before the reload is
            /// queued, so keystrokes made during the load trigger the next one.
            /// </summary>
            public void OnCacheUpdated()
            {
                if (!this.Visible) return;
                if (filterChanged)
                {
                    filterChanged = false;
                    BeginLoadData(lastAccounts, null);
                }
                // In checkbox mode the footer is rebuilt on every tick, whether or not a check
                // changed.
                if (footerVisible)
                {
                    UpdateFooter();
                }
            }
            /// <summary>
            /// Refreshes the OK button and the select-all box from the checked leaves. With 3 of 5
            /// checked, OK reads the translated "Select" text followed by " [3]" and the select-all
            /// box is cleared.
            /// </summary>
            private void UpdateFooter()
            {
                int totalAccountsCount = 0;
                var checkedNodes = new List<FunctionNode>();
                for (int i = 0; i < sharedForm.accountTree.Nodes.Count; i++)
                {
                    sharedForm.CollectCheckedNodes(sharedForm.accountTree.Nodes[i], checkedNodes,ref totalAccountsCount);
                }
                okButton.Enabled = checkedNodes.Count > 0;

                var acceptText = Charting.Localization2.Translate("AdvancedAccountLookup.Select");
                this.okButton.Text = checkedNodes.Count > 0 ? (acceptText + " [" + checkedNodes.Count.ToString() + "]") : acceptText;
                // An empty tree gives 0 checked of 0, so the select-all box turns checked while OK
                // stays disabled.
                var value = checkedNodes.Count == totalAccountsCount;
                if (selectAllCheckBox.Checked != value)
                {
                    // Setting the select-all box under suppressEvents keeps its handler from
                    // checking or clearing every node again.
                    suppressEvents = true;
                    selectAllCheckBox.Checked = value;
                    suppressEvents = false;
                }
            }
            /// <summary>
            /// KeyPreview is on, so Escape and Return reach here from the filter box and the tree
            /// as well.
            /// </summary>
            protected override void OnKeyDown(KeyEventArgs e)
            {
                base.OnKeyDown(e);
                if (e.KeyCode == Keys.Escape)
                {
                    // Escape hides the form without setting accountChosen, so the dialog then
                    // returns an empty list.
                    HideForm();
                }
                else if (e.KeyCode == Keys.Return)
                {
                    // Return does nothing while no node with an entry is highlighted.
                    if (accountTree.SelectedNode == null || (accountTree.SelectedNode.Object as ObjectInfo) == null)
                    {
                        return;
                    }
                    // Without checkboxes Return picks the node as a double-click does; in dialog mode
                    // there is no active lookup, so the dialog reads the highlighted node.
                    if (!footerVisible)
                    {
                        accountChosen = true;
                    }
                    HideForm();
                    // In popup mode Return writes the highlighted node to the combo even in
                    // checkbox mode, and it raises no editing-finished notice, unlike a
                    // double-click.
                    if (ActiveLookup != null && accountTree.SelectedNode != null && accountTree.SelectedNode.Object is ObjectInfo)
                    {
                        ActiveLookup.SelectedItem = (accountTree.SelectedNode.Object as ObjectInfo).Object;
                        ActiveLookup.SelectAll();
                        ActiveLookup.SelectionApplied?.Invoke(ActiveLookup.SelectedItems);
                    }
                    ClearActiveLookup();
                }
            }
            /// <summary>
            /// The footer's select-all box takes the confirm-area colour, the other controls the
            /// window background.
            /// </summary>
            public override void ThemeChanged()
            {
                base.ThemeChanged();
                filterTextBox.ThemeChanged();
                accountTree.ThemeChanged();
                accountTree.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
                this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
                multiSelectCheckBox.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
                selectAllCheckBox.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_ConfirmAreaBackgroundColor;
            }
            /// <summary>
            /// Reloads every tree icon from the current theme; nodes built before a theme change
            /// keep the images they were given.
            /// </summary>
            private static void LoadIcons()
            {
                userIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user.png", false);
                lockedUserIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_locked.png", false);
                groupIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_group.png",false);
                accountIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_account.png", false);
                checkedUserIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_checked.png", false);
                checkedLockedIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_locked_checked.png", false);
                checkedGroupIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_group_checked.png", false);
                checkedAccountIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_account_checked.png", false);

                closedEndIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_ClosedEnd.png", false);
                closedEndCheckedIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_ClosedEnd_Checked.png", false);

                openedEndIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_OpenedEnd.png", false);
                openedEndCheckedIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_OpenedEnd_checked.png", false);

                mamIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_MAM.png", false);
                mamCheckedIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_MAM_checked.png", false);

                linkedIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_Linked.png", false);
                linkedCheckedIcon = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_user_Linked_checked.png", false);
            }
            /// <summary>
            /// OK starts with the translated "Add" text; UpdateFooter replaces it with the "Select"
            /// text on the next update in checkbox mode.
            /// </summary>
            public override void Localize()
            {
                okButton.Text = Charting.Localization2.Translate("AdvancedAccountLookup.Add");
                cancelButton.Text = Charting.Localization2.Translate("AdvancedAccountLookup.Cancel");
                selectAllCheckBox.Text = Charting.Localization2.Translate("AdvancedAccountLookup.Select All");
                multiSelectCheckBox.Text = Charting.Localization2.Translate("AdvancedAccountLookup.Multy select");
                filterTextBox.WatermarkText = Charting.Localization2.Translate("AdvancedAccountLookup.filterTextBox.WatermarkText");
            }
            protected override void OnShown(EventArgs e)
            {
                base.OnShown(e);
                filterTextBox.Focus();
                selectAllCheckBox.SendToBack();
            }
            /// <summary>
            /// Each time the form shows, focus goes to the filter box and the tree layout is
            /// rebuilt.
            /// </summary>
            protected override void OnVisibleChanged(EventArgs e)
            {
                base.OnVisibleChanged(e);
                if (this.Visible)
                {
                    filterTextBox.Focus();
                    // The placeholder space set by ConfigureForLookup is cleared with events
                    // suppressed, so no filter change is recorded and no reload follows.
                    if (filterTextBox.Text == " ")
                    {
                        suppressEvents = true;
                        filterTextBox.Text = string.Empty;
                        suppressEvents = false;
                    }
                    accountTree.InvalidateLayout();
                }
            }
            /// <summary>
            /// Closing is cancelled and the form only hides, so the one shared form and its
            /// controls can be shown again.
            /// </summary>
            protected override void OnClosing(CancelEventArgs e)
            {
                e.Cancel = true;
                HideForm();
                base.OnClosing(e);
            }
            private void OnChildLostFocus(object sender, EventArgs e)
            {
                // The non-modal popup hides once focus leaves all of its own controls. The modal
                // dialog ignores this and is closed only by OK, Cancel or Escape. The tree is asked
                // whether it holds the window focus (ContainsFocus): under Mono its Focused turns
                // true only after the filter box has lost the focus to it.
                if (!this.Modal && !filterTextBox.ContainsFocus && !accountTree.ContainsFocus && !multiSelectCheckBox.Focused && !selectAllCheckBox.Focused && !okButton.Focused && !cancelButton.Focused)
                {
                    HideForm();
                }
            }
            /// <summary>
            /// Down moves the focus from the filter box into the tree, where the arrow keys and
            /// Return pick a node.
            /// </summary>
            private void OnFilterKeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Down)
                {
                    accountTree.Focus();
                }
            }
            /// <summary>
            /// Removes the tick handler and forgets the shared form, so the next Instance call
            /// builds a new form.
            /// </summary>
            protected override void OnClosed(EventArgs e)
            {
                MainForm.Instance.GuiTick6 -= OnCacheUpdated;
                base.OnClosed(e);
                sharedForm = null;
                this.HideForm();
            }
            /// <summary>
            /// Detaches the combo after a pick, so later actions in the form cannot write into it.
            /// </summary>
            private static void ClearActiveLookup()
            {
                ActiveLookup = null;
            }
        }
    }
}
