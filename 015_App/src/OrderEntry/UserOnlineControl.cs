/*
 * Shows the participants of a chat as a popup grid and provides a general collapsible panel.
 * ChatUserItem exposes one user as a four-column table row (status, name, message count, last
 * message time) and passes change callbacks from its user record on to its registered listeners.
 * ChatUserComparer sorts those rows by most recent message, then by name, then by id.
 * ChatUsersForm lays a user list out as a grid of UserCell objects in a borderless, scrollable
 * popup; UserMatrixControl reports clicks on a cell's delete icon, and the form then rebuilds the
 * grid, forwards the removal and closes once no user is left. CollapsiblePanel is a separate panel
 * whose header click swaps its full content for an optional collapsed content.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using AppSettings;
using Calendar;
using HotKeys;
using Localization;
using MatrixView;
using QuickTables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry
{
    public partial class ChatUserItem : ItemBase, Contracts.IAccountTableRow
    {
        /// <summary>
        /// Uses the current user's session settings and chains to the two-argument constructor.
        /// </summary>
        public ChatUserItem(UserInfo info) : this(info, AppContext2.AppContext.CurrentUser().GetSessionSettings()) { }

        /// <summary>
        /// With a null userInfo no subscription is made and the userInfo field is not assigned;
        /// otherwise every change callback from the user record runs UpdateListeners, so attached
        /// tables refresh this row.
        /// </summary>
        public ChatUserItem(UserInfo userInfo, SessionSettings sessionSettings) : base(sessionSettings)
        {
            // Created before the subscription below, so UpdateListeners never runs against a null
            // list.
            itemListener = new List<IItemListener>();
            if( userInfo != null )
            {
                this.userInfo = userInfo;
                this.userInfo.addItemListenerEx(new ActionCallback(UpdateListeners));
            }
        }

        public void UpdateListeners()
        {
            for( int i = 0; i < itemListener.Count; ++i )
            {
                itemListener[i].updateItem(this);
            }
        }

        /// <summary>
        /// These tables are shared by all instances, and their indices must match the cases in
        /// getValue: 0 status, 1 name, 2 message count, 3 last message time. Adding a column means
        /// extending both arrays and the switch together.
        /// </summary>
        static ChatUserItem()
        {
            types = new QuickTableComparingType[]
            {
                QuickTableComparingType.Alphabetical,
                QuickTableComparingType.Alphabetical,
                QuickTableComparingType.Number,
                QuickTableComparingType.Time
            };

            colParams = new ColumnParams[]
            {
                new ColumnParams( "", 30, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.General, true ),
                new ColumnParams( "UserName", 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.General, true ),
                new ColumnParams( "MesagesCount", 60, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.General, true ),
                new ColumnParams( "LastMessageTime", 60, ColumnAlignment.Left, false, false, false, true, false, 0d, 30, ColumnFormat.General, true ),
            };
        }

        /// <summary>
        /// The base result is discarded. An index outside 0 to 3 throws IndexOutOfRangeException.
        /// </summary>
        public override QuickTableComparingType GetDataType( int columnIndex )
        {
            base.GetDataType( columnIndex );

            return types[columnIndex];
        }

        /// <summary>
        /// ChatUserComparer uses this id as its last tie-breaker.
        /// </summary>
        public String ItemId { get { return userInfo.userId; } }

        public int ColumnCount() { return colParams.Length; }

        #region item listeners
       
        /// <summary>
        /// The Contains check keeps each listener registered once, so it gets a single updateItem
        /// per change.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
            if (!itemListener.Contains(listener))
                itemListener.Add(listener);
        }

        public void removeItemListener(IItemListener listener)
        {
            if (itemListener.Contains(listener))
                itemListener.Remove(listener);
        }

        #endregion

        /// <summary>
        /// Returns display text and hands back the raw value through the out parameter. Only column
        /// 2 gets special formatting.
        /// </summary>
        public string getColumnLabel( int column, out Object value )
        {
            value = getValue( column );
            if( column == 2 )
            {
                int count = (int)value;
                // Large counts are shown in whole thousands with the remainder dropped: 1500
                // becomes "1K", 999 stays "999".
                if( count >= 1000 )
                    return (count / 1000).ToString() + "K";

                // A count of zero is shown as an empty cell rather than "0".
                if( (int)value != 0 )
                    return value.ToString();

                return "";
            }

            if( value == null )
                return "";

            return value.ToString();
        }

        /// <summary>
        /// Columns 0, 1 and 3 read straight from the user record. Column 2 looks the user up in the
        /// session's client information. An unknown column gives "", and any exception is logged
        /// and also turns into "".
        /// </summary>
        public object getValue( int column )
        {
            try
            {
                switch( column )
                {
                    case 0:
                        return userInfo.statusType;

                    case 1:
                        return userInfo.userName;

                    case 2:
                        // ContainsKey guards the indexer, so users with no entry in the session
                        // map count as 0 messages instead of throwing.
                        if( AppContext2.AppContext.CurrentUser().Session.ClientInformation().userInfoItems().ContainsKey( userInfo.userId ) )
                            return AppContext2.AppContext.CurrentUser().Session.ClientInformation().userInfoItems()[userInfo.userId].messagesCount();

                        return 0;
                    case 3:
                        return userInfo.lastSendedMessage;
                }

                return "";
            }
            catch( Exception ex )
            {
                Utils.logException( ex );
                return "";
            }
        }

        public ColumnParams GetColumnParams( int i )
        {
            return colParams[i];
        }
    }

    public partial class ChatUserComparer
    {
        public ChatUserComparer()
        {
            userNameColumn = 1;
        }

        /// <summary>
        /// Both rows must hold ChatUserItem, because the as-casts are not checked. DateTime.Compare
        /// is inverted so newer messages come first: if x was last active at 10:05 and y at 10:00,
        /// the raw result is positive, becomes -1, and x sorts above y.
        /// </summary>
        public Int32 Compare( TreeRow x, TreeRow y )
        {
            double val = 0;

            val = DateTime.Compare( ( x.Item as ChatUserItem ).userInfo.lastSendedMessage, ( y.Item as ChatUserItem ).userInfo.lastSendedMessage );
            // After this step val is only -1, 0 or 1. It is a double, so it is cast back on
            // return.
            if( val > 0 ) val = -1;
            else if( val < 0 ) val = 1;
            if( val == 0 )
            {
                // For equal times, the rows are compared by the text shown in the name column,
                // using the current culture's string comparison.
                val = String.Compare( x.cells[userNameColumn].stringValue, y.cells[userNameColumn].stringValue );
            }
            else
                return (Int32)val;

            // Comparing by id last gives a definite order even for users with the same time and
            // name.
            if( val == 0 )
                return String.Compare( x.Item.ItemId, y.Item.ItemId );
            return (Int32)val;
        }
    }

    public partial class ChatUsersForm : SimpleForm
    {
        /// <summary>
        /// Sets up a captionless, borderless window with no taskbar entry and no auto-scaling, so
        /// it acts as a popup.
        /// </summary>
        public ChatUsersForm(List<UserInfo> listItemSource, int rowsCount, int columnCount, Boolean isSupportChat) : base()
        {
            HasCaption = false;
            DrawThemeFooter = false;
            FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            autoScaleEnabled = false;

            // These fields must be set before prepareItemSource, which reads both the list and the
            // support-chat flag.
            this.listItemSource = listItemSource;
            this.columnCount = columnCount;
            m_isSupportChat = isSupportChat;

            //подготовка источника данных
            prepareItemSource(rowsCount, columnCount);

            //подготовка содержимого
            catalogWindow = new UserMatrixControl(itemSource, true);
            // The 5 px offset is why the form's sizes below add 10 px of margin.
            catalogWindow.Location = new Point(5, 5);
            // A delete-icon click in the matrix comes back to OnUserRemoved.
            catalogWindow.removeChatEvent += OnUserRemoved;
            // The form's size keeps following the matrix, for example after a user is removed.
            catalogWindow.SizeChanged += new EventHandler(MCCAdvancedPanelSizeChanged);

            scrollPanel = new ScrollablePanel();
            scrollPanel.Dock = DockStyle.Fill;
            scrollPanel.GetContentControls().Add(catalogWindow);

            //установка
            this.Controls.Add(scrollPanel);
        }

        /// <summary>
        /// Replaces itemSource with a new grid filled row by row. Cells beyond the end of the list
        /// get empty UserCell objects. For example, 5 users in 3 rows of 2 columns fill rows 0 and
        /// 1, and row 2 gets user 4 followed by one empty cell.
        /// </summary>
        private void prepareItemSource(int rowsCount, int columnCount)
        {
            itemSource = new UserCellMatrix(new GridCell[rowsCount, columnCount]);

            int counter = 0;

            for (int i = 0; i < rowsCount; ++i)
            {
                for (int j = 0; j < columnCount; ++j)
                {
                    if (counter < listItemSource.Count)
                    {
                        // Filled cells take the form's support-chat flag. Empty cells always get
                        // false.
                        itemSource.setValue(i, j, new UserCell(listItemSource[counter], m_isSupportChat));
                        ++counter;
                    }
                    else
                    {
                        itemSource.setValue(i, j, new UserCell(null, false));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the popup and shows it over the parent control.
        /// </summary>
        public static void ShowUserPanel(UserRemovedHandler removeUserFromChatEvent, Control parent, List<UserInfo> listItemSource, Boolean supportChat)
        {
            // Allows 110 px per column after reserving 22 px. A 350 px wide parent gives 328 / 110
            // = 2 columns, and 7 users then need ceil(3.5) = 4 rows. Math.Max keeps at least one
            // column and one row, even for a narrow parent or an empty list.
            int _columnsCount = Math.Max(1, (parent.Width - 22) / 110);
            int _rowsCount = Math.Max(1, (int)Math.Ceiling((double)listItemSource.Count / _columnsCount));

            ChatUsersForm _floatingCatalogForm = new ChatUsersForm(listItemSource, _rowsCount, _columnsCount, supportChat);
            // Assignment, not +=, so this handler replaces any earlier one.
            _floatingCatalogForm.removeChatEvent = removeUserFromChatEvent;
            // Localizes the form and grid, hands the grid to the matrix and shows it. These steps
            // come before the size limit below, which reads catalogWindow.Width.
            _floatingCatalogForm.Localize();
            _floatingCatalogForm.itemSource.Localize();
            _floatingCatalogForm.catalogWindow.setMatrixCells(_floatingCatalogForm.itemSource);
            _floatingCatalogForm.catalogWindow.showData(false);

            // Caps the width at the matrix plus the scroll bar plus 10 px of margin, and the
            // height at the parent's height. Taller content scrolls inside scrollPanel.
            _floatingCatalogForm.MaximumSize = new Size(
                _floatingCatalogForm.catalogWindow.Width + _floatingCatalogForm.scrollPanel.GetScrollBar().Width + 10, parent.Height);
            // Converts the point (parent.Left, parent.Top), taken as a point in the parent's
            // client area, to screen coordinates.
            _floatingCatalogForm.Location = parent.PointToScreen(new Point(parent.Left, parent.Top));

            // The popup starts with the chat user panel color. ThemeChanged later sets
            // Window_BackgroundColor instead.
            _floatingCatalogForm.BackColor = ThemeManager.Current2().ThemePalette.XmppChatUserPanelColor;

            _floatingCatalogForm.ShowForm(_floatingCatalogForm.Location, null);
        }

        /// <summary>
        /// Удаляем юзверя из списка после удаления из чата
        /// </summary>
        public void OnUserRemoved(UserInfo user)
        {
            // Remove drops the first matching entry, and the grid is rebuilt with the same column
            // count. Unlike ShowUserPanel, the row count has no lower bound. For example, 4 users
            // in 2 columns leave 3 users in 2 rows with one empty cell, while removing the last
            // user gives 0 rows.
            listItemSource.Remove(user);

            int _rowsCount = (int)Math.Ceiling((double)listItemSource.Count / columnCount);
            prepareItemSource(_rowsCount, columnCount);
            itemSource.Localize();
            // The grid is localized and reassembled again because prepareItemSource created a new
            // matrix.
            itemSource.ReAssembleItems();
            catalogWindow.setMatrixCells(itemSource);

            // If the size changes, SizeChanged fires and MCCAdvancedPanelSizeChanged resizes the
            // form to match.
            catalogWindow.Size = itemSource.getWindowSize();

            // Passes the removal on to the handler installed by ShowUserPanel.
            if (removeChatEvent != null)
                removeChatEvent(user);

            //Закрываем окно, если таблица пуста
            GridCell[,] storage = itemSource.getStorage();
            // GetUpperBound is inclusive, hence the <= in the loops. A 0-row grid skips the loops
            // and falls through to Close.
            int xLimit = storage.GetUpperBound(0);
            int yLimit = storage.GetUpperBound(1);

            for (int x = storage.GetLowerBound(0); x <= xLimit; x++)
                for (int y = storage.GetLowerBound(1); y <= yLimit; y++)
                    if (!storage[x, y].isEmpty())
                        return;
            // Reached only when every cell is empty.
            this.Close();
        }

        #region events handlers and overriden methods

        /// <summary>
        /// Keeps the form as large as the matrix plus the scroll bar plus 10 px on each axis.
        /// </summary>
        private void MCCAdvancedPanelSizeChanged(object sender, EventArgs e)
        {
            int scrollBarWidth = scrollPanel.GetScrollBar().Width;
            Size = new Size(catalogWindow.Width + scrollBarWidth + 10, catalogWindow.Height + 10);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Clears AdvancedForm.activeFormHandle each time this popup becomes active.
            AdvancedForm.activeFormHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Sets the background before the base theme handling, then passes the change to the
        /// matrix.
        /// </summary>
        public override void ThemeChanged()
        {
            this.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            base.ThemeChanged();
            catalogWindow.ThemeChanged();
        }

        /// <summary>
        /// Closes the popup when focus leaves it, unless the matrix or scroll panel still holds
        /// focus.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (!catalogWindow.Focused && !scrollPanel.Focused)
                this.Close();
        }

        #endregion
    }

    public partial class UserMatrixControl : MatrixCellControl
    {
        public UserMatrixControl(CellMatrix MatrixCells, bool needSeparators = true) : base(MatrixCells, needSeparators){}

        /// <summary>
        /// Each mouse override runs the base handler first, then the shared hit test with the
        /// matching action.
        /// </summary>
        protected override void OnMouseClick( MouseEventArgs e )
        {
            base.OnMouseClick(e);
            processMouseActions( e.X, e.Y, MouseAction.MA_CLICK );
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            processMouseActions(e.X, e.Y, MouseAction.MA_MOVE);
        }

        protected override void OnMouseDown( MouseEventArgs e )
        {
            base.OnMouseDown( e );
            processMouseActions( e.X, e.Y, MouseAction.MA_DOWN );
        }

        protected override void OnMouseUp( MouseEventArgs e )
        {
            base.OnMouseUp( e );
            processMouseActions( e.X, e.Y, MouseAction.MA_UP );
        }

        /// <summary>
        /// Works only on non-empty cells. The delete hot spot is 16 x 18 px, with its right edge 5
        /// px inside the cell and its top 5 px below the cell top. For a cell at X = 0 with Width =
        /// 105, it spans x 84 to 99. UserCell.Draw places the icon with its own arithmetic, so both
        /// must change together.
        /// </summary>
        private void processMouseActions( int x, int y, MouseAction action )
        {
            int rowIndex = 0;
            int columnIndex = 0;
            if( GetMatrixCells().getCellByPos( x, y, ref rowIndex, ref columnIndex ) && !GetMatrixCells().getCell( rowIndex, columnIndex ).isEmpty() )
            {
                bool hitTestResult;

                Rectangle cellRect = GetMatrixCells().getCellRect( rowIndex, columnIndex );

                Rectangle rectDelete = cellRect;
                rectDelete.X = cellRect.X + cellRect.Width - 5 - 16;
                rectDelete.Y += 5;
                rectDelete.Width = 16;
                rectDelete.Height = 18;

                hitTestResult = rectDelete.Contains(new Point(x, y));

                switch (action)
                {
                    // A click on the hot spot raises removeChatEvent with the cell's user, except
                    // in support-chat cells, where Draw also hides the icon.
                    case MouseAction.MA_CLICK:
                        //Клик по иконке 'delete'
                        if (hitTestResult)
                            if (removeChatEvent != null)
                                if (!((UserCell)GetMatrixCells().getCell(rowIndex, columnIndex)).isSupportChat)
                                    removeChatEvent(((UserCell)GetMatrixCells().getCell(rowIndex, columnIndex)).usersOnlineStorageElement);
                        break;
                    // Pressing, moving and releasing set the flags that decide which delete bitmap
                    // Draw paints: pressed, hovered or normal.
                    case MouseAction.MA_DOWN:
                        ((UserCell)GetMatrixCells().getCell(rowIndex, columnIndex)).isDeleteClicked = hitTestResult;
                        break;
                    case MouseAction.MA_MOVE:
                        ((UserCell)GetMatrixCells().getCell(rowIndex, columnIndex)).isDeleteFocused = hitTestResult;
                        break;
                    case MouseAction.MA_UP:
                        ((UserCell)GetMatrixCells().getCell(rowIndex, columnIndex)).isDeleteClicked = false;
                        break;
                }
            }
        }

    }

    /// <summary>
    /// Lays out UserCell items with 2 px horizontal and 3 px vertical gaps in cells of 105 x 22 px.
    /// </summary>
    public class UserCellMatrix : CellMatrix
    {
        public UserCellMatrix(GridCell[,] storage) : base (storage){}

        protected override Int32 HorizontalGap { get { return 2; } }
        protected override Int32 VerticalGap { get { return 3; } }

        protected override Size CellSize { get { return UserCell.DefaultSize; } }

        /// <summary>
        /// Used as the empty filler cell: no user and support-chat off.
        /// </summary>
        public override GridCell getDefaultItem()
        {
            return new UserCell(null, false);
        }

        public override void LoadImages()
        {
            base.LoadImages();
        }
    }

    public partial class UserCell : GridCell
    {
        /// <summary>
        /// A cell counts as empty exactly when it holds no user.
        /// </summary>
        public bool IsEmpty
        {
            get { return usersOnlineStorageElement == null; }
        }

        /// <summary>
        /// Long names are cut at a word and given an ellipsis, and LineLimit shows only lines that
        /// fit completely. Each cell loads its own bitmaps.
        /// </summary>
        public UserCell(UserInfo userInfo, Boolean isSupportChat)
        {
            usersOnlineStorageElement = userInfo;
            this.isSupportChat = isSupportChat;
            stringFormat = new StringFormat();
            stringFormat.Trimming = StringTrimming.EllipsisWord;
            stringFormat.FormatFlags = StringFormatFlags.LineLimit;
            LoadImages();
        }

        /// <summary>
        /// Each call creates five new Bitmap copies of the theme images, so every cell owns
        /// separate copies.
        /// </summary>
        public virtual void LoadImages()
        {
            bitmap_online = new Bitmap(ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.16x16_user_online_icon.png", false));
            bitmap_offline = new Bitmap(ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.16x16_user_offline_icon.png", false));
            bitmap_remove_user_click = new Bitmap(ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.delete user-click.png", false));
            bitmap_remove_user = new Bitmap(ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.delete user-hover1.png", false));
            bitmap_remove_user_hover = new Bitmap(ThemeManager.Current2().ThemePalette.GetBitmap("s_chat.delete user-hover2.png", false));
        }

        /// <summary>
        /// Draws nothing for an empty cell. Otherwise it draws a bordered label, the status icon at
        /// x + 4 and the name shifted 23 px right and 5 px down. The delete icon appears only on
        /// hover outside support chat, with pressed taking priority over focused, then normal.
        /// </summary>
        public void Draw(Graphics g, Rectangle rect, Boolean mouseHover, Boolean mousePressed, Boolean editMode)
        {
            if (usersOnlineStorageElement != null)
            {
                Rectangle labelRect = rect;
                ThemeManager.drawLabel(g, labelRect, 5, "", Color.Empty, Color.Empty, Color.Empty, ThemeManager.Current2().ThemePalette.Window_DarkBorderColorPen, false, null, null, false, false);
                #region коррекция
                labelRect.X += 23;
                labelRect.Y += 5;
                // Keeps the name clear of the delete icon. With a 16 px icon, a 105 px cell gives
                // a 105 - 16 - 18 = 71 px wide text area.
                labelRect.Width = rect.Width - bitmap_remove_user_click.Width - 18;
                #endregion
                g.DrawImageUnscaled(getBitmap(usersOnlineStorageElement), new Point(rect.X + 4, rect.Y));

                ThemeManager.drawString(usersOnlineStorageElement.userName,
                    ThemeManager.Current2().ThemePalette.Font_11_25px_regular, g,
                    ThemeManager.Current2().ThemePalette.TableForeColorBrush,
                    ThemeManager.Current2().ThemePalette.LabelShadowColorBrush, labelRect,
                    stringFormat, TextAlignment.Left);

                if (mouseHover == true && !isSupportChat)
                {
                    if (isDeleteClicked)
                    {
                        // All three delete variants are placed using the width of the pressed
                        // bitmap, so they line up.
                        g.DrawImageUnscaled(bitmap_remove_user_click, rect.X + rect.Width - bitmap_remove_user_click.Width - 1, rect.Y + 3);
                    }
                    else if (isDeleteFocused)
                    {
                        g.DrawImageUnscaled(bitmap_remove_user_hover, rect.X + rect.Width - bitmap_remove_user_click.Width - 1, rect.Y + 3);
                    }
                    else
                    {
                        g.DrawImageUnscaled(bitmap_remove_user, rect.X + rect.Width - bitmap_remove_user_click.Width - 1, rect.Y + 3);
                    }
                }
            }
        }

        /// <summary>
        /// Any status other than Online gets the offline icon.
        /// </summary>
        private Image getBitmap(UserInfo user)
        {
            if (user.statusType == UserStatus.Online)
                return bitmap_online;
            return bitmap_offline;
        }

        public static Size DefaultSize { get { return preferredSizeValue; } }

        /// <summary>
        /// A single size shared by all cells; UserCellMatrix.CellSize reads it.
        /// </summary>
        static UserCell()
        {
            preferredSizeValue = new Size(105, 22);
        }

        public String getLabel()
        {
            if (IsEmpty)
                return "";

            return usersOnlineStorageElement.userName;
        }

        /// <summary>
        /// Requires a non-empty cell, since usersOnlineStorageElement is used without a check. Both
        /// UserInfo constructor arguments get userId, only the three listed properties are copied,
        /// and the delete-icon flags start fresh.
        /// </summary>
        public GridCell clone()
        {
            return new UserCell((new UserInfo(usersOnlineStorageElement.userId, usersOnlineStorageElement.userId)
            {
                statusType = usersOnlineStorageElement.statusType,
                statusName = usersOnlineStorageElement.statusName,
                lastSendedMessage = usersOnlineStorageElement.lastSendedMessage
            }), isSupportChat);
        }
    }

    public partial class CollapsiblePanel : Panel, ICollapsibleHeader, IChangeThemeListenerAdvanced, ILocalizable
    {
        /// <summary>
        /// The icons are static and shared by every panel. They are reloaded on each theme change.
        /// </summary>
        private static void LoadIcons()
        {
            SUB_PANEL_ICON = ThemeManager.Current2().ThemePalette.GetBitmap("components.tables.16x16_icon_group_open.png", false);
            SUB_PANEL_COLLAPSED_ICON = ThemeManager.Current2().ThemePalette.GetBitmap("components.tables.16x16_icon_group_closed.png", false);
        }

        /// <summary>
        /// Registers for theme changes and loads once, so the icons exist before the first change.
        /// </summary>
        static CollapsiblePanel()
        {
            ThemeManager.Current2().addThemeChangedListener(new ThemeChangedHandler(LoadIcons));
            LoadIcons();
        }

        /// <summary>
        /// Does none of the setup done by the other constructor.
        /// </summary>
        public CollapsiblePanel() : base()
        {
        }

        #region constructor
        /// <summary>
        /// Builds the header, places the content below it and, if given, the hidden collapsed
        /// content.
        /// </summary>
        public CollapsiblePanel(Control content, Control collapsedContent = null, int headerHeight = 25)
        {
            ResizeRedraw = true;
            DoubleBuffered = true;
            // Width is the control's current width here. OnResize later keeps header.Width in step
            // with it.
            header = new Rectangle(0, 0, Width, headerHeight);

            // The initial colors are replaced by the ThemeChanged call at the end of the
            // constructor.
            blackBrush = new SolidBrush(Color.Black);
            aliceBlueBrush = new SolidBrush(Color.Black);
            headerBackgroundBrush = new SolidBrush(Color.Green);

            headerDecorationPen = new Pen(Color.Green);
            headerBorderPen = new Pen(Color.Red);
            sorterDecorationPen = new Pen(Color.Red);
            headerTextBrush = new SolidBrush(Color.White);

            this.content = content;
            // Starting 1 px in at x = 1 matches the Width - 2 set in OnResize, leaving a 1 px
            // border on each side.
            this.content.Location = new Point(1, header.Bottom);
            this.content.Width = Width;
            this.content.Height = content.Height;
            this.content.Cursor = Cursors.Default;
            Controls.Add(this.content);

            if (collapsedContent != null)
            {
                this.collapsedContent = collapsedContent;
                this.collapsedContent.Location = new Point(1, header.Bottom);
                this.collapsedContent.Width = Width;
                this.collapsedContent.Height = collapsedContent.Height;
                this.collapsedContent.Cursor = Cursors.Default;
                Controls.Add(this.collapsedContent);
                this.collapsedContent.Visible = false;
                // Only panels with collapsed content can toggle, which the Collapsed setter
                // enforces.
                hasCollapsedContent = true;
                Cursor = Cursors.Hand;
            }

            // The height is the header plus whichever content is shown plus 1 px.
            if (isCollapsed && hasCollapsedContent)
                Height = header.Height + this.collapsedContent.Height + 1;
            else
                Height = header.Height + this.content.Height + 1;

            // The setter returns early unless isCollapsed is already true and collapsed content
            // exists.
            Collapsed = false;
            // Must come after content is assigned, because ThemeChanged walks content.Controls.
            ThemeChanged();

            headerDisplayName = "Header";
        }
        #endregion

        #region event handlers and overridden methods
        /// <summary>
        /// Only clicks inside the header toggle. The setter ignores the toggle when there is no
        /// collapsed content.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (header.Contains(e.Location))
                Collapsed = !Collapsed;
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Shows the hand cursor over the header and the default cursor elsewhere.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (header.Contains(e.Location))
                Cursor = Cursors.Hand;
            else
                Cursor = Cursors.Default;

            base.OnMouseMove(e);
        }

        /// <summary>
        /// The header fill goes first so the outer border is drawn on top of it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            DrawHeader(e.Graphics);
            DrawHeaderBorder(e.Graphics);
            base.OnPaint(e);
        }

        protected virtual void DrawHeaderBorder(Graphics gr)
        {
            // The -1 keeps the right and bottom edges inside the client area.
            gr.DrawRectangle(headerBorderPen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
        }

        /// <summary>
        /// The header follows the full width, and the content areas get Width - 2 to fit inside the
        /// 1 px border.
        /// </summary>
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            header.Width = Width;
            if (hasCollapsedContent)
            {
                collapsedContent.Width = Width - 2;

            }
            content.Width = Width - 2;
        }

        /// <summary>
        /// Makes the content fill everything below the header, without the extra 1 px used by the
        /// height formulas.
        /// </summary>
        public void ResizeContent()
        {
            content.Height = this.Height - header.Height;
        }
        #endregion

        #region drawing
        /// <summary>
        /// Fills and outlines the header. If collapsed content exists, it draws the open or closed
        /// icon 10 px from the right edge and centred vertically, plus a bottom line when expanded.
        /// The title is drawn 5 px from the left and centred vertically.
        /// </summary>
        protected virtual void DrawHeader(Graphics gr)
        {
            gr.FillRectangle(headerBackgroundBrush, header);

            gr.DrawRectangle(headerBorderPen, header.X, header.Y, header.Width - 1, header.Height - 1);

            if (hasCollapsedContent)
            {
                if (Collapsed)
                {
                    if (SUB_PANEL_COLLAPSED_ICON != null)
                        gr.DrawImageUnscaled(SUB_PANEL_COLLAPSED_ICON,
                                             header.Right - SUB_PANEL_COLLAPSED_ICON.Width - 10,
                                             header.Top + (header.Height - SUB_PANEL_COLLAPSED_ICON.Height) / 2);
                }
                else
                {
                    gr.DrawLine(headerDecorationPen, header.Left, header.Bottom - 1, header.Right - 1, header.Bottom - 1);
                    if (SUB_PANEL_ICON != null)
                        gr.DrawImageUnscaled(SUB_PANEL_ICON,
                                             header.Right - SUB_PANEL_ICON.Width - 10,
                                             header.Top + (header.Height - SUB_PANEL_ICON.Height) / 2);

                }
             }
            gr.DrawString(headerDisplayName, headerDisplayFont, headerTextBrush, header.Left + 5, header.Top + (header.Height - headerDisplayFont.Height) / 2);
        }
        #endregion

        #region theme management
        /// <summary>
        /// Recolors the brushes and pens from the current palette. Only the direct child controls
        /// of content are notified, not those of collapsedContent.
        /// </summary>
        public virtual void ThemeChanged()
        {
            headerBackgroundBrush.Color = ThemeManager.Current2().ThemePalette.CollapsiblePanel_HeaderBackColor;
            headerDecorationPen.Color = ThemeManager.Current2().ThemePalette.CollapsiblePanel_HeaderBackColor;
            aliceBlueBrush.Color = ThemeManager.Current2().ThemePalette.AccountPerformance_CollapsedPanelBackColor;
            headerBorderPen.Color = ThemeManager.Current2().ThemePalette.CollapsiblePanel_HeaderBorderColor;
            sorterDecorationPen.Color = ThemeManager.Current2().ThemePalette.CollapsiblePanel_HeaderBorderColor;
            headerTextBrush.Color = ThemeManager.Current2().ThemePalette.CollapsiblePanel_HeaderTextColor;
            headerDisplayFont = ThemeManager.Current2().ThemePalette.Font_12px_bold;

            foreach (Control control in content.Controls)
            {
                if (control is IChangeThemeListenerAdvanced)
                    (control as IChangeThemeListenerAdvanced).ThemeChanged();
            }
        }
        #endregion

        #region ILocalizable implementation
        /// <summary>
        /// Unlike ThemeChanged, this reaches the direct children of both content and collapsed
        /// content.
        /// </summary>
        public virtual void Localize()
        {
            foreach (Control control in content.Controls)
            {
                if (control is ILocalizable)
                    (control as ILocalizable).Localize();
            }
            if (hasCollapsedContent)
            {
                foreach (Control control in collapsedContent.Controls)
                {
                    if (control is ILocalizable)
                        (control as ILocalizable).Localize();
                }
            }
        }
        #endregion
        #region ICollapsibleHeader implementation
        public Boolean Collapsed
        {
            get { return isCollapsed; }
            set
            {
                // Setting the current value, or any value on a panel without collapsed content,
                // does nothing and raises no event.
                if (isCollapsed == value || !hasCollapsedContent)
                    return;

                isCollapsed = value;
                content.Visible = !isCollapsed;
                collapsedContent.Visible = isCollapsed;

                if (isCollapsed)
                    Height = header.Height + collapsedContent.Height + 1;
                else
                    Height = header.Height + content.Height + 1;

                // Refresh repaints at once so the header icon matches the new state, and the event
                // fires after that, only on a real change.
                Refresh();

                if (CollapseState_Changed != null)
                    CollapseState_Changed(this, EventArgs.Empty);
            }
        }
        public event EventHandler CollapseState_Changed;
        #endregion
    }
}
