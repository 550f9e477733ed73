/*
 * Keeps a per-id store of instrument lists built from list messages, and offers static lookups
 * that turn an instrument's industry, sector or list id into a display name or image.
 * InstrumentList copies every field of a message in Update. InstrumentListRegistry holds one such
 * object per list id in a concurrent dictionary, creating it on the first message and updating it
 * on later ones. The static helpers reach list data through the data cache's instrument cache and
 * its SnapshotCache, and they prefer an alias over the plain name. ApplyListMessageAsync instead
 * loads the listed instruments, hands them to DateNormalizer, and then drops lists left empty
 * unless their type is DwYB or EAYB.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.cache.instruments.LanguageAliases;
using com.TalnoNor.Trading.message;
using OrderEditing;
using LorbeVik.Cache.Instruments;

namespace InstrumentLists
{
    /// <summary>
    /// One instrument list as last received; Update overwrites every property together, so no field
    /// keeps a value from an older message.
    /// </summary>
    internal class InstrumentList
    {
        private int listId;

        private string listName;

        private string listCode;

        private byte[] imageData;

        private InstrumentLanguageAliases aliases;

        private List<string> instrumentIds;

        private InstrumentListType listType;

        public int ListId
        {
            get
            {
                return listId;
            }
            private set
            {
                listId = value;
            }
        }

        public string ListName
        {
            get
            {
                return listName;
            }
            private set
            {
                listName = value;
            }
        }

        public string ListCode
        {
            get
            {
                return listCode;
            }
            private set
            {
                listCode = value;
            }
        }

        public byte[] ImageData
        {
            get
            {
                return imageData;
            }
            private set
            {
                imageData = value;
            }
        }

        public InstrumentLanguageAliases Aliases
        {
            get
            {
                return aliases;
            }
            private set
            {
                aliases = value;
            }
        }

        public List<string> InstrumentIds
        {
            get
            {
                return instrumentIds;
            }
            private set
            {
                instrumentIds = value;
            }
        }

        /// <summary>
        /// ListType is the only property with a public setter, so it is the only one callers can
        /// change between messages.
        /// </summary>
        public InstrumentListType ListType
        {
            get
            {
                return listType;
            }
            set
            {
                listType = value;
            }
        }

        /// <summary>
        /// The constructor runs the same Update used for later messages, so a new list and a
        /// refreshed one are filled the same way.
        /// </summary>
        public InstrumentList(ab.InstrumentListMessage ilm)
        {
            Update(ilm);
        }

        public void Update(ab.InstrumentListMessage ilm)
        {
            ListId = ilm.ayyx;
            ListName = ilm.ayyy;
            ListCode = ilm.ayyz;
            ImageData = ilm.ayza;
            Aliases = ilm.ayzb;
            InstrumentIds = ilm.ayzc;
            ListType = ilm.ayzd;
        }
        /// <summary>
        /// Passes the instrument's DataCache through; with a null instrument the cache is null and
        /// the result falls back to listName.
        /// </summary>
        private static string ResolveListName(Instrument instrument, string listName, int? listId)
        {
            return ResolveListName(instrument?.DataCache, listName, listId);
        }

        /// <summary>
        /// The alias wins only when it is non-empty; a null or empty alias falls back to listName.
        /// Example: list id 5 with no stored alias gives back listName unchanged.
        /// </summary>
        public static string ResolveListName(be.DataCache dc, string listName, int? listId)
        {
            string text = GetListAlias(dc, listId);
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
            return listName;
        }

        /// <summary>
        /// Returns null without touching the cache when either the id or the cache is missing.
        /// Otherwise dc.Instruments must be an App.Trading.Cache.InstrumentCache, or the cast
        /// throws InvalidCastException.
        /// </summary>
        public static string GetListAlias(be.DataCache dc, int? listId)
        {
            if (!listId.HasValue || dc == null)
            {
                return null;
            }
            return ((App.Trading.Cache.InstrumentCache)dc.Instruments).SnapshotCache.GetListAliasById(listId.Value);
        }

        /// <summary>
        /// With a null instrument both the fallback name and the id are null, so the result is
        /// null.
        /// </summary>
        public static string GetIndustryName(Instrument instrument)
        {
            return ResolveListName(instrument, instrument?.InstrumentIndustry, instrument?.IndustryCustomListId);
        }

        public static string GetSectorName(Instrument instrument)
        {
            return ResolveListName(instrument, instrument?.InstrumentSector, instrument?.SectorCustomListId);
        }

        public static Image GetListImage(Instrument instrument, int? listId)
        {
            return GetListImage(instrument?.DataCache, listId);
        }

        /// <summary>
        /// Null or zero-length image data gives null rather than an empty bitmap, so callers must
        /// handle a missing image.
        /// </summary>
        private static Image GetListImage(be.DataCache dc, int? listId)
        {
            if (!listId.HasValue || dc == null)
            {
                return null;
            }
            byte[] array = ((App.Trading.Cache.InstrumentCache)dc.Instruments).SnapshotCache.GetListImageData(listId.Value);
            if (array == null || array.Length == 0)
            {
                return null;
            }
            // The returned Bitmap is a copy that holds its own pixels, so the stream can be
            // disposed right after building it.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.Write(array, 0, array.Length);
                // With useIcm false the image is loaded without colour correction.
                using (Bitmap bitmap = new Bitmap(memoryStream, useIcm: false))
                {
                    return new Bitmap(bitmap);
                }
            }
        }
    }

    /// <summary>
    /// Holds one InstrumentList per list id; the concurrent dictionary lets messages and lookups
    /// run on different threads.
    /// </summary>
    internal class InstrumentListRegistry
    {
        private readonly ConcurrentDictionary<int, InstrumentList> lists = new ConcurrentDictionary<int, InstrumentList>();

        /// <summary>
        /// A missing list is created through GetOrAdd, so if two threads race only one instance is
        /// stored. Update then runs on the stored instance, which for a new list repeats the
        /// constructor's work.
        /// </summary>
        public void ApplyListMessage(ab.InstrumentListMessage ilm)
        {
            if (!lists.TryGetValue(ilm.ayyx, out var value))
            {
                value = lists.GetOrAdd(ilm.ayyx, _ => new InstrumentList(ilm));
            }

            value.Update(ilm);
        }

        public void Clear()
        {
            lists.Clear();
        }

        /// <summary>
        /// Unknown ids give null. For known ids the current alias is used, and ListName is the
        /// fallback when there are no aliases or no current alias.
        /// </summary>
        public string GetListAliasById(int listId)
        {
            if (!lists.TryGetValue(listId, out var value))
            {
                return null;
            }

            return value.Aliases?.GetCurrentAlias() ?? value.ListName;
        }

        /// <summary>
        /// Returns the stored array itself, or null for an unknown id.
        /// </summary>
        public byte[] GetListImageData(int listId)
        {
            if (!lists.TryGetValue(listId, out var value))
            {
                return null;
            }

            return value.ImageData;
        }

        /// <summary>
        /// Copies the values first, then keeps only lists whose ListType is DgYB; the returned list
        /// is new and may be empty.
        /// </summary>
        public List<InstrumentList> GetUserLists()
        {
            var list = new List<InstrumentList>();
            foreach (var item in new List<InstrumentList>(lists.Values))
            {
                if (item.ListType == InstrumentListType.DgYB)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Looks up the instruments for the message's id list without a cancellation option,
        /// flattens the per-key results, and wraps each instrument's description in an
        /// InstrumentItem.
        /// </summary>
        public async Task ApplyListMessageAsync(ab.InstrumentListMessage ilm)
        {
            List<InstrumentItem> list = (from pair in await be.ServiceHub.Context.udb.axsq.GetNonFixedInstrumentsByTradableIDsAsync(ilm.ayzc, CancellationToken.None)
                                         from instrument in pair.Value
                                         select instrument).ToList().Select((Instrument instrument) => new InstrumentItem(instrument.InstrumentDescription, null)).ToList();
            // Hands the name, the items, the list type and the aliases from the message to wsk.
            be.ServiceHub.Context.DateNormalizer.wsk(ilm.ayyy, list, ilm.ayzd, ilm.ayzb);
            // Afterwards, every list in aybr that has no instruments is removed by name, except
            // lists of type DwYB or EAYB.
            foreach (string item in from f in be.ServiceHub.Context.DateNormalizer.aybr
                                    where f.ListType != InstrumentListType.DwYB && f.ListType != InstrumentListType.EAYB && !f.Instruments.Any()
                                    select f.Name)
            {
                be.ServiceHub.Context.DateNormalizer.aybr.RemoveList(item);
            }
        }
    }
}
