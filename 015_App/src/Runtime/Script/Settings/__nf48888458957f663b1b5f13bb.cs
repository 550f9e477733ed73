/*
 * Converts between typed setting items and generic ConnectionField property objects, in both
 * directions. GetDynProperties turns each SettingItem a component reports into a ConnectionField
 * and stores the setting kind as a numeric TypeCode. The GetSettingItems overloads read such
 * fields back into SettingItem subclasses by switching on that code. The SettingItem base class
 * holds name, value, group, sort index and visibility, and each subclass fixes its SettingType and
 * rebuilds itself through GetCopy. The two switch statements must stay paired: a code written by
 * GenerateDynProperty that has no case in GenerateSettingItem comes back as a HiddenSettingItem.
 */
namespace Runtime.Script.Settings
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.commons.external;
    using HiddenSettings;
    using ConnectionField = AppPaths.ConnectionField;

    [global::System.Reflection.Obfuscation( ApplyToMembers = true, Exclude = true )]
    public sealed class Settings
    {
        #region Methods

        /// <summary>
        /// Returns one ConnectionField per item from component.GetSettings(), in the same order. A
        /// null component gives an empty list. A null item becomes a null entry, which
        /// GetSettingItems later skips.
        /// </summary>
        internal static ArrayList GetDynProperties( ISettingsComponent component )
        {
            ArrayList a = new ArrayList();
            if( component == null )
                return a;

            foreach( SettingItem s in component.GetSettings() )
            {
                a.Add( GenerateDynProperty( s ) );
            }

            return a;
        }

        internal static List<SettingItem> GetSettingItems( ISettingsComponent component, ArrayList properties )
        {
            List<SettingItem> settings = new List<SettingItem>();
            if( component == null )
                return settings;

            // This is a deferred query, so each Contains call below enumerates
            // component.GetSettings() again rather than reading a stored list.
            var settingNames = component.GetSettings().Select( s => s.Name );
            // Keeps only the ConnectionField entries whose Name matches a setting the component
            // declares; other element types and unknown names are dropped before conversion. For
            // example, with settings A and B and properties A and C, only A is converted. A null
            // properties list throws ArgumentNullException from OfType.
            settings = GetSettingItems( new ArrayList( properties.OfType<ConnectionField>().Where( p => settingNames.Contains( p.Name ) ).ToArray() ) );
            return settings;
        }

        /// <summary>
        /// Every element must be a ConnectionField or null: another type throws
        /// InvalidCastException in the foreach cast, and null elements are skipped because
        /// GenerateSettingItem returns null for them.
        /// </summary>
        internal static List<SettingItem> GetSettingItems( ArrayList properties )
        {
            List<SettingItem> settings = new List<SettingItem>();
            foreach( ConnectionField p in properties )
            {
                SettingItem si = GenerateSettingItem( p );
                if( si != null )
                    settings.Add( si );
            }
            return settings;
        }

        #endregion Methods

        #region Member Functions

        /// <summary>
        /// Builds the ConnectionField for one item. The group passed to ConnectionField depends
        /// only on VisibilityMode, so item.Group is not carried over. TypeCode is set per
        /// SettingType, and only the combo, numeric and date cases add more data.
        /// </summary>
        private static ConnectionField GenerateDynProperty( SettingItem item )
        {
            if( item == null )
                return null;

            var x = new ConnectionField( item.Name, item.Value, -1, item.VisibilityMode == VisibilityMode.Visible ? "property.appearance" : "property.hidden" );
            x.SortIndex = item.SortIndex;

            switch( item.Type )
            {
                case SettingType.CheckBox:
                    x.TypeCode = (byte)( 4 );
                    break;

                case SettingType.ComboBox:
                    x.TypeCode = (byte)( 185 );
                    var dynCombo = item as SettingItemComboBox;

                    // The null-conditional chain skips the option list when the item is not a
                    // SettingItemComboBox, has a null Items, or has no entries; x.Items then keeps
                    // whatever the constructor set.
                    if( dynCombo?.Items?.Count > 0 )
                    {
                        var source = new List<global::com.TalnoNor.Trading.util.Utils.ComboItem>();

                        foreach( var option in dynCombo.Items )
                        {
                            // Each option is used as both the text and the value of its ComboItem;
                            // GenerateSettingItem reads back only Text.
                            source.Add( new global::com.TalnoNor.Trading.util.Utils.ComboItem( option, option ) );
                        }

                        x.Items = source.ToArray();
                    }

                    break;

                case SettingType.NumericUpDown:
                    x.TypeCode = (byte)( 1 );
                    var dyn = item as SettingItemNumericUpDown;

                    // If the cast failed, range, step and decimal places stay as ConnectionField
                    // set them.
                    if( dyn != null )
                    {
                        // Decimal bounds are cast to double here and back to decimal in
                        // GenerateSettingItem; the default Int32 bounds pass through this exactly.
                        x.MinValue = ( double )dyn.Minimum;
                        x.MaxValue = ( double )dyn.Maximum;
                        x.Increment = ( double )dyn.Increment;
                        x.DecimalPlaces = dyn.DecimalPlaces;
                    }

                    break;

                case SettingType.TextBox:
                    x.TypeCode = (byte)( 3 );
                    break;
                case SettingType.DateTimePicker:
                    x.TypeCode = (byte)( 5 );
                    // The date is replaced by its tick count stored as a double, and
                    // GenerateSettingItem rebuilds it with new DateTime((long)(double)value). The
                    // cast throws if Value is not a boxed DateTime.
                    x.Value = ( double )( ( DateTime )item.Value ).Ticks;
                    break;
                case SettingType.AccountLookup:
                    x.TypeCode = (byte)( 57 );
                    break;
                case SettingType.InstrumentLookup:
                    // GenerateSettingItem has no case for this code, so an instrument lookup read
                    // back from its field becomes a HiddenSettingItem.
                    x.TypeCode = (byte)( 55 );
                    break;
                case SettingType.Password:
                    x.TypeCode = (byte)( 50 );
                    break;
            }

            return x;
        }

        /// <summary>
        /// Reverses GenerateDynProperty by TypeCode and passes the field's Group and SortIndex to
        /// the new item; a null field gives null. The value casts unbox, so each code expects the
        /// value type that GenerateDynProperty stored for it.
        /// </summary>
        private static SettingItem GenerateSettingItem( ConnectionField dp )
        {
            if( dp == null )
                return null;

            switch( dp.TypeCode )
            {
                case ( 4 ):
                    // Unboxing needs a bool in Value; any other type throws InvalidCastException.
                    return new SettingItemCheckBox( dp.Name, ( bool )dp.Value, dp.Group, dp.SortIndex );

                case ( 185 ):
                    var options = new List<string>();

                    // A field without Items yields an empty option list rather than null.
                    if( dp.Items != null )
                    {
                        foreach( global::com.TalnoNor.Trading.util.Utils.ComboItem opt in dp.Items )
                        {
                            options.Add( opt.Text );
                        }
                    }

                    // Unlike the text box case, a null Value throws here.
                    return new SettingItemComboBox( dp.Name, dp.Value.ToString(), options, dp.Group, dp.SortIndex );

                case ( 1 ):
                    // Value may arrive as a boxed double or a boxed decimal. A double must be
                    // unboxed as double before the decimal conversion, so 2.5 becomes 2.5m. Any
                    // other boxed type throws.
                    return new SettingItemNumericUpDown( dp.Name, ( dp.Value is double ? ( decimal )( double )dp.Value : ( decimal )dp.Value ), dp.Group, dp.SortIndex )
                    {
                        // These initializers run after the constructor and replace its Int32
                        // range, zero decimal places and unit step with the field's values.
                        Minimum = ( decimal )dp.MinValue,
                        Maximum = ( decimal )dp.MaxValue,
                        DecimalPlaces = dp.DecimalPlaces,
                        Increment = ( decimal )dp.Increment
                    };

                case ( 3 ):
                    // The null-conditional keeps a null value null instead of throwing.
                    return new SettingItemTextBox( dp.Name, dp.Value?.ToString(), dp.Group, dp.SortIndex );
                case ( 50 ):
                    return new SettingItemPassword( dp.Name, dp.Value.ToString(), dp.Group, dp.SortIndex );
                case (5):
                    // Rebuilds the date from the tick count that GenerateDynProperty stored as a
                    // double.
                    var t = new DateTime((long)(double)dp.Value);
                    return new SettingItemDateTimePicker(dp.Name,t , dp.Group, dp.SortIndex);
                case (57):
                    return new SettingItemAccountLookup(dp.Name, dp.Value.ToString(), dp.Group, dp.SortIndex);
                default:
                    // Any code without a case, such as the instrument lookup code, becomes a
                    // hidden item. The field's Group and SortIndex are replaced by the visible
                    // group and 0, and the HiddenSettingItem constructor marks the item Hidden.
                    return new HiddenSettingItem( dp.Name, dp.Value, "property.appearance", 0 );
            }
        }

        #endregion Member Functions
    }

    #region Classes

    [global::System.Reflection.Obfuscation( ApplyToMembers = true, Exclude = true )]
    public abstract class SettingItem
    {
        /// <summary>
        /// Matches the default group string used by the constructors below and by the visible
        /// branch in GenerateDynProperty.
        /// </summary>
        public const string VISIBLE_GROUP = "property.appearance";

        #region Constructors

        protected internal SettingItem( string name, object value, string group = "property.appearance", int sortIndex = 0 )
        {
            this.Name = name;
            this.Group = group;
            this.Value = value;
            this.SortIndex = sortIndex;
            // Subclasses that need another mode, as HiddenSettingItem does, set it after this base
            // constructor has run.
            this.VisibilityMode = VisibilityMode.Visible;
        }

        #endregion Constructors

        #region Properties

        public string Name { get; set; }

        public string Group { get; set; }

        public object Value { get; internal set; }

        public int SortIndex { get; set; }

        public VisibilityMode VisibilityMode { get; set; }

        /// <summary>
        /// Each subclass returns a fixed value, and GenerateDynProperty switches on it to choose
        /// the TypeCode.
        /// </summary>
        public abstract SettingType Type { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Subclasses rebuild the item from Name, Value, Group and SortIndex through their
        /// constructors, so the copy's VisibilityMode comes from that constructor rather than from
        /// the original.
        /// </summary>
        internal abstract SettingItem GetCopy();

        #endregion Methods
    }

    #endregion Classes
}

