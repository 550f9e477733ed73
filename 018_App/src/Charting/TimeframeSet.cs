/*
 * A set of timeframes keyed by each TimeFrameInfo's CachedHash, read from and written to child
 * "aggregation" elements of the settings XML. Matches works as a filter in which an empty set
 * accepts every timeframe.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Charting3;

namespace Charting {
	public class TimeframeSet {
        public Dictionary<int, TimeFrameInfo> TimeFrames;

		public TimeframeSet() => this.TimeFrames = new Dictionary<int, TimeFrameInfo>();

		public static TimeframeSet FromXml(XmlNode what) {
			TimeframeSet localresult = new TimeframeSet();
			foreach (XmlElement node in what.ChildNodes) {
                // Only aggregation elements that carry a TFInfoValue attribute are read, and a
                // parsed result is kept only when TimeFrameInfo.AreNotEqual says it differs from
                // null. Two entries with the same CachedHash make Dictionary.Add throw.
                if (node.Name == "aggregation" && node.Attributes["TFInfoValue"] != null) {
                    TimeFrameInfo info = TimeFrameInfo.FromXmlNode(node) as TimeFrameInfo;
                    if (TimeFrameInfo.AreNotEqual(info, null))
                        localresult.TimeFrames.Add(info.CachedHash, info);
                }
            }
			return localresult;
		}

		public void ToXml(XmlElement xml) {
            foreach (TimeFrameInfo instance in this.TimeFrames.Values) {
                // The new elements come from the shared settings document, so the target element
                // must belong to that same document for AppendChild to accept them.
                XmlElement el = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("aggregation");
                instance.AppendToXml(el);
                xml.AppendChild(el);
            }
		}

		public void Add(TimeFrameInfo info) => this.TimeFrames.Add(info.CachedHash, info);

		/// <summary>
		/// A null timeframe also matches. Otherwise the match is a key lookup by CachedHash, so
		/// timeframes with equal hashes count as the same.
		/// </summary>
		public bool Matches(TimeFrameInfo otherTf) {
            if (this.TimeFrames.Count == 0 || TimeFrameInfo.AreEqual(otherTf, null))
                return true;
            int key = otherTf.CachedHash;
            return this.TimeFrames.ContainsKey(key);
		}
	}
}
