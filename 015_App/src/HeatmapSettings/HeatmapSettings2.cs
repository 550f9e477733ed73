/*
 * Combines two settings groups, a HeatmapSettings3 in acha and a HeatmapInfoWindowSettings in
 * achb, behind one settings interface. Each call to properties, apply callbacks, XML save or load
 * is forwarded to both groups in the same order, acha first.
 */
using Rectangle = System.Drawing.Rectangle;
using System.Collections;
using System;
using System.Drawing;
using AppPaths;
using __ncf88a5bc985c1d716010ee63;
using System.Xml;

namespace HeatmapSettings {

    internal partial class HeatmapSettings2 : IDisposable, IAreaSelector, ISettingsGroup, HeatMapSettings {
        public ISettingsProvider ViewSettings {
            get {
                return acha;
            }
        }

        public HeatmapSettingsBase InfoWindowsSettings {
            get {
                return achb;
            }
        }
        /// <summary>
        /// A new list is built on each read, acha's entries before achb's, so changing it does not
        /// change either group's own list.
        /// </summary>
        public ArrayList Properties {
            get {
                ArrayList a = new ArrayList();
                a.AddRange(acha.Properties);
                a.AddRange(achb.Properties);
                return a;
            }
        }

        /// <summary>
        /// Both groups receive the same combined list.
        /// </summary>
        public void callBack(ArrayList properties) { //Callback for apply changes call
            acha.callBack(properties);
            achb.callBack(properties);
        }

        protected virtual void Dispose(bool disposing) {
            // achc makes later calls do nothing; only acha is disposed.
            if (!achc) {
                if (disposing) {
                    acha.Dispose();
                }
                achc = true;
            }
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public XmlElement SaveToXml(bool isCommon) { //toXmlElement method, uses for Settings saving
            // LoadFromXml searches its argument's children for this element name, so loading
            // expects the parent of the element saved here.
            XmlElement a = XmlDocumentFactory.xmlDoc.CreateElement("heatmapSettings");
            a.AppendChild(acha.ToXml(isCommon));
            a.AppendChild(achb.ToXml(isCommon));
            return a;
        }

        public void LoadFromXml(XmlElement settings) { //loadFromXmlElement method, uses for Settings loading
            // Every child element with this name is passed to both groups, in document order.
            for (int a = 0; a < settings.ChildNodes.Count; a++) {
                if (settings.ChildNodes[a].NodeType == XmlNodeType.Element && settings.ChildNodes[a].Name == "heatmapSettings") {
                    acha.LoadFromXml(settings.ChildNodes[a] as XmlElement);
                    achb.FromXml(settings.ChildNodes[a] as XmlElement);
                }
            }
        }
        public void ThemeChanged() {
            acha.ThemeChanged();
        }
        public HeatmapSettings2() {
            acha = new HeatmapSettings3();
            achb = new HeatmapInfoWindowSettings();
        }
    }
}
