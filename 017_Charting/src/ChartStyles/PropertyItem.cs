using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace ChartStyles
{
    /// <summary>
    /// A chart setting as the property editor shows it: the chart's name of Charting.DynProperty.
    /// The chart hands these out in its Properties lists and reads them back in callBack.
    /// </summary>
    [System.Serializable]
    public class PropertyItem : Charting.DynProperty
    {
        public PropertyItem()
        {
        }

        public PropertyItem(string name, object value, int type, string group) : base(name, value, type, group)
        {
        }

        /// <summary>
        /// The editor kinds the scalper's renderers name (the type codes the editor reads: 2 a colour, 4 a check box,
        /// 185 a combo of values).
        /// </summary>
        public static class PropertyType
        {
            public const int ColorType = 2;
            public const int CheckBoxType = 4;
            public const int ComboType = 185;
        }

        public PropertyItem(string name, object value, int type, string group, string parentGroup) : base(name, value, type, group, parentGroup)
        {
        }

        public PropertyItem(string name, object value, int type, string group, object[] what) : base(name, value, type, group, what)
        {
        }

        /// <summary>A combo setting with its items.</summary>
        public PropertyItem(string name, object value, int type, string group, params com.TalnoNor.Trading.util.Utils.ComboItem[] items) : base(name, value, type, group, items)
        {
        }

        public PropertyItem(string name, object value, int type, string group, string parentGroup, object[] what) : base(name, value, type, group, parentGroup, what)
        {
        }

        public PropertyItem(string name, object value, int type, string group, bool notSerialize) : base(name, value, type, group, notSerialize)
        {
        }

        public PropertyItem(XmlNode what) : base(what)
        {
            // A line style is read back as the PenStyle it was written as.
            if (Value is Charting.PenStyle pen && !(pen is LineStyle))
                Value = new LineStyle(pen.lineColor, pen.dashStyle, pen.width) { visible = pen.visible };
        }

        /// <summary>
        /// Adds a hidden setting of that name (no value) to the persisted list when it has none, so
        /// the key is saved and restored with the others (the back tester adds "HistoryType").
        /// </summary>
        public static void AddKey(ArrayList properties, string key)
        {
            if (properties == null || string.IsNullOrEmpty(key) || Find(properties, key) != null)
                return;
            properties.Add(new PropertyItem(key, null, 0, "property.hidden"));
        }

        #region Finding a setting in a list

        /// <summary>
        /// The setting of the given name in a list of settings, or null.
        /// </summary>
        public static PropertyItem Find(ArrayList properties, string name)
        {
            return Charting.DynProperty.FindProperty(properties, name) as PropertyItem;
        }

        /// <summary>
        /// The value of the setting of the given name in a list of settings, or the given default when the list has
        /// no such setting (the ladder panel reads its button switches back so).
        /// </summary>
        public static object PropVal(ArrayList properties, string name, object defaultValue)
        {
            PropertyItem item = Find(properties, name);
            return item != null ? item.Value : defaultValue;
        }

        /// <summary>
        /// Overrides the values of the settings whose names the table holds.
        /// </summary>
        public static void ApplyValues(ArrayList properties, Hashtable values)
        {
            if (properties == null || values == null)
                return;
            foreach (Charting.DynProperty property in properties)
            {
                if (property != null && values.ContainsKey(property.Name))
                    property.Value = values[property.Name];
            }
        }

        #endregion

        #region The setting's value, name and texts
        /// <summary>Read: the setting's name; set: the separator (sub-group title) it is shown under.</summary>
        public string GroupName { get { return Name; } set { ParentGroup = value; } }

        /// <summary>The list editor lets several items be picked (the value then holds their comma-separated ids).</summary>
        public bool AllowMultiple { get; set; }
        /// <summary>The item's XML (an element; null for an item that is not serialized).</summary>
        public XmlElement ToXmlElement() { return ToXmlNode() as XmlElement; }

        #endregion

        #region Shown, enabled, order and separators in the editor

        private bool enabledValue = true;

        /// <summary>
        /// The editor shows the setting.
        /// </summary>
        public bool IsVisible { get { return !IsHidden; } set { IsHidden = !value; } }

        /// <summary>How the order entries treat the item when they remember and restore their parameters (None unless set).</summary>
        public ParamMode mode;

        /// <summary>How the item's caption text is looked up (the positions panel's settings item sets it; nothing reads it yet).</summary>
        public int localizationId { get; set; }

        /// <summary>The settings screen group the item belongs to (held; the market depth panel sets it).</summary>
        public PropertyContext Context { get; set; }

        /// <summary>The parameter may be used: shown and editable.</summary>
        public bool CanUse => !IsHidden && !IsReadOnly;

        /// <summary>
        /// The editor lets the setting be changed.
        /// </summary>
        public bool Enabled { get { return enabledValue; } set { enabledValue = value; IsEnabledFlag = value; } }

        /// <summary>
        /// What the order entries and panels keep with a setting: whether the user may configure it
        /// (true unless a parameter is taken over from another order type), the order parameter's
        /// descriptor they attach to it (also named SideData), whether it excludes the settings it
        /// depends on when checked (the depth panel's colour-the-whole-row pairs), and whether the
        /// settings form shows it to end users and lets them browse it.
        /// </summary>
        public bool IsConfigurable { get; set; } = true;
        public object Descriptor { get; set; }
        public bool IsMutuallyExclusive { get; set; }
        public bool ShowInEndUserMode { get; set; }
        public bool ControlIsBrowsable { get; set; }
        /// <summary>What an order entry keeps with a saved parameter besides its value (carried over when the saved parameters are restored).</summary>
        public object CustomState { get; set; }
        public object CustomData { get; set; }
        /// <summary>The text the settings form shows for the value instead of the value itself (empty: nothing).</summary>
        public string DisplayValue { get; set; }
        public string GroupKey { get; set; }
        public string FormattedCategory { get; set; }

        /// <summary>
        /// How the editor shows the setting. A combo box holds the int of the item chosen: its value type is 0
        /// (the twin chart settings' COMBOBOX_TYPE), so the value read back from saved settings is that int.
        /// </summary>
        public PropertyEditorKind EditorKind
        {
            get { return editorKind; }
            set
            {
                editorKind = value;
                if (value == PropertyEditorKind.ComboBox)
                    ValueType = 0;
            }
        }
        private PropertyEditorKind editorKind;

        /// <summary>
        /// The back tester's name for the dependency callback (DynProperty.ApplyDependencies calls it
        /// for each linked setting as (main, assigned)), taking the chart's setting type.
        /// </summary>
        public System.Func<PropertyItem, PropertyItem, bool> IsReadOnlyMethod
        {
            set
            {
                DependencyCallback = value == null ? null : new Charting.DynProperty.DependencyRule((m, a) => value((PropertyItem)m, (PropertyItem)a));
            }
        }
        public PropertyEditorKind RefreshMode { get; set; }
        public PropertyEditorKind DependencyKind { get; set; }
        public PropertyEditorKind indent { get; set; }
        public PropertyEditorKind parentState { get; set; }
        public PropertyEditorKind __n3ffad11215161126a96a8f63 { get; set; }
        public int CategoryType { get; set; }
        public int ComboMode { get; set; }
        public int Flags { get; set; }
        public int JsonIndex { get; set; }
        public int HelpIndex { get; set; }
        public int GroupIndex { get; set; }
        public int DefaultIndex { get; set; }
        public int SelectedIndex { get; set; }
        public int ListIndex { get; set; }
        public int OptionalIndex { get; set; }
        public int GrayedIndex { get; set; }
        public int emptyIndex { get; set; }
        public int actIndex { get; set; }
        public int enableIndicator { get; set; }
        public int conditionedPropertyTabIndex { get; set; }
        public int VisibilityOpenRoot { get; set; }
        public int InternalStorage { get; set; }
        public int DisabledValue { get; set; }
        public int __nc886bc6262302a859163d5fb { get; set; }
        public int[] DisabledItems { get; set; }
        public int[] showForSeries { get; set; }
        public bool ConditionalProp { get; set; }
        public bool condition { get; set; }
        public bool HasDependents { get; set; }
        public bool EditorDesigner { get; set; }
        public double Multiplier { get; set; }
        public object Tag { get; set; }
        public string hasNotDefaultValue { get; set; }
        public List<string> actList { get; set; } = new List<string>();
        public List<string> allChanged { get; set; } = new List<string>();
        public ArrayList Children { get; set; } = new ArrayList();

        /// <summary>
        /// Texts the setting is shown only under (menu conditions).
        /// </summary>
        public void AddCond(string condition)
        {
            actList.Add(condition);
        }

        #endregion

        #region Dependent settings

        /// <summary>
        /// Settings that follow this one: the editor shows or enables them by this one's value.
        /// </summary>
        /// <summary>The properties whose editors this one links to / hides (by name).</summary>
        public List<string> linkIDs => DependentNames ?? (DependentNames = new List<string>());
        public List<string> ActiveDependencies => DependentNames ?? (DependentNames = new List<string>());
        /// <summary>The names of the properties hidden while this one is set.</summary>
        public List<string> HiddenNames { get; } = new List<string>();
        /// <summary>The chart panel's names: the ids of the settings tied to this one (= DependentNames); the
        /// position in its group (= SortIndex: the order-entry options are numbered 0, 1, 2 ... in list order).</summary>
        public List<string> RelatedIds => DependentNames ?? (DependentNames = new List<string>());
        /// <summary>Appends a display text to Variants (the chart panel gives each button option its button's caption).</summary>
        public void AddValue(string text)
        {
            string[] old = Variants ?? new string[0];
            string[] grown = new string[old.Length + 1];
            old.CopyTo(grown, 0);
            grown[old.Length] = text;
            Variants = grown;
        }
        /// <summary>Display values shown in place of the stored values (a combo's texts).</summary>
        public object[] attConvertValues { get; set; }
        /// <summary>The index of a colour editor whose back colour does not follow the property (-1: none).</summary>
        public int backColorIndependentOfProperty { get; set; } = -1;
        /// <summary>The values of a combo that enable its linked properties.</summary>
        public int[] includedValues { get; set; }
        public int[] EnabledValueList { get; set; }
        /// <summary>Whether the property's editor starts switched on.</summary>
        public bool activated { get; set; } = true;
        /// <summary>Which objects the setting applies to (0: this object).</summary>
        public int Scope { get; set; }
#endregion
#region Choices and limits
        public object Values { get { return Items; } set { Items = (object[])value; } }
        /// <summary>
        /// For the settings change log (Screens/TypesManagerScreen): the arguments the item's
        /// localized caption is formatted with, and whether the item is written to the log.
        /// </summary>
        public object[] FormatArgs { get; set; }
        public bool IsTracked { get; set; }
        public void SetDoubleLimits(double min, double max) { MinValue = min; MaxValue = max; }
        public void SetDoubleLimits(double min) { MinValue = min; }

        /// <summary>
        /// The number of decimals follows a scale's number of points (0: whole numbers).
        /// </summary>
        public void SetPointsCount(int count) { DecimalPlaces = count; }
        public void SetResKey(string text) { Caption = text; }
        public List<string> _fltr__filterForeignValues { get { return DependentNames ?? (DependentNames = new List<string>()); } set { DependentNames = value; } }

        #endregion
    }
}
