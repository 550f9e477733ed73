using Presentation;

    namespace Charting.Settings
    {
        /// <summary>
        /// Three market kinds, numbered 0 to 2.
        /// </summary>
        public enum MarketKind
        {
            Value0 = 0,
            Value1 = 1,
            Value2 = 2,
        }
    }
