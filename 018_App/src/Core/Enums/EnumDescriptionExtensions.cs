/*
 * Turns an enum value into display text by reading the DescriptionAttribute on its named member
 * through reflection, and falls back to the value's own name when no such attribute exists.
 */
using System;

namespace Core.Enums
{
    public static class EnumDescriptionExtensions
    {
        public static string GetDescription<T>(T enumerationValue) where T : System.Enum
        {
            Type type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            // ToString gives the member name, so a combined flags value such as "A, B" matches no
            // member and falls through to the name fallback.
            var memberInfo = type.GetMember(enumerationValue.ToString());
            if (memberInfo != null && memberInfo.Length > 0)
            {
                var attrs = memberInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    //pull out the description value
                    return ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
                }
            }
            //if we have no description attribute, just return the ToString of the enum
            return enumerationValue.ToString();
        }
    }
}
