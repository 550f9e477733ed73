using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace Charting
{
    public partial class ColorPair
    {

        /// <summary>
        /// The colours can only be set through the constructor.
        /// </summary>
        System.Drawing.Color firstColor;
        /// <summary>
        /// Gets the first color
        /// </summary>
        public System.Drawing.Color FirstColor
        {
            get => firstColor;
            private set => firstColor = value;
        }

        System.Drawing.Color secondColor;
        /// <summary>
        /// Gets the second color
        /// </summary>
        public System.Drawing.Color SecondColor
        {
            get => secondColor;
            private set => secondColor = value;
        }

        string title;
        /// <summary>
        /// Gets or sets the title
        /// </summary>
        public string Title
        {
            get => title;
            set => title = value;
        }

        string subtitle;
        /// <summary>
        /// Gets or sets the subtitle
        /// </summary>
        public string Subtitle
        {
            get => subtitle;
            set => subtitle = value;
        }

        bool isEnabled;
        /// <summary>
        /// Gets or sets if the pair is enabled
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }

        bool singleColor;
        /// <summary>
        /// The pair carries one colour only (the second; the first stays empty), as the panels'
        /// single-colour settings (background, grid) set it.
        /// </summary>
        public void SetSingleColor(bool value)
        {
            singleColor = value;
        }

        bool isVisible;
        /// <summary>
        /// Indicates if the pair is visible
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set => isVisible = value;
        }

        /// <summary>
        /// Creates a new instance of <see cref="ColorPair"/>
        /// </summary>
        /// <param name="color1">First color</param>
        /// <param name="color2">Second color</param>
        public ColorPair(System.Drawing.Color color1, System.Drawing.Color color2)
        {
            FirstColor = color1;
            SecondColor = color2;
        }
        /// <summary>
        /// Shows if <see cref="ColorPair"/> objects are equals
        /// </summary>
        /// <param name="obj"><see cref="ColorPair"/></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var temp = obj as ColorPair;
            if (temp == null)
            {
                return false;
            }
            // Equality uses only the two colours. Title, subtitle and the flags are ignored.
            return this.FirstColor == temp.FirstColor && this.SecondColor == temp.SecondColor;
        }

        /// <summary>
        /// Gets a hashcode of an object
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A sum of the two hashes keeps the code consistent with Equals; the pair (a, b)
            // hashes the same as (b, a).
            return this.FirstColor.GetHashCode() + this.SecondColor.GetHashCode();
        }
    }

    /// <summary>
    /// A flag together with an amount, stored as a "flag;amount" string.
    /// </summary>
    public class CheckedValue
    {
        /// <summary>
        /// Indicates if the value is on/off
        /// </summary>
        public bool IsChecked;
        /// <summary>
        /// The amount of the value
        /// </summary>
        public double Amount;

        /// <summary>
        /// Creates an object out of a boolean value like "True;0.125" or "False;150"
        /// </summary>
        /// <param name="Bool_Value">On/Off and amount like "True;0.125" or "False;150"</param>
        public CheckedValue(string Bool_Value)
        {
            // 1.0 is the fallback amount whenever the text is null, malformed or its number fails
            // to parse.
            this.Amount = 1.0;
            try
            {
                string[] text = Bool_Value.Split(new char[]
                {
                    ';'
                });
                // Only text with exactly one ';' is read; anything else leaves IsChecked false and
                // Amount 1.0.
                bool flag = text.Length == 2;
                if (flag)
                {
                    // Any first part other than "true" (in any case) counts as off.
                    if (text[0].ToLower() == "true")
                    {
                        this.IsChecked = true;
                    }
                    else
                    {
                        this.IsChecked = false;
                    }
                    // IsChecked is already set when this runs, so "True;abc" ends up checked with
                    // Amount 1.0. double.Parse uses the current culture, matching ToString below.
                    this.Amount = double.Parse(text[1]);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates a new instance of <see cref="CheckedValue"/>
        /// </summary>
        /// <param name="Checked">On/Off</param>
        /// <param name="Value">Amount</param>
        public CheckedValue(bool Checked, double Value)
        {
            this.IsChecked = Checked;
            this.Amount = Value;
        }

        /// <summary>
        /// Serializes a property into a string representation
        /// </summary>
        /// <returns>String representation of a property</returns>
        public override string ToString()
        {
            // The output has the form "True;0.125" and is read back by the string constructor. A
            // decimal separator from one culture may not parse in another.
            return this.IsChecked.ToString() + ";" + this.Amount.ToString();
        }
    }

    public class PenStyle
    {
        /// <summary>
        /// Curve color
        /// </summary>
        public Color lineColor;

        /// <summary>
        /// Curve style
        /// </summary>
        public int dashStyle;

        /// <summary>
        /// Curve width
        /// </summary>
        public int width = 1;
        public bool IsHidden;
        public bool IsLocked;
        public bool IsSelected;
        public bool IsHighlighted;
        public bool IsDirty;

        /// <summary>
        /// Indicates if an item is plotted on a chart
        /// </summary>
        public bool visible = true;

        /// <summary>
        /// Creates a new instance of <see cref="PenStyle"/> properties
        /// </summary>
        /// <param name="color">Curve color</param>
        /// <param name="Style">Curve style</param>
        /// <param name="Width">Curve width</param>
        public PenStyle(Color color, int Style, int Width)
        {
            lineColor = color;
            this.dashStyle = Style;
            this.width = Width;
        }
        /// <summary>
        /// Creates a clone for a particular instance of <see cref="PenStyle"/>
        /// </summary>
        /// <returns>A clone of an instance of <see cref="PenStyle"/></returns>
        public PenStyle Clone()
        {
            // Only colour, dash style and width are copied. The clone gets the field defaults, so
            // visible is true and every Is* flag is false.
            return new PenStyle(this.lineColor, this.dashStyle, this.width);
        }

        /// <summary>
        /// Clones the properties of another instance of <see cref="PenStyle"/>
        /// </summary>
        /// <param name="clone">An instance of <see cref="PenStyle"/></param>
        public void CopyFrom(PenStyle clone)
        {
            // Going through ToArgb drops any named-colour identity, so the copy holds the same
            // ARGB value but may not compare equal to a named Color.
            this.lineColor = Color.FromArgb(clone.lineColor.ToArgb());
            this.dashStyle = clone.dashStyle;
            this.width = clone.width;
        }
    }

    /// <summary>
    /// A start, end and selected date, stored as XML attributes.
    /// </summary>
    public class DateRange
    {
        public DateTime StartDate;
        public DateTime EndDate;
        public DateTime SelectedDate;

        public static DateRange FromXmlNode(XmlNode node)
        {
            // Each of the three attributes must exist, or the indexer returns null and .Value
            // throws. The dates are parsed with the current culture.
            var start = DateTime.Parse(node.Attributes["StartDate"].Value);
            var end = DateTime.Parse(node.Attributes["EndDate"].Value);
            var selected = DateTime.Parse(node.Attributes["SelectedDate"].Value);

            var result = new DateRange { StartDate = start, EndDate = end, SelectedDate = selected };

            return result;
        }
        public static void WriteXml(XmlElement xml, object value)
        {
            var dp = (DateRange)value;

            // Appending an attribute whose name already exists replaces the old one, so writing
            // twice leaves one of each.
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("StartDate"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("EndDate"));
            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("SelectedDate"));
            // DateTime.ToString uses the current culture, and FromXmlNode parses with it, so both
            // must run under the same culture.
            xml.Attributes["StartDate"].Value = dp.StartDate.ToString();
            xml.Attributes["EndDate"].Value = dp.EndDate.ToString();
            xml.Attributes["SelectedDate"].Value = dp.SelectedDate.ToString();

            // The element must already carry a "value" attribute, otherwise this line throws. The
            // range lives only in the three date attributes.
            xml.Attributes["value"].Value = string.Empty;
        }
    }

    public class OrderExpiry
    {
        /// <summary>
        /// Gets or sets time in force of an order
        /// </summary>
        public int timeInForce;
        /// <summary>
        /// Gets or sets datetime of good till date order
        /// </summary>
        public DateTime expiresAt;

        /// <summary>
        /// Creates a new instance of <see cref="OrderExpiry"/>
        /// </summary>
        /// <param name="TIF">Time in force type</param>
        /// <param name="DateTime">Date time of a GTD order</param>
        public OrderExpiry(int TIF, DateTime DateTime)
        {
            this.timeInForce = TIF;
            this.expiresAt = DateTime;
        }
    }

    public class ButtonItem
    {
        /// <summary>
        /// Gets or sets text of a button
        /// </summary>
        public string text;

        /// <summary>
        /// Gets or sets callback method of a button
        /// </summary>
        public EventHandler clickHandler;

        /// <summary>
        /// Creates a new instance of <see cref="ButtonItem"/>
        /// </summary>
        /// <param name="text">Button text</param>
        /// <param name="clickHandler">Button callback method</param>
        public ButtonItem(string text, EventHandler clickHandler)
        {
            this.text = text;
            this.clickHandler = clickHandler;
        }

        /// <summary>
        /// Gets the string representation of a button item
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Every button item shows the same fixed text, whatever its label.
            return "ButtonValue";
        }
    }

    public class LabelSpec
    {
        /// <summary>
        /// Gets or sets text of a label which is not editable
        /// </summary>
        public string labelText = string.Empty;

        /// <summary>
        /// Gets or sets width of a label
        /// </summary>
        public int width;

        /// <summary>
        /// Gets or sets offset of a label
        /// </summary>
        public int offset;

        /// <summary>
        /// Creates an instance of <see cref="LabelSpec"/> passing a label text, size and offset
        /// </summary>
        /// <param name="labelText">Text of a non-editable label</param>
        /// <param name="width">Width of a label</param>
        /// <param name="offset">Offset of a label</param>
        public LabelSpec(string labelText, int width, int offset = 2)
        {
            this.labelText = labelText;
            this.width = width;
            this.offset = offset;
        }
    }

    public class AccountAsset
    {
        /// <summary>
        /// Gets or sets the account
        /// </summary>
        public string account;
        /// <summary>
        ///  Gets or sets the asset
        /// </summary>
        public string asset;
        /// <summary>
        /// Creates and instance of <see cref="AccountAsset"/> 
        /// </summary>
        /// <param name="account">The account</param>
        /// <param name="asset">The asset</param>
        public AccountAsset(string account, string asset)
        {
            this.account = account;
            this.asset = asset;
        }
    }

    public class BoolValueOptions
    {
        List<com.TalnoNor.Trading.util.Utils.BoolValue> boolValues;

        public List<com.TalnoNor.Trading.util.Utils.BoolValue> BoolValues
        {
            get => this.boolValues;
            set => boolValues = value;
        }

        public readonly bool showAll;
        public readonly bool allowNone;
        public readonly string allItemsChecked;

        public BoolValueOptions(List<com.TalnoNor.Trading.util.Utils.BoolValue> boolValues, bool showAll, bool allowNone)
        {
            this.BoolValues = boolValues;

            this.showAll = showAll;
            this.allowNone = allowNone;
        }

        public BoolValueOptions(List<com.TalnoNor.Trading.util.Utils.BoolValue> boolValues, bool showAll, bool allowNone, string allItemsChecked)
            : this(boolValues, showAll, allowNone)
        {
            // This runs after the three-argument constructor has set the list and flags. Without
            // this overload, allItemsChecked stays null.
            this.allItemsChecked = allItemsChecked;
        }
    }

    public class DynamicProperty
    {
        /// <summary>
        /// The tooltip is translated once, when the type is first used, and does not follow later
        /// language changes.
        /// </summary>
        public readonly static string inactiveTooltip = Localization2.Translate("dynProperty.inactive.tooltip");

        public string Tooltip => inactiveTooltip;

        object value;

        public object Value
        {
            get => value;
            set => this.value = value;
        }

        public DynamicProperty(object value)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// Themes are read from folders under AppConfig.ExportedThemesFolder.
    /// </summary>
    public static class ThemeLoader
    {
        public static System.IO.Stream LoadResourceStream(string path)
        {
            var dotIndex = path.LastIndexOf(".");
            // Dots and backslashes have the same length, so dotIndex still points at the last dot
            // after Replace, and only that dot is put back. For example
            // "resources.theme.dark.style.xml" becomes "resources\theme\dark\style.xml". A path
            // with no dot gives dotIndex -1, so Remove throws ArgumentOutOfRangeException.
            path = path.Replace(".", "\\").Remove(dotIndex, 1).Insert(dotIndex, ".");

            var fullPath = System.IO.Path.Combine(AppConfig.ExportedThemesFolder, path);

            // A missing file gives null rather than an exception, so callers must check for null.
            if (!System.IO.File.Exists(fullPath))
                return null;

            return System.IO.File.OpenRead(fullPath);
        }

        public static Dictionary<string, int> ListThemes()
        {
            Dictionary<string, int> themes = new Dictionary<string, int>();
            var path = System.IO.Path.Combine(AppConfig.ExportedThemesFolder, "resources", "theme");
            if (!System.IO.Directory.Exists(path))
                return themes;

            var dirs = System.IO.Directory.GetDirectories(path).ToList();
            // The key is the folder name relative to path, with the separator after path stripped.
            // The value is the hash code of the full directory path, which is what LoadThemeXml
            // later matches on.
            dirs.ForEach((t) => themes.Add(t.Remove(0, path.Length + 1), t.GetHashCode()));

            return themes;
        }

        public static XmlDocument LoadThemeXml(int themeHashCode)
        {
            var doc = new XmlDocument();
            // If no theme has this hash, FirstOrDefault returns the default pair and its Key is
            // null. If two folders share a hash, the first one listed wins.
            var theme = ListThemes().FirstOrDefault(t => t.Value == themeHashCode).Key;
            var filePath = System.IO.Path.Combine(AppConfig.ExportedThemesFolder, "xml", $"{theme}.xml");
            // A missing XML file yields an empty document instead of an error.
            if (!System.IO.File.Exists(filePath))
                return doc;

            doc.Load(filePath);
            return doc;
        }
    }
}
