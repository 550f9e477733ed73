/*
 * Holds the scalper's drawing resources (main text font, new-order pen, high and low font and fill
 * brushes, spread-space brush) and its two pop-type choices, and exposes them to a property
 * editor. The constructor fills each drawing resource from the current theme palette through
 * ThemeChanged, which runs again on each theme switch and overwrites earlier edits. Properties
 * builds a fresh list of DynProperty entries from the current state. callBack receives that list
 * after editing, finds entries by the same name keys and writes their values back into the fields.
 * The four color properties keep their brushes in step with their colors.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading.util;

using PopType = Scalper.CancelPopType;
namespace Scalper
{
    internal partial class ScalperSettings : Resources.IPropertyProvider, IThemeable
    {
        /// <summary>
        /// Setting the font color disposes the previous high brush and creates a new one, so
        /// _highBrush follows _highFontColor whenever the color is set through this property; the
        /// three properties below use the same pattern.
        /// </summary>
        private Color HighFontColor
        {
            get { return _highFontColor; }
            set { _highFontColor = value; _highBrush?.Dispose(); _highBrush = new SolidBrush(_highFontColor); }
        }

        private Color LowFontColor
        {
            get { return _lowFontColor; }
            set { _lowFontColor = value; _lowBrush?.Dispose(); _lowBrush = new SolidBrush(_lowFontColor); }
        }

        /// <summary>
        /// Drives _highBrushBorder rather than _highBrush; this fill color travels as the second
        /// half of the high PairColor.
        /// </summary>
        private Color HighColor
        {
            get { return _highColor; }
            set { _highColor = value; _highBrushBorder?.Dispose(); _highBrushBorder = new SolidBrush(_highColor); }
        }

        private Color LowColor
        {
            get { return _lowColor; }
            set { _lowColor = value; _lowBrushBorder?.Dispose(); _lowBrushBorder = new SolidBrush(_lowColor); }
        }

        /// <summary>
        /// Built anew on each get, so edits to the returned entries reach this object only when the
        /// list is passed back through callBack.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                ArrayList properties = new ArrayList();
                // Shared by both pop-type combos; the font-size entry rebuilds the same string, so
                // all three land in one group.
                string basicSettings = "#1#" + Localization.Localizer.GetString("property.SeparatorGroup.BaseSettings"); 
                // The enum is passed as an int, and the combo items below carry values 0, 1 and 2,
                // which callBack casts straight back to PopType, so the item values must match the
                // enum's numbers.
                DynProperty propertyCancelItemToPop = new DynProperty("property.scalper.setup.comboCancelPopType", (int)this._cancelPopType, 185, "property.appearance");

                propertyCancelItemToPop.ValueType = 0;
                propertyCancelItemToPop.ObjectVariants = new object[]
                {
                    new Utils.ComboItem(Localization.Localizer.GetString("property.scalper.setup.comboPopTypeItem.LIFO"), 0),
                    new Utils.ComboItem(Localization.Localizer.GetString("property.scalper.setup.comboPopTypeItem.FIFO"), 1),
                    new Utils.ComboItem(Localization.Localizer.GetString("property.scalper.setup.comboPopTypeItem.MaxVolume"), 2)
                };
                propertyCancelItemToPop.Tooltip = Localization.Localizer.GetString("property.scalper.setup.comboCancelPopType.tooltip");
                // Sort indices 55 and 60 place the two pop-type combos after the font-size entry
                // (5) within the base group.
                propertyCancelItemToPop.SortIndex = 55;
                propertyCancelItemToPop.SeparatorGroup = basicSettings;
                properties.Add(propertyCancelItemToPop);

                // Same choices as the cancel combo, stored separately in _replacePopType.
                DynProperty propertyReplaceItemToPop = new DynProperty("property.scalper.setup.comboReplacePopType", (int)this._replacePopType, 185, "property.appearance");

                propertyReplaceItemToPop.ValueType = 0;
                propertyReplaceItemToPop.ObjectVariants = new object[]
                {
                    new Utils.ComboItem(Localization.Localizer.GetString("property.scalper.setup.comboPopTypeItem.LIFO"), 0),
                    new Utils.ComboItem(Localization.Localizer.GetString("property.scalper.setup.comboPopTypeItem.FIFO"), 1),
                    new Utils.ComboItem(Localization.Localizer.GetString("property.scalper.setup.comboPopTypeItem.MaxVolume"), 2)
                };
                propertyReplaceItemToPop.Tooltip = Localization.Localizer.GetString("property.scalper.setup.comboReplacePopType.tooltip");
                propertyReplaceItemToPop.SortIndex = 60;
                propertyReplaceItemToPop.SeparatorGroup = basicSettings; 
                properties.Add(propertyReplaceItemToPop); 

                // Offers the current font size in a range of 6 to 32 in steps of 1.
                DynProperty propertyPricesFontSize = new DynProperty("property.ScalperGeneralSettings.MainTextFont", _mainTextFont.Size, 0, "property.appearance"); 

                propertyPricesFontSize.Minimal = 6;
                propertyPricesFontSize.Maximal = 32; 
                propertyPricesFontSize.Increment = 1;
                propertyPricesFontSize.SortIndex = 5;
                propertyPricesFontSize.SeparatorGroup = "#1#" + Localization.Localizer.GetString("property.SeparatorGroup.BaseSettings");
                properties.Add(propertyPricesFontSize);

                // The pen is flattened into a ControlStyle of color, dash style and width; the
                // width is cast to int, so a width of 2.5 is offered as 2.
                DynProperty propertyNewOrderRectanglePen = new DynProperty("property.Scalper.MouseTraidingRenderer.NewOrderRectanglePen", new Localization.ControlStyle(_newOrderPen.Color, (int)_newOrderPen.DashStyle, (int)_newOrderPen.Width), 187, "property.colors_param");

                propertyNewOrderRectanglePen.SortIndex = 0;
                propertyNewOrderRectanglePen.SeparatorGroup = "#4#" + Localization.Localizer.GetString("property.SeparatorGroup.MouseTrading");
                properties.Add(propertyNewOrderRectanglePen);

                string baseExtendedSettings = "#3#" + Localization.Localizer.GetString("property.SeparatorGroup.Extension");
                // PairColor holds the font color first and the fill color second; callBack depends
                // on this order, writing Color1 to HighFontColor and Color2 to HighColor.
                DynProperty colorHigh = new DynProperty("Scalper.ScalperGeneralSettings.HighColor", new PairColor(HighFontColor, HighColor), 183, "property.colors_param");

                colorHigh.SortIndex = 0;
                colorHigh.SeparatorGroup = baseExtendedSettings;
                properties.Add(colorHigh);

                DynProperty colorLow = new DynProperty("Scalper.ScalperGeneralSettings.LowColor", new PairColor(LowFontColor, LowColor), 183, "property.colors_param");

                colorLow.SortIndex = 0;
                colorLow.SeparatorGroup = baseExtendedSettings;
                properties.Add(colorLow); 

                return properties;
            }
        }

        /// <summary>
        /// Each entry is looked up by the same name key used in Properties; a missing entry or a
        /// value of another type leaves the matching field unchanged.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            var propertyMainTextFont = DynProperty.FindProperty(properties, "property.ScalperGeneralSettings.MainTextFont");

            // Only an int value is applied.
            if (propertyMainTextFont != null && propertyMainTextFont.Value is int)
            {
                int propertyMainTextFontSize = (int)propertyMainTextFont.Value;

                // Comparing with the float Font.Size skips building a new font when the size is
                // unchanged; only the family is carried over to the new font.
                if (propertyMainTextFontSize != _mainTextFont.Size)
                {
                    // Now just create new font, with specified size.
                    _mainTextFont = new Font(_mainTextFont.FontFamily, propertyMainTextFontSize);
                }
            }

            var propertyNewOrderRectanglePen = DynProperty.FindProperty(properties, "property.Scalper.MouseTraidingRenderer.NewOrderRectanglePen");

            if (propertyNewOrderRectanglePen != null)
            {
                // The value is cast directly, so this entry must hold a ControlStyle.
                Localization.ControlStyle propertyNewOrderRectanglePenValue = (Localization.ControlStyle)propertyNewOrderRectanglePen.Value;

                // Color is set on the current pen before it is handed to CreatePen; width and
                // inset alignment are then applied to whatever pen CreatePen returns.
                _newOrderPen.Color = propertyNewOrderRectanglePenValue.Color;
                _newOrderPen = Utils.CreatePen(_newOrderPen, propertyNewOrderRectanglePenValue.DashStyle);
                _newOrderPen.Width = propertyNewOrderRectanglePenValue.Width;
                _newOrderPen.Alignment = PenAlignment.Inset;
            }

            var propertyHighColor = DynProperty.FindProperty(properties, "Scalper.ScalperGeneralSettings.HighColor");
            // The as-cast yields null both for a missing entry and for a value that is not a
            // PairColor, which skips the update.
            PairColor propertyHighColorValue = propertyHighColor?.Value as PairColor;

            if (propertyHighColorValue != null)
            {
                // Assigning through the properties also rebuilds the font and fill brushes.
                HighFontColor = propertyHighColorValue.Color1;
                HighColor = propertyHighColorValue.Color2; 
            }

            var propertyLowColor = DynProperty.FindProperty(properties, "Scalper.ScalperGeneralSettings.LowColor");
            PairColor propertyLowColorValue = propertyLowColor?.Value as PairColor;

            if (propertyLowColorValue != null)
            {
                LowFontColor = propertyLowColorValue.Color1;
                LowColor = propertyLowColorValue.Color2;
            }

            var propertyCancelPopType = DynProperty.FindProperty(properties, "property.scalper.setup.comboCancelPopType");

            if (propertyCancelPopType?.Value != null && propertyCancelPopType.Value is int)
            {
                // The combo's int value is cast straight to PopType.
                _cancelPopType = (PopType)(int)propertyCancelPopType.Value;
            }

            var propertyReplacePopType = DynProperty.FindProperty(properties, "property.scalper.setup.comboReplacePopType");

            if (propertyReplacePopType?.Value != null && propertyReplacePopType.Value is int)
            {
                _replacePopType = (PopType)(int)propertyReplacePopType.Value;
            }
        }

        /// <summary>
        /// Initial resources come from the theme, so a new instance is ready to draw before any
        /// callBack.
        /// </summary>
        public ScalperSettings()
        {
            ThemeChanged(); 
        }

        /// <summary>
        /// Replaces font, pen, all four colors and the spread brush with the palette's values; pop
        /// types are left as they are.
        /// </summary>
        public void ThemeChanged()
        {
            _mainTextFont = AppContext2.ThemeManager.Current2().ThemePalette.Font_11px_regular;
            // The pen is null on the first call from the constructor; later calls free the
            // previous pen before replacing it.
            _newOrderPen?.Dispose();
            _newOrderPen = new Pen(AppContext2.ThemeManager.Current2().ThemePalette.ScalperGeneralSettingNewOrderPenColor, 2);
            _newOrderPen.Alignment = PenAlignment.Inset; 

            // Colors
            this.HighColor = AppContext2.ThemeManager.Current2().ThemePalette.ScalperGeneralSettingHighColor;
            // Each color assignment passes through its property setter, which disposes the old
            // brush before creating the new one.
            this.LowColor = AppContext2.ThemeManager.Current2().ThemePalette.ScalperGeneralSettingLowColor;
            this.HighFontColor = AppContext2.ThemeManager.Current2().ThemePalette.ScalperGeneralSettingHighFontColor;
            this.LowFontColor = AppContext2.ThemeManager.Current2().ThemePalette.ScalperGeneralSettingLowFontColor;
            // Freed before replacement for the same reason as the pen.
            _spreadSpaceBrush?.Dispose();
            _spreadSpaceBrush = new SolidBrush(AppContext2.ThemeManager.Current2().ThemePalette.ScalperGeneralSettingSpreadSpaceColor);
        }
    }
}
