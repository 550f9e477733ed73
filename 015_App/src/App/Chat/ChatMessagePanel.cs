/*
 * Renders a scrollable chat history into an off-screen bitmap held by a MultiDrawer, and OnPaint
 * copies that bitmap to the screen. Each message becomes items in a flat list: date separators,
 * sender headers, message bodies or system items. The summed heights of these items set the scroll
 * range, and DrawMessages walks down from the item at the scroll position until the panel is full.
 * Most state changes only call RequestRedraw, which flags the drawer, while scroll range updates
 * are posted to the UI thread with BeginInvoke. Mouse handlers find the item under the pointer
 * through the same index lookup and build a text selection that Ctrl+C copies to the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Calendar;
using com.TalnoNor.Trading.util;
using WinForms = System.Windows.Forms;
using Drawing = System.Drawing;

namespace App.Chat
{
    using Drawing = System.Drawing;
    /// <summary>
    /// Items are laid out top to bottom in _items order with no gaps, so an item's content Y is the
    /// sum of the heights before it. AddMessage and RecalculateMessageHeight keep _totalHeight
    /// equal to that sum.
    /// </summary>
    public class ChatMessagePanel : Control, Localization.IThemeChangeHandler, ILocalizable
    {
        private const int WrongConnectionImageWidth = 42;
        private const int WrongConnectionImageHalfHeight = 16;
        /// <summary>
        /// Extra pixels added to the scroll maximum in UpdateScroll.
        /// </summary>
        private const int ScrollableMarginHeight = 30;

        private AppContext2.MultiDrawer _multiDrawer;
        /// <summary>
        /// The last message added. It decides whether the next message needs a date separator or a
        /// sender header, and ClearMessages resets it.
        /// </summary>
        private MessageXmpp _last;
        private List<ChatMessageItem> _items;
        private AppContext2.VerticalScrollBar _scroll;
        /// <summary>
        /// Sum of all item heights in pixels; it is compared with _multiDrawHeight to decide
        /// whether the scroll bar is shown.
        /// </summary>
        private int _totalHeight;
        private int _multiDrawWidth;
        private int _multiDrawHeight;
        /// <summary>
        /// True while AddMessages runs a batch; it suppresses the per-message scroll updates and
        /// redraws.
        /// </summary>
        private bool _addingMessages;
        /// <summary>
        /// Items in the current text selection, in the order the pointer reached them.
        /// </summary>
        private List<ChatMessageItem> _pasteText;
        private ChatMessageItem _selectedItem;
        private Drawing.Point _lastMouseDownPosition;
        private bool _istMouseDown;
        /// <summary>
        /// Pixels of the first visible item that lie above the top edge;
        /// GetVisibleMessageViewItemIndex sets this as a side effect.
        /// </summary>
        private int _currentVisibleMVIScrollingOffset;
        private Drawing.Image _wrongConnectionImage;
        private string _wrongConnectionText;
        private WinForms.ContextMenuStrip _contextMenuStrip;

        /// <summary>
        /// Frees the memory device context created in OnPaint.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteDC(IntPtr hdc);

        /// <summary>
        /// CreateControl makes _scroll.Created true, which the posted scroll updates check before
        /// calling BeginInvoke. The drawer is wired to DrawMessages for drawing and to
        /// InvalidateView for showing the result, then registered with GDI32.
        /// </summary>
        public ChatMessagePanel()
        {
            _items = new List<ChatMessageItem>();
            _wrongConnectionText = "Wrong connection settings";

            _scroll = new AppContext2.VerticalScrollBar();
            _scroll.Dock = DockStyle.Right;
            _scroll.Visible = true;
            _scroll.ValueChanged += Scroll_ValueChanged;
            this._scroll.VisibleChanged += new EventHandler(this._scroll_VisibleChanged);
            _scroll.Value = 0;
            Controls.Add(_scroll);
            _scroll.CreateControl();
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            _pasteText = new List<ChatMessageItem>();

            _lastMouseDownPosition = Drawing.Point.Empty;
            _multiDrawer = new AppContext2.MultiDrawer(this);
            _multiDrawer._MultiDrawerDraw = DrawMessages;
            _multiDrawer._MultiDrawerNeedDoubleProcessing = InvalidateView;
            AppContext2.GDI32.RegisterMultiDrawer(_multiDrawer);
        }

        /// <summary>
        /// Replaces the whole history. While _addingMessages is set, each AddMessage only appends
        /// items. One redraw and one posted scroll update follow, and the posted UpdateScroll then
        /// scrolls to messageId.
        /// </summary>
        public void AddMessages(List<MessageXmpp> messages, string messageId)
        {
            _addingMessages = true;
            ClearMessages();
            for (int i = 0; i < messages.Count; i++)
            {
                AddMessage(messages[i], messageId);
            }

            RequestRedraw();
            _addingMessages = false;

            if (_scroll != null && _scroll.Created)
            {
                _scroll.BeginInvoke(new ScrollUpdateDelegate(UpdateScroll), new object[] { messageId });
            }
        }

        /// <summary>
        /// Appends one to three items. A date item is added when the message falls on a later
        /// server-time day than the previous one. A header is added when the sender or message type
        /// changes for a chat message. The body or system item comes last, and each height is added
        /// to _totalHeight as the item goes in.
        /// </summary>
        public void AddMessage(MessageXmpp message, string messageId)
        {
            int width = _multiDrawWidth - _scroll.Width;

            ChatMessageItem mvi;
            // Both timestamps are converted to server time before their dates are compared, so the
            // separator follows the server-time day.
            if (_last == null || AppContext2.AppContext.CurrentUser().Cache().ToServerTime(_last.Timestamp, AppContext2.AppContext.CurrentUser().UserData.DCache).Date < AppContext2.AppContext.CurrentUser().Cache().ToServerTime(message.Timestamp, AppContext2.AppContext.CurrentUser().UserData.DCache).Date)
            {
                mvi = new ChatTextItem(message, width);
                mvi.messageId = message.MessageId + "time";
                _items.Add(mvi);
                _totalHeight += mvi.height;
            }

            // The first message always counts as a new sender.
            bool showSender = _last == null || _last.MessageType != message.MessageType || message.Sender != _last.Sender;
            if (message.MessageType == MessageType.Chat)
            {
                if (showSender)
                {
                    ChatMessageItem header = new ChatHeaderItem(message, width, showSender);
                    header.messageId = message.MessageId + "header";
                    _items.Add(header);
                    _totalHeight += header.height;
                }

                mvi = new ChatBodyItem(message, width, showSender);
                if (!showSender)
                {
                    // A continuation from the same sender clears the bubble flag on the most
                    // recently added item before the new body is appended.
                    _items.Last().showBubble = false;
                }
            }
            else
            {
                mvi = new ChatSystemItem(message, width, showSender);
                if (!showSender)
                {
                    _items.Last().showBubble = false;
                }
            }
            _last = message;
            mvi.messageId = message.MessageId;
            _items.Add(mvi);
            _totalHeight += mvi.height;

            if (!_addingMessages)
            {
                if (_scroll != null && _scroll.Created)
                {
                    _scroll.BeginInvoke(new ScrollUpdateDelegate(UpdateScroll), new object[] { messageId });
                }

                RequestRedraw();
            }
        }

        public void ClearMessages()
        {
            _last = null;
            _totalHeight = 0;
            _items.Clear();
            RequestRedraw();

            if (_scroll != null && _scroll.Created)
            {
                _scroll.BeginInvoke(new ScrollUpdateDelegate(UpdateScroll), new object[] { string.Empty });
            }
        }

        /// <summary>
        /// Runs when the drawer calls it. Example: with item heights 40, 60 and 50 and a scroll
        /// value of 50, the first index is 1 with offset 10. Item 1 is drawn at Y -10 and item 2 at
        /// Y 50, and the loop stops once the next Y reaches the panel height.
        /// </summary>
        private void DrawMessages(Drawing.Graphics gr)
        {
            gr.Clear(AppContext2.ThemeManager.Current2().ThemePalette.ChatMessagePanelBackColor);

            // While the chat data cache is not ready, only the connection notice is drawn.
            if (AppContext2.AppContext.CurrentUser().UserData.GetXmppDataProvider().IsCacheNotReady())
            {
                DrawMessagesWrongConnectionText(gr);
                return;
            }

            int firstVisibleMVI = GetVisibleMessageViewItemIndex(_scroll.Value);
            int multiDrawnerY = -_currentVisibleMVIScrollingOffset;
            for (int i = firstVisibleMVI; i < _items.Count; i++)
            {
                // drawing
                _items[i].bounds.X = 0;
                _items[i].bounds.Y = multiDrawnerY;
                // Items are laid out narrower than the panel by the scroll bar width, even while
                // the bar is hidden.
                _items[i].bounds.Width = _multiDrawWidth - _scroll.Width;
                _items[i].bounds.Height = _items[i].height;
                _items[i].Draw(gr);
                multiDrawnerY += _items[i].height;
                if (multiDrawnerY + 1 >= _multiDrawHeight)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Centers icon and text as one block. Example: a width of 300 and a text width of 150 give
        /// textX = (300 - 150 - 42) / 2 = 54. When the block does not fit (textX of 0 or less),
        /// only the text is drawn, left aligned and vertically centered.
        /// </summary>
        private void DrawMessagesWrongConnectionText(Drawing.Graphics gr)
        {
            Drawing.Rectangle r = this.ClientRectangle;
            int textX = (r.Width - (int)gr.MeasureString(_wrongConnectionText, Font).Width - WrongConnectionImageWidth) / 2;
            if (textX > 0)
            {
                gr.DrawImageUnscaled(_wrongConnectionImage, textX, r.Height / 2 - WrongConnectionImageHalfHeight);
                gr.DrawString(_wrongConnectionText, Font, AppContext2.ThemeManager.Current2().ThemePalette.ContentColorBrushAsync, textX + WrongConnectionImageWidth, r.Height / 2 - Font.Height / 2);
            }
            else
            {
                gr.DrawString(_wrongConnectionText, Font, AppContext2.ThemeManager.Current2().ThemePalette.ContentColorBrushAsync, r, Utils.StringFormatMiddleLeft);
            }
        }

        /// <summary>
        /// Copies the pre-drawn bitmap to the screen instead of drawing here. The memory DC is
        /// deleted and the HDC released before returning, because an unreleased GetHdc keeps the
        /// Graphics object locked.
        /// </summary>
        protected override void OnPaint(WinForms.PaintEventArgs e)
        {
            var g = e.Graphics;
            var dc = g.GetHdc();
            var memDc = AppContext2.GDI32.CreateCompatibleDC(dc);
            Win32.GdiNative.SelectObject(memDc, _multiDrawer.HBitmap);
            AppContext2.GDI32.BitBlt(dc, 0, 0, _multiDrawWidth, _multiDrawHeight, memDc, 0, 0, AppContext2.GDI32.TernaryRasterOperations.SRCCOPY);
            DeleteDC(memDc);
            g.ReleaseHdc(dc);

        }

        /// <summary>
        /// Delta is positive when the wheel turns away from the user, so subtracting it moves the
        /// view up. Nothing happens while the scroll bar is hidden.
        /// </summary>
        protected override void OnMouseWheel(WinForms.MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (_scroll.Visible)
            {
                _scroll.Value -= (int)e.Delta;
            }

        }

        /// <summary>
        /// Resizes the off-screen buffers only for positive sizes. It then re-wraps every item to
        /// the new width, which also rebuilds _totalHeight and the scroll range.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                _multiDrawWidth = this.Width;
                _multiDrawHeight = this.Height;
                if (_multiDrawWidth > 0 && _multiDrawHeight > 0)
                {
                    _multiDrawer.ResizeBuffersAndBitmap(_multiDrawWidth, _multiDrawHeight);
                    _multiDrawer._needToDraw = true;
                }

                RecalculateMessageHeight();
                base.OnResize(e);
            }
            catch
            {

            }

        }

        /// <summary>
        /// A right click records the item under the pointer for the context menu, skipping sender
        /// headers and points past the last item. Any other button clears the old selection and
        /// starts a new one anchored at the press point.
        /// </summary>
        protected override void OnMouseDown(WinForms.MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == WinForms.MouseButtons.Right)
            {
                if (_contextMenuStrip != null)
                {
                    Cursor = WinForms.Cursors.Default;

                    // Adding the scroll value turns a client Y into a content Y.
                    int index = GetVisibleMessageViewItemIndex(_scroll.Value + e.Y);
                    if (index < 0 || index >= _items.Count)
                    {
                        _selectedItem = null;
                    }
                    else
                    {
                        _selectedItem = _items[index];
                        if (_selectedItem is ChatHeaderItem)
                        {
                            _selectedItem = null;
                        }
                    }

                    _contextMenuStrip.Show(this, PointToClient(WinForms.Cursor.Position));
                }
            }
            else
            {
                if (_pasteText.Count > 0)
                {
                    for (int i = 0; i < _pasteText.Count; i++)
                    {
                        _pasteText[i].pasteTextStart = Drawing.Point.Empty;
                        _pasteText[i].pasteTextEnd = Drawing.Point.Empty;
                        _pasteText[i].deselectTxt();
                    }
                    _pasteText.Clear();
                }
                _lastMouseDownPosition.X = e.X;
                _lastMouseDownPosition.Y = e.Y;
                _istMouseDown = true;
                var index = GetVisibleMessageViewItemIndex(_scroll.Value + e.Y);
                // A press below the last item starts no selection, but the press position and
                // button state are still recorded.
                if (index >= _items.Count) return;
                var item = _items[index];
                item.pasteTextEnd = _lastMouseDownPosition;
                if (!_pasteText.Contains(item)) _pasteText.Add(item);
                RequestRedraw();
                if (!this.Focused) this.Focus();
            }
        }

        protected override void OnMouseUp(WinForms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _istMouseDown = false;
        }

        protected override void OnMouseMove(WinForms.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var index = GetVisibleMessageViewItemIndex(_scroll.Value + e.Y);
            if (index >= _items.Count) return;
            var item = _items[index];

            // While the button is held, each item the pointer passes joins the selection. Every
            // selected item takes the current point as its selection start and keeps the press
            // point as its end.
            if (_istMouseDown)
            {
                item.pasteTextEnd = _lastMouseDownPosition;
                if (!_pasteText.Contains(item)) _pasteText.Add(item);
                for (int i = 0; i < _pasteText.Count; i++)
                {
                    _pasteText[i].pasteTextStart.X = e.X;
                    _pasteText[i].pasteTextStart.Y = e.Y;
                }

                RequestRedraw();
            }

            // Cursor

            if (item.MouseMoveHitTest(e))
            {
                this.Cursor = WinForms.Cursors.Hand;
            }
            else
            {
                this.Cursor = WinForms.Cursors.Default;
            }
        }

        /// <summary>
        /// Passes the click to the item under the pointer, which does its own hit handling.
        /// </summary>
        protected override void OnMouseClick(WinForms.MouseEventArgs e)
        {
            base.OnMouseClick(e);
            var index = GetVisibleMessageViewItemIndex(_scroll.Value + e.Y);
            if (index >= _items.Count) return;
            var item = _items[index];

            item.MouseClickHitTest(e);
        }
        /// <summary>
        /// Ctrl+C copies the selection and still passes the key on to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref WinForms.Message msg, WinForms.Keys keyData)
        {
            if (keyData == (WinForms.Keys.C | WinForms.Keys.Control))
            {
                string s = this.GetSelectedText();
                this.CopyToClipboard(s);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Only the context menu is released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (_contextMenuStrip != null)
            {
                _contextMenuStrip.Dispose();
                _contextMenuStrip = null;
            }
        }

        /// <summary>
        /// Recomputes layout and scroll range, then finds the target offset. The last message
        /// scrolls to the maximum minus the large change. Otherwise the offset is the sum of
        /// heights before the item with that id, or the total height if no id matches. A result of
        /// 0 from the first rule runs the search, which can still give 0.
        /// </summary>
        public void ScrollToMessage(string messageId)
        {
            int y = 0;
            RecalculateMessageHeight();
            UpdateScroll(string.Empty);
            if (_items.Count > 0 && messageId == _items[_items.Count - 1].messageId)
            {
                y = _scroll.GetMaximum() - _scroll.GetLargeChange();
            }
            if (y == 0)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    if (_items[i].messageId == messageId)
                    {
                        break;
                    }

                    y += _items[i].height;
                }
            }
            if (_scroll.Visible)
            {
                _scroll.Value = y;
            }

            RequestRedraw();
        }

        /// <summary>
        /// Shows the bar only when content is taller than the panel. Example: a total of 1000 and a
        /// height of 300 give a maximum of 700 + 30 = 730. Shorter content sets the maximum to the
        /// panel height plus 30. A non-empty id chains to ScrollToMessage, which calls back with an
        /// empty id, so the pair does not recurse.
        /// </summary>
        private void UpdateScroll(string messageId)
        {
            _scroll.Visible = _totalHeight > _multiDrawHeight;
            _scroll.SetMinimum(0);
            _scroll.SetMaximum((_totalHeight > _multiDrawHeight ? _totalHeight - _multiDrawHeight : _multiDrawHeight) + ScrollableMarginHeight);
            if (!string.IsNullOrEmpty(messageId))
            {
                ScrollToMessage(messageId);
            }

        }

        private void Scroll_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
        private void _scroll_VisibleChanged(object sender, EventArgs e)
        {
            // A hidden bar resets to 0, so drawing starts from the first item.
            if (!_scroll.Visible) _scroll.Value = 0;
        }

        /// <summary>
        /// May be called off the UI thread, in which case it re-posts itself through BeginInvoke.
        /// Refresh then repaints synchronously through OnPaint.
        /// </summary>
        public void InvalidateView()
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new Localization.ActionCallback(this.InvalidateView));
                return;
            }
            this.Refresh();
        }

        /// <summary>
        /// Only sets the drawer's flag; nothing is painted during this call.
        /// </summary>
        public void RequestRedraw()
        {
            if (_multiDrawer != null)
            {
                _multiDrawer._needToDraw = true;
            }
        }

        /// <summary>
        /// Items re-wrap to the panel width minus the scroll bar width, and the total is rebuilt
        /// from zero.
        /// </summary>
        private void RecalculateMessageHeight()
        {
            _totalHeight = 0;
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].recalculateString(_multiDrawWidth - _scroll.Width);
                _totalHeight += _items[i].height;
            }
            RequestRedraw();
            if (_scroll != null && _scroll.Created)
            {
                _scroll.BeginInvoke(new ScrollUpdateDelegate(UpdateScroll), new object[] { string.Empty });
            }
        }

        /// <summary>
        /// Linear scan over cumulative heights. Example: heights 40 and 60 with y 45 give index 1
        /// and offset 5. Mouse handlers call this too, so they also overwrite the offset that
        /// drawing uses.
        /// </summary>
        private int GetVisibleMessageViewItemIndex(int y)
        {
            int currentHeight = 0;
            for (int i = 0; i < _items.Count; i++)
            {
                if (currentHeight <= y && currentHeight + _items[i].height > y)
                {
                    _currentVisibleMVIScrollingOffset = y - currentHeight;
                    return i;
                }
                currentHeight += _items[i].height;
            }
            // A y beyond all items returns the item count and leaves the scrolling offset
            // unchanged.
            return _items.Count;
        }

        /// <summary>
        /// Marks the drawer's lines as changed and requests a redraw with the new palette colors
        /// and notice image.
        /// </summary>
        public void ThemeChanged()
        {
            this.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.ChatMessagePanelBackColor;
            _wrongConnectionImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_info.png", false);
            if (_multiDrawer != null)
            {
                _multiDrawer.isLinesChanged = true;
                _multiDrawer._needToDraw = true;

            }

        }

        public void Localize()
        {
            // Replaces the English text set in the constructor.
            _wrongConnectionText = Localization.Localizer.Localize("panel.xmppChat.WrongConnection");
        }

        /// <summary>
        /// Each selected item appends its text through doCopy, followed by a line break, in
        /// _pasteText order.
        /// </summary>
        public string GetSelectedText()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _pasteText.Count; i++)
            {
                _pasteText[i].doCopy(sb);
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Line endings are first collapsed to \n so the second replace does not double existing
        /// \r\n pairs. Null or empty text leaves the clipboard untouched.
        /// </summary>
        public void CopyToClipboard(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            text = text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            WinForms.Clipboard.Clear();
            WinForms.Clipboard.SetText(text);
        }

        /// <summary>
        /// Reads the item chosen by the last right click; that field is null when the click hit a
        /// header or empty space.
        /// </summary>
        public string GetRightClickedText()
        {
            return _selectedItem.getText();
        }

        /// <summary>
        /// Selects every item by giving each a selection between (1,1) and the panel's lower-right
        /// corner. The points are stored in the same end and start roles the mouse handlers use.
        /// </summary>
        public void SelectAll()
        {
            var start = new Drawing.Point(1, 1);
            var end = new Drawing.Point(this.Width, this.Height);
            _pasteText.Clear();
            _pasteText.AddRange(_items);
            for (int i = 0; i < _pasteText.Count; i++)
            {
                _pasteText[i].pasteTextEnd = start;
                _pasteText[i].pasteTextStart = end;
            }
            RequestRedraw();
        }
    }
}
