namespace App.Rendering
{
    using System.Collections.Generic;
    using TradeHistory;

    /// <summary>
    /// A menu item takes the outcome of a permission check under these names: whether the action is
    /// allowed, the denials collected, and a denial's text.
    /// </summary>
    public static class AccessResultNames
    {
        extension(TradeAccessResultSet result)
        {
            public List<TradeAccessResult> MethodNotAllowedResponses => result.Reasons;
        }

        extension(TradeAccessResult result)
        {
        }
    }
}
