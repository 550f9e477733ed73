/*
 * Owns a single HeatmapSettings created in the constructor and passes property, theme and disposal
 * calls straight to it. SerializeSettings wraps the settings' own element in a "heatmapSettings"
 * element; LoadSettings expects the parent of such wrappers and hands each wrapper to the
 * settings.
 */
using System;
using System.Collections;
using System.Xml;
using Charts;
using Resources;
// The view settings the heatmap's controls read (colours, fonts, labels): the heatmap's own settings, which this
// holder owns.
using ChartSettings = Heatmap2.HeatmapSettings;

namespace Heatmap2
{
    class HeatmapSettingsHolder : ViewSettingsProviderSimple, IThemeable, IPropertyProvider, IDisposable
    {
        private readonly HeatmapSettings heatmapSettings;
        private bool isDisposed;

        public ChartSettings ViewSettings => heatmapSettings;

        public ArrayList Properties
        {
            get
            {
                ArrayList arrayList = new ArrayList();
                // A fresh list on each call, so callers can change it without touching the
                // settings' own list.
                arrayList.AddRange(heatmapSettings.Properties);
                return arrayList;
            }
        }

        public void callBack(ArrayList properties)
        {
            heatmapSettings.callBack(properties);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless: the settings are disposed only once.
            if (!isDisposed)
            {
                if (disposing)
                {
                    heatmapSettings.Dispose();
                }        

                isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public XmlElement SerializeSettings(bool isCommon)
        {
            // The element comes from the shared settings document, so it can be appended into that
            // document's tree.
            XmlElement xmlElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("heatmapSettings");
            xmlElement.AppendChild(heatmapSettings.BuildXmlElement(isCommon));
            return xmlElement;
        }

        public void LoadSettings(XmlElement settings)
        {
            for (int i = 0; i < settings.ChildNodes.Count; i++)
            {
                // Only direct children are checked; if several match, each is loaded in document
                // order, and if none matches the settings stay as they were.
                if (settings.ChildNodes[i].NodeType == XmlNodeType.Element && settings.ChildNodes[i].Name == "heatmapSettings")
                {
                    heatmapSettings.LoadFromXml(settings.ChildNodes[i] as XmlElement);
                }
            }
        }

        public void ThemeChanged()
        {
            heatmapSettings.ThemeChanged();
        }
        
        public HeatmapSettingsHolder()
        {
            heatmapSettings = new HeatmapSettings();
        }
    }
}
