/*
 * Table alert action, code 5, that drives a TableItemBase's AlertVisible flag. It keeps no
 * settings beyond the base's, so Clone copies only Enabled and the XML adds just the action code.
 */
using System.ComponentModel;
using System.Xml;
using Alert = OrderTypes.Alert;
using TableItemBase = Accounts.TableItemBase;
namespace TableAlerts;

public class HidingAlert : AlertAction2
{
	public HidingAlert(Alert alert)
		: base(alert)
	{
		// The name is a fixed literal rather than a translated string.
		cya = "Hiding";
	}

	public override int GetActionCode()
	{
		return 5;
	}

	public override void Run(object obj)
	{
		// Run lets the row be shown (the filter matches it) and AntiRun hides it; other targets are ignored.
		if (obj is TableItemBase)
		{
			((TableItemBase)obj).AlertVisible = true;
		}
	}

	public override void AntiRun(object obj)
	{
		if (obj is TableItemBase)
		{
			((TableItemBase)obj).AlertVisible = false;
		}
	}

	public override object Clone(Alert newAlert)
	{
		return new HidingAlert(newAlert)
		{
			Enabled = Enabled
		};
	}

	[Browsable(false)]
	public override XmlElement XmlSettings
	{
		get
		{
			XmlElement xmlSettings = base.XmlSettings;
			xmlSettings.SetAttribute("ActionCode", GetActionCode().ToString());
			return xmlSettings;
		}
		set
		{
			base.XmlSettings = value;
		}
	}
}
