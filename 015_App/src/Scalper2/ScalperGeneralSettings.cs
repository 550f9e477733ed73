/*
 * Holds the scalper's shared drawing settings and hands them to a property editor: the text font,
 * the new-order pen, the high and low background and text colors with their brushes, and the
 * cancel and replace pop types. The constructor runs ThemeChanged, which loads the default font
 * and theme colors and rebuilds the pen and brushes. Properties turns the current state into a
 * list of PropertyItem entries, and callBack reads an edited list back by the same item names.
 * Each color goes through a property whose setter replaces its brush, so drawing code gets
 * matching brushes after a theme change or an edit.
 */
using PopUpType = Scalper.CancelPopType;
using PenSettings = ChartStyles.LineStyle;
namespace Scalper2
{
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using com.TalnoNor.Trading.util;
    using Core2;
    using Resources;
    using Scalper;

    internal partial class ScalperGeneralSettings : IThemeable, IPropertyProvider
    {
        /// <summary>
        /// Setting the color disposes the previous brush and builds a new SolidBrush, so after the
        /// setter runs highBrush paints highColor; the null-conditional Dispose covers the first
        /// assignment, when no brush exists yet.
        /// </summary>
        private Color HighColor
        {
            get => highColor;
            set
            {
                highColor = value;
                highBrush?.Dispose();
                highBrush = new SolidBrush(highColor);
            }
        }

        /// <summary>
        /// Same pattern as HighColor: each set disposes and rebuilds the low background brush.
        /// </summary>
        private Color LowColor
        {
            get => lowColor;
            set
            {
                lowColor = value;
                lowBrush?.Dispose();
                lowBrush = new SolidBrush(lowColor);
            }
        }

        /// <summary>
        /// Text color for the high side; its brush is disposed and rebuilt on every set.
        /// </summary>
        private Color HighFontColor
        {
            get => highFontColor;
            set
            {
                highFontColor = value;
                highFontBrush?.Dispose();
                highFontBrush = new SolidBrush(highFontColor);
            }
        }

        /// <summary>
        /// Text color for the low side; its brush is disposed and rebuilt on every set.
        /// </summary>
        private Color LowFontColor
        {
            get => lowFontColor;
            set
            {
                lowFontColor = value;
                lowFontBrush?.Dispose();
                lowFontBrush = new SolidBrush(lowFontColor);
            }
        }

        /// <summary>
        /// ThemeChanged runs at once so the font, pen and brushes exist before Properties or any
        /// drawing reads them.
        /// </summary>
        public ScalperGeneralSettings()
        {
            ThemeChanged();
        }

        /// <summary>
        /// Rebuilds every theme-dependent resource from the current theme. The old pen and spread
        /// brush are disposed before they are replaced, and the four colors are set through their
        /// properties so their brushes are rebuilt too; BidAskThemeChanged runs last.
        /// </summary>
        public void ThemeChanged()
        {
            textFont = AppContext2.Instance.GetFonts().GetDefaultFont();
            var colors = AppContext2.Instance.ThemeColors.Colors;
            newOrderPen?.Dispose();
            newOrderPen = new Pen(colors.ScalperGeneralSettingNewOrderPenColor, 2f);
            // Inset alignment keeps the 2-pixel stroke inside the rectangle it outlines; callBack
            // sets it again after an edit.
            newOrderPen.Alignment = PenAlignment.Inset;
            HighColor = colors.ScalperGeneralSettingHighColor;
            LowColor = colors.ScalperGeneralSettingLowColor;
            HighFontColor = colors.ScalperGeneralSettingHighFontColor;
            LowFontColor = colors.ScalperGeneralSettingLowFontColor;
            spreadSpaceBrush?.Dispose();
            spreadSpaceBrush = new SolidBrush(colors.ScalperGeneralSettingSpreadSpaceColor);
            BidAskThemeChanged();
        }

        /// <summary>
        /// Each call builds a fresh array, so the two combos do not share entries. callBack casts
        /// the number carried by each entry straight to PopUpType, so each label's number has to
        /// equal the enum value it names.
        /// </summary>
        private static object[] CreatePopTypeItems()
        {
            return new object[]
            {
                new Utils.ComboItem(Charting.Localization2.Translate("property.scalper.setup.comboPopTypeItem.LIFO"), 0),
                new Utils.ComboItem(Charting.Localization2.Translate("property.scalper.setup.comboPopTypeItem.FIFO"), 1),
                new Utils.ComboItem(Charting.Localization2.Translate("property.scalper.setup.comboPopTypeItem.MaxVolume"), 2)
            };
        }

