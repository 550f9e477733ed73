using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
    /// <summary>
    /// A favourites list as the list drop-downs carry it in an item's Tag (declared nowhere else;
    /// hashed names as the basket and symbol list controls call them): its name, its instruments and
    /// its kind.
    /// </summary>
    public class FavoriteListTag
    {
        public string awmg;
        public List<InstrumentDescription> awmh;
        public ugsB.FavoriteListType awmi;
    }
}
