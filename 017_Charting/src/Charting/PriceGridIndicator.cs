/*
 * Exposes the price scale's grid, color and marking settings to a property panel and applies the
 * panel's edits back. The Properties getter appends named DynProperty entries, built from the
 * current fields, to the base list. callBack looks the same names up in the returned list and
 * writes the values back into the fields, so a name changed on one side must change on the other.
 * Colors travel as ARGB integers. ThemeChanged overwrites the colors with the current theme's
 * values, replacing any colors set through callBack. HighlightThickness is shared by both
 * directions: its value travels in the style slot of the GridPriceHighLight line style.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AppCore;
using Localization;
using com.TalnoNor.Trading.logic.data;
using com.TalnoNor.Trading.util;

namespace Charting
{
    /// <summary>
    /// Класс, реализующий виджет ценовой шкалы на графике
    /// </summary>
    public class PriceGridIndicator : ScaleTheme
	{
        #region Скрипт

        /// <summary>
        /// Калькулятор значений плавающей линии горизонта
        /// </summary>
        public aa.RelativeCalcMode RelativeCalcType
        {
            get { return _eRelativeCalcType; }
            set { _eRelativeCalcType = value; }
        }

        #endregion        

        /// <summary>
        /// Инициализация нового экземпляра класса 
        /// </summary>
        public PriceGridIndicator()
        {
            // Starting values: custom Y marking step 1, X step 10 and user highlight step 100; the
            // panel shows these until callBack changes them.
            _YMarkingsCustomUserStep = 1;
            _XMarkingsCustomUserStep = 10;
            _userHighlightMarkingsStep = 100;

            _highlightMarkingsDefault = true;
            
            // True places the marking entries in the "property.Price Scale" category instead of
            // "property.hidden".
            _showPriceScale = true;

            _menuItems = new List<MenuItemKind>();

            // Assigned through the property, not the field, so the setter also computes
            // _useHighlightMarkings from the starting value of 3.
            HighlightThickness = 3;
        }

        #region Внешний вид

        /// <summary>
        /// Количество меток, между которыми "вываливается" жирная линия грида
        /// </summary>
        public int HighlightThickness
        {
            get { return _highlightMarkingsStepInUse; }
            set 
            { 
                _highlightMarkingsStepInUse = value;
                // Recomputes the inherited _useHighlightMarkings flag from its previous state and
                // the new value, so assigning through this setter keeps the two in step.
                _useHighlightMarkings = Utils.isHighLightMarkingsUsed(_useHighlightMarkings, 
                                                                      _highlightMarkingsStepInUse);
            }
        }

        /// <summary>
        /// Показывать ли настройки разметки ценовой шкалы?
        /// </summary>
        public bool ShowPriceScale
        {
            get { return _showPriceScale; }
            set { _showPriceScale = value; }
        }
         
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // Runs after base.ThemeChanged, so these theme values are the ones left for the price
            // scale colors.
            AxisColor       = ThemeProvider.ThemeManager().CurrentTheme.Chart_PriceScaleAxisColor;
            BackgroundColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_PriceScaleBackColor;
            TextColor       = ThemeProvider.ThemeManager().CurrentTheme.Chart_PriceScaleTextColor;

            // Both colors take Chart_GridPriceColor, so after a theme change the main grid and
            // highlight lines share one color until the panel sets them apart.
            GridColor       = ThemeProvider.ThemeManager().CurrentTheme.Chart_GridPriceColor;
            ScaleColor      = ThemeProvider.ThemeManager().CurrentTheme.Chart_GridPriceColor;
        }

        /// <summary>
        /// Свойства цветовой палитры
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                // Starts from the base list and appends to it, so entries added here follow the
                // base entries.
                ArrayList properties = base.Properties;
                DynProperty dynProp;
                string separator;
               
                // Each separator joins a prefix string with a localized group title and is stored
                // on every entry of that group.
                separator = "#-3#" + Localizer.GetString("property.SeparatorGroup.Grid");
                // The main grid style carries color, pen style, width and the _gridEnabled flag;
                // callBack reads all four back from the "GridPrice" entry.
                var value = new LineStyle(GridColor,
                                          GridPenStyle,
                                          GridWidth)
                                     {
                                         IsMainGrid = true,
                                         Enabled = _gridEnabled
                                     };

                dynProp = new DynProperty("GridPrice",
                                          value, 
                                          187,
                                          "property.appearance")
                {
                    SeparatorGroup = separator,
                    SortIndex      = 0
                };

                properties.Add(dynProp);

                separator = "#3#" + Localizer.GetString("property.SeparatorGroup.Appearance");
                    // Colors are passed as ARGB integers; callBack restores them with
                    // Color.FromArgb, so alpha survives the round trip, e.g. black goes out as
                    // -16777216 and comes back as black.
                    dynProp = new DynProperty("property.PriceScaleTextColor",
                                              TextColor.ToArgb(),
                                              2,
                                              "property.Price Scale")
                        {
                            SortIndex = 1,
                            SeparatorGroup = separator
                        };

                    properties.Add(dynProp);

                    dynProp = new DynProperty("property.PriceScaleAxisColor",
                                              AxisColor.ToArgb(),
                                              2,
                                              "property.Price Scale")
                    {
                        SortIndex = 2,
                        SeparatorGroup = separator
                    };
                
                    properties.Add(dynProp);

                    dynProp = new DynProperty("property.PriceScaleBackColor",
                                              BackgroundColor.ToArgb(),
                                              2,
                                              "property.Price Scale")
                    {
                        SortIndex = 3,
                        SeparatorGroup = separator
                    };

                    properties.Add(dynProp);
                
                    // With ShowPriceScale false, the four marking entries below go to
                    // "property.hidden" rather than the price scale category.
                    string categ = ShowPriceScale ? "property.Price Scale" : "property.hidden";

                    separator = "#2#" + Localizer.GetString("property.SeparatorGroup.ScaleMarkings");
                    dynProp = new DynProperty("property.UseCustomYMarkings",
                        _useCustomYMarkings, 4,
                        categ)
                    {
                        SortIndex = 0,
                        SeparatorGroup = separator
                    };
                    // Links this boolean entry to the step value entry, whose Enabled mirrors
                    // _useCustomYMarkings at the moment the list is built.
                    dynProp.AssignedProperty.Add("property.CustomYMarkingValue");

                    properties.Add(dynProp);

                    // The custom Y step is offered with minimum 0, one decimal place and increment
                    // 1.
                    dynProp = new DynProperty("property.CustomYMarkingValue", _YMarkingsCustomUserStep,
                                              1, categ)
                    {
                        SortIndex = 1,
                        Enabled = _useCustomYMarkings,
                        Minimal = 0,
                        DecimalPlaces = 1,
                        Increment = 1,
                        SeparatorGroup = separator
                    };

                    properties.Add(dynProp);

                    // Bundles the on/off flag and the user step into one HighlightMarkingsConfig;
                    // callBack unpacks Enabled and Step from it.
                    dynProp = new DynProperty("property.HighlightMarkingsStep",
                                              new HighlightMarkingsConfig(_useHighlightMarkingsStep, 
                                                                          _userHighlightMarkingsStep), 
                                              186, 
                                              categ)
                    {
                        SortIndex = 2,
                        DecimalPlaces = 0,
                        Increment = 1, 
                        Minimal = 0,
                        SeparatorGroup = separator
                    };
                    dynProp.AssignedProperty.Add("GridPriceHighLight");

                    properties.Add(dynProp);


                    // Passes _highlightMarkingsStepInUse in the style slot; callBack assigns that
                    // slot to HighlightThickness, so the default 3 goes out as Style 3 and returns
                    // as 3 unless edited.
                    value = new LineStyle(ScaleColor,
                                          _highlightMarkingsStepInUse,
                                          LineWidth)
                    {
                        IsMainGrid = false
                    };
                    // Enabled only while the highlight step config is switched on.
                    dynProp = new DynProperty("GridPriceHighLight", value, 
                        187, categ)
                             {
                                 SeparatorGroup = separator,
                                 Enabled = _useHighlightMarkingsStep,
                                 SortIndex = 3,
                             };

                    properties.Add(dynProp);

                // Being a getter, it builds new DynProperty objects on every read.
                return properties;
            }
        }

        /// <summary>
        /// Обработчик событий от Панели свойств виджета
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            // Any exception from a cast or conversion below ends the update without a message;
            // fields assigned before it keep their new values, and later ones keep their old
            // values.
            try
            {
                // Each GetValue uses the current field as fallback, so a name absent from the list
                // leaves that setting unchanged; Convert.ToInt32 turns the boxed value into an int
                // before the enum cast.
                RelativeCalcType = (aa.RelativeCalcMode)Convert.ToInt32(DynProperty.GetValue(properties,
                                                                                                  "relativeCalcType",
                                                                                                  (int)_eRelativeCalcType));

                _useCustomYMarkings = (bool)DynProperty.GetValue(properties,
                                                              "property.UseCustomYMarkings",
                                                              _useCustomYMarkings);

                _useCustomXMarkings = (bool)DynProperty.GetValue(properties,
                                                              "UseCustomXMarkings",
                                                              _useCustomXMarkings);

                _YMarkingsCustomUserStep = (double)DynProperty.GetValue(properties,
                                                                     "property.CustomYMarkingValue",
                                                                     _YMarkingsCustomUserStep);

                _XMarkingsCustomUserStep =  (double)DynProperty.GetValue(properties,
                                                                     "CustomXMarkingValue",
                                                                     _XMarkingsCustomUserStep);

                // Found by name because both parts of the config are needed; with no such entry,
                // both highlight fields stay as they were.
                DynProperty dynProp = DynProperty.FindProperty(properties, "property.HighlightMarkingsStep");
                if (dynProp != null)
                {
                    _useHighlightMarkingsStep = ((HighlightMarkingsConfig)dynProp.Value).Enabled;
                    _userHighlightMarkingsStep = ((HighlightMarkingsConfig)dynProp.Value).Step;
                }

                dynProp = DynProperty.FindProperty(properties, "GridPriceHighLight");
                // A missing entry or a null value skips the block, leaving color, thickness and
                // width unchanged.
                if (dynProp != null && dynProp.Value != null)
                {
                    ScaleColor = ((LineStyle)dynProp.Value).Color;
                    // Assigned through the setter, so _useHighlightMarkings is recomputed from the
                    // new value.
                    HighlightThickness = ((LineStyle)dynProp.Value).Style;
                    LineWidth = ((LineStyle)dynProp.Value).Width;
                }

                _YMarkingsCustomUserStep = (double)DynProperty.GetValue(properties,
                                                                          "property.CustomYMarkingValue",
                                                                          _YMarkingsCustomUserStep);

                dynProp = DynProperty.FindProperty(properties, "GridPrice");
                if (dynProp != null && dynProp.Value != null)
                {
                    GridColor = ((LineStyle)dynProp.Value).Color;
                    GridPenStyle = ((LineStyle)dynProp.Value).Style;
                    _gridEnabled = ((LineStyle)dynProp.Value).Enabled;
                    GridWidth = ((LineStyle)dynProp.Value).Width;
                }

                // Reads the ARGB integer with the current color's ARGB as fallback, the inverse of
                // the ToArgb calls in Properties.
                AxisColor = Color.FromArgb(
                    (int) DynProperty.GetValue(properties, "property.PriceScaleAxisColor",
                                                   AxisColor.ToArgb()));

                BackgroundColor = Color.FromArgb(
                    (int) DynProperty.GetValue(properties, "property.PriceScaleBackColor",
                                                   BackgroundColor.ToArgb()));

                TextColor = Color.FromArgb(
                    (int) DynProperty.GetValue(properties, "property.PriceScaleTextColor",
                                                   TextColor.ToArgb()));
            }
            catch
            {
            }
        }
        #endregion

        #region Поля

        /// <summary>
        /// Backs RelativeCalcType; callBack sets it from a "relativeCalcType" entry, which this
        /// class's Properties does not add.
        /// </summary>
        private aa.RelativeCalcMode _eRelativeCalcType;
        /// <summary>
        /// Controls whether the custom Y step entry is enabled.
        /// </summary>
        private bool _useCustomYMarkings;
        /// <summary>
        /// Only callBack assigns it here; this class's Properties builds no entry for it.
        /// </summary>
        private bool _useCustomXMarkings;
        private double _YMarkingsCustomUserStep;
        private double _XMarkingsCustomUserStep;
        /// <summary>
        /// User highlight step, 100 by default, exchanged with _useHighlightMarkingsStep through
        /// HighlightMarkingsConfig.
        /// </summary>
        private double _userHighlightMarkingsStep;
        private bool _useHighlightMarkingsStep;
        private bool _highlightMarkingsDefault;
        /// <summary>
        /// Backing value of HighlightThickness, 3 after construction; write it through the property
        /// so _useHighlightMarkings follows.
        /// </summary>
        private int _highlightMarkingsStepInUse;
        /// <summary>
        /// Selects the visible or hidden category for the marking entries.
        /// </summary>
        private bool _showPriceScale;
        private List<MenuItemKind> _menuItems;

        #endregion

    }
}
