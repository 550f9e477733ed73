namespace Charting
{
    /// <summary>The return of one asset at one date, as the asset returns renderer draws it (the asset picks the legend brush).</summary>
    public class AssetReturnPoint
    {
        public AssetReturnPoint(Trading.Orders.IInstrument asset, double assetReturn)
        {
            Asset = asset;
            Return = assetReturn;
        }

        public Trading.Orders.IInstrument Asset { get; }

        public double Return { get; }
    }
}