        public ArrayList Properties
        {
            get
            {
                ArrayList properties = new ArrayList();
                // Built once and shared by the two pop type combos and the font item, so all three
                // land in the same separator group.
                string baseGroup = "#1#" + Charting.Localization2.Translate("property.SeparatorGroup.BaseSettings");

                // The current pop type is stored as its int value, which is also the number of the
                // matching combo entry.
                properties.Add(new PropertyItem("property.scalper.setup.comboCancelPopType", (int)cancelPopType, 185, "property.appearance")
                {
                    ValueType = 0,
                    ArgAsObject = CreatePopTypeItems(),
                    Tooltip = Charting.Localization2.Translate("property.scalper.setup.comboCancelPopType.tooltip"),
                    SortIndex = 55,
                    Group = baseGroup
                });

                properties.Add(new PropertyItem("property.scalper.setup.comboReplacePopType", (int)replacePopType, 185, "property.appearance")
                {
                    ValueType = 0,
                    ArgAsObject = CreatePopTypeItems(),
                    Tooltip = Charting.Localization2.Translate("property.scalper.setup.comboReplacePopType.tooltip"),
                    SortIndex = 60,
                    Group = baseGroup
                });

                // The font item carries the current size and is limited to 6 through 32 in steps
                // of 1.
                PropertyItem fontProperty = new PropertyItem("property.ScalperGeneralSettings.MainTextFont", textFont.Size, 0, "property.appearance");
                fontProperty.MinValue = 6d;
                fontProperty.MaxValue = 32d;
                fontProperty.Increment = 1d;
                fontProperty.SortIndex = 5;
                fontProperty.Group = baseGroup;
                properties.Add(fontProperty);

                // Snapshot of the pen: its color, its dash style as an int and its width truncated
                // to an int, so the default 2f pen reports 2.
                properties.Add(new PropertyItem(
                    "property.Scalper.MouseTraidingRenderer.NewOrderRectanglePen",
                    new PenSettings(newOrderPen.Color, (int)newOrderPen.DashStyle, (int)newOrderPen.Width),
                    187,
                    "property.colors_param")
                {
                    SortIndex = 0,
                    Group = "#4#" + Charting.Localization2.Translate("property.SeparatorGroup.MouseTrading")
                });

                string extensionGroup = "#3#" + Charting.Localization2.Translate("property.SeparatorGroup.Extension");

                // ColorPair holds the text color first and the background second; callBack unpacks
                // the pair in the same order.
                properties.Add(new PropertyItem("Scalper.ScalperGeneralSettings.HighColor", new ColorPair(HighFontColor, HighColor), 183, "property.colors_param")
                {
                    SortIndex = 0,
                    Group = extensionGroup
                });

                properties.Add(new PropertyItem("Scalper.ScalperGeneralSettings.LowColor", new ColorPair(LowFontColor, LowColor), 183, "property.colors_param")
                {
                    SortIndex = 0,
                    Group = extensionGroup
                });

                return properties;
            }
        }

        /// <summary>
        /// Applies an edited list by looking up each item by name, and a missing item leaves its
        /// setting unchanged. The font, color and pop type steps also skip values of another type.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            PropertyItem property = PropertyItem.Find(properties, "property.ScalperGeneralSettings.MainTextFont");
            // Only an int value is applied, and a new Font in the same family is built only when
            // that size differs from the current one.
            if (property != null && property.Value is int fontSize)
            {
                if (fontSize != textFont.Size)
                {
                    textFont = new Font(textFont.FontFamily, fontSize);
                }
            }

            property = PropertyItem.Find(properties, "property.Scalper.MouseTraidingRenderer.NewOrderRectanglePen");
            if (property != null)
            {
                // ApplyLineStyle returns the pen that becomes newOrderPen, so width and alignment
                // are set after it, on the pen that is kept. Alignment goes back to Inset, as in
                // ThemeChanged.
                PenSettings penSettings = (PenSettings)property.Value;
                newOrderPen.Color = penSettings.lineColor;
                newOrderPen = Utils.ApplyLineStyle(newOrderPen, penSettings.dashStyle);
                newOrderPen.Width = penSettings.width;
                newOrderPen.Alignment = PenAlignment.Inset;
            }

            property = PropertyItem.Find(properties, "Scalper.ScalperGeneralSettings.HighColor");
            // FirstColor is the text color and SecondColor the background, matching the pair built
            // in Properties; the property setters rebuild both brushes.
            if (property?.Value is ColorPair highPair)
            {
                HighFontColor = highPair.FirstColor;
                HighColor = highPair.SecondColor;
            }

            property = PropertyItem.Find(properties, "Scalper.ScalperGeneralSettings.LowColor");
            if (property?.Value is ColorPair lowPair)
            {
                LowFontColor = lowPair.FirstColor;
                LowColor = lowPair.SecondColor;
            }

            property = PropertyItem.Find(properties, "property.scalper.setup.comboCancelPopType");
            // The selected combo number is cast directly to PopUpType.
            if (property?.Value is int cancelType)
            {
                cancelPopType = (PopUpType)cancelType;
            }

            property = PropertyItem.Find(properties, "property.scalper.setup.comboReplacePopType");
            if (property?.Value is int replaceType)
            {
                replacePopType = (PopUpType)replaceType;
            }
        }
    }
}
