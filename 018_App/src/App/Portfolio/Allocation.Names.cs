namespace App.Portfolio
{
    public sealed partial class Allocation
    {
        /// <summary>The target weight (= Weight).</summary>
        public double GetWeight()
        {
            return Weight;
        }

        /// <summary>The target weight in percent, as the model's allocation rows show it (= Weight, already a percent).</summary>
        public double GetPercentage() => Weight;

        public void SetPercentage(double percentage) => Weight = percentage;

        public IInstrument GetInstrument() => Instrument;

        /// <summary>The allocation charts' name of the instrument (= Instrument).</summary>
        public IInstrument GetData() => Instrument;

        public void SetInstrument(IInstrument instrument) => Instrument = instrument;

        public string GetTradableId() => TradableId;

        public void SetTradableId(string tradableId) => TradableId = tradableId;

        public int? GetRouteId() => RouteId;

        public void SetRouteId(int? routeId) => RouteId = routeId;
    }
}
