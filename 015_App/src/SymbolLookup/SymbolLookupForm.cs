/*
 * Implements a borderless drop-down of instrument search results shown beneath an
 * AdvancedSymbolLookup control, shared through one lazily created instance. ShowForm either shows
 * the form or, when it is already visible, reloads its data. Populate rebuilds the tree, grouping
 * options under their base instrument and expiry date, and updateShowingItems resizes and places
 * the popup under the active lookup. Because the window does not take focus, input reaches it
 * through hooks: MouseHookProc overrides the base class's mouse callback, and HookState installs a
 * low-level keyboard hook whose Enter, Escape and navigation keys are handled here. HookState must
 * be called with true to receive keys and with false to release them.
 */
using AccountLookup;
using App.Trees;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using LookupSelectionMode = App.Trees.SelectionMode;

namespace SymbolLookup
{
    public partial class SymbolLookupForm : AdvancedSymbolLookupDropDownForm
    {
        private const int HWND_TOPMOST = -1;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_NCLBUTTONDOWN = 0x00A2;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_MBUTTONDOWN = 0x0207;

        /// <summary>
        /// Backing field for Instance2; DisposeStatic clears it so that the next access builds a
        /// new form.
        /// </summary>
        private static SymbolLookupForm instance;
        private AdvancedSymbolLookup activeLookup;
        /// <summary>
        /// Kept in a field so the delegate handed to SetWindowsHookEx stays reachable; if only
        /// native code referred to it, the garbage collector could reclaim it while the hook is
        /// still installed.
        /// </summary>
        private NativeMethods.HookProcedure keyboardHook;
        /// <summary>
        /// Handle of this form's keyboard hook, 0 when none is installed; it is separate from the
        /// base class's hookHandle, which is used for the mouse hook.
        /// </summary>
        private int hookHandle;
        /// <summary>
        /// Screen position from the most recent WM_MOUSEMOVE seen by the mouse hook; left-button
        /// presses are handled at this point rather than at the point carried by the press message.
        /// </summary>
        private Point lastMousePoint;

        // Lazy load
        public static SymbolLookupForm Instance2 { get { if (instance == null) instance = new SymbolLookupForm(); return instance; } }

        public override AdvancedSymbolLookup ActiveLookup { get => activeLookup; set => activeLookup = value; }

        public SymbolLookupForm()
        {
            // The 382-pixel minimum width matches the fixed width UpdateLocation sets, and the
            // 25-pixel minimum height keeps the form visible when UpdateLocation asks for a height
            // of 0 on an empty list.
            this.MinimumSize = new System.Drawing.Size(382, 25);
            focusTextBoxOnShowingFormFlag = false;
            base.HasCaption = false;
            base.ShowInTaskbar = false;
            base.FormBorderStyle = FormBorderStyle.None;

            quickTree.IsSmallLookup = true;
            quickTree.SelectionMode = App.Trees.SelectionMode.Single;
            this.collapseAllButton.Visible = this.typeFilterButton.Visible = this.exchangeFilterButton.Visible = false;
            this.headerPanel.Padding = Padding.Empty;
            // Detaching this handler keeps typing in the header's filter box from refiltering this
            // form; the search text is instead taken from the lookup passed to ShowForm.
            this.filterTextBox.TextChanged -= OnFilterTextChanged;
            SetPadding(new Padding(1));

            // makes the search control not to resive focus
            NativeMethods.SetWindowPos(
                this.Handle, new IntPtr(HWND_TOPMOST), 0, 0, 0, 0,
                SWP_NOACTIVATE
            );
        }

        
        /// <summary>
        /// Declared async void, so callers cannot await the reload and an exception from
        /// ReloadDataAsync is raised on the synchronization context. When the form is already open
        /// only the data is reloaded with the lookup's current text; otherwise the base class shows
        /// the form at Location.
        /// </summary>
        public override async void ShowForm(Point Location, object parameter = null)
        {
            // searchText changes only when the parameter is a lookup control; any other parameter
            // keeps the previous text.
            if (parameter is AdvancedSymbolLookup) searchText = (parameter as AdvancedSymbolLookup).Text;

            if (Visible) await ReloadDataAsync();
            else base.ShowForm(Location, parameter);
        }
        /// <summary>
        /// Places the popup directly below the active lookup in screen coordinates at a fixed width
        /// of 382, with a height equal to the visible nodes' total height capped at 250, plus top
        /// and bottom padding only when that total is above zero. For example, 12 visible nodes of
        /// 25 pixels sum to 300, are capped to 250, and then get the padding added; no visible
        /// nodes give 0, which MinimumSize raises to 25. CorrectPopupLocation then adjusts the
        /// point against the screen. Nothing happens without an active lookup.
        /// </summary>
        protected override void UpdateLocation()
        {
            if (ActiveLookup != null)
            {
                Point point = ActiveLookup.Parent.PointToScreen(ActiveLookup.Location);
                point.Y += ActiveLookup.Height;
                this.Width = 382;
                int currentItemsWidth = quickTree.VisibleNodes.Sum(node => node.Height);
                if (currentItemsWidth > 250)
                    currentItemsWidth = 250;
                if (currentItemsWidth > 0)
                    currentItemsWidth += Padding.Top + Padding.Bottom;
                this.Height = currentItemsWidth;
                Rectangle screenBounds = new Rectangle(
                    point.X, point.Y, this.Width, this.Height
                );
                point = AdvancedComboBox.CorrectPopupLocation(
                    ActiveLookup, screenBounds, false
                );
                this.Location = point;
            }
        }


