/*
 * Keeps two id-keyed sets of feed settings, one of SygnalFeedSettings and one of
 * PersonalFeedSettings, and converts both to and from a single XML string. Load replaces the whole
 * contents from that string. The lookup methods create and store an entry for an unknown id, so
 * that entry is included in the next ToString. RaiseChanged lets callers notify Changed
 * subscribers after an edit.
 */
using System.Xml;
using System.Collections.Generic;
using Charting;

namespace TradeHistory
{
    public class FeedSettingsCollection
    {
        public Dictionary<string, SygnalFeedSettings> Settings = new Dictionary<string, SygnalFeedSettings>();
        private Dictionary<string, PersonalFeedSettings> myDict = new Dictionary<string, PersonalFeedSettings>();

        public FeedSettingsCollection()
        {
        }

        public override string ToString()
        {
            XmlDocument tmp = new XmlDocument();

            XmlNode tmp1 = tmp.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            tmp.AppendChild(tmp1);

            XmlElement root = tmp.CreateElement("items");
            tmp.AppendChild(root);

            foreach (KeyValuePair<string, SygnalFeedSettings> pair in Settings)
            {
                // ChildNodes[1] is the items root, because the declaration appended first is child
                // 0.
                tmp.ChildNodes[1].AppendChild(pair.Value.ToXml(tmp));
            }

            foreach (KeyValuePair<string, PersonalFeedSettings> pair in myDict)
            {
                tmp.ChildNodes[1].AppendChild(pair.Value.ToXml(tmp));
            }

            return tmp.InnerXml;
        }

        /// <summary>
        /// Both dictionaries are cleared before anything else. A null, empty or "-1" input, or any
        /// parse failure, therefore returns false and leaves the collection empty or only partly
        /// filled.
        /// </summary>
        public bool Load(string code)
        {
            try
            {
                Settings.Clear();
                myDict.Clear();

                if (string.IsNullOrEmpty(code) || code == "-1")
                {
                    return false;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.InnerXml = code;

                // GetElementsByTagName finds elements at any depth, not only directly under items;
                // if an id repeats, the last element read wins.
                XmlNodeList nodes = xmlDoc.GetElementsByTagName("SygnalFeedSettings");
                for (int i = 0; i < nodes.Count; i++)
                {
                    // A node without an id attribute throws here, and the catch turns that into a
                    // false result.
                    string id = nodes[i].Attributes["id"].Value;
                    SygnalFeedSettings sett = new SygnalFeedSettings();
                    sett.Id = id;
                    sett.LoadFromXml(nodes[i]);
                    Settings[id] = sett;
                }

                nodes = xmlDoc.GetElementsByTagName("MySygnalFeedSettings");
                for (int i = 0; i < nodes.Count; i++)
                {
                    string id = nodes[i].Attributes["id"].Value;
                    PersonalFeedSettings sett = new PersonalFeedSettings();                  
                    sett.Id = id;
                    sett.LoadFromXml(nodes[i]);
                    myDict[id] = sett;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public SygnalFeedSettings SettingsFor(string id)
        {
            if (id == null)
                return null;

            if (Settings.ContainsKey(id))
                return Settings[id];

            SygnalFeedSettings tmpSett = new SygnalFeedSettings();
            tmpSett.Id = id;

            Settings[id] = tmpSett;
            return tmpSett;
        }

        public void ApplyDefaults(SygnalFeedSettings sett)
        {
            if (sett == null)
                return;

            // Copies onto every entry that exists now; entries that SettingsFor adds later start
            // from the class defaults instead.
            foreach (KeyValuePair<string, SygnalFeedSettings> pair in Settings)
            {
                pair.Value.CopyFrom(sett);
            }
        }

        public PersonalFeedSettings PersonalFor(string id)
        {
            if (id == null)
                return null;

            if (myDict.ContainsKey(id))
                return myDict[id];

            PersonalFeedSettings tmpSett = new PersonalFeedSettings();
           
            tmpSett.Id = id;

            myDict[id] = tmpSett;
            return tmpSett;
        }

        public event SettingsChangedHandler Changed;

        public void RaiseChanged()
        {
            if (Changed != null)
                Changed();
        }     
    }
}
