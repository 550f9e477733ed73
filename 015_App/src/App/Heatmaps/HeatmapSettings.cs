/*
 * Combines a view settings store and an info window settings store behind one object, forwarding
 * property lists, callbacks, XML save and load, and theme changes to them. The constructor creates
 * both stores, but disposal reaches only the view store.
 */
using System;
using System.Collections;
using System.Xml;
using __ne232d7667f2d64a2a71181af;
using __n87bb056020327d43d71e143e;
namespace App.Heatmaps
{
	internal partial class HeatmapSettings : IHeatmapSettings, IPropertySource, __n504c72e75437c3d1dafdea31, IDisposable
	{
		public IViewSettings ViewSettings
		{
			get { return acha; }
		}
		public IInfoWindowSettings InfoWindowsSettings
		{
			get { return achb; }
		}
		public ArrayList Properties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				// Each call builds a new list, with the view properties first and then the info
				// window properties.
				arrayList.AddRange(acha.Properties);
				arrayList.AddRange(achb.Properties);
				return arrayList;
			}
		}
		public void callBack(ArrayList properties)
		{
			acha.callBack(properties);
			achb.callBack(properties);
		}
		protected virtual void Dispose(bool disposing)
		{
			// The flag makes any repeated Dispose call do nothing.
			if (achc)
			{
				return;
			}
			if (disposing)
			{
				acha.Dispose();
			}
			achc = true;
		}
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		public XmlElement ToXmlElement(bool isCommon)
		{
			XmlElement xmlElement = __nef878a19280230d8eab6f383.__n86ac001ce815b856fb3fb30e.CreateElement("heatmapSettings");
			xmlElement.AppendChild(acha.acif(isCommon));
			xmlElement.AppendChild(achb.acgy(isCommon));
			return xmlElement;
		}
		public void LoadFromXml(XmlElement settings)
		{
			// Only the direct children of settings are scanned, so callers pass the parent of a
			// heatmapSettings element. Each matching child is loaded into both stores in turn.
			for (int i = 0; i < settings.ChildNodes.Count; i++)
			{
				if (settings.ChildNodes[i].NodeType == XmlNodeType.Element && settings.ChildNodes[i].Name == "heatmapSettings")
				{
					acha.acig(settings.ChildNodes[i] as XmlElement);
					achb.acgz(settings.ChildNodes[i] as XmlElement);
				}
			}
		}
		public void ThemeChanged()
		{
			acha.ThemeChanged();
		}
		public HeatmapSettings()
		{
			acha = new ViewSettingsStore();
			achb = new InfoWindowSettingsStore();
		}
	}
}
