namespace App.Panels
{
    /// <summary>A panel that holds the client connection it works over (the chart panel); a marker, no member is asked of it.</summary>
    internal interface IClientConnectionManagerHolder
    {
    }
}
