using System.Collections.Generic;

namespace App.Panels
{
    /// <summary>
    /// The heatmap panel's names for the instrument cache's user lists: the custom lists the server sent
    /// (CustomListCache) and, of them, the ones a heatmap shows (the industry lists).
    /// </summary>
    internal static class HeatmapListNames
    {
        extension(global::App.DataSource.InstrumentCache instruments)
        {
            /// <summary>The custom lists the server sent.</summary>
            public global::Trading.CustomLists.CustomListCache GetLists() => instruments.StoredData;
        }
    }
}