namespace HiddenSettings
{
    using System.Collections.Generic;
    using Runtime.Script.Settings;

    /// <summary>
    /// Starts Hidden. GenerateSettingItem creates one for every TypeCode it has no case for.
    /// </summary>
    internal class HiddenSettingItem : SettingItem
    {
        #region Constructors

        internal HiddenSettingItem( string name, object value, string group = "property.appearance", int sortIndex = 0 )
            : base( name, value, group, sortIndex )
        {
            // Runs after the base constructor and overrides its Visible default.
            this.VisibilityMode = VisibilityMode.Hidden;
        }

        #endregion Constructors

        #region Properties

        public override SettingType Type => SettingType.Hidden;

        #endregion Properties

        #region Methods

        internal override SettingItem GetCopy()
        {
            // The copy goes through the constructor, so it starts Hidden even if VisibilityMode
            // was changed on the original.
            return new HiddenSettingItem( this.Name, this.Value, this.Group, this.SortIndex );
        }

        #endregion Methods
    }
}

namespace Runtime.Script.Settings
{
    using System;
    using System.Collections.Generic;
    using HiddenSettings;

    [global::System.Reflection.Obfuscation( ApplyToMembers = true, Exclude = true )]
    public sealed class SettingItemTextBox : SettingItem
    {
        #region Constructors

