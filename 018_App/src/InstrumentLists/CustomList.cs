/*
 * Copies one custom list's fields from a CustomListData and offers static lookups of list names
 * and images for an instrument through the data cache's ContractCache. Name lookups fall back to
 * the caller's name when the cache gives null or an empty string. Images are decoded from cached
 * bytes into a Bitmap that does not depend on the stream.
 */
#region

using System.Collections.Generic;
using System.Drawing;
using System.IO;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.cache.instruments.LanguageAliases;
using hr;
using hv;
using App.Trading.MultiInstruments;

#endregion

namespace InstrumentLists {
  internal class CustomList {
    private int id;
    private string name;
    private string description;
    private byte[] image;
    private InstrumentLanguageAliases aliases;
    private List<string> values;
    private OrderState source;

    /// <summary>
    /// All state comes from LoadFrom, which can be called again later to reload the list.
    /// </summary>
    public CustomList(CustomListData ilm) {
      LoadFrom(ilm);
    }

    public int Id {
      get {
        return id;
      }
      private set {
        id = value;
      }
    }

    public string Name {
      get {
        return name;
      }
      private set {
        name = value;
      }
    }

    public string Description {
      get {
        return description;
      }
      private set {
        description = value;
      }
    }

    public byte[] Image {
      get {
        return image;
      }
      private set {
        image = value;
      }
    }

    public InstrumentLanguageAliases Aliases {
      get {
        return aliases;
      }
      private set {
        aliases = value;
      }
    }

    public List<string> Values {
      get {
        return values;
      }
      private set {
        values = value;
      }
    }

    public OrderState Source {
      get {
        return source;
      }
      set {
        source = value;
      }
    }

    /// <summary>
    /// Overwrites every field. The list and byte array are assigned by reference, so they are
    /// shared with ilm.
    /// </summary>
    public void LoadFrom(CustomListData ilm) {
      Id = ilm.ayvh;
      Name = ilm.ayvi;
      Description = ilm.ayvj;
      Image = ilm.ayvk;
      Aliases = ilm.ayvl;
      Values = ilm.ayvm;
      Source = ilm.ayvn;
    }

    private static string GetListName(Trading.Orders.GAIB instrument, string listName, int? listId) {
      return GetListName(instrument != null ? instrument.DataCache : null, listName, listId);
    }

    /// <summary>
    /// Returns the cached name when it is non-empty, otherwise listName, which may itself be null.
    /// </summary>
    public static string GetListName(DataCache2 dc, string listName, int? listId) {
      string name = GetListName(dc, listId);
      if (!string.IsNullOrEmpty(name)) {
        return name;
      }

      return listName;
    }

    /// <summary>
    /// Returns null when the id or cache is missing. The cast throws InvalidCastException if
    /// dc.Instruments is not an InstrumentCache2.
    /// </summary>
    public static string GetListName(DataCache2 dc, int? listId) {
      if (listId == null || dc == null) {
        return null;
      }

      return ((InstrumentCache2)dc.Instruments).ContractCache.uwsB(listId.Value);
    }

    /// <summary>
    /// A null instrument passes null for both the id and the fallback, so the result is null.
    /// GetSectorName works the same way with the sector fields.
    /// </summary>
    public static string GetIndustryName(Trading.Orders.GAIB instrument) {
      return GetListName(instrument, instrument == null ? null : instrument.InstrumentIndustry, instrument == null ? null : instrument.IndustryCustomListId);
    }

    public static string GetSectorName(Trading.Orders.GAIB instrument) {
      return GetListName(instrument, instrument == null ? null : instrument.InstrumentSector, instrument == null ? null : instrument.SectorCustomListId);
    }

    public static Image GetListImage(Trading.Orders.GAIB instrument, int? listId) {
      return GetListImage(instrument != null ? instrument.DataCache : null, listId);
    }

    private static Image GetListImage(DataCache2 dc, int? listId) {
      if (listId == null || dc == null) {
        return null;
      }

      byte[] imageBytes = ((InstrumentCache2)dc.Instruments).ContractCache.wQsB(listId.Value);
      // Missing or empty bytes give null rather than an exception from Bitmap.
      if (imageBytes == null || imageBytes.Length == 0) {
        return null;
      }

      // The stream is disposed on return, so the returned image is a copy that does not depend on
      // it.
      using (MemoryStream ms = new MemoryStream()) {
        ms.Write(imageBytes, 0, imageBytes.Length);
        using (Bitmap decoded = new Bitmap(ms, false)) {
          return new Bitmap(decoded);
        }
      }
    }
  }
}
