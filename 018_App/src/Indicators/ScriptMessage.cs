using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Indicators
{
    /// <summary>
    /// A line of a running script's journal (IScriptRuntime.PrintMessages): its text, when it was
    /// written, and whether the script raised it as an alert. A strategy saves its journal with
    /// its other settings (ToXml) and reads it back (ReadList).
    /// </summary>
    public class ScriptMessage
    {
        public ScriptMessage(string text, DateTime time, bool isAlert)
        {
            Text = text;
            Time = time;
            IsAlert = isAlert;
        }

        public string Text { get; set; }

        public DateTime Time { get; set; }

        public bool IsAlert { get; set; }

        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement element = document.CreateElement("message");
            element.SetAttribute("time", Time.Ticks.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("alert", IsAlert ? "1" : "0");
            element.InnerText = Text ?? "";
            return element;
        }

        /// <summary>
        /// The entries saved under node by ToXml; an entry that does not read is skipped.
        /// </summary>
        public static List<ScriptMessage> ReadList(XmlNode node)
        {
            var list = new List<ScriptMessage>();
            foreach (XmlNode child in node.ChildNodes)
            {
                var element = child as XmlElement;
                long ticks;
                if (element == null || !long.TryParse(element.GetAttribute("time"), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
                {
                    continue;
                }
                list.Add(new ScriptMessage(element.InnerText, new DateTime(ticks), element.GetAttribute("alert") == "1"));
            }
            return list;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
