/*
 * Builds a trading panel around a scalper control, topped by a toolstrip with a symbol lookup, an
 * account lookup and two toggle buttons for auto-centering and mouse trading. Choosing a symbol or
 * account in the lookups passes it to scalperControl and sends it out through panel linking.
 * Incoming links select the matching instrument or account in the lookups. Saved account and
 * symbol values are restored as pending values, which are applied later when accounts are
 * populated and an account is selected. Toggle state lives in scalperControl, and
 * SetCheckedButtons copies it onto the buttons' checked state and images after each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Commons.Localization;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Trade.Controls.Globalization;
using Trade.Logic;
using Trade.Logic.Cahe.Instruments;
using Panels;
using Trade.Controls.TableR;
using Trade.Controls.Table;

namespace Panels
{
	public abstract partial class ScalperPanelBase : ApplicationPanel
	{
		/// <summary>
		/// Null until jbInit creates the symbol lookup, and null while nothing is selected.
		/// </summary>
		private Calendar.Instrument2 Instrument => symbolLookup?.SelectedInstrument;

		/// <summary>
		/// State is held only by scalperControl: without it, a set is ignored and a get returns
		/// false.
		/// </summary>
		private bool AutoCenter
		{
			set
			{
				if (scalperControl == null)
				{
					return;
				}
				scalperControl.AutoCenter = value;
			}
			get
			{
				return scalperControl?.AutoCenter ?? false;
			}
		}

		/// <summary>
		/// Same pattern as AutoCenter: the flag lives on scalperControl and reads as false when
		/// there is none.
		/// </summary>
		private bool MouseTrading
		{
			set
			{
				if (scalperControl != null)
				{
					scalperControl.MouseTrading = value;
				}
			}
			get
			{
				return scalperControl?.MouseTrading ?? false;
			}
		}

		protected virtual int RightButtonsWidth => 110;

		/// <summary>
		/// Images are static and shared by every panel instance; the registered handler runs
		/// LoadImages again whenever the theme changes.
		/// </summary>
		static ScalperPanelBase()
		{
			LoadImages();
			AppContext2.ThemeManager.Current2().AddThemeChangedHandler(new AppContext2.ThemeChangedHandler(LoadImages), true);
		}
		/// <summary>
		/// Only the toolstrip exists after construction; the lookups and buttons are created in
		/// jbInit.
		/// </summary>
		public ScalperPanelBase(AppContext2.AppContext app)
			: base(app)
		{
			topToolstrip = new OrderEntry.AutoHideToolstrip();
			supportsSymbolLinking = true;
			supportsAccountLinking = true;
			supportsDragDrop = true;
		}

		public override void jbInit()
		{
			topToolstrip.Dock = System.Windows.Forms.DockStyle.Top;
			// Right padding takes the left value, so both sides match; bottom padding is fixed at
			// 2.
			topToolstrip.Padding = new System.Windows.Forms.Padding(topToolstrip.Padding.Left, topToolstrip.Padding.Top, topToolstrip.Padding.Left, 2);
			topToolstrip.LineCount = 1;
			topToolstrip.Height = 26;
			symbolLookup = new AccountLookup.AdvancedSymbolLookup(null);
			symbolLookup.SetInstrumentTypeFilter(symbolLookup.LookupDataProvider.DefaultInstrumentTypeFilter);
			symbolLookup.Size = new System.Drawing.Size(200, 25);
			OrderEntry.AutoHideToolstrip.SetAlignment(symbolLookup, com.TalnoNor.Trading.controls.element.AutoHideToolstripPanelAlignment.Left);
			symbolLookup.SymbolSelected += OnSymbolSelected;
			topToolstrip.Items.Add(symbolLookup);

			accountLookup = new AccountLookup.AdvancedAccountLookup();
			accountLookup.Size = new System.Drawing.Size(200, 25);
			OrderEntry.AutoHideToolstrip.SetAlignment(accountLookup, com.TalnoNor.Trading.controls.element.AutoHideToolstripPanelAlignment.Left);
			accountLookup.SelectedItemsChanged += OnAccountSelected;
			// Stays hidden until PopulateAccounts finds more than one trading account.
			accountLookup.Visible = false;
			topToolstrip.Items.Add(accountLookup);

			foreach(System.Windows.Forms.Control c in GetTopPanelButtons())
			{
				topToolstrip.Items.Add(c);
			}

			// Docked controls at the back of the z-order are laid out first, so SendToBack gives
			// the toolstrip the top edge before the other docked controls take the rest.
			this.Controls.Add(topToolstrip);
			topToolstrip.SendToBack();

			panelFlags = PanelFlags.left;

			// Runs after the toolstrip and buttons exist, so subclasses can refer to them.
			PopulateContextMenu();

			this.DragEnter += OnPanelDragEnter;
			this.DragDrop += OnPanelDragDrop;
		}

		public override void populate()
		{
			base.populate();
			// Each populate refills the account list, and that is also where a restored
			// pendingAccount is used up.
			if (accountLookup != null)
			{
				PopulateAccounts();
			}
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			scalperControl?.ThemeChanged();
			accountLookup?.ThemeChanged();
			symbolLookup?.ApplyTheme();
			// Reloads the menu images from the current palette, then SetCheckedButtons reapplies
			// the images for the checked state.
			if (autoCenterButton != null)
			{
				autoCenterButton.SetToolStripItemImages
				(
					(Image)AppContext2.ThemeManager.Current2().ThemePalette.
						GetBitmap("b_toolbar.toolStripMenuIcons.autocenter_regular.png", false),
					(Image)AppContext2.ThemeManager.Current2().ThemePalette.
						GetBitmap("b_toolbar.toolStripMenuIcons.autocenter_hover.png", false)
				);
			}
			if (mouseTradingButton != null)
			{
				mouseTradingButton.SetToolStripItemImages
				(
					(Image)AppContext2.ThemeManager.Current2().ThemePalette.
						GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_regular.png", false),
					(Image)AppContext2.ThemeManager.Current2().ThemePalette.
						GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_hover.png", false)
				);
			}
			SetCheckedButtons();
		}

		/// <summary>
		/// Fills the static image fields from the current theme palette and runs again on each
		/// theme change.
		/// </summary>
		private static void LoadImages()
		{
			mouseTradingCheckedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.mouse_trading_button_checked.png", false);
			mouseTradingRegularImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.mouse_trading_button_regular.png", false);
			mouseTradingMenuImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_regular.png", false);
			mouseTradingMenuHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_hover.png", false);
			autoScaleToggleImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.scalper_autoscale_toggle_16x16.png", false);
			autoScaleDefaultImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.scalper_autoscale_default_16x16.png", false);
		}

		public override void Localize()
		{
			base.Localize();
			AppSettings.ToolTipHelper.ToolTipService().SetToolTip(accountLookup, Localization.Localizer.GetString("Scalper.usersLookup.tooltip"), false, false);
			AppSettings.ToolTipHelper.ToolTipService().SetToolTip(autoCenterButton, Localization.Localizer.GetString("Scalper.autoCenterButton.tooltip"), false, false);
			AppSettings.ToolTipHelper.ToolTipService().SetToolTip(mouseTradingButton, Localization.Localizer.GetString("Scalper.mouseTradingButton.tooltip"), false, false);

			symbolLookup?.Localize();
			scalperControl?.Localize();
		}

		/// <summary>
		/// Removes the drag handlers added in jbInit and disposes the scalper control.
		/// </summary>
		public override void destroy()
		{
			base.destroy();
			this.DragEnter -= OnPanelDragEnter;
			this.DragDrop -= OnPanelDragDrop;
			scalperControl?.Dispose();
		}

		public override void OnModifierKeyPressed(System.Windows.Forms.Keys key, bool isKeyDown)
		{
			base.OnModifierKeyPressed(key, isKeyDown);
			scalperControl?.HandleModifierKey(key, isKeyDown);
		}

		public override void preparePopup()
		{
			base.preparePopup();
			// The menu item is refreshed from scalperControl each time the popup opens, so it
			// never shows an old value.
			autoCenterMenuItem.Checked = AutoCenter;
		}

		public override void SymbolLinking_In(InstrumentDescription newName, ApplicationPanel app = null)
		{
			base.SymbolLinking_In(newName, null);

			// The description is resolved through the instrument cache, and it is selected only
			// when it was found and differs from the current selection.
			var i = ((Localization.IInstrumentCache)AppContext2.AppContext.CurrentUser().Cache.GetInstruments()).FindInstrument(newName);

			if (i != null && symbolLookup.SelectedInstrument != i)
			{
				symbolLookup.SelectInstrumentAsync(i);
			}
		}

		public override void AccountLinking_In(string account, ApplicationPanel app = null)
		{
			base.AccountLinking_In(account, null);
			// The "All" link value does not select any single account here.
			if (account == "All")
			{
				return;
			}

			// A comma-separated link keeps only its first non-empty entry, so "A1,,A2" becomes
			// "A1".
			if (!string.IsNullOrEmpty(account) && account.Contains(","))
			{
				account = account.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
			}
			AppContext2.AppContext.CurrentUser().Cache.GetAccounts().FindAccount(account);

			// The comparison is made on the lookup's string value, so the same account is not set
			// twice.
			if (accountLookup != null && accountLookup.SelectedItems != account)
			{
				accountLookup.SelectedItems = account;
			}
		}

		public override string GetLinkingAccount()
		{
			// Returns null when no Account is selected.
			var a = accountLookup?.SelectedItem as Account;

			return a?.ToString();
		}

		public override Calendar.Instrument2 GetLinkingSymbol()
		{
			return symbolLookup?.SelectedInstrument;
		}

		public override Calendar.Instrument2 getInstrument()
		{
			return Instrument;
		}

		/// <summary>
		/// Mouse trading is disabled in read-only mode, when the selected account lacks the
		/// FUNCTION_TRADING permission, or when the instrument is a portfolio. Otherwise it is
		/// enabled. The accountLookup and mouseTradingButton are used without null checks, so
		/// jbInit must have run first.
		/// </summary>
		public override void UpdateTotal()
		{
			base.UpdateTotal();

			var enabled = !Utils.IsReadOnlyMode();

			var account = accountLookup.SelectedItem as Account;

			if (account != null)
			{
				enabled &= account.FDataCache.GetPermissions().IsAllowed("FUNCTION_TRADING", account);
			}

			if (enabled && Instrument != null && Instrument is Calendar.IPortfolio)
			{
				enabled = false;
			}

			// The button is refreshed only when its enabled state really changes.
			if (mouseTradingButton.Enabled != enabled)
			{
				mouseTradingButton.Enabled = enabled;
				SetCheckedButtons();
			}
		}

		/// <summary>
		/// Hook for subclasses to fill the context menu. It is empty here and called once from
		/// jbInit.
		/// </summary>
		protected virtual void PopulateContextMenu()
		{

		}
		/// <summary>
		/// The account to select is chosen in this order: a restored pendingAccount, which is
		/// cleared once read; then the current selection; then Utils.DefaultAccount when both are
		/// empty. The lookup becomes visible only when it holds more than one item.
		/// </summary>
		private void PopulateAccounts()
		{
			if (accountLookup == null)
				return;

			var currentACC = accountLookup.SelectedItems;
			if (!String.IsNullOrEmpty(pendingAccount))
			{
				currentACC = pendingAccount;
				pendingAccount = null;
			}

			if (string.IsNullOrEmpty(currentACC) && !string.IsNullOrEmpty(Utils.DefaultAccount))
			{
				currentACC = Utils.DefaultAccount;
			}

			var account =
				AppContext2.AppContext.CurrentUser().Cache.GetAccounts().FindAccount(currentACC);

			var filtered =
				new List<object>(Orders2.AccountQueries.GetTradingAccounts(
					AppContext2.AppContext.CurrentUser().Cache, null, false));

			accountLookup.AddItemsWithClear(filtered, true, account);
			accountLookup.Visible = ((ArrayList)accountLookup.Items).Count > 1;
		}
		/// <summary>
		/// Runs on each account selection. A pending restored symbol is loaded asynchronously,
		/// cleared after the await, and then selected without further notification flags. With no
		/// pending symbol the lookup is reset to nothing.
		/// </summary>
		private async void LoadPendingSymbol()
		{
			if (symbolLookup == null)
			{
				return;
			}

			if (pendingSymbol != null)
			{
				var instrument = await ((Localization.IInstrumentCache)AppContext2.AppContext.CurrentUser().Cache.GetInstruments()).LoadInstrumentAsync(pendingSymbol);

				pendingSymbol = null;
				symbolLookup.Reset(instrument, false);
			}
			else
			{
				symbolLookup.Reset(null, false);
			}
		}

		/// <summary>
		/// The account goes to the scalper control first, then the pending symbol is loaded, and
		/// the account is linked out only when one is selected.
		/// </summary>
		private void OnAccountSelected(string s)
		{
			var account = accountLookup.SelectedItem as Account;
			if (scalperControl != null)
			{
				scalperControl.Account = account;
			}
			LoadPendingSymbol();
			if (account != null)
			{
				AccountLinking_Out(account.ToString());
			}
		}

		/// <summary>
		/// Passes the instrument to the control, links it out when it is not null, and always
		/// updates the panel name.
		/// </summary>
		private void OnSymbolSelected(object sender)
		{
			var i = symbolLookup.SelectedInstrument;
			if (scalperControl != null)
			{
				scalperControl.Instruement = i;
			}

			if (i != null)
			{
				SymbolLinking_Out(i?.InstrumentDescription);
			}
			UpdatePanelName();
		}

		/// <summary>
		/// Creates both toggle buttons and stores them in fields that ThemeChanged, UpdateTotal and
		/// SetCheckedButtons use. The buttons are right-aligned on the toolstrip and added after
		/// the lookups.
		/// </summary>
		protected virtual List<Control> GetTopPanelButtons()
		{
			var ret = new List<Control>();

			autoCenterButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			autoCenterButton.AdvancedButtonStyle = AdvancedButtonStyle.ToolBar;
			autoCenterButton.Size = new System.Drawing.Size(25, 25);
			autoCenterButton.ImageAlign = ContentAlignment.MiddleCenter;
			autoCenterButton.Click += OnAutoCenterClick;
			OrderEntry.AutoHideToolstrip.SetAlignment(autoCenterButton, com.TalnoNor.Trading.controls.element.AutoHideToolstripPanelAlignment.Right);
			ret.Add(autoCenterButton);

			mouseTradingButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			mouseTradingButton.AdvancedButtonStyle = AdvancedButtonStyle.ToolBar;
			mouseTradingButton.Size = new System.Drawing.Size(25, 25);
			mouseTradingButton.ImageAlign = ContentAlignment.MiddleCenter;
			mouseTradingButton.Click += OnMouseTradingClick;
			OrderEntry.AutoHideToolstrip.SetAlignment(mouseTradingButton, com.TalnoNor.Trading.controls.element.AutoHideToolstripPanelAlignment.Right);
			ret.Add(mouseTradingButton);

			return ret;
		}

		protected void OnAutoCenterClick(object sender, EventArgs e)
		{
			AutoCenter = !AutoCenter;
			SetCheckedButtons();
		}

		private void OnMouseTradingClick(object sender, EventArgs e)
		{
			MouseTrading = !MouseTrading;
			SetCheckedButtons();
		}

		protected virtual void SetCheckedButtons()
		{
			// The mouse-trading button is created with the auto-center button, so one check covers
			// the time before jbInit has run.
			if (mouseTradingButton == null)
			{
				return;
			}

			mouseTradingButton.Checked = MouseTrading;
			autoCenterButton.Checked = AutoCenter;

			// Each button's image reflects its toggle state, for example the checked mouse-trading
			// image while MouseTrading is true.
			mouseTradingButton.Image = MouseTrading ? mouseTradingCheckedImage : mouseTradingRegularImage;
			mouseTradingButton.SetToolStripItemImages(mouseTradingMenuImage, mouseTradingMenuHoverImage);

			autoCenterButton.Image = AutoCenter ? autoScaleToggleImage : autoScaleDefaultImage;

			mouseTradingButton.Refresh();
			autoCenterButton.Refresh();
			scalperControl.RefreshState();
		}

		private void OnPanelDragEnter(object sender, DragEventArgs e)
		{
			// Drag-enter handling goes to the window manager only when one is set.
			if (PanelFactory.WindowManager != null)
			{
				PanelFactory.WindowManager.HandleDragEnter(this, e);
			}
		}

		/// <summary>
		/// A dropped string is wrapped into a one-element array, and an object array is passed on
		/// as it is. Both go to list1_DropOperation, and any other data format is ignored.
		/// </summary>
		private void OnPanelDragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(string)))
			{
				var data = e.Data.GetData(typeof(string));
				if (data != null)
				{
					list1_DropOperation(new object[] { data });
				}
			}
			else if (e.Data.GetDataPresent(typeof(object[])))
			{
				var items = (object[])e.Data.GetData(typeof(object[]));
				if (items != null)
				{
					list1_DropOperation(items);
				}
			}
		}

		public override ArrayList Properties
		{
			get
			{
				var ret = base.Properties;

				// Appearance properties get a separator label placed ahead of the localized
				// base-settings text.
				foreach (DynProperty pr in ret)
				{
					if (pr.Group == "property.appearance")
					{
						pr.SeparatorGroup = "#1#" + Localization.Localizer.GetString("property.SeparatorGroup.BaseSettings");
					}
				}

				// Account and symbol are saved as hidden properties so that callBack can restore
				// them. The scalper control's own properties follow.
				var accProp = new DynProperty("account", (accountLookup?.SelectedItem as Account)?.AccountLogin, 3, "property.hidden");
				ret.Add(accProp);

				var symProp = new DynProperty("symbol", Calendar.NumberFormat.InstrumentToString(Instrument), 3, "property.hidden");
				ret.Add(symProp);

				if (scalperControl != null)
				{
					ret.AddRange(scalperControl.Properties);
				}

				return ret;
			}
		}

		/// <summary>
		/// Restored account and symbol are only stored as pending values, not applied here.
		/// PopulateAccounts and LoadPendingSymbol apply them later. The buttons are then refreshed
		/// to match the restored control state.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			var accProp = DynProperty.FindProperty(properties, "account");
			if (accProp != null)
			{
				pendingAccount = accProp.Value?.ToString();
			}

			var symProp = DynProperty.FindProperty(properties, "symbol");
			if (symProp != null)
			{
				pendingSymbol = Calendar.NumberFormat.ParseInstrumentDescription(symProp.Value.ToString());
			}

			if (scalperControl != null)
			{
				scalperControl.callBack(properties);
			}

			SetCheckedButtons();
		}
	}
}
