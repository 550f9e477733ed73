/*
 * Holds the heatmap panel's display settings and moves them between three places: the theme, a
 * list of PropertyItem entries, and XML. The constructor sets defaults and then calls
 * ThemeChanged, which fills every colour property from the current theme. Properties builds a
 * fresh list from the current values, and callBack writes values back from such a list by name.
 * LoadFromXml turns stored XML into a list and hands it to callBack, so list input and XML input
 * share one path. BuildXmlElement reuses Properties and splits it into a common part and a colour
 * part.
 */
using System;
using System.Collections;
using System.Drawing;
using static com.TalnoNor.Trading.util.Utils;
using Charting;
using Core2;
using Heatmap2;
using HeatmapMessages;
using HeatmapTypes;
using Resources;

namespace Heatmap2
{
  /// <summary>
  /// Heatmap panel settings for sector, industry and symbol levels. Theme colours are taken on
  /// construction and on each theme change; user choices pass through Properties and callBack and
  /// are saved to and loaded from XML.
  /// </summary>
  // Its first base is the settings-provider marker its left-out twin HeatmapSettings3 names in that place (the
  // chart model Charting.ChartSettings, which the bare name resolved to, is not a heatmap setting).
  internal class HeatmapSettings : QuickTableControls.ISettingsProvider, IThemeCapability, IPropertyProvider, IDisposable
  {
    /// <summary>
    /// Created with a reference to this object and disposed by Dispose(bool); GetSymbolFontResult
    /// passes straight through to it.
    /// </summary>
    private readonly SymbolFontResolver symbolFontResolver;
    /// <summary>
    /// Set once Dispose(bool) has run, so later calls return at the first check.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Both flags start true in the constructor; callBack and LoadFromXml can clear them through
    /// LogoVisible and GradationScaleVisible.
    /// </summary>
    private bool logoVisible;
    private bool gradationScaleVisible;

    public HeatmapSettings()
    {
      // Only FirstValue gets an explicit default; the other enum properties keep their zero value,
      // which is the value of the first combo item Properties offers for each of them.
      this.SymbolLevelFirstValue = FirstValueType.ChangePercent;
      this.logoVisible = true;
      this.gradationScaleVisible = true;
      // The resolver is built before ThemeChanged runs, so at this point all colour properties
      // still hold Color.Empty.
      this.symbolFontResolver = new SymbolFontResolver(this);
      // Runs last so that the colours come from the theme current at construction.
      this.ThemeChanged();
    }

    /// <summary>
    /// Private setters: these colours change only through ThemeChanged and callBack.
    /// </summary>
    public Color SectorLevelBackgroundColor { get; private set; }

    public Color SectorLevelFontColor { get; private set; }

    public Color IndustryLevelBackgroundColor { get; private set; }

    public Color IndustryLevelFontColor { get; private set; }

    /// <summary>
    /// Set only by callBack, which accepts the stored value either as an int or as a numeric
    /// string.
    /// </summary>
    public HeatmapTitleBy SymbolLevelTitleBy { get; private set; }

    public FirstValueType SymbolLevelFirstValue { get; private set; }

    public SecondValueType SymbolLevelSecondValue { get; private set; }

    public SizeByType SymbolLevelSizeBy { get; private set; }

    public TreemapColorType SymbolLevelColorBy { get; private set; }

    public Color SymbolLevelFontColor { get; private set; }

    public bool LogoVisible
    {
      get
      {
        return this.logoVisible;
      }
      set
      {
        this.logoVisible = value;
      }
    }

    /// <summary>
    /// Min, Mid and Max travel together as one CellColorSet in Properties and callBack.
    /// </summary>
    public Color MinColor { get; private set; }

    public Color MidColor { get; private set; }

    public Color MaxColor { get; private set; }

    public bool GradationScaleVisible
    {
      get
      {
        return this.gradationScaleVisible;
      }
      set
      {
        this.gradationScaleVisible = value;
      }
    }

