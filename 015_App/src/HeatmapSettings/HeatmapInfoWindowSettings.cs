/*
 * Records which fields the heatmap info window shows and how the window is attached, and converts
 * that state to and from property lists and XML. Properties builds a list of ConnectionField
 * objects: one combo field for the display mode in a visibility group, then nine boolean flags in
 * a view group, ordered 1 to 9. callBack does the reverse, looking up each field by the same key
 * string and assigning only the fields it finds. ToXml serializes the Properties list, and FromXml
 * rebuilds a list from XML and hands it to callBack, so the key strings tie all four members
 * together.
 */
using System.Collections;

namespace HeatmapSettings;

/// <summary>
/// Implements the Settings class to specify Heatmap Info Window properties
/// </summary>
internal class HeatmapInfoWindowSettings : Heatmap.HeatmapSettingsBase, AppPaths.ISettingsGroup
{
    /// <summary>
    /// Held as an enum but exchanged with the property list as an int; see Properties and callBack.
    /// </summary>
    private HeatmapView.InfoWindowDisplayMode m_infoWindowMode;
    private bool m_sectorVisible;
    private bool m_industryVisible;
    private bool m_symbolVisible;
    private bool m_symbolDescriptionVisible;
    private bool m_exchangeVisible;
    private bool m_lastVisible;
    private bool m_changeVisible;
    private bool m_changePercentVisible;
    private bool m_marketCapVisible;

    public HeatmapView.InfoWindowDisplayMode InfoWindowMode
    {
        get
        {
            return m_infoWindowMode;
        }
        set
        {
            m_infoWindowMode = value;
        }
    }

    public bool SectorVisible
    {
        get
        {
            return m_sectorVisible;
        }
        // The visibility setters are private, so code outside this class changes the flags only
        // through callBack or FromXml; InfoWindowMode alone has a public setter.
        private set
        {
            m_sectorVisible = value;
        }
    }

    public bool IndustryVisible
    {
        get
        {
            return m_industryVisible;
        }
        private set
        {
            m_industryVisible = value;
        }
    }

    public bool SymbolVisible
    {
        get
        {
            return m_symbolVisible;
        }
        private set
        {
            m_symbolVisible = value;
        }
    }

    public bool SymbolDescriptionVisible
    {
        get
        {
            return m_symbolDescriptionVisible;
        }
        private set
        {
            m_symbolDescriptionVisible = value;
        }
    }

    public bool ExchangeVisible
    {
        get
        {
            return m_exchangeVisible;
        }
        private set
        {
            m_exchangeVisible = value;
        }
    }

    public bool LastVisible
    {
        get
        {
            return m_lastVisible;
        }
        private set
        {
            m_lastVisible = value;
        }
    }

    public bool ChangeVisible
    {
        get
        {
            return m_changeVisible;
        }
        private set
        {
            m_changeVisible = value;
        }
    }

    public bool ChangePercentVisible
    {
        get
        {
            return m_changePercentVisible;
        }
        private set
        {
            m_changePercentVisible = value;
        }
    }

    public bool MarketCapVisible
    {
        get
        {
            return m_marketCapVisible;
        }
        private set
        {
            m_marketCapVisible = value;
        }
    }


    #region ISettingsGroup Members

    public ArrayList Properties
    {
        get
        {
            // ---- Visibility Group ----
            var settingsList = new ArrayList();

            // The group string is the prefix followed by the localized text, so it varies with the
            // current language. It is built once and shared by every field of the group.
            string visibilityGroup = "#1#" + AppPaths.Localization.GetString("panel.Heatmap.SettingsGroup.Visibility");
            AppPaths.ConnectionField setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode", (int)InfoWindowMode, 185, "property.Info Window");
            // The combo items carry the values 0 and 1, and callBack casts the chosen int straight
            // back to the enum, so these numbers must match the enum members they are labelled
            // with.
            setting.comboItems = new com.TalnoNor.Trading.util.Utils.ComboItem[]
            {
                new com.TalnoNor.Trading.util.Utils.ComboItem(AppPaths.Localization.GetString("panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode.AttachedToCursor"), 0),
                new com.TalnoNor.Trading.util.Utils.ComboItem(AppPaths.Localization.GetString("panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode.Hidden"), 1)
            };
            setting.order = 1;
            setting.groupName = visibilityGroup;
            settingsList.Add(setting);

            // ---- View Group ----
            string viewGroup = "#2#" + AppPaths.Localization.GetString("panel.Heatmap.SettingsGroup.View");
            // Each flag is keyed by its localization key, and callBack looks fields up by exactly
            // these strings. If a key is renamed here but not there, that flag stops loading and
            // no error is raised.
            setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.View.Sector", SectorVisible, 4, "property.Info Window");
            // order gives the position inside the view group, running 1 to 9 in the sequence the
            // fields are added.
            setting.order = 1;
            setting.groupName = viewGroup;
            settingsList.Add(setting);

            setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.View.Industry", IndustryVisible, 4, "property.Info Window");
            setting.order = 2;
            setting.groupName = viewGroup;
            settingsList.Add(setting);

            setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.View.Symbol", SymbolVisible, 4, "property.Info Window");
            setting.order = 3;
            setting.groupName = viewGroup;
            settingsList.Add(setting);

            setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.View.SymbolDescription", SymbolDescriptionVisible, 4, "property.Info Window");
            setting.order = 4;
            setting.groupName = viewGroup;
            settingsList.Add(setting);

            setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.View.Exchange", ExchangeVisible, 4, "property.Info Window");
            setting.order = 5;
            setting.groupName = viewGroup;
            settingsList.Add(setting);

            setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.View.Last", LastVisible, 4, "property.Info Window");
            setting.order = 6;
            setting.groupName = viewGroup;
            settingsList.Add(setting);

            setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.View.Change", ChangeVisible, 4, "property.Info Window");
            setting.order = 7;
            setting.groupName = viewGroup;
            settingsList.Add(setting);

            setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.View.ChangePercent", ChangePercentVisible, 4, "property.Info Window");
            setting.order = 8;
            setting.groupName = viewGroup;
            settingsList.Add(setting);

            setting = new AppPaths.ConnectionField("panel.Heatmap.Settings.View.MarketCap", MarketCapVisible, 4, "property.Info Window");
            setting.order = 9;
            setting.groupName = viewGroup;
            settingsList.Add(setting);

            // A new list is built on every read, so changing its entries does not affect the
            // settings until the list is passed to callBack.
            return settingsList;
        }
    }