        protected override void DisposeStatic()
        {
            instance = null;
        }

        /// <summary>
        /// Each change to the shown items re-runs UpdateLocation, so the popup height follows the
        /// number of visible nodes.
        /// </summary>
        protected override void updateShowingItems()
        {
            base.updateShowingItems();
            this.UpdateLocation();
        }

        /// <summary>
        /// Rebuilds the tree from populateList. Painting is suspended during the rebuild and is
        /// resumed and redrawn in finally even when an error occurs, and errors are logged rather
        /// than thrown. Name filtering is handed to quickTree.FilterText, and customFilter is
        /// always called with an empty name.
        /// </summary>
        protected override void Populate(
            InstrumentQuickTree quickTree,
            List<Trading.Orders.IInstrument> populateList, string currentNameFilter,
            Func<string, Trading.Orders.IInstrument, bool> customFilter,
            List<string> currentExchangesFilter,
            List<LorbeVik.Cache.Instruments.InstrumentTypeEnum> currentTypeFilter,
            List<Trading.Orders.IInstrument> lastSelectedInstruments,
            HashSet<LorbeVik.Cache.Instruments.InstrumentTypeEnum> instrTypesToIgnore = null,
            bool isInstrumentsDefaultsMode = false,
            HashSet<LorbeVik.Cache.Instruments.InstrumentTypeEnum> existingInstumentTypes = null,
            UpdateUiCallback UpdateUICallback = null,
            bool showInstrumentsCount = true,
            List<string> AllExchanges = null,
            LookupSelectionMode selectionMode = LookupSelectionMode.Single,
            bool showCheckBoxes = false)
        {
            try
            {
                quickTree.PaintSuspended = true;
                quickTree.RootNodes.Clear();

                quickTree.FilterText = currentNameFilter;

                if (populateList != null)
                {
                    for (int i = 0; i < populateList.Count; i++)
                    {
                        if (instrTypesToIgnore != null && instrTypesToIgnore.Contains(populateList[i].InstrType))
                            continue;
                        // When the active lookup uses the InstrumentListOnly filter, only OPTIONS
                        // instruments get past this check.
                        if (ActiveLookup != null && ActiveLookup.InstrumentTypeFilter == LookupInstrumentType.InstrumentListOnly && populateList[i].InstrType != LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS)
                            continue;
                        if (!customFilter(string.Empty, populateList[i]))
                            continue;
                        // CFD instruments are classified as CFD regardless of their own
                        // InstrType, and every later type check uses this value.
                        LorbeVik.Cache.Instruments.InstrumentTypeEnum typeEnum =
                            populateList[i].IsCfd ?
                            LorbeVik.Cache.Instruments.InstrumentTypeEnum.CFD :
                            populateList[i].InstrType;
                        if (IsInstrumentTypeAllowed(typeEnum))
                            continue;
                        if (typeEnum == LorbeVik.Cache.Instruments.InstrumentTypeEnum.PORTFOLIO &&
                            populateList[i].DisplayName.Contains("SYNTHETIC_HIDDEN"))
                            continue;

                        string displayName = populateList[i].DisplayName;
                        string description = populateList[i].Description;
                        string exchanges = populateList[i].TradingExchange;
                        // Looked up once per instrument and used as FlagImage on the base and
                        // expiry nodes created below, while the base node's CategoryImages use the
                        // base instrument's country instead.
                        Image flag = App.Rendering.InstrumentImageCache.GetCountryFlag(populateList[i].CountryId, App.Runtime.ScaleMode.UI);
                        InstrumentTreeNode item = null;

                        // Options with a base instrument are grouped: one root node per base
                        // instrument, shared by later options on that base, and in normal mode an
                        // expiry-date node under it holding the option leaves. All other
                        // instruments become flat root nodes.
                        if (typeEnum == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS &&
                            populateList[i].ForwardBaseInstrument != null)
                        {
                            Trading.Orders.IInstrument strikeInstrumet = populateList[i];
                            // The root title prefers the base's SourceName over its DisplayName,
                            // while the description falls back only when SourceDescription is
                            // null, so an empty SourceDescription is kept.
                            string baseName = (!string.IsNullOrEmpty(strikeInstrumet.ForwardBaseInstrument.SourceName) ?
                                strikeInstrumet.ForwardBaseInstrument.SourceName :
                                strikeInstrumet.ForwardBaseInstrument.DisplayName);
                            string baseDescription = (strikeInstrumet.ForwardBaseInstrument.SourceDescription != null ?
                                strikeInstrumet.ForwardBaseInstrument.SourceDescription :
                                strikeInstrumet.ForwardBaseInstrument.Description);
                            string baseExchanges = strikeInstrumet.ForwardBaseInstrument.TradingExchange;
                            int basCountryId = strikeInstrumet.ForwardBaseInstrument.CountryId;

                            // First looks for a root whose tagged leaf is an option on the same
                            // base tradable and route; only when none is found and a base name
                            // exists does it match by title, exchange, type and group name.
                            InstrumentTreeNode parent = findParenNode(strikeInstrumet);
                            if (parent == null && !string.IsNullOrEmpty(baseName))
                                parent = findParenNode(strikeInstrumet, baseName);
                            if (parent == null)
                            {
                                // A future base gets a root titled with the base's DisplayName
                                // that keeps the resolved name in BaseName; its Tag is set to the
                                // option's SourceName here and is replaced further down in every
                                // branch.
                                if (strikeInstrumet.ForwardBaseInstrument.isFutureSymbol())
                                {
                                    parent = new InstrumentTreeNode(
                                        strikeInstrumet.ForwardBaseInstrument.DisplayName,
                                        strikeInstrumet.ForwardBaseInstrument.Description,
                                        baseExchanges);
                                    parent.BaseName = baseName;
                                    parent.Tag = strikeInstrumet.SourceName;
                                    parent.FlagImage = flag;
                                    parent.CategoryImages = new System.Collections.Generic.List<Image> { App.Rendering.InstrumentImageCache.GetCountryFlag(basCountryId, App.Runtime.ScaleMode.UI) };
                                }
                                else
                                {
                                    parent = new InstrumentTreeNode(
                                        baseName,
                                        baseDescription,
                                        baseExchanges);
                                    parent.FlagImage = flag;
                                    parent.CategoryImages = new System.Collections.Generic.List<Image> { App.Rendering.InstrumentImageCache.GetCountryFlag(basCountryId, App.Runtime.ScaleMode.UI) };
                                }
                                this.quickTree.RootNodes.Add(parent);
                            }
                            if (ActiveLookup == null || !ActiveLookup.IsOptionMasterMode)
                            {
                                // Expiry nodes are keyed by the expiry's short date text, which
                                // depends on the current culture, so options expiring on the same
                                // day share one node.
                                InstrumentTreeNode expParent = parent.Childs.Find(a => a.Title == strikeInstrumet.ExpDate.ToShortDateString());

                                if (expParent == null)
                                {
                                    expParent = new InstrumentTreeNode(strikeInstrumet.ExpDate.ToShortDateString(), strikeInstrumet.SeriesDescription);
                                    expParent.FlagImage = flag;
                                    parent.Childs.Add(expParent);
                                }

                                item = new InstrumentTreeNode(strikeInstrumet.DisplayName, strikeInstrumet.Description, strikeInstrumet.TradingExchange)
                                {
                                    Tag = strikeInstrumet
                                };
                                item.CategoryImages = new System.Collections.Generic.List<Image> { App.Rendering.InstrumentImageCache.GetCountryFlag(strikeInstrumet.CountryId, App.Runtime.ScaleMode.UI) };
                                expParent.Childs.Add(item);

                                // A strike of -1 or 0 together with the fakeNonFixedInstrument
                                // marker in Exp2 marks the expiry node by giving it the name
                                // LazyLoadStrikeOnExpand.
                                if (
                                    (strikeInstrumet.StrikePrice == -1 || strikeInstrumet.StrikePrice == 0) &&
                                    strikeInstrumet.Exp2 == "fakeNonFixedInstrument"
                                    )
                                {
                                    expParent.Name = "LazyLoadStrikeOnExpand";
                                }

                                // After each option is added, the root's Tag points to that leaf
                                // node; findParenNode and updateRTNodesCheck reach the instrument
                                // through the leaf's Tag, which lets later options find this root.
                                parent.Tag = item;
                            }
                            else
                            {
                                // In option master mode no expiry level is built. Under a future
                                // base the option is added as a direct child of the root and the
                                // root is retitled with the base's SourceName; otherwise the root
                                // itself takes on the option's name, description, exchange and
                                // instrument.
                                if (strikeInstrumet.ForwardBaseInstrument.isFutureSymbol())
                                {
                                    // add strikeInstrument as a child to the futuresymbol node - the looking code need it in order to choose the right instrument
                                    item = new InstrumentTreeNode(displayName, description, exchanges);
                                    item.FlagImage = flag;
                                    item.CategoryImages = new System.Collections.Generic.List<Image> { App.Rendering.InstrumentImageCache.GetCountryFlag(basCountryId, App.Runtime.ScaleMode.UI) };
                                    item.Tag = strikeInstrumet;
                                    parent.Childs.Add(item);

                                    parent.Title = strikeInstrumet.ForwardBaseInstrument.SourceName;
                                    parent.Tag = item;
                                }
                                else
                                {
                                    parent.Title = displayName;
                                    parent.Description = description;
                                    parent.Exchange = exchanges;
                                    // This root's Tag is the instrument itself rather than a node,
                                    // and both findParenNode overloads only inspect roots whose
                                    // Tag is a node, so later options do not match this root.
                                    parent.Tag = strikeInstrumet;
                                }
                            }
                        }
                        else
                        {
                            item = new InstrumentTreeNode(displayName, description, exchanges);
                            item.FlagImage = flag;
                            item.CategoryImages = new System.Collections.Generic.List<Image> { App.Rendering.InstrumentImageCache.GetCountryFlag(populateList[i].CountryId, App.Runtime.ScaleMode.UI) };
                            item.Tag = populateList[i];
                            this.quickTree.RootNodes.Add(item);
                        }
                    }
                }

                // The rebuilt tree is shown collapsed, then roots whose leaf is a future symbol
                // are unchecked, then the first selected node, if there is one, is scrolled into
                // view.
                OnCollapseAllClicked(null, null);
                updateRTNodesCheck();

                if (quickTree.SelectedNodes.Count > 0)
                {
                    quickTree.ScrollIntoView(quickTree.SelectedNodes[0]);

                }
            }
            catch (Exception ee)
            {
                Utils.LogException(ee, "Error populating symbol lookup:");
            }
            finally
            {
                quickTree.PaintSuspended = false;
                quickTree.RequestRedraw();
            }

            // Runs after finally, so it also runs when population failed; it receives an empty
            // exchange list, two empty type-count maps and false for both boolean arguments.
            if (UpdateUICallback != null)
            {
                UpdateUICallback(new List<string>(),
                 new Dictionary<LorbeVik.Cache.Instruments.InstrumentTypeEnum, int>(),
                new Dictionary<LorbeVik.Cache.Instruments.InstrumentTypeEnum, int>(),
                 false,
                false);
            }
        }