    public TradeTimeAndSalesControl.SymbolFontResult GetSymbolFontResult(TradeTimeAndSalesControl.SymbolFontParams inputParams)
    {
      return this.symbolFontResolver.GetSymbolFontResult(inputParams);
    }

    /// <summary>
    /// Builds a new list on each read, so changing an item's value does not change this object
    /// until the list is passed to callBack. Items are grouped by ParentGroup strings whose
    /// prefixes #1# to #4# follow the order sector, industry, symbol, gradation scale, and
    /// SortIndex restarts at 1 in each group. Colours are stored as ARGB ints, enums as ints and
    /// visibility flags as bools.
    /// </summary>
    public ArrayList Properties
    {
      get
      {
        ArrayList arrayList = new ArrayList();
        string sectorGroup = "#1#" + Localization2.Translate("panel.Heatmap.SettingsGroup.SectorLevel");
        PropertyItem propertyBag1 = new PropertyItem("panel.Heatmap.Settings.SectorLevel.Color", (object) this.SectorLevelBackgroundColor.ToArgb(), 2, "property.appearance");
        propertyBag1.SortIndex = 1;
        propertyBag1.ParentGroup = sectorGroup;
        arrayList.Add((object) propertyBag1);
        PropertyItem propertyBag2 = new PropertyItem("panel.Heatmap.Settings.SectorLevel.FontColor", (object) this.SectorLevelFontColor.ToArgb(), 2, "property.appearance");
        propertyBag2.SortIndex = 2;
        propertyBag2.ParentGroup = sectorGroup;
        arrayList.Add((object) propertyBag2);
        string industryGroup = "#2#" + Localization2.Translate("panel.Heatmap.SettingsGroup.IndustryLevel");
        PropertyItem propertyBag3 = new PropertyItem("panel.Heatmap.Settings.IndustryLevel.Color", (object) this.IndustryLevelBackgroundColor.ToArgb(), 2, "property.appearance");
        propertyBag3.SortIndex = 1;
        propertyBag3.ParentGroup = industryGroup;
        arrayList.Add((object) propertyBag3);
        PropertyItem propertyBag4 = new PropertyItem("panel.Heatmap.Settings.IndustryLevel.FontColor", (object) this.IndustryLevelFontColor.ToArgb(), 2, "property.appearance");
        propertyBag4.SortIndex = 2;
        propertyBag4.ParentGroup = industryGroup;
        arrayList.Add((object) propertyBag4);
        string symbolGroup = "#3#" + Localization2.Translate("panel.Heatmap.SettingsGroup.SymbolLevel");
        // The three cell colours are packed into one CellColorSet value, which callBack unpacks
        // back into MinColor, MidColor and MaxColor.
        PropertyItem propertyBag5 = new PropertyItem("panel.Heatmap.Settings.SymbolLevel.CellColors", (object) new CellColorSet(this.MinColor, this.MidColor, this.MaxColor), 226, "property.appearance");
        propertyBag5.SortIndex = 1;
        propertyBag5.ParentGroup = symbolGroup;
        arrayList.Add((object) propertyBag5);
        // Each combo item pairs a translated label with the int that callBack casts back to the
        // enum, so the choice is stored by number, not by name.
        PropertyItem propertyBag6 = new PropertyItem("panel.Heatmap.Settings.SymbolLevel.TitleBy", (object) (int) this.SymbolLevelTitleBy, 185, "property.appearance");
        propertyBag6.ArgAsObject = new object[2]
        {
          (object) new ComboItem(Localization2.Translate("panel.Heatmap.Settings.SymbolLevel.TitleBy.Symbol"), (object) 0),
          (object) new ComboItem(Localization2.Translate("panel.Heatmap.Settings.SymbolLevel.TitleBy.Description"), (object) 1)
        };
        propertyBag6.SortIndex = 2;
        propertyBag6.ParentGroup = symbolGroup;
        arrayList.Add((object) propertyBag6);
        PropertyItem propertyBag7 = new PropertyItem("panel.Heatmap.Settings.SymbolLevel.FirstValue", (object) (int) this.SymbolLevelFirstValue, 185, "property.appearance");
        propertyBag7.ArgAsObject = new object[2]
        {
          (object) new ComboItem(Localization2.Translate("panel.Heatmap.Settings.SymbolLevel.FirstValue.None"), (object) 0),
          (object) new ComboItem(Localization2.Translate("panel.Heatmap.Settings.SymbolLevel.FirstValue.Change percentage"), (object) 1)
        };
        propertyBag7.SortIndex = 3;
        propertyBag7.ParentGroup = symbolGroup;
        arrayList.Add((object) propertyBag7);
        PropertyItem propertyBag8 = new PropertyItem("panel.Heatmap.Settings.SymbolLevel.SecondValue", (object) (int) this.SymbolLevelSecondValue, 185, "property.appearance");
        propertyBag8.ArgAsObject = new object[3]
        {
          (object) new ComboItem(Localization2.Translate("panel.Heatmap.Settings.SymbolLevel.SecondValue.None"), (object) 0),
          (object) new ComboItem(Localization2.Translate("panel.Heatmap.Settings.SymbolLevel.SecondValue.Last price"), (object) 1),
          (object) new ComboItem(Localization2.Translate("panel.Heatmap.Settings.SymbolLevel.SecondValue.Market cap"), (object) 2)
        };
        propertyBag8.SortIndex = 4;
        propertyBag8.ParentGroup = symbolGroup;
        arrayList.Add((object) propertyBag8);
        PropertyItem propertyBag9 = new PropertyItem("panel.Heatmap.Settings.SymbolLevel.Color", (object) this.SymbolLevelFontColor.ToArgb(), 2, "property.appearance");
        propertyBag9.SortIndex = 5;
        propertyBag9.ParentGroup = symbolGroup;
        arrayList.Add((object) propertyBag9);
        PropertyItem propertyBag10 = new PropertyItem("panel.Heatmap.Settings.SymbolLevel.Logo", (object) this.LogoVisible, 4, "property.appearance");
        propertyBag10.SortIndex = 6;
        propertyBag10.ParentGroup = symbolGroup;
        arrayList.Add((object) propertyBag10);
        // SizeBy and ColorBy offer a single choice each, value 0.
        PropertyItem propertyBag11 = new PropertyItem("panel.Heatmap.Settings.SymbolLevel.SizeBy", (object) (int) this.SymbolLevelSizeBy, 185, "property.appearance");
        propertyBag11.ArgAsObject = new object[1]
        {
          (object) new ComboItem(Localization2.Translate("panel.Heatmap.Settings.SymbolLevel.SizeBy.Market cap"), (object) 0)
        };
        propertyBag11.SortIndex = 7;
        propertyBag11.ParentGroup = symbolGroup;
        arrayList.Add((object) propertyBag11);
        PropertyItem propertyBag12 = new PropertyItem("panel.Heatmap.Settings.SymbolLevel.ColorBy", (object) (int) this.SymbolLevelColorBy, 185, "property.appearance");
        propertyBag12.ArgAsObject = new object[1]
        {
          (object) new ComboItem(Localization2.Translate("panel.Heatmap.Settings.SymbolLevel.ColorBy.Change percentage"), (object) 0)
        };
        propertyBag12.SortIndex = 8;
        propertyBag12.ParentGroup = symbolGroup;
        arrayList.Add((object) propertyBag12);
        string scaleGroup = "#4#" + Localization2.Translate("panel.Heatmap.SettingsGroup.GradationScale");
        PropertyItem propertyBag13 = new PropertyItem("panel.Heatmap.Settings.SymbolLevel.GradationScale.Visible", (object) this.GradationScaleVisible, 4, "property.appearance");
        propertyBag13.SortIndex = 1;
        propertyBag13.ParentGroup = scaleGroup;
        arrayList.Add((object) propertyBag13);
        return arrayList;
      }
    }

