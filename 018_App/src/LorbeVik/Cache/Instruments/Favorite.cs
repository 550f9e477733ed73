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
    }
}
