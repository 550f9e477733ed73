namespace TableAlerts
{
    /// <summary>The table alerts read an order request's answer text as Response (the result's Message).</summary>
    internal static class OrderResultNames
    {
        extension(Connections.OrderResult result)
        {
            public string Response => result.Message;
        }
    }
}
