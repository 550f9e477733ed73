namespace TradeApi.Trading
{
    /// <summary>
    /// The program's side of Position: the program's own position it describes.
    /// </summary>
    public sealed partial class Position
    {
        private readonly OrderTypes.Position2 position;
    }
}
