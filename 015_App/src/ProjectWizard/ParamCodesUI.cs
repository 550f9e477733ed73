/*
 * Row adapters for the builder's editable tables, plus a description of a new script module. Each
 * row class wraps one value (a property name/value pair, an import entry, an optimization
 * parameter range, a constraint, or an optimization target) and exposes it cell by cell through
 * getValue and getColumnLabel. Column layouts and sort types are built once in static
 * constructors. SetOptimizerValue, SetConstraintValue and SetTargetValue write edited cells back
 * into the wrapped object. NewModuleInfo chooses a starting folder and a free name, Init infers
 * the project type from an existing file, and ValidateNewModule rejects reserved or already-used
 * names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Runtime.Shared;

using System.Linq;
using com.TalnoNor.Trading.controls.builder.cache;
using dd = System.Drawing;

namespace ProjectWizard
{
	using GroupedParameterRange = Optimization.ListParameter;
	using ParameterRange = Optimization.OptimizationParameter2;
	using OptimizedParameter = Bytecode.InputItem;
	using OptTarget = Optimization.OptTarget;
	public partial class PropertyItem : Accounts.TableItemBase, ITableItem2.ITableItem
	{
		/// <summary>
		/// Text id taken from instanceCounter when the row was built, so the first PropertyItem
		/// created gets "1", the next "2", and so on.
		/// </summary>
		public string ItemId
		{
			get
			{
				return itemId;
			}
		}
		/// <summary>
		/// Passes null settings to the base. It increments the shared counter before reading it, so
		/// after three constructions the fourth item's id is "4".
		/// </summary>
		public PropertyItem() : base(null)
		{
			instanceCounter++;
			itemId = instanceCounter.ToString();
		}
		public int ColumnCount()
		{
			return columns.Length;
		}
		public void addItemListener( AccountSelection.IItemListener listener )
		{
		}
		public void removeItemListener( AccountSelection.IItemListener listener )
		{
		}
		/// <summary>
		/// Column 0 gives the name and column 1 the value. Column 2 and any other index give an
		/// empty string. Any exception is logged and also turned into "", so the table always gets
		/// something to draw.
		/// </summary>
		public object getValue( int column )
		{
			try
			{
				switch ( column )
				{

					case 0:
						return propertyName;
					case 1:
						return propertyValue;
					case 2:
						return "";
					default:
						return "";
				}
			}
			catch ( System.Exception exception )
			{
				com.TalnoNor.Trading.util.Utils.LogException( exception );
				return "";
			}
		}
		/// <summary>
		/// A null cell gives an empty label, while o still receives the null value for the caller.
		/// </summary>
		public virtual string getColumnLabel( int column, out object o )
		{
			o = getValue(column);
			if ((Object)(o) == null)
			{
				return "";
			}
			return o.ToString();
		}
		/// <summary>
		/// Indexes the static columns array directly, so an index outside 0..2 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public AccountSelection.ColumnParams GetColumnParams( int i )
		{
			return columns[i];
		}
		/// <summary>
		/// The column titles here are localization keys passed through untranslated.
		/// ImportScriptItem, by contrast, translates its titles when its static constructor runs.
		/// </summary>
		static PropertyItem()
		{
			instanceCounter = 0;
			columns = new AccountSelection.ColumnParams[] { new AccountSelection.ColumnParams( "panel.builder.properties.Name", 80, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "panel.builder.properties.Value", 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "panel.builder.properties.View", 30, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true) };
		}
	}
	public partial class ImportScriptItem : Accounts.TableItemBase, ITableItem2.ITableItem, System.IDisposable
	{
		public string File
		{
			get
			{
				return file;
			}
			set
			{
				file = value;
			}
		}
		public string Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
		/// <summary>
		/// Stored as a plain object and shown in column 2 through ToString.
		/// </summary>
		public object Destination
		{
			get
			{
				return destination;
			}
			set
			{
				destination = value;
			}
		}
		public string ItemId
		{
			get
			{
				return itemId;
			}
		}
		/// <summary>
		/// Uses the same id scheme as PropertyItem: increment instanceCounter, then use its new
		/// value as the id.
		/// </summary>
		public ImportScriptItem( TradeHistory.SessionSettings sett ) : base( sett )
		{
			instanceCounter++;
			itemId = instanceCounter.ToString();
		}
		/// <summary>
		/// The name argument becomes the file column and the value argument becomes the
		/// destination.
		/// </summary>
		public ImportScriptItem( TradeHistory.SessionSettings sett, string name, object value, string type ) : base( sett )
		{
			instanceCounter++;
			itemId = instanceCounter.ToString();
			file = name;
			destination = value;
			this.type = type;
		}
		public void Dispose()
		{
		}
		public int ColumnCount()
		{
			return columns.Length;
		}
		public void addItemListener( AccountSelection.IItemListener listener )
		{
		}
		public void removeItemListener( AccountSelection.IItemListener listener )
		{
		}
		/// <summary>
		/// Column 3 always shows the translated "Remove" text rather than data from the item. A
		/// null destination shows as "", and exceptions are logged and become "".
		/// </summary>
		public object getValue( int column )
		{
			try
			{
				switch ( column )
				{

					case 0:
						return File;
					case 1:
						return Type;
					case 2:
						if ((Object)(destination) != null)
						{
							return destination.ToString();
						}
						return "";

					case 3:
						return Charting.Localization2.Translate( "ImportScriptScreen.Remove" );

					default:
						return "";
				}
			}
			catch ( System.Exception exception )
			{
				com.TalnoNor.Trading.util.Utils.LogException( exception );
				return "";
			}
		}
		public virtual string getColumnLabel( int column, out object o )
		{
			o = getValue(column);
			if ((Object)(o) == null)
			{
				return "";
			}
			return o.ToString();
		}
		public AccountSelection.ColumnParams GetColumnParams( int i )
		{
			return columns[i];
		}
		/// <summary>
		/// Indexes past the four entries in dataTypes fall back to typeDouble, so column 5 would
		/// sort as a number even though the four real columns sort as strings.
		/// </summary>
		public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType( int columnIndex )
		{
			if ( columnIndex < dataTypes.Length )
			{
				return dataTypes[columnIndex];
			}
			return com.TalnoNor.Trading.util.QuickTableComparingType.typeDouble;
		}
		/// <summary>
		/// Titles are translated once, when the type is first used, so they keep the language that
		/// was active at that moment.
		/// </summary>
		static ImportScriptItem()
		{
			instanceCounter = 0;
			dataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[] { com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeString };
			columns = new AccountSelection.ColumnParams[] { new AccountSelection.ColumnParams( Charting.Localization2.Translate( "ImportScriptScreen.File" ), 40, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( Charting.Localization2.Translate( "ImportScriptScreen.Type" ), 40, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( Charting.Localization2.Translate( "ImportScriptScreen.Destination" ), 70, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( Charting.Localization2.Translate( "ImportScriptScreen.Remove" ), 15, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true) };
		}
	}
	partial class OptimizerItem : Accounts.TableItemBase, ITableItem2.ITableItem
	{
		/// <summary>
		/// Same instance that SetOptimizerValue edits, so changes made through the table are
		/// visible here straight away.
		/// </summary>
		internal ParameterRange Parameter
		{
			get
			{
				return parameterRange;
			}
		}
		/// <summary>
		/// New rows start enabled. The parameterless form leaves parameterRange null, so ItemId and
		/// getValue need the two-argument constructor.
		/// </summary>
		internal OptimizerItem() : base( Charting.AppContext.Instance.GetSettings() )
		{
			enabled = true;
		}
		/// <summary>
		/// Copies the enabled state and decimal places from the descriptor, then clamps its bounds
		/// before storing them in the range. For example, Min = -2147483648 becomes 0 and Min =
		/// -5e9 becomes -1e9, while Max = 2147483647 becomes 100 and Max = 3e9 becomes 1e9. A null
		/// descriptor leaves the range exactly as passed in.
		/// </summary>
		internal OptimizerItem( ParameterRange parameter, OptimizedParameter descr ) : this()
		{
			parameterRange = parameter;
			if ( (Object)(descr) != null )
			{
				descriptor = descr;
				enabled = descriptor.IsEnabled;
				parameterRange.Precision = descriptor.DecimalPlaces;
				double value = descriptor.Min;
				if ( value == -2147483648.0 )
				{
					value = 0.0;
				}
				else if ( value < -1000000000.0 )
				{
					value = -1000000000.0;
				}
				parameterRange.Min = value;
				double num = descriptor.Max;
				if ( num == 2147483647.0 )
				{
					num = 100.0;
				}
				else if ( num > 1000000000.0 )
				{
					num = 1000000000.0;
				}
				parameterRange.Max = num;
				// Boolean parameters are marked non-numeric with precision 0. Every other type
				// takes its precision from DecimalPlaces and is marked numeric.
				if ( descr.DataType == Runtime.Shared.ScriptDataTypes.Boolean )
				{
					parameterRange.Precision = 0;
					parameterRange.IsNumeric = false;
					return;
				}
				parameterRange.Precision = descr.DecimalPlaces;
				parameterRange.IsNumeric = true;
			}
		}
		/// <summary>
		/// No bounds check: columnIndex must be 0..4 to match the five entries in dataTypes.
		/// </summary>
		public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType( int columnIndex )
		{
			return dataTypes[columnIndex];
		}
		internal bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}
		/// <summary>
		/// The id comes from the range's Id, so it is stable across rebuilt rows for the same
		/// parameter.
		/// </summary>
		public string ItemId
		{
			get
			{
				return parameterRange.Id.ToString();
			}
		}
		public int ColumnCount()
		{
			return columns.Length;
		}
		public void addItemListener( AccountSelection.IItemListener listener )
		{
		}
		public void removeItemListener( AccountSelection.IItemListener listener )
		{
		}
		/// <summary>
		/// For list-type parameters, the min, max and precision cells are left blank. Double bounds
		/// show up to six decimals, e.g. 0.1234567 gives "0.123457" and 2.0 gives "2". Precision is
		/// an int, so it falls through to ToString.
		/// </summary>
		public string getColumnLabel( int column, out object value )
		{
			value = getValue(column);
			if ( parameterRange is GroupedParameterRange && (column == 2 || column == 3 || column == 4) )
			{
				return string.Empty;
			}
			if ( (column == 2 || column == 3 || column == 4) && value is double )
			{
				return string.Format( "{0:0.######}", value );
			}
			return value.ToString();
		}
		/// <summary>
		/// Returns typed boxes: a bool for column 0, a string name for column 1, doubles for
		/// columns 2 and 3, an int for column 4, and null for any other column.
		/// </summary>
		public object getValue( int column )
		{
			switch ( column )
			{

				case 0:
					return enabled;
				case 1:
					return parameterRange.Name;
				case 2:
					return parameterRange.Min;
				case 3:
					return parameterRange.Max;
				case 4:
					return parameterRange.Precision;
				default:
					return null;
			}
		}
		public AccountSelection.ColumnParams GetColumnParams( int i )
		{
			return columns[i];
		}
		/// <summary>
		/// value must be boxed as the exact type the column holds: bool for 0, double for 2 and 3,
		/// int for 4. Unboxing a boxed int as a double throws InvalidCastException. Column 1 and
		/// unknown columns are ignored. The enabled flag and the precision are mirrored into the
		/// descriptor when there is one, but min and max change only on the range.
		/// </summary>
		internal void SetOptimizerValue( int column, object value )
		{
			if ( column == 0 )
			{
				enabled = (bool)value;
				if ( (Object)(descriptor) != null )
				{
					descriptor.IsEnabled = enabled;
					return;
				}
				return;
			}
			else
			{
				if ( column == 2 )
				{
					parameterRange.Min = (double)value;
					return;
				}
				if ( column == 3 )
				{
					parameterRange.Max = (double)value;
					return;
				}
				if ( column == 4 )
				{
					parameterRange.Precision = (int)value;
					if ( (Object)(descriptor) != null )
					{
						descriptor.DecimalPlaces = parameterRange.Precision;
					}
				}
				return;
			}
		}
		/// <summary>
		/// Five columns, with min, max and precision right-aligned. The checkbox column sorts as a
		/// string even though its value is a bool.
		/// </summary>
		static OptimizerItem()
		{
			dataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[] { com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeDouble, com.TalnoNor.Trading.util.QuickTableComparingType.typeDouble, com.TalnoNor.Trading.util.QuickTableComparingType.typeInt };
			columns = new AccountSelection.ColumnParams[] { new AccountSelection.ColumnParams( "optimizer.use", 20, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "optimizer.name", 50, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "optimizer.min", 40, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "optimizer.max", 40, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "optimizer.prec", 30, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true) };
		}
	}
	partial class ConstraintItem : Accounts.TableItemBase, ITableItem2.ITableItem
	{
		/// <summary>
		/// Column 2 edits replace this object instead of changing it, so callers should read it
		/// again after an edit rather than keep an old reference.
		/// </summary>
		internal com.TalnoNor.Trading.controls.builder.cache.ValueConstration Constraint
		{
			get
			{
				return constraint;
			}
		}
		/// <summary>
		/// Static list shared by every ConstraintItem. Its order must follow the numeric values of
		/// the Target enum, because SetConstraintValue casts a list index straight to Target.
		/// </summary>
		public static List<string> TargetNames
		{
			get
			{
				return targetNames;
			}
			set
			{
				targetNames = value;
			}
		}
		/// <summary>
		/// Per-item list of names that column 2 accepts as a reference to another variable instead
		/// of a number.
		/// </summary>
		public List<string> ExtraNames
		{
			get
			{
				return extraNames;
			}
			set
			{
				extraNames = value;
			}
		}
		/// <summary>
		/// compareModes holds the same three operator strings that getValue emits for column 1, so
		/// a displayed operator can be written back unchanged.
		/// </summary>
		static ConstraintItem()
		{
			dataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[] { com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeString };
			columns = new AccountSelection.ColumnParams[] { new AccountSelection.ColumnParams( "optimizer.right", 35, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "optimizer.command", 25, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "optimizer.left", 25, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "optimizer.del", 15, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true) };
			compareModes = new Dictionary<string, com.TalnoNor.Trading.controls.builder.cache.CompareMode>();
			compareModes[">="] = com.TalnoNor.Trading.controls.builder.cache.CompareMode.MoreOrEqual;
			compareModes["<="] = com.TalnoNor.Trading.controls.builder.cache.CompareMode.LessOrEqual;
			compareModes["=="] = com.TalnoNor.Trading.controls.builder.cache.CompareMode.Equal;
		}
		public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType( int columnIndex )
		{
			return dataTypes[columnIndex];
		}
		/// <summary>
		/// A new row starts as the constraint ProfitFactor &gt;= 1.0, with no extra names.
		/// </summary>
		internal ConstraintItem() : base( Charting.AppContext.Instance.GetSettings() )
		{
			constraint = new com.TalnoNor.Trading.controls.builder.cache.ValueConstration( com.TalnoNor.Trading.controls.builder.cache.Target.ProfitFactor, com.TalnoNor.Trading.controls.builder.cache.CompareMode.MoreOrEqual, 1.0 );
			extraNames = new List<string>();
		}
		/// <summary>
		/// Replaces the default constraint with the given one. extraNames still starts empty.
		/// </summary>
		internal ConstraintItem( com.TalnoNor.Trading.controls.builder.cache.ValueConstration constration ) : this()
		{
			constraint = constration;
		}
		/// <summary>
		/// Column 0 looks the text up in TargetNames, so a name at index 2 becomes (Target)2;
		/// unknown names are ignored. Column 1 must be "&gt;=", "&lt;=" or "==", or the dictionary
		/// lookup throws KeyNotFoundException. Column 2 either parses a number or matches an extra
		/// name; otherwise nothing changes.
		/// </summary>
		internal void SetConstraintValue( int column, object value )
		{
			// A null edit is treated as empty text, which matches no target and no number.
			string str = (value != null) ? value.ToString() : "";
			if ( column == 0 )
			{
				if ( TargetNames.Contains( str ) )
				{
					constraint.Parameter = (com.TalnoNor.Trading.controls.builder.cache.Target)TargetNames.IndexOf( str );
					return;
				}
			}
			else
			{
				if ( column == 1 )
				{
					constraint.Compare = compareModes[str];
					return;
				}
				if ( column == 2 )
				{
					double num;
					// double.TryParse uses the current culture, so the accepted decimal separator
					// depends on the user's settings.
					if ( double.TryParse( str, out num ) )
					{
						// A fresh constraint keeps the target and operator, and the copied Name
						// keeps its label.
						com.TalnoNor.Trading.controls.builder.cache.ValueConstration valueConstration = new com.TalnoNor.Trading.controls.builder.cache.ValueConstration( constraint.Parameter, constraint.Compare, num );
						valueConstration.Name = constraint.Name;
						constraint = valueConstration;
						return;
					}
					if ( extraNames.Contains( str ) )
					{
						// Text that is not a number but is a known extra name turns the right-hand
						// side into a variable reference.
						Optimization.VariableConstration referenceConstraint = new Optimization.VariableConstration( constraint.Parameter, constraint.Compare, str );
						referenceConstraint.Name = constraint.Name;
						constraint = referenceConstraint;
						return;
					}
				}
			}
		}
		/// <summary>
		/// Comes from GetHashCode rather than from the constraint's content.
		/// </summary>
		public string ItemId
		{
			get
			{
				return GetHashCode().ToString();
			}
		}
		public int ColumnCount()
		{
			return columns.Length;
		}
		public void addItemListener( AccountSelection.IItemListener listener )
		{
		}
		public void removeItemListener( AccountSelection.IItemListener listener )
		{
		}
		/// <summary>
		/// Column 0 is localized through the key "enum.Target." plus the enum name, e.g.
		/// "enum.Target.ProfitFactor". Other columns use their value's ToString.
		/// </summary>
		public string getColumnLabel( int column, out object value )
		{
			value = getValue(column);
			if ( column == 0 )
			{
				return Charting.Localization2.Translate( "enum.Target." + value.ToString() );
			}
			return value.ToString();
		}
		/// <summary>
		/// A missing constraint makes every cell "". Column 2 returns the constraint's Value, and
		/// the delete column 3 returns "".
		/// </summary>
		public object getValue( int column )
		{
			if ( constraint == null )
			{
				return "";
			}
			if ( column == 0 )
			{
				return constraint.Parameter.ToString();
			}
			if ( column == 1 )
			{
				CompareMode compare = constraint.Compare;
				switch ( compare )
				{
					case com.TalnoNor.Trading.controls.builder.cache.CompareMode.Equal:
						return "==";
					case com.TalnoNor.Trading.controls.builder.cache.CompareMode.MoreOrEqual:
						return ">=";
					case com.TalnoNor.Trading.controls.builder.cache.CompareMode.LessOrEqual:
						return "<=";
					default:
						return "";
				}
			}
			if ( column == 2 )
			{
				return constraint.Value;
			}
			return "";
		}
		public AccountSelection.ColumnParams GetColumnParams( int i )
		{
			return columns[i];
		}
	}
	partial class TargetRow : Accounts.TableItemBase, ITableItem2.ITableItem
	{
		internal OptTarget Target
		{
			get
			{
				return target;
			}
		}
		/// <summary>
		/// Leaves target at its default. The wrapped value is supplied through the other
		/// constructor.
		/// </summary>
		internal TargetRow() : base( Charting.AppContext.Instance.GetSettings() )
		{
		}
		internal TargetRow( OptTarget value ) : this()
		{
			target = value;
		}
		public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType( int columnIndex )
		{
			return dataTypes[columnIndex];
		}
		public string ItemId
		{
			get
			{
				return GetHashCode().ToString();
			}
		}
		public int ColumnCount()
		{
			return columns.Length;
		}
		public void addItemListener( AccountSelection.IItemListener listener )
		{
		}
		public void removeItemListener( AccountSelection.IItemListener listener )
		{
		}
		/// <summary>
		/// Column 0 gives the bool value with the label "used" or "unused". Column 1 gives the raw
		/// enum name as the value and a localized label. Column 2 gives the position. Any other
		/// index throws NotSupportedException.
		/// </summary>
		public string getColumnLabel( int column, out object value )
		{
			switch ( column )
			{
				case 0:
					{
						value = target.show;
						if ( target.show )
						{
							return "used";
						}
						return "unused";
					}

				case 1:
					value = target.target.ToString();
					return GetTargetName();

				case 2:
					value = target.position;
					return target.position.ToString();
			}
			value = null;
			throw new NotSupportedException( string.Format( "TargetItem::getColumnLabel invalid index : {0}", column ) );
		}
		/// <summary>
		/// Column 1 returns the localized name, unlike getColumnLabel, whose value is the raw enum
		/// name. Unknown columns throw.
		/// </summary>
		public object getValue( int column )
		{
			switch ( column )
			{
				case 0:
					return target.show;
				case 1:
					return GetTargetName();
				case 2:
					return target.position;
			}
			throw new NotSupportedException( string.Format( "TargetItem::SetValue invalid index : {0}", column ) );
		}
		public AccountSelection.ColumnParams GetColumnParams( int i )
		{
			return columns[i];
		}
		/// <summary>
		/// Only columns 0 (a boxed bool) and 2 (a boxed int) are writable. The name column 1 throws
		/// NotSupportedException like any other index.
		/// </summary>
		internal void SetTargetValue( int index, object value )
		{
			switch ( index )
			{
				case 0:
					target.show = (bool)value;
					return;
				case 2:
					target.position = (int)value;
					return;
			}
			throw new NotSupportedException( string.Format( "TargetItem::SetValue invalid index : {0}.", index ) );
		}
		/// <summary>
		/// Uses the raw enum name when the localizer has no "enum.Target." entry for it.
		/// </summary>
		private string GetTargetName()
		{
			if ( Localization.Localizer.HasKey( "enum.Target." + target.target.ToString() ) )
			{
				return Charting.Localization2.Translate( "enum.Target." + target.target.ToString() );
			}
			return target.target.ToString();
		}
		/// <summary>
		/// The weight column is right-aligned and sorts as an int, matching the position value.
		/// </summary>
		static TargetRow()
		{
			dataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[] { com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeString, com.TalnoNor.Trading.util.QuickTableComparingType.typeInt };
			columns = new AccountSelection.ColumnParams[] { new AccountSelection.ColumnParams( "TargetItem.Use", 10, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "TargetItem.Target Name", 40, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true), new AccountSelection.ColumnParams( "TargetItem.Weight", 20, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true) };
		}
	}
	public partial class NewModuleInfo : global::App.Scripting.IModuleLoader, global::App.Scripting.IModuleInfo
	{
		public Runtime.Script.PanelType PanelType
		{
			get
			{
				return Runtime.Script.PanelType.NotSpecified;
			}
		}
		public Runtime.Script.CustomColumnType CustomColumnType
		{
			get
			{
				return Runtime.Script.CustomColumnType.None;
			}
		}
		public Runtime.Script.CustomSortType CustomSortType
		{
			get
			{
				return Runtime.Script.CustomSortType.None;
			}
		}
		public string AllItemsDescription
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// Starts as a Strategy with an unknown language. The folder is LastFolder if that folder
		/// exists, otherwise PATH_MY_SCRIPTS when a BuilderManager exists, otherwise "". directory
		/// must be set before GenerateUniqueName(this), because that method reads it back through
		/// FileName. With no folder, the name stays "".
		/// </summary>
		public NewModuleInfo( global::App.Scripting.Solution solution )
		{
			language = Runtime.Shared.ProgramLanguage.Unknown;
			moduleType = Runtime.Shared.ProjectType.Strategy;
			string text = "";
			if ( Builder.BuilderManager.Instance != null )
			{
				text = Builder.BuilderManager.Instance.BuilderSettings.LastFolder;
			}
			directory = ( Directory.Exists( text ) ? text : ( ( Builder.BuilderManager.Instance != null ) ? Builder.BuilderManager.Instance.BuilderSettings.PATH_MY_SCRIPTS : "" ) );
			if ( !string.IsNullOrEmpty( directory ) )
			{
				name = GenerateUniqueName( this );
				return;
			}
			name = "";
		}
		internal bool IsLoaded
		{
			get
			{
				return isLoaded;
			}
			set
			{
				isLoaded = value;
			}
		}
		/// <summary>
		/// Reads the whole file and lowercases it. It checks for the markers indicatorbuilder,
		/// strategybuilder and customcolumn in that order, and the first match wins. With no match,
		/// the previous type is kept. Unlike the constructor, this needs BuilderManager.Instance to
		/// be non-null. Read errors propagate; otherwise the method returns true.
		/// </summary>
		public bool Init( string fileName )
		{
			StreamReader streamReader = null;
			string text = "";
			bool result;
			try
			{
				streamReader = new StreamReader( fileName );
				text = streamReader.ReadToEnd();
			}
			finally
			{
				if ( streamReader != null )
				{
					streamReader.Close();
				}
			}
			// Lowercasing lets "IndicatorBuilder" in the source match the lowercase markers below.
			text = text.ToLower();
			if ( text.Contains( "indicatorbuilder" ) )
			{
				moduleType = Runtime.Shared.ProjectType.Indicator;
			}
			else if ( text.Contains( "strategybuilder" ) )
			{
				moduleType = Runtime.Shared.ProjectType.Strategy;
			}
			else if ( text.Contains( "customcolumn" ) )
			{
				moduleType = Runtime.Shared.ProjectType.CustomColumn;
			}
			outputDirectory = Builder.BuilderManager.Instance.BuilderSettings.GetOutputDirectory( moduleType );
			language = Runtime.Shared.ProgramLanguage.Unknown;
			// Name and folder come from the file path itself, so a file inside Scripts named
			// Code_3.cs gives the name Code_3 and the folder Scripts.
			name = Path.GetFileNameWithoutExtension( fileName );
			directory = Path.GetDirectoryName( fileName );
			result = true;
			return result;
		}
		/// <summary>
		/// FileName holds the folder, so the path is folder + "\" + name + the first extension
		/// registered for the module's language. The language definition must list at least one
		/// extension.
		/// </summary>
		private static string GetModuleFilePath( global::App.Scripting.IModuleInfo information )
		{
			LanguageConfig.LanguageDefinition languageInfo = LanguageConfig.LanguageRegistry.Instance.FindByLanguage( information.ModuleLanguage );
			return information.FileName + "\\" + information.Name + ( languageInfo.FileExtensions )[ 0 ];
		}
		/// <summary>
		/// A name is reserved only when paired with its own type: an Indicator called
		/// "IndicatorBuilder", a Strategy called "StrategyBuilder", or a CustomColumn called
		/// "CustomColumn". For example, an Indicator named "StrategyBuilder" passes this check. A
		/// name that passes is then rejected if its file already exists. Each rejection shows an
		/// error dialog before returning false.
		/// </summary>
		public static bool ValidateNewModule( global::App.Scripting.IModuleInfo information )
		{
			LanguageConfig.LanguageDefinition languageInfo = LanguageConfig.LanguageRegistry.Instance.FindByLanguage( information.ModuleLanguage );
			string text = GetModuleFilePath( information );
			if ( ( information.ModuleType != Runtime.Shared.ProjectType.Indicator || !( information.Name == "IndicatorBuilder" ) ) && ( information.ModuleType != Runtime.Shared.ProjectType.Strategy || !( information.Name == "StrategyBuilder" ) ) && ( information.ModuleType != Runtime.Shared.ProjectType.CustomColumn || !( information.Name == "CustomColumn" ) ) )
			{
				if ( File.Exists( text ) )
				{
					OrderEntry2.AdvancedMessageBox.ShowErrorDialog( "File with the same name already exists.", global::Charting.ActiveTradeManager.GetProductName() );
					return false;
				}
				return true;
			}
			else
			{
				OrderEntry2.AdvancedMessageBox.ShowErrorDialog( "This name is reserved by the system.", global::Charting.ActiveTradeManager.GetProductName() );
				return false;
			}
		}
		/// <summary>
		/// Trimming the '1' leaves the prefix "Code_". The counter rises from 1 until no file
		/// anywhere under the folder matches prefix + number + ".*". If Code_1.cs and a Code_2.txt
		/// in a subfolder exist, the result is "Code_3". A missing folder gives "Code_0", and a
		/// SystemException during the search gives "Code_1".
		/// </summary>
		public static string GenerateUniqueName( global::App.Scripting.IModuleInfo information )
		{
			string text = "Code_1".TrimEnd( new char[]
			{
				'1'
			} );
			int num = 0;
			DirectoryInfo directoryInfo = new DirectoryInfo( information.FileName );
			if ( directoryInfo.Exists )
			{
				try
				{
					do
					{
						num++;
					}
					while ( directoryInfo.GetFiles( text + num.ToString() + ".*", SearchOption.AllDirectories ).Length != 0 );
				}
				catch ( SystemException )
				{
					num = 1;
				}
			}
			return text + num.ToString();
		}
		string global::App.Scripting.IModuleInfo.Name
		{
			get
			{
				return name;
			}
		}
		/// <summary>
		/// Returns the folder, not a full file path. GetModuleFilePath and GenerateUniqueName rely
		/// on this.
		/// </summary>
		public string FileName
		{
			get
			{
				return directory;
			}
		}
		public Runtime.Shared.ProgramLanguage ModuleLanguage
		{
			get
			{
				return language;
			}
		}
		public Runtime.Shared.ProjectType ModuleType
		{
			get
			{
				return moduleType;
			}
		}
		/// <summary>
		/// Reports the language name, not the project type.
		/// </summary>
		public string ModuleTypeName
		{
			get
			{
				return language.ToString();
			}
		}
		public string Comments
		{
			get
			{
				return "";
			}
		}
		public string Version
		{
			get
			{
				return "1.0";
			}
		}
		public string Author
		{
			get
			{
				return "";
			}
		}
		public string Company
		{
			get
			{
				return "";
			}
		}
		public string Copyright
		{
			get
			{
				return "";
			}
		}
		/// <summary>
		/// Reads the server time on every get, so two reads can differ.
		/// </summary>
		public DateTime DateOfCreation
		{
			get
			{
				return com.TalnoNor.Trading.util.Utils.ServerTime;
			}
		}
		/// <summary>
		/// Zero ticks, the smallest DateTime value.
		/// </summary>
		public DateTime ExpirationDate
		{
			get
			{
				return new DateTime( 0L );
			}
		}
		public string Password
		{
			get
			{
				return "";
			}
		}
		public string OutputDirectory
		{
			get
			{
				return outputDirectory;
			}
		}
		/// <summary>
		/// The getter always reports All, and assignments are discarded.
		/// </summary>
		public Runtime.Shared.ProgramLanguage ExanLanguage
		{
			get
			{
				return Runtime.Shared.ProgramLanguage.All;
			}
			set
			{
			}
		}
	}
}
