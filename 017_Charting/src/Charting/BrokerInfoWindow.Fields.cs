namespace Charting
{
    public partial class BrokerInfoWindow
    {
        // The broker selection the box shows (Data): the history's broker filter.
        private Charting3.CashFilter biv;
    }
}
