namespace App.Runtime
{
    /// <summary>Методы расширения для флагов ресурсов</summary>
    internal static class FilterExtensions
    {
        /// <summary>Установлен ли флаг 1</summary>
        public static bool HasFlagOne(this ResourceFlags filter)
        {
            // Each method tests one bit of the ResourceFlags value, whatever other bits are set.
            return ((((int)filter) & 1) == 1);
        }

        /// <summary>Установлен ли флаг 2</summary>
        public static bool HasFlagTwo(this ResourceFlags filter)
        {
            return ((((int)filter) & 2) == 2);
        }

        /// <summary>Установлен ли флаг 8</summary>
        public static bool HasFlagEight(this ResourceFlags filter)
        {
            return ((((int)filter) & 8) == 8);
        }

        /// <summary>Установлен ли флаг 4</summary>
        public static bool HasFlagFour(this ResourceFlags filter)
        {
            return ((((int)filter) & 4) == 4);
        }
    }
}
