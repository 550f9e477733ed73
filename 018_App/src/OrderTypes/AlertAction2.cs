/*
 * A base action bound to one owning alert: Run, AntiRun, callBack and Dispose do nothing,
 * Properties is empty and Clone returns null, so behavior comes from overrides. Its XML element
 * holds only Enabled, and loading keeps Enabled unchanged when that attribute is missing.
 */
using System;
using System.Collections;
using System.Xml;
using Charting;

namespace OrderTypes
{
	public class AlertAction2 : ActionBase, IDisposable
	{
		public Alert OwnerAlert;

		public bool Enabled = true;

		public AlertAction2(Alert alert)
		{
			OwnerAlert = alert;
		}

		public virtual void Run(object obj)
		{
		}

		public virtual void AntiRun(object obj)
		{
		}

		public virtual XmlElement XmlSettings
		{
			get
			{
				XmlElement xmlElement = SettingsXmlStore.XmlDocumentProvider.CreateElement("Action");
				xmlElement.SetAttribute("Enabled", Enabled.ToString());
				return xmlElement;
			}
			set
			{
				if (value.Attributes["Enabled"] != null)
				{
					Enabled = bool.Parse(value.Attributes["Enabled"].Value);
				}
			}
		}

		public virtual ArrayList Properties
		{
			get
			{
				return new ArrayList();
			}
		}

		public virtual void callBack(ArrayList v)
		{
		}

		public virtual object Clone(Alert alert)
		{
			return null;
		}

		public virtual void Dispose()
		{
		}
	}
}
