/*
 * Base class for script-defined custom columns. At construction it sets the project type to
 * CustomColumn and records the custom-column button as the PlacedFrom value on ScriptCache.
 * Subclasses override Init, Complete, GetValue, FormatValue and OnClick, and every default is
 * empty or returns null. The two public fields choose how values are typed and sorted, and
 * FormatValue reads CustomSortType to pick its formatting path. The same file also defines an
 * attribute that carries an optional date range as tick counts.
 */
using System;

namespace Runtime.Script 
{
  [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
  internal abstract class NETColumn : NETSDK
  {
    public CustomColumnType CustomColumnType = CustomColumnType.Value;
    public CustomSortType CustomSortType = CustomSortType.Double;

    public abstract PanelType CurrentPanelType { get; }

    protected NETColumn()
    {
      SetProjectType(Runtime.Shared.ProjectType.CustomColumn);
      ScriptCache.PlacedFrom = global::Charting.ActiveTradeManager.PlacedFrom.CUSTOM_COLUMN_BTN_SCRIPT;
    }

    public virtual void Init() { }
    public virtual void Complete() { }

    public virtual object GetValue(Row row) { return null; }

    /// <summary>
    /// With the Double sort type the value must be a boxed double, since unboxing null or any other
    /// type throws, and the null check below only covers the other sort types.
    /// </summary>
    public virtual string FormatValue(object value, Row row) {
      if (CustomSortType == CustomSortType.Double) {
        double t_value = (double)value;
        // Values strictly between -1 and 1, zero excluded, get a fixed pattern of up to 17
        // decimals so they are never shown in exponent form. For example, 0.00001 prints as
        // "0.00001" instead of "1E-05", while 0 and 2.5 take the default ToString.
        if (t_value > 0 && t_value < 1 || (t_value < 0 && t_value > -1)) {
          return t_value.ToString("0.#################");
        }

        return t_value.ToString();
      }

      if(value == null) return "";
      
      return value.ToString();
    }

    public virtual void OnClick(Row row) { }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true, Inherited = true )]
  [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
  public class DateTimeItemAttribute : Attribute {
    public double? MaxDate { get; set; } = null;
    public double? MinDate { get; set; } = null;

    /// <summary>
    /// For a portable (future) date the range runs from construction time to DateTime.MaxValue, both held
    /// as tick counts in a double.
    /// </summary>
    public DateTimeItemAttribute(bool isPortable) {
      // When isPortable is false, both bounds stay null.
      if (isPortable) {
        double t_maxDate = DateTime.MaxValue.Ticks;
        MaxDate = t_maxDate;

        // DateTime.Now is read when the attribute object is constructed, which happens when it is
        // retrieved by reflection, not when the code is compiled.
        double t_minDate = DateTime.Now.Ticks;
        MinDate = t_minDate;
      }
    }
  }
}
