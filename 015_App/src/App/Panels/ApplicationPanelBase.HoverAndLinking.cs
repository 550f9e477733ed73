/*
 * Tracks what the mouse is over in a panel's header and borders, and links panels by color so they
 * share a symbol or an account list. UpdateHoverState and ClearHoverState track the hovered header
 * button and its tooltip, forward a pending native hit code, and pick the cursor, using
 * HitTestBorder to map a point to a border zone. Symbol links live in the static instrumentCache,
 * keyed by ButtonState, which SavedLinkedSymbols writes to and reads from XML. A panel sends a
 * change through SymbolLinking_Out or AccountLinking_Out, and the static Propagate methods then
 * call the In hooks on other panels with their isPropagating flags set, so those panels do not
 * send the change back out. One static linking menu serves every panel and is retagged with its
 * target panel each time it is shown.
 */
using AccountLookup;
using AccountSelection;
using Controls2;
using ContextMenus;
using Instruments2;
using Positions;
using Resources;
using RssManagement;
using Screens;
using TableAlerts;
using LorbeVik.Cache.Instruments;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using HitTestArea = Interop.NativeMethods.MouseAction;
using Condition2 = OrderTypes.Condition;
using ConditionOperator = OrderTypes.ComparisonOperator;
using SymbolInfo = Trading.Orders.IInstrument;
using TradeManagerPanel = App.Panels.AdvancedOrderEntryPanel;