        /// <summary>
        /// Shrinking the rectangle by the pen width keeps the right and bottom edges inside the
        /// client area, since DrawRectangle covers Width plus one pixel. For a 382 by 100 client
        /// area and a 1-pixel pen, the edges are drawn at x 0 and 381 and at y 0 and 99.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // paint border
            System.Drawing.Pen pen = AppContext2.Instance.ThemeColors.Brushes.WindowBorderDefaultPen;
            Rectangle borderRect = this.ClientRectangle;
            borderRect.Width -= (int)pen.Width;
            borderRect.Height -= (int)pen.Width;
            e.Graphics.DrawRectangle(pen, borderRect);
        }

        // make "Type to search..." text not to be translated
        public override void Localize()
        {
            base.Localize();
            // Runs after the base localization so the empty text set here is not overwritten by
            // it.
            quickTree.EmptyTableText = string.Empty;
        }

        /// <summary>
        /// Enter with nothing selected in the tree asks the active lookup to confirm its search,
        /// without awaiting ConfirmSearchAsync, and closes the popup; every other key goes to the
        /// base handling.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && quickTree.SelectedNode == null)
            {
                ActiveLookup?.ConfirmSearchAsync();
                base.HideForm(null);
                return;
            }

            base.OnKeyDown(e);
        }

        // finds a node with a given strikeInstrument as child
        private InstrumentTreeNode findParenNode(Trading.Orders.IInstrument strikeInstrument)
        {
            // Matches a root only when its Tag is a leaf node whose instrument is an option on a
            // base with the same TradableId and RouteId; for example, two strikes on the same base
            // end up under one root. Roots whose Tag is not a node are skipped.
            if (strikeInstrument?.ForwardBaseInstrument == null) return null;

            foreach (var n in quickTree.RootNodes)
            {
                if (n.Tag is InstrumentTreeNode parent)
                {
                    Trading.Orders.IInstrument parentData = parent.Tag as Trading.Orders.IInstrument;
                    if (parentData?.ForwardBaseInstrument != null &&
                        parentData.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS &&
                        parentData.ForwardBaseInstrument.TradableId == strikeInstrument.ForwardBaseInstrument.TradableId &&
                        parentData.ForwardBaseInstrument.RouteId == strikeInstrument.ForwardBaseInstrument.RouteId)
                    {
                        return n;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fallback match by root title: the title must equal the base name, and the root's leaf
        /// instrument must have the same exchange, instrument type and group name as the given
        /// option.
        /// </summary>
        private InstrumentTreeNode findParenNode(Trading.Orders.IInstrument instrument, string baseInstrumentName)
        {
            if (instrument == null)
                return null;

            foreach (var n in quickTree.RootNodes)
            {
                if (n.Title == baseInstrumentName)
                {
                    InstrumentTreeNode parent = n.Tag as InstrumentTreeNode;

                    if (parent != null)
                    {
                        Trading.Orders.IInstrument parentData = parent.Tag as Trading.Orders.IInstrument;
                        if (parentData != null && parentData.TradingExchange == instrument.TradingExchange &&
                            parentData.InstrType == instrument.InstrType &&
                            parentData.getInstrumentGroupName() == instrument.getInstrumentGroupName())
                            return n;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Clears the check mark on each root that has children and whose leaf instrument is a
        /// future symbol; other roots keep their check state.
        /// </summary>
        private void updateRTNodesCheck()
        {
            foreach (var n in quickTree.RootNodes)
            {
                if (n.HasChildNodes)
                {
                    InstrumentTreeNode parent = n.Tag as InstrumentTreeNode;
                    if (parent != null)
                    {
                        Trading.Orders.IInstrument parentData = parent.Tag as Trading.Orders.IInstrument;
                        if (parentData != null && parentData.isFutureSymbol())
                        {
                            n.IsChecked = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Receives mouse input while the hook is active. A left press inside the form is replayed
        /// on the tree at the last hovered point and swallowed by returning -1, so it is not
        /// delivered to the target window; a left press elsewhere, a non-client left press or a
        /// middle press hides the form. Every left release is swallowed while the hook runs. Mouse
        /// moves are recorded, forwarded to OnMouseMove and repaint the form. On any exception the
        /// message is passed on unchanged.
        /// </summary>
        public override int MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam) 
        {
            try
            {
                var mouseHookStruct = (NativeMethods.MouseHookStruct)Marshal.PtrToStructure(lParam, typeof(NativeMethods.MouseHookStruct));

                if (nCode < 0) return NativeMethods.CallNextHookEx(base.hookHandle, nCode, wParam, lParam);

                if (wParam.ToInt32() == WM_LBUTTONDOWN)
                {
                    // Bounds of this top-level form is in screen coordinates, matching the point
                    // saved from the hook, so the point is converted to tree client coordinates
                    // before it is replayed.
                    if (this.Bounds.Contains(lastMousePoint))
                    {
                        Point convertedLocation = quickTree.PointToClient(lastMousePoint);
                        quickTree.HandleMouseDown(new MouseEventArgs(MouseButtons.Left, 1, convertedLocation.X, convertedLocation.Y, 0));
                        return -1;
                    }
                    else
                    {
                        HideForm(null);
                    }
                }
                else if (wParam.ToInt32() == WM_LBUTTONUP)
                {
                    return -1;
                }
                else if (wParam.ToInt32() == WM_MOUSEMOVE)
                {
                    lastMousePoint = new Point(mouseHookStruct.Pt.X, mouseHookStruct.Pt.Y);
                    this.OnMouseMove(new MouseEventArgs(MouseButtons.None, 1, lastMousePoint.X, lastMousePoint.Y, 0));
                    this.Refresh();
                }
                else if (wParam.ToInt32() == WM_NCLBUTTONDOWN || wParam.ToInt32() == WM_MBUTTONDOWN)
                {
                    HideForm(null);
                }

                return NativeMethods.CallNextHookEx(base.hookHandle, nCode, wParam, lParam);
            }
            catch { return NativeMethods.CallNextHookEx(base.hookHandle, nCode, wParam, lParam); }
        }
        /// <summary>
        /// Reads the virtual-key code from the first field of the low-level keyboard structure. On
        /// key down, Enter and Escape go to OnKeyDown and keys the tree accepts as navigation are
        /// handled by the tree; both are swallowed with -1 so the window with focus does not also
        /// receive them. All other input is passed on.
        /// </summary>
        public int HandleKeyboardHook(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // This check passes the base's mouse hook handle (base.hookHandle) to CallNextHookEx
            // while the end of the method passes this form's keyboard hook handle (hookHandle).
            if (nCode < 0) return NativeMethods.CallNextHookEx(base.hookHandle, nCode, wParam, lParam);

            // Keys is key pressed
            var key = (Keys)Marshal.ReadInt32(lParam);

            if (wParam == (IntPtr)WM_KEYDOWN)
            {
                if (key == Keys.Enter || key == Keys.Escape)
                {
                    OnKeyDown(new KeyEventArgs(key));
                    return -1;
                }
                else if (quickTree.ProcessNavigationKey(key))
                {
                    return -1;
                }
            }

            return NativeMethods.CallNextHookEx(hookHandle, nCode, wParam, lParam);
        }
        /// <summary>
        /// The base call runs first and manages the mouse hook. On true, a keyboard hook is
        /// installed only when keyboardHook is empty, after any leftover handle is unhooked; it is
        /// global (thread id 0) and uses the user32 module handle. On false, the hook is removed
        /// and both fields are reset, so a later true installs a fresh hook. Exceptions here are
        /// ignored.
        /// </summary>
        public override void HookState(bool state)
        {
            base.HookState(state);
            try
            {
                if (state == true)
                {
                    if (keyboardHook == null)
                    {
                        if (hookHandle != 0)
                        {
                            NativeMethods.UnhookWindowsHookEx(hookHandle);
                        }

                        keyboardHook = HandleKeyboardHook;
                        IntPtr wndProcAddress = Interop.NativeMethods.GetModuleHandle("user32.dll");
                        hookHandle = NativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL, keyboardHook, wndProcAddress, 0);
                    }
                }
                else
                {
                    if (hookHandle != 0)
                    {
                        NativeMethods.UnhookWindowsHookEx(hookHandle);
                        hookHandle = 0;
                        keyboardHook = null;
                    }
                }
            }
            catch{}

        }

        /// <summary>
        /// Acts only while the popup is shown: it empties the tree, repaints it, and sets IsLoading
        /// on the main form's UI thread through Invoke, which waits until that thread has run the
        /// assignment.
        /// </summary>
        public void RefreshItems()
        {
            if (this.Visible)
            {
                quickTree.RootNodes.Clear();
                quickTree.RequestRedraw();
                Screens.MainForm.Instance.Invoke(new Func<bool>(() => IsLoading = true));
            }
        }
    }
}
