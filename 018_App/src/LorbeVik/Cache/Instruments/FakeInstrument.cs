/*
 * Keeps named favorites lists of instrument items in a dictionary keyed by list name, and
 * round-trips them through JSON. Deserialize first reads the current format, a dictionary of
 * Favorite. When no entry carries instrument data, it rereads the same text as FavoriteOld and
 * wraps each description in an InstrumentItem with its UserComment. Each list is then rebuilt
 * through AddList, which drops items that lack a TradableId.
 */
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.type;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache.Instruments;

namespace LorbeVik.Cache.Instruments
{
    /// <summary>
    /// Older serialized list shape that Deserialize falls back to; it holds bare
    /// InstrumentDescription entries.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FavoriteOld
    {
        public string Name;
        public List<InstrumentDescription> Instruments = new List<InstrumentDescription>();
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FavoritesList: IEnumerable<Favorite>
    {
        /// <summary>
        /// The default comparer is ordinal and case-sensitive, so "FX" and "fx" are separate lists.
        /// </summary>
        private readonly Dictionary<string, Favorite> _favorite = new Dictionary<string, Favorite>();

        public bool ContainsName(string name)
        {
            return _favorite.ContainsKey(name);
        }

        public void AddList(string newName, List<InstrumentItem> list)
        {
            // An existing name has its Instruments replaced, not merged.
            if (_favorite.TryGetValue(newName, out Favorite list2))
            {
                list2.Instruments = list;
            }
            else
            {
                _favorite[newName] = new Favorite { Name = newName, Instruments = list };
            }
        }

        public void RenameList(string oldName, string newName)
        {
            // Renaming a missing list does nothing; renaming onto a taken name overwrites that
            // list.
            if (!_favorite.TryGetValue(oldName, out Favorite result))
            {
                return;
            }

            _favorite.Remove(oldName);
            result.Name = newName;
            _favorite[newName] = result;
        }

        public void RemoveList(string name)
        {
            if (_favorite.ContainsKey(name))
            {
                _favorite.Remove(name);
            }
        }

        IEnumerator<Favorite> IEnumerable<Favorite>.GetEnumerator()
        {
            // Enumerates a snapshot copy, so lists can be added or removed inside a foreach.
            return new List<Favorite>(_favorite.Values).GetEnumerator();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return new List<Favorite>(_favorite.Values).GetEnumerator();
        }

        public int Count => _favorite.Count;

        public Favorite this[string name] {
            get {
                _favorite.TryGetValue(name, out Favorite result);

                return result;
            }
        }

        public Favorite this[int index] {
            get {
                var list = new List<Favorite>(_favorite.Values);
                // Copies the values on each call and returns null for an out-of-range index; the
                // order follows the dictionary's enumeration order and is not sorted.
                return index < 0 || index >= list.Count ? null : list[index];
            }
        }

        public List<InstrumentDescription> GetInstrumentDescriptions()
        {
            // Flattens all lists, so an instrument that is in two lists appears twice.
            return _favorite.Values.SelectMany(x => x.Instruments.Select(y => y.InstrumentDescription)).ToList();
        }

        public string Serialize()
        {
            // The JSON is an object keyed by list name, which is the form Deserialize tries first.
            return Newtonsoft.Json.JsonConvert.SerializeObject(_favorite);
        }

        public static FavoritesList Deserialize(string strFavoriteList)
        {
            try
            {
                // An empty JSON array cannot be read as a dictionary, so it maps straight to an
                // empty collection.
                if (strFavoriteList == "[]")
                {
                    return new FavoritesList();
                }

                var newSerializationList = JsonConvert.DeserializeObject<Dictionary<string, Favorite>>(strFavoriteList);
                // Old-format text parses into items with neither description nor comment, which
                // triggers the reread. An empty dictionary also passes All and rereads to nothing.
                if (newSerializationList.Values
                    .All(list => list.Instruments == null || list.Instruments.All(item => item.InstrumentDescription == null && item.Comment == null)))
                {
                    newSerializationList.Clear();
                    var oldSerialization = JsonConvert.DeserializeObject<Dictionary<string, FavoriteOld>>(strFavoriteList);
                    foreach (var item in oldSerialization)
                    {
                        var favorite = new Favorite();
                        foreach (var x in item.Value.Instruments)
                        {
                            favorite.Instruments.Add(new InstrumentItem(x, x.UserComment));
                        }

                        favorite.Name = item.Value.Name;
                        newSerializationList.Add(item.Key, favorite);
                    }
                }

                var favoritesList = new FavoritesList();
                foreach (var listWart in newSerializationList.Values)
                {
                    // Each list is keyed by its Name rather than its JSON key. Items whose
                    // TradableId is missing or empty are dropped.
                    favoritesList.AddList(listWart.Name,
                                          (listWart.Instruments ?? new List<InstrumentItem>()).Where(x => !string.IsNullOrEmpty(x.InstrumentDescription?.TradableId))
                                                  .ToList());
                }

                return favoritesList;
            }
            catch { }
            // Reached only when parsing throws; any failure yields an empty collection.
            return new FavoritesList();
        }
    }
}
