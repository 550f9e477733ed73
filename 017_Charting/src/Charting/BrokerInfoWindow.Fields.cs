namespace Charting
{
    public partial class BrokerInfoWindow
    {
        // The broker selection the box shows (Data).
        private TimeIntervalUtils.__n1669c9fe2c168cbe9a72ca14 biv;
    }
}
