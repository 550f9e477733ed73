using System;
using System.Collections.Generic;
using System.Reflection;
using com.TalnoNor.Trading.util;

namespace App.Tables
{
    /// <summary>
    /// The names the depth grid calls on the shared helpers it uses: its painting host, the export sheet,
    /// the number parser, the column descriptors of its column enum, two of its columns' names and the quick-trading switch.
    /// </summary>
    public static class DepthGridNames
    {
        extension(Core2.ChartPanelHost host)
        {

        }

        extension(Utilities.NumberParser)
        {
            /// <summary>A number written with either decimal separator; false (value unchanged) when the text holds none.</summary>
            public static bool TryParseDouble(string text, ref double value)
            {
                if (string.IsNullOrEmpty(text))
                    return false;
                return Utilities.NumberParser.TryParseLocalized(text.Replace(',', '.'), '.', ref value);
            }
        }

        extension(EnumHelper.EnumText)
        {
            /// <summary>The descriptor attribute set on an enum value (null when it has none).</summary>
            public static TDescriptor GetDescriptor<TEnum, TDescriptor>(TEnum value) where TEnum : Enum where TDescriptor : Attribute
            {
                FieldInfo field = typeof(TEnum).GetField(value.ToString());
                return field?.GetCustomAttribute<TDescriptor>();
            }
        }

        extension(LevelItemColumn)
        {

        }
    }
}
