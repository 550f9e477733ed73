using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradingIdeas;
using TradingStrategy = global::TradingIdeas.TradingIdea;

namespace Subscription;

public partial class SubscribeTradingStrategyScreen
{
	private IContainer components;

	// What the wizard was opened for: the strategy, the account it starts from (null: the current login) and the
	// mode (subscribe, modify, prompted); isSubscribed is set once the subscription request has gone through.
	private TradingStrategy strategy;
	private Account account;
	private SubscriptionMode mode;
	private bool isSubscribed;

	// The step pages, the index of the one shown and the page itself.
	private List<UserControl> steps;
	private int currentStep;
	private UserControl currentStepControl;

	// The controls InitializeComponent makes.
	private AdvancedLabel lblStrategyName;
	private AdvancedLabel lblSubscribers;
	private PictureBox pbSubscriber;
	private AdvancedLabel lblSignals;
	private PictureBox pbSignal;
	private Panel panelStepContent;
	private AdvancedButton btnAction2;
	private AdvancedButton btnAction1;
	private AdvancedLabel lblStep;
}
