/*
 * Makes the advanced order entry panel use a ProtectiveOrdersPanel with confirmations kept on.
 * When the panel is detached, it sizes the window to that control's height. The constructor
 * ignores its argument and always passes the shared app context to the base.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Trading.Protective;
using Core2;
using Resources;
using ApplicationHost = Charting.UserSession;

namespace App.Panels;

public partial class RiskCalculatorPanel : AdvancedOrderEntryPanel
{
	public RiskCalculatorPanel(global::Charting.AppContext application)
		: base(global::Charting.AppContext.Instance, null, hideOrderMessages: true, autoSyncCaptionWithSymbol: true)
	{
		InitializeComponent();
		HelpTopic = string.Empty;
	}

	public override string ToString()
	{
		return "NAME_RISK_CALCULATOR_PANEL";
	}

	public override string PanelHeader => global::Charting.Localization2.Translate("panel.orderEntry");

	public override OrderEntry.AdvancedOrderEntry CreateAdvancedOE(ApplicationHost app, SessionSettings sessionSettings, bool useDefaultSymbolLookupSelection)
	{
		return new ProtectiveOrdersPanel(app, sessionSettings, useDefaultSymbolLookupSelection)
		{
			IsSkipConfirmation = false
		};
	}

	protected override void oePanel_HeightChanged(Size s)
	{
		if (IsDetached)
		{
			IsSizeFixed = true;
			base.MinimumSize = new Size(632, OrderEntryControl.Height);
			// Example: a 600x400 control gives a 608x431 window, with the minimum width held at
			// 632.
			base.Size = new Size(s.Width + 8, s.Height + 30 + 1);
		}
		// The layout is recalculated whether or not the panel is detached.
		layoutHost.RecalculateLayout();
	}

	public override void UpdateItemsAsync()
	{
		// The refresh runs only when the control really is a ProtectiveOrdersPanel.
		base.UpdateItemsAsync();
		(OrderEntryControl as ProtectiveOrdersPanel)?.RefreshAdvancedPanel();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new Container();
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(670, 450);
		Text = "RiskCalculatorPanel";
	}
}
