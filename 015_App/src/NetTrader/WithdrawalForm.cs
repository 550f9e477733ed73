/*
 * Runs a single withdrawal dialog: the static Show either reuses the open form or builds a new
 * one, which lists assets and non-master accounts and keeps two linked amount inputs in step, the
 * sum to withdraw and the sum that remains. Each input's ValueChanged handler rounds its value,
 * derives the fee from the account's commission plan, fills the fee and required-amount labels and
 * writes the other input. The isUpdatingAmounts flag stops the two handlers from feeding each
 * other. The execute button builds a WithdrawalRequest and queues ExecuteWithdrawal on a worker,
 * which hands it to the session data cache and then to HandleResponse; that method returns to the
 * UI thread to show errors or refresh limits. Connection, theme and repopulate subscriptions made
 * in the constructors are removed in CloseWindow, OnClosed or Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using AccountLookup;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using Dialogs;
using Dispatch;
using IOrderEntryView;
using Localization;
using OrderEntry;
using AppContext = AppContext2.AppContext;
using Utils = com.TalnoNor.Trading.util.Utils;

namespace NetTrader
{
	/// <summary>
	/// Implements ILocalizable through Localize and IThemed through ThemeChanged; both run once in
	/// the parameterless constructor, and ThemeChanged stays registered with the theme manager
	/// until the form closes.
	/// </summary>
	[ControlName("WithdrawalOperationScr")]
	public class WithdrawalForm : AdvancedForm, ILocalizable, IThemed
	{
		/// <summary>
		/// The open form, or null; Show reuses it and OnClosed clears it, so Show never opens a
		/// second withdrawal dialog while one is open.
		/// </summary>
		private static WithdrawalForm openInstance;

		private AppContext application;
		/// <summary>
		/// Balance whose asset RefreshLists preselects in the asset combo; when null, the first
		/// asset is chosen.
		/// </summary>
		private AssetBalance selectedAssetBalance;
		private Account currentAccount;
		private Asset currentAsset;
		/// <summary>
		/// Balance that the amount, limit and fee code reads; null when no balance was found, in
		/// which case the inputs fall back to two decimals and a 0.01 step.
		/// </summary>
		private AssetBalance currentAssetBalance;
		private CommissionPlan commissionPlan;
		/// <summary>
		/// Withdraw amount plus fee, as last computed by either input handler; UpdateText compares
		/// it with the withdrawable sum to enable the button and to show the error text.
		/// </summary>
		private decimal requiredAmount;
		/// <summary>
		/// Guard set while one input handler writes the other input, so that the second handler
		/// skips its recomputation instead of recursing.
		/// </summary>
		private bool isUpdatingAmounts;
		/// <summary>
		/// Cached value of the withdraw input, refreshed at the top of
		/// withdrawalNumeric_ValueChanged and returned by the _withdrawalValue getter.
		/// </summary>
		private decimal withdrawAmount;
		/// <summary>
		/// Time of the last accepted execute click; it is also set at construction, so clicks right
		/// after opening fall inside the throttle window too.
		/// </summary>
		private DateTime lastExecuteTime;
		/// <summary>
		/// Work item from the last execute click; a new click aborts it before queueing another.
		/// </summary>
		private Thread pendingOperation;
		private IContainer components;

		/// <summary>
		/// Builds the controls and applies shared settings; this constructor is private and reached
		/// only through the other one. Localize and ThemeChanged run here once, so texts and colors
		/// are in place before the form first shows.
		/// </summary>
		private WithdrawalForm()
		{
			lastExecuteTime = Utils.GetCurrentDateTime();
			InitializeComponents();
			assetComboBox.AutoComplete = true;
			FormBorderStyle = FormBorderStyle.FixedSingle;
			withdrawalNumeric.SetAutoSelect(true);
			availableNumeric.SetAutoSelect(true);
			executeButton.Focus();
			ThemeManager.Current2().addThemeChangeEvent(ThemeChanged);
			Localize();
			ThemeChanged();
			HelpTopic = "WithdrawalOperation.helpIndex";
			// Clearing the maximum size first lets the fixed width of 185 apply to the lookup.
			usersLookup.MaximumSize = Size.Empty;
			usersLookup.Width = 185;
		}

		/// <summary>
		/// Stores the context, then fills the lists through SetAccountAndAsset, which needs the
		/// controls that the chained constructor created. It subscribes to connection-status
		/// changes and to the main form's repopulate event, which reuses RefreshLists as its
		/// handler; Dispose removes both, and CloseWindow also removes the connection handler.
		/// </summary>
		private WithdrawalForm(AppContext app, Account activeAccount = null, AssetBalance selectedAsset = null)
			: this()
		{
			application = app;
			SetAccountAndAsset(activeAccount, selectedAsset);
			usersLookup.ControlsEnabled = false;
			usersLookup.GroupsEnabled = false;
			application.Session.AddConnectionStatusEvent(HandleConnectionStatusChanged);
			MainForm.Instance.RepopulateRequested += RefreshLists;
			// Overrides the width of 370 set in InitializeComponents.
			Width = 348;
		}

		/// <summary>
		/// Shared entry for a new form and a reused one: the account is passed to RefreshLists as
		/// the sender, so that it becomes the preferred lookup selection.
		/// </summary>
		public void SetAccountAndAsset(Account account, AssetBalance assetBalance)
		{
			selectedAssetBalance = assetBalance;

			RefreshLists(account, null);
		}

		/// <summary>
		/// Refills the asset combo from the data cache and the account lookup from
		/// TransferScreen.AccessibleAccounts, then recomputes the balance. The sender doubles as a
		/// preferred account: an Account sender is tried first, then Utils.SelectedAccountNumber,
		/// and the first item is taken if neither leaves a selection. Any non-Account sender, such
		/// as one from the repopulate event, leaves only the stored account number as a preference.
		/// </summary>
		public void RefreshLists(object sender, EventArgs e)
		{
			((ArrayList)assetComboBox.Items).Clear();

			// The combo items are added in this list's order, so an index from this list is also a
			// valid combo index.
			var assets = new List<Asset>(AppContext.CurrentUser().Session.DCache.GetAssets());

			foreach (var asset in assets)
			{
				((ArrayList)assetComboBox.Items).Add(new Utils.ComboItem(asset.Name, asset));
			}

			if (((ArrayList)assetComboBox.Items).Count > 0)
			{
				// IndexOf returns -1 when the preselected asset is no longer in the cache list,
				// which leaves the combo without a selection.
				assetComboBox.SelectedIndex = selectedAssetBalance != null ? assets.IndexOf(selectedAssetBalance.Asset) : 0;
			}

			var accounts = TransferScreen.AccessibleAccounts;
			var subAccounts = new List<Account>();
			for (var i = 0; i < accounts.Count; i++)
			{
				// Master accounts are left out of the lookup, so only sub-accounts can be picked
				// here.
				if (accounts[i].IsMasterAccount)
					continue;
				subAccounts.Add(accounts[i]);
			}
			usersLookup.AddItemsWithClear(new List<object>(subAccounts.ToArray()), false, null);

			if (((ArrayList)usersLookup.Items).Count > 0)
			{
				if (sender is Account)
				{
					usersLookup.SelectedItems = ((Account)sender).ToString();
				}
				else if (Utils.SelectedAccountNumber != null)
				{
					usersLookup.SelectedItems = Utils.SelectedAccountNumber;
				}

				// Falls back to the first account when neither preference matched an item, for
				// example when the stored number is not among the sub-accounts.
				if (usersLookup.SelectedIndex == -1)
				{
					usersLookup.SelectedIndex = 0;
				}
			}

			// Recomputes the balance for whatever account and asset are current, whether or not a
			// selection was made above.
			UpdateAccountBalance();
		}

		/// <summary>
		/// Reads each color from the current theme palette; it runs once at construction and again
		/// on each theme change event.
		/// </summary>
		public void ThemeChanged()
		{
			balanceLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
			BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			buttonsPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_ConfirmAreaBackgroundColor;
			buttonsPanel.line.setColor(ThemeManager.Current2().ThemePalette.Window_SeparatorConfirmTopColor);
			buttonsPanel.line.TopColor = ThemeManager.Current2().ThemePalette.Window_SeparatorConfirmBottomColor;
			errorTextLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
		}

		/// <summary>
		/// Overwrites the texts set in InitializeComponents with localized ones and attaches
		/// tooltips to the lookup and both inputs.
		/// </summary>
		public void Localize()
		{
			accountLabel.Text = Localizer.Get("screen.withdrawal.account");
			availableFundsTitleLabel.Text = Localizer.Get("screen.withdrawal.Availible funds:");
			withdrawsLabel.Text = Localizer.Get("screen.withdrawal.Withdraws");
			remainsLabel.Text = Localizer.Get("screen.withdrawal.Remains");

			executeButton.Text = Localizer.Get("screen.withdrawal.Withdraw");
			cancelButton.Text = Localizer.Get("screen.withdrawal.Cancel");

			Text = Localizer.Get("screen.withdrawal.ReservedWithdrawal");
			assetLabel.Text = Localizer.Get("screen.withdrawal.Asset");

			feeTitleLabel.Text = Localizer.Get("screen.withdrawal.Fee");
			requiredAmountTitleLabel.Text = Localizer.Get("screen.withdrawal.RequiredAmount");

			ToolTipHelper.ToolTipService().standardSimpleToolTip(
				usersLookup, Localizer.Get("screen.withdrawal.usersLookup.ToolTip"), false, false);
			ToolTipHelper.ToolTipService().standardSimpleToolTip(
				availableNumeric, Localizer.Get("screen.withdrawal.avaliableNumeric.ToolTip"), false, false);
			ToolTipHelper.ToolTipService().standardSimpleToolTip(
				withdrawalNumeric, Localizer.Get("screen.withdrawal.withdrawalNumeric.ToolTip"), false, false);
		}

		/// <summary>
		/// Opens the dialog, or brings the open one forward with the new account and asset. The
		/// disconnected check applies only when no form is open, so an open form is reused even
		/// while disconnected.
		/// </summary>
		public static void Show(Account activeAccount = null, AssetBalance selectedAsset = null)
		{
			if (AppContext.CurrentUser().GetConnection().IsDisconnected() && openInstance == null)
			{
				AdvancedMessageBox.ShowError(Localizer.Get("screen.transfer.disconnected"), null);
				return;
			}

			if (openInstance != null)
			{
				openInstance.SetAccountAndAsset(activeAccount, selectedAsset);
				openInstance.Activate();
				return;
			}

			openInstance = new WithdrawalForm(AppContext.CurrentUser(), activeAccount, selectedAsset);
			// The form is shown modeless, so Show returns at once.
			openInstance.isDrawCaptionSeparator = true;
			((Form)openInstance).Show();
		}

		/// <summary>
		/// Clearing openInstance here lets the next Show build a fresh form; removing the theme
		/// handler stops the theme manager from calling into a closed form.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if (usersLookup != null)
			{
				usersLookup.Destroy();
			}
			ThemeManager.Current2().removeThemeChangeEvent(ThemeChanged);
			openInstance = null;
			base.OnClosed(e);
		}

		/// <summary>
		/// Runs when the lookup selection changes; it sets the account and the commission plan that
		/// both fee calculations read, then recomputes the balance.
		/// </summary>
		private void usersLookup_userIdSelected(string text)
		{
			var account = usersLookup.SelectedItem as Account;
			currentAccount = account;
			commissionPlan = currentAccount.CommissionPlan;
			UpdateAccountBalance();
		}

		/// <summary>
		/// Picks the asset and balance for the current account, sets the layout and the precision
		/// and step of both inputs, then refreshes the limits with the withdraw reset. For a master
		/// account, an "en" entry under screen.withdrawal.SelectedAsset that names an existing
		/// asset fixes that asset and hides the combo; otherwise the combo shows and its selection
		/// is used. Other accounts use their default balance with the combo hidden.
		/// </summary>
		private void UpdateAccountBalance()
		{
			var isMasterAccount = (currentAccount != null && currentAccount.AccountType == AccountType.MASTER_ACCOUNT);
			var assetString = isMasterAccount && Localizer.Has("screen.withdrawal.SelectedAsset")
				? Localizer.GetFor("screen.withdrawal.SelectedAsset", "en") : null;
			var assetByName = (Asset)null;
			if (!string.IsNullOrEmpty(assetString))
			{
				foreach (var asset in AppContext.CurrentUser().Session.DCache.GetAssets())
				{
					if (asset.Name == assetString)
					{
						assetByName = asset;
						break;
					}
				}
			}

			// The combo shows only for a master account without a fixed asset; for a non-master
			// account currentAsset ends up null, because no asset name is looked up.
			var isAssetVisible = isMasterAccount && assetByName == null;
			if (isAssetVisible == true)
			{
				var item = assetComboBox.SelectedItem as Utils.ComboItem;
				currentAsset = item != null ? item.value as Asset : null;
			}
			else
			{
				currentAsset = assetByName;
			}

			SetWithdrawalCommissionVisibility(isAssetVisible);

			if (isMasterAccount == true && currentAsset != null)
			{
				currentAssetBalance = currentAccount.GetAssetBalanceByName(currentAsset.Name);
			}
			else if (currentAccount != null)
			{
				currentAssetBalance = currentAccount.assetBalanceDefault;
			}
			else
			{
				currentAssetBalance = null;
			}

			if (currentAssetBalance != null)
			{
				// Sets the remains to the withdrawable sum minus the cached withdraw, clamped by
				// the setter to the input's current limits; SetAvaliable at the end then updates
				// those limits and resets the withdraw.
				_avaliableValue = currentAssetBalance.WithdrawalAvaliable(currentAccount) - _withdrawalValue;
				availableNumeric.SetPoint(currentAssetBalance.Asset.Point);
				withdrawalNumeric.SetPoint(currentAssetBalance.Asset.Point);
				availableNumeric.SetMinimalValue((decimal)currentAssetBalance.Asset.MinChange);
				withdrawalNumeric.SetMinimalValue((decimal)currentAssetBalance.Asset.MinChange);
				// Only the withdraw input gets the asset's minimal change as its lower bound, so
				// the setter clamps a smaller withdraw up to that step.
				withdrawalNumeric.SetMinimum((decimal)currentAssetBalance.Asset.MinChange);
			}
			else
			{
				// Without a balance, both inputs show two decimals with a 0.01 step, and the
				// remains is set to zero.
				_avaliableValue = 0.0M;
				availableNumeric.SetPoint(2);
				withdrawalNumeric.SetPoint(2);
				availableNumeric.SetMinimalValue(0.01M);
				withdrawalNumeric.SetMinimalValue(0.01M);
			}
			// Passing true zeroes the withdraw and reruns its handler, so fee and remains match
			// the new balance.
			SetAvaliable(true);
		}

		/// <summary>
		/// Handles connection status changes for the affected accounts and may be raised off the UI
		/// thread, so it re-posts itself through BeginInvoke. Nothing happens before the withdraw
		/// input has a handle. If the current account is among the affected ones, the limits are
		/// refreshed without resetting the entered amount.
		/// </summary>
		private void HandleConnectionStatusChanged(DataCache sender, object[] accounts)
		{
			if (withdrawalNumeric == null || withdrawalNumeric.Created == false)
				return;

			if (withdrawalNumeric.InvokeRequired == true)
			{
				withdrawalNumeric.BeginInvoke(new AccountsChangedHandler(HandleConnectionStatusChanged),
					new object[] { sender, accounts });
			}
			else
			{
				for (int i = 0; i < accounts.Length; i++)
				{
					if (((Account)accounts[i]) == currentAccount)
					{
						SetAvaliable(false);
					}
				}
			}
		}

		/// <summary>
		/// Shows the asset row and the fee panel as needed and moves the lower parts up by each
		/// hidden part's height plus a 5-pixel gap, starting from positions 76, 176 and 259 and
		/// height 330. With the initial heights of 25 and 58 and both parts hidden, the shifts are
		/// 30 and 63, so the form height becomes 330 - 63 - 30 = 237.
		/// </summary>
		private void SetWithdrawalCommissionVisibility(bool isAssetVisible)
		{
			// The fee panel shows only when the account's plan has a withdrawal commission type
			// other than NONE.
			var displayCommission = currentAccount != null && currentAccount.CommissionPlan.WithdrawalCommisionType != CommissionType.NONE;
			var assetShift = isAssetVisible == true ? 0 : (assetComboBox.Height + 5);
			var commissionVisibleShift = displayCommission == true ? 0 : (withdrawalFeePanel.Size.Height + 5);
			// Always zero here, so the button panel keeps its height of 72.
			var buttonShift = 0;
			// The error line is visible only while the text left by the last UpdateText call is
			// non-empty.
			errorTextLabel.Visible = !string.IsNullOrEmpty(errorTextLabel.Text);
			withdrawalFeePanel.Visible = displayCommission;
			assetComboBox.Visible = isAssetVisible;
			assetLabel.Visible = isAssetVisible;
			withdrawalFeePanel.Location = new Point(withdrawalFeePanel.Location.X, 176 - assetShift);
			buttonsPanel.Location = new Point(0, 259 - commissionVisibleShift - assetShift);
			buttonsPanel.Height = 72 - buttonShift;
			middlePanel.Location = new Point(middlePanel.Location.X, 76 - assetShift);
			Height = 330 - commissionVisibleShift - buttonShift - assetShift;
		}

		/// <summary>
		/// Clamps value into [min, max]; for example 120 with min 0.01 and max 100 gives 100. If
		/// min exceeds max, the result is max.
		/// </summary>
		private decimal NormalizeForControl(decimal value, decimal min, decimal max)
		{
			return Math.Min(Math.Max(value, min), max);
		}

		/// <summary>
		/// The getter returns the cached withdrawAmount, not the input itself, so after a write it
		/// reports the new value only once withdrawalNumeric_ValueChanged has stored it. The setter
		/// clamps into the input's limits and ignores any exception from the control.
		/// </summary>
		private decimal _withdrawalValue
		{
			get
			{
				return withdrawAmount;
			}
			set
			{
				try
				{
					withdrawalNumeric.SetValue(NormalizeForControl(value, withdrawalNumeric.GetMinimum(), withdrawalNumeric.GetMaximum()));
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Reads and writes the remains input directly; the setter clamps into the input's limits
		/// and ignores any exception from the control.
		/// </summary>
		private decimal _avaliableValue
		{
			get
			{
				return availableNumeric.GetValue();
			}
			set
			{
				try
				{
					availableNumeric.SetValue(NormalizeForControl(value, availableNumeric.GetMinimum(), availableNumeric.GetMaximum()));
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Enables execute only when the session allows FUNCTION_RESERVER_WITHDRAWAL, the withdraw
		/// is non-zero, both inputs are valid and the withdrawable sum covers requiredAmount. The
		/// error text follows the same cover test, and uses zero as the sum when there is no
		/// balance.
		/// </summary>
		private void UpdateText()
		{
			decimal available = currentAssetBalance != null ? currentAssetBalance.WithdrawalAvaliable(currentAccount) : decimal.Zero;
			if (currentAssetBalance != null)
			{
				executeButton.Enabled = application.Session.IsFunctionAllowed("FUNCTION_RESERVER_WITHDRAWAL", application.Session.GetCurrentRules())
					&& _withdrawalValue != decimal.Zero
					&& withdrawalNumeric.IsValid()
					&& availableNumeric.IsValid()
					&& available >= requiredAmount;
			}
			else
			{
				executeButton.Enabled = false;
			}

			// Example: a withdrawable 100 against a required 103 shows the error and leaves
			// execute disabled; a required 100 clears it.
			if (available < requiredAmount)
			{
				errorTextLabel.Text = Localizer.Get("screen.withdrawal.errorLabel");
			}
			else
			{
				errorTextLabel.Text = String.Empty;
			}
		}

		/// <summary>
		/// Sets the upper limit of both inputs to the withdrawable sum rounded to the asset's
		/// decimals, shows that sum in the balance label and re-evaluates the button; with no
		/// balance it does nothing. Any exception ends the method silently.
		/// </summary>
		private void SetAvaliable(bool resetSelectedWithdraw)
		{
			try
			{
				if (currentAssetBalance == null)
				{
					return;
				}
				var available = Utils.RoundAmountToAssetPoint(currentAssetBalance.AvaliableWithdraw(currentAccount),
					currentAssetBalance.Asset.Point);
				withdrawalNumeric.SetMaximum(available);
				availableNumeric.SetMaximum(available);
				balanceLabel.Text = currentAssetBalance.formatTruncatePrice((double)currentAssetBalance.AvaliableWithdraw(currentAccount));
				UpdateText();

				if (resetSelectedWithdraw == true)
				{
					// The setter clamps 0 to the input's minimum, which UpdateAccountBalance sets
					// to the asset's minimal change, so the withdraw may restart at that step. The
					// direct handler call then recomputes fee and remains.
					_withdrawalValue = 0;
					withdrawalNumeric_ValueChanged(null, null);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Handles edits of the remains input. It rounds the value with
		/// Utils.RoundAmountToAssetPoint against the input's minimal value and clamps it up to the
		/// minimum; if that changed it, it rewrites the input and returns, so recomputation runs
		/// only for an already rounded value. It then derives the fee from the remains through
		/// CalculateCommission, then the withdraw and requiredAmount. oldLocked is always false
		/// inside this branch, so the guard ends up cleared, also after an exception.
		/// </summary>
		private void avaliableNumeric_ValueChanged(object sender, EventArgs e)
		{
			if (!isUpdatingAmounts && currentAccount != null)
			{
				bool oldLocked = isUpdatingAmounts;
				try
				{
					decimal newValue = Utils.RoundAmountToAssetPoint(availableNumeric.GetValue(),
						availableNumeric.GetMinimalValue());
					if (newValue < availableNumeric.GetMinimum())
						newValue = availableNumeric.GetMinimum();

					if (availableNumeric.GetValue() != newValue)
					{
						availableNumeric.SetValue(newValue);
						return;
					}

					isUpdatingAmounts = true;
					double req = CalculateCommission();

					feeLabel.Text = currentAssetBalance.formatTruncatePrice(req);
					// Derives the withdrawal as available minus kept minus fee, so that withdrawal
					// + fee + kept equals the available amount. requiredAmount is computed after
					// this line from the new withdrawal value.
					_withdrawalValue = currentAssetBalance.WithdrawalAvaliable(currentAccount) - _avaliableValue - (decimal)req;
					// The getter returns withdrawAmount, which the withdraw handler refreshes at
					// its first line even while the guard is set, so this sum uses the new
					// withdraw only if writing the input raised that handler.
					requiredAmount = _withdrawalValue + (decimal)req;
					requiredAmountLabel.Text = currentAssetBalance.formatTruncatePrice((double)requiredAmount);
					UpdateText();
				}
				catch (Exception ex)
				{
					Utils.ExceptionHandled(ex);
				}
				isUpdatingAmounts = oldLocked;
			}
		}

		/// <summary>
		/// Computes the forward fee for the entered withdraw in the account's base currency. It
		/// uses the cross price from the plan's fee asset to that currency at the offer quote, or a
		/// rate of 1 if the asset is missing. FIXED gives the fixed fee. Other types take the
		/// percentage of the withdraw, add the fixed fee for FIXED_OR_COMB, raise the result to the
		/// minimum fee and cap it at the maximum fee unless that is zero. Example at rate 1: 2
		/// percent, fixed 1, minimum 5 and withdraw 100 give 2 + 1 = 3, raised to 5.
		/// </summary>
		private double CalculateWithdrawalCommision()
		{
			if (commissionPlan.WithdrawalCommisionType == CommissionType.NONE)
				return 0.0;

			var asset = ((DataCacheBusinessObject)currentAccount).DataCache.GetAssetByName(commissionPlan.WithdrawalCurrencyId);
			var rate = asset != null ? ((DataCacheBusinessObject)currentAccount).DataCache.LiquidityDataProvider
				.GetCrossPrice(asset.Name, currentAccount.BaseCurrency, PriceType.OfferPriceQuote) : 1.0;
			double commission = 0.0;
			if (commissionPlan.WithdrawalCommisionType == CommissionType.FIXED)
				commission = commissionPlan.WithdrawalFixedFee * rate;
			else
			{
				var withdrawal = commissionPlan.WithdrawalPercentage * 0.01 * (double)_withdrawalValue;
				if (commissionPlan.WithdrawalCommisionType == CommissionType.FIXED_OR_COMB)
					withdrawal += commissionPlan.WithdrawalFixedFee * rate;
				commission = Math.Max(withdrawal, commissionPlan.WithdrawalMinFee * rate);
				if (commissionPlan.WithdrawalMaxFee != 0.0)
					commission = Math.Min(commission, commissionPlan.WithdrawalMaxFee * rate);
			}
			return commission;
		}

		/// <summary>
		/// Handles edits of the withdraw input. It caches the value first, even while the guard is
		/// set. Unless guarded, it then rounds and clamps the value like the remains handler and
		/// returns after a correcting write. It computes the forward fee, sets requiredAmount to
		/// withdraw plus fee and writes the remains as the withdrawable sum minus both. Example:
		/// withdrawable 1000, withdraw 100 and fee 3 give a required 103 and a remains of 897.
		/// </summary>
		private void withdrawalNumeric_ValueChanged(object sender, EventArgs e)
		{
			withdrawAmount = withdrawalNumeric.GetValue();
			if (!isUpdatingAmounts && currentAccount != null)
			{
				try
				{
					decimal newValue = Utils.RoundAmountToAssetPoint(withdrawalNumeric.GetValue(),
						withdrawalNumeric.GetMinimalValue());
					if (newValue < withdrawalNumeric.GetMinimum())
						newValue = withdrawalNumeric.GetMinimum();

					if (withdrawalNumeric.GetValue() != newValue)
					{
						withdrawalNumeric.SetValue(newValue);
						return;
					}

					isUpdatingAmounts = true;
					double commissionValue = CalculateWithdrawalCommision();

					feeLabel.Text = currentAssetBalance.formatTruncatePrice(commissionValue);
					requiredAmount = _withdrawalValue + (decimal)commissionValue;
					requiredAmountLabel.Text = currentAssetBalance.formatTruncatePrice((double)requiredAmount);
					_avaliableValue = currentAssetBalance.WithdrawalAvaliable(currentAccount) - _withdrawalValue - (decimal)commissionValue;

					UpdateText();
				}
				catch (Exception ex)
				{
					Utils.ExceptionHandled(ex);
				}
				// Cleared after the try block, also after an exception, so a failure does not
				// leave both handlers locked.
				isUpdatingAmounts = false;
			}
		}

		/// <summary>
		/// Computes the inverse fee for the remains input. Withdrawable minus remains is the gross
		/// amount g, withdraw plus fee, and the percentage part is solved from g as g * p / (1 +
		/// p), with p the percentage over 100. COMBPERC applies this to all of g; other non-FIXED
		/// types first take the fixed fee out of g and then add it back. Example at rate 1 with no
		/// minimum: withdrawable 1000, remains 898 and 2 percent give g 102 and a fee of 102 * 0.02
		/// / 1.02 = 2, so the withdraw is 100. With a fixed fee of 1 and remains 897, g 103 gives
		/// 3.
		/// </summary>
		private double CalculateCommission()
		{
			if (commissionPlan.WithdrawalCommisionType == CommissionType.NONE)
				return 0.0;

			var asset = ((DataCacheBusinessObject)currentAccount).DataCache.GetAssetByName(commissionPlan.WithdrawalCurrencyId);
			var rate = asset != null ? ((DataCacheBusinessObject)currentAccount).DataCache.LiquidityDataProvider
				.GetCrossPrice(asset.Name, currentAccount.BaseCurrency, PriceType.OfferPriceQuote) : 1.0;

			double commission = 0.0;
			if (commissionPlan.WithdrawalCommisionType == CommissionType.FIXED)
				commission = commissionPlan.WithdrawalFixedFee * rate;
			else
			{
				var withdrawal = 0.0;
				if (commissionPlan.WithdrawalCommisionType == CommissionType.COMBPERC)
					withdrawal = ((double)currentAssetBalance.WithdrawalAvaliable(currentAccount) - (double)_avaliableValue) * commissionPlan.WithdrawalPercentage * 0.01 / (1.0 + commissionPlan.WithdrawalPercentage * 0.01);
				else
					withdrawal = ((double)currentAssetBalance.WithdrawalAvaliable(currentAccount) -
						(double)_avaliableValue - commissionPlan.WithdrawalFixedFee * rate) * commissionPlan.WithdrawalPercentage * 0.01 / (1.0 + commissionPlan.WithdrawalPercentage * 0.01) + commissionPlan.WithdrawalFixedFee * rate;
				// The minimum and maximum fee bounds apply as in CalculateWithdrawalCommision, and
				// a zero maximum means no cap.
				commission = Math.Max(commissionPlan.WithdrawalMinFee * rate, withdrawal);
				if (commissionPlan.WithdrawalMaxFee != 0)
					commission = Math.Min(commission, commissionPlan.WithdrawalMaxFee * rate);
			}

			return commission;
		}

		/// <summary>
		/// Unsubscribes from connection changes before closing; the cancel button takes this path.
		/// </summary>
		private void CloseWindow()
		{
			application.Session.RemoveConnectionStatusEvent(HandleConnectionStatusChanged);
			Close();
		}

		private decimal GetToTransfer()
		{
			return _withdrawalValue;
		}

		/// <summary>
		/// Condition passed to ThreadPoolHelper.SafeLoop in UpdateAmountBlockAsync.
		/// </summary>
		private bool IsToTransferZero()
		{
			return GetToTransfer() == 0M;
		}

		/// <summary>
		/// After the user confirms, disables the button and ignores the click if the last accepted
		/// click was less than twice Utils.SPAMBLOCKING_DELAY ticks ago; a zero withdraw is skipped
		/// too. Otherwise it resets the withdraw input's default to its minimum. When the account's
		/// data cache exposes client features in its workplace settings, it builds the request and
		/// queues ExecuteWithdrawal. The button stays disabled after every early return until
		/// UpdateText runs again.
		/// </summary>
		private void executeButton_Click(object sender, EventArgs e)
		{
			if (DialogService.AskWithdrawal(currentAccount) != DialogResult.Yes) return;

			executeButton.Enabled = false;

			if ((Utils.GetCurrentDateTime().Ticks - lastExecuteTime.Ticks) < 2 * Utils.SPAMBLOCKING_DELAY) return;

			lastExecuteTime = Utils.GetCurrentDateTime();

			try
			{
				var value = GetToTransfer();
				if (value == (decimal)0)
					return;

				withdrawalNumeric.SetDefaultValue(withdrawalNumeric.GetMinimum());

				var dataCache = ((DataCacheBusinessObject)currentAccount).DataCache;
				if (dataCache != null && dataCache.GetWorkplaceSettings() != null && dataCache.GetWorkplaceSettings().GetClientFeatures() != null)
				{
					var request = new WithdrawalRequest();
					request.SetStatus(3);
					request.SetLogin(currentAccount.AccountId);
					// The withdraw is sent as a negative amount, zero minus the entered value, so
					// a withdraw of 100 is sent as -100.
					request.SetWithdraw(decimal.Zero - value);
					// The request comment is built from the "en" texts of the localizer. The
					// amount is formatted by the asset when one is set and by the account
					// otherwise, and the account's text form follows it.
					request.SetComment(Localizer.GetFor("screen.withdrawal.Withdrawal", "en") + " "
						+ (currentAsset != null ? currentAsset.formatTruncatePrice((double)value) : currentAccount.formatTruncatePrice((double)value))
						+ " " + Localizer.GetFor("screen.withdrawal.from", "en") + " " + currentAccount);

					// Only a master account with a chosen asset puts the asset's id into the
					// request.
					if (currentAsset != null && currentAccount.AccountType == AccountType.MASTER_ACCOUNT)
					{
						request.SetAssetMarginId(currentAsset.Id);
					}
					try
					{
						// Any earlier queued work item is aborted and dropped first, and a failure
						// while doing so is ignored.
						if (pendingOperation != null)
						{
							pendingOperation.Abort();
							pendingOperation = null;
						}
					}
					catch
					{
					}
					pendingOperation = ThreadPoolHelper.QueueUserWorkItem(
						new WaitCallback(ExecuteWithdrawal), request);
				}
			}
			catch (Exception exx)
			{
				Utils.ExceptionHandled(exx);
			}
		}

		/// <summary>
		/// Runs on a worker. It hands the request to the session data cache through
		/// AddNewPaymentBase when a cache exists, then passes the same object to HandleResponse.
		/// Anything other than a WithdrawalRequest is ignored, and exceptions go to
		/// Utils.ExceptionHandled.
		/// </summary>
		public void ExecuteWithdrawal(Object obj)
		{
			try
			{
				WithdrawalRequest p = obj as WithdrawalRequest;
				if (p == null)
				{
					return;
				}
				if (AppContext.CurrentUser().Session.DCache != null)
				{
					AppContext.CurrentUser().Session.DCache.AddNewPaymentBase(p);
				}
				HandleResponse(p);
			}
			catch (Exception ex)
			{
				Utils.ExceptionHandled(ex);
			}
		}

		/// <summary>
		/// Acts only on a Hashtable argument and returns otherwise; off the UI thread, it re-posts
		/// itself through BeginInvoke. The entry under the key "responce" decides the outcome: a
		/// missing or empty entry counts as success, and any other must contain "accepted". Failure
		/// refreshes the button text, shows ShowResponseError with the form title and refreshes the
		/// limits; success queues UpdateAmountBlockAsync and refreshes the limits.
		/// </summary>
		public void HandleResponse(Object obj)
		{
			try
			{
				var h = obj as Hashtable;
				if (h == null)
				{
					return;
				}
				if (executeButton.InvokeRequired)
				{
					executeButton.BeginInvoke(new WaitCallback(HandleResponse),
						new Object[] { obj });
				}
				else
				{
					string responce = "";
					if (h.ContainsKey("responce"))
						responce = (string)h["responce"];
					bool succeed = true;
					if (string.IsNullOrEmpty(responce) == false)
						succeed = responce.IndexOf("accepted") > -1;
					if (succeed == false)
					{
						UpdateText();
						ShowResponseError(responce, Text);
						SetAvaliable(false);
					}
					else
					{
						ThreadPoolHelper.QueueUserWorkItem(
							new WaitCallback(UpdateAmountBlockAsync), null);
						// The guard is raised around the refresh, so both input handlers skip
						// recomputation if they run during it.
						isUpdatingAmounts = true;
						SetAvaliable(false);
						isUpdatingAmounts = false;
					}
				}
			}
			catch (Exception ex)
			{
				Utils.ExceptionHandled(ex);
			}
		}

		/// <summary>
		/// Picks the message from the first known marker that the response contains, checked in the
		/// order shown. An unknown response shows the text Utils.ExtractMessage finds in it, or the
		/// raw response if that is empty. An empty response shows the UnableToBlock message.
		/// </summary>
		public static void ShowResponseError(string responce, string text)
		{
			if (responce != "")
			{
				if (responce.Contains("wrong_sum"))
				{
					AdvancedMessageBox.ShowWithOptions(Localizer.Get("screen.withdrawal.error.WrongSum"), text,
						MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
				}
				else if (responce.Contains("operation.not_enough_blocked"))
				{
					AdvancedMessageBox.ShowWithOptions(Localizer.Get("screen.withdrawal.error.not_enough_blocked"), text,
						MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
				}
				else if (responce.Contains("operation.not_enough_balance"))
				{
					AdvancedMessageBox.ShowWithOptions(Localizer.Get("screen.withdrawal.error.not_enough_balance"), text,
						MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
				}
				else if (responce.Contains("operation.not_enough_margin"))
				{
					AdvancedMessageBox.ShowWithOptions(Localizer.Get("screen.withdrawal.error.not_enough_margin"), text,
						MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
				}
				else if (responce.Contains("Account Operation with type Withdraw is not allowed for your user, please contact your broker"))
				{
					AdvancedMessageBox.ShowWithOptions(Localizer.Get("screen.withdrawal.error.not_allowed"), text,
						MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
				}
				else
				{
					var message = Utils.ExtractMessage(responce, "");

					if (string.IsNullOrEmpty(message) == false)
					{
						AdvancedMessageBox.ShowWithOptions(message, text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
					}
					else
					{
						AdvancedMessageBox.ShowWithOptions(responce, text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
					}
				}
			}
			else
			{
				AdvancedMessageBox.ShowWithOptions(Localizer.Get("screen.withdrawal.error.UnableToBlock"), text,
					MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
			}
		}

		/// <summary>
		/// Worker body queued after an accepted response. It calls ThreadPoolHelper.SafeLoop with
		/// 15, 1000 and IsToTransferZero, then re-evaluates the button and error text on the UI
		/// thread if the button still has a handle. Exceptions are ignored.
		/// </summary>
		private void UpdateAmountBlockAsync(Object obj)
		{
			try
			{
				ThreadPoolHelper.SafeLoop(15, 1000, new ConditionCheck(IsToTransferZero));
				if (executeButton.Created)
					executeButton.BeginInvoke(new ActionCallback(UpdateText));
			}
			catch (Exception)
			{
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			CloseWindow();
		}

		/// <summary>
		/// Unsubscribes from connection changes and from the main form's repopulate event, then
		/// destroys the lookup and sets it to null, so a repeated Dispose does not destroy it
		/// again. The component container is disposed only when disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			application.Session.RemoveConnectionStatusEvent(HandleConnectionStatusChanged);
			if (MainForm.Instance != null)
				MainForm.Instance.RepopulateRequested -= RefreshLists;
			if (usersLookup != null)
			{
				usersLookup.Destroy();
				usersLookup = null;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Choosing another asset recomputes the balance, limits and fee layout for it.
		/// </summary>
		private void assetComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateAccountBalance();
		}

		/// <summary>
		/// Creates and lays out all controls. The positions and form size set here are the base
		/// values that SetWithdrawalCommissionVisibility shifts from, and the input, button, combo
		/// and lookup handlers are wired here.
		/// </summary>
		private void InitializeComponents()
		{
			withdrawsLabel = new AdvancedLabel();
			remainsLabel = new AdvancedLabel();
			availableFundsTitleLabel = new AdvancedLabel();
			balanceLabel = new AdvancedLabel();
			accountLabel = new AdvancedLabel();
			cancelButton = new AdvancedButton();
			executeButton = new AdvancedButton();
			withdrawalNumeric = new NumericInput();
			availableNumeric = new NumericInput();
			assetComboBox = new AdvancedComboBox();
			assetLabel = new AdvancedLabel();
			buttonsPanel = new AdvancedPanel();
			middlePanel = new AdvancedPanel();
			usersLookup = new AdvancedAccountLookup();
			withdrawalFeePanel = new AdvancedPanel();
			feeTitleLabel = new AdvancedLabel();
			requiredAmountTitleLabel = new AdvancedLabel();
			feeLabel = new AdvancedLabel();
			requiredAmountLabel = new AdvancedLabel();
			errorTextLabel = new AdvancedLabel();
			((ISupportInitialize)cancelButton).BeginInit();
			((ISupportInitialize)executeButton).BeginInit();
			((ISupportInitialize)withdrawalNumeric).BeginInit();
			((ISupportInitialize)availableNumeric).BeginInit();
			// Layout is suspended while properties are set and resumed at the end with a single
			// PerformLayout.
			buttonsPanel.SuspendLayout();
			SuspendLayout();
			// withdrawsLabel
			withdrawsLabel.AutoSize = true;
			withdrawsLabel.BackColor = Color.Transparent;
			withdrawsLabel.CustomBackColor = Color.Empty;
			withdrawsLabel.CustomForeColor = Color.Empty;
			withdrawsLabel.CustomShadowColor = Color.Empty;
			withdrawsLabel.Location = new Point(21, 33);
			withdrawsLabel.Name = "amountLabel";
			withdrawsLabel.ShowToolTip = false;
			withdrawsLabel.Size = new Size(66, 25);
			withdrawsLabel.TabIndex = 7;
			withdrawsLabel.Text = "Withdraws";
			withdrawsLabel.TextAlign = ContentAlignment.MiddleLeft;
			withdrawsLabel.TextAlignment = StringAlignment.Near;
			withdrawsLabel.TextLineAlignment = StringAlignment.Center;
			// remainsLabel
			remainsLabel.AutoSize = true;
			remainsLabel.BackColor = Color.Transparent;
			remainsLabel.CustomBackColor = Color.Empty;
			remainsLabel.CustomForeColor = Color.Empty;
			remainsLabel.CustomShadowColor = Color.Empty;
			remainsLabel.Location = new Point(21, 66);
			remainsLabel.Name = "avaliableLabel";
			remainsLabel.ShowToolTip = false;
			remainsLabel.Size = new Size(52, 25);
			remainsLabel.TabIndex = 8;
			remainsLabel.Text = "Remains";
			remainsLabel.TextAlign = ContentAlignment.MiddleLeft;
			remainsLabel.TextAlignment = StringAlignment.Near;
			remainsLabel.TextLineAlignment = StringAlignment.Center;
			// availableFundsTitleLabel
			availableFundsTitleLabel.AutoSize = true;
			availableFundsTitleLabel.BackColor = Color.Transparent;
			availableFundsTitleLabel.CustomBackColor = Color.Empty;
			availableFundsTitleLabel.CustomForeColor = Color.Empty;
			availableFundsTitleLabel.CustomShadowColor = Color.Empty;
			availableFundsTitleLabel.Location = new Point(21, 0);
			availableFundsTitleLabel.Name = "marginTitleLabel";
			availableFundsTitleLabel.ShowToolTip = false;
			availableFundsTitleLabel.Size = new Size(90, 25);
			availableFundsTitleLabel.TabIndex = 6;
			availableFundsTitleLabel.Text = "Avaliable funds";
			availableFundsTitleLabel.TextAlign = ContentAlignment.MiddleLeft;
			availableFundsTitleLabel.TextAlignment = StringAlignment.Near;
			availableFundsTitleLabel.TextLineAlignment = StringAlignment.Center;
			// balanceLabel
			balanceLabel.AutoSize = true;
			balanceLabel.BackColor = Color.Transparent;
			balanceLabel.CustomBackColor = Color.Empty;
			balanceLabel.CustomForeColor = Color.Empty;
			balanceLabel.CustomShadowColor = Color.Empty;
			balanceLabel.Location = new Point(143, 0);
			balanceLabel.Name = "marginLabel";
			balanceLabel.ShowToolTip = false;
			balanceLabel.Size = new Size(185, 25);
			balanceLabel.TabIndex = 10;
			balanceLabel.Text = "0.07 USD";
			balanceLabel.TextAlign = ContentAlignment.MiddleLeft;
			balanceLabel.TextAlignment = StringAlignment.Near;
			balanceLabel.TextLineAlignment = StringAlignment.Center;
			// accountLabel
			accountLabel.AutoSize = true;
			accountLabel.BackColor = Color.Transparent;
			accountLabel.CustomBackColor = Color.Empty;
			accountLabel.CustomForeColor = Color.Empty;
			accountLabel.CustomShadowColor = Color.Empty;
			accountLabel.Location = new Point(21, 8);
			accountLabel.Name = "accountLabel";
			accountLabel.ShowToolTip = false;
			accountLabel.Size = new Size(53, 25);
			accountLabel.TabIndex = 0;
			accountLabel.Text = "Account";
			accountLabel.TextAlign = ContentAlignment.MiddleLeft;
			accountLabel.TextAlignment = StringAlignment.Near;
			accountLabel.TextLineAlignment = StringAlignment.Center;
			// cancelButton
			cancelButton.AccessibleRole = AccessibleRole.PushButton;
			cancelButton.Checked = false;
			cancelButton.Cursor = Cursors.Default;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Image = null;
			cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
			cancelButton.LinkArea = new LinkArea(0, 0);
			cancelButton.Location = new Point(178, 20);
			cancelButton.MinimumDropDownSize = new Size(0, 0);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new Size(144, 25);
			cancelButton.TabIndex = 13;
			cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Secondary;
			cancelButton.Text = "Cancel";
			cancelButton.Tooltip = null;
			cancelButton.TooltipSubButton = null;
			cancelButton.Click += new EventHandler(cancelButton_Click);
			// executeButton
			executeButton.AccessibleRole = AccessibleRole.PushButton;
			executeButton.Checked = false;
			executeButton.Cursor = Cursors.Default;
			executeButton.DialogResult = DialogResult.None;
			executeButton.Image = null;
			executeButton.ImageAlign = ContentAlignment.MiddleLeft;
			executeButton.LinkArea = new LinkArea(0, 0);
			executeButton.Location = new Point(23, 20);
			executeButton.MinimumDropDownSize = new Size(0, 0);
			executeButton.Name = "executeButton";
			executeButton.Size = new Size(144, 25);
			executeButton.TabIndex = 12;
			executeButton.AdvancedButtonStyle = AdvancedButtonStyle.Primary;
			executeButton.Text = "Execute";
			executeButton.Tooltip = null;
			executeButton.TooltipSubButton = null;
			executeButton.Click += new EventHandler(executeButton_Click);
			// withdrawalNumeric
			withdrawalNumeric.SetIncrement(1M);
			withdrawalNumeric.SetShowUpDown(true);
			withdrawalNumeric.SetDefaultIncrement(1M);
			withdrawalNumeric.SetCustomBackColor(Color.Empty);
			withdrawalNumeric.Location = new Point(137, 33);
			withdrawalNumeric.Name = "withdrawalNumeric";
			withdrawalNumeric.Size = new Size(185, 25);
			withdrawalNumeric.TabIndex = 2;
			withdrawalNumeric.SetShowToolTip(true);
			withdrawalNumeric.SetTooltip(null);
			withdrawalNumeric.ValueChanged += new EventHandler(withdrawalNumeric_ValueChanged);
			// availableNumeric
			availableNumeric.SetIncrement(1M);
			availableNumeric.SetShowUpDown(true);
			availableNumeric.SetDefaultIncrement(1M);
			availableNumeric.SetCustomBackColor(Color.Empty);
			availableNumeric.Location = new Point(137, 66);
			availableNumeric.Name = "avaliableNumeric";
			availableNumeric.Size = new Size(185, 25);
			availableNumeric.TabIndex = 3;
			availableNumeric.SetShowToolTip(true);
			availableNumeric.SetTooltip(null);
			availableNumeric.ValueChanged += new EventHandler(avaliableNumeric_ValueChanged);
			// assetComboBox
			assetComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			assetComboBox.DroppedDown = false;
			assetComboBox.Location = new Point(137, 41);
			assetComboBox.MaxDisplayedItems = 10;
			assetComboBox.MaxDropDownWidth = 400;
			assetComboBox.MinDropDownWidth = 20;
			assetComboBox.Name = "asset1ComboBox";
			assetComboBox.SelectedIndex = -1;
			assetComboBox.SelectedItem = null;
			assetComboBox.Size = new Size(185, 25);
			assetComboBox.TabIndex = 62;
			assetComboBox.UseVisualStyleBackColor = true;
			assetComboBox.SelectedIndexChanged += new EventHandler(assetComboBox_SelectedIndexChanged);
			// assetLabel
			assetLabel.BackColor = Color.Transparent;
			assetLabel.CustomBackColor = Color.Empty;
			assetLabel.CustomForeColor = Color.Empty;
			assetLabel.CustomShadowColor = Color.Empty;
			assetLabel.Location = new Point(21, 41);
			assetLabel.Name = "asset1Label";
			assetLabel.ShowToolTip = false;
			assetLabel.Size = new Size(100, 25);
			assetLabel.TabIndex = 61;
			assetLabel.Text = "Asset:";
			assetLabel.TextAlign = ContentAlignment.MiddleLeft;
			assetLabel.TextAlignment = StringAlignment.Near;
			assetLabel.TextLineAlignment = StringAlignment.Center;
			// buttonsPanel
			buttonsPanel.BackColor = Color.Empty;
			// The error line lives in the button panel, so it moves with that panel when the
			// layout shifts.
			buttonsPanel.Controls.Add(errorTextLabel);
			buttonsPanel.Controls.Add(cancelButton);
			buttonsPanel.Controls.Add(executeButton);
			buttonsPanel.Dock = DockStyle.Bottom;
			buttonsPanel.Location = new Point(0, 259);
			buttonsPanel.Name = "buttonsPanel";
			buttonsPanel.Size = new Size(370, 72);
			buttonsPanel.TabIndex = 64;
			// usersLookup
			usersLookup.DropDownStyle = ComboBoxStyle.DropDownList;
			usersLookup.DroppedDown = false;
			usersLookup.Location = new Point(137, 8);
			usersLookup.MaxDisplayedItems = 10;
			usersLookup.MaxDropDownWidth = 400;
			usersLookup.MinDropDownWidth = 20;
			usersLookup.MinimumSize = new Size(47, 21);
			usersLookup.Name = "usersLookup";
			usersLookup.SelectedIndex = -1;
			usersLookup.SelectedInstrument = null;
			usersLookup.SelectedItem = null;
			usersLookup.SelectedItems = "";
			usersLookup.Size = new Size(200, 25);
			usersLookup.TabIndex = 57;
			// Lookup selection changes drive usersLookup_userIdSelected, which sets the account
			// and commission plan.
			usersLookup.SelectedItemsChanged += new AccountChangedHandler(usersLookup_userIdSelected);
			// withdrawalFeePanel
			withdrawalFeePanel.Controls.Add(feeTitleLabel);
			withdrawalFeePanel.Controls.Add(feeLabel);
			withdrawalFeePanel.Controls.Add(requiredAmountTitleLabel);
			withdrawalFeePanel.Controls.Add(requiredAmountLabel);
			withdrawalFeePanel.Location = new Point(0, 176);
			withdrawalFeePanel.Name = "withdrawalFeePanel";
			withdrawalFeePanel.Size = new Size(370, 58);
			// middlePanel
			middlePanel.Controls.Add(balanceLabel);
			middlePanel.Controls.Add(availableFundsTitleLabel);
			middlePanel.Controls.Add(withdrawalNumeric);
			middlePanel.Controls.Add(withdrawsLabel);
			middlePanel.Controls.Add(availableNumeric);
			middlePanel.Controls.Add(remainsLabel);
			middlePanel.Location = new Point(0, 76);
			middlePanel.Name = "middlePanel";
			middlePanel.Size = new Size(370, 99);
			middlePanel.BackColor = Color.Empty;
			// feeTitleLabel
			feeTitleLabel.AutoSize = true;
			feeTitleLabel.BackColor = Color.Transparent;
			feeTitleLabel.CustomBackColor = Color.Empty;
			feeTitleLabel.CustomForeColor = Color.Empty;
			feeTitleLabel.CustomShadowColor = Color.Empty;
			feeTitleLabel.Location = new Point(21, 0);
			feeTitleLabel.Name = "feeTitleLabel";
			feeTitleLabel.ShowToolTip = false;
			feeTitleLabel.Size = new Size(66, 14);
			feeTitleLabel.TabIndex = 7;
			feeTitleLabel.TextAlign = ContentAlignment.MiddleLeft;
			feeTitleLabel.TextAlignment = StringAlignment.Near;
			feeTitleLabel.TextLineAlignment = StringAlignment.Center;
			// feeLabel
			feeLabel.AutoSize = true;
			feeLabel.BackColor = Color.Transparent;
			feeLabel.CustomBackColor = Color.Empty;
			feeLabel.CustomForeColor = Color.Empty;
			feeLabel.CustomShadowColor = Color.Empty;
			feeLabel.Location = new Point(142, 0);
			feeLabel.Name = "feeLabel";
			feeLabel.ShowToolTip = false;
			feeLabel.Size = new Size(200, 14);
			feeLabel.TabIndex = 7;
			feeLabel.Text = "0";
			feeLabel.TextAlign = ContentAlignment.MiddleLeft;
			feeLabel.TextAlignment = StringAlignment.Near;
			feeLabel.TextLineAlignment = StringAlignment.Center;
			// requiredAmountTitleLabel
			requiredAmountTitleLabel.AutoSize = true;
			requiredAmountTitleLabel.BackColor = Color.Transparent;
			requiredAmountTitleLabel.CustomBackColor = Color.Empty;
			requiredAmountTitleLabel.CustomForeColor = Color.Empty;
			requiredAmountTitleLabel.CustomShadowColor = Color.Empty;
			requiredAmountTitleLabel.Location = new Point(21, 33);
			requiredAmountTitleLabel.Name = "requiredAmountTitleLabel";
			requiredAmountTitleLabel.ShowToolTip = false;
			requiredAmountTitleLabel.Size = new Size(66, 14);
			requiredAmountTitleLabel.TabIndex = 7;
			requiredAmountTitleLabel.TextAlign = ContentAlignment.MiddleLeft;
			requiredAmountTitleLabel.TextAlignment = StringAlignment.Near;
			requiredAmountTitleLabel.TextLineAlignment = StringAlignment.Center;
			// requiredAmountLabel
			requiredAmountLabel.AutoSize = true;
			requiredAmountLabel.BackColor = Color.Transparent;
			requiredAmountLabel.CustomBackColor = Color.Empty;
			requiredAmountLabel.CustomForeColor = Color.Empty;
			requiredAmountLabel.CustomShadowColor = Color.Empty;
			requiredAmountLabel.Location = new Point(142, 33);
			requiredAmountLabel.Name = "requiredAmountLabel";
			requiredAmountLabel.ShowToolTip = false;
			requiredAmountLabel.Size = new Size(200, 14);
			requiredAmountLabel.TabIndex = 7;
			requiredAmountLabel.Text = "0";
			requiredAmountLabel.TextAlign = ContentAlignment.MiddleLeft;
			requiredAmountLabel.TextAlignment = StringAlignment.Near;
			requiredAmountLabel.TextLineAlignment = StringAlignment.Center;
			// errorTextLabel
			errorTextLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			errorTextLabel.BackColor = Color.Transparent;
			errorTextLabel.CustomBackColor = Color.Empty;
			errorTextLabel.CustomForeColor = Color.Empty;
			errorTextLabel.CustomShadowColor = Color.Empty;
			errorTextLabel.Location = new Point(75, 51);
			errorTextLabel.Name = "errorTextLabel";
			errorTextLabel.Size = new Size(298, 15);
			errorTextLabel.TabIndex = 24;
			errorTextLabel.Text = "";
			errorTextLabel.TextAlign = ContentAlignment.MiddleLeft;
			errorTextLabel.TextAlignment = StringAlignment.Near;
			errorTextLabel.TextLineAlignment = StringAlignment.Center;
			// WithdrawalForm
			AutoScaleMode = AutoScaleMode.None;
			BackColor = Color.White;
			ClientSize = new Size(377, 265);
			Location = new Point(0, 74);
			// Initial size of 370 by 330; the constructor later sets the width to 348, and
			// SetWithdrawalCommissionVisibility sets the height.
			Size = new Size(370, 330);
			TabIndex = 63;
			Controls.Add(buttonsPanel);
			Controls.Add(withdrawalFeePanel);
			Controls.Add(middlePanel);
			Controls.Add(assetComboBox);
			Controls.Add(assetLabel);
			Controls.Add(usersLookup);
			Controls.Add(accountLabel);
			MaximizeBox = false;
			Name = "WithdrawalOperationScr";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "WithdrawalOperationScr";
			((ISupportInitialize)cancelButton).EndInit();
			((ISupportInitialize)executeButton).EndInit();
			((ISupportInitialize)withdrawalNumeric).EndInit();
			((ISupportInitialize)availableNumeric).EndInit();
			buttonsPanel.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Controls created in InitializeComponents; Dispose sets usersLookup to null, so code that
		/// can run after disposal must check it.
		/// </summary>
		private AdvancedLabel accountLabel;
		private NumericInput withdrawalNumeric;
		private NumericInput availableNumeric;
		private AdvancedLabel availableFundsTitleLabel;
		private AdvancedLabel withdrawsLabel;
		private AdvancedLabel remainsLabel;
		private AdvancedLabel balanceLabel;
		private AdvancedButton executeButton;
		private AdvancedButton cancelButton;
		private AdvancedAccountLookup usersLookup;
		private AdvancedComboBox assetComboBox;
		private AdvancedLabel assetLabel;
		private AdvancedPanel buttonsPanel;
		private AdvancedPanel middlePanel;
		private AdvancedPanel withdrawalFeePanel;
		private AdvancedLabel feeTitleLabel;
		private AdvancedLabel requiredAmountTitleLabel;
		private AdvancedLabel feeLabel;
		private AdvancedLabel requiredAmountLabel;
		private AdvancedLabel errorTextLabel;
	}
}
