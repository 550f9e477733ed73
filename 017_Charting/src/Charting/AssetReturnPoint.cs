namespace Charting
{
    /// <summary>The return of one asset at one date, as the asset returns renderer draws it (the asset picks the legend brush).</summary>
    public class AssetReturnPoint
    {
        public AssetReturnPoint(GAIB asset, double assetReturn)
        {
            Asset = asset;
            Return = assetReturn;
        }

        public GAIB Asset { get; }

        public double Return { get; }
    }
}
