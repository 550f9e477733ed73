using System;

namespace AccountImport
{
    /// <summary>
    /// The display text of an enum value as the import columns take it: its Description attribute, or its
    /// name where it has none (Core.Enums.EnumDescriptionExtensions.GetDescription).
    /// </summary>
    internal static class EnumTextExtensions
    {
        public static string ToDescription(this Enum value)
        {
            return Core.Enums.EnumDescriptionExtensions.GetDescription(value);
        }
    }
}
