/*
 * A ToolStrip that shows the info-bar groups (account, symbols, clock, instrument features) as one
 * horizontal tape that can scroll and wraps around. DataCollection holds the groups, and
 * ApplySettings turns each group into a renderer in a RendererList. DrawContent lays the renderers
 * out and draws them into an offscreen bitmap, then draws that bitmap at contentRect and copies
 * part of it into any gap so the tape looks endless. A pool thread polls every 25 ms and posts
 * one-pixel scrolls to the UI thread, while mouse drags and the wheel call the same ScrollBy. The
 * needsRedraw flag decides when layout and the bitmap are rebuilt.
 */
namespace BlotterRenderers
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Collections.Generic;
    using DragState = global::Charting.DragState;
    // The info bar's settings under the names this strip gives them (018 Trading.Orders): the groups'
    // collection, the account / symbols / clock groups, a symbols group's entry, and a group.
    using InfoBarSettings = global::Trading.Orders.InfoBarSettingsCollection;
    using AccountInfoBarItem = global::Trading.Orders.AccountInfoBarGroup;
    using SymbolsInfoBarItem = global::Trading.Orders.SymbolInfoBarGroup;
    using jQEB = global::Trading.Orders.ClockInfoBarGroup;
    using SymbolEntry = global::Trading.Orders.SymbolInfoBarItem;
    using InfoBarItem = global::Trading.Orders.InfoBarGroup;

    /// <summary>
    /// The theme, localization and property-provider interfaces are served by ThemeChanged,
    /// Localize, and the Properties/callBack pair further down.
    /// </summary>
    public class InfoBarStrip : ToolStrip, Resources.IThemeable, global::Charting.ILocalizable, Resources.IPropertyProvider, AccountLookup.HeaderControl
    {
        /// <summary>
        /// Builds a default settings collection of four groups with indexes 0 to 3, plus the
        /// context menu, then starts the scroll thread, which reads DataCollection.TapeRolling on
        /// every poll.
        /// </summary>
        public InfoBarStrip()
        {
            allHidden = true;
            // A minimum height of 38 fits the 36-pixel content band drawn at y = 1, plus one pixel
            // above and below it.
            MinimumSize = new Size(10, 38);
            Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            Stretch = true;
            dragState = DragState.None;
            lastMouseLocation = Point.Empty;
            renderers = new RendererList();
            DataCollection = new InfoBarSettings();
            DataCollection.AddSettings(new AccountInfoBarItem(0));
            DataCollection.AddSettings(new SymbolsInfoBarItem(1, new List<int> { 3, 13 }));
            DataCollection.AddSettings(new jQEB(2, jQEB.DefaultTimeZones.ToArray()));
            DataCollection.AddSettings(new Screens.InstrumentFeaturesInfoBarGroup(3));
            tickCounter = 0;
            contentWidth = 0;
            contextMenu = new ChartActionToolStrip();
            contextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            ContextMenuStrip = contextMenu;
            tapeRollingItem = new ToolStripMenuItem
            {
                Name = "tapeRolling",
                Text = Charting.Localization2.Translate("InfoBar.contextMenu.tapeRolling"),
                Checked = DataCollection.TapeRolling
            };
            tapeRollingItem.Click += OnTapeRollingClick;
            contextMenu.Items.Add(tapeRollingItem);
            contextMenu.Items.Add(new ToolStripSeparator());
            var item = new ToolStripMenuItem
            {
                Name = "customize",
                Text = Charting.Localization2.Translate("InfoBar.contextMenu.customize")
            };
            item.Click += OnCustomizeClick;
            contextMenu.Items.Add(item);
            // The content band starts at y = 1 and is 36 high; its width stays 0 until the first
            // layout sets it in DrawContent.
            contentRect = new Rectangle(0, 1, 0, 36);
            // The thread keeps looping until Dispose sets stopThread.
            moveThread = Core2.ThreadPool2.StartThread(new WaitCallback(MoveThreadProc));
            moveThread.Name = "InfoBar_MoveThread";
            needsRedraw = true;
        }


        /// <summary>
        /// True only when the current session lacks the admin function and the feature toggle
        /// returns false; ApplySettings carries on only in that case.
        /// </summary>
        public static bool IsReadOnly
        {
            get
            {
                return
                    !global::Charting.UserSession.Current.
                    IsFunctionAllowed("FUNCTION_USERSADMIN") &&
                    !FeatureToggles.__ndcc266145057cb3df7889251();
            }
        }

        public InfoBarSettings DataCollection
        {
            get => settings;
            set
            {
                settings = value;
                // The new value is always stored, but items are sorted and renderers rebuilt only
                // when the collection's own check passes; a null value throws here because the
                // check is called on it.
                if (settings.hAEB())
                {
                    settings.SortItems();
                    ApplySettings();
                }
            }
        }

        public bool InHeaderNow
        {
            get => inHeaderNow;
            set => inHeaderNow = value;
        }

        public void RefreshData()
        {
            // Nothing happens until the session is ready and a settings collection with items
            // exists.
            if (!global::Charting.UserSession.Current.IsReady || DataCollection?.Items == null)
            {
                return;
            }
            // Removes symbol entries whose instrument is no longer found in the instrument cache;
            // after each removal the index steps back one, so slot i is examined again.
            if (DataCollection[com.TalnoNor.Trading.cache.InfoBarDataType.Symbol] is SymbolsInfoBarItem symbolsItem)
            {
                for (var i = 0; i < symbolsItem.Items.Count; i++)
                {
                    if (!(symbolsItem.Items[i] is SymbolEntry symbolEntry) ||
                        symbolEntry.Instrument == null ||
                        global::Charting.UserSession.Current.GetInstrumentCache()
                        .FindInstrument(symbolEntry.Instrument) != null) continue;
                    DataCollection.RemoveItem(symbolEntry);
                    i--;
                }
            }
            if (DataCollection[com.TalnoNor.Trading.cache.InfoBarDataType.Account] is AccountInfoBarItem accountItem)
            {
                // The account group is shown only when the session allows the accounts function.
                accountItem.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_ACCOUNTS");
                if (accountItem.Visible)
                {
                    // Each pass looks up every stored login in the account cache; if nothing was
                    // collected, the group's accounts are replaced with the current account login
                    // alone. With zero items the loop body never runs.
                    for (var i = 0; i < accountItem.Items.Count; i++)
                    {
                        var list = new List<com.TalnoNor.Trading.cache.Account>();
                        foreach (var text in accountItem.Accounts)
                        {
                            var account = global::Charting.UserSession.Current
                                .GetAccountCache().GetByAccountLogin(text);
                            if (text != null || com.TalnoNor.Trading.cache.Account.IsAllLookupAccount(account))
                                list.Add(account);
                        }
                        if (list.Count == 0)
                            accountItem.Accounts = new List<string> { com.TalnoNor.Trading.util.Utils.CurrentAccountLogin };
                    }
                }
            }
            // Whatever the checks above changed, the renderers are rebuilt and repainted here.
            ApplySettings();
        }

        /// <summary>
        /// Rebuilds one renderer per group, in the collection's order, after updating each group's
        /// data, then resets the scroll position and forces a full relayout.
        /// </summary>
        private void ApplySettings()
        {
            if (DataCollection == null)
            {
                return;
            }
            if (!IsReadOnly)
            {
                return;
            }
            DataCollection.hQEB(false);
            tapeRollingItem.Checked = DataCollection.TapeRolling;
            renderers.ClearRenderers();
            foreach (var infoBarItem in DataCollection.Items)
            {
                infoBarItem.Update();
                renderers.AddRenderer(infoBarItem);
            }
            // allHidden decides whether OnPaint draws the overlay and whether the grab cursor is
            // shown.
            allHidden = renderers.AllRenderersHidden;
            // X = 15 puts the content back at the left edge of viewRect.
            contentRect.X = 15;
            needsRedraw = true;
            // ThemeChanged colors the renderers just added, along with the brushes.
            ThemeChanged();
            RefreshSafe();
        }

        public void TickUpdate()
        {
            // The counter is compared before it is incremented and then reset to 0, so groups
            // refresh on every 11th call: calls 1 to 10 see the values 0 to 9, and call 11 sees
            // 10.
            if (tickCounter++ == 10 && DataCollection != null)
            {
                DataCollection.Items.ForEach(delegate (InfoBarItem s)
                {
                    s.Update();
                });
                needsRedraw = true;
                RefreshSafe();
                tickCounter = 0;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var graphics = e.Graphics;
            base.OnPaint(e);
            // Clipping to viewRect keeps all drawing out of the 15-pixel strip on the left.
            graphics.SetClip(viewRect);
            DrawContent(graphics);
            if (allHidden)
            {
                graphics.FillRectangle(overlayBrush, viewRect);
            }
        }

        private void DrawContent(Graphics stripGr)
        {
            // When every group is hidden, nothing is drawn here and OnPaint paints only the
            // overlay.
            if (allHidden || renderers == null || renderers.RendererCount == 0)
            {
                return;
            }
            stripGr.TextRenderingHint = TextRenderingHint.SingleBitPerPixel;
            stripGr.FillRectangle(backgroundBrush, new Rectangle(0, 0, viewRect.Width, viewRect.Height));
            // Layout runs before contentWidth is read, so a pending change gives the bitmap its
            // new width.
            if (needsRedraw)
            {
                LayoutContent(stripGr);
            }
            contentRect.Width = contentWidth;
            // num is the empty gap between the end of the content and the right edge of the view.
            var num = viewRect.Right - contentRect.Right;
            // The bitmap is a cache: renderers draw into it only after a layout change or when it
            // does not exist yet, and ordinary scrolling just draws it again at a new X.
            if (needsRedraw || contentBitmap == null)
            {
                if (contentBitmap != null)
                {
                    contentBitmap.Dispose();
                }
                contentBitmap = new Bitmap(contentRect.Width, contentRect.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                // Create a Graphics object from the image
                using (var gr = Graphics.FromImage(contentBitmap))
                    renderers.DrawAll(gr);
                needsRedraw = false;
            }
            stripGr.DrawImage(contentBitmap, contentRect.Location);
            // A right-hand gap is filled with the start of the bitmap, leaving 2 pixels of
            // spacing. For example, with view right 500, content X 15 and width 300, the gap is
            // 185, so 183 pixels from the bitmap's start go to x 317 to 499.
            if (num > 2)
            {
                num -= 2;
                // Source Rectangle
                var srcRect = new Rectangle(0, 0, num, 36);
                Rectangle destRect = new Rectangle(viewRect.Right - num, 1, num, 36);
                stripGr.DrawImage(contentBitmap, destRect, srcRect, GraphicsUnit.Pixel);
            }
            else
            {
                // Otherwise the left-hand gap is contentRect.X. If the content has been dragged
                // right to X = 40, the last 38 pixels of the bitmap are drawn from x = 0.
                num = contentRect.X;
                if (num > 2)
                {
                    num -= 2;
                    var srcRect = new Rectangle(contentRect.Width - num, 0, num, 36);
                    Rectangle destRect = new Rectangle(0, 1, num, 36);
                    stripGr.DrawImage(contentBitmap, destRect, srcRect, GraphicsUnit.Pixel);
                }
            }
            // The 16-pixel gradients at both edges fade the tape in and out over the content and
            // over the copied wrap-around parts.
            stripGr.FillRectangle(leftFadeBrush, new Rectangle(viewRect.X, 1, 16, Height - 2));
            stripGr.FillRectangle(rightFadeBrush, new Rectangle(viewRect.Right - 16, 1, 16, Height - 2));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // viewRect and both fade brushes depend on Width, so all three are rebuilt on every
            // resize.
            UpdateViewRect();
            needsRedraw = true;
            CreateFadeBrushes();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            isHovered = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            isHovered = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Presses outside viewRect, such as on the grip area, only get the base handling.
            if (!viewRect.Contains(e.Location))
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                // A left press starts a drag, hides the grip and captures the mouse, so moves
                // outside the strip still reach OnMouseMove. Any other button ends a drag.
                dragState = DragState.Dragging;
                GripStyle = ToolStripGripStyle.Hidden;
                Capture = true;
                return;
            }
            dragState = DragState.None;
            GripStyle = ToolStripGripStyle.Visible;
            Capture = false;
        }

        protected override void OnMouseUp(MouseEventArgs mea)
        {
            base.OnMouseUp(mea);
            dragState = DragState.None;
            GripStyle = ToolStripGripStyle.Visible;
            Capture = false;
        }

        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);
            // While dragging, the tape moves by the horizontal distance since the previous move
            // event; the location is stored on every move, even when not dragging.
            if (dragState == DragState.Dragging && lastMouseLocation.X != -1)
            {
                ScrollBy(mea.Location.X - lastMouseLocation.X);
            }
            lastMouseLocation = mea.Location;
            if (viewRect.Contains(lastMouseLocation))
            {
                if (!allHidden)
                {
                    Cursor = grabCursor;
                }
                else
                {
                    Cursor = Cursors.Default;
                }

            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!viewRect.Contains(e.Location))
            {
                return;
            }
            // Shift scrolls by the full wheel delta, otherwise by a tenth of it. A 120 notch moves
            // 12 pixels, and the sign is flipped so a positive delta moves the content left.
            var val = (ModifierKeys == Keys.Shift) ? e.Delta : e.Delta / 10;
            ScrollBy(-val);
        }

        private void OnTapeRollingClick(object sender, EventArgs e)
        {
            var toolStripMenuItem = sender as ToolStripMenuItem;
            if (toolStripMenuItem == null || DataCollection == null)
            {
                return;
            }
            // The setting and the menu check mark are flipped together; the scroll thread picks up
            // the new value on its next poll.
            DataCollection.TapeRolling = !DataCollection.TapeRolling;
            toolStripMenuItem.Checked = DataCollection.TapeRolling;
        }

        private void OnCustomizeClick(object sender, EventArgs e)
        {
            // Setting isHovered while the editor call runs makes GetAutoScrollDelta return 0,
            // which pauses auto-scroll. The result then goes through the DataCollection setter.
            isHovered = true;
            DataCollection = Screens.InfoBarSettingsScreen.EditSettings(DataCollection);
            isHovered = false;
        }

        private void UpdateViewRect()
        {
            // The view starts 15 pixels in, leaving room for the grip, and matches the 36-pixel
            // band at y = 1.
            viewRect = new Rectangle(15, 1, Width - 15, 36);
        }

        private void LayoutContent(Graphics gr = null)
        {
            if (renderers == null)
            {
                return;
            }
            // The renderers report the total content width for the width available; DrawContent
            // uses it as the bitmap width.
            contentWidth = renderers.LayoutRenderers(gr, viewRect.Width);
        }

        private void ScrollBy(int delta)
        {
            if (delta == 0)
            {
                return;
            }
            // Wrap rule: the tape jumps back to X = 15 once it has fully left the view plus a
            // 2-pixel gap. With width 300 and view X 15, a left scroll resets at X ≤ -287 and a
            // right scroll resets at X ≥ 317.
            contentRect.X += delta;
            if ((delta < 0 && contentRect.X + contentRect.Width + 2 <= viewRect.X) || (delta > 0 && contentRect.X >= viewRect.X + contentRect.Width + 2))
            {
                contentRect.X = 15;
            }
            RefreshSafe();
        }

        private int GetAutoScrollDelta()
        {
            // Returns -1 only while rolling is on, the pointer is not over the strip and no drag
            // is running. At one step per 25 ms sleep, that is roughly 40 pixels a second.
            if (DataCollection.TapeRolling && !isHovered && dragState != DragState.Dragging)
            {
                return -1;
            }
            return 0;
        }

        public void ThemeChanged()
        {
            // Both brushes are static, so recoloring them here changes every InfoBarStrip
            // instance.
            renderers?.ThemeChanged();
            BackColor = AppContext2.Instance.ThemeColors.Colors.
                ContentBackGroundColor;
            overlayBrush.Color = AppContext2.Instance.ThemeColors.Colors.InfoBarToolStrip_BackColor;
            backgroundBrush.Color = AppContext2.Instance.ThemeColors.Colors.ContentBackGroundColor;
            CreateFadeBrushes();
            grabCursor = AppContext2.Instance.ThemeColors.GetCursor(AppContext2.Instance.ThemeColors.Infobar_GrabCusror);
        }

        private void CreateFadeBrushes()
        {
            // The fade brushes depend on viewRect, so they are replaced after each resize or theme
            // change, and the old ones are disposed.
            if (leftFadeBrush != null)
            {
                leftFadeBrush.Dispose();
            }
            // The left brush goes from opaque to transparent across the first 16 pixels of the
            // view, matching the rectangle filled in DrawContent; the right brush runs the other
            // way.
            leftFadeBrush = new LinearGradientBrush(new PointF(viewRect.X, 15f), new PointF(viewRect.X + 16, 15f), Color.FromArgb(0xFF,
                AppContext2.Instance.ThemeColors.Colors.
                InfoBarToolStrip_GradientColor), Color.FromArgb(0x00,
                AppContext2.Instance.ThemeColors.Colors.
                InfoBarToolStrip_GradientColor));
            if (rightFadeBrush != null)
            {
                rightFadeBrush.Dispose();
            }
            rightFadeBrush = new LinearGradientBrush(new PointF(viewRect.Right - 16, 15f), new PointF(viewRect.Right, 15f), Color.FromArgb(0x00,
                AppContext2.Instance.ThemeColors.Colors.
                InfoBarToolStrip_GradientColor), Color.FromArgb(0xFF,
                AppContext2.Instance.ThemeColors.Colors.
                InfoBarToolStrip_GradientColor));
        }

        public void Localize()
        {
            if (contextMenu == null)
            {
                return;
            }
            foreach (var obj in contextMenu.Items)
            {
                var toolStripItem = (ToolStripItem)obj;
                // Each translation key is built from the item's Name, so menu item names must
                // match the keys' endings. Separators have no text and are skipped.
                if (!(toolStripItem is ToolStripSeparator))
                {
                    toolStripItem.Text = Charting.Localization2.Translate("InfoBar.contextMenu." +
                                                       toolStripItem.Name);
                }
            }
        }

        private void RefreshSafe()
        {
            // When called from another thread, the call is posted to the control's thread and
            // returns at once without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new AdvancedControls.RefreshHandler(RefreshSafe));
                return;
            }
            Refresh();
        }

        /// <summary>
        /// Runs on a pool thread every 25 ms and moves the tape one pixel left while rolling is on;
        /// the scroll itself is posted to the UI thread with BeginInvoke.
        /// </summary>
        private void MoveThreadProc(object state)
        {
            while (!stopThread)
            {
                // Any exception from a poll is swallowed so the loop keeps running. For example,
                // BeginInvoke throws while the window handle does not exist.
                try
                {
                    var num = GetAutoScrollDelta();
                    if (num != 0)
                    {
                        // num is declared inside the loop, so each posted lambda captures its own
                        // value.
                        BeginInvoke(new Action(() => ScrollBy(num)));
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Thread.Sleep(25);
                }
            }
        }

        /// <summary>
        /// Returns a new empty list when there are no settings, so callers never get null.
        /// </summary>
        public ArrayList Properties => DataCollection == null ? new ArrayList() : DataCollection.Properties;

        public void callBack(ArrayList properties)
        {
            if (DataCollection == null)
            {
                return;
            }
            // After the edited properties go back to the settings, RefreshData checks them against
            // the session and rebuilds the renderers.
            DataCollection.callBack(properties);
            DataCollection.SortItems();
            RefreshData();
        }

        protected override void Dispose(bool disposing)
        {
            // Setting this first lets the scroll loop end on its next check.
            stopThread = true;
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Only instance-owned drawing objects are disposed here; the static brushes are shared
            // and stay alive.
            renderers?.Dispose();
            if (moveThread != null)
            {
                moveThread.Abort();
                moveThread = null;
            }
            contentBitmap?.Dispose();
            leftFadeBrush?.Dispose();
            rightFadeBrush?.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        /// <summary>
        /// True when the renderers report that every group is hidden; this suppresses content
        /// drawing and the grab cursor.
        /// </summary>
        public bool allHidden;

        public Thread moveThread;

        /// <summary>
        /// Shared by every instance, colored in ThemeChanged, and painted over the whole view when
        /// every group is hidden.
        /// </summary>
        public static SolidBrush overlayBrush = new SolidBrush(Color.Empty);

        public static SolidBrush backgroundBrush = new SolidBrush(Color.Empty);

        /// <summary>
        /// The visible area, 15 pixels in from the left and 36 high; it is set in UpdateViewRect on
        /// each resize.
        /// </summary>
        private Rectangle viewRect;

        private RendererList renderers;

        private InfoBarSettings settings;

        /// <summary>
        /// Where the content bitmap is drawn: X changes with scrolling, and Width is copied from
        /// contentWidth on each paint.
        /// </summary>
        private Rectangle contentRect;

        private int contentWidth;

        private Cursor grabCursor;

        private ChartActionToolStrip contextMenu;

        private ToolStripMenuItem tapeRollingItem;

        private DragState dragState;

        private Point lastMouseLocation;

        private LinearGradientBrush leftFadeBrush;

        private LinearGradientBrush rightFadeBrush;

        /// <summary>
        /// Cached drawing of all renderers, rebuilt only when needsRedraw is set or it is missing.
        /// </summary>
        private Bitmap contentBitmap;

        private bool inHeaderNow;

        /// <summary>
        /// Set by the mouse-enter/leave handlers and during customization to pause auto-scroll.
        /// </summary>
        private bool isHovered;

        private bool stopThread;

        /// <summary>
        /// Counts calls to TickUpdate between data refreshes.
        /// </summary>
        private int tickCounter;

        private Container components;

        /// <summary>
        /// Set by anything that changes layout, data or size; DrawContent clears it after
        /// rebuilding the bitmap.
        /// </summary>
        private bool needsRedraw;
    }
}
