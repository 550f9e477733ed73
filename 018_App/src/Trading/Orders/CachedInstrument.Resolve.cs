namespace Trading.Orders
{
    public partial class CachedInstrument
    {
        /// <summary>The price precision of an order type without an instrument precision of its own (a manual order): two places.</summary>
        public static int DefaultPrecision = LevelTwo;

        /// <summary>The instrument an order is placed on: the instrument itself (the caches hold no other instrument behind it).</summary>
        public static IInstrument Resolve(IInstrument instrument)
        {
            return instrument;
        }

        /// <summary>An instrument's description read back from the text a saved layout keeps for it.</summary>
        public static LorbeVik.Cache.Instruments.InstrumentDescription FromString(string text)
        {
            return string.IsNullOrEmpty(text) ? null : LorbeVik.Cache.Instruments.InstrumentDescription.Deserialize(text);
        }
    }
}
