/*
 * Turns a numeric arrow code into a font and a single display character for a text-based arrow.
 * The ArrowCode setter picks the font family from the code's range and forces size 10 for codes 5
 * and 6. It then sets displayText to a fixed character for codes up to 4, for 7 to 20 and for 256
 * and above, to the code's own character for 21 to 255, and leaves it unchanged for 5 and 6.
 * InitBlock starts from a 14-point font and code 252. Properties hides the inherited text entry
 * and exposes ArrowCode, which callBack feeds back through the same setter.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Arrow
    /// </summary>
    public partial class ArrowTool : TextTool
    {
        public int ArrowCode
        {
            get
            {
                return arrowCode;
            }
            set
            {
                arrowCode = value;
                string name;
                if (arrowCode >= 1 && arrowCode <= 3)
                {
                    name = "Wingdings 3";
                }
                else if (arrowCode >= 4 && arrowCode <= 6)
                {
                    name = "";
                }
                else
                {
                    name = "Wingdings";
                }
                // The current size is kept except for codes 5 and 6. A new Font is built only when
                // the family name differs, so the forced size of 10 takes effect only together
                // with a change of family.
                var size = TextFont.Size;
                if (arrowCode == 5 || arrowCode == 6)
                {
                    size = 10f;
                }
                if (name != TextFont.Name)
                {
                    TextFont = new Font(name, size, TextFont.Style);
                }
                // Codes 5 and 6 pass through to the early return below and keep whatever
                // displayText was already set.
                if (arrowCode <= 0 || (arrowCode >= 7 && arrowCode <= 20))
                {
                    displayText = "ç";
                    return;
                }
                if (arrowCode == 1)
                {
                    displayText = ";";
                    return;
                }
                if (arrowCode == 2)
                {
                    displayText = "9";
                    return;
                }
                if (arrowCode == 3)
                {
                    displayText = "t";
                    return;
                }
                if (arrowCode == 4)
                {
                    displayText = "_";
                    return;
                }
                if (arrowCode == 5 || arrowCode == 6)
                {
                    return;
                }
                if (arrowCode >= 256)
                {
                    displayText = "è";
                    return;
                }
                // Only codes 21 to 255 reach this line, and the code itself becomes the character;
                // for example, the default 252 displays character 252.
                displayText = ((char)value).ToString();
            }
        }

        public ArrowTool()
        {
            ToolType = DataCacheToolToolType.Arrow;
        }

        public override void InitBlock()
        {
            base.InitBlock();
            TextFont = new Font("Wingdings", 14f, FontStyle.Regular);
            // The font is already Wingdings, so the setter keeps this 14-point font and only sets
            // displayText to character 252.
            ArrowCode = 252;
        }

        public double FontSize
        {
            get
            {
                return TextFont.Size;
            }
            set
            {
                // The size is compared first so that an unchanged value does not replace the Font
                // object.
                if (TextFont.Size != value)
                {
                    TextFont = new Font(TextFont.Name, (float)value, TextFont.Style);
                }
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                DynProperty propertyByName = DynProperty.FindProperty(properties, "Text");
                if (propertyByName != null)
                {
                    // The entry is moved to the hidden group rather than removed, so it stays in
                    // the list while editing happens through ArrowCode.
                    propertyByName.Group = "property.hidden";
                }
                properties.Add(new DynProperty("ArrowCode", ArrowCode, 0, "property.appearance"));
                return properties;
            }
        }

        public override void callBack(ArrayList prop)
        {
            base.callBack(prop);
            // The current code is the fallback, so a list without ArrowCode leaves the arrow as it
            // is. The value still passes through the setter, which reapplies the font and the
            // character.
            ArrowCode = (int)DynProperty.GetValue(prop, "ArrowCode", ArrowCode);
        }

        /// <summary>
        /// The method is empty and does not call the base, so theme changes leave this tool's
        /// settings as they are.
        /// </summary>
        public override void ThemeChanged()
        {
        }
    }
}
