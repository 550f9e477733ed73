/*
 * Holds the heatmap panel's appearance settings: colors for the sector, industry and symbol
 * levels, the symbol label mode, and two visibility flags. The constructor seeds every color from
 * the current theme through ThemeChanged. Properties turns the current values into ConnectionField
 * entries, grouped and ordered for a property editor, and callBack reads such a list back. ToXml
 * writes the same list split into a common or a non-common subset, and LoadFromXml rebuilds fields
 * from XML and sends them through callBack. Symbol font layout is handed to a SymbolLabelRenderer
 * that this object creates and disposes.
 */
namespace HeatmapSettings
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Xml;

    internal class HeatmapSettings3 : ISettingsProvider, IAreaSelector, ISettingsGroup, IDisposable
    {
        /// <summary>
        /// Created in the constructor with this instance passed in, and owned here: Dispose(bool)
        /// releases it.
        /// </summary>
        private readonly SymbolLabelRenderer m_heatmapFontResolver;

        /// <summary>
        /// Set once Dispose(bool) has run, so repeated Dispose calls do not dispose the renderer
        /// twice.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Both visibility flags start true and the renderer is built before the colors are filled.
        /// SymbolLevelLabelMode is never set here, so it keeps the enum's default value 0.
        /// </summary>
        public HeatmapSettings3()
        {
            this.NumberOfDisplayedSymbolsVisible = true;
            this.GradationScaleVisible = true;
            this.m_heatmapFontResolver = new SymbolLabelRenderer(this);
            // Without this call all eight colors would stay default(Color), whose ToArgb is 0.
            this.ThemeChanged();
        }

        public Color SectorLevelBackgroundColor { get; private set; }

        public Color SectorLevelFontColor { get; private set; }

        public Color IndustryLevelBackgroundColor { get; private set; }

        public Color IndustryLevelFontColor { get; private set; }

        public SymbolLabelMode SymbolLevelLabelMode { get; private set; }

        public Color SymbolLevelFontColor { get; private set; }

        /// <summary>
        /// Unlike the colors and label mode, the two visibility flags can be set directly by
        /// callers as well as through callBack.
        /// </summary>
        public bool NumberOfDisplayedSymbolsVisible { get; set; }

        public Color NumberOfDisplayedSymbolsColor { get; private set; }

        public Color SymbolDecreaseColor { get; private set; }

        public Color SymbolIncreaseColor { get; private set; }

        public bool GradationScaleVisible { get; set; }

        /// <summary>
        /// The renderer was given this instance, so the layout it returns can depend on the
        /// settings current at call time.
        /// </summary>
        public FontResult GetSymbolFontResult(FontParams inputParams)
        {
            return this.m_heatmapFontResolver.CreateLayout(inputParams);
        }

        /// <summary>
        /// A new list is built on each get, so editing the returned fields changes nothing until
        /// they are passed to callBack. Group names carry "#1#" to "#5#" before the localized text,
        /// and m_order restarts at 1 inside each group. Colors are stored as ARGB ints, matching
        /// the int casts in callBack.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                ArrayList list = new ArrayList();
                ConnectionField prop;

                string sectorLevelGroup = "#1#" + Resources.GetPropertyName("panel.Heatmap.SettingsGroup.SectorLevel");
                prop = new ConnectionField("panel.Heatmap.Settings.SectorLevel.Color", this.SectorLevelBackgroundColor.ToArgb(), PropertyType.Color, "property.appearance");
                prop.m_order = 1;
                prop.m_group = sectorLevelGroup;
                list.Add(prop);

                prop = new ConnectionField("panel.Heatmap.Settings.SectorLevel.FontColor", this.SectorLevelFontColor.ToArgb(), PropertyType.Color, "property.appearance");
                prop.m_order = 2;
                prop.m_group = sectorLevelGroup;
                list.Add(prop);

                string industryLevelGroup = "#2#" + Resources.GetPropertyName("panel.Heatmap.SettingsGroup.IndustryLevel");
                prop = new ConnectionField("panel.Heatmap.Settings.IndustryLevel.Color", this.IndustryLevelBackgroundColor.ToArgb(), PropertyType.Color, "property.appearance");
                prop.m_order = 1;
                prop.m_group = industryLevelGroup;
                list.Add(prop);

                prop = new ConnectionField("panel.Heatmap.Settings.IndustryLevel.FontColor", this.IndustryLevelFontColor.ToArgb(), PropertyType.Color, "property.appearance");
                prop.m_order = 2;
                prop.m_group = industryLevelGroup;
                list.Add(prop);


                string symbolLevelGroup = "#3#" + Resources.GetPropertyName("panel.Heatmap.SettingsGroup.SymbolLevel");
                string symbolLevelLabelMode = "panel.Heatmap.Settings.SymbolLevel.CellColors";

                // Decrease and increase colors travel together as one CellColors field under a
                // single key, and callBack reads both from the same ColorPair.
                ColorPair cells = new ColorPair(this.SymbolDecreaseColor, this.SymbolIncreaseColor);
                cells.SetDecreaseDisplayName(Resources.GetPropertyName("panel.Heatmap.Settings.SymbolLevel.CellColors.Decrease"));
                cells.SetIncreaseDisplayName(Resources.GetPropertyName("panel.Heatmap.Settings.SymbolLevel.CellColors.Increase"));
                prop = new ConnectionField(symbolLevelLabelMode, cells, PropertyType.CellColors, "property.appearance");
                prop.m_order = 1;
                prop.m_group = symbolLevelGroup;
                list.Add(prop);

                symbolLevelLabelMode = "panel.Heatmap.Settings.SymbolLevel.LabelMode";
                prop = new ConnectionField(symbolLevelLabelMode, (int)this.SymbolLevelLabelMode, PropertyType.LabelMode, "property.appearance");
                // The combo values 0 and 1 match the int the label mode is stored as, so a chosen
                // item maps straight back through the SymbolLabelMode cast in callBack.
                prop.m_comboItems = new object[] { new com.TalnoNor.Trading.util.Utils.ComboItem(Resources.GetPropertyName("panel.Heatmap.Settings.SymbolLevel.LabelMode.SymbolChange"), 0), new com.TalnoNor.Trading.util.Utils.ComboItem(Resources.GetPropertyName("panel.Heatmap.Settings.SymbolLevel.LabelMode.Symbol"), 1) };
                prop.m_order = 2;
                prop.m_group = symbolLevelGroup;
                list.Add(prop);

                prop = new ConnectionField("panel.Heatmap.Settings.SymbolLevel.Color", this.SymbolLevelFontColor.ToArgb(), PropertyType.Color, "property.appearance");
                prop.m_order = 3;
                prop.m_group = symbolLevelGroup;
                list.Add(prop);

                string symbolsGroup = "#4#" + Resources.GetPropertyName("panel.Heatmap.SettingsGroup.NumberOfDisplayedSymbols");
                prop = new ConnectionField("panel.Heatmap.Settings.SymbolLevel.NumberOfDisplayedSymbols.Visible", this.NumberOfDisplayedSymbolsVisible, PropertyType.CheckBox, "property.appearance");
                prop.m_order = 1;
                prop.m_group = symbolsGroup;
                list.Add(prop);

                prop = new ConnectionField("panel.Heatmap.Settings.SymbolLevel.NumberOfDisplayedSymbols.Color", this.NumberOfDisplayedSymbolsColor.ToArgb(), PropertyType.Color, "property.appearance");
                prop.m_order = 2;
                prop.m_group = symbolsGroup;
                list.Add(prop);


                string gradiationScale = "#5#" + Resources.GetPropertyName("panel.Heatmap.SettingsGroup.GradationScale");
                prop = new ConnectionField("panel.Heatmap.Settings.SymbolLevel.GradationScale.Visible", this.GradationScaleVisible, PropertyType.CheckBox, "property.appearance");
                prop.m_order = 1;
                prop.m_group = gradiationScale;
                list.Add(prop);

                return list;
            }
        }

        /// <summary>
        /// Each key is looked up on its own, and a missing key leaves that setting unchanged, so a
        /// partial list updates only what it contains. Color values are unboxed as int, so another
        /// type throws InvalidCastException. For example, -16777216 (0xFF000000) becomes opaque
        /// black.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            ConnectionField prop = ConnectionField.find(properties, "panel.Heatmap.Settings.SectorLevel.Color");
            if (prop != null)
            {
                this.SectorLevelBackgroundColor = Color.FromArgb((int)prop.Value());
            }

            prop = ConnectionField.find(properties, "panel.Heatmap.Settings.SectorLevel.FontColor");
            if (prop != null)
            {
                this.SectorLevelFontColor = Color.FromArgb((int)prop.Value());
            }

            prop = ConnectionField.find(properties, "panel.Heatmap.Settings.IndustryLevel.Color");
            if (prop != null)
            {
                this.IndustryLevelBackgroundColor = Color.FromArgb((int)prop.Value());
            }

            prop = ConnectionField.find(properties, "panel.Heatmap.Settings.IndustryLevel.FontColor");
            if (prop != null)
            {
                this.IndustryLevelFontColor = Color.FromArgb((int)prop.Value());
            }

            prop = ConnectionField.find(properties, "panel.Heatmap.Settings.SymbolLevel.CellColors");
            // A missing field, or a value that is not a ColorPair, yields null and leaves both
            // symbol colors untouched.
            ColorPair cells = prop?.Value() as ColorPair;
            if (cells != null)
            {
                this.SymbolDecreaseColor = cells.GetDecreaseColor();
                this.SymbolIncreaseColor = cells.GetIncreaseColor();
            }

            prop = ConnectionField.find(properties, "panel.Heatmap.Settings.SymbolLevel.LabelMode");
            if (prop != null)
            {
                // The value is accepted as an int or as a numeric string: "1" parses to 1. Any
                // other type is ignored, and a non-numeric string makes int.Parse throw
                // FormatException.
                if (prop.Value() is int i)
                {
                    this.SymbolLevelLabelMode = (SymbolLabelMode)i;
                }
                else if (prop.Value() is string s)
                {
                    this.SymbolLevelLabelMode = (SymbolLabelMode)int.Parse(s);
                }
            }

            prop = ConnectionField.find(properties, "panel.Heatmap.Settings.SymbolLevel.Color");
            if (prop != null)
            {
                this.SymbolLevelFontColor = Color.FromArgb((int)prop.Value());
            }

            prop = ConnectionField.find(properties, "panel.Heatmap.Settings.SymbolLevel.NumberOfDisplayedSymbols.Visible");
            if (prop != null)
            {
                // Unboxing cast: a value that is not a bool throws InvalidCastException, as does
                // the gradation flag below.
                this.NumberOfDisplayedSymbolsVisible = (bool)prop.Value();
            }

            prop = ConnectionField.find(properties, "panel.Heatmap.Settings.SymbolLevel.NumberOfDisplayedSymbols.Color");
            if (prop != null)
            {
                this.NumberOfDisplayedSymbolsColor = Color.FromArgb((int)prop.Value());
            }

            prop = ConnectionField.find(properties, "panel.Heatmap.Settings.SymbolLevel.GradationScale.Visible");
            if (prop != null)
            {
                this.GradationScaleVisible = (bool)prop.Value();
            }
        }

        /// <summary>
        /// When disposing is false the renderer is left alone and only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.m_disposed)
            {
                if (disposing)
                {
                    this.m_heatmapFontResolver.Dispose();
                }

                m_disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Dispose(bool) has already released the renderer, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Properties yields ten fields. The inclusion test is true exactly when isCommon equals
        /// isCommonProperty, so ToXml(true) writes the three keys listed here and ToXml(false)
        /// writes the other seven. Together the two calls cover every field with no overlap.
        /// </summary>
        public XmlElement ToXml(bool isCommon)
        {
            var commonProperties = new List<string>
            {
                "panel.Heatmap.Settings.SymbolLevel.LabelMode",
                "panel.Heatmap.Settings.SymbolLevel.NumberOfDisplayedSymbols.Visible",
                "panel.Heatmap.Settings.SymbolLevel.GradationScale.Visible",
            };

            // The element belongs to the shared XmlDocumentFactory.Document, so it can be appended
            // directly only within that document.
            XmlElement settingsElement = XmlDocumentFactory.Document.CreateElement("heatmapViewSettings");
            
            // Reading Properties builds a fresh list from the current values, so the XML reflects
            // the settings at call time.
            foreach (ConnectionField property in this.Properties)
            {
                bool isCommonProperty = commonProperties.Contains(property.Name());
                bool isPropertyIncluded = (isCommon && isCommonProperty) || (!isCommon && !isCommonProperty);

                if (isPropertyIncluded)
                {
                    settingsElement.AppendChild(property.toXml());
                }
            }

            return settingsElement;
        }

        /// <summary>
        /// The argument is the parent, and the "heatmapViewSettings" elements are looked for among
        /// its direct children. Every child node of each match, including non-element nodes, is
        /// turned into a ConnectionField. Because the result goes through callBack, keys not found
        /// keep their current values, so loading a common and a non-common block one after the
        /// other combines them.
        /// </summary>
        public void LoadFromXml(XmlElement settings)
        {
            ArrayList newList = new ArrayList();

            for (int i = 0; i < settings.ChildNodes.Count; ++i)
            {
                if (settings.ChildNodes[i].NodeType == XmlNodeType.Element && settings.ChildNodes[i].Name == "heatmapViewSettings")
                {
                    foreach (XmlNode node in settings.ChildNodes[i].ChildNodes)
                    {
                        newList.Add(new ConnectionField(node));
                    }
                }
            }

            this.callBack(newList);
        }

        /// <summary>
        /// Overwrites all eight colors with the theme's values, discarding any user choice made
        /// through callBack. The label mode and both visibility flags are left as they are.
        /// </summary>
        public void ThemeChanged()
        {
            this.SectorLevelBackgroundColor = ThemeManager.GetInstance().ThemeBrushes.Colors.HeatmapPanelSectorLevelBackgroundColor;
            this.SectorLevelFontColor = ThemeManager.GetInstance().ThemeBrushes.Colors.HeatmapPanelSectorLevelFontColor;
            this.IndustryLevelBackgroundColor = ThemeManager.GetInstance().ThemeBrushes.Colors.HeatmapPanelIndustryLevelBackgroundColor;
            this.IndustryLevelFontColor = ThemeManager.GetInstance().ThemeBrushes.Colors.HeatmapPanelIndustryLevelFontColor;
            this.SymbolLevelFontColor = ThemeManager.GetInstance().ThemeBrushes.Colors.HeatmapPanelSymbolLevelFontColor;
            this.NumberOfDisplayedSymbolsColor = ThemeManager.GetInstance().ThemeBrushes.Colors.HeatmapPanelNumberOfDisplayedSymbolsColor;
            this.SymbolDecreaseColor = ThemeManager.GetInstance().ThemeBrushes.Colors.HeatmapPanelSymbolDecreaseColor;
            this.SymbolIncreaseColor = ThemeManager.GetInstance().ThemeBrushes.Colors.HeatmapPanelSymbolIncreaseColor;
        }
    }
}