        public SettingItemTextBox( string name, string value, string group = "property.appearance", int sortIndex = 0 )
            : base( name, value, group, sortIndex )
        {
        }

        #endregion Constructors

        #region Properties

        public override SettingType Type => SettingType.TextBox;

        #endregion Properties

        #region Methods

        internal override SettingItem GetCopy()
        {
            // ToString keeps the copy's value a string, and the null-conditional keeps a null
            // value null.
            return new SettingItemTextBox( this.Name, this.Value?.ToString(), this.Group, this.SortIndex );
        }

        #endregion Methods
    }

    [global::System.Reflection.Obfuscation( ApplyToMembers = true, Exclude = true )]
    public sealed class SettingItemCheckBox : SettingItem
    {
        #region Constructors

        public SettingItemCheckBox( string name, bool value, string group = "property.appearance", int sortIndex = 0 )
            : base( name, value, group, sortIndex )
        {
        }

        #endregion Constructors

        #region Properties

        public override SettingType Type => SettingType.CheckBox;

        #endregion Properties

        #region Methods

        internal override SettingItem GetCopy()
        {
            // Unboxing requires Value to still hold a bool.
            return new SettingItemCheckBox( this.Name, ( bool )this.Value, this.Group, this.SortIndex );
        }

        #endregion Methods
    }

    [global::System.Reflection.Obfuscation( ApplyToMembers = true, Exclude = true )]
    public sealed class SettingItemNumericUpDown : SettingItem
    {
        #region Constructors

        public SettingItemNumericUpDown( string name, decimal value, string group = "property.appearance", int sortIndex = 0 )
            : base( name, value, group, sortIndex )
        {
            // The defaults cover the full Int32 range with whole-number steps of 1.
            // GenerateSettingItem overwrites them through the setters.
            this.Maximum = new decimal( System.Int32.MaxValue );
            this.Minimum = new decimal( System.Int32.MinValue );
            this.DecimalPlaces = 0;
            this.Increment = decimal.One;
        }

