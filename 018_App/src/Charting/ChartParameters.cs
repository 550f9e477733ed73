/*
 * Holds integer style codes for chart drawing tools, plus string-keyed tables that turn a code
 * written as text into a display label for tool styles, gradient types, price types, anchor modes
 * and moving-average types. The static constructor fills every table once, before the class is
 * first used. The tool-style, gradient and anchor-mode labels come from Localization2.Translate,
 * while the price and moving-average labels are fixed English text. RefreshLabels re-reads only
 * part of the translated text. ShortcutHint pairs a keystroke with the text that explains it.
 */
using System;
using System.Collections;
using TradeHistory;
using System.Net.Mail;
using com.TalnoNor.Trading.util;
using System.Reflection;
using Connections;
using System.Resources;

namespace Charting
{
    public class ChartToolLabels
    {
        /// <summary>
        /// Style codes. Their decimal text, made by Convert.ToString, is the key in ToolStyles, so
        /// Line is stored under "0" and Ladder under "10".
        /// </summary>
        public const int Line = 0;
        public const int Reserved = 1;
        public const int DotLine = 2;
        public const int IsoDot = 3;
        public const int ShapedLine = 4;
        public const int DottedLine = 5;
        public const int Dash = 6;
        public const int Histogram = 7;
        public const int Symbols = 8;
        public const int HorizontalLine = 9;
        public const int Ladder = 10;
        /// <summary>
        /// Every table is keyed by the code as a string, not as an int. Looking up with an int key
        /// finds nothing, so callers convert first, for example ToolStyles["9"] for HorizontalLine.
        /// </summary>
        public static Hashtable ToolStyles;
        public static Hashtable GradientTypes;
        public static Hashtable PriceTypes;
        public static Hashtable AnchorModes;
        public static Hashtable MovingAverageTypes;
        static ChartToolLabels()
        {
            // The Synchronized wrappers let several threads read and write the shared tables.
            // RefreshLabels later overwrites entries in place through these same wrappers.
            ToolStyles = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable(9));
            GradientTypes = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
            PriceTypes = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable(7));
            AnchorModes = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable(5));
            MovingAverageTypes = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable(10));
            resources = new ResourceManager("guiLayer.Strings", typeof(ChartToolLabels).Assembly);
            // Reserved (1) is given no entry, so ToolStyles["1"] returns null.
            ToolStyles[Convert.ToString(Line)] = Localization2.Translate("chart.tool.line");
            ToolStyles[Convert.ToString(DotLine)] = Localization2.Translate("chart.tool.dotline");
            ToolStyles[Convert.ToString(IsoDot)] = Localization2.Translate("chart.tool.IsoDot");
            ToolStyles[Convert.ToString(ShapedLine)] = Localization2.Translate("chart.tool.ShapedLine");
            ToolStyles[Convert.ToString(DottedLine)] = Localization2.Translate("chart.tool.DottedLine");
            ToolStyles[Convert.ToString(Dash)] = Localization2.Translate("chart.tool.Dash");
            ToolStyles[Convert.ToString(Histogram)] = Localization2.Translate("chart.tool.Histogram");
            ToolStyles[Convert.ToString(Symbols)] = Localization2.Translate("chart.tool.property.Symbols");
            ToolStyles[Convert.ToString(HorizontalLine)] = Localization2.Translate("chart.tool.HorisontalLine");
            ToolStyles[Convert.ToString(Ladder)] = Localization2.Translate("chart.tool.Ladder");
            // Gradient labels are translated only here, so RefreshLabels leaves them in the
            // language that was active when the class was first used.
            GradientTypes["0"] = Localization2.Translate("chart.gradType.none");
            GradientTypes["1"] = Localization2.Translate("chart.gradType.simple");
            GradientTypes["2"] = Localization2.Translate("chart.gradType.linear");
            // Price and moving-average labels are literal text and do not change when the language
            // changes.
            PriceTypes["0"] = "Open";
            PriceTypes["1"] = "Close";
            PriceTypes["2"] = "High";
            PriceTypes["3"] = "Low";
            PriceTypes["4"] = "Median price (HL/2)";
            PriceTypes["5"] = "Typical price (HLC/3)";
            PriceTypes["6"] = "Weighted close (HLCC/4)";
            AnchorModes["0"] = Localization2.Translate("chart.tools.open");
            AnchorModes["1"] = Localization2.Translate("chart.tools.close");
            AnchorModes["2"] = Localization2.Translate("chart.tools.high");
            AnchorModes["3"] = Localization2.Translate("chart.tools.low");
            AnchorModes["4"] = Localization2.Translate("chart.tools.freehand");
            MovingAverageTypes["0"] = "Simple";
            MovingAverageTypes["1"] = "Exponential";
            MovingAverageTypes["2"] = "Linear weighted";
            MovingAverageTypes["3"] = "Modified";
        }

        private static System.Resources.ResourceManager resources;

        /// <summary>
        /// Writes freshly translated anchor-mode and tool-style labels under the same keys the
        /// static constructor used. Code that already holds a reference to these tables sees the
        /// new text without looking them up again. GradientTypes, PriceTypes and MovingAverageTypes
        /// keep their values.
        /// </summary>
        public static void RefreshLabels()
        {
            AnchorModes["0"] = Localization2.Translate("chart.tools.open");
            AnchorModes["1"] = Localization2.Translate("chart.tools.close");
            AnchorModes["2"] = Localization2.Translate("chart.tools.high");
            AnchorModes["3"] = Localization2.Translate("chart.tools.low");
            AnchorModes["4"] = Localization2.Translate("chart.tools.freehand");
            ToolStyles[Convert.ToString(Line)] = Localization2.Translate("chart.tool.line");
            ToolStyles[Convert.ToString(DotLine)] = Localization2.Translate("chart.tool.dotline");
            ToolStyles[Convert.ToString(IsoDot)] = Localization2.Translate("chart.tool.IsoDot");
            ToolStyles[Convert.ToString(ShapedLine)] = Localization2.Translate("chart.tool.ShapedLine");
            ToolStyles[Convert.ToString(DottedLine)] = Localization2.Translate("chart.tool.DottedLine");
            ToolStyles[Convert.ToString(Dash)] = Localization2.Translate("chart.tool.Dash");
            ToolStyles[Convert.ToString(Histogram)] = Localization2.Translate("chart.tool.Histogram");
            ToolStyles[Convert.ToString(Symbols)] = Localization2.Translate("chart.tool.property.Symbols");
            ToolStyles[Convert.ToString(HorizontalLine)] = Localization2.Translate("chart.tool.HorisontalLine");
            ToolStyles[Convert.ToString(Ladder)] = Localization2.Translate("chart.tool.Ladder");
        }

    }
    /// <summary>
    /// One shortcut entry: the key or mouse combination and the text that explains what it does.
    /// </summary>
    public class ShortcutHint
    {
        /// <summary>
        /// keystroke combination
        /// </summary>
        public string Keystroke;
        /// <summary>
        /// description
        /// </summary>
        public string Description;
        public ShortcutHint(string Keystroke, string Description)
        {
            this.Keystroke = Keystroke;
            this.Description = Description;
        }
        /// <summary>
        /// Shared text for a mouse shortcut. It is a static field, not a constant, so other code
        /// can reassign it at run time.
        /// </summary>
        public static string RightClickOnBar = "rigth click on bar";
    }
}
