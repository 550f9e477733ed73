/*
 * Holds one named, grouped and typed setting (its value plus editor hints such as range, choices,
 * file type and dependency flags) and converts it to and from XML. The integer type code drives
 * both directions: the XmlNode constructor switches on the "type" attribute to rebuild the value,
 * and ToXmlNode switches on the same code to write it, so a code handled on one side needs
 * matching handling on the other. A hashtable-typed setting holds further settings and lists of
 * settings as child elements, and each is rebuilt by recursion. Static helpers find, copy and
 * remove settings in ArrayLists, and ApplyDependencies walks DependentNames to set the
 * EnabledWhenTrue and EnabledWhenFalse flags of linked settings.
 */
namespace Charting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    [Serializable]
    public partial class DynProperty
    {
        /// <summary>
        /// Result of the last Validate call. It starts true and changes only when a Validator is
        /// attached and runs, so a setting without a validator always reports valid.
        /// </summary>
        private bool isValid = true;
        /// <summary>
        /// Filled through the out parameter of the Validator in Validate; it keeps the text from
        /// the last run, or stays empty if no validator has run.
        /// </summary>
        private string validationError = "";
        private bool isReadOnly;
        /// <summary>
        /// Choice texts for the editor. The object[] constructor fills them from the ToString of
        /// each choice object, the XML constructor from the "values" attribute split on ";$;", and
        /// ToXmlNodeWithSort writes them out as a "variants" element.
        /// </summary>
        private string[] variants;
        /// <summary>
        /// Choice objects kept beside their texts in variants; the object[] constructor stores the
        /// caller's array itself, not a copy. Type 214 instead keeps its flag list as the single
        /// element Items[0], which ToXmlNode then enumerates.
        /// </summary>
        public object[] Items;
        /// <summary>
        /// Step and precision hints; ToXmlNodeWithSort writes both only for type codes 0 and 1.
        /// </summary>
        private double increment = 0.00001;
        private int decimalPlaces = 5;
        /// <summary>
        /// Range bounds. The defaults equal the MinSentinel and MaxSentinel constants, and
        /// ToXmlNode writes "min" and "max" only when a bound differs from them, so an unchanged
        /// bound is left out of the XML instead of being stored as a number.
        /// </summary>
        private double minValue = -999999999.0;
        private double maxValue = 999999999.0;
        /// <summary>
        /// Start at -1; in this class they are only read back through their properties and copied
        /// by Clone.
        /// </summary>
        private double defaultMinValue = -1.0;
        private double defaultMaxValue = -1.0;
        /// <summary>
        /// Display name taken from the localization table under "property." plus the name.
        /// ToString, GetDisplayName and ToXmlNodeWithSort use it when it is set and fall back to
        /// the raw name otherwise.
        /// </summary>
        private string localizedName;
        /// <summary>
        /// Written as a "comment" attribute only when it is not empty, and read back from that
        /// attribute.
        /// </summary>
        private string comment;
        private bool isHidden;
        /// <summary>
        /// Set to ftOthers by the parameterless constructor. For type codes 17 and 56 it is
        /// replaced from what[0] or from the "filetype" attribute, and ToXmlNode writes it back
        /// under that name.
        /// </summary>
        private com.TalnoNor.Trading.util.FileTypesClassifier fileType;
        /// <summary>
        /// Built once in the static constructor and used for every double read or written by the
        /// XML code, so saved files do not depend on the current culture's decimal separator.
        /// </summary>
        public static readonly NumberFormatInfo InvariantFormat;
        /// <summary>
        /// Names of other settings in the same list whose flags ApplyDependencies recomputes from
        /// this setting's value. The constructor starts it empty, and Clone copies it into a new
        /// list.
        /// </summary>
        public List<string> DependentNames;
        private string valueDisplayName;
        /// <summary>
        /// Chooses which flag ApplyDependencies writes on the dependent settings: EnabledWhenFalse
        /// in Visibility mode, EnabledWhenTrue in every other mode.
        /// </summary>
        public DependencyMode DependencyModeValue;
        /// <summary>
        /// Holds the last result of the DependencyCallback, stored by ApplyDependencies.
        /// </summary>
        public bool DependencyResult;
        /// <summary>
        /// Fields marked NonSerialized are skipped by binary serialization, so after such a round
        /// trip the delegates and editor objects are null and must be attached again.
        /// </summary>
        [NonSerialized] public DependencyRule DependencyCallback;
        [NonSerialized] private DynamicProperty valueEditor;
        /// <summary>
        /// Both start true. ApplyDependencies overwrites them on dependent settings and reads them
        /// on the driving setting to pass its own state down the chain.
        /// </summary>
        public bool EnabledWhenTrue;
        public bool EnabledWhenFalse;
        public string Caption;
        public bool IsInverted;
        /// <summary>
        /// Defaults to 100 and is written as "sortIndex" by ToXmlNodeWithSort.
        /// </summary>
        public int SortIndex;
        public bool IsRequired;
        public string SearchText;
        /// <summary>
        /// Only set and copied in this class; the XML writers check NotSerialize, not this flag.
        /// </summary>
        public bool IsSerializable;
        /// <summary>
        /// Compared by ApplyDependencies against the driving setting's value: an int means equality
        /// and an int[] means membership.
        /// </summary>
        public object CompareValue;
        /// <summary>
        /// -1 means not set. Type 185 reads it from "valuetype" and writes it only when it is not
        /// -1, while type 220 reads "valueType" and always writes it.
        /// </summary>
        public int ValueType;
        public ControlBinder ControlBinding;
        public bool IsVisibleFlag;
        public bool IsEnabledFlag;
        /// <summary>
        /// Used by type codes 17, 56 and 170, which read and write it as the "selectorType"
        /// attribute.
        /// </summary>
        public com.TalnoNor.Trading.util.FileFolderSelectorType SelectorType;
        /// <summary>
        /// Starts true; read and written as "useCheckBox" for type codes 17, 56 and 170.
        /// </summary>
        public bool UseCheckBox;
        public object DefaultValue;
        public string Tooltip;
        [NonSerialized] public ItemSource ItemSourceValue;
        [NonSerialized] public LabelSpec ValueConverterValue;
        public bool IsEditable;
        public string Key;
        public string Description;
        /// <summary>
        /// Returns whether the value is acceptable and puts the reason in error; Validate stores
        /// both on the setting it is given.
        /// </summary>
        public delegate bool ValueValidator(DynProperty dp, object value, out string error);
        /// <summary>
        /// Called by ApplyDependencies with the driving setting and one dependent setting; the
        /// result lands in the dependent's DependencyResult.
        /// </summary>
        public delegate bool DependencyRule(DynProperty mainProperty, DynProperty assignedProperty);
        /// <summary>
        /// When true, ToXmlNode and ToXmlNodeWithSort return null, and the writers that walk child
        /// settings skip this one.
        /// </summary>
        public bool NotSerialize;
        [NonSerialized] public DynProperty.ValueValidator Validator;

        /// <summary>
        /// A single static slot shared by every instance. Validate raises it with the control that
        /// holds the editor, the validity result and the error text.
        /// </summary>
        public static System.Action<object, bool, string> ValueChanged;
        private int type;
        private string group;
        private string parentGroup;
        /// <summary>
        /// Its runtime type depends on the type code, for example an int for code 0, a double for
        /// code 1, a TimeSpan for code 8 and a Hashtable for code 52; ToXmlNode casts by code, so
        /// value and code must agree.
        /// </summary>
        private object value;
        private string name;
        /// <summary>
        /// These equal the default minValue and maxValue, and ToXmlNode compares the bounds against
        /// the same literal numbers to decide whether to write them.
        /// </summary>
        public const int MaxSentinel = 999999999;
        private const int MinSentinel = -999999999;
        public const int NoneCode = -1;
        /// <summary>
        /// Values stored in the type field and written as the "type" attribute. The named codes
        /// match cases in the readers and writers: IntRangeType and DoubleRangeType carry min and
        /// max, TimeSpanType is stored as ticks, FontType as the font text with bold and italic,
        /// and HashTableType holds nested settings.
        /// </summary>
        public const int IntRangeType = 0;
        public const int DoubleRangeType = 1;
        public const int IntType = 2;
        public const int StringType = 3;
        public const int BoolType = 4;
        public const int FontType = 26;
        public const int LongType = 5;
        public const int IntListType = 6;
        public const int LongAltType = 7;
        public const int TimeSpanType = 8;
        public const int TypeCode28 = 28;
        public const int TypeCode50 = 50;
        public const int TypeCode51 = 51;
        public const int HashTableType = 52;
        public const int TypeCode53 = 53;
        public const int TypeCode54 = 54;
        public const int InstrumentType = 55;
        public const int TypeCode155 = 155;
        public const int TypeCode57 = 57;
        public const int FileNameType = 56;
        public const int TypeCode64 = 64;
        public const int TypeCode65 = 65;
        public const int TypeCode20 = 20;
        public const int TypeCode21 = 21;
        public const int TypeCode11 = 11;
        public const int TypeCode12 = 12;
        public const int TypeCode14 = 14;
        public const int TypeCode19 = 19;
        public const int TypeCode27 = 27;
        public const int TypeCode127 = 127;
        public const int TypeCode29 = 29;
        public const int TypeCode128 = 128;
        public const int TypeCode16 = 16;
        public const int TypeCode17 = 17;
        public const int TypeCode170 = 170;
        public const int TypeCode77 = 77;
        public const int TypeCode58 = 58;
        public const int TypeCode59 = 59;
        public const int TypeCode60 = 60;
        public const int TypeCode61 = 61;
        public const int TypeCode62 = 62;
        public const int TypeCode171 = 171;
        public const int TypeCode172 = 172;
        public const int TypeCode174 = 174;
        public const int TypeCode175 = 175;
        public const int TypeCode176 = 176;
        public const int TypeCode180 = 180;
        public const int TypeCode181 = 181;
        public const int TypeCode182 = 182;
        public const int TypeCode183 = 183;
        public const int TypeCode187 = 187;
        public const int TypeCode188 = 188;
        public const int TypeCode185 = 185;
        public const int TypeCode186 = 186;
        public const int TypeCode189 = 189;
        public const int TypeCode190 = 190;
        public const int TypeCode191 = 191;
        public const int TypeCode192 = 192;
        public const int TypeCode193 = 193;
        public const int TypeCode200 = 200;
        public const int TypeCode201 = 201;
        public const int TypeCode202 = 202;
        public const int TypeCode203 = 203;
        public const int TypeCode204 = 204;
        public const int TypeCode206 = 206;
        public const int TypeCode207 = 207;
        public const int TypeCode208 = 208;
        public const int TypeCode209 = 209;
        public const int TypeCode210 = 210;
        public const int TypeCode211 = 211;
        public const int TypeCode212 = 212;
        public const int TypeCode213 = 213;
        public const int TypeCode214 = 214;
        public const int TypeCode215 = 215;
        public const int TypeCode216 = 216;
        public const int TypeCode217 = 217;
        public const int TypeCode218 = 218;
        public const int TypeCode219 = 219;
        public const int TypeCode220 = 220;
        public const int TypeCode221 = 221;
        public const int TypeCode222 = 222;
        public const int TypeCode223 = 223;
        public const int TypeCode224 = 224;
        public const int TypeCode225 = 225;
        /// <summary>
        /// Group and localization keys. Most begin with "property.", the same prefix the
        /// constructors add to a setting's name when they look up its localized name.
        /// </summary>
        public const string GeneralSettingsKey = "property.General";
        public const string AppearanceKey = "property.appearance";
        public const string ColorsParamKey = "property.colors_param";
        public const string HiddenKey = "property.hidden";
        public const string LayoutManagerTitle = "Layout Manager";
        public const string MailServerKey = "property.Mail Server";
        public const string InstrumentTypesKey = "property.Instrument Types";
        public const string EmulatorKey = "property.Emulator";
        public const string PointsKey = "property.Points";
        public const string PanelsTitle = "Panels";
        public const string WatchlistTitle = "Watchlist / FX Board";
        public const string ChartTitle = "Chart";
        public const string OrderEntryKey = "property.Order Entry";
        public const string RssKey = "property.Rss";
        public const string AllPriceKey = "property.AllPrice";
        public const string FxCellTitle = "FX Cell";
        public const string ChartTsGroupKey = "property.ChartTSGroup";
        public const string ProxySettingsTitle = "Proxy Settings";
        public const string HotkeysKey = "property.Hotkeys";
        public const string TradingDefaultsTitle = "Trading Defaults";
        public const string OptionsKey = "property.Options";
        public const string ViewKey = "property.View";
        public const string ConfirmationsKey = "property.Confirmations";
        public const string NetworkKey = "property.Network";
        public const string FunctionalityKey = "property.Functionality";
        public const string DefaultsKey = "property.Defaults";
        public const string VisualTradingKey = "property.Visual Trading";
        public const string TimeScaleKey = "property.Time Scale";
        public const string PriceScaleKey = "property.Price Scale";
        public const string AlertsKey = "property.Alerts";
        public const string DataBoxKey = "property.Data Box";
        public const string DataStyleKey = "property.Data Style";
        public const string ChartOeKey = "property.Chart OE";
        public const string VolumeKey = "property.Volume";
        public const string VolumeProfileKey = "property.VolumeProfile";
        public const string BarStatisticsKey = "property.BarStatistics";
        public const string SeasonalityKey = "property.Sesonality";
        public const string BarPatternKey = "property.BarPattern";
        public const string VwapKey = "property.VWAP";
        public const string VolumeDotsKey = "property.VolumeDots";
        public const string OptionChainKey = "property.Option Chain";
        public const string OptionsAnalyzerKey = "property.Options analyzer";
        public const string VolatilityLabKey = "property.Volatility lab";
        public const string InfoWindowKey = "property.Info Window";
        /// <summary>
        /// Holds the same text as GeneralSettingsKey, so the two names refer to one group.
        /// </summary>
        public const string GeneralPropertiesKey = "property.General";
        public const string TradingKey = "property.Trading";
        public const string TimeAndSalesKey = "property.Time & Sales chart";
        public const string ClusterKey = "property.Cluster";
        public const string MarketDepthKey = "property.Market depth";
        public const string ImpulseIndicatorKey = "property.Impulse indicator";
        public const string OverlayIndicatorKey = "property.Overlay indicator";
        public const string SpaceText = " ";
        public const string DoubleSpaceText = "  ";
        public const string TripleSpaceText = "   ";
        public const string WarningsKey = "property.Warnings";
        public const string ScriptsKey = "property.Scripts";
        public const string FibonacciKey = "property.Fibonacci";
        public const string ParametersKey = "property.Parameters";
        public const string VisibilityKey = "property.Visibility";
        public const string InitSentinel = "__INIT__";
        public const string MarketDepthAdditionalTitle = "Market depth Additional";
        public const string TabOrderTitle = "Tab Order";
        public const string ReturnsMenuItemKey = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns";
        public const string AssetsMenuItemKey = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets";
        /// <summary>
        /// Tab keys with a leading digit; when sorted as strings they fall in the order of that
        /// digit, 1 to 6.
        /// </summary>
        public const string InfoTabKey = "1_info";
        public const string InputTabKey = "2_input";
        public const string BackSetTabKey = "3_back_set";
        public const string OptSetupTabKey = "4_opt_setup";
        public const string WfSetupTabKey = "5_wf_setup";
        public const string MainParamsTabKey = "6_main_params";
        public const string NotificationsKey = "property.Notifications";

        static DynProperty()
        {
            InvariantFormat = new NumberFormatInfo();
            InvariantFormat.NumberDecimalSeparator = ".";
            // NumberDecimalDigits affects only the "N" and "F" format strings, which the calls in
            // this class do not use.
            InvariantFormat.NumberDecimalDigits = 5;
            InvariantFormat.NumberGroupSeparator = "";
            InvariantFormat.NumberGroupSizes = new int[] { 3 };
        }

        /// <summary>
        /// Sets the defaults that the other constructors, and the XML reader through this(), build
        /// on: enabled flags true, SortIndex 100, ValueType -1 (unset), editable, serializable, and
        /// fileType ftOthers.
        /// </summary>
        public DynProperty()
        {
            this.DependentNames = new List<string>();
            this.EnabledWhenTrue = true;
            this.EnabledWhenFalse = true;
            this.SortIndex = 100;
            this.SearchText = "";
            this.IsSerializable = true;
            this.ValueType = -1;
            this.UseCheckBox = true;
            this.IsEditable = true;
            this.fileType = com.TalnoNor.Trading.util.FileTypesClassifier.ftOthers;
        }

        /// <summary>
        /// Main constructor. It stores name, value, type code and group without checking that the
        /// value fits the code; the writer casts by code later, so the caller must pass a matching
        /// value (a TimeSpan for code 8, for example).
        /// </summary>
        public DynProperty(string name, object value, int type, string group) : this()
        {
            this.name = name;
            this.value = value;
            this.type = type;
            this.group = group;
            // localizedName is still null on a newly built object, so the lookup always runs. A
            // key for the current locale wins; otherwise a key found in any locale is used; if
            // neither exists the name stays unset and display falls back to the raw name.
            if (string.IsNullOrEmpty(this.localizedName))
            {
                if (Localization2.HasKeyInCurrentLocale("property." + name))
                {
                    this.localizedName = Localization2.Translate("property." + name);
                    return;
                }
                if (Localization2.HasKey("property." + name))
                {
                    this.localizedName = Localization2.Translate("property." + name);
                }
            }
        }

        /// <summary>
        /// Adds the parent group on top of the main constructor; Clone builds its copy through this
        /// one.
        /// </summary>
        public DynProperty(string name, object value, int type, string group, string parentGroup) : this(name, value, type, group)
        {
            this.parentGroup = parentGroup;
        }

        /// <summary>
        /// Interprets what by type code. Codes 0 and 1 take the lower and upper bound from what[0]
        /// and what[1]; codes 17 and 56 take a file-type enum from what[0]; any other code treats
        /// what as the list of choices.
        /// </summary>
        public DynProperty(string name, object value, int type, string group, object[] what) : this(name, value, type, group)
        {
            switch (type)
            {
                // The (int) cast unboxes, so what[0] and what[1] must be boxed ints exactly; a
                // boxed double or long throws InvalidCastException. Code 1 likewise needs boxed
                // doubles.
                case 0:
                    this.minValue = (int)what[0];
                    this.maxValue = (int)what[1];
                    return;
                case 1:
                    this.minValue = (double)what[0];
                    this.maxValue = (double)what[1];
                    return;
                case 17:
                case 56:
                    this.fileType = (com.TalnoNor.Trading.util.FileTypesClassifier)what[0];
                    return;
            }
            // Choice texts come from ToString of each element, so a null element throws here, and
            // a null what throws at what.Length.
            this.variants = new string[what.Length];
            for (int a = 0; a < what.Length; a++)
            {
                this.variants[a] = what[a].ToString();
            }
            // Items and the caller's array are the same object, so later changes to that array
            // show up in the setting's choices.
            this.Items = what;
        }

        public DynProperty(string name, object value, int type, string group, string parentGroup, object[] what) : this(name, value, type, group, what)
        {
            this.parentGroup = parentGroup;
        }

        /// <summary>
        /// Only sets NotSerialize, so a setting made this way is left out of XML output while still
        /// being used at run time.
        /// </summary>
        public DynProperty(string name, object value, int type, string group, bool notSerialize) : this(name, value, type, group)
        {
            this.NotSerialize = notSerialize;
        }

        /// <summary>
        /// Rebuilds a setting from one element written by ToXmlNode. Everything happens inside one
        /// try block; if any step throws, the exception is logged and the object keeps whatever
        /// fields were set before the failure, so a caller gets a partly filled setting instead of
        /// an exception.
        /// </summary>
        public DynProperty(XmlNode what) : this()
        {
            try
            {
                // The "key" attribute is optional; ToXmlNode does not write it.
                if (what.Attributes["key"] != null)
                {
                    this.Key = what.Attributes["key"].Value;
                }
                // A missing "type" attribute means code 52, so a bare element with name and group
                // is read as a hashtable of nested settings.
                this.type = ((what.Attributes["type"] == null) ? 52 : Convert.ToInt32(what.Attributes["type"].Value));
                // The nested-hashtable path runs for code 52, or for any element that has child
                // nodes, except the codes whose own case reads children (176, 182, 192, 204, 207,
                // 214, 215, 217, 220, 221). A code-3 element that carries children would therefore
                // be read as a hashtable.
                if (((this.type == 52) || (what.ChildNodes.Count > 0)) && (((((((((this.type != 176) && (this.type != 182)) && ((this.type != 192) && (this.type != 204))) && (this.type != 215)) && ((this.type != 207) && (this.type != 214))) && (this.type != 217)) && (this.type != 221)) && (this.type != 220))))
                {
                    this.name = what.Attributes["name"].Value;
                    this.group = what.Attributes["group"].Value;
                    // The value becomes a Hashtable filled from the child elements; its keys are
                    // setting names or list names.
                    Hashtable a = new Hashtable();
                    this.value = a;
                    foreach (XmlNode b in what.ChildNodes)
                    {
                        // A child without children is one setting stored under its own name. A
                        // child with children is a list: each grandchild becomes a setting, and
                        // the list is stored under the child's "name" attribute, the form
                        // ToXmlNode writes as "arrayList".
                        if (b.ChildNodes.Count == 0)
                        {
                            DynProperty c = new DynProperty(b);
                            a[c.Name] = new DynProperty(b);
                        }
                        else
                        {
                            ArrayList d = new ArrayList();
                            foreach (XmlNode e in b.ChildNodes)
                            {
                                d.Add(new DynProperty(e));
                            }
                            a[b.Attributes["name"].Value] = d;
                        }
                    }
                }
                else
                {
                    // Flat path: the name, group and value attributes are required, and if one is
                    // missing the access throws and the catch below logs it.
                    this.name = what.Attributes["name"].Value;
                    this.group = what.Attributes["group"].Value;
                    string s = what.Attributes["value"].Value;
                    switch (this.type)
                    {
                        case 0:
                            this.value = (!string.IsNullOrEmpty(s) ? Convert.ToInt32(s) : 0);
                            if (what.Attributes["min"] != null)
                            {
                                this.minValue = Convert.ToDouble(what.Attributes["min"].Value);
                            }
                            if (what.Attributes["max"] != null)
                            {
                                this.maxValue = Convert.ToDouble(what.Attributes["max"].Value);
                            }
                            break;
                        // Code 1 reads the value with the invariant '.' separator. The bounds go
                        // through NumberParser.TryParseNumber, which writes into the fields by
                        // reference and so overwrites a default only when it gets a result.
                        case 1:
                            this.value = Convert.ToDouble(s, InvariantFormat);
                            if (what.Attributes["min"] != null)
                            {
                                Utilities.NumberParser.TryParseNumber(what.Attributes["min"].Value, ref this.minValue);
                            }
                            if (what.Attributes["max"] != null)
                            {
                                Utilities.NumberParser.TryParseNumber(what.Attributes["max"].Value, ref this.maxValue);
                            }
                            break;
                        // These codes all hold a plain int; text that is not an integer throws and
                        // ends the parse in the catch.
                        case 2:
                        case 6:
                        case 11:
                        case 12:
                        case 14:
                        case 58:
                        case 77:
                        case 180:
                            this.value = Convert.ToInt32(s);
                            break;
                        // These codes keep the raw attribute text as their value.
                        case 3:
                        case 61:
                        case 181:
                            this.value = s;
                            break;
                        // Any text bool.TryParse rejects, an empty string for example, gives false
                        // instead of failing.
                        case 4:
                        case 60:
                            {
                                bool b2 = false;
                                if (bool.TryParse(s, out b2))
                                {
                                    this.value = b2;
                                }
                                else
                                {
                                    this.value = false;
                                }
                                break;
                            }
                        case 5:
                        case 7:
                            {
                                // Types 5 and 7 are written as whole numbers; see the truncation in
                                // ToXmlNode. A date range (type 5) is its two ends (with their kind), "from;to".
                                string[] rangeEnds = s.Split(';');
                                // With exactly two parts each is read through DateTime.FromBinary,
                                // which restores the ticks and the kind; any other text, including
                                // one plain number, goes to Utils.ParseNumber.
                                this.value = rangeEnds.Length == 2 ? (object)new Tuple<DateTime, DateTime>(DateTime.FromBinary(long.Parse(rangeEnds[0])), DateTime.FromBinary(long.Parse(rangeEnds[1]))) : com.TalnoNor.Trading.util.Utils.ParseNumber(s);
                                break;
                            }
                        // Stored as a tick count, for example "36000000000" is one hour (3.6e10
                        // ticks at 100 ns each).
                        case 8:
                            this.value = new TimeSpan(long.Parse(s));
                            break;
                        // The path goes through Utils.ResolvePath on read and Utils.CollapsePath
                        // on write. "filetype" is required here, and the enum names match
                        // case-insensitively.
                        case 17:
                        case 56:
                            this.value = com.TalnoNor.Trading.util.Utils.ResolvePath(s);
                            this.fileType = (com.TalnoNor.Trading.util.FileTypesClassifier)Enum.Parse(typeof(com.TalnoNor.Trading.util.FileTypesClassifier), what.Attributes["filetype"].Value, true);
                            if (what.Attributes["selectorType"] != null)
                            {
                                this.SelectorType = (com.TalnoNor.Trading.util.FileFolderSelectorType)Enum.Parse(typeof(com.TalnoNor.Trading.util.FileFolderSelectorType), what.Attributes["selectorType"].Value, true);
                            }
                            if (what.Attributes["useCheckBox"] != null)
                            {
                                this.UseCheckBox = bool.Parse(what.Attributes["useCheckBox"].Value);
                            }
                            break;
                        // If the text is not a name of the enum the empty catch leaves the value
                        // null.
                        case 19:
                            try
                            {
                                this.value = (com.TalnoNor.Trading.controls.element.FormWindowStateHelper)Enum.Parse(typeof(com.TalnoNor.Trading.controls.element.FormWindowStateHelper), s, true);
                            }
                            catch
                            {
                            }
                            break;
                        // Pulls four fields out of the font text by searching for the Name=,
                        // Size=, Units= and GdiCharSet= markers, each read up to the next comma,
                        // as in the text Font.ToString produces. For example "Size=8.25," yields
                        // 8.25 through Utils.ParseNumber.
                        case 26:
                            {
                                int num = s.IndexOf("Name=") + 5;
                                int length = s.IndexOf(",", num);
                                string fontFamily = s.Substring(num, length - num);
                                int num2 = s.IndexOf("Size=") + 5;
                                int length2 = s.IndexOf(",", num2);
                                float emSize = (float)com.TalnoNor.Trading.util.Utils.ParseNumber(s.Substring(num2, length2 - num2));
                                int num3 = s.IndexOf("Units=") + 6;
                                int length3 = s.IndexOf(",", num3);
                                GraphicsUnit unit = (GraphicsUnit)Convert.ToInt32(s.Substring(num3, length3 - num3));
                                int num4 = s.IndexOf("GdiCharSet=") + 11;
                                int length4 = s.IndexOf(",", num4);
                                byte gdiCharSet = Convert.ToByte(s.Substring(num4, length4 - num4));
                                // The style comes from the separate "bold" and "italic"
                                // attributes, which ToXmlNode writes for this code; both must be
                                // present or bool.Parse throws.
                                bool pw = bool.Parse(what.Attributes["bold"].Value);
                                bool p = bool.Parse(what.Attributes["italic"].Value);
                                FontStyle fontStyle = FontStyle.Regular;
                                if (pw)
                                {
                                    fontStyle |= FontStyle.Bold;
                                }
                                if (p == true)
                                {
                                    fontStyle |= FontStyle.Italic;
                                }
                                this.value = new Font(fontFamily, emSize, fontStyle, unit, gdiCharSet);
                                break;
                            }
                        // An empty string stays empty; any other text is passed to
                        // CryptoHelper.DecryptFromHex, the counterpart of EncryptToHex in
                        // ToXmlNode.
                        case 50:
                            {
                                string text = s.ToString();
                                if (string.IsNullOrEmpty(text))
                                {
                                    this.value = string.Empty;
                                }
                                else
                                {
                                    this.value = App.Security.CryptoHelper.DecryptFromHex(text);
                                }
                                break;
                            }
                        // A description that fails to deserialize is swallowed, leaving the value
                        // null.
                        case 55:
                            try
                            {
                                this.value = LorbeVik.Cache.Instruments.InstrumentDescription.Deserialize(s);
                            }
                            catch
                            {
                            }
                            break;
                        // Same path handling as codes 17 and 56, but without a file-type
                        // attribute.
                        case 170:
                            this.value = com.TalnoNor.Trading.util.Utils.ResolvePath(s);
                            if (what.Attributes["selectorType"] != null)
                            {
                                this.SelectorType = (com.TalnoNor.Trading.util.FileFolderSelectorType)Enum.Parse(typeof(com.TalnoNor.Trading.util.FileFolderSelectorType), what.Attributes["selectorType"].Value, true);
                            }
                            if (what.Attributes["useCheckBox"] != null)
                            {
                                this.UseCheckBox = bool.Parse(what.Attributes["useCheckBox"].Value);
                            }
                            break;
                        // TimeFrameInfo reads the whole element, matching AppendToXml in the
                        // writer.
                        case 175:
                            this.value = Charting3.TimeFrameInfo.FromXmlNode(what);
                            break;
                        // Builds one entry per child element whose name contains
                        // "ScripItemBackTestingData"; the writer adds an index to the name, which
                        // the Contains test allows.
                        case 176:
                            {
                                List<com.TalnoNor.Trading.util.ScripItemBackTestingData> list = new List<com.TalnoNor.Trading.util.ScripItemBackTestingData>();
                                // The loop casts each child to XmlElement, so the children are
                                // expected to be elements only.
                                foreach (XmlElement item in what.ChildNodes)
                                {
                                    if (item.Name.Contains("ScripItemBackTestingData"))
                                    {
                                        com.TalnoNor.Trading.util.ScripItemBackTestingData item2 = default(com.TalnoNor.Trading.util.ScripItemBackTestingData);
                                        if (item.Attributes["instrument"] != null)
                                        {
                                            // The saved description is resolved against the
                                            // application's live instrument list, so the entry
                                            // holds whatever FindInstrument returns for it, or an
                                            // unset instrument if the attribute is absent.
                                            item2.instrument = TradeHistory.TradeApplication.Instance.TradeManager.Instruments.FindInstrument(LorbeVik.Cache.Instruments.InstrumentDescription.Deserialize(item.Attributes["instrument"].Value));
                                        }
                                        if (item.Attributes["HistoryType"] != null)
                                        {
                                            int result19 = 0;
                                            if (int.TryParse(item.Attributes["HistoryType"].Value, out result19))
                                            {
                                                item2.HistoryType = result19;
                                            }
                                        }
                                        list.Add(item2);
                                    }
                                }
                                this.value = list;
                                break;
                            }
                        // A "FibLevelData" child with "fibValue" sets the level; each child of
                        // "FibLevelOptions" is read as a setting and handed to callBack in a
                        // one-item ArrayList.
                        case 182:
                            {
                                FibonacciLevel fibonacciLevel = new FibonacciLevel();
                                foreach (XmlElement item3 in what.ChildNodes)
                                {
                                    if (item3.Name.Contains("FibLevelData") && item3.Attributes["fibValue"] != null)
                                    {
                                        fibonacciLevel.Level = double.Parse(item3.Attributes["fibValue"].Value);
                                    }
                                    else if (item3.Name.Contains("FibLevelOptions"))
                                    {
                                        foreach (XmlElement item4 in item3.ChildNodes)
                                        {
                                            fibonacciLevel.callBack(new ArrayList
                                            {
                                                new DynProperty(item4)
                                            });
                                        }
                                    }
                                }
                                this.value = fibonacciLevel;
                                break;
                            }
                        // The value starts as the raw text. When "valuetype" parses to 0 and the
                        // text is an integer, the value becomes that int: "42" with valuetype 0
                        // gives 42, "4.2" stays the string "4.2".
                        case 185:
                            this.value = s;
                            if (what.Attributes["valuetype"] != null)
                            {
                                int result21 = -1;
                                if (int.TryParse(what.Attributes["valuetype"].Value, out result21))
                                {
                                    this.ValueType = result21;
                                    int num2 = default(int);
                                    if (result21 == 0 && int.TryParse(s, out num2))
                                    {
                                        this.value = num2;
                                    }
                                }
                            }
                            break;
                        // These codes keep the "value" attribute text.
                        case 188:
                        case 225:
                            if (what.Attributes["value"] != null)
                            {
                                this.value = what.Attributes["value"].Value;
                            }
                            break;
                        // The value splits on ';' with empty parts removed, in the writer's order:
                        // two bools, a color and two ints. Absent or empty text leaves
                        // Color.Empty, 0, 0, false and true.
                        case 187:
                            if (what.Attributes["value"] != null)
                            {
                                Color eventColor = Color.Empty;
                                int eventType = 0;
                                int iconIndex = 0;
                                bool filterNews = false;
                                bool filterCalendar = true;
                                string[] array = what.Attributes["value"].Value.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                if (array.Length != 0)
                                {
                                    // The indexes from 1 to 4 need all five parts; fewer parts
                                    // throw and end in the catch.
                                    filterNews = Convert.ToBoolean(array[0]);
                                    filterCalendar = Convert.ToBoolean(array[1]);
                                    eventColor = ParseColor(array[2]);
                                    eventType = Convert.ToInt32(array[3]);
                                    iconIndex = Convert.ToInt32(array[4]);
                                }
                                this.value = new PenStyle(eventColor, eventType, iconIndex);
                                ((PenStyle)this.value).IsHighlighted = filterNews;
                                ((PenStyle)this.value).visible = filterCalendar;
                            }
                            break;
                        case 186:
                            this.value = new CheckedValue(what.Attributes["value"].Value);
                            break;
                        // Expects "offset;ticks", for example "30;638000000000000000". Any other
                        // number of parts leaves offset 0 and DateTime.MinValue.
                        case 193:
                            if (what.Attributes["value"] != null)
                            {
                                int offsetMin = 0;
                                DateTime time = DateTime.MinValue;
                                string[] array2 = what.Attributes["value"].Value.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                if (array2.Length == 2)
                                {
                                    offsetMin = Convert.ToInt32(array2[0]);
                                    time = new DateTime(long.Parse(array2[1]));
                                }
                                this.value = new OrderExpiry(offsetMin, time);
                            }
                            break;
                        // A plain double, read with the invariant separator.
                        case 200:
                            this.value = Convert.ToDouble(s, InvariantFormat);
                            break;
                        // The stored number is passed as the first PriceOffset argument, together
                        // with 1.0 and OffsetModeView.Ticks; the writer stores the Ticks property
                        // with the same format.
                        case 210:
                            {
                                double percent = Convert.ToDouble(s, InvariantFormat);
                                this.value = new Charting.PriceOffset(percent, 1.0, com.TalnoNor.Trading.util.OffsetModeView.Ticks);
                                break;
                            }
                        // Both times must be present, in TimeSpan text such as "09:30:00";
                        // otherwise the value stays null.
                        case 212:
                            if (what.Attributes["startTime"] != null && what.Attributes["endTime"] != null)
                            {
                                TimeSpan startTime = TimeSpan.Parse(what.Attributes["startTime"].Value);
                                TimeSpan endTime = TimeSpan.Parse(what.Attributes["endTime"].Value);
                                this.value = new Interval<TimeSpan>(startTime, endTime);
                            }
                            break;
                        // Read only when all three date attributes exist; DateRange.FromXmlNode
                        // parses them.
                        case 213:
                            if (what.Attributes["StartDate"] != null && what.Attributes["EndDate"] != null && what.Attributes["SelectedDate"] != null)
                            {
                                this.value = DateRange.FromXmlNode(what);
                            }
                            break;
                        // On Windows the reader needs both "encodingType" and "encryptingSystem"
                        // as integers; if either is missing or not numeric the value stays null.
                        case 219:
                            if (what.Attributes["value"] != null)
                            {
                                if (App.Security.CryptoHelper.IsWindows)
                                {
                                    if (what.Attributes["encodingType"] != null && int.TryParse(what.Attributes["encodingType"].Value.ToString(), out int result5) && what.Attributes["encryptingSystem"] != null && int.TryParse(what.Attributes["encryptingSystem"].Value.ToString(), out int result6))
                                    {
                                        // encryptingSystem 0 means CryptoHelper.UnprotectString
                                        // with encodingType cast to the protection scope; any
                                        // other number means hex decryption, as for code 50.
                                        if (result6 == 0)
                                        {
                                            this.value = App.Security.CryptoHelper.UnprotectString(what.Attributes["value"].Value.ToString(), (App.Security.CryptoHelper.ProtectionScope)result5);
                                        }
                                        else
                                        {
                                            string text2 = s.ToString();
                                            if (string.IsNullOrEmpty(text2))
                                            {
                                                this.value = string.Empty;
                                            }
                                            else
                                            {
                                                this.value = App.Security.CryptoHelper.DecryptFromHex(text2);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Off Windows the value is always read with hex decryption,
                                    // whatever the other attributes say.
                                    string text3 = s.ToString();
                                    if (string.IsNullOrEmpty(text3))
                                    {
                                        this.value = string.Empty;
                                    }
                                    else
                                    {
                                        this.value = App.Security.CryptoHelper.DecryptFromHex(text3);
                                    }
                                }
                            }
                            break;
                        // Rebuilds a checkable list from the "boolValue" children. "showAll" and
                        // "allowNone" count as true when they are missing, and "valueType" is
                        // stored in ValueType before the items are read, because each item depends
                        // on it.
                        case 220:
                            {
                                bool showAll = what.Attributes["showAll"] == null || bool.Parse(what.Attributes["showAll"].Value);
                                bool allowNone = what.Attributes["allowNone"] == null || bool.Parse(what.Attributes["allowNone"].Value);
                                string allItemsChecked = what.Attributes["allItemsChecked"]?.Value;
                                List<com.TalnoNor.Trading.util.Utils.BoolValue> list2 = new List<com.TalnoNor.Trading.util.Utils.BoolValue>();
                                if (what.Attributes["valueType"] != null && int.TryParse(what.Attributes["valueType"].Value, out int result9))
                                {
                                    this.ValueType = result9;
                                }
                                foreach (XmlElement item5 in what.SelectNodes("boolValue").OfType<XmlElement>())
                                {
                                    // A missing "checked" attribute counts as checked.
                                    bool valueChecked = item5.Attributes["checked"] == null || bool.Parse(item5.Attributes["checked"].Value);
                                    string key = item5.Attributes["localizationKey"]?.Value;
                                    object value = (item5.Attributes["value"]?.Value);
                                    object tag = (item5.Attributes["tag"]?.Value);
                                    // With ValueType 0 the value and tag become ints. -1 remains
                                    // only when the attribute is missing; present text that does
                                    // not parse gives 0, because int.TryParse sets its result to 0
                                    // on failure.
                                    if (this.ValueType == 0)
                                    {
                                        int result7 = -1;
                                        int result8 = -1;
                                        if (value != null)
                                        {
                                            int.TryParse(value.ToString(), out result7);
                                        }
                                        if (tag != null)
                                        {
                                            int.TryParse(tag.ToString(), out result8);
                                        }
                                        list2.Add(new com.TalnoNor.Trading.util.Utils.BoolValue(result7, valueChecked, result8, key));
                                    }
                                    else
                                    {
                                        // For any other ValueType the value and tag stay strings,
                                        // or null when missing.
                                        list2.Add(new com.TalnoNor.Trading.util.Utils.BoolValue(value, valueChecked, tag, key));
                                    }
                                }
                                this.value = new BoolValueOptions(list2, showAll, allowNone, allItemsChecked);
                                break;
                            }
                        // Two colors separated by ';'. A missing second part leaves Color.Empty,
                        // and each part goes through ParseColor.
                        case 183:
                            if (what.Attributes["value"] != null)
                            {
                                Color item6 = Color.Empty;
                                Color item7 = Color.Empty;
                                string[] array3 = what.Attributes["value"].Value.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                if (array3.Length != 0)
                                {
                                    item6 = ParseColor(array3[0]);
                                }
                                if (array3.Length > 1)
                                {
                                    item7 = ParseColor(array3[1]);
                                }
                                this.value = new ColorPair(item6, item7);
                            }
                            break;
                        // The JSON text must deserialize to a List of ScalperTradingModel;
                        // anything else becomes null through the as cast.
                        case 191:
                            if (what.Attributes["value"] != null)
                            {
                                object obj2 = JsonFallbackParser.Deserialize(what.Attributes["value"].Value);
                                this.value = (obj2 as List<com.TalnoNor.Trading.util.ScalperTradingModel>);
                            }
                            break;
                        // Builds currency to balance pairs from children whose names contain
                        // "ScripItemAssetData"; a missing "Balance" gives 0.0.
                        case 192:
                            {
                                Hashtable hashtable = new Hashtable();
                                foreach (XmlElement item8 in what.ChildNodes)
                                {
                                    if (item8.Name.Contains("ScripItemAssetData") && item8.Attributes["Currency"] != null)
                                    {
                                        // Hashtable.Add throws on a repeated currency, which ends
                                        // the parse in the catch.
                                        hashtable.Add(item8.Attributes["Currency"].Value.ToString(), (item8.Attributes["Balance"] != null) ? Convert.ToDouble(item8.Attributes["Balance"].Value) : 0.0);
                                    }
                                }
                                this.value = hashtable;
                                break;
                            }
                        // Read only when a "value" attribute exists; TimeframeSet reads the rest
                        // from the element.
                        case 207:
                            if (what.Attributes["value"] != null)
                            {
                                this.value = TimeframeSet.FromXml(what);
                            }
                            break;
                        // Stores the flag list in Items[0] and leaves the value unset; the writer
                        // enumerates Items[0].
                        case 214:
                            if (what.Attributes["value"] != null)
                            {
                                this.Items = new object[1] { NamedFlag.FromXmlNodeList(what.ChildNodes) };
                            }
                            break;
                        // The list is rebuilt from the child elements, and the value attribute
                        // only has to be present.
                        case 215:
                            if (what.Attributes["value"] != null)
                            {
                                this.value = Connections.AutoLoadItem.FromXmlList(what.ChildNodes);
                            }
                            break;
                        case 217:
                            if (what.Attributes["value"] != null)
                            {
                                this.value = OrderTypes.SyntheticInstrument.FromXmlList(what.ChildNodes);
                            }
                            break;
                        // Each child node is kept as it is in XmlConnection; the writer appends
                        // these nodes back unchanged.
                        case 204:
                            {
                                List<Connections.VendorConnection> list3 = new List<Connections.VendorConnection>();
                                foreach (XmlNode childNode in what.ChildNodes)
                                {
                                    Connections.VendorConnection item = new Connections.VendorConnection();
                                    item.XmlConnection = childNode;
                                    list3.Add(item);
                                }
                                this.value = list3;
                                break;
                            }
                        // Each child becomes a nested setting by recursion, giving an ArrayList in
                        // document order.
                        case 221:
                            {
                                ArrayList arrayList = new ArrayList();
                                foreach (XmlNode childNode2 in what.ChildNodes)
                                {
                                    arrayList.Add(new DynProperty(childNode2));
                                }
                                this.value = arrayList;
                                break;
                            }
                        // Uses the .NET serialized-string form that the writer produces with
                        // ToSerializedString.
                        case 222:
                            this.value = TimeZoneInfo.FromSerializedString(what.Attributes["value"].Value);
                            break;
                        default:
                            {
                                // Unknown codes keep the raw text, so a new code with no case here
                                // round-trips as a string.
                                this.value = s;
                                break;
                            }
                    }
                    // Choice texts use ";$;" as separator so that single semicolons can appear
                    // inside a choice.
                    if (what.Attributes["values"] != null)
                    {
                        string v = what.Attributes["values"].Value;
                        this.variants = v.Split(new string[1] { ";$;" }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    if (what.Attributes["comment"] != null)
                    {
                        this.comment = what.Attributes["comment"].Value;
                    }
                    // Unlike the main constructor, this lookup checks only for the key in any
                    // locale.
                    if (string.IsNullOrEmpty(this.localizedName) && Localization2.HasKey("property." + this.name))
                    {
                        this.localizedName = Localization2.Translate("property." + this.name);
                    }
                }
            }
            catch (Exception e)
            {
                // Values of codes 50 and 219 are masked as "***" in the log; other values are
                // logged with ToString, or "Null".
                string fValue = (this.type == 50 || this.type == 219) ? "***" : (this.value?.ToString() ?? "Null");
                string fName = (!string.IsNullOrEmpty(this.name)) ? this.name : "Null";
                com.TalnoNor.Trading.util.Utils.LogException(e, $"DynProperty::ctor::FType::{this.type}::FValue::{fValue}::FName{fName}");
            }
        }

        /// <summary>
        /// Writes the 32-bit ARGB as a decimal int; Color.Empty gives "0".
        /// </summary>
        public static string ColorToString(Color c)
        {
            return c.ToArgb().ToString();
        }

        /// <summary>
        /// Text that is not an int, and "0" itself, both give Color.Empty, so a color whose ARGB is
        /// 0 comes back as Empty.
        /// </summary>
        public static Color ParseColor(string s)
        {
            int num = 0;
            int.TryParse(s, out num);
            if (num != 0)
            {
                return Color.FromArgb(num);
            }
            return Color.Empty;
        }

        /// <summary>
        /// Writes the setting as one element in the document from
        /// SettingsXmlStore.XmlDocumentProvider. It picks the "value" text from the value's runtime
        /// type first, then a switch on the type code overrides that text or adds attributes and
        /// children, so the switch must stay after the first step.
        /// </summary>
        public XmlNode ToXmlNode()
        {
            if (this.NotSerialize)
            {
                return null;
            }
            // A code-52 setting holding a Hashtable becomes a "hashTable" element with name, group
            // and type; code 52 with any other value falls through to the plain "property"
            // element.
            if (this.type == 52 && this.value is Hashtable)
            {
                XmlElement xmlElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("hashTable");
                xmlElement.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
                xmlElement.Attributes["name"].Value = this.name.ToString();
                xmlElement.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("group"));
                xmlElement.Attributes["group"].Value = this.group.ToString();
                xmlElement.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("type"));
                xmlElement.Attributes["type"].Value = this.type.ToString();
                Hashtable hashtable = (Hashtable)this.value;
                // Entries that are neither settings nor ArrayLists are skipped, and entries with
                // NotSerialize set are skipped as well.
                foreach (object key in hashtable.Keys)
                {
                    if (hashtable[key] is DynProperty && !((DynProperty)hashtable[key]).NotSerialize)
                    {
                        DynProperty dp = (DynProperty)hashtable[key];
                        // A nested setting is written under its own name and read back under that
                        // name, so a hashtable key that differs from the setting's name does not
                        // survive the round trip.
                        xmlElement.AppendChild(global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(dp.ToXmlNode(), true));
                    }
                    else if (hashtable[key] is ArrayList)
                    {
                        // An ArrayList becomes an "arrayList" element named by the key;
                        // non-setting and NotSerialize entries in it are dropped.
                        XmlElement parentNode = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("arrayList");
                        parentNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
                        parentNode.Attributes["name"].Value = key.ToString();
                        parentNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("group"));
                        parentNode.Attributes["group"].Value = this.group.ToString();
                        foreach (object item in (ArrayList)hashtable[key])
                        {
                            DynProperty dp2 = item as DynProperty;
                            if (dp2 != null && !dp2.NotSerialize)
                            {
                                parentNode.AppendChild(global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(dp2.ToXmlNode(), true));
                            }
                        }
                        xmlElement.AppendChild(global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(parentNode, true));
                    }
                }
                return xmlElement;
            }
            // The four base attributes are created up front so that the later steps can simply
            // assign to "value".
            XmlElement xmlElement2 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("property");
            xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
            xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("value"));
            xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("type"));
            xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("group"));
            xmlElement2.Attributes["name"].Value = this.name;
            xmlElement2.Attributes["type"].Value = this.type.ToString();
            xmlElement2.Attributes["group"].Value = this.group.ToString();
            if (!string.IsNullOrEmpty(this.comment))
            {
                xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("comment"));
                xmlElement2.Attributes["comment"].Value = this.comment;
            }
            if (this.value is double)
            {
                // Codes 5 and 7 store a double truncated toward zero: 12.9 is written "12" and
                // -12.9 is written "-12".
                if (this.type == 5 || this.type == 7)
                {
                    long num = (long)(double)this.value;
                    xmlElement2.Attributes["value"].Value = num.ToString();
                }
                else
                {
                    xmlElement2.Attributes["value"].Value = ((double)this.value).ToString(InvariantFormat);
                }
            }
            else if (this.value is Tuple<DateTime, DateTime> range)
            {
                // ToBinary keeps the kind with the ticks, and the reader splits on ';' and calls
                // FromBinary.
                xmlElement2.Attributes["value"].Value = range.Item1.ToBinary() + ";" + range.Item2.ToBinary();
            }
            else if (this.type == 8)
            {
                // Code 8 is checked after the double and tuple tests and casts directly, so its
                // value must be a TimeSpan.
                long ticks = ((TimeSpan)this.value).Ticks;
                xmlElement2.Attributes["value"].Value = ticks.ToString();
            }
            else if (this.type == 210 && this.value is PriceOffset)
            {
                // Only the Ticks property of the PriceOffset is saved, and the reader rebuilds the
                // offset from that one number.
                xmlElement2.Attributes["value"].Value = ((PriceOffset)this.value).Ticks.ToString(InvariantFormat);
            }
            else if (this.type == 55 && this.value is LorbeVik.Cache.Instruments.InstrumentDescription)
            {
                LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription = (LorbeVik.Cache.Instruments.InstrumentDescription)this.value;
                xmlElement2.Attributes["value"].Value = instrumentDescription.Serialize();
            }
            else if (this.type == 221 && this.value is ArrayList)
            {
                // Nested settings become child elements, and the "value" attribute stays empty.
                ArrayList arrayList = (ArrayList)this.value;
                foreach (object item in arrayList)
                {
                    DynProperty dp3 = item as DynProperty;
                    if (dp3 != null && !dp3.NotSerialize)
                    {
                        xmlElement2.AppendChild(dp3.ToXmlNode());
                    }
                }
            }
            else
            {
                // A null value is replaced by "" in the field itself, so writing a setting also
                // changes its value.
                if (this.value == null)
                {
                    this.value = "";
                }
                xmlElement2.Attributes["value"].Value = this.value.ToString();
            }
            // Per-code overrides. Several cases replace the text set above, for example codes 50
            // and 219 with encrypted text, while others add attributes or children.
            switch (this.type)
            {
                case 188:
                case 225:
                    if (this.value == null)
                    {
                        this.value = "";
                    }
                    xmlElement2.Attributes["value"].Value = this.value.ToString();
                    break;
                case 187:
                    if (this.value is PenStyle)
                    {
                        // Written as five ';' parts, two bools, a color and two numbers, in the
                        // order the reader expects them.
                        xmlElement2.Attributes["value"].Value = ((PenStyle)this.value).IsHighlighted.ToString() + ";" + ((PenStyle)this.value).visible.ToString() + ";" + ColorToString(((PenStyle)this.value).lineColor) + ";" + ((PenStyle)this.value).dashStyle.ToString() + ";" + ((PenStyle)this.value).width.ToString();
                    }
                    break;
                case 193:
                    if (this.value is OrderExpiry)
                    {
                        // Written as "timeInForce;ticks", the two parts the reader turns into an
                        // offset and a DateTime.
                        xmlElement2.Attributes["value"].Value = ((OrderExpiry)this.value).timeInForce.ToString() + ";" + ((OrderExpiry)this.value).expiresAt.Ticks.ToString();
                    }
                    break;
                case 191:
                    {
                        // A value that is not the expected list writes an empty string.
                        string value = "";
                        if (this.value != null && this.value is List<com.TalnoNor.Trading.util.ScalperTradingModel>)
                        {
                            value = JsonFallbackParser.Serialize((List<com.TalnoNor.Trading.util.ScalperTradingModel>)this.value);
                        }
                        xmlElement2.Attributes["value"].Value = value;
                        break;
                    }
                case 217:
                    if (this.value != null && this.value is List<OrderTypes.SyntheticInstrument>)
                    {
                        List<OrderTypes.SyntheticInstrument> list = (List<OrderTypes.SyntheticInstrument>)this.value;
                        // The children carry the instruments, so the value attribute is cleared.
                        xmlElement2.Attributes["value"].Value = "";
                        foreach (OrderTypes.SyntheticInstrument item2 in list)
                        {
                            xmlElement2.AppendChild(item2.ToXmlNode());
                        }
                    }
                    break;
                case 215:
                    if (this.value != null && this.value is List<Connections.AutoLoadItem>)
                    {
                        List<Connections.AutoLoadItem> list2 = (List<Connections.AutoLoadItem>)this.value;
                        xmlElement2.Attributes["value"].Value = "";
                        foreach (Connections.AutoLoadItem item3 in list2)
                        {
                            xmlElement2.AppendChild(item3.ToXmlNode());
                        }
                    }
                    break;
                case 214:
                    {
                        // The flag list lives in Items[0], not in the value; without it nothing is
                        // added.
                        IEnumerable enumerable = (this.Items == null || this.Items.Length == 0) ? null : (this.Items[0] as IEnumerable);
                        if (enumerable != null)
                        {
                            xmlElement2.Attributes["value"].Value = "";
                            foreach (object item4 in enumerable)
                            {
                                if (item4 != null && item4 is NamedFlag)
                                {
                                    xmlElement2.AppendChild(((NamedFlag)item4).ToXmlNode());
                                }
                            }
                        }
                        break;
                    }
                case 183:
                    if (this.value is ColorPair)
                    {
                        // Both colors are written in ARGB form, matching the two parts read by
                        // ParseColor.
                        xmlElement2.Attributes["value"].Value = ColorToString(((ColorPair)this.value).FirstColor) + ";" + ColorToString(((ColorPair)this.value).SecondColor);
                    }
                    break;
                case 186:
                    if (this.value is CheckedValue)
                    {
                        // Relies on CheckedValue.ToString producing the text its string
                        // constructor reads.
                        xmlElement2.Attributes["value"].Value = this.value.ToString();
                    }
                    break;
                case 26:
                    xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("bold"));
                    xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("italic"));
                    // The value attribute already holds Font.ToString from the generic step, and
                    // the cast requires a Font.
                    Font font = (Font)this.value;
                    // In a culture with a comma decimal, a size of 8.25 appears as "8,25"; it is
                    // replaced with "8.25" so that the reader's number parse sees a point. Whole
                    // sizes need no change.
                    if (font.Size % 1f != 0f)
                    {
                        xmlElement2.Attributes["value"].Value = xmlElement2.Attributes["value"].Value.Replace(font.Size.ToString(), font.Size.ToString().Replace(',', '.'));
                    }
                    xmlElement2.Attributes["bold"].Value = font.Bold.ToString();
                    xmlElement2.Attributes["italic"].Value = font.Italic.ToString();
                    break;
                case 0:
                case 1:
                    if (this.minValue != -999999999.0)
                    {
                        xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("min"));
                        xmlElement2.Attributes["min"].Value = this.minValue.ToString();
                    }
                    if (this.maxValue != 999999999.0)
                    {
                        xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("max"));
                        xmlElement2.Attributes["max"].Value = this.maxValue.ToString();
                    }
                    break;
                case 17:
                case 56:
                    // Writes the file type and selector options next to the collapsed path; the
                    // reader needs "filetype".
                    xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("filetype"));
                    xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("selectorType"));
                    xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("useCheckBox"));
                    xmlElement2.Attributes["filetype"].Value = this.fileType.ToString();
                    xmlElement2.Attributes["value"].Value = com.TalnoNor.Trading.util.Utils.CollapsePath(this.value.ToString());
                    xmlElement2.Attributes["selectorType"].Value = this.SelectorType.ToString();
                    xmlElement2.Attributes["useCheckBox"].Value = this.UseCheckBox.ToString();
                    break;
                case 170:
                    xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("selectorType"));
                    xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("useCheckBox"));
                    // Like codes 17 and 56 without the file type; the value must be non-null for
                    // ToString.
                    xmlElement2.Attributes["value"].Value = com.TalnoNor.Trading.util.Utils.CollapsePath(this.value.ToString());
                    xmlElement2.Attributes["selectorType"].Value = this.SelectorType.ToString();
                    xmlElement2.Attributes["useCheckBox"].Value = this.UseCheckBox.ToString();
                    break;
                case 175:
                    if (this.value is Charting3.TimeFrameInfo)
                    {
                        ((Charting3.TimeFrameInfo)this.value).AppendToXml(xmlElement2);
                    }
                    break;
                case 176:
                    {
                        // One child per entry, named with its index, for example
                        // "ScripItemBackTestingData0"; an unset instrument is written as an empty
                        // string.
                        List<com.TalnoNor.Trading.util.ScripItemBackTestingData> list3 = this.value as List<com.TalnoNor.Trading.util.ScripItemBackTestingData>;
                        if (list3 != null)
                        {
                            for (int i = 0; i < list3.Count; i++)
                            {
                                XmlElement xmlElement3 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("ScripItemBackTestingData" + i.ToString());
                                xmlElement2.AppendChild(xmlElement3);
                                xmlElement3.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("instrument"));
                                xmlElement3.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("HistoryType"));
                                xmlElement3.Attributes["instrument"].Value = ((list3[i].instrument != null) ? list3[i].instrument.InstrumentDescription.Serialize() : "");
                                xmlElement3.Attributes["HistoryType"].Value = list3[i].HistoryType.ToString();
                            }
                        }
                        break;
                    }
                case 182:
                    {
                        // Only the FibLevelOptions child is written here, with each
                        // non-NotSerialize option as a nested setting.
                        FibonacciLevel fibonacciLevel = this.value as FibonacciLevel;
                        if (fibonacciLevel != null)
                        {
                            XmlElement xmlElement13 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("FibLevelOptions");
                            foreach (DynProperty property in fibonacciLevel.Properties)
                            {
                                if (!property.NotSerialize)
                                {
                                    xmlElement13.AppendChild(property.ToXmlNode());
                                }
                            }
                            xmlElement2.AppendChild(xmlElement13);
                        }
                        break;
                    }
                case 192:
                    {
                        Hashtable hashtable2 = this.value as Hashtable;
                        if (hashtable2 != null)
                        {
                            foreach (object key2 in hashtable2.Keys)
                            {
                                // The element name carries the currency, and so does the
                                // "Currency" attribute, which the reader uses as the key.
                                XmlElement xmlElement4 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("ScripItemAssetData_" + key2.ToString());
                                xmlElement2.AppendChild(xmlElement4);
                                xmlElement4.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Currency"));
                                xmlElement4.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Balance"));
                                xmlElement4.Attributes["Currency"].Value = key2.ToString();
                                xmlElement4.Attributes["Balance"].Value = hashtable2[key2].ToString();
                            }
                        }
                        break;
                    }
                case 207:
                    {
                        TimeframeSet timeframeSet = this.value as TimeframeSet;
                        if (timeframeSet != null)
                        {
                            timeframeSet.ToXml(xmlElement2);
                        }
                        break;
                    }
                case 185:
                    // The value type is written only when it was set (not -1).
                    if (this.ValueType != -1)
                    {
                        xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("valuetype"));
                        xmlElement2.Attributes["valuetype"].Value = this.ValueType.ToString();
                    }
                    break;
                case 50:
                    // Replaces the plain text written earlier with CryptoHelper.EncryptToHex of
                    // it.
                    xmlElement2.Attributes["value"].Value = App.Security.CryptoHelper.EncryptToHex(this.value.ToString());
                    break;
                case 219:
                    // CryptoHelper.WriteProtectedValue sets the value and its protection
                    // attributes on the element itself.
                    App.Security.CryptoHelper.WriteProtectedValue(xmlElement2, this.value.ToString());
                    break;
                case 204:
                    {
                        List<Connections.VendorConnection> list6 = this.value as List<Connections.VendorConnection>;
                        // Cleared first, so a value that is not a connection list still leaves an
                        // empty attribute.
                        xmlElement2.Attributes["value"].Value = "";
                        if (list6 != null && list6.Count > 0)
                        {
                            foreach (Connections.VendorConnection item5 in list6)
                            {
                                xmlElement2.AppendChild(item5.XmlConnection);
                            }
                        }
                        break;
                    }
                case 212:
                    // The interval goes into "startTime" and "endTime" in TimeSpan text, and the
                    // value is emptied.
                    if (this.value is Interval<TimeSpan>)
                    {
                        Interval<TimeSpan> obj2 = (Interval<TimeSpan>)this.value;
                        xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("startTime"));
                        xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("endTime"));
                        xmlElement2.Attributes["startTime"].Value = obj2.From.ToString();
                        xmlElement2.Attributes["endTime"].Value = obj2.To.ToString();
                        xmlElement2.Attributes["value"].Value = string.Empty;
                    }
                    break;
                case 213:
                    if (this.value is DateRange)
                    {
                        // DateRange.WriteXml adds the date attributes that the reader needs all
                        // three of.
                        DateRange.WriteXml(xmlElement2, this.value);
                    }
                    break;
                case 220:
                    {
                        // Writes showAll, allowNone, allItemsChecked and valueType, then one
                        // "boolValue" child per item; value and tag are written only when they are
                        // non-null.
                        BoolValueOptions options = this.value as BoolValueOptions;
                        if (options != null)
                        {
                            xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("showAll"));
                            xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("allowNone"));
                            xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("valueType"));
                            xmlElement2.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("allItemsChecked"));
                            xmlElement2.Attributes["showAll"].Value = options.showAll.ToString();
                            xmlElement2.Attributes["allowNone"].Value = options.allowNone.ToString();
                            xmlElement2.Attributes["allItemsChecked"].Value = options.allItemsChecked;
                            xmlElement2.Attributes["valueType"].Value = this.ValueType.ToString();
                            if (options.BoolValues != null)
                            {
                                foreach (com.TalnoNor.Trading.util.Utils.BoolValue item6 in options.BoolValues)
                                {
                                    XmlElement xmlElement7 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("boolValue");
                                    xmlElement7.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("checked"));
                                    xmlElement7.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("localizationKey"));
                                    xmlElement7.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("tag"));
                                    xmlElement7.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("value"));
                                    xmlElement7.Attributes["checked"].Value = item6.Checked.ToString();
                                    xmlElement7.Attributes["localizationKey"].Value = item6.LocalizationKey;
                                    if (item6.Value != null)
                                    {
                                        xmlElement7.Attributes["value"].Value = item6.Value.ToString();
                                    }
                                    if (item6.Tag != null)
                                    {
                                        xmlElement7.Attributes["tag"].Value = item6.Tag.ToString();
                                    }
                                    xmlElement2.AppendChild(xmlElement7);
                                }
                            }
                        }
                        break;
                    }
                case 222:
                    {
                        // Writes the serialized-string form only when the value is a TimeZoneInfo.
                        TimeZoneInfo timeZoneInfo = this.value as TimeZoneInfo;
                        if (timeZoneInfo != null)
                        {
                            xmlElement2.Attributes["value"].Value = timeZoneInfo.ToSerializedString();
                        }
                        break;
                    }
            }
            return xmlElement2;
        }

        /// <summary>
        /// Wraps ToXmlNode and adds editor metadata: sortIndex, the decimal places and increment
        /// for codes 0 and 1, the choices, and a "comment" child holding the localized name. This
        /// output carries more than the XML constructor reads back.
        /// </summary>
        public XmlNode ToXmlNodeWithSort()
        {
            if (this.NotSerialize)
            {
                return null;
            }
            XmlNode xmlNode = this.ToXmlNode();
            xmlNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("sortIndex"));
            xmlNode.Attributes["sortIndex"].Value = this.SortIndex.ToString();
            if (this.TypeCode == 1 || this.TypeCode == 0)
            {
                xmlNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("decimalPlaces"));
                xmlNode.Attributes["decimalPlaces"].Value = this.DecimalPlaces.ToString();
                xmlNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("increment"));
                xmlNode.Attributes["increment"].Value = this.Increment.ToString();
            }
            // Choice texts become children of a "variants" element, one per index in order.
            if (this.Variants != null && this.Variants.Length != 0)
            {
                XmlElement xmlElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("variants");
                for (int i = 0; i < this.Variants.Length; i++)
                {
                    XmlElement xmlElement2 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement(i.ToString());
                    xmlElement2.InnerText = this.Variants[i];
                    xmlElement.AppendChild(xmlElement2);
                }
                xmlNode.AppendChild(xmlElement);
            }
            // ComboItem entries become children named by their encoded text, holding their value;
            // other entries are skipped, yet the element is still added.
            if (this.Items != null && this.Items.Length != 0)
            {
                XmlElement xmlElement3 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("variants");
                for (int j = 0; j < this.Items.Length; j++)
                {
                    com.TalnoNor.Trading.util.Utils.ComboItem comboItem = this.Items[j] as com.TalnoNor.Trading.util.Utils.ComboItem;
                    if (comboItem != null)
                    {
                        // XmlConvert.EncodeName escapes characters that are not allowed in XML
                        // names, so any item text can serve as an element name.
                        XmlElement xmlElement4 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement(XmlConvert.EncodeName(comboItem.Text));
                        xmlElement4.InnerText = comboItem.value.ToString();
                        xmlElement3.AppendChild(xmlElement4);
                    }
                }
                xmlNode.AppendChild(xmlElement3);
            }
            // The element gets the localized name, which may be null.
            XmlElement xmlElement5 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("comment");
            xmlElement5.InnerText = this.LocalizedName;
            xmlNode.AppendChild(xmlElement5);
            return xmlNode;
        }

        /// <summary>
        /// Shows the localized name when set, otherwise the raw name, passed through Translate.
        /// </summary>
        public override string ToString()
        {
            string empty = this.Name;
            if (!string.IsNullOrEmpty(this.localizedName))
            {
                empty = this.localizedName;
            }
            // Code 2 shows the name alone; other codes append " : " and the value, or "NULL".
            if (this.type != 2)
            {
                return Localization2.Translate(empty) + " : " + (this.Value != null ? this.Value : "NULL");
            }
            return Localization2.Translate(empty);
        }

        /// <summary>
        /// Shallow copy made through the five-argument constructor; the initializers then overwrite
        /// what it computed, such as localizedName. The value, choice arrays, delegates and editor
        /// are shared with the original, while DependentNames gets a new list.
        /// </summary>
        public DynProperty Clone()
        {
            // Fields not listed here, such as comment, NotSerialize, Caption, IsEditable,
            // DependencyResult, ValueConverterValue and the validation state, get constructor
            // defaults on the copy.
            return new DynProperty(this.name, this.value, this.type, this.group, this.parentGroup)
            {
                Key = this.Key,
                isReadOnly = this.isReadOnly,
                variants = this.variants,
                Items = this.Items,
                increment = this.increment,
                decimalPlaces = this.decimalPlaces,
                minValue = this.minValue,
                maxValue = this.maxValue,
                defaultMinValue = this.defaultMinValue,
                defaultMaxValue = this.defaultMaxValue,
                localizedName = this.localizedName,
                isHidden = this.isHidden,
                fileType = this.fileType,
                IsInverted = this.IsInverted,
                SortIndex = this.SortIndex,
                IsRequired = this.IsRequired,
                SearchText = this.SearchText,
                EnabledWhenFalse = this.EnabledWhenFalse,
                EnabledWhenTrue = this.EnabledWhenTrue,
                DependencyModeValue = this.DependencyModeValue,
                DependencyCallback = this.DependencyCallback,
                IsSerializable = this.IsSerializable,
                Validator = this.Validator,
                DependentNames = (this.DependentNames == null) ? new List<string>() : new List<string>(this.DependentNames),
                Description = this.Description,
                CompareValue = this.CompareValue,
                ValueType = this.ValueType,
                ControlBinding = this.ControlBinding,
                IsVisibleFlag = this.IsVisibleFlag,
                IsEnabledFlag = this.IsEnabledFlag,
                SelectorType = this.SelectorType,
                UseCheckBox = this.UseCheckBox,
                DefaultValue = this.DefaultValue,
                ValueDisplayName = this.ValueDisplayName,
                Tooltip = this.Tooltip,
                ValueEditor = this.ValueEditor,
                ItemSourceValue = this.ItemSourceValue
            };
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// The setter does not validate, raise ValueChanged or check the type code; callers run
        /// Validate themselves.
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Changing the code leaves the value as it is, so ToXmlNode then casts the old value by
        /// the new code.
        /// </summary>
        public int TypeCode
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public string Group
        {
            get
            {
                return this.group;
            }
            set
            {
                this.group = value;
            }
        }

        public string ParentGroup
        {
            get
            {
                return this.parentGroup;
            }
            set
            {
                this.parentGroup = value;
            }
        }

        /// <summary>
        /// Prefers the stored localized name. Otherwise it translates "property." plus the name
        /// when the current locale has that key, else the raw name; unlike the constructor it does
        /// not check other locales.
        /// </summary>
        public string GetDisplayName()
        {
            if (string.IsNullOrEmpty(this.LocalizedName))
            {
                if (!Localization2.HasKeyInCurrentLocale("property." + this.Name))
                {
                    return Localization2.Translate(this.Name);
                }
                return Localization2.Translate("property." + this.Name);
            }
            else
            {
                return this.LocalizedName;
            }
        }

        /// <summary>
        /// Runs the Validator, stores its result and error, and raises the shared ValueChanged
        /// event. Without a validator neither the state nor the event changes.
        /// </summary>
        public void Validate(object value, object holdingControl)
        {
            if (this.Validator != null)
            {
                this.isValid = this.Validator(this, value, out this.validationError);
                DynProperty.ValueChanged?.Invoke(holdingControl, this.isValid, ValidationError);
            }
        }

        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
        }

        public string ValidationError
        {
            get
            {
                return this.validationError;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
            }
        }

        public string[] Variants
        {
            get
            {
                return this.variants;
            }
            set
            {
                this.variants = value;
            }
        }

        public double Increment
        {
            get
            {
                return this.increment;
            }
            set
            {
                this.increment = value;
            }
        }

        public int DecimalPlaces
        {
            get
            {
                return this.decimalPlaces;
            }
            set
            {
                this.decimalPlaces = value;
            }
        }

        public double MinValue
        {
            get
            {
                return this.minValue;
            }
            set
            {
                this.minValue = value;
            }
        }

        public double MaxValue
        {
            get
            {
                return this.maxValue;
            }
            set
            {
                this.maxValue = value;
            }
        }

        // The names the panels' property lists give these members.
        public object[] ObjectVariants { get { return this.Items; } set { this.Items = value; } }
        /// <summary>
        /// Alias of Items under another name.
        /// </summary>
        public object[] ArgAsObject { get { return this.Items; } set { this.Items = value; } }
        /// <summary>
        /// Maps to IsEnabledFlag only; ApplyDependencies sets EnabledWhenTrue and EnabledWhenFalse
        /// instead, so this flag is separate from them.
        /// </summary>
        public bool Enabled { get { return this.IsEnabledFlag; } set { this.IsEnabledFlag = value; } }
        public double GetMinimum() { return this.MinValue; }
        // The value of the linked property for which this one is shown (CompareValue).
        public int DisplayCondition { get { return this.CompareValue is int v ? v : 0; } set { this.CompareValue = value; } }
        /// <summary>
        /// Thin wrappers that set or read ParentGroup, Description, Items and TypeCode.
        /// </summary>
        public void SetParentCategory(string parentCategory) { this.ParentGroup = parentCategory; }
        public void SetSummary(string summary) { this.Description = summary; }
        /// <summary>
        /// The string array is stored as Items through array covariance, so writing a non-string
        /// element into Items later throws ArrayTypeMismatchException.
        /// </summary>
        public void SetStringArray(string[] values) { this.Items = values; }
        public int GetDataType() { return this.TypeCode; }

        public double DefaultMinValue
        {
            get
            {
                return this.defaultMinValue;
            }
            set
            {
                this.defaultMinValue = value;
            }
        }

        public double DefaultMaxValue
        {
            get
            {
                return this.defaultMaxValue;
            }
            set
            {
                this.defaultMaxValue = value;
            }
        }

        public string LocalizedName
        {
            get
            {
                return this.localizedName;
            }
            set
            {
                this.localizedName = value;
            }
        }

        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = value;
            }
        }

        public bool IsHidden
        {
            get
            {
                return this.isHidden;
            }
            set
            {
                this.isHidden = value;
            }
        }

        public com.TalnoNor.Trading.util.FileTypesClassifier FileType
        {
            get
            {
                return this.fileType;
            }
            set
            {
                this.fileType = value;
            }
        }

        public string ValueDisplayName
        {
            get
            {
                return this.valueDisplayName;
            }
            set
            {
                this.valueDisplayName = value;
            }
        }

        public DynamicProperty ValueEditor
        {
            get
            {
                return this.valueEditor;
            }
            set
            {
                this.valueEditor = value;
            }
        }

        /// <summary>
        /// Keys each setting by name, and a later setting with the same name replaces an earlier
        /// one. The foreach casts every item, so the list must hold only settings.
        /// </summary>
        public static Hashtable ToHashtable(ArrayList properties)
        {
            Hashtable hashtable = new Hashtable();
            foreach (DynProperty item in properties)
            {
                hashtable[item.Name] = item;
            }
            return hashtable;
        }

        /// <summary>
        /// Returns null when no setting has that name; a found setting whose value is null also
        /// gives null.
        /// </summary>
        public static object GetValue(ArrayList properties, string name)
        {
            return DynProperty.GetValue(properties, name, null);
        }

        /// <summary>
        /// The default is used only when no setting is found, not when the found value is null.
        /// </summary>
        public static object GetValue(ArrayList properties, string name, object defaultValue)
        {
            DynProperty dp = DynProperty.FindProperty(properties, name);
            if (dp == null)
            {
                return defaultValue;
            }
            return dp.Value;
        }

        /// <summary>
        /// Linear search that returns the first match and skips null entries; a null list gives
        /// null. The loop casts each element, so a non-setting entry throws InvalidCastException.
        /// </summary>
        public static DynProperty FindProperty(ArrayList properties, string name)
        {
            if (properties == null)
            {
                return null;
            }
            foreach (DynProperty item in properties)
            {
                if (item != null && item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes only the first setting with that name and returns it, or null if none was found.
        /// </summary>
        public static DynProperty RemoveProperty(ArrayList properties, string name)
        {
            DynProperty property = DynProperty.FindProperty(properties, name);
            if (property != null)
            {
                properties.Remove(property);
            }
            return property;
        }

        /// <summary>
        /// A setting gives the ToString of its value, a string entry is returned as it is, and a
        /// missing key or any other entry type gives null.
        /// </summary>
        public static string GetStringValue(Hashtable props, string key)
        {
            DynProperty property = props[key] as DynProperty;
            if (property != null)
            {
                return property.Value.ToString();
            }
            string text = props[key] as string;
            if (text != null)
            {
                return text;
            }
            return null;
        }

        /// <summary>
        /// For each destination setting, copies the value of the source setting with the same name;
        /// the reference is shared, not cloned, and names missing from the source keep their
        /// values.
        /// </summary>
        public static void CopyValues(ArrayList arrayDestin, ArrayList arraySource)
        {
            if (arraySource == null || arrayDestin == null)
            {
                return;
            }
            for (int i = 0; i < arrayDestin.Count; i++)
            {
                DynProperty destination = arrayDestin[i] as DynProperty;
                if (destination == null)
                {
                    // Stops at the first entry that is not a setting, so destination settings
                    // after it are not updated.
                    break;
                }
                DynProperty source = DynProperty.FindProperty(arraySource, destination.Name);
                if (source != null)
                {
                    destination.Value = source.Value;
                }
            }
        }

        /// <summary>
        /// Pushes the state of mainProp onto each setting named in DependentNames and then recurses
        /// into their own dependents. It returns false only when the list is empty and true
        /// otherwise, even if none of the names is found.
        /// </summary>
        public static bool ApplyDependencies(ArrayList props, DynProperty mainProp, string parentPropertyName = null)
        {
            if (mainProp.DependentNames.Count == 0)
            {
                return false;
            }
            // The base condition: the bool value for code 4, IsChecked for code 186 (the cast
            // needs a CheckedValue), and true for every other code; IsInverted then flips it.
            bool flag = true;
            if (mainProp.TypeCode == 4)
            {
                flag = (bool)mainProp.Value;
            }
            if (mainProp.TypeCode == 186)
            {
                flag = ((CheckedValue)mainProp.Value).IsChecked;
            }
            if (mainProp.IsInverted)
            {
                flag = !flag;
            }
            for (int i = 0; i < mainProp.DependentNames.Count; i++)
            {
                DynProperty assigned = DynProperty.FindProperty(props, mainProp.DependentNames[i]);
                // The caller's name is skipped, so recursion does not go straight back to the
                // setting that triggered it.
                if (assigned != null && assigned.Name != parentPropertyName)
                {
                    // Which of the driving setting's own flags limits the result: EnabledWhenFalse
                    // in Visibility mode, EnabledWhenTrue otherwise. A disabled driver therefore
                    // disables or hides its dependents as well.
                    bool flag2 = (mainProp.DependencyModeValue == DependencyMode.Visibility) ? mainProp.EnabledWhenFalse : mainProp.EnabledWhenTrue;
                    bool? value = null;
                    if (mainProp.TypeCode == 4 || mainProp.TypeCode == 186)
                    {
                        // Example: a checked code-4 driver, not inverted, with EnabledWhenTrue
                        // true in a non-Visibility mode gives true, so the dependent's
                        // EnabledWhenTrue becomes true; unchecking it gives false.
                        value = (flag && flag2);
                    }
                    else if (mainProp.TypeCode == 189)
                    {
                        // Code 189 yields true exactly when the driver's value is null.
                        value = (mainProp.Value == null);
                    }
                    else if (assigned.CompareValue != null)
                    {
                        // Equality test against an int CompareValue: driver value 2 with
                        // CompareValue 2 gives true before inversion, and IsInverted turns that
                        // into false.
                        if (mainProp.Value is int && assigned.CompareValue is int)
                        {
                            bool flag3 = (int)mainProp.Value == (int)assigned.CompareValue;
                            if (mainProp.IsInverted)
                            {
                                value = !flag3 && flag2;
                            }
                            else
                            {
                                value = flag3 && flag2;
                            }
                        }
                        // Membership test: driver value 2 with CompareValue {1, 2} matches, so the
                        // result is flag2 unless IsInverted.
                        if (mainProp.Value is int && assigned.CompareValue is int[])
                        {
                            int[] array = (int[])assigned.CompareValue;
                            bool flag4 = false;
                            for (int j = 0; j < array.Length; j++)
                            {
                                if ((int)mainProp.Value == array[j])
                                {
                                    flag4 = true;
                                    break;
                                }
                            }
                            value = (mainProp.IsInverted ? !flag4 : flag4) && flag2;
                        }
                        // A PenStyle value uses its visible flag and ignores CompareValue's
                        // contents. These tests run one after another, so a later match overrides
                        // an earlier one.
                        if (mainProp.Value is PenStyle)
                        {
                            if (((PenStyle)mainProp.Value).visible && flag2)
                            {
                                value = true;
                            }
                            else
                            {
                                value = false;
                            }
                        }
                    }
                    // If no rule produced a result, the dependent's flags stay as they were, but
                    // its callback and its own dependents are still processed.
                    if (value.HasValue)
                    {
                        if (mainProp.DependencyModeValue == DependencyMode.Visibility)
                        {
                            // In Visibility mode the result goes into EnabledWhenFalse and
                            // EnabledWhenTrue is copied from the driver; in other modes the
                            // result, combined with the driver's EnabledWhenTrue, goes into
                            // EnabledWhenTrue.
                            assigned.EnabledWhenFalse = value.Value;
                            assigned.EnabledWhenTrue = mainProp.EnabledWhenTrue;
                        }
                        else
                        {
                            assigned.EnabledWhenTrue = (value.Value && mainProp.EnabledWhenTrue);
                            assigned.EnabledWhenFalse = mainProp.EnabledWhenFalse;
                        }
                    }
                    if (assigned.DependencyCallback != null)
                    {
                        // The callback runs for every dependent found, whether or not a rule
                        // produced a result.
                        assigned.DependencyResult = assigned.DependencyCallback(mainProp, assigned);
                    }
                    if (assigned != null && assigned.DependentNames.Count != 0)
                    {
                        // Recursion passes mainProp's name as the parent so the dependent does not
                        // update it back; only that immediate caller is excluded.
                        DynProperty.ApplyDependencies(props, assigned, mainProp.Name);
                    }
                }
            }
            return true;
        }
    }
}
