namespace Connectivity
{
    /// <summary>A source of orders and positions that can say whether it is connected (live), so that its live events are worth following.</summary>
    internal interface IConnectable
    {
        bool IsConnected { get; }
    }
}