    /// <summary>
    /// Reads items by name; any name missing from the list leaves that property unchanged, so a
    /// partial list updates only what it contains and an empty list changes nothing. Colour items
    /// must hold an int, as Properties stores them: opaque red, for example, goes out as ToArgb
    /// -65536 and comes back through Color.FromArgb(-65536). Logo and GradationScale items must
    /// hold a bool; other value types make these casts throw.
    /// </summary>
    public void callBack(ArrayList properties)
    {
      PropertyItem item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SectorLevel.Color");
      if (item != null)
        this.SectorLevelBackgroundColor = Color.FromArgb((int) item.Value);
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SectorLevel.FontColor");
      if (item != null)
        this.SectorLevelFontColor = Color.FromArgb((int) item.Value);
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.IndustryLevel.Color");
      if (item != null)
        this.IndustryLevelBackgroundColor = Color.FromArgb((int) item.Value);
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.IndustryLevel.FontColor");
      if (item != null)
        this.IndustryLevelFontColor = Color.FromArgb((int) item.Value);
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SymbolLevel.CellColors");
      // A missing item, or a value of another type, gives null here, so the cell colours stay as
      // they were.
      CellColorSet cellColorSet = item?.Value as CellColorSet;
      if (cellColorSet != null)
      {
        this.MinColor = cellColorSet.MinColor;
        this.MidColor = cellColorSet.MidColor;
        this.MaxColor = cellColorSet.MaxColor;
      }
      object value;
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SymbolLevel.TitleBy");
      if (item != null)
      {
        value = item.Value;
        // Enum items may arrive as a boxed int or as a string such as "1", which both give
        // HeatmapTitleBy value 1, labelled Description in Properties. A string that is not an
        // integer makes int.Parse throw, and any other value type is ignored.
        if (value is int)
        {
          int num = (int) value;
          this.SymbolLevelTitleBy = (HeatmapTitleBy) num;
        }
        else if (item.Value is string)
          this.SymbolLevelTitleBy = (HeatmapTitleBy) int.Parse((string) item.Value);
      }
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SymbolLevel.FirstValue");
      if (item != null)
      {
        value = item.Value;
        if (value is int)
        {
          int num = (int) value;
          this.SymbolLevelFirstValue = (FirstValueType) num;
        }
        else if (item.Value is string)
          this.SymbolLevelFirstValue = (FirstValueType) int.Parse((string) item.Value);
      }
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SymbolLevel.SecondValue");
      if (item != null)
      {
        value = item.Value;
        if (value is int)
        {
          int num = (int) value;
          this.SymbolLevelSecondValue = (SecondValueType) num;
        }
        else if (item.Value is string)
          this.SymbolLevelSecondValue = (SecondValueType) int.Parse((string) item.Value);
      }
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SymbolLevel.Color");
      if (item != null)
        this.SymbolLevelFontColor = Color.FromArgb((int) item.Value);
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SymbolLevel.Logo");
      if (item != null)
        this.LogoVisible = (bool) item.Value;
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SymbolLevel.SizeBy");
      if (item != null)
      {
        value = item.Value;
        if (value is int)
        {
          int num = (int) value;
          this.SymbolLevelSizeBy = (SizeByType) num;
        }
        else if (item.Value is string)
          this.SymbolLevelSizeBy = (SizeByType) int.Parse((string) item.Value);
      }
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SymbolLevel.ColorBy");
      if (item != null)
      {
        value = item.Value;
        if (value is int)
        {
          int num = (int) value;
          this.SymbolLevelColorBy = (TreemapColorType) num;
        }
        else if (item.Value is string)
          this.SymbolLevelColorBy = (TreemapColorType) int.Parse((string) item.Value);
      }
      item = PropertyItem.Find(properties, "panel.Heatmap.Settings.SymbolLevel.GradationScale.Visible");
      if (item != null)
        this.GradationScaleVisible = (bool) item.Value;
    }

