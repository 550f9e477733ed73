using System.Collections.Generic;
using com.TalnoNor.Trading.cache.instruments;

namespace LorbeVik.Cache.Instruments
{
    /// <summary>
    /// A named list of favourite instruments (one list of FavoritesList), each with its comment.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Favorite
    {
        public string Name;
        public List<InstrumentItem> Instruments = new List<InstrumentItem>();

        /// <summary>The list's kind (a plain list is None; the waves search and issues selection make their own kinds).</summary>
        public ugsB.FavoriteListType ListType;

        /// <summary>The names of the list in the user's languages (an InstrumentTypeLanguageAliases; null: the Name is shown). Not saved.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public object LanguageAliases;
    }
}
