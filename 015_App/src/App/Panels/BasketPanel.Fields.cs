namespace App.Panels
{
    /// <summary>The basket panel's table of basket orders and the application context it was made with.</summary>
    public partial class BasketPanel
    {
        private QuickTableControls.QuickTable _tradeList2;
        private global::Charting.AppContext _app;
    }
}