    /// <summary>
    /// Each lookup is independent, so a list that holds only some of the keys updates only those
    /// settings and leaves the rest as they were.
    /// </summary>
    public void callBack(ArrayList properties)
    {
        AppPaths.ConnectionField propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode");
        if (propertyVo != null)
        {
            object val = propertyVo.getValue();
            // The mode may arrive as a boxed int, as Properties produces it, or as a string
            // holding the number. int.Parse throws on a string that is not an integer, and a value
            // of any other type leaves the mode unchanged. An int with no named enum member, such
            // as 5, is still cast and stored.
            if (val is int)
            {
                int mode = (int)val;
                InfoWindowMode = (HeatmapView.InfoWindowDisplayMode)mode;
            }
            else if (val is string)
            {
                InfoWindowMode = (HeatmapView.InfoWindowDisplayMode)int.Parse((string)val);
            }
            
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.View.Sector");
        if (propertyVo != null)
        {
            // Unlike the mode, each flag must unbox directly as a bool. A null or a value of any
            // other type, including the string "true", makes the cast throw.
            SectorVisible = (bool)propertyVo.getValue();
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.View.Industry");
        if (propertyVo != null)
        {
            IndustryVisible = (bool)propertyVo.getValue();
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.View.Symbol");
        if (propertyVo != null)
        {
            SymbolVisible = (bool)propertyVo.getValue();
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.View.SymbolDescription");
        if (propertyVo != null)
        {
            SymbolDescriptionVisible = (bool)propertyVo.getValue();
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.View.Exchange");
        if (propertyVo != null)
        {
            ExchangeVisible = (bool)propertyVo.getValue();
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.View.Last");
        if (propertyVo != null)
        {
            LastVisible = (bool)propertyVo.getValue();
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.View.Change");
        if (propertyVo != null)
        {
            ChangeVisible = (bool)propertyVo.getValue();
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.View.ChangePercent");
        if (propertyVo != null)
        {
            ChangePercentVisible = (bool)propertyVo.getValue();
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "panel.Heatmap.Settings.View.MarketCap");
        if (propertyVo != null)
        {
            MarketCapVisible = (bool)propertyVo.getValue();
        }


    }
    #endregion

    /// <summary>
    /// Converts heatmap info window settings to XmlElement
    /// </summary>
    /// <param name="isCommon">TRUE - write the properties, FALSE - return an empty element</param>
    /// <returns>Heatmap info window settings element</returns>
    public System.Xml.XmlElement ToXml(bool isCommon)
    {
        // Nodes created from the shared factory document belong to that document, and System.Xml
        // only lets a node be appended within its owner document.
        var settings = AppPaths.XmlDocumentFactory.Document.CreateElement("heatmapInfoWindowSettings");

        if (isCommon)
        {
            foreach (AppPaths.ConnectionField propertyVo in Properties)
            {
                // The children follow the Properties order: the mode field first, then the nine
                // flags.
                settings.AppendChild(propertyVo.toXmlElement());
            }
        }

        return settings;
    }

    /// <summary>
    /// Loads heatmap info window settings from XmlElement
    /// </summary>
    /// <param name="settings">Element holding the heatmap info window settings element</param>
    public void FromXml(System.Xml.XmlElement settings)
    {
        // Only direct children named heatmapInfoWindowSettings are searched. The element returned
        // by ToXml has that name itself, so it must sit inside a parent element before it is
        // passed here.
        var properties = new ArrayList();

        for (int i = 0; i < settings.ChildNodes.Count; i++)
        {
            // Every matching child adds its fields to the same list, so copies of a key from
            // several children can reach callBack together.
            if (settings.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && settings.ChildNodes[i].Name == "heatmapInfoWindowSettings")
            {
                foreach (System.Xml.XmlNode propertyNode in ((System.Xml.XmlElement)settings.ChildNodes[i]).ChildNodes)
                {
                    // Unlike the outer loop, this inner loop does not filter by node type, so
                    // every child node, including text or comment nodes, goes to the
                    // ConnectionField constructor.
                    properties.Add(new AppPaths.ConnectionField(propertyNode));
                }
            }
        }

        // The assignment itself is left to callBack, so XML loading follows the same key and type
        // rules as a direct property-list update.
        callBack(properties);
    }

    #region Конструкторы
    /// <summary>
    /// Конструктор
    /// </summary>
    public HeatmapInfoWindowSettings()
    {
        // Every view flag starts visible. m_infoWindowMode is not set here and keeps the enum's
        // zero value, which is the value of the first combo item in Properties.
        m_sectorVisible = true;
        m_industryVisible = true;
        m_symbolVisible = true;
        m_symbolDescriptionVisible = true;
        m_exchangeVisible = true;
        m_lastVisible = true;
        m_changeVisible = true;
        m_changePercentVisible = true;
        m_marketCapVisible = true;
    }
    #endregion

}
