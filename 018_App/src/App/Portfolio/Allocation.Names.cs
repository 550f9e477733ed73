namespace App.Portfolio
{
    public sealed partial class Allocation
    {
        public void SetPercentage(double percentage) => Weight = percentage;

        public void SetInstrument(IInstrument instrument) => Instrument = instrument;

        public void SetTradableId(string tradableId) => TradableId = tradableId;

        public void SetRouteId(int? routeId) => RouteId = routeId;
    }
}
