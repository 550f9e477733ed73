/*
 * Builds the shared scalper panel: a one-row top toolbar holding a symbol lookup, an account
 * lookup and the auto-center and mouse-trading toggle buttons, plus a view content object that
 * receives the chosen account, instrument, theme, texts and modifier keys. jbInit must run first,
 * since the constructor creates only the toolbar panel and most members null-check the controls it
 * adds. Symbol and account changes flow outward through the linking methods, and linked values
 * flow back in. Saved account and symbol values come back through callBack into the fields xfu and
 * xfv; PopulateAccounts and UpdateSymbolLookupAsync read each of them once and then clear it.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

using LorbeVik.Cache.Instruments;

using Core2;

using Resources;

using Instruments2;

using Controls2;

using OrderEntry2;
using ApplicationHost = Charting.UserSession;
using ButtonPanel = Positions.ButtonPanel;
using NAMB = Trading.Orders.PortfolioInstrument;

namespace App.Panels
{
	using InstrumentCache = App.DataSource.InstrumentCache;
	internal abstract partial class ScalperPanelBase : ApplicationPanelBase
	{
		/// <summary>
		/// Null until jbInit has created the symbol lookup; after that, whatever that lookup has
		/// selected.
		/// </summary>
		private global::Trading.Orders.IInstrument CurrentInstrument
		{
			get
			{
				AccountLookup.AdvancedSymbolLookup symbolLookup = this.xfs;
				if (symbolLookup == null)
				{
					return null;
				}
				return symbolLookup.SelectedInstrument;
			}
		}

		/// <summary>
		/// The toggle state lives on the view content's IsActive flag, not on this panel; without
		/// content, reads return false and writes are dropped.
		/// </summary>
		private bool AutoCenter
		{
			get
			{
				return this.ViewPanelContent?.IsActive ?? false;
			}
			set
			{
				if (this.ViewPanelContent == null)
				{
					return;
				}
				this.ViewPanelContent.IsActive = value;
			}
		}

		/// <summary>
		/// Same pattern as AutoCenter, backed by the content's HoverEnabled flag.
		/// </summary>
		private bool MouseTrading
		{
			get
			{
				return this.ViewPanelContent?.HoverEnabled ?? false;
			}
			set
			{
				if (this.ViewPanelContent == null)
				{
					return;
				}
				this.ViewPanelContent.HoverEnabled = value;
			}
		}

		protected virtual int RightButtonsWidth
		{
			get
			{
				return 110;
			}
		}

		/// <summary>
		/// Runs once per type, so the theme handler is registered once however many panels are
		/// opened.
		/// </summary>
		static ScalperPanelBase()
		{
			ThemeManager.Instance.AddThemeChangedHandler(new AppHost.ThemeChangedHandler(ApplicationPanelBase.LoadThemeResources), true);
		}

		public ScalperPanelBase(global::Charting.AppContext app) : base(app)
		{
			this.xfr = new ButtonPanel();
			this.zcg = true;
			this.zch = true;
			this.zdk = true;
		}

		public override void jbInit()
		{
			this.xfr.Dock = DockStyle.Top;
			this.xfr.Padding = new Padding(this.xfr.Padding.Left, this.xfr.Padding.Top, 2, this.xfr.Padding.Right);
			this.xfr.Rows = 1;
			this.xfr.Height = 26;
			// The lookup is limited to the instrument types its own data provider reports, and its
			// SymbolChanged event drives OnSymbolChanged.
			this.xfs = new AccountLookup.AdvancedSymbolLookup(null, (TradeHistory.SubscriptionFlags)33, this);
			this.xfs.SetInstrumentTypeFilter(this.xfs.DataProvider.InstrumentTypeMask);
			this.xfs.Size = new Size(200, 25);
			ButtonPanel.SetToolbarPanelAlignment(this.xfs, AutoHideToolstripPanelAlignment.Left);
			this.xfs.SymbolChanged += this.OnSymbolChanged;
			this.xfr.Buttons.Add(this.xfs);
			this.xft = new AccountLookup.AccountLookup2();
			this.xft.Size = new Size(200, 25);
			ButtonPanel.SetToolbarPanelAlignment(this.xft, AutoHideToolstripPanelAlignment.Left);
			this.xft.SelectedItemsChanged += this.OnAccountsChanged;
			// Starts disabled; PopulateAccounts enables it once the list holds more than one
			// account.
			this.xft.ShowEnabled = false;
			this.xfr.Buttons.Add(this.xft);
			// Subclass buttons are added after the two lookups; the base version supplies the
			// auto-center and mouse-trading buttons.
			foreach (Control value in this.GetTopPanelButtons())
			{
				this.xfr.Buttons.Add(value);
			}
			base.Controls.Add(this.xfr);
			// WinForms docks children from the back of the z-order first, so sending the toolbar
			// back keeps it on the topmost edge above other docked controls.
			this.xfr.SendToBack();
			// The header shows the panel's symbol and account, as the depth panel's does.
			this.HeaderButtons = HeaderButtonFlags.SymbolAndAccount;
			this.PopulateContextMenu();
			this.DragEnter += new DragEventHandler(this.OnPanelDragEnter);
			this.DragDrop += new DragEventHandler(this.OnPanelDragDrop);
		}

		public override void populate()
		{
			// zcb is true only while base population and account loading run.
			this.zcb = true;
			base.populate();
			if (this.xft != null)
			{
				this.PopulateAccounts();
			}
			this.zcb = false;
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			this.ViewPanelContent?.ThemeChanged();
			AccountLookup.AccountLookup2 accountLookup = this.xft;
			if (accountLookup != null)
			{
				accountLookup.ThemeChanged();
			}
			AccountLookup.AdvancedSymbolLookup symbolLookup = this.xfs;
			if (symbolLookup != null)
			{
				symbolLookup.LoadThemeResources();
			}
			Theme theme = AppContext2.Instance.ThemeColors;
			if (this.xfw != null)
			{
				AdvancedButton advancedButton = this.xfw;
				// Rebuilt on each theme change so the button picks up the new theme's bitmaps.
				AdvancedControls.ButtonStyleMap autoCenterStyle = AdvancedControls.ButtonStyleMap.CreateFromStyle(AdvancedButtonStyle.ToolBar);
				Bitmap bitmap = theme.GetBitmap("p_visual_trading.scalper_autoscale_toggle_16x16.png", false);
				Bitmap bitmap2 = theme.GetBitmap("p_visual_trading.scalper_autoscale_default_16x16.png", false);
				Bitmap bitmap3 = theme.GetBitmap("p_visual_trading.scalper_autoscale_hover_16x16.png", false);
				Bitmap bitmap4 = theme.GetBitmap("p_visual_trading.scalper_autoscale_disabled_16x16.png", false);
				autoCenterStyle.SetRegularImages(bitmap2, bitmap3, bitmap2, bitmap4);
				// The toggle image fills the first three checked slots, so a checked button
				// changes look only when disabled.
				autoCenterStyle.SetCheckedImages(bitmap, bitmap, bitmap, bitmap4);
				advancedButton.ApplyStyles(autoCenterStyle);
				this.xfw.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.autocenter_regular.png", false), theme.GetBitmap("b_toolbar.toolStripMenuIcons.autocenter_hover.png", false));
			}
			if (this.xfx != null)
			{
				Bitmap bitmap5 = theme.GetBitmap("p_visual_trading.mouse_trading_button_default.png", false);
				Bitmap bitmap6 = theme.GetBitmap("p_visual_trading.mouse_trading_button_checked.png", false);
				Bitmap bitmap7 = theme.GetBitmap("p_visual_trading.mouse_trading_button_hover.png", false);
				Bitmap bitmap8 = theme.GetBitmap("p_visual_trading.mouse_trading_button_disabled.png", false);
				Bitmap bitmap9 = theme.GetBitmap("p_visual_trading.mouse_trading_button_checked_disabled.png", false);
				AdvancedControls.ButtonStyleMap mouseTradingStyle = AdvancedControls.ButtonStyleMap.CreateFromStyle(AdvancedButtonStyle.ToolBar);
				mouseTradingStyle.SetRegularImages(bitmap5, bitmap7, bitmap5, bitmap8);
				mouseTradingStyle.SetCheckedImages(bitmap6, bitmap6, bitmap6, bitmap9);
				this.xfx.ApplyStyles(mouseTradingStyle);
				this.xfx.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_regular.png", false), theme.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_hover.png", false));
			}
			// Reapplies checked state and repaints after the styles were replaced.
			this.SetCheckedButtons();
		}

		public override void Localize()
		{
			base.Localize();
			Forms2.ToolTipService.Instance().SetToolTip(this.xft, global::Charting.Localization2.Translate("Scalper.usersLookup.tooltip"), false, false);
			Forms2.ToolTipService.Instance().SetToolTip(this.xfw, global::Charting.Localization2.Translate("Scalper.autoCenterButton.tooltip"), false, false);
			Forms2.ToolTipService.Instance().SetToolTip(this.xfx, global::Charting.Localization2.Translate("Scalper.mouseTradingButton.tooltip"), false, false);
			AccountLookup.AdvancedSymbolLookup symbolLookup = this.xfs;
			if (symbolLookup != null)
			{
				symbolLookup.Localize();
			}
			this.ViewPanelContent?.Localize();
			AccountLookup.AccountLookup2 accountLookup = this.xft;
			if (accountLookup != null)
			{
				accountLookup.Localize();
			}
		}

		public override void destroy()
		{
			base.destroy();
			// Removal with a fresh delegate works because C# delegates compare equal by target and
			// method.
			this.DragEnter -= new DragEventHandler(this.OnPanelDragEnter);
			this.DragDrop -= new DragEventHandler(this.OnPanelDragDrop);
			this.ViewPanelContent?.Dispose();
		}

		public override void OnModifierKeyPressed(Keys key, bool isKeyDown)
		{
			base.OnModifierKeyPressed(key, isKeyDown);
			this.ViewPanelContent?.OnModifierKeyChanged(key, isKeyDown);
		}

		public override void preparePopup()
		{
			base.preparePopup();
			// The popup item is synced from the live state each time the menu opens, not kept in
			// step by the toggle.
			this.autoCenterPopup.Checked = this.AutoCenter;
		}

		public override void SymbolLinking_In(InstrumentDescription newName, ApplicationPanelBase app = null)
		{
			base.SymbolLinking_In(newName, app);
			global::Trading.Orders.IInstrument gaib = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(newName);
			// Selection is requested only when the linked name resolves in the cache and differs
			// from the current pick, so an unknown or identical symbol leaves the lookup
			// untouched.
			if (gaib != null && this.xfs.SelectedInstrument != gaib)
			{
				this.xfs.SelectInstrumentInternalAsync(gaib, false);
			}
		}

		public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
		{
			base.AccountLinking_In(accounts, app);
			// A link carrying the all-accounts choice is ignored, keeping this panel's own
			// selection.
			if (Account.IsAllLookupAccount(accounts))
			{
				return;
			}
			AccountLookup.AccountLookup2 accountLookup = this.xft;
			if (accountLookup != null && !Account.IsEqualLists(accountLookup.SelectedItems, accounts))
			{
				this.xft.SelectedItems = accounts;
				Account firstAccount = Account.GetFirstAccount(accounts);
				// Remembers the first linked login so the next PopulateAccounts reselects it.
				this.xfu = ((firstAccount != null) ? firstAccount.AccountLogin : null);
			}
		}

		public override List<Account> GetLinkingAccount()
		{
			// Only the single SelectedItem is linked out, as a one-element list, or null when
			// nothing is selected.
			return (this.xft?.SelectedItem as Account)?.ToList();
		}

		public override global::Trading.Orders.IInstrument GetLinkingSymbol()
		{
			AccountLookup.AdvancedSymbolLookup symbolLookup = this.xfs;
			if (symbolLookup == null)
			{
				return null;
			}
			return symbolLookup.SelectedInstrument;
		}

		public override global::Trading.Orders.IInstrument getInstrument()
		{
			return this.CurrentInstrument;
		}

		public override void UpdateTotal()
		{
			base.UpdateTotal();
			// Mouse trading is allowed only outside demo mode, when the selected account's rules
			// permit FUNCTION_TRADING (a missing data cache counts as denied), and when the
			// instrument is not a NAMB. With no account selected only the demo and instrument
			// checks apply. Example: live mode, rule allowed, NAMB instrument gives false.
			bool flag = !Utils.IsDemoMode;
			Account account = this.xft.SelectedItem as Account;
			if (account != null)
			{
				flag &= (account.FDataCache?.Rules.IsAllowed("FUNCTION_TRADING", account) ?? false);
			}
			if (flag && this.CurrentInstrument != null && this.CurrentInstrument is NAMB)
			{
				flag = false;
			}
			// Button state and repaint change only when the result differs from the current state.
			if (this.xfx.Enabled != flag)
			{
				this.xfx.Enabled = flag;
				this.SetCheckedButtons();
			}
		}

		protected virtual void PopulateContextMenu()
		{
		}

		private void PopulateAccounts()
		{
			if (this.xft == null)
			{
				return;
			}
			// Login choice: the first selected account, replaced by a pending restored login in
			// xfu (consumed here), else the session's current login. Example: selected "A", xfu
			// "B" picks "B" and clears xfu.
			Account firstAccount = Account.GetFirstAccount(this.xft.SelectedItems);
			string text;
			if (firstAccount == null)
			{
				text = null;
			}
			else
			{
				string accountLogin = firstAccount.AccountLogin;
				text = ((accountLogin != null) ? accountLogin : null);
			}
			string text2 = text;
			if (!string.IsNullOrEmpty(this.xfu))
			{
				text2 = this.xfu;
				this.xfu = null;
			}
			if (string.IsNullOrEmpty(text2) && !string.IsNullOrEmpty(Utils.CurrentAccountLogin))
			{
				text2 = Utils.CurrentAccountLogin;
			}
			ApplicationHost host = global::Charting.UserSession.Current;
			List<Account> list = host.GetAccountCache().GetFilteredAccounts(false, true, false);
			Account account = host.GetAccountCache().GetByAccountLogin(text2);
			this.xft.AddItems(list, true, account, true);
			// A single account leaves nothing to choose, so the selector stays disabled.
			this.xft.ShowEnabled = (this.xft.Items.Count > 1);
		}

		/// <summary>
		/// Resolves a pending restored symbol once, clearing xfv after the await; with none pending
		/// the lookup is reset with null.
		/// </summary>
		private async Task UpdateSymbolLookupAsync()
		{
			if (this.xfs == null)
			{
				return;
			}
			global::Trading.Orders.IInstrument gaib = null;
			if (this.xfv != null)
			{
				gaib = await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(this.xfv);
				this.xfv = null;
			}
			this.xfs.ResetLookup(gaib, false);
		}

		private void OnAccountsChanged(List<Account> s)
		{
			Account firstAccount = Account.GetFirstAccount(this.xft.SelectedItems);
			if (this.ViewPanelContent != null)
			{
				// Only the first of the selected accounts reaches the view content.
				this.ViewPanelContent.Account = firstAccount;
			}
			// Started without awaiting, so outgoing account linking below runs before the symbol
			// reset finishes.
			this.UpdateSymbolLookupAsync();
			if (firstAccount != null)
			{
				this.AccountLinking_Out(firstAccount.ToList());
			}
		}

		private void OnSymbolChanged(object sender)
		{
			global::Trading.Orders.IInstrument instrument = this.xfs.SelectedInstrument;
			if (this.ViewPanelContent != null)
			{
				// A null selection is still passed on, clearing the content's instrument, while
				// linking out happens only for a real instrument.
				this.ViewPanelContent.Instrument = instrument;
			}
			if (instrument != null)
			{
				this.SymbolLinking_Out((instrument != null) ? instrument.InstrumentDescription : null);
			}
			// The panel name is refreshed on every symbol change, including a cleared one.
			this.UpdatePanelName();
		}

		/// <summary>
		/// Stores the buttons in xfw and xfx; an override that skips base leaves them null, which
		/// ThemeChanged and SetCheckedButtons guard against.
		/// </summary>
		protected virtual List<Control> GetTopPanelButtons()
		{
			List<Control> list = new List<Control>();
			this.xfw = new AdvancedButton();
			this.xfw.Style = AdvancedButtonStyle.ToolBar;
			this.xfw.Size = new Size(25, 25);
			this.xfw.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
			this.xfw.ImageAlign = ContentAlignment.MiddleCenter;
			this.xfw.Click += this.OnAutoCenterClicked;
			ButtonPanel.SetToolbarPanelAlignment(this.xfw, AutoHideToolstripPanelAlignment.Right);
			list.Add(this.xfw);
			this.xfx = new AdvancedButton();
			this.xfx.Style = AdvancedButtonStyle.ToolBar;
			this.xfx.Size = new Size(25, 25);
			this.xfx.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
			this.xfx.ImageAlign = ContentAlignment.MiddleCenter;
			this.xfx.Click += this.OnMouseTradingClicked;
			ButtonPanel.SetToolbarPanelAlignment(this.xfx, AutoHideToolstripPanelAlignment.Right);
			list.Add(this.xfx);
			return list;
		}

		protected void OnAutoCenterClicked(object sender, EventArgs e)
		{
			this.AutoCenter = !this.AutoCenter;
			this.SetCheckedButtons();
		}

		private void OnMouseTradingClicked(object sender, EventArgs e)
		{
			this.MouseTrading = !this.MouseTrading;
			this.SetCheckedButtons();
		}

		protected virtual void SetCheckedButtons()
		{
			// Only xfx is checked; the code assumes xfw and the view content exist whenever xfx
			// does.
			if (this.xfx == null)
			{
				return;
			}
			this.xfx.Checked = this.MouseTrading;
			this.xfw.Checked = this.AutoCenter;
			this.xfx.Refresh();
			this.xfw.Refresh();
			// Asks the content to redraw with the new toggle states.
			this.ViewPanelContent.MarkDirty();
		}

		private void OnPanelDragEnter(object sender, DragEventArgs e)
		{
			// Drag-enter handling is left to AccessControl when an instance exists; otherwise the
			// drag gets no effect set here.
			if (AccessControl.Instance != null)
			{
				AccessControl.Instance.HandleDragEnter(this, e);
			}
		}

		private void OnPanelDragDrop(object sender, DragEventArgs e)
		{
			// A single dropped string is wrapped in a one-element array so list1_DropOperation
			// always receives an array; a string payload is checked before an object array.
			if (e.Data.GetDataPresent(typeof(string)))
			{
				object data = e.Data.GetData(typeof(string));
				if (data != null)
				{
					object[] dropInstruments = new object[]
					{
						data
					};
					this.list1_DropOperation(dropInstruments);
					return;
				}
			}
			else if (e.Data.GetDataPresent(typeof(object[])))
			{
				object[] dropInstruments2 = (object[])e.Data.GetData(typeof(object[]));
				if (dropInstruments2 != null)
				{
					this.list1_DropOperation(dropInstruments2);
				}
			}
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				foreach (PropertyItem item in properties)
				{
					// Base appearance settings are regrouped under the translated base-settings
					// separator, whose name carries a "#1#" prefix.
					if (item.Group == "property.appearance")
					{
						item.ParentGroup = "#1#" + global::Charting.Localization2.Translate("property.SeparatorGroup.BaseSettings");
					}
				}
				// Account login and serialized symbol are saved as hidden items so callBack can
				// restore them; content settings follow.
				PropertyItem propertyItem = new PropertyItem("account", (this.xft?.SelectedItem as Account)?.AccountLogin, 3, "property.hidden");
				properties.Add(propertyItem);
				propertyItem = new PropertyItem("symbol", CachedInstrument.SerializeInstrument(this.CurrentInstrument), 3, "property.hidden");
				properties.Add(propertyItem);
				if (this.ViewPanelContent != null)
				{
					properties.AddRange(this.ViewPanelContent.Properties);
				}
				return properties;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			// Restored values are only stashed here; PopulateAccounts and UpdateSymbolLookupAsync
			// apply them later and clear them.
			PropertyItem item = PropertyItem.Find(properties, "account");
			if (item != null)
			{
				this.xfu = item.Value?.ToString();
			}
			item = PropertyItem.Find(properties, "symbol");
			if (item != null)
			{
				this.xfv = CachedInstrument.DeserializeInstrument(item.Value.ToString());
			}
			this.ViewPanelContent?.callBack(properties);
			// Content settings may change IsActive or HoverEnabled, so button checks are resynced
			// afterward.
			this.SetCheckedButtons();
		}
	}
}