    /// <summary>
    /// Dispose() passes true, which disposes the resolver; with false only the flag is set. Either
    /// way a second call returns at the first check.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (this.disposed)
        return;
      if (disposing)
        this.symbolFontResolver.Dispose();
      this.disposed = true;
    }

    public void Dispose()
    {
      this.Dispose(true);
      // Tells the runtime not to run a finalizer for this object, since cleanup has already been
      // done.
      GC.SuppressFinalize((object) this);
    }

    /// <summary>
    /// Splits the items of Properties in two by name: with isCommon true only the seven names in
    /// the list are written, with false only the rest. Of the thirteen items Properties builds,
    /// false therefore writes the six colour items (sector and industry colours and font colours,
    /// cell colours, symbol font colour), so the two calls together cover every item exactly once.
    /// </summary>
    public System.Xml.XmlElement BuildXmlElement(bool isCommon)
    {
      System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>()
      {
        "panel.Heatmap.Settings.SymbolLevel.TitleBy",
        "panel.Heatmap.Settings.SymbolLevel.FirstValue",
        "panel.Heatmap.Settings.SymbolLevel.SecondValue",
        "panel.Heatmap.Settings.SymbolLevel.Logo",
        "panel.Heatmap.Settings.SymbolLevel.SizeBy",
        "panel.Heatmap.Settings.SymbolLevel.ColorBy",
        "panel.Heatmap.Settings.SymbolLevel.GradationScale.Visible"
      };
      // This element name must match the one LoadFromXml looks for among the children of the
      // element it is given.
      System.Xml.XmlElement element = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("heatmapViewSettings");
      foreach (PropertyItem property in this.Properties)
      {
        // The condition is true exactly when isCommon matches list membership, which keeps the two
        // halves disjoint.
        if (isCommon && list.Contains(property.Name) || !isCommon && !list.Contains(property.Name))
          element.AppendChild(property.ToXmlElement());
      }
      return element;
    }

