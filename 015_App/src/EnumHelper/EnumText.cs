using System;

namespace EnumHelper
{
    /// <summary>
    /// The localization key of an enum value: the text of its Description attribute (for example
    /// "panel.DividendsCalendar.DividendsTableItem.EXDate"), or the value's name where it has none.
    /// The callers pass the key to Localizer.GetString; the names are the ones they call it by.
    /// </summary>
    public static class EnumText
    {
        public static string GetTextKey<T>(T value) where T : Enum
        {
            return Core.Enums.EnumDescriptionExtensions.GetDescription(value);
        }

        public static string GetLocalizationKey<T>(T value) where T : Enum
        {
            return GetTextKey(value);
        }

        public static string GetText<T>(T value) where T : Enum
        {
            return GetTextKey(value);
        }

        public static string GetResourceKey<T>(T value) where T : Enum
        {
            return GetTextKey(value);
        }

        public static string GetDescription<T>(T value) where T : Enum
        {
            return GetTextKey(value);
        }
    }
}
