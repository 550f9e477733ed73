using System.Collections;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
    /// <summary>
    /// A named group of instruments the user keeps (his "hot words"): the lists' menus offer each group, and
    /// choosing one adds its instruments.
    /// </summary>
    public class HotWordsGroup
    {
        public HotWordsGroup(string name, List<InstrumentDescription> instruments)
        {
            Name = name;
            Instruments = instruments ?? new List<InstrumentDescription>();
        }

        public string Name { get; }

        public List<InstrumentDescription> Instruments { get; }

        /// <summary>
        /// The groups of the session's hot words store (as it gives them): the HotWordsGroup entries it
        /// holds, in its order; nothing for null or a store that holds none.
        /// </summary>
        public static List<HotWordsGroup> Load(object groups)
        {
            List<HotWordsGroup> result = new List<HotWordsGroup>();
            if (groups is HotWordsGroup single)
            {
                result.Add(single);
            }
            else if (groups is IEnumerable list)
            {
                foreach (object item in list)
                {
                    if (item is HotWordsGroup group)
                    {
                        result.Add(group);
                    }
                }
            }
            return result;
        }
    }
}