namespace App.Panels
{
	[ScreenName("ApplicationPanelNew")]
	public abstract partial class ApplicationPanelBase : Docking2.FormBase, IPropertyProvider, IDockable, IQuoteListener, IPanelProvider, ISettingsPersistable, ChartSymbol
	{
        /// <summary>
        /// Takes a point in panel coordinates and does three things in order: it refreshes the
        /// hovered header button and its tooltip, forwards a pending native hit code (starting a
        /// caption drag once the mouse has moved), and then picks the cursor.
        /// </summary>
        public static void UpdateHoverState(Point ptt, ApplicationPanelBase app, Control refreshControl, MouseButtons button) {
            var currentCursor = Cursors.Default;

            HeaderButton t = app.HitTestBorder2(ptt);
            // The header strip and tooltip are refreshed only when the hovered button changes, so
            // mouse moves that stay over the same button do no repainting or tooltip work.
            if (t != app.CurrentHitArea)
            {
                app.CurrentHitArea = t;
                // Only the top 30 pixels, the header strip, are repainted; ClearHoverState and
                // LinkMenuItem_Click use the same height.
                refreshControl.Invalidate(new Rectangle(0, 0, refreshControl.Width, 30));
                string toolTipText = "";
                // These defaults apply when no case below matches, such as HitInVoid: an empty
                // tooltip anchored to the whole display rectangle.
                Rectangle currentBounds = refreshControl.DisplayRectangle;
                switch (t) {
                    case HeaderButton.HitInCloseButton:
                        toolTipText = global::Charting.Localization2.Translate("panel.Close.ToolTip");
                        currentBounds = app.closeButtonRect;
                        break;
                    case HeaderButton.HitInMinimizeButton:
                        toolTipText = global::Charting.Localization2.Translate("panel.Minimize.ToolTip");
                        currentBounds = app.closeZone;
                        break;
                    case HeaderButton.HitInMaximizeButton:
                        if (app.WindowState == FormWindowState.Maximized) {
                            toolTipText = global::Charting.Localization2.Translate("panel.Restore.ToolTip");
                        } else {
                            toolTipText = global::Charting.Localization2.Translate("panel.Maximize.ToolTip");
                        }
                        currentBounds = app.maximizeButtonRect;
                        break;
                    case HeaderButton.HitInExpandButton:
                        toolTipText = global::Charting.Localization2.Translate("panel.caption.fullscreen.toolTip");
                        currentBounds = app.dockZone;
                        break;
                    case HeaderButton.HitInMenuButton:
                        toolTipText = Utils.ShowHelpButton ? global::Charting.Localization2.Translate("panel.caption.Help") : global::Charting.Localization2.Translate("panel.MoreActions.ToolTip");
                        currentBounds = app.helpButtonRect;
                        break;
                    case HeaderButton.HitIAccountLinkButton:
                        var accountsLink = app.GetLinkingAccount();
                        // Only the first linked account is checked with ActionGate.IsValidAccount;
                        // a null list or an invalid first account gives a hint text, while a valid
                        // one lists the names of all linked accounts.
                        if (accountsLink == null || !ActionGate.IsValidAccount(accountsLink.FirstOrDefault()))
                        {
                            toolTipText = app is TradeManagerPanel ? global::Charting.Localization2.Translate("panel.AccountLink.Enabled.ToolTip") : global::Charting.Localization2.Translate("panel.AccountLink.Filter.ToolTip");
                        }
                        else
                        {
                            toolTipText = global::Charting.Localization2.Translate("panel.AccountLink.ToolTip") + ": " + Account.GetAccountsNames(accountsLink);
                        }
                        currentBounds = app.accountLinkButtonRect;
                        break;
                    case HeaderButton.HitIAccountLinkText:
                        var symbolLink = app.GetLinkingSymbol();
                        // The symbol suffix is added only when a symbol exists and its ShortName
                        // is non-empty, but the suffix itself shows DisplayName.
                        toolTipText = global::Charting.Localization2.Translate("panel.AccountLink.SymbolLink.ToolTip") + (symbolLink != null && !string.IsNullOrEmpty(symbolLink.ShortName) ? ": " + symbolLink.DisplayName : "");
                        currentBounds = app.lockZone;
                        break;
                    case HeaderButton.HitInHeaderText:
                        toolTipText = app.GetHeaderTooltip();
                        currentBounds = app.headerRect;
                        break;
                    case HeaderButton.HitInShowInFullSize:
                        toolTipText = global::Charting.Localization2.Translate(app.ParentGridInnerPanel.SelectedPanel == app ? "panel.caption.exitfullsize.toolTip" : "panel.caption.fullsize.toolTip");
                        currentBounds = app.fullsizeButtonRect;
                        break;
                }
                // Each case chose an anchor rectangle in control coordinates, which is converted
                // to screen coordinates before it is passed to the tooltip service.
                ToolTipService.Instance().ShowToolTip(refreshControl, toolTipText, AdvancedControls.TooltipPlacement.TopLeft, refreshControl.RectangleToScreen(currentBounds), true, false);
            }

            // A PendingHitCode other than Nowhere is acted on only while linking is enabled;
            // ClearHoverState resets it to Nowhere.
            if (app.IsLinkingEnabled && app.PendingHitCode != HitTestArea.Nowhere)
            {
                if (app.PendingHitCode == HitTestArea.Caption)
                {
                    Point clickPoint = app.DragStartPoint;
                    // A caption drag needs the left button held and a recorded DragStartPoint;
                    // Point.Empty means no drag is pending.
                    if (button == MouseButtons.Left && app.DragStartPoint != Point.Empty)
                    {
                        // A move of more than one pixel on either axis is needed, so a click is
                        // not taken as a drag: from a start of (10,10), the point (11,11) does not
                        // start a drag but (12,10) does.
                        if (Math.Abs(ptt.X - clickPoint.X) > 1 || Math.Abs(ptt.Y - clickPoint.Y) > 1)
                        {
                            // The panel is placed so the grab offset stays under the cursor: with
                            // DragStartPoint (10,10) and the screen cursor at (500,300), the panel
                            // moves to (490,290).
                            app.Location = new Point(Cursor.Position.X - clickPoint.X, Cursor.Position.Y - clickPoint.Y);
                            app.Capture = false;
                            // Clearing DragStartPoint means this block runs once per press, before
                            // the caption hit code is posted.
                            app.DragStartPoint = Point.Empty;
                            app.PostNonClientHit(new MouseEventArgs(button, 100, ptt.X, ptt.Y, 100), app.PendingHitCode);
                        }
                    }
                }
                else {
                    // Codes other than Caption, such as border zones, are posted on the first move
                    // with no threshold; PostNonClientHit still drops any button other than Left.
                    app.PostNonClientHit(new MouseEventArgs(button, 100, ptt.X, ptt.Y, 100), app.PendingHitCode);
                }
            }

			// Over a header button the cursor is the default arrow. Border cursors are computed
			// only over empty header space with linking enabled; otherwise the cursor stays
			// Default.
			if (t != HeaderButton.HitInVoid) {
                currentCursor = Cursors.Default;
            }
            else if (app.IsLinkingEnabled)
            {
                HitTestArea direction = app.HitTestBorder(ptt);

                // When IsDragLocked is false, every zone, borders included, maps to Caption.
                if (!app.IsDragLocked)
                {
                    if (direction != HitTestArea.Caption)
                    {
                        direction = HitTestArea.Caption;
                    }
                }
                else
                {
                    // Borders are grouped so DockContainer's ResizeDirections can veto them:
                    // corners need Both, Top and Bottom need the Vertical flag, and Left and Right
                    // need the Horizontal flag, and a vetoed border falls back to Caption. For
                    // example, with DockContainer set to Vertical, a point on the Left border gets
                    // the Caption cursor, while one on the Bottom border keeps its border zone.
                    bool isCornerBorders = direction == HitTestArea.TopLeft || direction == HitTestArea.TopRight || direction == HitTestArea.BottomLeft || direction == HitTestArea.BottomRight;
                    bool isVerticalBorders = direction == HitTestArea.Top || direction == HitTestArea.Bottom;
                    bool isHorizontalBorders = direction == HitTestArea.Left || direction == HitTestArea.Right;

                    ResizeDirections sizingFlags = app.DockContainer;

                    // Corners are compared with equality to Both rather than with HasFlag.
                    if (isCornerBorders && sizingFlags != ResizeDirections.Both)
                    {
                        direction = HitTestArea.Caption;
                    }
                    else if (isVerticalBorders && !sizingFlags.HasFlag(ResizeDirections.Vertical))
                    {
                        direction = HitTestArea.Caption;
                    }
                    else if (isHorizontalBorders && !sizingFlags.HasFlag(ResizeDirections.Horizontal))
                    {
                        direction = HitTestArea.Caption;
                    }
				}
				// Zones that no rule changes, Nowhere included, pass to ProcessCursor unchanged.
				currentCursor = AdvancedForm.ProcessCursor(direction);
			}
            refreshControl.Cursor = currentCursor;
        }
		/// <summary>
		/// Hover state is cleared on leave only for panels with linking enabled or with a
		/// ParentGridInnerPanel.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

