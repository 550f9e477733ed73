/*
 * Hosts a chat view made of a contact and room list on the left, a header for the selected
 * conversation, a message area with a send box, and a report view that takes the message area's
 * place in mail mode. The constructor builds the controls, subscribes handlers to the chat cache,
 * then applies the theme and localization. Most cache events only set the contactsDirty,
 * controlsDirty and messagesDirty flags, and ProcessPendingUpdates acts on them later: it rebuilds
 * the list, posts a visibility update, resorts the rows and reloads messages. Choosing a row sets
 * SelectedRoom, which copies the room's member accounts into the member lookup and marks messages
 * and controls dirty. Room creation, renaming, member edits and deletion go to the chat cache, and
 * Dispose removes the same seven listeners the constructor added.
 */
using System;
using System.Text;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using App.Chat;
using AccountLookup;
using QuickTables;
using HotKeys;
using Panels;
using Grid;
using Orders2;
using Localization;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    public partial class NewChatPanel : UserControl, ILocalizable, IThemeListener, IDisposable
    {
        /// <summary>
        /// Base name for new rooms. GetNewRoomName adds a number to it only when a listed row
        /// already has exactly this name.
        /// </summary>
        const string DEFAULT_ROOM_NAME = "Conversation";
        private string newRoomName = DEFAULT_ROOM_NAME;

        const string MEMBERS_ADD = "";
        /// <summary>
        /// Text placed after the member count in membersLink. Localize replaces it with the
        /// localized string, but the link text itself changes only when the header or member count
        /// is next updated.
        /// </summary>
        private string memberTip;

        private IContainer components;

        private Panel mainPanel;
        private Panel messageWrapperPanel;
        private ChatMessagePanel messagePanel;
        private ReportViewer reportPanel;
        /// <summary>
        /// Bound to reportPanel.SetGenerate in CreateControls. OnMembersChanged calls it with the
        /// room's users so the report view can show them.
        /// </summary>
        private Action<List<User>> showRoomUsers;
        private Panel panelControlsTable;
        private AppSettings.Splitter sendSplitter;
        private AppSettings.Splitter leftSplitter;
        private Panel sendPanel;
        /// <summary>
        /// Preferred send box height, kept in step with the send splitter. OnResize uses it as the
        /// target height whenever the control is tall enough.
        /// </summary>
        private int sendPanelHeight;
        private MessageTextBox messageTextBox;
        private Panel sendButtonPanel;
        private AdvancedButton sendButton;
        private Panel leftPanel;
        /// <summary>
        /// Preferred contact list width, kept in step with the left splitter. OnResize uses it as
        /// the target width whenever the control is wide enough.
        /// </summary>
        private int leftPanelWidth;
        private Panel searchPanel;
        private AdvancedTextBox searchTextBox;
        private Panel addRoomPanel;
        private AdvancedButton addRoomButton;
        private Panel modePanel;
        private AdvancedButton chatButton;
        private AdvancedButton mailButton;
        private AdvancedButton addUserButton;
        private AdvancedLabel roomNameLabel;
        private AppSettings.AdvancedLinkLabel membersLink;
        private PictureBox categoryPictureBox;
        private AdvancedAccountLookup memberLookup;
        private QuickTable2 contactTable;

        private AccountToolStrip roomListMenu;
        private AccountToolStrip messageListMenu;
        private ToolStripMenuItem renameMenuItem;
        private ToolStripMenuItem deleteMenuItem;
        private ToolStripMenuItem markAsReadMenuItem;
        private ToolStripMenuItem copyMenuItem;
        private ToolStripMenuItem copyMessageMenuItem;
        private ToolStripMenuItem selectAllMenuItem;
        private ToolStripMenuItem showSeparateMenuItem;

        private Image userOnlineIcon;
        private Image userOfflineIcon;
        private Image notificationIcon;
        private Image notificationHoverIcon;
        private Image customRoomIcon;
        private Image supportRoomIcon;
        private Image userOnlineHeaderIcon;
        private Image userOfflineHeaderIcon;
        private Image customRoomHeaderIcon;
        private Image supportRoomHeaderIcon;
        private Image addRoomDefaultImage;
        private Image addRoomClickImage;
        private Image addRoomHoverImage;

        /// <summary>
        /// Backing field for SelectedRoom. The setter compares by reference, so only a different
        /// object counts as a change.
        /// </summary>
        private Calendar.ContactInfo selectedRoom;
        /// <summary>
        /// Set in LoadState. When false, room creation, deletion, renaming, the member picker and
        /// the members link are all unavailable.
        /// </summary>
        private bool isAddChatVisible;
        /// <summary>
        /// True while LoadMemberAccounts refills memberLookup, so OnMembersChanged ignores the
        /// selection events that the refill raises.
        /// </summary>
        private bool isLoadingMembers;
        /// <summary>
        /// The three dirty flags are set by event handlers and cleared by ProcessPendingUpdates
        /// just before it does the matching work.
        /// </summary>
        private bool contactsDirty;
        private bool controlsDirty;
        private bool messagesDirty;
        /// <summary>
        /// When false, UpdateSendingProgress runs only while this control's parent is the active
        /// form of its form group.
        /// </summary>
        private bool updateWhenInactive;
        /// <summary>
        /// Lower-cased search text. RebuildContactList keeps only contacts whose lower-cased name
        /// contains it, and an empty filter keeps every contact.
        /// </summary>
        private string searchFilter;
        /// <summary>
        /// Id kept by SelectRoomById when no row matched yet. The next RebuildContactList selects
        /// the matching row and clears it.
        /// </summary>
        private string contactToSelect;

        public bool ToolbarsVisible
        {
            // Write-only property. One value shows or hides both the search row and the header
            // row.
            set { searchPanel.Visible = panelControlsTable.Visible = value; }
        }

        public Calendar.ContactInfo SelectedRoom
        {
            get { return selectedRoom; }
            set
            {
                // Assigning the object that is already selected does nothing, so the lookup is not
                // rebuilt and messages are not reloaded. A different object with the same
                // ContactCode still counts as a change.
                if (ReferenceEquals(selectedRoom, value))
                    return;
                selectedRoom = value;

                // Only room contacts update memberLookup. Selecting a single user leaves the
                // lookup's previous text unchanged.
                Calendar.ContactRoomInfo room = selectedRoom as Calendar.ContactRoomInfo;
                if (room != null)
                {
                    // Room contacts are resolved to users by login, and every account of each user
                    // is added to a comma-separated string. Contacts with no matching user are
                    // skipped. For example, users with accounts a1, a2 and b1 give "a1,a2,b1,"
                    // including the trailing comma.
                    List<Calendar.ContactInfo> contacts = room.GetRoomContacts();
                    if (contacts.Count == 0)
                    {
                        // A room with no contacts clears both the text and the chosen index, so
                        // none of the previous room's members carries over.
                        memberLookup.SelectedItems = string.Empty;
                        memberLookup.SelectedIndex = -1;
                    }
                    else
                    {
                        StringBuilder addresses = new StringBuilder();
                        for (int i = 0; i < contacts.Count; i++)
                        {
                            User user = AppContext2.AppContext.CurrentUser().Cache.GetUserByLogin(contacts[i].NameFull);
                            if (user != null)
                            {
                                for (int j = 0; j < user.Accounts.Count; j++)
                                    addresses.Append(user.Accounts[j].ToString() + ",");
                            }
                        }
                        memberLookup.SelectedItems = addresses.ToString();
                    }
                }

                // ProcessPendingUpdates reloads the messages and the control visibility later. The
                // header is posted with BeginInvoke only once a window handle exists, because
                // BeginInvoke needs one; before that, the header is not refreshed here.
                messagesDirty = true;
                controlsDirty = true;
                if (Created)
                    BeginInvoke(new ActionCallback(UpdateRoomHeader));
            }
        }

        public NewChatPanel()
        {
            // membersLink and both menus are created before CreateControls, because CreateControls
            // configures membersLink and CreateMenus adds items to both menus.
            membersLink = new AppSettings.AdvancedLinkLabel();
            memberTip = MEMBERS_ADD;

            roomListMenu = new AccountToolStrip();
            messageListMenu = new AccountToolStrip();

            searchFilter = string.Empty;
            InitializeComponent();

            // The chat cache comes from the current user's data cache. Every listener below is
            // registered on it, and Dispose unregisters them.
            chatCache = AppContext2.AppContext.CurrentUser().Cache.GetChatCache();
            CreateControls();

            // Seven listeners are added here, and Dispose removes exactly the same seven. A
            // listener added here without a matching removal there stays subscribed to the cache
            // after disposal.
            chatCache.AddMessageListener(OnMessageReceived);
            chatCache.AddReloadListener(OnContactsReloaded);
            chatCache.AddContactChangedListener(OnContactChanged);
            chatCache.AddContactAddedListener(OnContactAdded);
            chatCache.AddContactRemovedListener(OnContactRemoved);
            chatCache.AddRoomMembersListener(OnRoomMembersChanged);
            chatCache.AddStyleListener(OnChatStyleChanged);

            // Both menus get the renderer returned by ButtonImages.Current2, cast to
            // ToolStripRenderer, and an Opening handler that shows or hides items for the current
            // selection.
            if (roomListMenu != null)
                roomListMenu.Renderer = (ToolStripRenderer)ButtonImages.Current2();
            roomListMenu.Opening += OnRoomListMenuOpening;
            if (messageListMenu != null)
                messageListMenu.Renderer = (ToolStripRenderer)ButtonImages.Current2();
            messageListMenu.Opening += OnMessageListMenuOpening;

            // ThemeChanged and Localize must run after CreateControls, because they use
            // addRoomButton, sendButton and the contact table without checking for null.
            ThemeChanged();
            Localize();
        }

        #region Set Up

        /// <summary>
        /// Builds every child control. Each container adds its Fill child first and its edge-docked
        /// children after it. WinForms docks children starting from the last one added, so each
        /// Fill child gets whatever space the edge-docked siblings leave.
        /// </summary>
        private void CreateControls()
        {
            mainPanel = new Panel();
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Padding = new Padding(0, 0, 3, 4);

            messageWrapperPanel = new Panel();
            messageWrapperPanel.Dock = DockStyle.Fill;
            mainPanel.Controls.Add(messageWrapperPanel);

            messagePanel = new ChatMessagePanel();
            messagePanel.Dock = DockStyle.Fill;
            messageWrapperPanel.Controls.Add(messagePanel);

            reportPanel = new ReportViewer();
            reportPanel.Dock = DockStyle.Fill;
            // reportPanel shares mainPanel with messageWrapperPanel. SetMode shows exactly one of
            // them.
            mainPanel.Controls.Add(reportPanel);
            reportPanel.Visible = false;

            // The method group binds this particular reportPanel instance to the delegate.
            showRoomUsers = reportPanel.SetGenerate;

            panelControlsTable = new Panel();
            panelControlsTable.Dock = DockStyle.Top;
            panelControlsTable.Height = 31;
            panelControlsTable.Padding = new Padding(0, 0, 0, 5);
            mainPanel.Controls.Add(panelControlsTable);

            sendSplitter = new AppSettings.Splitter();
            sendSplitter.Dock = DockStyle.Bottom;
            sendSplitter.Location = new Point(210, 469);
            sendSplitter.Size = new Size(490, 5);

            // The splitter is docked at the bottom, above sendPanel, which is added after it.
            // Dragging it resizes sendPanel, and OnSendSplitterMoved records the new height.
            messageWrapperPanel.Controls.Add(sendSplitter);

            sendSplitter.SplitterMoved += OnSendSplitterMoved;

            sendPanel = new Panel();
            sendPanel.Dock = DockStyle.Bottom;
            sendPanel.Height = 56;
            messageWrapperPanel.Controls.Add(sendPanel);
            // Matches the initial send panel height, so the first OnResize aims for 56 pixels.
            sendPanelHeight = 56;

            messageTextBox = new MessageTextBox();
            messageTextBox.Dock = DockStyle.Fill;
            messageTextBox.Multiline = true;
            messageTextBox.KeyDown += OnMessageKeyDown;
            messageTextBox.TextChanged += OnMessageTextChanged;

            sendPanel.Controls.Add(messageTextBox);

            sendButtonPanel = new Panel();
            sendButtonPanel.Dock = DockStyle.Right;
            sendButtonPanel.Width = 30;
            sendButtonPanel.Padding = new Padding(5, 0, 0, 0);
            sendButtonPanel.Resize += OnSendButtonPanelResize;

            sendPanel.Controls.Add(sendButtonPanel);

            sendButton = new AdvancedButton();
            sendButton.Size = new Size(25, 25);
            // Places the button in the bottom-left corner inside the panel's left padding: y is
            // the panel height minus 25. OnSendButtonPanelResize repeats this calculation whenever
            // the docked panel changes height.
            sendButton.Location = new Point(sendButtonPanel.Padding.Left, sendButtonPanel.Height - sendButton.Height);

            sendButton.Click += OnSendClick;

            // The button stays disabled until OnMessageTextChanged sees non-blank text and the
            // connection check passes.
            sendButton.Enabled = false;

            sendButtonPanel.Controls.Add(sendButton);

            leftPanel = new Panel();
            leftPanel.Dock = DockStyle.Left;
            leftPanel.Width = 200;
            leftPanel.MinimumSize = new Size(150, 350);
            // Hidden at first. UpdateControlsVisibility shows it in admin mode or when the cache
            // holds more than one contact.
            leftPanel.Visible = false;
            leftPanel.Padding = new Padding(4, 0, 0, 4);
            leftPanelWidth = leftPanel.Width;

            searchPanel = new Panel();
            searchPanel.Dock = DockStyle.Top;
            searchPanel.Height = 31;
            searchPanel.Padding = new Padding(0, 3, 0, 2);

            leftPanel.Controls.Add(searchPanel);

            searchTextBox = new AdvancedTextBox();
            searchTextBox.Dock = DockStyle.Fill;
            searchTextBox.TextChanged += OnSearchTextChanged;
            searchTextBox.Size = new Size(175, 22);

            searchPanel.Controls.Add(searchTextBox);

            addRoomPanel = new Panel();
            addRoomPanel.Dock = DockStyle.Right;
            addRoomPanel.Size = new Size(25, 31);
            addRoomPanel.Padding = new Padding(5, 0, 0, 5);

            searchPanel.Controls.Add(addRoomPanel);

            addRoomButton = new AdvancedButton();
            addRoomButton.Dock = DockStyle.Left;
            addRoomButton.Size = new Size(20, 21);
            addRoomButton.MinimumSize = new Size(20, 21);
            addRoomButton.Click += OnAddRoomClick;
            addRoomButton.Image = null;
            addRoomButton.ImageAlign = ContentAlignment.MiddleCenter;

            addRoomPanel.Controls.Add(addRoomButton);

            modePanel = new Panel();
            modePanel.Dock = DockStyle.Right;
            modePanel.Height = 21;
            // The mode switch appears only when BrandingSettings reports mail as enabled. The
            // "show separate" menu item uses the same check.
            modePanel.Visible = BrandingSettings.IsMailEnabled();
            modePanel.Padding = new Padding(0, 3, 0, 2);

            chatButton = new AdvancedButton();
            chatButton.Dock = DockStyle.Right;
            chatButton.Size = new Size(98, 21);
            chatButton.TextAlign = ContentAlignment.MiddleCenter;
            chatButton.Text = "Chat";
            chatButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
            chatButton.Click += OnChatButtonClick;

            mailButton = new AdvancedButton();
            mailButton.Dock = DockStyle.Right;
            mailButton.Size = new Size(98, 21);
            mailButton.TextAlign = ContentAlignment.MiddleCenter;
            mailButton.Text = "Mail";
            mailButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
            mailButton.Click += OnMailButtonClick;

            // The group object is not stored in a field. SetMode still sets Checked on both
            // buttons itself.
            new AdvancedButtonGroup(new List<AdvancedButton>() { chatButton, mailButton });

            modePanel.Controls.Add(chatButton);
            modePanel.Controls.Add(mailButton);

            panelControlsTable.Controls.Add(modePanel);

            addUserButton = new AdvancedButton();
            addUserButton.Size = new Size(100, 21);
            // The x position is taken from panelControlsTable's width at construction time. When
            // mail is enabled, it also leaves room for modePanel plus a 6-pixel gap. The right
            // anchor then keeps that distance from the right edge as the header resizes.
            addUserButton.Location = new Point(panelControlsTable.Width - addUserButton.Width - (BrandingSettings.IsMailEnabled() ? modePanel.Width + 6 : 0), 3);
            addUserButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            addUserButton.Image = null;
            addUserButton.ImageAlign = ContentAlignment.MiddleCenter;
            addUserButton.Click += OnAddUserClick;
            addUserButton.Visible = false;
            addUserButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;

            panelControlsTable.Controls.Add(addUserButton);

            Panel _ContactNamePanel = new Panel();
            _ContactNamePanel.Dock = DockStyle.Fill;
            _ContactNamePanel.Height = 27;

            panelControlsTable.Controls.Add(_ContactNamePanel);

            roomNameLabel = new AdvancedLabel();
            roomNameLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            roomNameLabel.TextAlign = ContentAlignment.TopLeft;
            // The label and the link are placed at fixed positions: the label at y -1 with height
            // 14, the link at y 14 with height 11. When the link is hidden, the label grows to a
            // height of 25.
            roomNameLabel.Location = new Point(0, -1);
            roomNameLabel.Text = "";
            roomNameLabel.Size = new Size(450, 14);
            roomNameLabel.MaximumSize = new Size(450, 14);
            roomNameLabel.Font = ThemeManager.Current2().ThemePalette.Font_12px_regular;
            roomNameLabel.Padding = new Padding(0);
            roomNameLabel.Margin = new Padding(0);
            roomNameLabel.AutoSize = false;
            _ContactNamePanel.Controls.Add(roomNameLabel);
            membersLink.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            membersLink.TextAlign = ContentAlignment.BottomLeft;
            membersLink.Text = "";
            membersLink.Height = 11;
            membersLink.Location = new Point(0, 14);
            membersLink.LinkColor = ThemeManager.Current2().ThemePalette.ChatMemberLabelForeColor;
            membersLink.Padding = new Padding(0);
            membersLink.Margin = new Padding(0);
            membersLink.LinkClicked += OnMembersLinkClicked;
            membersLink.LinkBehavior = LinkBehavior.AlwaysUnderline;
            membersLink.MouseLeave += OnMembersLinkMouseLeave;
            membersLink.MouseEnter += OnMembersLinkMouseEnter;

            _ContactNamePanel.Controls.Add(membersLink);

            Panel _CategoryImagePanel = new Panel();
            _CategoryImagePanel.Dock = DockStyle.Left;
            _CategoryImagePanel.Padding = new Padding(0, 1, 0, 0);
            _CategoryImagePanel.Size = new Size(24, 27);

            panelControlsTable.Controls.Add(_CategoryImagePanel);

            categoryPictureBox = new PictureBox();
            categoryPictureBox.Image = null;
            categoryPictureBox.Dock = DockStyle.Fill;
            categoryPictureBox.Size = new Size(24, 25);

            _CategoryImagePanel.Controls.Add(categoryPictureBox);

            // Must run after leftPanel exists, because the table is added to it, and before
            // CreateMenus, which assigns contactTable.RowMenu.
            CreateContactTable();

            // Added to this control between mainPanel and leftPanel. Moving it stores the splitter
            // position as the preferred list width.
            leftSplitter = new AppSettings.Splitter();
            leftSplitter.Location = new Point(205, 39);
            leftSplitter.Size = new Size(5, 525);

            leftSplitter.SplitterMoved += OnLeftSplitterMoved;

            // Kept invisible. ShowMemberPicker opens the shared lookup form against it, and its
            // SelectedItems string holds the comma-separated member accounts. Selection changes,
            // reselection and finished edits all lead to OnMembersChanged.
            memberLookup = new AdvancedAccountLookup();
            memberLookup.RootVisible = true;
            memberLookup.LeafsVisible = true;
            memberLookup.BranchsVisible = true;
            memberLookup.LeafsSelectable = false;

            memberLookup.Dock = DockStyle.Right;
            memberLookup.Visible = false;

            memberLookup.SelectedItemsChanged += OnMembersChanged;
            memberLookup.SameItemReselected += OnMembersChanged;
            memberLookup.EditingFinished += OnMemberEditingFinished;

            _ContactNamePanel.Controls.Add(memberLookup);

            Controls.Add(mainPanel);
            Controls.Add(leftSplitter);
            Controls.Add(leftPanel);

            CreateMenus();

            // LoadState fills the member lookup and raises the dirty flags. SetMode then starts
            // the panel in messages mode rather than the report view.
            LoadState();
            SetMode(ChatMode.Messages);
        }

        /// <summary>
        /// The members link uses the hover colour while the pointer is over it and goes back to the
        /// normal colour on leave.
        /// </summary>
        private void OnMembersLinkMouseEnter(object sender, EventArgs e)
        {
            membersLink.LinkColor = ThemeManager.Current2().ThemePalette.ChatMemberLabelHoverColor;
        }

        private void OnMembersLinkMouseLeave(object sender, EventArgs e)
        {
            membersLink.LinkColor = ThemeManager.Current2().ThemePalette.ChatMemberLabelForeColor;
        }

        /// <summary>
        /// Builds the room list menu and the message menu. Each item's text is localized at
        /// creation, and OnRoomListMenuOpening and OnMessageListMenuOpening decide visibility and
        /// enabled state each time a menu opens.
        /// </summary>
        private void CreateMenus()
        {
            renameMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.newChat.menu.rename"));
            renameMenuItem.Click += OnRenameClick;
            renameMenuItem.Tag = "panel.newChat.menu.rename";
            roomListMenu.Items.Add(renameMenuItem);

            deleteMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.newChat.menu.delete"));
            deleteMenuItem.Click += OnDeleteClick;
            deleteMenuItem.Tag = "panel.newChat.menu.delete";
            roomListMenu.Items.Add(deleteMenuItem);

            markAsReadMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.newChat.menu.markAsRead"));
            markAsReadMenuItem.Click += OnMarkAsReadClick;
            markAsReadMenuItem.Tag = "markAsRead";
            roomListMenu.Items.Add(markAsReadMenuItem);

            // The table shows this menu for right-clicked rows.
            contactTable.RowMenu = roomListMenu;

            copyMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.newChat.menu.copy"));
            copyMenuItem.Click += OnCopyClick;
            copyMenuItem.Tag = "copy";
            messageListMenu.Items.Add(copyMenuItem);

            copyMessageMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.newChat.menu.copyMessage"));
            copyMessageMenuItem.Click += OnCopyMessageClick;
            copyMessageMenuItem.Tag = "copyOneMessage";
            messageListMenu.Items.Add(copyMessageMenuItem);

            selectAllMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.newChat.menu.selectAll"));
            selectAllMenuItem.Click += OnSelectAllClick;
            selectAllMenuItem.Tag = "select all";
            messageListMenu.Items.Add(selectAllMenuItem);

            showSeparateMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.newChat.menu.showSeparate"));
            showSeparateMenuItem.Click += OnShowSeparateClick;
            showSeparateMenuItem.Tag = "show separate";
            showSeparateMenuItem.Visible = BrandingSettings.IsMailEnabled();
            // Shown only when mail is enabled, the same condition as the mode switch.
            messageListMenu.Items.Add(showSeparateMenuItem);

            // The message panel opens this menu for right-clicks on messages.
            messagePanel.MessageListMenu = messageListMenu;
        }

        private void CreateContactTable()
        {
            contactTable = new QuickTable2();
            // The columns come from a template item with a null contact and the current user's
            // contact column set. Parent is read during construction, before this control is added
            // to a parent, so the cast yields null here.
            contactTable.InitColumns(new ChatUserItem((Calendar.ContactInfo)null, AppContext2.AppContext.CurrentUser().GetContactColumns()), Parent as ApplicationPanel);
            contactTable.SizeMode = GridSizeMode.Fill;
            contactTable.FullRowSelect = true;
            contactTable.MultiSelect = false;
            contactTable.StretchEnabled = false;
            contactTable.Borderless = true;
            contactTable.HeaderVisible = false;
            contactTable.EmptyTableText = "No contacts";
            contactTable.EnableColumnToolTip = false;
            contactTable.EnableCellToolTip = false;
            contactTable.Dock = DockStyle.Fill;
            contactTable.SelectedRowChanged += OnContactSelected;
            contactTable.SelectionMode = QuickTables.SelectionMode.SingleRow;
            contactTable.AfterEdit += OnContactCellEdited;

            leftPanel.Controls.Add(contactTable);
            contactTable.BringToFront();

            // Column 2 holds the notification icon set in CreateContactRow. It gets a fixed width
            // of 25 and right alignment. Column 0 holds the category image and column 1 the name.
            contactTable.tableColumns[2].FixedWidth = true;
            contactTable.tableColumns[2].Width = 25d;
            contactTable.tableColumns[2].Alignment = DataGridViewContentAlignment.MiddleRight;

            contactTable.ApplyColumns(contactTable.Columns.ToList());
            contactTable.EnableCellHoverHandler = false;
            contactTable.MaximumHoverDist = 25;
        }

        /// <summary>
        /// Posted through BeginInvoke from ProcessPendingUpdates. The list is shown in admin mode
        /// or when there is more than one contact. For example, a non-admin user with a single
        /// contact sees no list at all.
        /// </summary>
        private void UpdateControlsVisibility()
        {
            // addRoomPanel is null until CreateControls has run, so an earlier call does nothing.
            if (addRoomPanel == null)
                return;

            bool showLeftPanel = isAddChatVisible || chatCache.GetContacts().Count > 1;

            bool privateChatSelected = SelectedRoom != null && SelectedRoom.IsRoom && (SelectedRoom as Calendar.ContactRoomInfo).RoomType == Calendar.ContactRoomType.Private;

            addRoomPanel.Visible = isAddChatVisible;
            // The add-user button needs both admin mode and a private room selection.
            addUserButton.Visible = isAddChatVisible & privateChatSelected;
            addRoomButton.Visible = isAddChatVisible;
            membersLink.Visible = isAddChatVisible;

            // Without the members link, the room name label takes the link's space as well.
            roomNameLabel.Height = isAddChatVisible ? 14 : 25;

            leftPanel.Visible = showLeftPanel;
        }

        /// <summary>
        /// Updates only the category image of the changed contact's row, then redraws the whole
        /// table. A contact with no row, for example one hidden by the search filter, still causes
        /// the redraw.
        /// </summary>
        private void OnContactChanged(Calendar.ContactInfo info)
        {
            TreeRow row = contactTable.FindRowByItemCode(info.ContactCode);
            if (row != null && row.Cells.Count > 0)
            {
                row.Cells[0].Format.Image = GetCategoryPicture(info);
                row.NeedsRedraw = true;
            }

            contactTable.Redraw(true);
        }

        /// <summary>
        /// A full reload only sets flags. The list and visibility are rebuilt on the next
        /// ProcessPendingUpdates.
        /// </summary>
        private void OnContactsReloaded()
        {
            contactsDirty = true;
            controlsDirty = true;
        }

        /// <summary>
        /// Messages for other conversations are ignored here. Only the open conversation gets the
        /// new message appended, with the display name of its conversation entry.
        /// </summary>
        private void OnMessageReceived(Calendar.MessageInfo message)
        {
            if (SelectedRoom == null || SelectedRoom.ContactCode != message.Contact.ContactCode)
                return;
            messagePanel.AddMessage(message, chatCache.GetConversations()[SelectedRoom.ContactCode].GetDisplayName());
        }

        /// <summary>
        /// When the removed contact was the open one and rows remain, the first sorted row is
        /// selected. When no rows remain, SelectedRoom keeps pointing at the removed contact.
        /// </summary>
        private void OnContactRemoved(Calendar.ContactInfo info)
        {
            contactTable.RemoveRowByItemCode(info.ContactCode);
            if (SelectedRoom != null
                && SelectedRoom.ContactCode == info.ContactCode
                && contactTable.SortedRows.Count > 0)
                contactTable.SelectRow(contactTable.SortedRows[0]);

            controlsDirty = true;

            contactTable.RefreshAsync();
        }

        private void OnContactAdded(Calendar.ContactInfo info)
        {
            // The new row is created directly rather than through a full rebuild, and
            // controlsDirty lets the list visibility react to the new contact count.
            CreateContactRow(info);
            controlsDirty = true;

            contactTable.RefreshAsync();
        }

        private void OnSendButtonPanelResize(object sender, EventArgs e)
        {
            if (sendButton != null && sendButtonPanel != null)
                sendButton.Location = new Point(sendButtonPanel.Padding.Left, sendButtonPanel.Height - sendButton.Height);
        }

        /// <summary>
        /// Works only in admin mode. Creates a private room with the current user as its only
        /// member, adds it to the cache's contact dictionary, and sends the creation with its name
        /// as the NEW_ROOM_NAME parameter. The new row then opens its name cell for editing and
        /// becomes the selection.
        /// </summary>
        public void CreateRoom()
        {
            if (!isAddChatVisible)
                return;

            string roomName = GetNewRoomName();

            Calendar.ContactRoomInfo roomRow = new Calendar.ContactRoomInfo(CreateRoomId(chatCache.GetSelfPinContact().ContactCode), roomName, Calendar.ContactRoomType.Private);
            roomRow.RoomContacts.Add(chatCache.GetSelfContact().ContactCode);
            // Dictionary.Add throws on a duplicate key. The id includes a new GUID on every call.
            chatCache.GetContacts().Add(roomRow.ContactCode, roomRow);

            Calendar.RoomUpdateMessage message = new Calendar.RoomUpdateMessage();
            message.RoomId = roomRow.ContactCode;
            ((Dictionary<string, object>)message.Parameters).Add(Calendar.RoomUpdateMessage.NEW_ROOM_NAME, roomName);

            chatCache.AddRoom(roomRow, message);

            TreeRow row = CreateContactRow(roomRow);
            SetupRoomRow(row, true);

            contactTable.RefreshAsync();
        }

        private void OnAddRoomClick(object sender, EventArgs e)
        {
            CreateRoom();
        }

        /// <summary>
        /// The id hashes "userId_guid", where the GUID uses format "N": 32 hex digits without
        /// hyphens. Two calls with the same user therefore hash different strings.
        /// </summary>
        private string CreateRoomId(string userId)
        {
            return Calendar.ChatHelper.GetHash(userId + "_" + System.Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Looks only at rows now in the table, which RebuildContactList has filtered by the search
        /// text. Returns the base name unless some row has exactly that name. Otherwise it tries
        /// base plus 1, 2 and so on. For example, with "Conversation", "Conversation1" and "My
        /// Conversation" listed, it returns "Conversation2". With only "Conversation1" listed, it
        /// returns "Conversation".
        /// </summary>
        private string GetNewRoomName()
        {
            List<string> roomNames = new List<string>();
            bool findConversation = false;
            TreeRow row;
            for (int i = 0; i < contactTable.SortedRows.Count; i++)
            {
                row = contactTable.SortedRows[i];
                string roomName = (row.Item as ChatUserItem).Contact.NameFull;
                if (roomName.Contains(newRoomName))
                {
                    if (roomName == newRoomName)
                        findConversation = true;
                    roomNames.Add(roomName);
                }
            }

            if (!findConversation)
                return newRoomName;

            int conversationNumber = 1;
            while (roomNames.Contains(newRoomName + conversationNumber.ToString()))
            {
                conversationNumber++;
            }
            return newRoomName + conversationNumber.ToString();
        }

        /// <summary>
        /// Ignores changes that leave nothing selected, so SelectedRoom keeps the last selected
        /// contact.
        /// </summary>
        private void OnContactSelected(object sender, EventArgs e)
        {
            if (contactTable.SelectedItems.Count < 1)
                return;
            SelectedRoom = (contactTable.SelectedItems[0] as ChatUserItem).Contact;
        }

        /// <summary>
        /// Handles a finished cell edit. Only room contacts with a non-null value are renamed. The
        /// local name, row and header are updated first, then the rename is sent through the cache
        /// with the new name as the NEW_ROOM_NAME parameter.
        /// </summary>
        private void OnContactCellEdited(object sender, GridItem item, int index, object value, int comboIndex)
        {
            if (item == null)
                return;

            Calendar.ContactRoomInfo room = (item as ChatUserItem).Contact as Calendar.ContactRoomInfo;

            if (room == null || value == null)
                return;

            room.NameFull = value.ToString();
            Calendar.RoomUpdateMessage message = new Calendar.RoomUpdateMessage();
            message.RoomId = room.ContactCode;
            ((Dictionary<string, object>)message.Parameters).Add(Calendar.RoomUpdateMessage.NEW_ROOM_NAME, (string)value);

            ChatUserItem chatItem = item as ChatUserItem;
            chatItem.OwnerRow.RefreshAllCells(chatItem);

            contactTable.RefreshAsync();

            UpdateRoomHeader();

            chatCache.UpdateRoom(room, message);
        }

        /// <summary>
        /// Only stores the filter and marks the list dirty. The rows change on the next
        /// ProcessPendingUpdates, once no cell is being edited.
        /// </summary>
        private void OnSearchTextChanged(object sender, EventArgs e)
        {
            contactsDirty = true;
            searchFilter = ((AdvancedTextBox)sender).Text.ToLower();
        }

        /// <summary>
        /// While sending is disabled, Enter is swallowed so no line break is typed. Enter with no
        /// modifier, or with any combination other than Shift, Ctrl or Ctrl+Shift, sends the
        /// message. Ctrl+Shift+Enter inserts a line break itself. Shift+Enter and Ctrl+Enter are
        /// left to the text box. The modifiers are read from Control.ModifierKeys, the live
        /// keyboard state, not from the event.
        /// </summary>
        private void OnMessageKeyDown(object sender, KeyEventArgs e)
        {
            if (!sendButton.Enabled && e.KeyCode == Keys.Return)
            {
                e.Handled = e.SuppressKeyPress = true;
                return;
            }

            if (e.KeyCode == Keys.Return && Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift && Control.ModifierKeys != (Keys.Shift | Keys.Control))
            {
                OnSendClick(null, EventArgs.Empty);
                e.Handled = e.SuppressKeyPress = true;
                return;
            }

            if (e.KeyCode == Keys.Return && Control.ModifierKeys == (Keys.Shift | Keys.Control))
            {
                messageTextBox.AddText(Environment.NewLine);
            }
        }

        /// <summary>
        /// Text made only of whitespace disables sending. Otherwise sending is enabled only if the
        /// connection check passes, and that check runs only on text changes and in
        /// UpdateSendEnabled.
        /// </summary>
        private void OnMessageTextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(messageTextBox.Text.Trim()))
            {
                sendButton.Enabled = false;
                return;
            }
            sendButton.Enabled = chatCache.CheckConnection();
        }

        /// <summary>
        /// Shows the room's members in sorted order. OnMemberRemoved is the callback, and the last
        /// argument is true for group rooms. Rooms with no members open nothing.
        /// </summary>
        private void OnMembersLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!SelectedRoom.IsRoom)
                return;
            List<Calendar.ContactInfo> list = new List<Calendar.ContactInfo>();
            list.AddRange((SelectedRoom as Calendar.ContactRoomInfo).GetRoomContacts());

            if (list.Count == 0)
                return;

            list.Sort();
            ChatUsersForm.ShowUserPanel(OnMemberRemoved, messagePanel, list, (SelectedRoom as Calendar.ContactRoomInfo).RoomType == Calendar.ContactRoomType.GroupRoom);
        }

        /// <summary>
        /// Removes every account of the removed user from the comma list. Wrapping the list in
        /// commas makes IndexOf match whole entries only, and the matched index equals the
        /// account's start in the unwrapped string. For example, "a,b,c" minus b finds index 2 and
        /// removes two characters, giving "a,c". Minus c, it finds index 4 at the end, removes one
        /// character, giving "a,", which the trim turns into "a".
        /// </summary>
        private void OnMemberRemoved(Calendar.ContactInfo info)
        {
            if (!SelectedRoom.IsRoom)
                return;
            string addresses = memberLookup.SelectedItems;

            User user = AppContext2.AppContext.CurrentUser().Cache.GetUserByLogin(info.NameFull);
            if (user != null)
            {
                for (int i = 0; i < user.Accounts.Count; i++)
                {
                    int accountindex = ("," + addresses + ",").IndexOf("," + user.Accounts[i].ToString() + ",");

                    if (accountindex >= 0)
                    {
                        addresses = addresses.Remove(accountindex,
                            accountindex + user.Accounts[i].ToString().Length == addresses.Length ?
                            user.Accounts[i].ToString().Length : user.Accounts[i].ToString().Length + 1);
                    }
                }
            }

            addresses = addresses.Trim(',', ' ');

            memberLookup.SelectedItems = addresses;
            if (string.IsNullOrEmpty(addresses))
                memberLookup.SelectedIndex = -1;
        }

        /// <summary>
        /// Opens the shared lookup form against memberLookup, in admin mode and for a private room
        /// only. The form's x position is the message panel's screen x plus its width minus the
        /// form's width, so both right edges line up. The y position matches the panel.
        /// </summary>
        public void ShowMemberPicker()
        {
            bool privateChatSelected = SelectedRoom != null && SelectedRoom.IsRoom && (SelectedRoom as Calendar.ContactRoomInfo).RoomType == Calendar.ContactRoomType.Private;

            if (!isAddChatVisible || !privateChatSelected)
                return;

            Size size = AdvancedAccountLookup.AdvancedAccountLookupForm.Instance.Size;

            Point pointScreenYPosition = new Point(messagePanel.PointToScreen(messagePanel.Location).X + messagePanel.Width - size.Width, messagePanel.PointToScreen(messagePanel.Location).Y);

            AdvancedAccountLookup.AdvancedAccountLookupForm.Instance.ShowForm(pointScreenYPosition, memberLookup);
        }

        private void OnAddUserClick(object sender, EventArgs e)
        {
            ShowMemberPicker();
        }

        /// <summary>
        /// May be raised off the UI thread, so it re-posts itself through BeginInvoke first. Only
        /// the open room's member count text is refreshed.
        /// </summary>
        private void OnRoomMembersChanged(string roomId)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(OnRoomMembersChanged), roomId);
                return;
            }
            if (SelectedRoom != null && SelectedRoom.ContactCode == roomId && SelectedRoom is Calendar.ContactRoomInfo)
                membersLink.Text = (SelectedRoom as Calendar.ContactRoomInfo).GetMemberCount().ToString() + " " + memberTip;
        }

        /// <summary>
        /// Syncs room membership with the lookup's comma list. Group rooms only collect members
        /// other than the current user. Private rooms map each existing member's accounts to that
        /// contact, add a contact for each listed account not in the map, and remove contacts whose
        /// accounts are not listed. For example, members X (x1) and list "x1,y1" add Y; then list
        /// "y1" removes X. The users found are passed to showRoomUsers.
        /// </summary>
        private void OnMembersChanged(string s)
        {
            if (isLoadingMembers || SelectedRoom == null || !SelectedRoom.IsRoom)
                return;
            Calendar.ContactRoomInfo room = SelectedRoom as Calendar.ContactRoomInfo;
            List<User> users = new List<User>();

            if (room.RoomType == Calendar.ContactRoomType.GroupRoom)
            {
                foreach (Calendar.ContactInfo contactInfo in room.GetRoomContacts())
                {
                    User user = AppContext2.AppContext.CurrentUser().Cache.GetUserByLogin(contactInfo.NameFull);
                    if (user != null && user.Pin != chatCache.GetSelfPinContact().ContactCode)
                        users.Add(user);
                }
            }
            else
            {
                Dictionary<string, Calendar.ContactInfo> contactInfo = new Dictionary<string, Calendar.ContactInfo>();
                foreach (Calendar.ContactInfo contact in room.GetRoomContacts())
                {
                    User user = AppContext2.AppContext.CurrentUser().Cache.GetUserByLogin(contact.NameFull);
                    if (user != null && user.Pin != chatCache.GetSelfPinContact().ContactCode)
                    {
                        for (int i = 0; i < user.Accounts.Count; i++)
                        {
                            // When two contacts share an account string, the first contact seen
                            // keeps it.
                            if (!contactInfo.ContainsKey(user.Accounts[i].ToString()))
                                contactInfo.Add(user.Accounts[i].ToString(), contact);
                        }
                    }
                }

                string[] addresses = memberLookup.SelectedItems.Split(new char[] { ',' });
                foreach (string address in addresses)
                {
                    Account account = AppContext2.AppContext.CurrentUser().Cache.GetAccounts().GetAccountLikeAddress(address.Trim());
                    if (account != null)
                    {
                        if (!contactInfo.ContainsKey(account.ToString()))
                        {
                            User user = account.User;
                            Calendar.ContactInfo contactCode = new Calendar.ContactInfo(Calendar.ChatHelper.GetLogin(user.Pin), user.Login);
                            chatCache.AppendInContactRoomList(room, contactCode);
                        }
                        // The current user's own account, matched by email, is not added to the
                        // users passed to the report view.
                        if (chatCache.OwnEmail != account.User.Email && !users.Contains(account.User))
                        {
                            users.Add(account.User);
                        }
                    }
                }

                foreach (KeyValuePair<string, Calendar.ContactInfo> pare in contactInfo)
                {
                    if (!addresses.Contains(pare.Key))
                    {
                        chatCache.RemoveFromContactRoomList(room, pare.Value);
                    }
                }
            }

            if (showRoomUsers != null)
            {
                showRoomUsers(users);
            }
        }

        private void OnMemberEditingFinished(object sender, bool apply)
        {
            // A finished edit follows the same path as a selection change. The argument is not
            // read by OnMembersChanged, which works from SelectedItems.
            OnMembersChanged(Convert.ToString(memberLookup.SelectedItem));
        }

        private void OnMarkAsReadClick(object sender, EventArgs e)
        {
            MarkAllAsRead();
        }
        /// <summary>
        /// mark as read
        /// </summary>
        public void MarkAllAsRead()
        {
            // Every message in each selected row's conversation is marked as read, and that
            // contact's view is refreshed. Rows with no conversation entry are skipped.
            if (contactTable.SelectedRows == null)
                return;

            for (int i = 0; i < contactTable.SelectedRows.Count; i++)
            {
                Calendar.ContactInfo si = (contactTable.SelectedRows[i].Item as ChatUserItem).Contact;
                if (si != null && chatCache.GetConversations().ContainsKey(si.ContactCode))
                {
                    for (int index = 0; index < chatCache.GetConversations()[si.ContactCode].AllMessages.Count; index++)
                        chatCache.GetConversations()[si.ContactCode].AllMessages[index].IsRead = true;

                    si.ContactViewRefresh();
                }
            }
        }

        public void OnRenameClick(object sender, EventArgs e)
        {
            // Opens the name cell of the first selected row for editing. OnContactCellEdited then
            // applies the new name. SetupRoomRow enables that cell only for private rooms.
            TreeRow row = contactTable.SelectedRows[0];
            GridStyle col = row.Cells[1];
            contactTable.RequestEditByCell(col.Format, col, row);
        }

        /// <summary>
        /// Works only in admin mode and after the user confirms. Among the selected rows, only
        /// private rooms that include the current user are removed, both from the cache and from
        /// the table. If the selection ends up empty while rows remain, the first row is selected.
        /// </summary>
        public void DeleteSelectedChats()
        {
            if (!isAddChatVisible || contactTable.SelectedRows == null)
                return;

            if (AdvancedMessageBox.ShowWithOptions("Selected chats will be deleted", "Warning!", MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.None, true, null, null, true) == DialogResult.OK)
            {
                foreach (TreeRow item in contactTable.SelectedRows)
                {
                    Calendar.ContactRoomInfo contactInfo = (item.Item as ChatUserItem).Contact as Calendar.ContactRoomInfo;
                    if (contactInfo == null || contactInfo.RoomType != Calendar.ContactRoomType.Private || !contactInfo.RoomContacts.Contains(chatCache.GetSelfContact().ContactCode))
                    {
                        continue;
                    }
                    chatCache.RemoveRoom(contactInfo);
                    contactTable.RemoveRowByItemCode(contactInfo.ContactCode);
                }
                if (contactTable.SortedRows.Count > 0 && contactTable.SelectedRows != null && contactTable.SelectedRows.Count == 0)
                    contactTable.SelectRow(contactTable.SortedRows[0]);
            }
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
            DeleteSelectedChats();
        }

        /// <summary>
        /// Rename and delete are shown only in admin mode, with a private room open, and when at
        /// least one selected row is a private room that includes the current user. Mark-as-read is
        /// enabled when any selected row's conversation has unread messages.
        /// </summary>
        private void OnRoomListMenuOpening(object sender, CancelEventArgs e)
        {
            bool privateChatSelected = SelectedRoom != null && SelectedRoom.IsRoom && (SelectedRoom as Calendar.ContactRoomInfo).RoomType == Calendar.ContactRoomType.Private;
            bool isDieletedContactInPrivateRoom = false;

            if (isAddChatVisible & privateChatSelected)
            {
                for (int i = 0; i < contactTable.SelectedItems.Count; i++)
                {
                    Calendar.ContactRoomInfo contactInfo = (contactTable.SelectedItems[i] as ChatUserItem).Contact as Calendar.ContactRoomInfo;
                    if (contactInfo == null || contactInfo.RoomType != Calendar.ContactRoomType.Private || !contactInfo.RoomContacts.Contains(chatCache.GetSelfContact().ContactCode))
                    {
                        continue;
                    }
                    isDieletedContactInPrivateRoom = true;
                    break;
                }
            }

            deleteMenuItem.Visible = isDieletedContactInPrivateRoom;
            renameMenuItem.Visible = isDieletedContactInPrivateRoom;

            bool markAsRead = false;
            for (int i = 0; contactTable != null && contactTable.SelectedItems != null && i < contactTable.SelectedItems.Count; i++)
            {
                string si = (contactTable.SelectedItems[i] as ChatUserItem).Contact.ContactCode;
                if (chatCache.GetConversations().ContainsKey(si) && chatCache.GetConversations()[si].HasUnreadMessages())
                {
                    markAsRead = true;
                    break;
                }
            }
            markAsReadMenuItem.Enabled = markAsRead;

            // Lets AccountToolStrip adjust the menu items after their visibility has changed.
            if (roomListMenu != null)
                AccountToolStrip.AdjustItems(roomListMenu.Items);
        }
        /// <summary>
        /// message right menu
        /// </summary>
        private void OnMessageListMenuOpening(object sender, CancelEventArgs e)
        {
            // Copy is disabled when the selection is empty or only a line break. Copy-message is
            // shown only when a message was right-clicked. Select-all is disabled when the open
            // conversation has no messages.
            string selectatext = messagePanel.GetSelectedText();
            if (string.IsNullOrEmpty(selectatext) || selectatext == Environment.NewLine)
                copyMenuItem.Enabled = false;
            else
                copyMenuItem.Enabled = true;
            if (messagePanel.RightClickedMessage == null)
                copyMessageMenuItem.Visible = false;
            else
                copyMessageMenuItem.Visible = true;

            if (chatCache.GetContactMessageList(SelectedRoom).Count == 0)
                selectAllMenuItem.Enabled = false;
            else
                selectAllMenuItem.Enabled = true;
        }

        private void OnCopyClick(object sender, EventArgs e)
        {
            string selectatext = messagePanel.GetSelectedText();
            messagePanel.CopyToClipboard(selectatext);
        }

        private void OnCopyMessageClick(object sender, EventArgs e)
        {
            string selectatext = messagePanel.GetRightClickedText();
            messagePanel.CopyToClipboard(selectatext);
        }

        private void OnSelectAllClick(object sender, EventArgs e)
        {
            messagePanel.SelectAll();
        }

        private void OnShowSeparateClick(object sender, EventArgs e)
        {
            // Asks the parent ApplicationPanel to create a copy of itself. The item does nothing
            // when the parent is of another type.
            ApplicationPanel form = Parent as ApplicationPanel;
            if (form != null)
                form.CreateCopy();
        }

        /// <summary>
        /// Sets the header icon and name for the selected contact. In admin mode the members link
        /// shows the room's member count, or "0" for a single contact. Otherwise the link is
        /// cleared and the name label takes its height.
        /// </summary>
        private void UpdateRoomHeader()
        {
            if (SelectedRoom == null)
                return;

            categoryPictureBox.Image = GetHeaderPicture(SelectedRoom);

            roomNameLabel.Text = SelectedRoom.NameFull;

            if (isAddChatVisible)
            {
                membersLink.Visible = true;
                membersLink.Text = (SelectedRoom is Calendar.ContactRoomInfo ? (SelectedRoom as Calendar.ContactRoomInfo).GetMemberCount().ToString() : "0") + " " + memberTip;
                roomNameLabel.Height = 14;
            }
            else
            {
                membersLink.Visible = false;
                membersLink.Text = "";
                roomNameLabel.Height = 25;
            }
            addUserButton.Visible = (SelectedRoom is Calendar.ContactRoomInfo) && ((SelectedRoom as Calendar.ContactRoomInfo).RoomType == Calendar.ContactRoomType.Private) && isAddChatVisible;
        }

        /// <summary>
        /// A style change marks the controls dirty and redraws the messages right away.
        /// </summary>
        private void OnChatStyleChanged()
        {
            controlsDirty = true;
            if (messagePanel != null)
                messagePanel.RequestRedraw();
        }

        private void OnLeftSplitterMoved(object sender, SplitterEventArgs e)
        {
            leftPanelWidth = leftSplitter.SplitPosition;
        }
        private void OnSendSplitterMoved(object sender, SplitterEventArgs e)
        {
            sendPanelHeight = sendSplitter.SplitPosition;
        }

        /// <summary>
        /// Shares the width between the list and at least 300 pixels for the rest. For example,
        /// with a 150 minimum and a preferred width of 200: Width 400 gives 150, Width 480 gives
        /// 180, and Width 600 gives 200. The send box works the same way against a 40-pixel reserve
        /// below the header. With a 31-pixel header and 56 preferred, Height 120 gives 49, and
        /// Height 200 gives 56.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            int nLeftPanelMinWidth = leftPanel.MinimumSize.Width;
            int nMaximumAreaPanelMinWidth = 300;
            int nLeftPanelDefaultValue = leftPanelWidth;
            int nNeedLeftPanelWidth = -1;

            if (Width < nLeftPanelMinWidth + nMaximumAreaPanelMinWidth)
            {
                nNeedLeftPanelWidth = nLeftPanelMinWidth;
            }
            else if (Width > nLeftPanelDefaultValue + nMaximumAreaPanelMinWidth)
            {
                nNeedLeftPanelWidth = nLeftPanelDefaultValue;
            }
            else
            {
                nNeedLeftPanelWidth = Width - nMaximumAreaPanelMinWidth;
            }

            if (nNeedLeftPanelWidth != -1 && leftPanel.Width != nNeedLeftPanelWidth)
            {
                leftPanel.Width = nNeedLeftPanelWidth;
            }

            int nSendPanelMinHeight = 25;
            int nUpPanelsHeight = 40;
            // The width variable is reused here to hold the target send panel height.
            nNeedLeftPanelWidth = -1;

            if (Height - panelControlsTable.Height < nSendPanelMinHeight + nUpPanelsHeight)
            {
                nNeedLeftPanelWidth = nSendPanelMinHeight;
            }
            else if (Height - panelControlsTable.Height > sendPanelHeight + nUpPanelsHeight)
            {
                nNeedLeftPanelWidth = sendPanelHeight;
            }
            else
            {
                nNeedLeftPanelWidth = Height - panelControlsTable.Height - nUpPanelsHeight;
            }

            if (nNeedLeftPanelWidth != -1 && sendPanel.Height != nNeedLeftPanelWidth)
            {
                sendPanel.Height = nNeedLeftPanelWidth;
            }
        }
        /// <summary>
        /// Once a handle exists, BeginInvoke can work, so the controls are marked dirty and the
        /// next ProcessPendingUpdates posts the visibility update.
        /// </summary>
        protected override void CreateHandle()
        {
            base.CreateHandle();
            controlsDirty = true;
        }

        /// <summary>
        /// Messages mode shows the message area and checks the chat button. Report mode shows the
        /// report view and checks the mail button. Refresh repaints at once.
        /// </summary>
        public void SetMode(ChatMode mode)
        {
            bool isMessages = (mode == ChatMode.Messages);
            chatButton.Checked = isMessages;
            mailButton.Checked = !isMessages;
            messageWrapperPanel.Visible = isMessages;
            reportPanel.Visible = !isMessages;
            this.Refresh();
        }

        private void OnChatButtonClick(object sender, EventArgs e)
        {
            SetMode(ChatMode.Messages);
        }

        private void OnMailButtonClick(object sender, EventArgs e)
        {
            SetMode(ChatMode.Report);
        }
        #endregion

        /// <summary>
        /// Fills the member lookup with all accounts except those of the active user, then clears
        /// the selection. isLoadingMembers stops OnMembersChanged from treating the refill as a
        /// membership edit.
        /// </summary>
        private void LoadMemberAccounts()
        {
            isLoadingMembers = true;

            List<object> buff = new List<object>(AccountQueries.GetAccounts(AppContext2.AppContext.CurrentUser().Cache, (DataCache)null, false));
            List<object> newContacts = new List<object>();

            User activeUser = AppContext2.AppContext.CurrentUser().Cache.GetActiveUser();
            foreach (Account contact in buff)
            {
                if (contact.User != activeUser)
                    newContacts.Add(contact);
            }

            memberLookup.AddItemsWithClear(newContacts, true, null);
            memberLookup.SelectedIndex = -1;

            isLoadingMembers = false;
        }

        /// <summary>
        /// A missing selection or a conversation with no entry clears the message panel. Otherwise
        /// the panel gets the conversation's message list with its display name.
        /// </summary>
        private void ReloadMessages()
        {
            if (SelectedRoom == null || !chatCache.GetConversations().ContainsKey(SelectedRoom.ContactCode))
                messagePanel.ClearMessages();
            else
            {
                messagePanel.AddMessages(chatCache.GetContactMessageList(SelectedRoom), chatCache.GetConversations()[SelectedRoom.ContactCode].GetDisplayName());
            }
        }

        /// <summary>
        /// Without a selected room, the text is cleared but nothing is sent. The recipient is taken
        /// from the cache's contact dictionary by ContactCode, and the message is handed to the
        /// cache's message list. Select(0, 0) moves the caret back to the start of the empty box.
        /// </summary>
        private void OnSendClick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(messageTextBox.Text))
                return;

            if (SelectedRoom != null)
            {
                Calendar.MessageInfo onemessage = new Calendar.MessageInfo(messageTextBox.Text, chatCache.GetSelfContact(), chatCache.GetContacts()[SelectedRoom.ContactCode]);
                chatCache.AddNewMessageToList(onemessage);
            }

            messageTextBox.Text = string.Empty;
            messageTextBox.Select(0, 0);
        }

        public void MarkRoomListDirty()
        {
            contactsDirty = true;
        }

        /// <summary>
        /// Applies deferred work. The contact rebuild waits while a cell is being edited, because
        /// ClearRows would drop the rename in progress; the flag stays set until a later call.
        /// Every call, whatever the flags, also advances sending progress, resorts and refreshes
        /// the table. Messages reload last, after the selection may have changed.
        /// </summary>
        public void ProcessPendingUpdates()
        {
            if (contactsDirty && !contactTable.IsEditing)
            {
                contactsDirty = false;
                RebuildContactList();
            }
            if (controlsDirty)
            {
                controlsDirty = false;
                if (Created)
                    BeginInvoke(new ActionCallback(UpdateControlsVisibility));
            }

            UpdateSendingProgress();

            if (contactTable != null)
            {
                contactTable.SortedRows.Sort(new ChatUserComparer());
                contactTable.RefreshAsync();
            }
            if (messagesDirty)
            {
                messagesDirty = false;
                ReloadMessages();
            }
        }

        /// <summary>
        /// Recomputes the send button from the connection and the text, for connection changes that
        /// OnMessageTextChanged cannot see.
        /// </summary>
        public void UpdateSendEnabled()
        {
            sendButton.Enabled = chatCache.CheckConnection() && !string.IsNullOrEmpty(messageTextBox.Text.Trim());
        }

        public void RefreshChatList()
        {
            if (contactTable != null)
                contactTable.ClearSort();
        }

        /// <summary>
        /// Admin mode needs both named functions on the user's cache. Clearing SelectedRoom does
        /// nothing when it is already null, because of the reference check. The flags trigger a
        /// list rebuild and a visibility update on the next ProcessPendingUpdates.
        /// </summary>
        public void LoadState()
        {
            isAddChatVisible = AppContext2.AppContext.CurrentUser().Cache.HasFunction("TERMINAL_HTML") && AppContext2.AppContext.CurrentUser().Cache.HasFunction("FUNCTION_CHATANADMIN");

            SelectedRoom = null;

            LoadMemberAccounts();

            contactsDirty = true;
            controlsDirty = true;
        }

        /// <summary>
        /// Each call adds 50 to the progress of unsent, unread messages in the open conversation
        /// while their progress is at most 100. From 0, successive calls give 50, 100 and 150, then
        /// stop. Exceptions thrown inside the try are discarded.
        /// </summary>
        private void UpdateSendingProgress()
        {
            if (!updateWhenInactive)
            {
                ApplicationPanel panel = Parent as ApplicationPanel;
                if (panel.FormGroup == null || panel.FormGroup.ActiveForm != this.Parent)
                    return;
            }
            try
            {
                if (SelectedRoom == null)
                    return;
                List<Calendar.MessageInfo> msgs = chatCache.GetContactMessageList(SelectedRoom);
                Calendar.MessageInfo item;
                for (int i = 0; i < msgs.Count; i++)
                {
                    item = msgs[i];
                    if (item.Status == Calendar.MessageStatus.NotSent && !item.IsRead && item.GetSendingProgress() <= 100)
                    {
                        item.SetSendingProgress(item.GetSendingProgress() + 50);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Selects the matching row at once if one exists. Otherwise the id is kept, and the next
        /// rebuild matches it against each row's ItemId.
        /// </summary>
        public void SelectRoomById(string userId)
        {
            contactToSelect = userId;
            foreach (TreeRow row in contactTable.SortedRows)
            {
                if ((row.Item as ChatUserItem).Contact.ContactCode == userId)
                {
                    contactTable.ClearSelection();
                    contactTable.SelectRow(row);
                    contactToSelect = null;
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds every row from the cache's contacts, keeping those that match the search
        /// filter. Private rooms get an editable name without starting an edit. After sorting, a
        /// pending id is selected; failing that, the first row is selected when nothing is
        /// selected. With a room already selected, no row is reselected and SelectedRoom keeps its
        /// object.
        /// </summary>
        private void RebuildContactList()
        {
            try
            {
                contactTable.RefreshSuspended = true;
                contactTable.ClearRows();

                // Returning here still runs the finally block, so refresh resumes on an empty
                // table.
                if (chatCache.GetContacts() == null)
                    return;

                foreach (KeyValuePair<string, Calendar.ContactInfo> contactCode in chatCache.GetContacts())
                {
                    if (string.IsNullOrEmpty(searchFilter) || contactCode.Value.NameFull.ToLower().Contains(searchFilter))
                    {
                        TreeRow _row = CreateContactRow(contactCode.Value);

                        if (contactCode.Value.IsRoom && (contactCode.Value as Calendar.ContactRoomInfo).RoomType == Calendar.ContactRoomType.Private)
                            SetupRoomRow(_row, false);
                    }
                }

                contactTable.SortedRows.Sort(new ChatUserComparer());

                if (!string.IsNullOrEmpty(contactToSelect))
                {
                    for (int i = 0; i < contactTable.SortedRows.Count; i++)
                    {
                        if (contactTable.SortedRows[i].Item.ItemId == contactToSelect)
                        {
                            contactTable.SelectRow(contactTable.SortedRows[i]);
                            contactToSelect = null;
                            break;
                        }
                    }
                }
                else if (contactTable.SortedRows.Count > 0 && SelectedRoom == null)
                {
                    contactTable.SelectRow(contactTable.SortedRows[0]);
                }
            }
            catch (Exception ex)
            {
                Utils.ProcessException(ex);
            }
            finally
            {
                // Refresh resumes even after an exception, which Utils.ProcessException has
                // handled, so the table does not stay frozen.
                contactTable.RefreshSuspended = false;
                contactTable.RefreshAsync();
            }
        }

        /// <summary>
        /// Cell 0 gets the category image and cell 2 the notification icon, with its hover image
        /// and image only. Both cells are disabled, so only the name cell of a private room can be
        /// edited.
        /// </summary>
        private TreeRow CreateContactRow(Calendar.ContactInfo info)
        {
            ChatUserItem item = new ChatUserItem(info);
            TreeRow _newRow = contactTable.CreateRow(item);

            _newRow.Cells[0].Format = new CellFormat();
            _newRow.Cells[0].Format.Image = GetCategoryPicture(info);
            _newRow.Cells[0].Format.Style = 174;
            _newRow.Cells[0].IsEnabled = false;

            _newRow.Cells[2].Format = new CellFormat();
            _newRow.Cells[2].Format.Image = notificationIcon;
            _newRow.Cells[2].Format.HoverImage = notificationHoverIcon;
            _newRow.Cells[2].Format.ImageOnly = true;
            _newRow.Cells[2].Format.Style = 174;
            _newRow.Cells[2].IsEnabled = false;

            return _newRow;
        }

        /// <summary>
        /// Only private rooms are changed: their name cell gets a new format and becomes editable.
        /// With needSelect, the edit starts, the row becomes the only selection, and
        /// OnContactSelected sets SelectedRoom. Exceptions are discarded.
        /// </summary>
        private void SetupRoomRow(TreeRow row, bool needSelect = false)
        {
            try
            {
                Calendar.ContactInfo contactInfo = (row.Item as ChatUserItem).Contact;
                if (!(contactInfo is Calendar.ContactRoomInfo) || (contactInfo as Calendar.ContactRoomInfo).RoomType != Calendar.ContactRoomType.Private)
                    return;

                row.Cells[1].Format = new CellFormat();
                row.Cells[1].Format.Style = 3;
                row.Cells[1].IsEnabled = true;

                if (needSelect)
                {
                    GridStyle cell = row.Cells[1];
                    contactTable.RequestEditByCell(cell.Format, cell, row);
                    contactTable.ClearSelection();
                    contactTable.SelectRow(row);

                    OnContactSelected(null, null);
                }
            }
            catch { }
        }

        /// <summary>
        /// Private rooms get the custom room icon and other rooms the support icon. Contacts marked
        /// offline get the offline icon, and all others the online icon. GetHeaderPicture follows
        /// the same rules with the larger header images.
        /// </summary>
        private Image GetCategoryPicture(Calendar.ContactInfo info)
        {
            if (info.IsRoom)
            {
                if ((info as Calendar.ContactRoomInfo).RoomType == Calendar.ContactRoomType.Private)
                    return customRoomIcon;
                return supportRoomIcon;
            }
            if (info.ContactType == Calendar.ContactStatus.Offline)
                return userOfflineIcon;
            return userOnlineIcon;
        }

        private Image GetHeaderPicture(Calendar.ContactInfo info)
        {
            if (info.IsRoom)
            {
                if ((info as Calendar.ContactRoomInfo).RoomType == Calendar.ContactRoomType.Private)
                    return customRoomHeaderIcon;
                return supportRoomHeaderIcon;
            }
            if (info.ContactType == Calendar.ContactStatus.Offline)
                return userOfflineHeaderIcon;
            return userOnlineHeaderIcon;
        }

        /// <summary>
        /// Sets the member text, tooltips and button texts, then passes localization on to the
        /// report and message panels.
        /// </summary>
        public void Localize()
        {
            memberTip = Localizer.GetString("panel.newchat.MembersLink");
            sendButton.Tooltip = Localizer.GetString("panel.newchat.SendButton.ToolTip");
            addRoomButton.Tooltip = Localizer.GetString("panel.newchat.addRoomButton.ToolTip");
            addUserButton.Tooltip = Localizer.GetString("panel.newchat.addUserButton.ToolTip");
            addUserButton.Text = Localizer.GetString("panel.newchat.addUserButton.Text");
            if (reportPanel != null)
                reportPanel.Localize();
            if (chatButton != null)
                chatButton.Text = Localizer.GetString("panel.MessagesControl.Chat");

            if (mailButton != null)
                mailButton.Text = Localizer.GetString("panel.MessagesControl.Email");
            if (messagePanel != null)
                messagePanel.Localize();
        }

        /// <summary>
        /// Reloads every themed bitmap and applies it to the buttons, the header and each existing
        /// row. The fields must be refreshed before the row loop, which reads notificationIcon and
        /// the category icons. The table row colours come from the current palette.
        /// </summary>
        public void ThemeChanged()
        {
            userOnlineIcon = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.16x16_user_online_icon.png", false);
            userOfflineIcon = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.16x16_user_offline_icon.png", false);
            notificationIcon = ThemeManager.Current2().ThemePalette.GetBitmap("o_notification.qty_notification_default.png", false);
            notificationHoverIcon = ThemeManager.Current2().ThemePalette.GetBitmap("o_notification.qty_notification_hover.png", false);
            customRoomIcon = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.room_custom.png", false);
            supportRoomIcon = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.room_support.png", false);
            addRoomDefaultImage = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.20x21_add_room_button_default.png", false);
            addRoomClickImage = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.20x21_add_room_button_click.png", false);
            addRoomHoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.20x21_add_room_button_hover.png", false);

            addRoomButton.Image = addRoomDefaultImage;
            addRoomButton.ApplyImages(addRoomDefaultImage, addRoomHoverImage, null, addRoomClickImage, null, null, false);

            sendButton.ApplyImages(ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.send regular.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.send hover.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.send disabled.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.send click.png", false), null, null, false);

            userOnlineHeaderIcon = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.24x25_user_online_icon.png", false);
            userOfflineHeaderIcon = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.24x25_user_offline_icon.png", false);
            customRoomHeaderIcon = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.24x25_room_custom.png", false);
            supportRoomHeaderIcon = ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.24x25_room_support.png", false);

            if (roomNameLabel != null)
                roomNameLabel.ForeColor = ThemeManager.Current2().ThemePalette.ChatRoomLabelForeColor;

            if (messageTextBox != null)
                messageTextBox.ThemeChanged();

            if (messagePanel != null)
                messagePanel.ThemeChanged();

            if (searchTextBox != null)
                searchTextBox.ThemeChanged();
            if (categoryPictureBox != null && SelectedRoom != null)
                categoryPictureBox.Image = GetHeaderPicture(SelectedRoom);
            if (reportPanel != null)
                reportPanel.ThemeChanged();

            if (contactTable != null)
            {
                contactTable.ThemeChanged();

                contactTable.RowBackColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
                contactTable.SelectedRowBackColor = ThemeManager.Current2().ThemePalette.ChatSelectedRowBackColor;

                foreach (TreeRow row in contactTable.SortedRows)
                {
                    ChatUserItem info = row.Item as ChatUserItem;
                    if (info != null)
                    {
                        row.Cells[0].Format.Image = GetCategoryPicture(info.Contact);
                        row.Cells[2].Format.Image = notificationIcon;
                        row.Cells[2].Format.HoverImage = notificationHoverIcon;
                    }
                }
            }

            contactTable.RefreshAsync();
        }

        /// <summary>
        /// Removes the seven cache listeners and clears chatCache, so a second Dispose skips them.
        /// It also disposes the contact table and detaches both menu Opening handlers before the
        /// base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (chatCache != null)
            {
                chatCache.RemoveMessageListener(OnMessageReceived);
                chatCache.RemoveReloadListener(OnContactsReloaded);
                chatCache.RemoveContactChangedListener(OnContactChanged);
                chatCache.RemoveContactAddedListener(OnContactAdded);
                chatCache.RemoveContactRemovedListener(OnContactRemoved);
                chatCache.RemoveRoomMembersListener(OnRoomMembersChanged);
                chatCache.RemoveStyleListener(OnChatStyleChanged);
                chatCache = null;
            }
            if (contactTable != null)
            {
                contactTable.Dispose();
                contactTable = null;
            }
            if (roomListMenu != null)
                roomListMenu.Opening -= OnRoomListMenuOpening;
            if (messageListMenu != null)
                messageListMenu.Opening -= OnMessageListMenuOpening;

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Only creates the component container and sets font scaling. All child controls are built
        /// in CreateControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
