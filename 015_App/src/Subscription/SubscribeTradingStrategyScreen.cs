/*
 * A modal WinForms wizard that subscribes accounts to a trading strategy or, in Modify mode,
 * changes or removes an existing subscription. InitializeSteps builds the list of step controls,
 * docks them into panelStepContent and shows the first one. currentStep indexes that list and is
 * shared by both button handlers, which move it and call ShowStep to switch visibility, button
 * texts and the step label. While the dialog is shown, a GUI timer keeps the second button enabled
 * only when the current step allows advancing. Theme and localization calls are passed on to every
 * step that implements those interfaces.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using Dispatch;
using Localization;
using NetTrader;
using OrderEntry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TradingIdeas;
using TradingStrategy = global::TradingIdeas.TradingIdea;

namespace Subscription;

[ScreenName("SubscribeTradingStrategyScreen")]
public partial class SubscribeTradingStrategyScreen : AdvancedForm, IThemeChangeable, ILocalizable
{
	private bool IsModifyMode
	{
		get
		{
			return mode == SubscriptionMode.Modify;
		}
	}

	private bool IsFirstStep
	{
		get
		{
			// Uses <= so any index at or below zero counts as the first step.
			return currentStep <= 0;
		}
	}

	/// <summary>
	/// With a single step, as in Modify mode, index 0 is both the first and the last step.
	/// </summary>
	private bool IsLastStep => currentStep >= steps.Count - 1;

	private ISubscriptionCachedService SubscriptionService => ServiceLocator.CurrentUser().Session.DCache.SubscriptionService;

	public SubscribeTradingStrategyScreen(TradingStrategy strategy, Account account = null, SubscriptionMode mode = SubscriptionMode.Subscribe)
	{
		// Must run before InitializeSteps, which fills the labels and adds steps to
		// panelStepContent; ThemeChanged and Localize then need the steps list to exist.
		InitializeComponent();
		this.strategy = strategy;
		this.mode = mode;
		this.account = account;
		InitializeSteps();
		ThemeChanged();
		Localize();
	}

	private void OnCloseRequested(object sender, EventArgs eventArgs)
	{
		CloseScreen();
	}

	private void CloseScreen()
	{
		// When called from a thread other than the form's, re-invokes itself on the form's thread
		// before closing.
		if (base.InvokeRequired)
		{
			Invoke(new MethodInvoker(CloseScreen));
		}
		else
		{
			Close();
		}
	}

	public static void ShowScreen(TradingStrategy strategy, SubscriptionMode mode = SubscriptionMode.Subscribe)
	{
		using SubscribeTradingStrategyScreen screen = new SubscribeTradingStrategyScreen(strategy, null, mode);
		screen.ShowDialog();
	}

	protected override void OnShown(EventArgs e)
	{
		base.OnShown(e);
		// Attached here and detached in OnClosed, so the timer stops calling UpdateNextButton once
		// the form is closed.
		MainForm.Instance.GuiTimerTick1Elapsed += UpdateNextButton;
		// Registers OnCloseRequested with the current user's connections so that it can close this
		// dialog.
		ServiceLocator.CurrentUser().Connections().AddHandler(OnCloseRequested);
	}

	protected override async void OnClosed(EventArgs e)
	{
		base.OnClosed(e);
		MainForm.Instance.GuiTimerTick1Elapsed -= UpdateNextButton;
		ServiceLocator.CurrentUser().Connections().RemoveHandler(OnCloseRequested);
		Connection2 connection = ServiceLocator.CurrentUser().Connections().GetConnections().FirstOrDefault();
		// On close, a Standard-level account that reached this dialog in Prompted mode without
		// subscribing dismisses the strategy for the session's current account. Only the first
		// connection is checked, and an empty list yields null.
		if (connection != null && connection.GetAccountLevel() == AccountLevel.Standard && mode == SubscriptionMode.Prompted && !isSubscribed)
		{
			await SubscriptionService.DismissAsync(strategy, ServiceLocator.CurrentUser().Session.CurrentAccount().Account);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			components?.Dispose();
		}
		base.Dispose(disposing);
	}

	private bool IsNextStepAllowed()
	{
		// A step that does not implement IStepPage never blocks advancing.
		bool flag = true;
		IStepPage stepPage = currentStepControl as IStepPage;
		if (stepPage != null)
		{
			flag = stepPage.IsNextStepAllowed;
		}
		return flag;
	}

	private T GetStep<T>() where T : UserControl
	{
		// Returns the first step of type T, or null if the list has none.
		return steps.OfType<T>().FirstOrDefault();
	}

	private void ShowStep(int step = 0)
	{
		SuspendLayout();
		for (int num = 0; num < steps.Count; num++)
		{
			bool flag = num == step;
			steps[num].Visible = flag;
			if (flag)
			{
				currentStepControl = steps[num];
			}
		}
		// In Modify mode this button is always shown as Unsubscribe; otherwise it acts as Previous
		// and is hidden on the first step.
		btnAction1.Visible = IsModifyMode || !IsFirstStep;
		UpdateButtonTexts();
		UpdateStepLabel();
		ResumeLayout();
	}

	private void UpdateButtonTexts()
	{
		string text = (IsModifyMode ? "tradingIdeas.SubscriptionScreen.NextButton.UnsubscribeText" : "tradingIdeas.SubscriptionScreen.NextButton.PrevText");
		btnAction1.Text = Localizer.GetString(text);
		string key;
		if (IsModifyMode)
		{
			key = "tradingIdeas.SubscriptionScreen.NextButton.ModifyText";
		}
		else if (IsLastStep)
		{
			key = "tradingIdeas.SubscriptionScreen.NextButton.SubscribeText";
		}
		else
		{
			text = "tradingIdeas.SubscriptionScreen.NextButton.NextText";
			key = text;
		}
		btnAction2.Text = Localizer.GetString(key);
	}

	public void ThemeChanged()
	{
		// Can run again after a theme switch, so it reassigns every themed colour, font and image.
		lblStrategyName.CustomForeColor = ThemeManager.Current2().ThemePalette.TradingIdeas_StrategyCard_NameColor;
		lblStrategyName.CustomShadowColor = ThemeManager.Current2().ThemePalette.LabelShadowColor;
		lblStrategyName.Font = ThemeManager.Current2().ThemePalette.Font_17_5px_regular;
		lblSubscribers.CustomForeColor = ThemeManager.Current2().ThemePalette.TradingIdeas_StrategyCard_NameColor;
		lblSubscribers.CustomShadowColor = ThemeManager.Current2().ThemePalette.LabelShadowColor;
		lblSubscribers.Font = ThemeManager.Current2().ThemePalette.Font_12px_regular;
		lblSignals.CustomForeColor = ThemeManager.Current2().ThemePalette.TradingIdeas_StrategyCard_NameColor;
		lblSignals.CustomShadowColor = ThemeManager.Current2().ThemePalette.LabelShadowColor;
		lblSignals.Font = ThemeManager.Current2().ThemePalette.Font_12px_regular;
		lblStep.CustomForeColor = ThemeManager.Current2().ThemePalette.TradingIdeas_CurrentStep;
		lblStep.CustomShadowColor = ThemeManager.Current2().ThemePalette.LabelShadowColor;
		lblStep.Font = ThemeManager.Current2().ThemePalette.Font_13px_regular;
		pbSignal.Image = ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.signals_posted.png");
		pbSubscriber.Image = ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.subscribers.png");
		IEnumerable<IThemeChangeable> enumerable = steps.OfType<IThemeChangeable>();
		foreach (IThemeChangeable item in enumerable)
		{
			item.ThemeChanged();
		}
	}

	public void Localize()
	{
		Text = Localizer.GetString("tradingIdeas.SubscriptionScreen.Title");
		// Button texts depend on mode and step, so they are refreshed along with the title.
		UpdateButtonTexts();
		IEnumerable<ILocalizable> enumerable = steps.OfType<ILocalizable>();
		foreach (ILocalizable item in enumerable)
		{
			item.Localize();
		}
	}

	private void btnAction1_Click(object sender, EventArgs e)
	{
		if (IsModifyMode)
		{
			Unsubscribe();
		}
		else if (!IsFirstStep)
		{
			// The index is decremented before ShowStep reads it.
			ShowStep(--currentStep);
		}
	}

	private void Unsubscribe()
	{
		// One or no subscribed accounts selects the single-account text; two or more select the
		// multiple-account text.
		string text = ((strategy.GetSubscribedAccounts().ToList().Count <= 1) ? Localizer.GetString("tradingIdeas.SubscriptionScreen.UnsubsccribeMessageBox.SingleAccText") : Localizer.GetString("tradingIdeas.SubscriptionScreen.UnsubsccribeMessageBox.MultipleAccText"));
		string caption = Localizer.GetString("tradingIdeas.SubscriptionScreen.UnsubsccribeMessageBox.Title");
		if (AdvancedMessageBox.ShowWithOptions(text, caption, MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true) == DialogResult.Yes)
		{
			// Unsubscribing runs on the thread pool over a copy of the account list, and the
			// dialog closes without waiting for it.
			ThreadPoolHelper.QueueWork(delegate
			{
				foreach (Account item in strategy.GetSubscribedAccounts().ToList())
				{
					SubscriptionService.Unsubscribe(strategy, item);
				}
			});
			Close();
		}
	}

	private void btnAction2_Click(object sender, EventArgs e)
	{
		// Modify mode and the last step go to Subscribe; a step that is not allowed to advance
		// does nothing.
		if (IsModifyMode || IsLastStep)
		{
			Subscribe();
		}
		else if (IsNextStepAllowed())
		{
			ShowStep(++currentStep);
		}
	}

	private async void Subscribe()
	{
		// Both step layouts include a Step2AccountsSelectionControl, so this lookup finds one in
		// every mode.
		Step2AccountsSelectionControl accountsSelection = GetStep<Step2AccountsSelectionControl>();
		List<AccountAmount> list = accountsSelection.GetAccountAmounts();
		await SubscriptionService.SubscribeAsync(strategy, list);
		// Set only after SubscribeAsync completes, so that OnClosed skips the Prompted-mode
		// dismissal.
		isSubscribed = true;
		Close();
	}

	private void InitializeSteps()
	{
		lblStrategyName.Text = strategy.Name;
		lblSignals.Text = strategy.SignalCount.ToString();
		lblSubscribers.Text = strategy.SubscriberCount.ToString();
		// Modify mode builds one step; the other modes build three: details, account selection,
		// risk disclosure.
		steps = new List<UserControl>();
		if (IsModifyMode)
		{
			steps.Add(new Step2AccountsSelectionControl(strategy, account));
		}
		else
		{
			steps.Add(new Step1StrategyDetailsControl(strategy));
			steps.Add(new Step2AccountsSelectionControl(strategy, account));
			steps.Add(new RiskDisclosureControl());
		}
		foreach (UserControl item in steps)
		{
			item.Dock = DockStyle.Fill;
			panelStepContent.Controls.Add(item);
		}
		ShowStep();
	}

	private void UpdateNextButton()
	{
		// Polled by the GUI timer; in Modify mode or on the last step this also gates the
		// Subscribe action.
		btnAction2.Enabled = IsNextStepAllowed();
	}

	private void UpdateStepLabel()
	{
		// Shows the position counted from one, e.g. index 1 of three steps gives "2/3".
		lblStep.Text = $"{currentStep + 1}/{steps.Count}";
	}

	private void lblStrategyName_Resize(object sender, EventArgs e)
	{
		// Keeps the step label right next to the auto-sized strategy name as the name's width
		// changes.
		lblStep.Left = lblStrategyName.Right;
	}

	/// <summary>
	/// Creates and positions the header labels, icons, step panel and two action buttons, and wires
	/// their Click and Resize handlers.
	/// </summary>
	private void InitializeComponent()
	{
		lblStrategyName = new AdvancedLabel();
		lblSubscribers = new AdvancedLabel();
		pbSubscriber = new PictureBox();
		lblSignals = new AdvancedLabel();
		pbSignal = new PictureBox();
		panelStepContent = new Panel();
		btnAction2 = new AdvancedButton();
		btnAction1 = new AdvancedButton();
		lblStep = new AdvancedLabel();
		((System.ComponentModel.ISupportInitialize)pbSubscriber).BeginInit();
		((System.ComponentModel.ISupportInitialize)pbSignal).BeginInit();
		((System.ComponentModel.ISupportInitialize)btnAction2).BeginInit();
		((System.ComponentModel.ISupportInitialize)btnAction1).BeginInit();
		SuspendLayout();
		lblStrategyName.AutoEllipsis = true;
		lblStrategyName.AutoSize = true;
		lblStrategyName.CustomBackColor = Color.Empty;
		lblStrategyName.CustomForeColor = Color.Empty;
		lblStrategyName.CustomShadowColor = Color.Empty;
		lblStrategyName.Location = new Point(10, 7);
		lblStrategyName.MaximumSize = new Size(255, 20);
		lblStrategyName.Name = "lblStrategyName";
		lblStrategyName.PreferSystemRenderingHint = false;
		lblStrategyName.ShowToolTip = true;
		lblStrategyName.Size = new Size(89, 14);
		lblStrategyName.TabIndex = 0;
		lblStrategyName.Text = "Strategy name";
		lblStrategyName.TextAlign = ContentAlignment.MiddleLeft;
		lblStrategyName.TextAlignment = StringAlignment.Near;
		lblStrategyName.TextLineAlignment = StringAlignment.Center;
		lblStrategyName.Resize += lblStrategyName_Resize;
		lblSubscribers.CustomBackColor = Color.Empty;
		lblSubscribers.CustomForeColor = Color.Empty;
		lblSubscribers.CustomShadowColor = Color.Empty;
		lblSubscribers.Location = new Point(359, 13);
		lblSubscribers.Name = "lblSubscribers";
		lblSubscribers.PreferSystemRenderingHint = false;
		lblSubscribers.ShowToolTip = false;
		lblSubscribers.Size = new Size(30, 14);
		lblSubscribers.TabIndex = 11;
		lblSubscribers.Text = "subs";
		lblSubscribers.TextAlign = ContentAlignment.MiddleLeft;
		lblSubscribers.TextAlignment = StringAlignment.Near;
		lblSubscribers.TextLineAlignment = StringAlignment.Center;
		pbSubscriber.Location = new Point(331, 9);
		pbSubscriber.Name = "pbSubscriber";
		pbSubscriber.Size = new Size(22, 22);
		pbSubscriber.TabIndex = 10;
		pbSubscriber.TabStop = false;
		lblSignals.CustomBackColor = Color.Empty;
		lblSignals.CustomForeColor = Color.Empty;
		lblSignals.CustomShadowColor = Color.Empty;
		lblSignals.Location = new Point(428, 13);
		lblSignals.Name = "lblSignals";
		lblSignals.PreferSystemRenderingHint = false;
		lblSignals.ShowToolTip = false;
		lblSignals.Size = new Size(30, 14);
		lblSignals.TabIndex = 9;
		lblSignals.Text = "signals";
		lblSignals.TextAlign = ContentAlignment.MiddleLeft;
		lblSignals.TextAlignment = StringAlignment.Near;
		lblSignals.TextLineAlignment = StringAlignment.Center;
		pbSignal.Location = new Point(400, 9);
		pbSignal.Name = "pbSignal";
		pbSignal.Size = new Size(22, 22);
		pbSignal.TabIndex = 8;
		pbSignal.TabStop = false;
		panelStepContent.Location = new Point(10, 39);
		panelStepContent.Name = "panelStepContent";
		panelStepContent.Size = new Size(466, 220);
		panelStepContent.TabIndex = 13;
		btnAction2.Checked = false;
		btnAction2.DialogResult = DialogResult.None;
		btnAction2.Group = null;
		btnAction2.Image = null;
		btnAction2.ImageAlign = ContentAlignment.MiddleLeft;
		btnAction2.ImageCheked = null;
		btnAction2.LinkArea = new LinkArea(0, 0);
		btnAction2.Location = new Point(369, 272);
		btnAction2.MinimumDropDownSize = new Size(0, 0);
		btnAction2.Name = "btnAction2";
		btnAction2.Size = new Size(100, 25);
		btnAction2.TabIndex = 12;
		btnAction2.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
		btnAction2.Text = "Next";
		btnAction2.Tooltip = null;
		btnAction2.TooltipSubButton = null;
		btnAction2.Click += btnAction2_Click;
		btnAction1.Checked = false;
		btnAction1.DialogResult = DialogResult.None;
		btnAction1.Group = null;
		btnAction1.Image = null;
		btnAction1.ImageAlign = ContentAlignment.MiddleLeft;
		btnAction1.ImageCheked = null;
		btnAction1.LinkArea = new LinkArea(0, 0);
		btnAction1.Location = new Point(263, 272);
		btnAction1.MinimumDropDownSize = new Size(0, 0);
		btnAction1.Name = "btnAction1";
		btnAction1.Size = new Size(100, 25);
		btnAction1.TabIndex = 14;
		btnAction1.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
		btnAction1.Text = "Unsubscribe";
		btnAction1.Tooltip = null;
		btnAction1.TooltipSubButton = null;
		btnAction1.Click += btnAction1_Click;
		lblStep.AutoSize = true;
		lblStep.CustomBackColor = Color.Empty;
		lblStep.CustomForeColor = Color.Empty;
		lblStep.CustomShadowColor = Color.Empty;
		lblStep.Location = new Point(105, 11);
		lblStep.Name = "lblStep";
		lblStep.PreferSystemRenderingHint = false;
		lblStep.ShowToolTip = false;
		lblStep.Size = new Size(77, 14);
		lblStep.TabIndex = 15;
		lblStep.Text = "Current step";
		lblStep.TextAlign = ContentAlignment.MiddleLeft;
		lblStep.TextAlignment = StringAlignment.Near;
		lblStep.TextLineAlignment = StringAlignment.Center;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(482, 327);
		base.Controls.Add(lblStep);
		base.Controls.Add(btnAction1);
		base.Controls.Add(panelStepContent);
		base.Controls.Add(btnAction2);
		base.Controls.Add(lblSubscribers);
		base.Controls.Add(pbSubscriber);
		base.Controls.Add(lblSignals);
		base.Controls.Add(pbSignal);
		base.Controls.Add(lblStrategyName);
		base.FormBorderStyle = FormBorderStyle.FixedSingle;
		base.MaximizeBox = false;
		base.Name = "SubscribeTradingStrategyScreen";
		base.StartPosition = FormStartPosition.CenterParent;
		Text = "SubscribeTradingStrategyScreen";
		((System.ComponentModel.ISupportInitialize)pbSubscriber).EndInit();
		((System.ComponentModel.ISupportInitialize)pbSignal).EndInit();
		((System.ComponentModel.ISupportInitialize)btnAction2).EndInit();
		((System.ComponentModel.ISupportInitialize)btnAction1).EndInit();
		ResumeLayout(performLayout: false);
		PerformLayout();
	}
}