            if (IsLinkingEnabled || ParentGridInnerPanel != null)
            {
                ApplicationPanelBase.ClearHoverState(this, this);
            }
        }
		/// <summary>
		/// Resets the pending hit code and the cursor on every call, but repaints the header strip
		/// and blanks the tooltip only when a button was hovered, so repeated calls do no extra
		/// drawing. A null panel is ignored.
		/// </summary>
		public static void ClearHoverState(ApplicationPanelBase app, Control refreshControl) {
            if (app == null) return;
            app.PendingHitCode = HitTestArea.Nowhere;
			app.Cursor = Cursors.Default;
            if (app.CurrentHitArea != HeaderButton.HitInVoid)
            {
                app.CurrentHitArea = HeaderButton.HitInVoid;
                refreshControl.Invalidate(new Rectangle(0, 0, refreshControl.Width, 30));
                ToolTipService.Instance().SetToolTip(refreshControl, "", false, false);
            }
        }
		/// <summary>
		/// Zones are tested in a fixed order, so overlaps go to the first match: top corners
		/// (within 5 pixels of a side and above Y 20), the top edge (Y below 3), the caption (Y
		/// below 30), then bottom corners, side edges and the bottom edge. For a 200 by 100 panel,
		/// (2,10) is TopLeft, (100,2) is Top, (100,25) is Caption, (3,90) is BottomLeft, (198,50)
		/// is Right, (100,97) is Bottom and (100,50) is Nowhere.
		/// </summary>
		protected HitTestArea HitTestBorder(Point e) {
			if (e.X >= 0 && e.X < 5 && e.Y < 20) {
				return HitTestArea.TopLeft;
			}
			if (e.X >= Width - 5 && e.Y < 20) {
				return HitTestArea.TopRight;
			}
			if (e.Y < 3) {
				return HitTestArea.Top;
			}
			if (e.Y < 30) {
				return HitTestArea.Caption;
			}
            
            // Below the caption the left zones include X equal to 5, while the top-left test above
            // stops at X below 5.
            if (e.X >= 0 && e.X <= 5 && e.Y > Height - 20) {
                return HitTestArea.BottomLeft;
            }
            if (e.X >= 0 && e.X <= 5) {
				return HitTestArea.Left;
			}
			if (e.X >= Width - 5 && e.Y > Height - 20) {
				return HitTestArea.BottomRight;
			}
			if (e.X >= Width - 5) {
				return HitTestArea.Right;
			}
			if (e.Y >= Height - 5) {
				return HitTestArea.Bottom;
			}
			return HitTestArea.Nowhere;
		}
		/// <summary>
		/// Sends message 161 to this panel's handle, with the zone code as the first parameter and
		/// zero as the second. Events for buttons other than Left are dropped.
		/// </summary>
		protected void PostNonClientHit(MouseEventArgs e, HitTestArea code) {
			if (e.Button == MouseButtons.Left) {
				NativeMethods.SendMessage(Handle, 161, (IntPtr)(int)code, IntPtr.Zero);
			}
		}
		/// <summary>
		/// ORs class style bit 131072 into the window's CreateParams while linking is enabled and
		/// NativeMethods.IsShadowDisabled is false. CreateParams is read when the handle is
		/// created, so a later change to these conditions does not affect an existing window.
		/// </summary>
		protected override CreateParams CreateParams {
			get {
				CreateParams createParams = base.CreateParams;
				if (IsLinkingEnabled && !NativeMethods.IsShadowDisabled)
				{
					createParams.ClassStyle |= 131072;
				}
				return createParams;
			}
		}
		/// <summary>
		/// Converts the static instrumentCache, which holds the symbol stored for each link color,
		/// to and from a LinkingSymbolStoreXml element.
		/// </summary>
		public static XmlNode SavedLinkedSymbols {
			get {
				XmlElement xmlElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("LinkingSymbolStoreXml");
				// Each entry becomes a linkElement whose link attribute is the integer value of
				// the ButtonState key and whose value attribute is the serialized
				// InstrumentDescription.
				var enumerator = instrumentCache.Keys.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ButtonState color = enumerator.Current;
						XmlElement xmlElement2 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("linkElement");
						xmlElement2.SetAttribute("link", ((int)color).ToString());
						xmlElement2.SetAttribute("value", instrumentCache[color].Serialize());
						xmlElement.AppendChild(xmlElement2);
					}
				}
				finally
				{
					enumerator.Dispose();
				}
				return xmlElement;
			}
			set {
				try {
					// The cache is cleared before reading, so a restore replaces every color
					// instead of merging. If an exception occurs partway, the entries read so far
					// stay in the cache and the exception is only logged.
					instrumentCache.Clear();
					foreach (XmlNode xmlNode in value.ChildNodes) {
						// A node is skipped if it has no link attribute, has a missing or empty
						// value, or has a link that does not parse as an integer. For example,
						// link="3" stores the deserialized symbol under (ButtonState)3, because
						// any integer is cast as it is.
						if (xmlNode.Attributes["link"] != null) {
							string value2 = xmlNode.Attributes["value"]?.Value;
							if (!string.IsNullOrEmpty(value2)) {
								string value3 = xmlNode.Attributes["link"].Value;
								int num = 0;
								if (int.TryParse(value3, out num)) {
									instrumentCache[(ButtonState)num] = InstrumentDescription.Deserialize(value2);
								}
							}
						}
					}
				}
				catch (Exception exc) {
					Utils.LogException(exc);
                }
            }
        }
        /// <summary>
        /// Holds the account list most recently passed to PropagateAccountLinks, which is the only
        /// code that replaces it; the list reference is stored, not a copy.
        /// </summary>
        public static List<Account> LinkedAccounts {
            get {
                return accountList;
            }
            private set {
                accountList = value;
            }
        }
        /// <summary>
        /// Stores the list, passes it to the session's account selection, then calls
        /// AccountLinking_In on each account-linkable panel, except the sender, taken from every
        /// workspace plus MainFormBase.registeredItems.
        /// </summary>
        private static void PropagateAccountLinks(List<Account> accounts, ApplicationPanelBase app) {
            LinkedAccounts = accounts;
            var tmmData = global::Charting.UserSession.Current.GetAccountSelection();
            if (tmmData != null) {
                tmmData.SetLinkedAccounts(accounts);
            }
            var accesssssPanels = new List<ApplicationPanelBase>();

            foreach (var item in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
            {
                foreach (var item1 in item.Panels)
                {
                    accesssssPanels.Add(item1);
                }
            }

            accesssssPanels.AddRange(MainFormBase.registeredItems);

            for (int i = 0; i < accesssssPanels.Count; i++)
            {
                var item = accesssssPanels[i];
                // The receiver's isPropagatingAccounts flag is set for the call and then restored
                // to its earlier value, so that panel's AccountLinking_Out returns early instead
                // of starting another round. An exception from one panel is logged and does not
                // stop the others.
                bool temp = item.isPropagatingAccounts;
                if (item != app && item.isAccountLinkable)
                {
                    try
                    {
                        item.isPropagatingAccounts = true;
                        item.AccountLinking_In(accounts, app);
                    }
                    catch (Exception exc)
                    {
                        Utils.LogException(exc);
                    }
                    finally
                    {
                        item.isPropagatingAccounts = temp;
                    }
                }
            }
        }
        /// <summary>
        /// PropagateSymbolLinks sets this to the sending color while it delivers a symbol, so
        /// receiving panels can read which color triggered the update, and sets it back to None
        /// afterwards.
        /// </summary>
        public static ButtonState CurrentSymbolLinkColor {
			get {
				return defaultState;
			}
		}
		/// <summary>
		/// Stores the symbol as the color's current value in instrumentCache, then calls
		/// SymbolLinking_In on each workspace panel other than the sender whose linkColor is that
		/// color or All. Unlike the account path and IsColorLinkedElsewhere, this list takes in
		/// neither GridPanel children nor registered items.
		/// </summary>
		private static void PropagateSymbolLinks(InstrumentDescription symbolDescr, ButtonState color, ApplicationPanelBase app) {
            instrumentCache[color] = symbolDescr;
            defaultState = color;

            var accesssssPanels = new List<ApplicationPanelBase>();

            foreach (var item in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
            {
                foreach (var item1 in item.Panels)
                {
                    accesssssPanels.Add(item1);
                }
            }
            for (int i = 0; i < accesssssPanels.Count; i++)
            {
                var item = accesssssPanels[i];
                if (item != app)
                {
                    if (item.linkColor == color || item.linkColor == ButtonState.All)
                    {
                        try
                        {
                            // The flag makes the receiver's SymbolLinking_Out return early instead
                            // of sending the same symbol out again.
                            item.isPropagatingSymbols = true;
                            item.SymbolLinking_In(symbolDescr, null);
                        }
                        catch (Exception exc)
                        {
                            Utils.LogException(exc);
                        }
                        finally
                        {
                            item.isPropagatingSymbols = false;
                        }
                    }
                }
            }

            defaultState = ButtonState.None;
        }
        public bool IsLinkingActive {
            get {
                return isLinkingActive;
            }
            set {
                isLinkingActive = value;
			}
		}
		/// <summary>
		/// The header link control is refreshed in both cases. An empty list turns account linking
		/// off instead of being passed on. accounts must not be null, since Count is read directly.
		/// </summary>
		public virtual void ApplyAccountLinking(List<Account> accounts) {
            if (HeaderBar != null && HeaderBar.LinkControl != null)
            {
                HeaderBar.LinkControl.Refresh();
            }

            if (accounts.Count == 0)
            {
                DisableAccountLinking();
                return;
            }

            AccountLinking_In(accounts);
		}
		/// <summary>
		/// Assigns the panel's link color and syncs its symbol with that color group; None turns
		/// symbol linking off. If the color already has a cached symbol and another panel also uses
		/// the color, this panel takes that symbol. Otherwise this panel's own symbol, when it has
		/// one, becomes the cached value for the color. For example, choosing Red while another
		/// panel is Red loads the cached Red symbol here, while the first Red panel stores its own
		/// symbol for Red.
		/// </summary>
		public void SetLinkColor(ButtonState color) {
            linkColor = color;
            if (HeaderBar != null && HeaderBar.LinkControl != null)
            {
                HeaderBar.LinkControl.Refresh();
            }

			if (color == ButtonState.None)
			{
				DisableSymbolLinking();
				return;
			}
            if (instrumentCache.ContainsKey(color) && IsColorLinkedElsewhere(this, color))
            {
                SymbolLinking_In(instrumentCache[color], null);
                return;
            }
            SymbolInfo instrumentDescription = GetLinkingSymbol();
			if(instrumentDescription != null && instrumentDescription.InstrumentDescription != null)
            {
                instrumentCache[color] = instrumentDescription.InstrumentDescription;
            }
        }
        /// <summary>
        /// Collects panels from every workspace, including GridPanel children, and reports whether
        /// any panel other than this one (compared by reference) uses the color.
        /// </summary>
        private static bool IsColorLinkedElsewhere(ApplicationPanelBase panel, ButtonState color) {
            var accesssssPanels = new List<ApplicationPanelBase>();

			foreach (var item in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
            {
                foreach (var item1 in item.Panels)
                {
                    accesssssPanels.Add(item1);
                    if (item1 is GridPanel)
                    {
                        accesssssPanels.AddRange(((GridPanel)item1).ChildPanels);
                    }
                }
			}

            foreach (var item in accesssssPanels)
            {
                if (panel != item && item.linkColor == color)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// The position filter is removed only when one is applied.
        /// </summary>
        public virtual void DisableAccountLinking() {
            if (PositionStore != null && PositionStore.HasFilter)
            {
                PositionStore.ApplyFilter(null, false, true);
            }
        }
        public virtual void DisableSymbolLinking() {
        }
        /// <summary>
        /// These base hooks return null or do nothing, and panels that support linking override
        /// them; the tooltip code treats a null account list or symbol as not linked.
        /// </summary>
        public virtual List<Account> GetLinkingAccount() {
            return null;
        }
        public virtual SymbolInfo GetLinkingSymbol() {
            return null;
        }
        public virtual string GetHeaderTooltip() {
            return PanelHeader;
        }
		public virtual void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null) {
		}
		public virtual void SymbolLinking_In(InstrumentDescription symbol, ApplicationPanelBase app = null) {
        }
        /// <summary>
        /// Clears any existing filter on the column, then builds one Equal condition per account
        /// that matches AccountLogin. Returns null for the all-accounts lookup selection, meaning
        /// no filter, while an empty account list gives an empty non-null list, so callers must
        /// handle both cases.
        /// </summary>
        protected List<Condition2> BuildAccountFilters(List<Account> accounts,int columnIndex) {
            PositionStore?.ClearColumnFilter(columnIndex,true);
            var filterConditions = new List<Condition2>();
            if (Account.IsAllLookupAccount(accounts))
            {
                filterConditions = null;
            }
            else
            {
                for (int i = 0; i < accounts.Count; i++)
                {
                    filterConditions.Add(new ColumnCondition(columnIndex,ConditionOperator.Equal, accounts[i].AccountLogin) { sortingOperatorTooltip = "panel.filters.accountlinkingIn" });
                }
            }
            return filterConditions;
        }

        /// <summary>
        /// Sends this panel's account choice to other panels after it decides the primary account
        /// and drops excluded accounts. The accounts list is changed in place, so the caller's list
        /// may be emptied or shortened.
        /// </summary>
        public virtual void AccountLinking_Out(List<Account> accounts)
        {
            // This flag is set while the panel is receiving a propagation, which stops a received
            // change from being sent back out.
            if (isPropagatingAccounts)
            {
                return;
            }
            // When AccountDetailsPanel.IsAccountLinking is off, the session's linked list is
            // emptied and nothing is propagated.
            if (!AccountDetailsPanel.IsAccountLinking)
            {
                var tmmData = global::Charting.UserSession.Current.GetAccountSelection();
                if (tmmData != null)
                {
                    tmmData.GetLinkedAccounts().Clear();
                }
                return;
            }

            // When Utils.IsTestLic is set, the global flag is switched off and the list is
            // replaced by the all-accounts lookup items, so later calls take the early return
            // above.
            if (Utils.IsTestLic)
            {
                AccountDetailsPanel.IsAccountLinking = false;
                accounts = AccountLookup2.AllAccountItem.ToList();
            }

            // The all-accounts selection maps to the current user's account, or null if there is
            // no user; otherwise the first account is primary, or null for an empty list. In
            // multi-account mode with more than one account, there is no primary.
            var primaryAccount = Account.IsAllLookupAccount(accounts) ? global::Charting.UserSession.Current.GetCurrentUser()?.Account : accounts.FirstOrDefault();
            
            if (ActionGate.IsMultiAccountMode() && accounts.Count > 1){
                primaryAccount = null;
            }

            global::Charting.UserSession.Current.GetAccountSelection().SetPrimaryAccount(primaryAccount);

            // Without a primary account, the list is emptied, so other panels receive an empty
            // list.
            if(primaryAccount == null)
            {
                accounts.Clear();
            }
            else
            {
                // Indexes of excluded accounts are collected first and then removed from highest
                // to lowest, so earlier removals do not shift later indexes; with matches at 1 and
                // 3, index 3 is removed before index 1.
                var removedAccounts = new List<int>();
                var accounts2 = global::Charting.UserSession.Current.GetExcludedAccounts();
                for (int i = 0; i < accounts.Count; i++)
                {
                    if (accounts2.ContainsValue(accounts[i]))
                    {
                        removedAccounts.Add(i);
                    }
                }

                for (int j = removedAccounts.Count - 1; j >= 0; j--)
                {
                    accounts.RemoveAt(removedAccounts[j]);
                }
            }
            
            ApplicationPanelBase.PropagateAccountLinks(accounts, this);
        }
		/// <summary>
		/// Sends a symbol change from this panel to its color group. It does nothing while the
		/// panel is receiving a propagation, while a layout is loading, or when the panel has no
		/// link color. A null symbol goes to ProcessSymbolLinkingOutError instead.
		/// </summary>
		public virtual void SymbolLinking_Out(InstrumentDescription symbol) {
            if (isPropagatingSymbols)
            {
                return;
            }

            if (TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutLoading)
            {
                return;
            }

            if (linkColor != ButtonState.None)
            {
                if (symbol != null)
                {
                    PropagateSymbolLinks(symbol, linkColor, this);
                }
                else
                {
                    ProcessSymbolLinkingOutError();
                }
            }
		}
		protected virtual void ProcessSymbolLinkingOutError() {
		}
		/// <summary>
		/// Sets each item's image from the ButtonState in its Tag, and any other tag value, such as
		/// None, gets the default image. Any exception, for example from a Tag that does not unbox
		/// to ButtonState, is swallowed and leaves the later items unchanged.
		/// </summary>
		private static void ApplyLinkMenuImages(ChartActionToolStrip linkingMenu) {
            if (linkingMenu == null)
	        {
	            return;
	        }
	        try
	        {
	            foreach (ToolStripItem toolStripItem in linkingMenu.Items)
	            {
	                switch ((ButtonState)toolStripItem.Tag)
	                {
	                    case ButtonState.Blue:
	                        toolStripItem.Image = blueLinkImage;
	                        break;
	                    case ButtonState.Green:
	                        toolStripItem.Image = greenLinkImage;
	                        break;
	                    case ButtonState.Orange:
	                        toolStripItem.Image = orangeLinkImage;
	                        break;
	                    case ButtonState.Purple:
	                        toolStripItem.Image = purpleLinkImage;
	                        break;
	                    case ButtonState.Red:
	                        toolStripItem.Image = redLinkImage;
	                        break;
	                    case ButtonState.Yellow:
	                        toolStripItem.Image = yellowLinkImage;
	                        break;
	                    default:
	                        toolStripItem.Image = defaultLinkImage;
	                        break;
	                }
	            }
	        }
	        catch
	        {
	        }
        }

		/// <summary>
		/// Builds the single static linking menu: None first, then Yellow, Red, Green, Orange, Blue
		/// and Purple. Each item keeps its ButtonState in Tag for LinkMenuItem_Click and is also
		/// stored in a static field. The app argument is only checked for null, because the target
		/// panel is attached in ShowLinkingMenu.
		/// </summary>
		internal static void CreateLinkingMenu(ApplicationPanelBase app) {
            if (app == null)
	        {
	            return;
	        }

            activeMenu = new ChartActionToolStrip();
            activeMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            // Opening and Closed share one handler.
            activeMenu.Opening += new CancelEventHandler(OnMenuDropDownChanged);
            activeMenu.Closed += new ToolStripDropDownClosedEventHandler(OnMenuDropDownChanged);
            ChartActionToolStrip linkingMenu = activeMenu;
            ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("ribbon.linking.linkEmpty"));
	        toolStripMenuItem.Click += new EventHandler(LinkMenuItem_Click);
	        toolStripMenuItem.Tag = ButtonState.None;
	        toolStripMenuItem.Image = emptyLinkImage;
			linkEmptyMenuItem = toolStripMenuItem;
	        // ImageScaling None keeps the link images at their own pixel size.
	        toolStripMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            linkingMenu.Items.Add(toolStripMenuItem);
	        toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("ribbon.linking.linkYellow"));
	        toolStripMenuItem.Click += new EventHandler(LinkMenuItem_Click);
	        toolStripMenuItem.Tag = ButtonState.Yellow;
	        toolStripMenuItem.Image = yellowLinkImage;
	        toolStripMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            linkYellowMenuItem = toolStripMenuItem;
            linkingMenu.Items.Add(toolStripMenuItem);
	        toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("ribbon.linking.linkRed"));
	        toolStripMenuItem.Click += new EventHandler(LinkMenuItem_Click);
	        toolStripMenuItem.Tag = ButtonState.Red;
	        toolStripMenuItem.Image = redLinkImage;
	        toolStripMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            linkRedMenuItem = toolStripMenuItem;
            linkingMenu.Items.Add(toolStripMenuItem);
	        toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("ribbon.linking.linkGreen"));
	        toolStripMenuItem.Click += new EventHandler(LinkMenuItem_Click);
	        toolStripMenuItem.Tag = ButtonState.Green;
	        toolStripMenuItem.Image = greenLinkImage;
	        toolStripMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            linkGreenMenuItem = toolStripMenuItem;
            linkingMenu.Items.Add(toolStripMenuItem);
	        toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("ribbon.linking.linkOrange"));
	        toolStripMenuItem.Click += new EventHandler(LinkMenuItem_Click);
	        toolStripMenuItem.Tag = ButtonState.Orange;
	        toolStripMenuItem.Image = orangeLinkImage;
	        toolStripMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            linkOrangeMenuItem = toolStripMenuItem;
            linkingMenu.Items.Add(toolStripMenuItem);
	        toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("ribbon.linking.linkBlue"));
	        toolStripMenuItem.Click += new EventHandler(LinkMenuItem_Click);
	        toolStripMenuItem.Tag = ButtonState.Blue;
	        toolStripMenuItem.Image = blueLinkImage;
	        toolStripMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            linkBlueMenuItem = toolStripMenuItem;
            linkingMenu.Items.Add(toolStripMenuItem);
	        toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("ribbon.linking.linkPurple"));
	        toolStripMenuItem.Click += new EventHandler(LinkMenuItem_Click);
	        toolStripMenuItem.Tag = ButtonState.Purple;
	        toolStripMenuItem.Image = purpleLinkImage;
	        toolStripMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            linkPurpleMenuItem = toolStripMenuItem;
            linkingMenu.Items.Add(toolStripMenuItem);
        }
        /// <summary>
        /// The parent menu's Tag holds the panel it was shown for, set by ShowLinkingMenu. The
        /// click applies the item's color to that panel and repaints its 30-pixel header strip
        /// right away.
        /// </summary>
        private static void LinkMenuItem_Click(object sender, EventArgs e)
	    {
	        ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
	        if (toolStripMenuItem != null && toolStripMenuItem.Tag != null)
	        {
	            ApplicationPanelBase @object = (ApplicationPanelBase)toolStripMenuItem.GetCurrentParent().Tag;
	            ButtonState color = (ButtonState)toolStripMenuItem.Tag;
	            @object.SetLinkColor(color);
	            @object.Invalidate(new Rectangle(0, 0, @object.Width, 30));
	            @object.Refresh();
            }
        }

		/// <summary>
		/// The menu is created on first use and reused after that, and retagging it with app on
		/// every call lets one menu serve every panel. It is placed at the link-text header button,
		/// then its position is adjusted by AdvancedComboBox.CorrectPopupLocation.
		/// </summary>
		internal static void ShowLinkingMenu(ApplicationPanelBase app) {
            if (activeMenu == null)
	        {
	            CreateLinkingMenu(app);
            }

            activeMenu.Tag = app;
            Rectangle bounds = activeMenu.Bounds;
	        bounds.Location = ApplicationPanelBase.GetMenuLocation(app, HeaderButton.HitIAccountLinkText);
	        activeMenu.Show(AdvancedComboBox.CorrectPopupLocation(null, bounds, false));
        }
    }
}
