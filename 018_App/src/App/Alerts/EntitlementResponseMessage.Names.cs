namespace App.Alerts
{
    public partial class EntitlementResponseMessage
    {
        public int GetProductId() => ProductId;
    }
}
