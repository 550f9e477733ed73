/*
 * Alert action that plays a sound file when its alert fires and does nothing when the alert
 * clears. The path defaults to Sounds\alert.wav under the startup folder if that file exists. It
 * is saved in the XML settings and edited through a "path" property item, which callBack reads
 * back.
 */
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace TableAlerts
{
public partial class PlaySoundAction : AlertAction2
{
	public PlaySoundAction(OrderTypes.Alert alert)
		: base(alert)
	{
		this.cym = "";
		this.cya = AlertAction2.GetActionLabel(2);
		// If the default file is missing, the path stays empty.
		if (File.Exists(Application.StartupPath + "\\Sounds\\alert.wav"))
		{
			this.cym = Application.StartupPath + "\\Sounds\\alert.wav";
		}
	}

	public string SoundPath
	{
		get
		{
			return this.cym;
		}
		set
		{
			this.cym = value;
		}
	}

	public override int GetActionCode()
	{
		return 2;
	}

	public override void Run(object obj)
	{
		// Plays once each time the row starts matching, unless sounds are turned off.
		App.Sounds.SoundManager.PlayFile(this.cym, false);
	}

	public override void AntiRun(object obj)
	{
	}

	public override object Clone(OrderTypes.Alert newAlert)
	{
		// The label is set by the constructor, so only Enabled and the path need copying.
		return new PlaySoundAction(newAlert)
		{
			Enabled = this.Enabled,
			cym = this.cym
		};
	}

	[Browsable(false)]
	public override XmlElement XmlSettings
	{
		get
		{
			XmlElement xmlSettings = base.XmlSettings;
			xmlSettings.SetAttribute("ActionCode", this.GetActionCode().ToString());
			xmlSettings.SetAttribute("SoundPath", this.cym);
			return xmlSettings;
		}
		set
		{
			base.XmlSettings = value;
			// The element must carry a SoundPath attribute, or reading its Value fails.
			this.cym = value.Attributes["SoundPath"].Value;
		}
	}

	public override ArrayList Properties
	{
		get
		{
			ArrayList properties = base.Properties;
			// The "path" name must match the one callBack looks up.
			PropertyItem pathProperty = new PropertyItem("path", (object)this.cym, 17, "property.appearance", new object[] { com.TalnoNor.Trading.util.FileTypesClassifier.ftSounds });
			pathProperty.Caption = Charting.Localization2.Translate("property.PathToFile");
			properties.Add(pathProperty);
			return properties;
		}
	}

	public override void callBack(ArrayList v)
	{
		base.callBack(v);
		PropertyItem pathProperty = PropertyItem.Find(v, "path");
		if (pathProperty != null)
		{
			this.SoundPath = pathProperty.Value.ToString();
		}
	}
}
}
