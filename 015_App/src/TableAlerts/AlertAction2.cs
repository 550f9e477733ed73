/*
 * Base for table alert actions: it maps numeric action codes to display labels and to concrete
 * action objects, and gives subclasses a text slot that ToString returns plus a helper for logging
 * alert messages. An alert builds its actions through CreateActionByCode2, and each action posts
 * messages under its owning alert's name through ShowAlertMessage.
 */
using System;
using Alert = OrderTypes.Alert;

namespace TableAlerts
{
public abstract partial class AlertAction2 : OrderTypes.AlertAction2
{
	/// <summary>
	/// Codes 2 and 4 to 8 have labels, and any other code yields an empty string; keep this list in
	/// step with CreateActionByCode2.
	/// </summary>
	public static string GetActionLabel(int code)
	{
		switch (code)
		{
		case 2:
			return Charting.Localization2.Translate("screen.tableAlerts.action.sound");
		case 4:
			return Charting.Localization2.Translate("screen.tableAlerts.action.coloring");
		case 5:
			return "Hiding";
		case 6:
			return Charting.Localization2.Translate("screen.tableAlerts.action.placeOrder");
		case 7:
			return Charting.Localization2.Translate("screen.tableAlerts.action.cancelOrder");
		case 8:
			return Charting.Localization2.Translate("screen.tableAlerts.action.closePosition");
		default:
			return string.Empty;
		}
	}

	public override string ToString()
	{
		return this.cya;
	}

	/// <summary>
	/// Unlike GetActionLabel, an unknown code such as 3 throws here instead of returning a default.
	/// </summary>
	public static AlertAction2 CreateActionByCode2(int code, OrderTypes.Alert alert)
	{
		switch (code)
		{
		case 2:
			return new PlaySoundAction(alert);
		case 4:
			return new ColoringAlert(alert);
		case 5:
			return new HidingAlert(alert);
		case 6:
			return new PlaceOrderAlert(alert);
		case 7:
			return new CancewelroToction(alert);
		case 8:
			return new ClosePositionAction(alert);
		default:
			throw new Exception("CreateActionByCode(): Illegal code");
		}
	}

	protected void ShowAlertMessage(string text)
	{
		// The message goes to the event log (an alert entry, stamped with the server time) only when a
		// session and account data exist and the action has an owning alert; otherwise nothing is shown.
		if (Charting.AppContext.Instance != null && global::Charting.UserSession.Current != null && OrderTypes.EventLogger.Instance != null && this.OwnerAlert != null)
		{
			com.TalnoNor.Trading.util.Utils.Log("Alert: " + this.OwnerAlert.Name, text, OrderTypes.QuoteField2.Alert, default(Trading.Orders.QuoteField), false);
		}
	}

	public AlertAction2(OrderTypes.Alert alert)
		: base(alert)
	{
		this.cya = "";
	}

	public string GetDefaultText()
	{
		return "";
	}

	/// <summary>
	/// Passes null as the run argument, so a Run override must accept a null object.
	/// </summary>
	public void RunManually()
	{
		this.Run(null);
	}
}
}
