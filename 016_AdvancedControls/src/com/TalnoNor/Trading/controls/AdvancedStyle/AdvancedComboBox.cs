/*
 * Provides an owner-drawn combo box built on Button. It paints its own face, keeps the selection
 * as an index into Items and, in DropDown style only, shows an embedded TextBox for typing and
 * autocomplete. One borderless DropDownForm, made lazily by Instance, serves every combo:
 * ShowPopup attaches a combo as the IDropDownHost that supplies items, sizes and selection
 * callbacks, and HidePopup detaches it. While the list is open, a mouse hook on the UI thread
 * feeds hovers, clicks and scroll-bar input to it, and a click on a row calls SetSelection on the
 * owner. Keys go through ProcessCmdKey and ScrollSelection, and theme changes reload colours and
 * images.
 */
using App.Runtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Shared;
using AdvancedControls;
using static Interop.NativeMethods;
using Drawing;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    [ComponentName("AdvancedComboBox")]
    public class AdvancedComboBox : Button, IDropDownHost, IToolStripItemHost, ITooltipProvider, IIdentifiedItem
    {
        /// <summary>
        /// The list window shared by every combo. The protected constructor and the static Instance
        /// give a single form, and the static hook fields tie the mouse hook to that one instance.
        /// Several members reach the form through the instance field rather than this, so they are
        /// meant to be called on Instance.
        /// </summary>
        public class DropDownForm : Form
        {
            /// <summary>
            /// Row geometry cache reused across paints. Bounds is in client coordinates, and Index
            /// is the row's offset from firstVisibleIndex, not an item index.
            /// </summary>
            internal class ItemLayout
            {
                public Rectangle Bounds;
                public int Index;
            }
            /// <summary>
            /// Also used by AdvancedComboBox.OnPaint for the text on the combo face: vertically
            /// centred, left aligned, single line, trimmed with an ellipsis.
            /// </summary>
            public StringFormat stringFormat;
            /// <summary>
            /// Set by ShowPopup and cleared by HidePopup. OnPaint does nothing while it is null,
            /// and most other members assume it is set.
            /// </summary>
            public IDropDownHost OwnerCombo;
            /// <summary>
            /// Either the owner's Items or its autocomplete list, chosen in ShowPopup; CurrentIndex
            /// and the results of HitTest index into this list.
            /// </summary>
            public ArrayListCustom VisibleItems;
            /// <summary>
            /// Text whose matches are highlighted in each row on the built-in drawing path; null or
            /// empty turns highlighting off.
            /// </summary>
            private string searchPattern;
            private const int TextLeftOffset = 8;
            /// <summary>
            /// Cached copy of scrollBar.Visible, written by UpdateLayout and read while painting
            /// and in the CurrentIndex setter.
            /// </summary>
            private bool scrollBarVisible;
            /// <summary>
            /// 0 means no hook is installed; hookProc holds the delegate for as long as the hook
            /// exists.
            /// </summary>
            private static int hookHandle;
            private static HookProcedure hookProc;
            /// <summary>
            /// Last screen position seen by the mouse-move branch of the hook; the button branches
            /// test against it rather than against the point in their own message.
            /// </summary>
            private static Point lastMousePosition;
            private static DropDownForm instance;
            /// <summary>
            /// Number of rows itemLayouts was built for; the initial -1 forces a build on the first
            /// paint.
            /// </summary>
            private int layoutCount = -1;
            /// <summary>
            /// Item index of the top row, taken from the scroll bar and clamped during OnPaint.
            /// HitTest and the CurrentIndex setter rely on the value from the last paint.
            /// </summary>
            private int firstVisibleIndex;
            /// <summary>
            /// Highlighted index into VisibleItems, -1 for none.
            /// </summary>
            private int currentIndex = -1;
            /// <summary>
            /// All six pens and brushes are rebuilt by ApplyTheme.
            /// </summary>
            private SolidBrush matchBackgroundBrush;
            private SolidBrush matchForegroundBrush;
            private Pen borderPen;
            private SolidBrush hoverBackgroundBrush;
            private SolidBrush itemForegroundBrush;
            private SolidBrush hoverForegroundBrush;
            private readonly List<ItemLayout> itemLayouts = new List<ItemLayout>();
            private readonly TextBoxScrollBar scrollBar;

            /// <summary>
            /// Setting it scrolls the list so the item is on screen when the scroll bar is shown;
            /// with -1 or a hidden scroll bar the value is only stored.
            /// </summary>
            public int CurrentIndex
            {
                get
                {
                    return currentIndex;
                }
                set
                {
                    currentIndex = value;
                    if (scrollBarVisible && OwnerCombo != null && currentIndex != -1)
                    {
                        // The item is below the last visible row, so it becomes the bottom row.
                        // With 10 rows shown, top 0 and index 10, Value becomes 10 - 10 + 1 = 1,
                        // showing items 1 to 10.
                        if (currentIndex - firstVisibleIndex >= OwnerCombo.MaxDisplayedItems)
                        {
                            scrollBar.Value = currentIndex - OwnerCombo.MaxDisplayedItems < 0 ? 0 : currentIndex - OwnerCombo.MaxDisplayedItems + 1;
                        }
                        else if (currentIndex - firstVisibleIndex < 0)
                        {
                            // The item is above the top row, so it becomes the top row.
                            scrollBar.Value = currentIndex;
                        }
                    }
                }
            }

            /// <summary>
            /// Returns null when nothing is highlighted or the index lies beyond the current list,
            /// for example after the list has shrunk.
            /// </summary>
            public object GetCurrentItem()
            {
                if (currentIndex != -1 && currentIndex < VisibleItems.Count)
                {
                    return VisibleItems[currentIndex];
                }
                return null;
            }

            /// <summary>
            /// Read by GetMaxDropDownWidthforRange to leave room for the scroll bar.
            /// </summary>
            public int ScrollBarWidth
            {
                get
                {
                    return scrollBar.Width;
                }
            }

            /// <summary>
            /// Creates the single form on first use, without locking, so it is meant for the UI
            /// thread.
            /// </summary>
            public static DropDownForm Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new DropDownForm();
                    }
                    return instance;
                }
            }

            /// <summary>
            /// The scroll bar value is the index of the top item; OnPaint caps it so the last page
            /// stays full.
            /// </summary>
            public int ScrollOffset
            {
                get
                {
                    return scrollBar.Value;
                }
                set
                {
                    scrollBar.Value = value;
                }
            }

            /// <summary>
            /// Borderless and kept off the taskbar; double buffering covers the repaint that
            /// follows each hover change.
            /// </summary>
            protected DropDownForm()
            {
                base.FormBorderStyle = FormBorderStyle.None;
                base.ShowInTaskbar = false;
                base.DoubleBuffered = true;
                MinimumSize = new Size(1, 1);
                stringFormat = new StringFormat
                {
                    LineAlignment = StringAlignment.Center,
                    Alignment = StringAlignment.Near,
                    FormatFlags = StringFormatFlags.NoWrap,
                    Trimming = StringTrimming.EllipsisCharacter
                };
                // Any change of the scroll bar value repaints the rows, so wheel, key and thumb
                // scrolling all end in OnPaint.
                scrollBar = new TextBoxScrollBar();
                scrollBar.ValueChanged += TbSmallChange_VisibleChanged;
                Controls.Add(scrollBar);
                ApplyTheme();
                // The handler stays registered for the lifetime of the single instance.
                ThemeManager.Instance.AddThemeHandler(ApplyTheme);
            }

            /// <summary>
            /// Swaps the list while the popup stays open. Layout and repaint happen only while an
            /// owner is attached. Maximum equals the item count, and OnPaint caps the top row at
            /// Count minus the number of rows shown.
            /// </summary>
            public void SetVisibleItems(ArrayListCustom activeItems, string searchPattern)
            {
                instance.VisibleItems = activeItems;
                instance.searchPattern = searchPattern;
                scrollBar.Minimum = 0;
                scrollBar.Maximum = VisibleItems.Count;
                if (OwnerCombo != null)
                {
                    UpdateLayout();
                    Refresh();
                }
            }

            protected override void WndProc(ref Message m)
            {
                try
                {
                    // For message 133, when IsAeroEnabled holds, it sets a DWM window attribute
                    // and extends the DWM frame one pixel into the bottom of the client area. The
                    // message still goes on to base.WndProc afterwards.
                    if (m.Msg == 133 && IsAeroEnabled)
                    {
                        int pvAttribute = 2;
                        DwmSetWindowAttribute(Handle, 2, ref pvAttribute, 4);
                        FrameExtents pMarInset = new FrameExtents
                        {
                            BottomHeight = 1,
                            LeftWidth = 0,
                            RightWidth = 0,
                            TopHeight = 0
                        };
                        DwmExtendFrameIntoClientArea(Handle, ref pMarInset);
                    }
                    else if (m.Msg == Interop.NativeMethods.WM_MOUSEWHEEL && Enabled)
                    {
                        // The signed high word of wParam is the wheel delta. Only its sign is
                        // used, so 120 and 360 both give one step up and -120 gives one step down.
                        int num = (short)HighWord(m.WParam);
                        if (num != 0)
                        {
                            OwnerCombo.ScrollSelection(num / Math.Abs(num));
                        }
                        // Clearing Msg keeps base.WndProc from handling the wheel a second time.
                        m.Msg = 0;
                    }
                }
                catch
                {
                }
                base.WndProc(ref m);
            }

            /// <summary>
            /// Opens the shared list below combo, or does nothing when combo is null or has neither
            /// list. Owner and list must be set before UpdateLayout, which reads both. The mouse
            /// hook is installed only after the window is shown.
            /// </summary>
            public void ShowPopup(IDropDownHost combo, bool autoComplete, string searchPattern = null)
            {
                if (combo == null || (combo.ItemsProperty == null && combo.AutocompleteItemsProperty == null))
                {
                    return;
                }
                instance.OwnerCombo = combo;
                // In autocomplete mode the list is the filtered one built by
                // ProcessAutoCompleteItems, not all items.
                instance.VisibleItems = autoComplete ? combo.AutocompleteItemsProperty : combo.ItemsProperty;
                instance.searchPattern = searchPattern;
                scrollBar.Minimum = 0;
                scrollBar.Maximum = VisibleItems.Count;

                UpdateLayout();
                // HidePopup resets CurrentIndex to -1, so each fresh open starts on the owner's
                // selection with that item as the top row. ScrollOffset is written after
                // CurrentIndex, so the top-row placement wins.
                if (CurrentIndex == -1)
                {
                    CurrentIndex = combo.SelectedIndex;
                    ScrollOffset = combo.SelectedIndex;
                }

                scrollBar.SmallChange = 1;
                // Autocomplete starts at the top with no highlight; the field is written directly,
                // which skips the setter's scrolling.
                if (autoComplete)
                {
                    scrollBar.Value = 0;
                    currentIndex = -1;
                }
                // One page step scrolls by the number of rows shown.
                scrollBar.LargeChange = OwnerCombo.MaxDisplayedItems;
                // The window is shown through the native ShowWindow call rather than Form.Show,
                // and the mouse hook then starts routing input.
                ShowWindow(Instance.Handle, 4);
                SetMouseHook(true);
                Refresh();
            }

            /// <summary>
            /// Handler for the scroll bar's ValueChanged; it repaints the rows for the new top
            /// index.
            /// </summary>
            private void TbSmallChange_VisibleChanged(object sender, EventArgs e)
            {
                Refresh();
            }

            /// <summary>
            /// Resetting CurrentIndex makes the next ShowPopup take the owner's selection again.
            /// Clearing OwnerCombo stops painting and makes the hook's owner checks fail.
            /// </summary>
            public void HidePopup()
            {
                Instance.CurrentIndex = -1;
                SetMouseHook(false);
                instance.Hide();
                OwnerCombo = null;
            }

            /// <summary>
            /// Sizes and places the window from the owner's settings; it needs OwnerCombo and its
            /// Parent. Example: 4 items, 10 rows allowed and a 25 px item height give a height of
            /// 100 and no scroll bar; 30 items give 250 and a window 15 px wider for the scroll
            /// bar.
            /// </summary>
            protected void UpdateLayout()
            {
                scrollBarVisible = scrollBar.Visible = VisibleItems.Count > OwnerCombo.MaxDisplayedItems;
                Height = Math.Min(VisibleItems.Count, OwnerCombo.MaxDisplayedItems) * OwnerCombo.DropDownItemHeight;
                // The popup is never narrower than the combo itself.
                Width = OwnerCombo.GetMaxDropDownWidth() + (scrollBarVisible ? 15 : 0);
                if (Width < OwnerCombo.Bounds.Width)
                {
                    Width = OwnerCombo.Bounds.Width;
                }
                // The scroll bar sits inside the 1 px border on the right edge, and its height is
                // the full height minus the top and bottom border.
                scrollBar.Location = new Point(Width - scrollBar.Width - 1, 1);
                scrollBar.Height = Height - 2;
                // Screen coordinates of the combo's bottom-left corner, where the popup starts.
                var x = OwnerCombo.Parent.PointToScreen(OwnerCombo.Location).X;
                var y = OwnerCombo.Parent.PointToScreen(OwnerCombo.Location).Y;
                y += OwnerCombo.Bounds.Height;
                Rectangle bounds = new Rectangle(x, y, Width, Height);
                // Moves the window back onto the screen, placing it above the combo when it would
                // run past the bottom of the working area.
                var point = CorrectPopupLocation(OwnerCombo.GetControl, bounds);
                x = point.X;
                y = point.Y;
                // Native positioning with the insert-after handle -1 and flags 16; size and
                // position are applied together here.
                SetWindowPos(Instance.Handle, new IntPtr(-1), x, y, Width, Height, 16u);
            }

            /// <summary>
            /// Lays the window out again only when its width differs from the owner's and also lies
            /// outside MinDropDownWidth..MaxDropDownWidth. Exceptions, such as those with no owner,
            /// are ignored.
            /// </summary>
            protected void ResizeIfNeeded()
            {
                try
                {
                    if (OwnerCombo.Bounds.Width != Width)
                    {
                        int maxDropDownWidth = Width;
                        if (maxDropDownWidth > OwnerCombo.MaxDropDownWidth || maxDropDownWidth < OwnerCombo.MinDropDownWidth)
                        {
                            UpdateLayout();
                        }
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Paints the visible rows from firstVisibleIndex downwards, each DropDownItemHeight
            /// tall.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (OwnerCombo == null)
                {
                    return;
                }
                ResizeIfNeeded();
                int num = Math.Min(VisibleItems.Count, OwnerCombo.MaxDisplayedItems);
                // The row cache is rebuilt only when the number of shown rows changes, not on
                // every paint.
                if (layoutCount != num)
                {
                    itemLayouts.Clear();
                    for (int i = 0; i < num; i++)
                    {
                        itemLayouts.Add(new ItemLayout());
                    }
                    layoutCount = num;
                }

                int num2 = 0;
                int width = Width - 1;
                // Caps the top index so the last page is full. With 15 items, 10 rows and a scroll
                // value of 12, the top becomes 5 and the rows show items 5 to 14.
                firstVisibleIndex = scrollBar.Value;
                if (firstVisibleIndex > VisibleItems.Count - num)
                {
                    firstVisibleIndex = VisibleItems.Count - num;
                }

                // Rows stop short of the scroll bar while it is visible.
                int num3 = scrollBarVisible ? width - scrollBar.Width : width;
                for (int j = 0; j < num; j++)
                {
                    ItemLayout layout = itemLayouts[j];
                    layout.Index = j;
                    layout.Bounds = new Rectangle(1, num2, num3, OwnerCombo.DropDownItemHeight);
                    // The text area starts 8 px in, the same inset as LeftOffset.
                    Rectangle rect = new Rectangle(8, layout.Bounds.Y, layout.Bounds.Width - 8, layout.Bounds.Height);
                    // Newlines become spaces so each item stays on one line, and very long texts
                    // are cut to 2000 characters before drawing and highlighting.
                    string text = OwnerCombo.GetItemText(VisibleItems[firstVisibleIndex + j], false).Replace('\n', ' ');
                    if (text.Length > 2000)
                    {
                        text = text.Substring(0, 2000);
                    }

                    // The highlighted row goes to the owner's DrawItem handlers with the hover
                    // colours, or it is filled with the hover brush here.
                    if (CurrentIndex == j + firstVisibleIndex)
                    {
                        if (OwnerCombo.IsCustomDrawing)
                        {
                            Color ifc = ThemeManager.Instance.ActiveTheme.Colors.AdvancedCombobox_PopupMenu_Item_ForegroundHoverColor;
                            Color ibg = ThemeManager.Instance.ActiveTheme.Colors.AdvancedCombobox_PopupMenu_Item_BackgroundHoverColor;
                            // The index passed is absolute: the row offset plus firstVisibleIndex.
                            OwnerCombo.RiseCustomDrawing(OwnerCombo, new CustomDrawEventArgs(e.Graphics, Font, layout.Bounds, layout.Index + firstVisibleIndex, DrawItemState.ComboBoxEdit, ifc, ibg, false, true, searchPattern));
                        }
                        else
                        {
                            e.Graphics.FillRectangle(hoverBackgroundBrush, layout.Bounds);
                            e.Graphics.DrawString(text, OwnerCombo.Font, hoverForegroundBrush, rect, stringFormat);
                        }
                    }
                    else if (OwnerCombo.IsCustomDrawing)
                    {
                        Color ifc2 = ThemeManager.Instance.ActiveTheme.Colors.AdvancedCombobox_PopupMenu_Item_ForegroundDefaultColor;
                        OwnerCombo.RiseCustomDrawing(OwnerCombo, new CustomDrawEventArgs(e.Graphics, Font, layout.Bounds, layout.Index + firstVisibleIndex, DrawItemState.ComboBoxEdit, ifc2, ThemeManager.Instance.ActiveTheme.Colors.AdvancedCombobox_PopupMenu_BackgroundColor, false, false, searchPattern));
                    }
                    else
                    {
                        e.Graphics.DrawString(text, OwnerCombo.Font, itemForegroundBrush, rect, stringFormat);
                    }

                    // Match highlights are drawn over the text only on the built-in drawing path.
                    if (!OwnerCombo.IsCustomDrawing && !string.IsNullOrEmpty(searchPattern))
                    {
                        ThemeManager.MeasureHighlightRegions(e.Graphics, matchBackgroundBrush, matchForegroundBrush, text, searchPattern, OwnerCombo.Font, rect, stringFormat, true);
                    }

                    num2 += OwnerCombo.DropDownItemHeight;
                }
                // The border is drawn last, over the rows.
                e.Graphics.DrawRectangle(borderPen, 0, 0, width, Height - 1);
            }

            /// <summary>
            /// Maps a client point to an index in VisibleItems using the layouts from the last
            /// paint. It returns -1 over the scroll bar, the border or the space below the last
            /// row.
            /// </summary>
            private int HitTest(Point pt)
            {
                for (int i = 0; i < itemLayouts.Count; i++)
                {
                    if (itemLayouts[i].Bounds.Contains(pt))
                    {
                        return itemLayouts[i].Index + firstVisibleIndex;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Rebuilds pens and brushes from the active theme. It runs from the constructor and
            /// again on each theme change.
            /// </summary>
            private void ApplyTheme()
            {
                ThemeColors colors = ThemeManager.Instance.ActiveTheme.Colors;
                BackColor = colors.AdvancedCombobox_PopupMenu_BackgroundColor;
                borderPen = ColorExtensions.ToPen(colors.AdvancedCombobox_PopupMenu_BorderColor);
                hoverBackgroundBrush = ColorExtensions.ToSolidBrush(colors.AdvancedCombobox_PopupMenu_Item_BackgroundHoverColor);
                itemForegroundBrush = ColorExtensions.ToSolidBrush(colors.AdvancedCombobox_PopupMenu_Item_ForegroundDefaultColor);
                hoverForegroundBrush = ColorExtensions.ToSolidBrush(colors.AdvancedCombobox_PopupMenu_Item_ForegroundHoverColor);
                matchBackgroundBrush = ColorExtensions.ToSolidBrush(colors.TableSearchMatchBackgroundColor);
                matchForegroundBrush = ColorExtensions.ToSolidBrush(colors.TableSearchMatchForegroundColor);
            }

            /// <summary>
            /// Hook callback for the UI thread while the list is open; it acts on the static
            /// instance. Returning -1 stops a message from being passed on to the next hook or the
            /// target window. The other paths hand the message on through CallNextHookEx, including
            /// after an exception.
            /// </summary>
            public static int MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
            {
                try
                {
                    // The structure is read before the nCode check, so a read failure lands in the
                    // catch, which passes the message on.
                    MouseHookStruct mouseHookStruct = (MouseHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseHookStruct));

                    if (nCode < 0)
                    {
                        return CallNextHookEx(hookHandle, nCode, wParam, lParam);
                    }

                    // Branch for 513. If the last known position is inside the list, the form
                    // captures the mouse, and when that point is not on a row the press goes to
                    // the scroll bar with Y relative to the window top. A press outside the list
                    // closes the owner's drop-down. Every path in this branch swallows the
                    // message.
                    if (wParam.ToInt32() == 513)
                    {
                        Point pt = new Point(mouseHookStruct.Pt.X, mouseHookStruct.Pt.Y);
                        if (instance.Bounds.Contains(lastMousePosition))
                        {
                            instance.Capture = true;
                            if (instance.HitTest(instance.PointToClient(lastMousePosition)) == -1)
                            {
                                Instance.scrollBar.CallOnMouseDown(
                                    new MouseEventArgs(MouseButtons.Left, 1, 3, (pt.Y - Instance.Top), 0));
                                return -1;
                            }
                        }
                        else
                        {
                            instance.OwnerCombo.DroppedDown = false;
                        }
                        return -1;
                    }

                    // Branch for 512. Each move first goes to the scroll bar with X made relative
                    // to the bar: with Right at 500, a 15 px bar and the cursor at 490, the bar
                    // sees X 5. Hover then moves the highlight unless the thumb is being dragged.
                    if (wParam.ToInt32() == 512)
                    {
                        Point point = new Point(mouseHookStruct.Pt.X, mouseHookStruct.Pt.Y);
                        Instance.scrollBar.CallOnMouseMove(
                            new MouseEventArgs(instance.Capture ? MouseButtons.Left : MouseButtons.None, 1, point.X - Instance.Right + Instance.scrollBar.Width, point.Y - Instance.Top, 0));
                        if (point != lastMousePosition)
                        {
                            lastMousePosition = point;
                            if (!Instance.scrollBar.ThumbDragging)
                            {
                                // While the mouse is captured, tracking goes on outside the
                                // window, but HitTest gives -1 there and the highlight stays where
                                // it was.
                                if (instance.Bounds.Contains(lastMousePosition) || instance.Capture)
                                {
                                    int num = instance.HitTest(instance.PointToClient(lastMousePosition));
                                    if (num != instance.CurrentIndex && num != -1)
                                    {
                                        instance.CurrentIndex = num;
                                        instance.Refresh();
                                    }
                                }
                            }
                        }
                    }
                    else if (wParam.ToInt32() == 514)
                    {
                        // Branch for 514. Capture ends. A release over the row that is highlighted
                        // commits that item through SetSelection, closes the list unless the
                        // owner's ForbideHideDropDown is true, and swallows the message. Any other
                        // release goes to the scroll bar and is passed on.
                        instance.Capture = false;
                        if (instance.Bounds.Contains(lastMousePosition))
                        {
                            if (instance.OwnerCombo != null && !Instance.scrollBar.ThumbDragging && instance.HitTest(instance.PointToClient(lastMousePosition)) == instance.currentIndex)
                            {
                                if (instance.HitTest(instance.PointToClient(lastMousePosition)) != -1)
                                {
                                    instance.OwnerCombo.SetSelection(instance.GetCurrentItem());
                                }
                                if (instance.OwnerCombo != null && !instance.OwnerCombo.ForbideHideDropDown)
                                {
                                    instance.OwnerCombo.DroppedDown = false;
                                }
                                return -1;
                            }
                        }
                        Instance.scrollBar.CallOnMouseUp(
                            new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
                    }
                    else if (wParam.ToInt32() == 162 && instance.OwnerCombo != null)
                    {
                        // Branch for 162 while an owner is attached: the list is hidden.
                        instance.HidePopup();
                        if (instance.OwnerCombo != null)
                        {
                            instance.OwnerCombo.DroppedDown = false;
                        }
                    }
                    else if (wParam.ToInt32() == 519 && instance.OwnerCombo != null && instance.OwnerCombo.DroppedDown)
                    {
                        // Branch for 519 while the owner's list is open: its drop-down is closed.
                        instance.OwnerCombo.DroppedDown = false;
                    }

                    return CallNextHookEx(hookHandle, nCode, wParam, lParam);
                }
                catch
                {
                    return CallNextHookEx(hookHandle, nCode, wParam, lParam);
                }
            }

            /// <summary>
            /// Installs the hook at most once between removals and removes a leftover handle first.
            /// The hook is bound to the calling thread. Switching it off resets both fields so the
            /// next show installs it again. Errors are ignored.
            /// </summary>
            public static void SetMouseHook(bool state)
            {
                try
                {
                    if (state)
                    {
                        if (hookProc == null)
                        {
                            if (hookHandle != 0)
                            {
                                UnhookWindowsHookEx(hookHandle);
                            }
                            // Kept in a static field so the delegate stays reachable and is not
                            // collected while native code can still call it.
                            hookProc = MouseHookProc;
                            hookHandle = SetWindowsHookEx(7, hookProc, IntPtr.Zero, GetCurrentThreadId());
                        }
                        return;
                    }
                    if (hookHandle != 0)
                    {
                        UnhookWindowsHookEx(hookHandle);
                        hookHandle = 0;
                        hookProc = null;
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Reports which working-area edges CorrectPopupLocation pushed a popup away from; the
        /// combined values name one horizontal and one vertical edge.
        /// </summary>
        public enum PopupBoundary
        {
            None,
            Left,
            Right,
            Top,
            Bottom,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,

            // InfoPopupForm names the same results by where the popup ends up beside its control:
            // pushed off the bottom edge it goes up, off the right edge it goes left.
            defaultLocation = None,
            down = Top,
            right = Left,
            downRight = TopLeft,
            downLeft = TopRight,
            left = Right,
            up = Bottom,
            upRight = BottomLeft,
            upLeft = BottomRight
        }

        private const int POPUP_TOP_OFFSET = 25;
        /// <summary>
        /// When true, the first click after focus selects all the text even if part of it is
        /// already selected.
        /// </summary>
        public bool SelectAlways = true;
        /// <summary>
        /// Filtered list the popup shows in autocomplete mode; ProcessAutoCompleteItems refills it.
        /// </summary>
        public ArrayListCustom autoCompleteItems = new ArrayListCustom();
        /// <summary>
        /// Added by GetMaxDropDownWidth to the measured width after the min/max clamp, so it can
        /// take the width past MaxDropDownWidth.
        /// </summary>
        public int ContentWidthOffset;

        /// <summary>The left inset of an item's content: 8 px, where the combo's text box and the drop-down's texts start.</summary>
        public int LeftOffset => 8;
        /// <summary>
        /// Shared by all combos and loaded by ThemeChangedStatic.
        /// </summary>
        private static Image arrowImage;
        private static Image arrowDisableImage;
        protected Brush normalStateBrush;
        protected Brush hoverStateBrush;
        protected Brush editingStateBrush;
        protected Brush disabledStateBrush;
        protected Brush textDefaultBrush;
        protected Brush textDisabledBrush;
        /// <summary>
        /// Extra selected indices besides selectedIndex. In OneItemMode with DropDown style, the
        /// face lists up to ten of them.
        /// </summary>
        protected List<int> multySelectedItemIndex = new List<int>();
        protected Pen BorderPen;
        protected Pen BorderHoverPen;
        protected Pen BorderActivePen;
        protected Pen BorderDisabledPen;
        private static readonly KeysConverter keysConverter = new KeysConverter();
        /// <summary>
        /// In DropDown style, the face shows item text instead of the text box when there is at
        /// most one item or there is a multi-selection.
        /// </summary>
        public bool OneItemMode;
        /// <summary>
        /// Gives the face the disabled look while the control stays enabled.
        /// </summary>
        public bool DrawAsDisabled;
        public string SelectedText;
        public int ItemHeight = 0;
        protected bool IsHovered;
        protected bool IsFocused;
        /// <summary>
        /// Set by the first KeyDown in the text box. KeyUp ignores keys until then, so a key
        /// pressed elsewhere and released here does not filter the list.
        /// </summary>
        private bool keyDownOccured;
        /// <summary>
        /// Shown only in DropDown style; its typing, focus and mouse events are forwarded to this
        /// control.
        /// </summary>
        protected TextBox comboTextBox;
        public int DropDownWidth;
        public int DropDownHeight = 0;
        /// <summary>
        /// The item list that selectedIndex and multySelectedItemIndex refer to; clearing it resets
        /// the selection through OnClearItemsEvent.
        /// </summary>
        public ArrayListCustom Items;
        /// <summary>
        /// Backing flag for DroppedDown. Some paths write it directly, which skips the
        /// ShowPopup/HidePopup call in the setter.
        /// </summary>
        protected bool droppedDown;
        protected bool dropDownMouseDown;
        private const int DEFAULT_HEIGHT = 25;
        protected const int DROPDOWNBUTTON_WIDTH = 25;
        public const int LEFT_OFFSET = 8;
        private const int ARROW_IMAGE_RIGHT_INDENT = 8;
        private const int ARROW_IMAGE_TOP_INDENT = 10;

        public string DisplayMember = "Text";
        /// <summary>
        /// True when this control or its text box must be reached through Invoke.
        /// </summary>
        public bool InvokeRequired { get => base.InvokeRequired || comboTextBox.InvokeRequired; }
        public bool FormattingEnabled = true;
        public AutoCompleteStringCollection AutoCompleteCustomSource = new AutoCompleteStringCollection();
        public bool FocusCuesEnabled = false;
        public string WatermarkText;

        /// <summary>
        /// Assigned once in the constructor from SessionIdProvider.
        /// </summary>
        public string Guid { get; }

        /// <summary>
        /// Turns on list filtering as the user types in the text box.
        /// </summary>
        public bool AutoComplete = false;

        /// <summary>
        /// When true, focusing does not arm the select-all for the next click.
        /// </summary>
        public bool IgnoreSelectionOnFocus = false;

        /// <summary>
        /// Armed by OnGotFocus and used up by the next click in the text box.
        /// </summary>
        public bool tbSelectAllText = false;

        /// <summary>
        /// True while the list is open or the text box has focus; OnPaint uses it for the active
        /// look.
        /// </summary>
        protected bool IsActive
        {
            get
            {
                return droppedDown || comboTextBox.Focused;
            }
        }

        /// <summary>
        /// Set once by Dispose. It makes OnLostFocus and later Dispose calls return at once.
        /// </summary>
        private bool Destroyed;

        /// <summary>
        /// A derived combo returns true to keep the list open after a click on a row.
        /// </summary>
        public virtual bool ForbideHideDropDown
        {
            get
            {
                return false;
            }
        }

        public event EventHandler SelectedIndexChanged;

        public event EventHandler SelectedValueChanged;
        public event DrawItemEventHandler DrawItem;

        private ComboBoxStyle dropDownStyle = ComboBoxStyle.DropDownList;

        /// <summary>
        /// Only DropDown style shows the text box; OnResize then places it.
        /// </summary>
        public virtual ComboBoxStyle DropDownStyle
        {
            get
            {
                return dropDownStyle;
            }
            set
            {
                dropDownStyle = value;
                comboTextBox.Visible = dropDownStyle == ComboBoxStyle.DropDown;
                OnResize(EventArgs.Empty);
            }
        }
        /// <summary>
        /// The arrow images belong to the class; they are loaded now and again on each theme
        /// change.
        /// </summary>
        static AdvancedComboBox()
        {
            ThemeManager.Instance.AddThemeHandler(ThemeChangedStatic);
            ThemeChangedStatic();
        }
        /// <summary>
        /// Focus in the text box counts as focus of the combo, which lets OnLostFocus ignore focus
        /// moving between the two.
        /// </summary>
        public override bool Focused
        {
            get
            {
                return (comboTextBox != null && comboTextBox.Focused) || base.Focused;
            }
        }

        /// <summary>
        /// Selects the first item whose ToString equals name, compared case-sensitively. With no
        /// match the selection stays as it is.
        /// </summary>
        public void ClickItem(string name)
        {
            int index = -1;
            foreach (var item in Items)
            {
                if (item.ToString() == name)
                {
                    SelectedItem = item;
                    break;
                }
            }
            if (index != -1)
            {
                SelectedIndex = index;
            }
        }

        public static void ThemeChangedStatic()
        {
            Theme theme = ThemeManager.Instance.ActiveTheme;
            arrowImage = theme.GetBitmap("components.select.combobox_arrow_down_default.png", ScaleMode.None);
            arrowDisableImage = theme.GetBitmap("components.select.combobox_arrow_down_disabled.png", ScaleMode.None);
        }
        /// <summary>
        /// Reloads the brushes and pens for every face state, updates the text box colours and
        /// repaints. The constructor registers it and also calls it once.
        /// </summary>
        public virtual void ThemeChanged()
        {
            UpdateColor();

            normalStateBrush = ThemeManager.Instance.ActiveTheme.Brushes.InputAlternativeBackgroundBrush;
            hoverStateBrush = ThemeManager.Instance.ActiveTheme.Brushes.InputAlternativeBackgroundHoverBrush;
            editingStateBrush = ThemeManager.Instance.ActiveTheme.Brushes.InputAlternativeBackgroundActiveBrush;
            disabledStateBrush = ThemeManager.Instance.ActiveTheme.Brushes.InputAlternativeBackgroundDisabledBrush;

            BorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputAlternativeBorderPen;
            BorderHoverPen = ThemeManager.Instance.ActiveTheme.Brushes.InputAlternativeBorderHoverPen;
            BorderActivePen = ThemeManager.Instance.ActiveTheme.Brushes.InputAlternativeBorderActivePen;
            BorderDisabledPen = ThemeManager.Instance.ActiveTheme.Brushes.InputAlternativeBorderDisabledPen;
            textDefaultBrush = ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.AdvancedCombobox_ForegroundDefaultColor);
            textDisabledBrush = ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.AdvancedCombobox_ForegroundDisabledColor);
            Refresh();
        }

        /// <summary>
        /// Fills the item bounds with the event's BackColor, using a new brush on each call.
        /// </summary>
        public void DrawSelectItemBackground(DrawItemEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(e.BackColor), e.Bounds);
        }

        /// <summary>
        /// Picks the text box colours by state: disabled first, then focused, then hovered.
        /// </summary>
        public virtual void UpdateColor()
        {
            Color BackGroundColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Color;
            Color TextColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Color;

            if (!Enabled)
            {
                BackGroundColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Disabled_Color;
                TextColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Disabled_Color;
            }
            else if (IsFocused)
            {
                BackGroundColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Active_Color;
                TextColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Active_Color;
            }
            else if (IsHovered)
            {
                BackGroundColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Hover_Color;
                TextColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Hover_Color;
            }

            comboTextBox.BackColor = BackGroundColor;
            comboTextBox.ForeColor = TextColor;
        }

        private int maxDisplayedItems = 10;

        /// <summary>
        /// Number of rows shown before the list scrolls; values below 1 throw.
        /// </summary>
        public int MaxDisplayedItems
        {
            get
            {
                return maxDisplayedItems;
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentException("AdvancedComboBox value for MaxDisplayedItems cannot be less than 1. Default value is 7");
                }
                maxDisplayedItems = value;
            }
        }
        private int maxDropDownWidth = 400;

        /// <summary>
        /// Upper bound for the measured drop-down width; OnResize raises it to at least the
        /// control's width.
        /// </summary>
        public int MaxDropDownWidth
        {
            get
            {
                return maxDropDownWidth;
            }
            set
            {
                if (value < 10)
                {
                    throw new ArgumentException("AdvancedComboBox value for MaxDropDownWidth cannot be less than 10px. Default value is 400");
                }
                maxDropDownWidth = value;
            }
        }
        private int minDropDownWidth = 20;

        /// <summary>
        /// Lower bound for the measured drop-down width.
        /// </summary>
        public int MinDropDownWidth
        {
            get
            {
                return minDropDownWidth;
            }
            set
            {
                if (value < 10)
                {
                    throw new ArgumentException("AdvancedComboBox value for MinDropDownWidth cannot be less than 10px. Default value is 20");
                }
                minDropDownWidth = value;
            }
        }

        /// <summary>
        /// Only a real change takes effect, and only while Items is set; it moves the shared popup
        /// to this combo or hides it.
        /// </summary>
        public bool DroppedDown
        {
            get
            {
                return droppedDown;
            }
            set
            {
                if (value != droppedDown && Items != null)
                {
                    droppedDown = value;
                    if (droppedDown)
                    {
                        AdvancedComboBox.DropDownForm.Instance.ShowPopup(this, false);
                    }
                    else
                    {
                        AdvancedComboBox.DropDownForm.Instance.HidePopup();
                    }
                    Refresh();
                }
            }
        }

        protected int selectedIndex = -1;

        /// <summary>
        /// There is no range check, so any value is stored; readers such as SelectedItem and Text
        /// treat an out-of-range value as no selection.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    SyncTextBoxWithSelectedIndex();
                    // Off the UI thread the repaint is posted, and it is skipped if no handle
                    // exists yet.
                    if (InvokeRequired)
                    {
                        if (IsHandleCreated)
                        {
                            BeginInvoke((MethodInvoker)(() => {
                                this.Refresh();
                            }));
                        }
                    }
                    else
                        Refresh();
                    // SelectedIndexChanged fires before SelectedValueChanged, and both fire after
                    // the text box has been updated.
                    OnSelectedIndexChanged();
                    if (SelectedValueChanged != null)
                    {
                        SelectedValueChanged(this, EventArgs.Empty);
                    }
                }
                else
                {
                    // Choosing the current index again still rewrites the text box, for example
                    // over typed text, and raises OnSameItemSelected instead of the change events.
                    SyncTextBoxWithSelectedIndex();
                    OnSameItemSelected?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Re-posts itself to the text box's thread if needed. With -1 or an index past the end,
        /// the text is cleared.
        /// </summary>
        protected void SyncTextBoxWithSelectedIndex()
        {
            if (comboTextBox.InvokeRequired)
            {
                comboTextBox.BeginInvoke(new Action(SyncTextBoxWithSelectedIndex));
                return;
            }
            if (selectedIndex != -1 && Items.Count > selectedIndex)
            {
                comboTextBox.Text = GetItemText(Items[selectedIndex], false);
            }
            else
            {
                comboTextBox.Text = "";
            }
            if (dropDownStyle == ComboBoxStyle.DropDown)
            {
                // Lets a derived combo react after the text was reset from the selection.
                OnTextContainInItemsCanChange();
            }
        }
        public event EventHandler OnSameItemSelected;
        /// <summary>
        /// A null item gives an empty string; lower uses ToLower with the current culture.
        /// </summary>
        public string GetItemText(object item, bool lower)
        {
            if (item != null)
            {
                if (!lower)
                {
                    return item.ToString();
                }
                return item.ToString().ToLower();
            }
            return string.Empty;
        }

        protected virtual void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The setter uses IndexOf, so a value not in Items is ignored, and with duplicates the
        /// first equal item is chosen.
        /// </summary>
        public virtual object SelectedItem
        {
            get
            {
                if (selectedIndex < 0 || selectedIndex >= Items.Count)
                {
                    return null;
                }
                return Items[selectedIndex];
            }
            set
            {
                int num = Items.IndexOf(value);
                if (num != -1)
                {
                    SelectedIndex = num;
                }
            }
        }

        /// <summary>
        /// Null when no valid item is selected.
        /// </summary>
        protected string SelectedItemText
        {
            get
            {
                if (selectedIndex < 0 || selectedIndex >= Items.Count)
                {
                    return null;
                }
                return GetItemText(Items[selectedIndex], false);
            }
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The drop-down may always be as wide as the combo; Math.Max keeps any larger limit,
            // and the result passes the setter's check of at least 10.
            MaxDropDownWidth = Math.Max(maxDropDownWidth, Width);
            // Height is pinned to 25 whatever the layout asks for.
            if (Height != 25)
            {
                Height = 25;
            }
            if (dropDownStyle == ComboBoxStyle.DropDown)
            {
                UpdateControlPositions();
            }
        }

        /// <summary>
        /// The text box starts 8 px in, leaves 25 px for the button and is 18 px tall; a combo 200
        /// px wide gets a box 167 px wide.
        /// </summary>
        protected virtual void UpdateControlPositions()
        {
            comboTextBox.Bounds = new Rectangle(8, (Height - comboTextBox.Height) / 2 + 1 + AdvancedTextBox.TopOffset, Width - 25 - 8, 18);
        }

        /// <summary>
        /// The text box is built before the theme calls, because UpdateColor writes its colours.
        /// </summary>
        public AdvancedComboBox()
        {
            Guid = SessionIdProvider.CreateSessionGuid();
            DoubleBuffered = true;
            Items = new ArrayListCustom();
            Items.ClearEvent += OnClearItemsEvent;
            comboTextBox = new TextBox
            {
                Visible = false,
                BorderStyle = BorderStyle.None,
                Multiline = true,
                MinimumSize = new Size(0, 18)
            };
            comboTextBox.Size = new Size(comboTextBox.Size.Width, 18);
            comboTextBox.Multiline = false;
            comboTextBox.Bounds = new Rectangle(3, 3, 50, 20);
            comboTextBox.LostFocus += comboTextBox_LostFocus;
            comboTextBox.GotFocus += comboTextBox_GotFocus;
            comboTextBox.MouseEnter += comboTextBox_MouseEnter;
            comboTextBox.MouseLeave += comboTextBox_MouseLeave;
            comboTextBox.KeyDown += comboTextBox_KeyDown;
            comboTextBox.KeyUp += comboTextBox_KeyUp;
            // Text changes in the box surface as this control's TextChanged.
            comboTextBox.TextChanged += comboTextBox_TextChanged;
            comboTextBox.MouseClick += comboTextBox_MouseClick;
            comboTextBox.Font = ThemeManager.Instance.ThemeState.DefaultFont;
            comboTextBox.ImeMode = ImeMode.On;
            Controls.Add(comboTextBox);
            Font = ThemeManager.Instance.ThemeState.DefaultFont;
            // Subscribes to the shared refresh timer; AnimationTimer_Tick does nothing unless a
            // derived class overrides it, and Dispose unsubscribes.
            ThemeManager.Instance.RefreshTimer.Tick += AnimationTimer_Tick;
            ThemeManager.Instance.AddBaseThemeHandler(ThemeChanged, true);
            ThemeChanged();
            UpdateColor();
        }
        protected virtual void AnimationTimer_Tick(object sender, EventArgs e)
        {
        }
        private void comboTextBox_TextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
        }

        /// <summary>
        /// Filters the list after a key release in autocomplete mode. Back and Delete pass. A key
        /// whose KeysConverter name is one character must be a letter, digit or punctuation, and a
        /// longer name passes only if it starts with "NumPad"; Shift, named "Shift", stops here.
        /// </summary>
        private void comboTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (!AutoComplete || !keyDownOccured)
            {
                return;
            }
            if ((e.KeyCode != Keys.Back) && (e.KeyCode != Keys.Delete))
            {
                string charString = keysConverter.ConvertToString(e.KeyValue);
                char ch;
                if (char.TryParse(charString, out ch) ? (!(char.IsLetterOrDigit(ch) || char.IsPunctuation(ch))) :
                        (!charString.StartsWith("NumPad")))
                {
                    return;
                }
            }
            // Typed text refills the list and shows it, or hides it when nothing matches. The
            // field is set instead of DroppedDown so the setter does not open the full list.
            if (comboTextBox.Text.Length > 0)
            {
                ProcessAutoCompleteItems();
                if (autoCompleteItems.Count == 0)
                {
                    if (droppedDown)
                    {
                        AdvancedComboBox.DropDownForm.Instance.HidePopup();
                    }
                }
                else
                {
                    droppedDown = true;
                    AdvancedComboBox.DropDownForm.Instance.ShowPopup(this, true);
                }
            }
            else
            {
                // Empty text hides the list and refills it with every non-null item.
                if (droppedDown)
                {
                    AdvancedComboBox.DropDownForm.Instance.HidePopup();
                }
                ProcessAutoCompleteItems();
            }
            OnTextContainInItemsCanChange();
        }

        protected virtual void OnTextContainInItemsCanChange() { }

        /// <summary>
        /// Matches item text against the typed text as a case-insensitive substring. Null items are
        /// skipped, and an empty text keeps every other item.
        /// </summary>
        public virtual void ProcessAutoCompleteItems()
        {
            string str = comboTextBox.Text.ToLower();
            autoCompleteItems.Clear();

            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] != null)
                    if (GetItemText(Items[i], false).ToLower().Contains(str) || String.IsNullOrEmpty(str))
                    {
                        autoCompleteItems.Add(Items[i]);
                    }
            }
        }
        /// <summary>
        /// Down and Up step through Items via ScrollSelection, which subtracts its offset, so Down
        /// passes -1 and selects the next item. Suppressing the key keeps the caret still.
        /// </summary>
        private void comboTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            keyDownOccured = true;
            if (dropDownStyle == ComboBoxStyle.DropDown)
            {
                if (e.KeyCode == Keys.Down)
                {
                    ScrollSelection(-1);
                    e.SuppressKeyPress = true;
                    return;
                }
                if (e.KeyCode == Keys.Up)
                {
                    ScrollSelection(1);
                    e.SuppressKeyPress = true;
                }
            }
        }

        /// <summary>
        /// The text box's mouse and focus events are forwarded here, so hover and focus state also
        /// cover the text box.
        /// </summary>
        private void comboTextBox_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        private void comboTextBox_MouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);
        }

        private void comboTextBox_GotFocus(object sender, EventArgs e)
        {
            OnGotFocus(e);
        }

        private void comboTextBox_LostFocus(object sender, EventArgs e)
        {
            OnLostFocus(e);
        }

        /// <summary>
        /// DropDown style returns the typed text even if it matches no item; otherwise the selected
        /// item's ToString, or empty.
        /// </summary>
        public override string Text
        {
            get
            {
                if (dropDownStyle == ComboBoxStyle.DropDown)
                {
                    return comboTextBox.Text;
                }
                if (selectedIndex < 0 || selectedIndex >= Items.Count || Items[selectedIndex] == null)
                {
                    return "";
                }
                return Items[selectedIndex].ToString();
            }
            set
            {
                if (dropDownStyle == ComboBoxStyle.DropDown)
                {
                    comboTextBox.Text = value;
                    return;
                }
                // Looks up the string itself in Items; with no equal item the selection stays as
                // it is.
                int index = Items.IndexOf(value);
                if (index >= 0)
                {
                    SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Font is fixed to the theme default: the getter ignores base.Font and the setter throws
        /// the given value away.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public override Font Font
        {
            get
            {
                return ThemeManager.Instance.ThemeState.DefaultFont;
            }
            set
            {
                base.Font = ThemeManager.Instance.ThemeState.DefaultFont;
                comboTextBox.Font = ThemeManager.Instance.ThemeState.DefaultFont;
            }
        }

        /// <summary>
        /// Writes the field directly, so no selection events fire when the list is cleared.
        /// </summary>
        protected void OnClearItemsEvent(object sender, EventArgs e)
        {
            selectedIndex = -1;
            SyncTextBoxWithSelectedIndex();
        }


        /// <summary>
        /// Turns wheel input over the closed combo into selection steps. A positive delta gives +1,
        /// which ScrollSelection turns into the previous item.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try
            {
                if (m.Msg == Interop.NativeMethods.WM_MOUSEWHEEL && Enabled)
                {
                    int num = (short)HighWord(m.WParam);
                    if (num != 0)
                    {
                        ScrollSelection(num / Math.Abs(num));
                    }
                    m.Msg = 0;
                }
            }
            catch
            {
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Moves the selection by minus scrollOffset, clamped to the list: selected 3 with offset 1
        /// gives 2, and selected 0 with offset 1 stays 0. When closed it changes SelectedIndex;
        /// when open it only scrolls the popup by the same step and leaves its highlight alone. An
        /// empty list or a disabled text box does nothing.
        /// </summary>
        public void ScrollSelection(int scrollOffset)
        {
            if ((Items.Count == 0) || !comboTextBox.Enabled)
            {
                return;
            }
            int index = selectedIndex;
            if (droppedDown)
            {
                index = AdvancedComboBox.DropDownForm.Instance.CurrentIndex;
            }
            index -= scrollOffset;
            if (index < 0)
            {
                index = 0;
            }
            else if (index >= Items.Count)
            {
                index = Items.Count - 1;
            }
            if (index != selectedIndex || droppedDown)
            {
                if (droppedDown)
                {
                    AdvancedComboBox.DropDownForm.Instance.ScrollOffset -= scrollOffset;
                    AdvancedComboBox.DropDownForm.Instance.Invalidate();
                }
                else
                {
                    SelectedIndex = index;
                }
            }
            // In DropDown style the text is selected afterwards, so typing replaces it.
            if (dropDownStyle == ComboBoxStyle.DropDown)
            {
                comboTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Re-posts itself to the UI thread before touching colours.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action<EventArgs>)OnEnabledChanged, new object[] { e });
                return;
            }
            base.OnEnabledChanged(e);
            UpdateColor();
            Refresh();
        }
        /// <summary>
        /// Look of the split button in DropDown style: disabled wins over focused, and focused over
        /// hovered.
        /// </summary>
        protected virtual void GetCurSplitButtonStyle(out Image image, out Brush background)
        {
            image = arrowImage;
            background = normalStateBrush;
            if (!Enabled)
            {
                image = arrowDisableImage;
                background = disabledStateBrush;
                return;
            }
            if (IsFocused)
            {
                background = editingStateBrush;
                return;
            }
            if (IsHovered)
            {
                background = hoverStateBrush;
            }
        }

        /// <summary>
        /// A derived combo returns true to keep the text box visible in OneItemMode.
        /// </summary>
        protected virtual bool ForceShowTextBox
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Paints the background and border, then the arrow or split button, then the selected text
        /// in DropDownList style. In DropDown style the text box draws the text.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            Graphics graphics = pevent.Graphics;
            Rectangle clientRectangle = ClientRectangle;
            Image image = null;
            Image image2 = null;
            Brush brush = null;
            // DropDownList shows only the arrow image; DropDown gets a filled split button.
            if (dropDownStyle == ComboBoxStyle.DropDownList)
            {
                image = (Enabled && !DrawAsDisabled) ? arrowImage : arrowDisableImage;
            }
            else
            {
                GetCurSplitButtonStyle(out image2, out brush);
            }
            Brush brush2 = normalStateBrush;
            // Precedence is disabled or DrawAsDisabled first, then active, then hover; the default
            // border pen depends on focus.
            Pen pen = IsFocused ? BorderActivePen : BorderPen;
            if (!Enabled || DrawAsDisabled)
            {
                brush2 = disabledStateBrush;
                pen = BorderDisabledPen;
            }
            else if (IsActive)
            {
                brush2 = hoverStateBrush;
                pen = BorderActivePen;
            }
            else if (IsHovered)
            {
                brush2 = hoverStateBrush;
                pen = BorderHoverPen;
            }

            graphics.FillRectangle(brush2, clientRectangle);
            // Shrinking by the pen width keeps the right and bottom edges inside the client area.
            graphics.DrawRectangle(pen, new Rectangle(clientRectangle.X, clientRectangle.Y, clientRectangle.Width - (int)pen.Width, clientRectangle.Height - (int)pen.Width));

            if (OneItemMode && dropDownStyle == ComboBoxStyle.DropDown)
            {
                // The text box shows only with more than one item and no multi-selection, or when
                // forced; otherwise the face paints a summary.
                bool flag = Items.Count > 1 && multySelectedItemIndex.Count == 0 || ForceShowTextBox;
                if (comboTextBox.Visible != flag)
                {
                    comboTextBox.Visible = flag;
                }
                if (!flag)
                {
                    string itemText = null;

                    if (Items.Count == 1)
                        itemText = GetItemText(Items[0], false).Replace('\n', ' ');
                    else if (multySelectedItemIndex.Count > 0)
                    {
                        itemText = GetItemText(Items[selectedIndex], false).Replace('\n', ' ');
                        itemText += ",";
                        for (int i = 0; i < Math.Min(10, multySelectedItemIndex.Count); i++)
                        {
                            var itemNum = multySelectedItemIndex[i];
                            if (itemNum >= 0 && itemNum < Items.Count && Items[itemNum] != null)
                            {
                                itemText += GetItemText(Items[itemNum], false).Replace('\n', ' ') + ",";
                            }
                        }
                        // Example: selected "A" plus extra indices for "B" and "C" give "3 Items
                        // (A,B,C)". The count covers every extra index, while at most ten extra
                        // names are listed.
                        itemText = ((multySelectedItemIndex.Count + 1).ToString() + " " + ItemDescription + " (" + itemText.TrimEnd(new[] { ',' }) + ")");
                    }
                    if (itemText != null)
                    {
                        // With fewer than two items there is no button, so the text may use the
                        // full width.
                        var dropDownButtonWidth = Items.Count < 2 ? 0 : 25;
                        Rectangle rect = new Rectangle(clientRectangle.X + 2, clientRectangle.Y - 1, clientRectangle.Width - dropDownButtonWidth, clientRectangle.Height);
                        ThemeManager.DrawShadowedText(itemText, Font, graphics, comboTextBox.Enabled ? textDefaultBrush : textDisabledBrush, null, rect, AdvancedComboBox.DropDownForm.Instance.stringFormat, ImageAlignment.None);
                    }
                }
            }
            // The arrow is skipped only in OneItemMode with DropDown style and fewer than two
            // items.
            if (dropDownStyle != ComboBoxStyle.DropDown || Items.Count >= 2 || !OneItemMode)
            {
                if (image != null)
                {
                    // The arrow sits in the rightmost 25 by 25 square, 8 px from its right edge
                    // and 10 px from its top.
                    Rectangle rectangle2 = new Rectangle(clientRectangle.Right - 25, clientRectangle.Top, 25, 25);
                    Point location = rectangle2.Location;
                    location.X = rectangle2.Right - image.Size.Width - 8;
                    location.Y = rectangle2.Top + 10;

                    graphics.DrawImage(image, new Rectangle(location, image.Size));
                }
                if (image2 != null)
                {
                    Point locationrect = new Point(clientRectangle.Right - 25, 0);
                    // The button square spans the height, shrunk by the pen width like the border,
                    // and the image is centred in it.
                    Rectangle rect2 = new Rectangle(locationrect, new Size(25 - (int)pen.Width, clientRectangle.Height - (int)pen.Width));
                    Point location2 = ThemeManager.CenterImageOrigin(rect2, image2.Size);
                    if (brush != null)
                    {
                        graphics.FillRectangle(brush, rect2);
                        graphics.DrawRectangle(pen, rect2);
                    }
                    graphics.DrawImage(image2, new Rectangle(location2, image2.Size));
                }
            }

            // DrawItem subscribers paint the selected item in a rectangle inset by 2 px and kept
            // clear of the button, and painting stops there; otherwise the text starts 8 px in.
            if (dropDownStyle == ComboBoxStyle.DropDownList && SelectedIndex != -1 && SelectedIndex < Items.Count)
            {
                string itemText = GetItemText(Items[selectedIndex], false).Replace('\n', ' ');
                clientRectangle.Width -= 25;
                if (DrawItem != null)
                {
                    clientRectangle.X += 2;
                    clientRectangle.Width -= 10;
                    clientRectangle.Y += 2;
                    clientRectangle.Height -= 4;
                    DrawItem(this, new CustomDrawEventArgs(graphics, Font, clientRectangle, SelectedIndex,
                         DrawItemState.ComboBoxEdit, Enabled ? ThemeManager.Instance.ActiveTheme.Colors.AdvancedComboBox_EnabledButton_TextColor : ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_ForegroundDisabledColor, Color.Transparent, true, false));
                    return;
                }
                clientRectangle.X += 8;
                Brush textForeColor = textDefaultBrush;
                if (!Enabled)
                {
                    textForeColor = textDisabledBrush;
                }
                ThemeManager.DrawShadowedText(itemText, Font, graphics, textForeColor, null, clientRectangle, AdvancedComboBox.DropDownForm.Instance.stringFormat, ImageAlignment.None);
            }
        }

        /// <summary>
        /// A derived combo returns true when focus is inside its own popup, which keeps the popup
        /// open.
        /// </summary>
        protected virtual bool IsDropDownFormContainFocus()
        {
            return false;
        }

        /// <summary>
        /// Returns without action after disposal, when focus only moved between the text box and
        /// this control, or when a derived popup holds focus. Otherwise it closes the list and
        /// drops the focused look.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (Destroyed)
            {
                return;
            }
            if (dropDownStyle == ComboBoxStyle.DropDown && (comboTextBox.Focused || Focused))
            {
                return;
            }
            if (IsDropDownFormContainFocus())
            {
                return;
            }
            base.OnLostFocus(e);
            AdvancedComboBox.DropDownForm.Instance.HidePopup();
            DroppedDown = false;
            IsFocused = false;
            Refresh();
            UpdateColor();
            OnCorrectLostFocus();
        }

        protected virtual void OnCorrectLostFocus() { }

        /// <summary>
        /// DropDown style passes focus on to the text box and arms the select-all for the next
        /// click unless IgnoreSelectionOnFocus is set.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (dropDownStyle == ComboBoxStyle.DropDown && !comboTextBox.Focused)
            {
                comboTextBox.Focus();
            }
            if (!IgnoreSelectionOnFocus && dropDownStyle == ComboBoxStyle.DropDown)
            {
                tbSelectAllText = true;
            }
            IsFocused = true;
            Refresh();
            UpdateColor();
        }

        /// <summary>
        /// Runs the armed select-all once; with SelectAlways false, a selection made by the click
        /// is kept.
        /// </summary>
        private void comboTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            if (tbSelectAllText)
            {
                tbSelectAllText = false;
                if (SelectAlways || string.IsNullOrEmpty(comboTextBox.SelectedText))
                {
                    comboTextBox.SelectAll();
                }
                comboTextBox.Focus();
            }
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            IsHovered = true;
            Refresh();
            UpdateColor();
        }
        /// <summary>
        /// Moving onto the text box raises a leave for this control, so hover is kept while the
        /// cursor is still inside the display rectangle.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            if (dropDownStyle == ComboBoxStyle.DropDown &&
                RectangleToScreen(DisplayRectangle).Contains(System.Windows.Forms.Cursor.Position)) { return; }
            base.OnMouseLeave(e);
            IsHovered = false;
            UpdateColor();
            Refresh();
        }
        public virtual void CallEnterPress() { }

        public virtual void OnEmptyAutoCompleteList() { }
        /// <summary>
        /// Handles keys before the text box does. For Return or Escape while the list is open: in
        /// DropDown style an empty autocomplete list calls OnEmptyAutoCompleteList; Return with one
        /// autocomplete item equal to the text, ignoring case, picks that item; otherwise Return
        /// picks the highlighted row. The list then closes and the text is selected. Return calls
        /// CallEnterPress, and in DropDown style a KeyDown is raised for the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (droppedDown && (keyData == Keys.Return || keyData == Keys.Escape))
            {
                if (DropDownStyle == ComboBoxStyle.DropDown && autoCompleteItems.Count == 0)
                {
                    OnEmptyAutoCompleteList();
                }
                else if (keyData == Keys.Return && DropDownStyle == ComboBoxStyle.DropDown &&
                    autoCompleteItems.Count == 1 && GetItemText(autoCompleteItems[0], true) == Text.ToLower())
                {
                    SelectedItem = autoCompleteItems[0];
                }
                else if (keyData == Keys.Return && AdvancedComboBox.DropDownForm.Instance.CurrentIndex != -1)
                {
                    SelectedItem = AdvancedComboBox.DropDownForm.Instance.GetCurrentItem();
                }
                AdvancedComboBox.DropDownForm.Instance.HidePopup();
                droppedDown = false;
                comboTextBox.SelectAll();
                if (keyData == Keys.Return)
                {
                    CallEnterPress();
                    if (DropDownStyle == ComboBoxStyle.DropDown)
                        OnKeyDown(new KeyEventArgs(System.Windows.Forms.Keys.Return));
                }
                else if (keyData == Keys.Escape && DropDownStyle == ComboBoxStyle.DropDown)
                {
                    OnKeyDown(new KeyEventArgs(System.Windows.Forms.Keys.Escape));
                }
                return true;
            }
            // While open, Up and Down move the highlight in the popup list; Up from the top row
            // clears it to -1 and Down stops at the last item. While closed, they change the
            // selection unless it is already at that end.
            if ((keyData == Keys.Up) || (keyData == Keys.Down))
            {
                if (droppedDown)
                {
                    int index = AdvancedComboBox.DropDownForm.Instance.CurrentIndex;
                    if (keyData == Keys.Up)
                    {
                        index--;
                    }
                    else
                    {
                        index++;
                    }
                    if (index < 0)
                    {
                        index = -1;
                    }
                    else
                    {
                        if (index >= AdvancedComboBox.DropDownForm.Instance.VisibleItems.Count)
                        {
                            index = AdvancedComboBox.DropDownForm.Instance.VisibleItems.Count - 1;
                        }
                    }
                    AdvancedComboBox.DropDownForm.Instance.CurrentIndex = index;
                    AdvancedComboBox.DropDownForm.Instance.Invalidate();
                }
                else
                {
                    if ((keyData == Keys.Up) && (selectedIndex != 0))
                    {
                        ScrollSelection(1);
                    }
                    else if ((keyData == Keys.Down) && (selectedIndex != Items.Count - 1))
                    {
                        ScrollSelection(-1);
                    }
                    Refresh();
                }
                return true;
            }
            // In DropDownList style, a letter or digit moves the highlight to the first item whose
            // text starts with it, ignoring case: Keys.A gives "a". The key still reaches the base
            // handler.
            if (dropDownStyle == ComboBoxStyle.DropDownList && droppedDown && Char.IsLetterOrDigit((char)keyData))
            {
                var inp = ((char)keyData).ToString().ToLower();
                for (int i = 0; i < Items.Count; i++)
                {
                    var str = GetItemText(Items[i], true);
                    if (str != "")
                    {
                        if (str[0].ToString().ToLower() == inp)
                        {
                            AdvancedComboBox.DropDownForm.Instance.CurrentIndex = i;
                            AdvancedComboBox.DropDownForm.Instance.Invalidate();
                            break;
                        }
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Every click goes through OnDropDownButtonClicked.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            OnDropDownButtonClicked(e);
        }
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            if (dropDownStyle == ComboBoxStyle.DropDownList || mevent.X > (Width - 25))
            {
                dropDownMouseDown = true;
                Refresh();
            }
        }
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            dropDownMouseDown = false;
            Refresh();
        }
        /// <summary>
        /// The field is cleared before the property is set, so the setter sees a change and calls
        /// ShowPopup even if the list is already open. DropDownList opens on any click, DropDown
        /// only on the 25 px button.
        /// </summary>
        protected virtual void OnDropDownButtonClicked(MouseEventArgs e)
        {
            droppedDown = false;
            if (dropDownStyle == ComboBoxStyle.DropDownList || e.X > (Width - 25))
            {
                DroppedDown = true;
            }
        }

        /// <summary>
        /// Widest item text over all Items, at least the control's width, plus ContentWidthOffset
        /// added after the clamp.
        /// </summary>
        public int GetMaxDropDownWidth()
        {
            int num = 0;
            if (Items != null && Items.Count > 0)
            {
                num = GetMaxDropDownWidthforRange(0, Items.Count - 1);
            }
            return Math.Max(Width, num) + ContentWidthOffset;
        }

        /// <summary>
        /// Measures item texts in the inclusive range begin..end and returns the widest plus 5 px,
        /// clamped to the min/max drop-down width. When the list will scroll, the start value is
        /// reduced by the scroll bar width. Measuring errors are ignored and the width measured so
        /// far is kept.
        /// </summary>
        /// <summary>
        /// Width an item needs beside its text in the drop-down (a derived combo that draws more
        /// than the text, e.g. a badge column, adds it here); none by default.
        /// </summary>
        protected virtual int GetAdditionalItemWidth(Graphics gr, int index)
        {
            return 0;
        }

        /// <summary>
        /// Example: a width of 150 with 12 items, 10 rows and a 15 px bar starts at 135, and a
        /// widest text of 180 px then gives 185, inside the default range of 20 to 400. A null item
        /// throws in ToString and ends the measuring there.
        /// </summary>
        public int GetMaxDropDownWidthforRange(int begin, int end)
        {
            int dropDownWidth = Width;
            if (Items != null && Items.Count > 0)
            {
                if (Items.Count > MaxDisplayedItems)
                {
                    dropDownWidth -= AdvancedComboBox.DropDownForm.Instance.ScrollBarWidth;
                }
                try
                {
                    Graphics dc = this.CreateGraphics();
                    for (; begin <= end; begin++)
                    {
                        dropDownWidth = Math.Max((int)dc.MeasureString(Items[begin].ToString().Replace("\n", " "), Font).Width + 5 + GetAdditionalItemWidth(dc, begin), dropDownWidth);
                    }
                }
                catch { }
            }
            if (dropDownWidth < minDropDownWidth)
            {
                dropDownWidth = minDropDownWidth;
            }
            if (dropDownWidth >= maxDropDownWidth)
            {
                return maxDropDownWidth;
            }
            return dropDownWidth;
        }
        /// <summary>
        /// Fixed row height of the popup, the same as the face height.
        /// </summary>
        public int DropDownItemHeight
        {
            get
            {
                return 25;
            }
        }
        public void SelectAll()
        {
            if (dropDownStyle == ComboBoxStyle.DropDown)
            {
                comboTextBox.SelectAll();
            }
        }
        public void SelectionStart(int start)
        {
            if (dropDownStyle == ComboBoxStyle.DropDown)
            {
                comboTextBox.SelectionStart = start;
            }
        }

        /// <summary>
        /// Overload that drops the boundary result.
        /// </summary>
        public static Point CorrectPopupLocation(Control ctrl, Rectangle bounds, bool tooltip = false)
        {
            AdvancedComboBox.PopupBoundary boundary;
            return CorrectPopupLocation(ctrl, bounds, out boundary, tooltip);
        }

        /// <summary>
        /// Moves bounds back into the working area of the control's screen, or of the cursor's
        /// screen when there is no control, and reports the edges hit. Overflow on the right shifts
        /// the popup left to touch the right edge; otherwise overflow on the left snaps it to the
        /// left edge. Overflow at the bottom puts a tooltip 25 px above the bottom and puts a popup
        /// above its control; overflow at the top snaps it down.
        /// </summary>
        public static Point CorrectPopupLocation(Control ctrl, Rectangle bounds, out AdvancedComboBox.PopupBoundary intersectedBound, bool tooltip = false)
        {
            intersectedBound = AdvancedComboBox.PopupBoundary.None;
            Rectangle GetScreenWorkingArea = (ctrl != null) ? Screen.FromControl(ctrl).WorkingArea : Screen.FromPoint(System.Windows.Forms.Cursor.Position).WorkingArea;
            int num = bounds.X;
            int num2 = bounds.Y;
            if (!GetScreenWorkingArea.Contains(bounds))
            {
                if (bounds.Right > GetScreenWorkingArea.Right)
                {
                    num = GetScreenWorkingArea.Right - bounds.Width;
                    intersectedBound = AdvancedComboBox.PopupBoundary.Right;
                }
                else if (bounds.Left < GetScreenWorkingArea.Left)
                {
                    num = GetScreenWorkingArea.Left;
                    intersectedBound = AdvancedComboBox.PopupBoundary.Left;
                }
                if (bounds.Bottom > GetScreenWorkingArea.Bottom)
                {
                    if (tooltip)
                    {
                        num2 = GetScreenWorkingArea.Bottom - bounds.Height - 25;
                    }
                    else
                    {
                        Rectangle rectangle = Rectangle.Empty;
                        if (ctrl != null)
                        {
                            rectangle = ((ctrl.Parent != null) ? ctrl.Parent.RectangleToScreen(ctrl.Bounds) : ctrl.Bounds);
                        }
                        // Example: a control whose screen top is 900, a popup 250 tall and a
                        // working area ending at 1040 put the popup at 650, right above the
                        // control. Without a control, the popup's own top is used instead.
                        num2 = Math.Min((rectangle != Rectangle.Empty) ? rectangle.Top : bounds.Top, GetScreenWorkingArea.Bottom) - bounds.Height;
                    }
                    switch (intersectedBound)
                    {
                        case AdvancedComboBox.PopupBoundary.Left:
                            intersectedBound = AdvancedComboBox.PopupBoundary.BottomLeft;
                            break;
                        case AdvancedComboBox.PopupBoundary.Right:
                            intersectedBound = AdvancedComboBox.PopupBoundary.BottomRight;
                            break;
                        default:
                            intersectedBound = AdvancedComboBox.PopupBoundary.Bottom;
                            break;
                    }
                }
                else if (num2 < GetScreenWorkingArea.Top)
                {
                    num2 = GetScreenWorkingArea.Top;
                    switch (intersectedBound)
                    {
                        case AdvancedComboBox.PopupBoundary.Left:
                            intersectedBound = AdvancedComboBox.PopupBoundary.TopLeft;
                            break;
                        case AdvancedComboBox.PopupBoundary.Right:
                            intersectedBound = AdvancedComboBox.PopupBoundary.TopRight;
                            break;
                        default:
                            intersectedBound = AdvancedComboBox.PopupBoundary.Top;
                            break;
                    }
                }

            }
            return new Point(num, num2);
        }

        /// <summary>
        /// Items as seen through IDropDownHost.
        /// </summary>
        public ArrayListCustom ItemsProperty
        {
            get
            {
                return Items;
            }
        }

        public ArrayListCustom AutocompleteItemsProperty
        {
            get
            {
                return autoCompleteItems;
            }
        }

        /// <summary>
        /// True when a DrawItem handler is subscribed; the popup then hands every row to it.
        /// </summary>
        public bool IsCustomDrawing
        {
            get
            {
                return DrawItem != null;
            }
        }
        public void RiseCustomDrawing(object sender, CustomDrawEventArgs e)
        {
            DrawItem?.Invoke(sender, e);
        }

        /// <summary>
        /// Called by the popup on a row click; in DropDown style the text is selected afterwards.
        /// </summary>
        public void SetSelection(object selectedItem)
        {
            SelectedItem = selectedItem;
            if (comboTextBox != null && dropDownStyle == ComboBoxStyle.DropDown)
            {
                comboTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Runs once; later calls return before base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Destroyed)
            {
                return;
            }

            ThemeManager.Instance.RemoveThemeHandler(ThemeChanged);
            Destroyed = true;
            ThemeManager.Instance.RefreshTimer.Tick -= AnimationTimer_Tick;
            base.Dispose(disposing);
        }

        public virtual int ToolStripItemGroupIndex { get; set; } = -1;

        private string toolStripItemText;

        /// <summary>
        /// Returns the explicit text first, then Text, then this control's tooltip text.
        /// </summary>
        public virtual string ToolStripItemText
        {
            get
            {
                if (string.IsNullOrEmpty(toolStripItemText))
                {
                    if (!string.IsNullOrEmpty(Text))
                        return Text;
                    return ToolTipForm.Instance.GetTipText(this);
                }
                return toolStripItemText;
            }
            set
            {
                toolStripItemText = value;
            }
        }

        /// <summary>
        /// Word used in the count of the multi-selection summary on the face.
        /// </summary>
        protected string ItemDescription = "Items";

        protected Image normalStateToolStripItemImage;
        protected Image hoverStateToolStripItemImage;

        public virtual void SetToolStripItemImages(Image normalStateImage, Image hoverStateImage)
        {
            normalStateToolStripItemImage = normalStateImage;
            hoverStateToolStripItemImage = hoverStateImage;
        }
        /// <summary>
        /// Builds a menu item that mirrors the combo: a sub-item per item, checked for the current
        /// selection, whose click selects it. Swapping the image on hover needs both images.
        /// </summary>
        public virtual ToolStripItem GetToolstripItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem(ToolStripItemText, normalStateToolStripItemImage == null ? Image : normalStateToolStripItemImage);
            if (normalStateToolStripItemImage != null && hoverStateToolStripItemImage != null)
            {
                item.MouseEnter += (obj, e) => { item.Image = hoverStateToolStripItemImage; };
                item.MouseLeave += (obj, e) => { item.Image = normalStateToolStripItemImage; };
            }
            for (int i = 0; i < Items.Count; i++)
            {
                var subitem = new ToolStripMenuItem
                {
                    Checked = SelectedItem == Items[i],
                    Tag = Items[i],
                    Text = GetItemText(Items[i], false),
                }; subitem.Click += (obj, e) => { SetSelection(subitem.Tag); };
                item.DropDownItems.Add(subitem);
            }
            return item;
        }

        public Control GetControl
        {
            get
            {
                return this;
            }
        }

        private string infoMessage;

        /// <summary>
        /// An information text about the current choice, shown as the box's tooltip while set (the order
        /// entry's note that a stop is sent as a stop limit); null or empty takes the tooltip away.
        /// </summary>
        public string InfoMessage
        {
            get { return infoMessage; }
            set
            {
                infoMessage = value;
                if (string.IsNullOrEmpty(value))
                    ToolTipForm.Instance.RemoveTip(this);
                else
                    ToolTipForm.Instance.ShowTip(this, value);
            }
        }

        public virtual TooltipPlacement TooltipDirection { get; set; }

        /// <summary>
        /// Screen rectangle of the control, mapped through the parent's coordinates when there is a
        /// parent.
        /// </summary>
        public virtual Rectangle TooltipArea
        {
            get
            {
                return Parent == null ? this.RectangleToScreen(this.Bounds) : Parent.RectangleToScreen(this.Bounds);
            }
        }

        /// <summary>
        /// The explicit IDropDownHost members return the Control values.
        /// </summary>
        Control IDropDownHost.Parent
        {
            get { return this.Parent; }
        }

        Point IDropDownHost.Location
        {
            get { return this.Location; }
        }
    }
}
