using System;

namespace App.Panels
{
    /// <summary>
    /// Enum values from the codes the trading central reports carry them by: a member matches when
    /// its description (the code, as Core.Enums.EnumDescriptionExtensions gives it; the name when it
    /// has none) equals the text.
    /// </summary>
    public static class EnumParser
    {
        /// <summary>
        /// Sets value to the member the text names and returns true; returns false and leaves value
        /// as it was when no member matches.
        /// </summary>
        public static bool TryParse<T>(string text, ref T value) where T : Enum
        {
            if (text == null)
                return false;
            foreach (T member in Enum.GetValues(typeof(T)))
            {
                if (Core.Enums.EnumDescriptionExtensions.GetDescription(member) == text)
                {
                    value = member;
                    return true;
                }
            }
            return false;
        }
    }
}
