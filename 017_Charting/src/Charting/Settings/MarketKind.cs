using Presentation;

    namespace Charting.Settings
    {
        /// <summary>
        /// How a scale maps values: linear.
        /// </summary>
        public enum MarketKind
        {
            linear = 0,
        }
    }