        #endregion Constructors

        #region Properties

        public override SettingType Type => SettingType.NumericUpDown;

        public decimal Maximum { get; set; }
        public decimal Minimum { get; set; }
        public decimal Increment { get; set; }
        public int DecimalPlaces { get; set; }

        #endregion Properties

        #region Methods

        internal override SettingItem GetCopy()
        {
            return new SettingItemNumericUpDown( this.Name, ( decimal )this.Value, this.Group, this.SortIndex );
        }

        #endregion Methods
    }

    [global::System.Reflection.Obfuscation( ApplyToMembers = true, Exclude = true )]
    public sealed class SettingItemComboBox : SettingItem
    {
        #region Constructors

        public SettingItemComboBox( string name, string value, List<string> items, string group = "property.appearance", int sortIndex = 0 )
            : base( name, value, group, sortIndex )
        {
            // The list is stored as given, not copied; GetCopy is where a separate list is made.
            this.Items = items;
        }

        #endregion Constructors

        #region Properties

        public override SettingType Type => SettingType.ComboBox;

        public List<string> Items { get; set; }

        #endregion Properties

        #region Methods

        internal override SettingItem GetCopy()
        {
            // A new list keeps the copy's options apart from the original's. A null Items or a
            // null Value throws here.
            return new SettingItemComboBox( this.Name, this.Value.ToString(), new List<string>( this.Items ), this.Group, this.SortIndex );
        }

        #endregion Methods
    }
    [global::System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public sealed class SettingItemDateTimePicker:SettingItem
    {
        #region Constructors
        /// <summary>
        /// Value is boxed as a DateTime, and both GenerateDynProperty and GetCopy cast it back to
        /// DateTime.
        /// </summary>
        public SettingItemDateTimePicker(string name, DateTime value = default(DateTime), string group = "property.appearance", int sortIndex = 0)
            : base(name, value, group, sortIndex)
        {

        }
        #endregion

        #region Properties
        public override SettingType Type => SettingType.DateTimePicker;
        #endregion


        #region Methods
        internal override SettingItem GetCopy()
        {
            return new SettingItemDateTimePicker(this.Name, (DateTime)this.Value, this.Group, this.SortIndex);

        }
        #endregion
    }
    [global::System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public sealed class SettingItemAccountLookup:SettingItem
    {
        #region Constructors
        public SettingItemAccountLookup(string name, string value="", string group = "property.appearance", int sortIndex = 0)
            : base(name, value, group, sortIndex)
        {

        }
        #endregion

        #region Properties
        public override SettingType Type => SettingType.AccountLookup;
        #endregion


        #region Methods
        internal override SettingItem GetCopy()
        {
            // Value.ToString() needs a non-null value, so the empty-string default keeps copies
            // working when no value is given.
            return new SettingItemAccountLookup(this.Name, this.Value.ToString(), this.Group, this.SortIndex);

        }
        #endregion
    }
    /// <summary>
    /// GenerateDynProperty gives this kind its own TypeCode, but reading the field back yields a
    /// HiddenSettingItem rather than this class.
    /// </summary>
    [global::System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public sealed class SettingItemInstrumentLookup:SettingItem
    {
        #region Constructors
        public SettingItemInstrumentLookup(string name, string value = "", string group = "property.appearance", int sortIndex = 0)
           : base(name, value, group, sortIndex)
        {

        }
        #endregion

        #region Properties
        public override SettingType Type => SettingType.InstrumentLookup;
        #endregion


        #region Methods
        internal override SettingItem GetCopy()
        {
            return new SettingItemInstrumentLookup(this.Name, this.Value.ToString(), this.Group, this.SortIndex);

        }
        #endregion
    }
    [global::System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public sealed class SettingItemPassword:SettingItem
    {
        #region Constructors
        /// <summary>
        /// The value is held as a plain string, like the text box. GenerateSettingItem and GetCopy
        /// both call ToString on it, so it must not be null there.
        /// </summary>
        public SettingItemPassword(string name, string value = "", string group = "property.appearance", int sortIndex = 0)
            : base(name, value, group, sortIndex)
        {

        }
        #endregion

        #region Properties
        public override SettingType Type => SettingType.Password;
        #endregion


        #region Methods
        internal override SettingItem GetCopy()
        {
            return new SettingItemPassword(this.Name, this.Value.ToString(), this.Group, this.SortIndex);

        }
        #endregion
    }
}
