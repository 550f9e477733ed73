using System;
using System.Collections;
using System.Collections.Generic;
using Runtime.Shared;

namespace Optimization
{
    /// <summary>
    /// A script's inputs as the items of the builder's settings grid and back: each input is one item, named by the
    /// input's name (as the script's own properties name it and its callBack reads it), with the grid's editor of the
    /// input's type (0 whole number, 1 number, 2 colour, 3 text, 4 check box, 5 date and time, 8 time of day as a
    /// double of ticks, 27 a list of the input's choice names, 55 an instrument by its description).
    /// BackTestSettings.ApplyProperties reads them back.
    /// </summary>
    internal static class PropertyHelper
    {
        /// <summary>The name of the grid item that holds the input.</summary>
        internal static string GetInputPrefix(Bytecode.InputItem input)
        {
            return input.Address;
        }

        /// <summary>One grid item per input, in the inputs' order.</summary>
        internal static ArrayList ToPropertyList(List<Bytecode.InputItem> inputs)
        {
            var list = new ArrayList();
            if (inputs == null)
                return list;
            foreach (Bytecode.InputItem input in inputs)
            {
                string name = GetInputPrefix(input);
                object value = input.Value;
                ChartStyles.PropertyItem item;
                ArrayList names = input.ChoiceKeys;
                ArrayList values = input.ChoiceValues;
                if (names != null && names.Count > 0)
                {
                    // A list input shows the name of its current value (the first name when the value is not listed).
                    int index = values != null ? values.IndexOf(value) : -1;
                    object shown = index >= 0 && index < names.Count ? names[index] : names[0];
                    item = new ChartStyles.PropertyItem(name, shown, 27, "property.Inputs", names.ToArray());
                }
                else
                {
                    switch (input.DataType)
                    {
                        case ScriptDataTypes.Int:
                            item = input.Max > input.Min
                                ? new ChartStyles.PropertyItem(name, Convert.ToInt32(value), 0, "property.Inputs", new object[] { (int)input.Min, (int)input.Max })
                                : new ChartStyles.PropertyItem(name, Convert.ToInt32(value), 0, "property.Inputs");
                            break;
                        case ScriptDataTypes.Double:
                            item = input.Max > input.Min
                                ? new ChartStyles.PropertyItem(name, Convert.ToDouble(value), 1, "property.Inputs", new object[] { input.Min, input.Max })
                                : new ChartStyles.PropertyItem(name, Convert.ToDouble(value), 1, "property.Inputs");
                            break;
                        case ScriptDataTypes.Boolean:
                            item = new ChartStyles.PropertyItem(name, value, 4, "property.Inputs");
                            break;
                        case ScriptDataTypes.Color:
                            item = new ChartStyles.PropertyItem(name, value, 2, "property.Inputs");
                            break;
                        case ScriptDataTypes.DateTime:
                            item = new ChartStyles.PropertyItem(name, value, 5, "property.Inputs");
                            break;
                        case ScriptDataTypes.TimeSpan:
                            item = new ChartStyles.PropertyItem(name, value is TimeSpan ? (double)((TimeSpan)value).Ticks : value, 8, "property.Inputs");
                            break;
                        case ScriptDataTypes.ScriptInstrument:
                            item = new ChartStyles.PropertyItem(name, value is Trading.Orders.IInstrument ? ((Trading.Orders.IInstrument)value).InstrumentDescription : value, 55, "property.Inputs");
                            break;
                        default:
                            item = new ChartStyles.PropertyItem(name, value == null ? string.Empty : value.ToString(), 3, "property.Inputs");
                            break;
                    }
                }
                item.Caption = input.GetDisplayName();
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// The value an input takes from a grid item of the given editor type: a time item's double of ticks becomes a
        /// TimeSpan, a whole-number item an int; an instrument (55) and the others are taken as they are.
        /// </summary>
        internal static object GetValueByType(int dataType, object value)
        {
            switch (dataType)
            {
                case 8:
                    return value is double ? new TimeSpan((long)(double)value) : value;
                case 0:
                    return value is double ? (object)(int)(double)value : value;
                default:
                    return value;
            }
        }
    }
}
