using System;
using System.ComponentModel;
using System.Linq;

namespace Charting3
{
    /// <summary>
    /// Компоненты для свойств Enum
    /// </summary>
    public static class EnumDescriptionHelper
    {
        /// <summary>
        /// Получение Description атрибута для Enum значения
        /// </summary>
        public static string GetDescription(Enum value)
        {
            // GetField takes the name from ToString(). A value with no single named field, such as
            // an undefined number or combined flags, makes GetField return null, and the call then
            // throws.
            var attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString())
                    .GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Any())
            {
                return attributes.First().Description;
            }

            // When there is no Description attribute, the enum's name is used as the label.
            return value.ToString();
        }

        /// <summary>
        /// Конвертация Description атрибута в Enum значения (занчения должны быть уникальны!)
        /// </summary>
        public static bool TryGetByDescription<T>(
            string description, out T term) where T : Enum
        {
            // The first match in declaration order wins, so duplicate descriptions make the later
            // values unreachable. A null description throws.
            foreach (T value in Enum.GetValues(typeof(T)).Cast<T>())
            {
                if (GetDescription(value).Equals(description, StringComparison.InvariantCultureIgnoreCase))
                {
                    term = value;
                    return true;
                }
            }

            // When nothing matches, the method returns false and term is set to the enum's zero
            // value.
            term = default(T);
            return false;
        }
    }
}