    /// <summary>
    /// Expects the parent that holds heatmapViewSettings elements as direct children, not a
    /// heatmapViewSettings element itself. Children of all matching elements are gathered into one
    /// list before a single callBack, so a common part and a colour part under the same parent are
    /// read in one call. With no matching child the list is empty and nothing changes.
    /// </summary>
    public void LoadFromXml(System.Xml.XmlElement settings)
    {
      ArrayList properties = new ArrayList();
      for (int i = 0; i < settings.ChildNodes.Count; ++i)
      {
        // Non-element nodes, such as comments or whitespace, are skipped at this level.
        if (settings.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && settings.ChildNodes[i].Name == "heatmapViewSettings")
        {
          foreach (System.Xml.XmlNode childNode in ((System.Xml.XmlElement) settings.ChildNodes[i]).ChildNodes)
            properties.Add((object) new PropertyItem(childNode));
        }
      }
      this.callBack(properties);
    }

    /// <summary>
    /// Overwrites all eight colour properties from the current theme, including any colours set
    /// earlier through callBack or LoadFromXml; the enum and visibility settings are left as they
    /// are.
    /// </summary>
    public void ThemeChanged()
    {
      this.SectorLevelBackgroundColor = AppContext2.Instance.ThemeColors.Colors.HeatmapPanelSectorLevelBackgroundColor;
      this.SectorLevelFontColor = AppContext2.Instance.ThemeColors.Colors.HeatmapPanelSectorLevelFontColor;
      this.IndustryLevelBackgroundColor = AppContext2.Instance.ThemeColors.Colors.HeatmapPanelIndustryLevelBackgroundColor;
      this.IndustryLevelFontColor = AppContext2.Instance.ThemeColors.Colors.HeatmapPanelIndustryLevelFontColor;
      this.SymbolLevelFontColor = AppContext2.Instance.ThemeColors.Colors.HeatmapPanelSymbolLevelFontColor;
      // The theme's decrease and increase colours become the Min and Max ends of the cell colour
      // set, with MidColor between them.
      this.MinColor = AppContext2.Instance.ThemeColors.Colors.HeatmapPanelSymbolDecreaseColor;
      this.MidColor = AppContext2.Instance.ThemeColors.Colors.HeatmapPanelSymbolMidColor;
      this.MaxColor = AppContext2.Instance.ThemeColors.Colors.HeatmapPanelSymbolIncreaseColor;
    }
  }
}
